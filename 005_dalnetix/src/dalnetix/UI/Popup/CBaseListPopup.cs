/*
 * Shows a paged list of items in a popup. Design data read from XML supplies the next and previous
 * click areas and one cell template. Run builds those areas and a fixed number of cells from that
 * data, and Show hands over an item array that View loads into the cells, starting at topItem.
 * LoadDesignData must run before Run, and Run before Show, because each step reads what the step
 * before it built.
 */
using dalnetix.UI.Cell;
using dalnetix.UI.Extension;
using System;
using System.Collections.Generic;
using System.Xml;

namespace dalnetix.UI.Popup
{
    public class CBaseListPopup<C, D, I> : CPopup where C : CListCell, new()
                                                  where D : CListCell.Data, new()
                                                  where I : CListCell.Item
    {
        protected class Data : CPopup.Data
        {
            #region Properties

            public CPopupClickAreaData ClickNextData { get; protected internal set; }

            public CPopupClickAreaData ClickPreviousData { get; protected internal set; }

            private D cellData;
            public D CellData { get { return cellData; } private set { cellData = value; } }

            #endregion

            #region Constructors

            public Data(XmlReader xml)
                : base(xml)
            {
            }

            #endregion

            #region Methods

            /// <summary>
            /// Reads nodes until the reader runs out and acts only on elements; text, comments and
            /// end tags pass through the outer switch with no effect.
            /// </summary>
            protected override void LoadDataAdditions(XmlReader xml)
            {
                while (xml.Read())
                {
                    XmlNodeType nodeType = xml.NodeType;
                    switch (nodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xml.Name)
                            {
                                case "click_next":
                                    ClickNextData = new CPopupClickAreaData(xml);
                                    break;

                                case "click_prev":
                                    ClickPreviousData = new CPopupClickAreaData(xml);
                                    break;

                                // Both element names load the same template, and if several appear
                                // the last one read replaces the earlier ones. The subtree reader
                                // keeps the cell's parsing inside its own element.
                                case "cell":
                                case "click_cell":
                                    cellData = new D();
                                    using (XmlReader subtree = xml.ReadSubtree())
                                        cellData.LoadData(subtree);
                                    break;

                                // Unknown elements are descended into, so click_next, click_prev
                                // and cell are also found when they are nested inside a wrapper
                                // element.
                                default:
                                    using (XmlReader subtree = xml.ReadSubtree())
                                        LoadDataAdditions(subtree);
                                    break;
                            }
                            break;
                    }
                }
            }

            #endregion
        }

        protected static Data data;

        #region Constants

        private const byte capacity = 4;

        #endregion

        #region Variables

        private CPopupClickArea clickNext;

        private CPopupClickArea clickPrevious;

        private List<C> cells;

        private I[] items;

        private int topItem;

        #endregion

        #region Properties

        protected CPopupClickArea ClickNext { get { return clickNext; } private set { clickNext = value; } }

        protected CPopupClickArea ClickPrevious { get { return clickPrevious; } private set { clickPrevious = value; } }

        protected List<C> Cells { get { return cells; } private set { cells = value; } }

        protected I[] Items { get { return items; } private set { items = value; } }

        protected int TopItem { get { return topItem; } private set { topItem = value; } }

        #endregion

        #region Constructors

        public CBaseListPopup()
            : base()
        {
            cells = new List<C>(capacity);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads this constructed type's design data once and ignores later calls. The shared
        /// CPopup.data is filled only if no popup type has set it yet, so the first popup type
        /// loaded supplies it.
        /// </summary>
        public static new void LoadDesignData(XmlReader xml)
        {
            if (data == null)
                data = new Data(xml);
            if (CPopup.data == null)
                CPopup.data = data;
        }

        public override void Run(System.Windows.Controls.Panel display)
        {
            base.Run(display);

            // The paging areas get keys 3 and 4, the same keys onKeyUp routes to onNext and
            // onPrev. They are created before the cells, and data must already be loaded.
            clickNext = CPopupClickArea.create(this, data.ClickNextData, this, 3);
            clickPrevious = CPopupClickArea.create(this, data.ClickPreviousData, this, 4);
            CreateCells();
        }

        public virtual void Show(string title, I[] items, Action<PopupResult> onFinish)
        {
            base.Show(title, onFinish);
            // items is stored before CheckScrollButtons and View because both read it; a null
            // array is accepted and loads every cell with null.
            this.items = items;

            CheckScrollButtons();
            View();
        }

        public void Show(string title, I[] items, Action<PopupResult> onFinish, IMarkableCanvas owner)
        {
            Owner = owner;
            Show(title, items, onFinish);
        }

        public override void Hide()
        {
            items = null;
            topItem = 0;
            base.Hide();
        }

        public override void onKeyUp(int key, bool isPrimary)
        {
            switch (key)
            {
                case 1:
                case 2:
                    base.onKeyUp(key, isPrimary);
                    break;

                case 3:
                    if (isPrimary)
                        onNext();
                    break;

                case 4:
                    if (isPrimary)
                        onPrev();
                    break;

                default:
                    OnLineClick(key - 10);
                    break;
            }
        }

        protected virtual C CreateCell(int top)
        {
            C cell = new C();
            cell.Initialize(data.CellData, top);
            cell.Run(top);

            return cell;
        }

        private void CreateCells()
        {
            int cell = 0;
            int cellTop;
            // Lays the cells out from the template's Top in steps of Height until Slots cells
            // exist; with Top 40, Height 60 and Slots 3 the tops are 40, 100 and 160. Each cell
            // joins both the visual Children and the cells list used for paging.
            for (cellTop = data.CellData.Top; cell < data.CellData.Slots; cellTop += data.CellData.Height)
            {
                C listCell = CreateCell(cellTop);

                Children.Add(listCell);
                cells.Add(listCell);
                cell++;
            }
        }

        protected virtual void View()
        {
            for (int cellIndex = 0; cellIndex < cells.Count; cellIndex++)
            {
                C cell = cells[cellIndex];

                // Cell i shows item topItem + i, and cells past the end are loaded with null. With
                // 6 items, 4 cells and topItem 4, cells 0 and 1 show items 4 and 5, and cells 2
                // and 3 get null.
                int itemIndex = topItem + cellIndex;
                if ((items != null) && (itemIndex < items.Length))
                    cell.Load(items[itemIndex]);
                else
                    cell.Load(null);
            }

            if (items != null)
            {
                // The previous area's flag is set on the first page, and the next area's flag once
                // the last item is visible; in the example above 4 >= 6 - 4, so next is flagged.
                clickPrevious._secState = (topItem == 0);
                clickNext._secState = (topItem >= (items.Length - cells.Count));
                ClickOkay._secState = false;
            }
        }

        protected virtual void OnLineClick(int line)
        {
            int itemIndex = topItem + line;
            if (itemIndex < items.Length)
            {
                View();
            }
        }

        private void onNext()
        {
            // Moves forward a whole page while items remain beyond it; with 10 items and 4 cells
            // topItem goes 0, 4, 8 and then stops because 8 is not below 6.
            if ((items != null) && (topItem < (items.Length - cells.Count)))
            {
                topItem += cells.Count;
                View();
            }
        }

        private void onPrev()
        {
            if (topItem > 0)
            {
                // Moves back one page, clamped so topItem never goes below 0.
                topItem -= cells.Count;
                if (topItem < 0)
                    topItem = 0;
                View();
            }
        }

        private void CheckScrollButtons()
        {
            // With no items, or no more items than cells, both paging areas are disabled.
            if ((Items == null) || (items.Length <= cells.Count))
            {
                clickNext.Disable();
                clickPrevious.Disable();
            }
        }
        #endregion
    }
}
