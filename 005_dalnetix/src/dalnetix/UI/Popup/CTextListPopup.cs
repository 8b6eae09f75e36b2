/*
 * Abstract text popup that pages through a list of items, one position at a time. Design data is
 * loaded once into a static shared up the popup hierarchy. Run adds next and previous page click
 * areas, whose key codes come back through onKeyUp to move the position and call View. Subclasses
 * implement Show and what each position displays. Hide clears the list and the position.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace dalnetix.UI.Popup
{
    public abstract class CTextListPopup<T> : CTextPopup
    {
        /// <summary>
        /// Static in a generic class, so each closed type CTextListPopup&lt;T&gt; has its own
        /// field.
        /// </summary>
        protected static Data data;

        /// <summary> Keys of the page buttons, beside CTextPopup's 1-4. </summary>
        protected enum Keys { ec_next_page = 5, ec_prev_page = 6 }

        #region Attributes

        private CPopupClickArea clickNextPage;
        private CPopupClickArea clickPreviousPage;
        private List<T> items;
        private T item;
        private int position;

        #endregion

        public CTextListPopup()
        { }

        #region Properties

        protected CPopupClickArea ClickNextPage
        {
            get { return clickNextPage; }
            private set { clickNextPage = value; }
        }

        protected CPopupClickArea ClickPreviousPage
        {
            get { return clickPreviousPage; }
            private set { clickPreviousPage = value; }
        }

        protected List<T> Items
        {
            get { return items; }
            set { items = value; }
        }

        protected virtual T Item
        {
            get { return item; }
            set { item = value; }
        }

        protected int Position
        {
            get { return position; }
            set { position = value; }
        }

        public abstract string Header { get; }

        public abstract string Content { get; }

        #endregion

        /// <summary>
        /// The same design is pushed into CTextPopup.data and CPopup.data only when those are still
        /// null, so the first design loaded at each level stays.
        /// </summary>
        public static void LoadDesignData(XmlReader xml)
        {
            if (data == null)
                data = new Data(xml);
            if (CTextPopup.data == null)
                CTextPopup.data = data;
            if (CPopup.data == null)
                CPopup.data = CTextPopup.data;
        }

        public override void Run(System.Windows.Controls.Panel display)
        {
            base.Run(display);
            // The click areas are created after base Run. They report Keys.ec_next_page or
            // ec_prev_page, which onKeyUp turns into paging.
            clickNextPage = CPopupClickArea.create(this, data.ClickNextPageData, this, (int)Keys.ec_next_page);
            clickPreviousPage = CPopupClickArea.create(this, data.ClickPreviousPageData, this, (int)Keys.ec_prev_page);
        }

        public abstract void Show(List<T> items, int position, Action<PopupResult> onFinish);

        /// <summary>
        /// Owner is set before the subclass Show runs, so the Show implementation sees it.
        /// </summary>
        public void Show(List<T> items, int position, Action<PopupResult> onFinish, IMarkableCanvas owner)
        {
            Owner = owner;
            Show(items, position, onFinish);
        }

        public override void Hide()
        {
            items = null;
            position = 0;

            base.Hide();
        }

        /// <summary>
        /// Only primary key-ups page. Every other key falls through to CTextPopup.
        /// </summary>
        public override void onKeyUp(int key, bool isPrimary)
        {
            switch (key)
            {
                case (int)Keys.ec_next_page:
                    if (isPrimary)
                        onNextPage();
                    break;
                case (int)Keys.ec_prev_page:
                    if (isPrimary)
                        onPreviousPage();
                    break;
                default:
                    base.onKeyUp(key, isPrimary);
                    break;
            }
        }

        #region Methods

        protected virtual void View()
        {
            AdjustNavigation();
        }

        /// <summary>
        /// Needs Run to have created the click areas and Items to be set. It scrolls back to the
        /// top if scrolled down. It marks next at the last item and previous at the first. For
        /// example, with 3 items at position 2, next is marked and previous is not.
        /// </summary>
        protected void AdjustNavigation()
        {
            if (VerticalPosition > 0)
            {
                VerticalPosition = 0;

                if (Scroller != null)
                    Scroller.ScrollToVerticalOffset(VerticalPosition);
            }

            clickNextPage._secState = position == items.Count - 1;
            clickPreviousPage._secState = position == 0;
        }

        #endregion

        #region Events

        /// <summary>
        /// Keeps the position within 0 to Count - 1. At either end the key is ignored and View is
        /// not called.
        /// </summary>
        private void onNextPage()
        {
            if (position < items.Count - 1)
            {
                position++;
                View();
            }
        }

        private void onPreviousPage()
        {
            if (position > 0)
            {
                position--;
                View();
            }
        }

        #endregion

        #region Data Class

        protected class Data : CTextPopup.Data
        {
            public Data(XmlReader xml)
                : base(xml)
            { }

            public CPopupClickAreaData ClickNextPageData { get; private set; }
            public CPopupClickAreaData ClickPreviousPageData { get; private set; }

            /// <summary>
            /// Handles the two page click elements here. Any other element is handed to the base
            /// loader as a subtree, so elements the base knows are still read.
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
                                case "click_next_page":
                                    ClickNextPageData = new CPopupClickAreaData(xml);
                                    continue;
                                case "click_prev_page":
                                    ClickPreviousPageData = new CPopupClickAreaData(xml);
                                    continue;
                            }

                            // ReadSubtree confines the base to this element. Disposing it leaves
                            // the outer reader on the element's end, so the loop carries on after
                            // it.
                            using (XmlReader baseReader = xml.ReadSubtree())
                                base.LoadDataAdditions(baseReader);

                            continue;
                    }
                }
            }
        }

        #endregion
    }
}
