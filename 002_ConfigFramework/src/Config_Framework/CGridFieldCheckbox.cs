using System;

namespace de.welvavia.config_framework
{
	/// <summary>
	/// Klasse um ein Addmininterface im Grid in Form einer Checkbox zu repraesentieren
	/// </summary>
   public class CGridFieldCheckbox : CGridFieldBase
    {
	    /// <summary>
		/// CTOR
		/// </summary>
		/// <param name="_id">Identifikationszahl</param>
		/// <param name="_name">plugin_internal rausgegebener Wert ?</param>
		/// <param name="_comment">Protokollkommentar</param>
		/// <param name="_object">Objekttyp zum Exportieren in das Feld als Data Transfer Object (DTO)</param>
        /// <param name="_member">Feldname im DTO </param>
        public CGridFieldCheckbox(int _id, string _name, string _comment, object _object, string _member)
        {
            // Checkbox fields get their own line type. The value object is passed through as
            // given, and nothing here checks that it holds a boolean.
            this._LineType = GridLineType.Checkbox;
            // The argument order differs from the constructor: Init takes object and member before
            // the comment.
            this.Init( _id, _name, _object, _member, _comment);
        }
    }
}
