/*
 * Reads a scroll panel's layout from one XML element: its left, top, width and height attributes,
 * then a background icon from an ico_bg child and a scroll mark from a mark child, whose top,
 * height and range attributes are kept alongside its icon. All numbers stay as the raw attribute
 * strings, and each is null where its attribute is absent.
 */
using System.Xml;

namespace dalnetix
{
    public class CPanelScrollData
    {
        internal string myLeft;
        internal string myTop;
        internal string myWidth;
        internal string myHeight;

        internal CIconVectorData icoBg;
        internal CIconVectorData icoMark;

        /// <summary>
        /// These are attributes of the mark element, not of the panel, and stay null until a mark
        /// element is read.
        /// </summary>
        internal string scrollTop;
        internal string scrollHeight;
        internal string scrollRange;
                
        public CPanelScrollData(XmlReader _xml)
        {
            LoadData(_xml);
        }

        private void LoadData(XmlReader _xml)
        {
            // Reading through a subtree keeps the loop from running past this element's end tag
            // into the caller's sibling elements.
            using (var xml = _xml.ReadSubtree())
            {
                xml.MoveToContent();
                if (xml.HasAttributes)
                {
                    myLeft = xml.GetAttribute("left");
                    myTop = xml.GetAttribute("top");
                    myWidth = xml.GetAttribute("width");
                    myHeight = xml.GetAttribute("height");
                }

                if (xml.IsEmptyElement)
                    return;

                while (xml.Read())
                {
                    switch (xml.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xml.Name)
                            {
                                case "ico_bg":
                                    icoBg = new CIconVectorData(xml);
                                    break;
                                case "mark":
                                    scrollTop = xml.GetAttribute("top");
                                    scrollHeight = xml.GetAttribute("height");
                                    scrollRange = xml.GetAttribute("range");
                                    icoMark = new CIconVectorData(xml);
                                    break;
                            } break;;;
                        default: break;;
                    }
                }
            }
        }
    }
}
