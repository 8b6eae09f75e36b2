using System.Collections.Generic;

namespace de.welvavia.config_framework
{
	/// <summary>
	/// Liste der Items innerhalb der ListView eines Plugins
	/// </summary>
    public class CPluginListItems
    {
        /// <summary>
        /// The list instance is never replaced, and rows are added through Items. Sort defaults to
        /// false and is only a flag; nothing here sorts.
        /// </summary>
        private List<CPluginListItem> _Items = new List<CPluginListItem>();
		
		/// <summary>
		/// Zeilen oder element
		/// </summary>
		/// <value>CPluginListItem</value>
        public List<CPluginListItem> Items
        {
            get
            {
                return  this._Items;
            }
        }

		/// <summary>
		/// Sortieren oder nicht.
		/// </summary>
        public bool Sort;

		/// <summary>
		/// CTOR
		/// </summary>
        public CPluginListItems()
        {
        }
    }
}
