using System.Collections.Generic;

namespace de.welvavia.config_framework
{
	/// <summary>
	/// Class CGridFields
	/// </summary>
    public class CGridFields
    {
        /// <summary>
        /// There is no setter, so the list instance is never replaced. Rows are added through
        /// Fields. ReadOnly defaults to false.
        /// </summary>
        private List<CGridFieldBase> _Fields = new List<CGridFieldBase>();
		/// <summary>
		/// String zur Titelanzeige in der Grid
		/// </summary>
        public string Title = string.Empty;
		/// <summary>
		/// Hilfethema (ukannt für was)
		/// </summary>
        public string HelpTopic = string.Empty;
		/// <summary>
		/// Darstellung der gesamten Grid read/only
		/// </summary>
        public bool ReadOnly;

		/// <summary>
		/// Auflistung der darzustellenden Zeilen
		/// </summary>
        public List<CGridFieldBase> Fields
        {
            get
            {
                return this._Fields;
            }
        }

		/// <summary>
		/// CTOR (Ggf. unnötig)
		/// </summary>
        public CGridFields()
        {
        }
    }
}
