/*
 * Adds a selection mark to the clickable list cell. Item carries a Selected flag, the design Data
 * adds a mark icon, Run creates that icon hidden at the cell's top, and Load shows it only for a
 * selected item. Each Data level parses its own element names and passes the rest to the level
 * above. Initialize keeps a reference to this Data typed so that Run can reach MarkData.
 */
using dalnetix.UI.Extension;

using System;

using System.Windows;
using System.Windows.Controls;

using System.Xml;


namespace dalnetix.UI.Cell
{
    /// <summary>
    /// 셀렉트 셀의 확장 클래스로, 리스트 셀의 속성에 마크 아이콘의 설정 정보 및 Item 클래스를 추가 구현하여
    /// 클릭시 Select 혹은 Deselect상태를 표시하는 마크 아이콘 설정 기능을 내장하고 있다.
    /// </summary>
    public class CSelectableListCell : CClickableListCell
    {
        /// <summary>
        /// An id that is not given explicitly comes from the text's hash code, so equal texts
        /// within one process get equal ids. With null text the id is derived from the current UTC
        /// time instead.
        /// </summary>
        public class Item : CListCell.Item
        {
            //constructor
            public Item() : base()
            {

            }



            public Item(int id)
                : this(id, null, null, false)
            {

            }



            public Item(int id, string text)
                : this(id, null, text, false)
            {

            }



            public Item(int id, string icon, string text)
                : this(id, icon, text, false)
            {

            }



            public Item(int id, string text, bool selected):this(id, null, text, selected)
            {

            }



            public Item(string text)
                : this(text!=null?text.GetHashCode():DateTime.UtcNow.GetHashCode(), text)
            {

            }



            public Item(string icon, string text)
                : this(text != null ? text.GetHashCode() : DateTime.UtcNow.GetHashCode(), icon, text)
            {

            }



            public Item(string text, bool selected)
                : this(text!=null?text.GetHashCode() : DateTime.UtcNow.GetHashCode(), text, selected)
            {

            }



            /// <summary>
            /// When text is null, this overload uses the millisecond part of the current UTC time
            /// (0 to 999), while the others hash the whole time value.
            /// </summary>
            public Item(string icon, string text, bool selected)
                : this(text != null ? text.GetHashCode() : DateTime.UtcNow.Millisecond, icon, text, selected)
            {

            }



            /// <summary>
            /// Every other constructor ends here, and the icon stays null where none is given.
            /// </summary>
            public Item(int id, string icon, string text, bool selected)
                : base(id, icon, text)
            {
                this.Selected = selected;
            }



            //property
            public bool Selected
            {
                get;
                set;
            }
        }



        public class Data : CClickableListCell.Data
        {
            public Data()
            {

            }



            public Data(XmlReader xml)
                : base(xml)
            {

            }



            public CIconVectorData MarkData
            {
                get;
                private set;
            }



            /// <summary>
            /// Handles mark elements here. Every other element goes through a sub-reader to the
            /// clickable-cell parser, which handles click_line and forwards the rest to the
            /// list-cell parser.
            /// </summary>
            protected override void LoadDataAdditions(XmlReader xml)
            {
                while (xml.Read())
                {
                    switch (xml.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xml.Name)
                            {
                                case "mark":
                                    MarkData = new CIconVectorData(xml);
                                    break;



                                default:
                                    using (XmlReader tmpXml = xml.ReadSubtree())
                                    {
                                        base.LoadDataAdditions(tmpXml);
                                    }
                                    break;
                            }
                            break;
                    }
                }
            }
        }



        private Data data;
        private CIconVector mark;



        public CSelectableListCell()
        {

        }



        public CSelectableListCell(
            IPopupBase popup,
            Data data)
            : this(popup, data, data.Top)
        {

        }



        public CSelectableListCell(
            IPopupBase popup,
            Data data,
            int top)
            : base(popup, data, top)
        {
            Initialize(popup, data, top);
        }



        public static CSelectableListCell Create(
            IPopupBase popup,
            Data data,
            System.Windows.Controls.Panel parent)
        {
            CSelectableListCell result =
                (data != null)
                ? new CSelectableListCell(popup, data)
                : new CSelectableListCell();


            parent.Children.Add(result);

            result.Run(0);


            return result;
        }



        public CIconVector Mark
        {
            get
            {
                return mark;
            }
            protected set
            {
                mark = value;
            }
        }



        public override void Run(
            int key,
            int top)
        {
            // The base run comes first so the click strip exists before the mark. The mark starts
            // hidden at the same top, and only Load makes it visible.
            base.Run(key, top);

            try
            {
                if (data.MarkData != null)
                {
                    mark = new CIconVector(data.MarkData);
                    mark._visible = false;
                    mark.SetValue(Canvas.TopProperty, (double)top);
                    mark.run(this);
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }



        public override void Clear()
        {
            // Clears the base parts first, then clears and drops the mark so that a later Run
            // creates it anew.
            base.Clear();

            try
            {
                if (mark != null)
                {
                    mark.clear();
                    mark = null;
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }



        public override void Load(CListCell.Item item)
        {
            // An item that is not a selectable Item becomes null after the cast, so the mark stays
            // hidden.
            Load(item as CSelectableListCell.Item);
        }



        private void Load(Item item)
        {
            // Mark visibility follows Selected, and a null item hides the mark.
            base.Load(item);

            if (mark != null)
                mark._visible = (item != null) ? item.Selected : false;
        }



        protected internal void Initialize(
            IPopupBase popup,
            Data data,
            int top)
        {
            // Runs the clickable-cell initialization with the same popup and data, then keeps data
            // in this class's own field, typed to expose MarkData.
            base.Initialize(popup, data, top);

            this.data = data;
        }
    }
}
