/*
 * Declares the contract a plugin implements: setup through Init with a language, an XML reader and
 * a CPluginImageManager, then child-list editing, grid filling through CGridFields, byte-array
 * persistence, link and validation reporting, and drag-and-drop handling.
 */
using System.Collections.Generic;

namespace de.welvavia.config_framework
{
	/// <summary>
	/// Interface um Plugins zu statisch zu halten und aufzurufen
	/// </summary>
	public interface IPlugin {

        #region methods

        void Init( string _defaultLang, System.Xml.XmlReader _configXml, CPluginImageManager _images );
        CPluginListItems GetChilds();
        CPluginListItem CreateChild();
        bool DeleteChild(CPluginListItem _child);
		void OnItemChanged( CHsBase _item, ItemChangedTypes _type );
        void OnSelectNode(CGridFields _fields);
        void OnSelectChild(CPluginListItem _child, CGridFields _fields);
        void OnGridChanged();
        void Free();
        void LoadFromArray( byte[] _data );
        /// <summary>
        /// The data comes back through an out parameter, so an implementation must assign it before
        /// returning.
        /// </summary>
        void SaveToArray(out byte[] _data);
        /// <summary>
        /// Passed by ref, so an implementation can replace the caller's list as well as fill it.
        /// </summary>
        void GetLinks( ref List<CPluginLink> _lst );
        bool Validate( ref List<CPluginErrorItem> _lst );
        void MoveChildUp(CPluginListItem _child);
        void MoveChildDown(CPluginListItem _child);
        bool CanAddChilds();
        bool CanDeleteChilds();
        bool CanMoveChilds();
        bool CanDrop(DragDropDestination _destination, CHsBase _item, int _fieldID);
        void DropOverGrid(CHsBase _item, int _fieldID);
        CPluginListItem DropOverList(CHsBase _item);

		#endregion methods
	}
}
