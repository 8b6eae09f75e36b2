/*
 * Implements the IPlugin contract as a node with no data and no children. Loading, saving, linking
 * and change notifications do nothing, and the child list is always empty. Every capability query
 * answers false, and validation always succeeds. The one visible effect is setting the grid's help
 * topic when the node is selected.
 */
using System.Collections.Generic;
using de.welvavia.config_framework;
using System.Xml;

namespace audio_player_config
{
    public class CAudioPlayer : IPlugin
    {
        public CAudioPlayer()
        {
        }

        #region IPlugin Member

        public void Init(string _defaultLang, XmlReader _configXml, CPluginImageManager _pim)
        {
        }

        public void LoadFromArray(byte[] _data)
        {
        }

        public void SaveToArray(out byte[] _data)
        {
            // The out parameter must be assigned, so callers receive null as the saved data.
            _data = null;
        }

        public void GetLinks(ref List<CPluginLink> _lst)
        {
        }

        public CPluginListItems GetChilds()
        {
            // A new empty collection is built on each call, so callers get a non-null list with
            // zero items.
            CPluginListItems pl = new CPluginListItems();

            return pl;
        }

        public void OnSelectChild(CPluginListItem _child, CGridFields cfg)
        {
        }

        public CPluginListItem CreateChild()
        {
            // Returning null matches CanAddChilds reporting false.
            return null;
        }

        public bool DeleteChild(CPluginListItem _child)
        {
            return false;
        }

        public void OnItemChanged(CHsBase _item, ItemChangedTypes _type)
        {
        }

        public bool Validate(ref List<CPluginErrorItem> _lst)
        {
            // Nothing is checked, and no error items are added to the list.
            return true;
        }

        public void Free()
        {
        }
        #endregion

        public void MoveChildUp(CPluginListItem _child)
        {
        }

        public void MoveChildDown(CPluginListItem _child)
        {
        }

        #region IPlugin Member


        public void OnSelectNode(CGridFields _fields)
        {
	        // Only the help page is set; no other grid field is touched.
	        _fields.HelpTopic = "/html/index.html";
        }

        public void OnGridChanged()
        {
        }

        public bool CanAddChilds()
        {
            return false;
        }

        public bool CanDeleteChilds()
        {
            return false;
        }

        public bool CanMoveChilds()
        {
            return false;
        }

        public bool CanDrop(DragDropDestination _destination, CHsBase _item, int _fieldID)
        {
            return false;
        }

        public void DropOverGrid(CHsBase _item, int _fieldID)
        {
        }

        public CPluginListItem DropOverList(CHsBase _item)
        {
            // A drop yields no list item, consistent with CanDrop returning false.
            return null;
        }

        #endregion
    }
}
