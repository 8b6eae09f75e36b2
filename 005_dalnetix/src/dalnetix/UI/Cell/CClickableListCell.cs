/*
 * Extends a list cell with an optional clickable strip. The design Data adds a click_line element,
 * and Run builds a CPopupClickArea from it on top of the base cell's content and ties it to the
 * popup. Load keeps the strip's text and enabled state in step with the item shown, and Clear
 * tears the strip down. Initialize must store popup and data before Run, which the data-taking
 * constructors do.
 */
using dalnetix.UI.Extension;

using System;

using System.Windows;
using System.Windows.Controls;

using System.Xml;


namespace dalnetix.UI.Cell
{
    /// <summary>
    /// 리스트 셀의 확장 클래스로, 클릭 기능을 추가로 구현하고 클릭했을 때 팝업을 띄워준다.
    /// </summary>
    public class CClickableListCell : CListCell
    {
        public class Data : CListCell.Data
        {
            public Data()
            {

            }



            public Data(XmlReader xml)
                : base(xml)
            {

            }



            public CPopupClickAreaData LineData
            {
                get;
                set;
            }



            /// <summary>
            /// Handles click_line here. Every other element goes to the base list-cell parser
            /// through a sub-reader, which ends at that element's end tag so the base parser cannot
            /// read on into later siblings.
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
                                case "click_line":
                                    LineData = new CPopupClickAreaData(xml);
                                    break;



                                default:
                                    // Disposing the sub-reader leaves the outer reader on the
                                    // element's end tag, so the loop resumes with the next
                                    // sibling.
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
        private IPopupBase popup;
        private CPopupClickArea line;



        /// <summary>
        /// Leaves popup and data null, so Run creates no click strip.
        /// </summary>
        public CClickableListCell()
        {

        }



        public CClickableListCell(
            IPopupBase popup,
            Data data)
            : this(popup, data, data.Top)
        {

        }



        public CClickableListCell(
            IPopupBase popup,
            Data data,
            int top)
            : base(data, top)
        {
            Initialize(popup, data, top);
        }



        public static CClickableListCell Create(
            IPopupBase popup,
            Data data,
            System.Windows.Controls.Panel parent)
        {
            // Null data yields an empty cell from the parameterless constructor instead of failing
            // on data.Top.
            CClickableListCell result =
                (data != null)
                ? new CClickableListCell(popup, data)
                : new CClickableListCell();


            // The cell joins the parent before Run, which then uses key 0 and top 0.
            parent.Children.Add(result);

            result.Run(0, 0);


            return result;
        }



        public CPopupClickArea Line
        {
            get
            {
                return line;
            }
            protected set
            {
                line = value;
            }
        }



        /// <summary>
        /// Runs the base cell at the given top first, then places the click strip at the same top
        /// and stores key on it. Exceptions are logged, not thrown.
        /// </summary>
        public virtual void Run(
            int key,
            int top)
        {
            base.Run(top);

            try
            {
                //trap top line
                if (data != null && data.LineData != null)
                {
                    line = new CPopupClickArea(popup, data.LineData);
                    line._key = key;
                    line.SetValue(Canvas.TopProperty, (double)top);
                    line.run(this);
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }



        /// <summary>
        /// Clears the base content first, then clears and drops the strip so that a later Run
        /// builds a new one.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            try
            {
                //trap top line
                if (line != null)
                {
                    line.clear();
                    line = null;
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }



        /// <summary>
        /// Disables the strip on every load and re-enables it with the item's text only for a
        /// non-null item, so loading null keeps it disabled.
        /// </summary>
        public override void Load(CListCell.Item item)
        {
            base.Load(item);

            if (line == null)
                return;
            line.Disable();

            if (item != null)
            {
                line._text = item.Text;
                line.Enable();
            }
        }



        /// <summary>
        /// Stores popup and data after the base initialization, because Run reads both.
        /// </summary>
        protected internal void Initialize(
            IPopupBase popup,
            Data data,
            int top)
        {
            Initialize(data, top);

            this.popup = popup;
            this.data = data;
        }
    }
}
