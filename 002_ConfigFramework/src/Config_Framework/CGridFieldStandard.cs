namespace de.welvavia.config_framework
{
	/// <summary>
	/// Klasse, die standard txt Felder in der GridView publiziert.
	/// </summary>
    public class CGridFieldStandard : CGridFieldBase
    {
		/// <summary>
		/// CTOR
		/// </summary>
		/// <param name="_id">Identifikationszahl</param>
		/// <param name="_name">plugin_internal rausgegebener Wert ?</param>
		/// <param name="_comment">Protokollkommentar</param>
		/// <param name="_object">Objekttyp zum Exportieren in das Feld als Data Transfer Object (DTO)</param>
		/// <param name="_member">Feldname im DTO </param>
        public CGridFieldStandard( int _id, string _name, string _comment, object _object, string _member)
        {
            // No line type is assigned, so _LineType keeps the enum default, Standard, which is
            // the first member with value zero.
            Init(_id, _name, _object, _member, _comment);
        }
    }
}
