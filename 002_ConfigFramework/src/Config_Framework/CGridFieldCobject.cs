namespace de.welvavia.config_framework
{
	/// <summary>
	/// Klasse um ein Kommunikationsobjekt im Grid zu repräsentieren
	/// </summary>
    public class CGridFieldCobject : CGridFieldBase
    {
		/// <summary>
		/// CTOR
		/// </summary>
		/// <param name="_id">Identifikationszahl</param>
		/// <param name="_name">plugin_internal rausgegebener Wert ?</param>
		/// <param name="_comment">Protokollkommentar</param>
		/// <param name="_object">Objekttyp zum Exportieren in das Feld (z.B.:E6.01.001)</param>
		/// <param name="_member">Feldname im DTO (z.B.:LinkedObject)</param>
        public CGridFieldCobject(int _id, string _name, string _comment, object _object, string _member)
        {
            // Communication objects share the Link line type with archives, scenes and sequences.
            // The member names the DTO field that receives the link.
            this._LineType = GridLineType.Link;
            this.Init(_id, _name, _object, _member, _comment);
        }
    }
}
