/*
 * Parses and shows the header of a popup, made of a title text and a hint text.
 * CAlphaPopupHeaderData reads the title and hint child elements from its XML subtree.
 * CAlphaPopupHeader creates both texts on a canvas in run; after that the setters change them and
 * clear removes them.
 */
using System.Windows;
using System.Windows.Controls;

namespace dalnetix
{
    #region -- AlphaPopupHeader --

    public class CAlphaPopupHeaderData
    {
        internal CTextData myTitleData = null;
        internal CTextData myHintData = null;

        public CAlphaPopupHeaderData(System.Xml.XmlReader xml)
        {
            loadXmlData(xml);
        }

        private void loadXmlData(System.Xml.XmlReader reader)
        {
            using (System.Xml.XmlReader xml = reader.ReadSubtree())
            {
                xml.MoveToContent();
                // Other child elements are skipped. A repeated title or hint replaces the earlier
                // one, and an empty element leaves both null.
                if (!xml.IsEmptyElement)
                    while (xml.Read())
                        if (xml.NodeType == System.Xml.XmlNodeType.Element)
                            switch (xml.Name)
                            {
                                case "title":
                                    myTitleData = new CTextData(xml);
                                    break;
                                case "hint":
                                    myHintData = new CTextData(xml);
                                    break;
                            }
            }
        }
    }

    public class CAlphaPopupHeader
    {
        private CAlphaPopupHeaderData headerData;

        private CText myTitle = null;
        private CText myHint = null;

        private Canvas parentCanvas;

        public CAlphaPopupHeader(CAlphaPopupHeaderData _data)
        {
            headerData = _data;
        }

        /// <summary>
        /// Before run and after clear both setters do nothing, because the texts do not exist then.
        /// </summary>
        public string _title
        {
            set
            {
                if (myTitle != null)
                {
                    myTitle._text = value;
                }
            }
        }

        public string _hint
        {
            set
            {
                if (myHint != null)
                {
                    myHint._text = value;
                }
            }
        }

        public void run(Canvas _parent)
        {
            parentCanvas = _parent;
            myTitle = CText.create(headerData.myTitleData, parentCanvas);
            myHint = CText.create(headerData.myHintData, parentCanvas);
        }

        /// <summary>
        /// Acts only once run has stored the parent canvas. Each text is cleared and dropped, so a
        /// second clear has nothing left to remove.
        /// </summary>
        public void clear()
        {
            if (parentCanvas != null)
            {
                if (myTitle != null)
                {
                    myTitle.clear();
                    myTitle = null;
                }
                if (myHint != null)
                {
                    myHint.clear();
                    myHint = null;
                }
            }
        }
    }

    #endregion
}
