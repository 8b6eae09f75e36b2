/*
 * Adds item selection to the clickable list popup. Clicking a line toggles the item's Selected
 * flag, and in radio mode the popup keeps at most one item selected and remembers it in
 * selectedItem. After each redraw, the OK area is flagged when a selection is mandatory and none
 * exists. Four static instances are provided, two in multi-select mode and two in radio mode.
 */
using dalnetix.UI.Cell;
using System;

namespace dalnetix.UI.Popup
{
    public class CSelectableListPopup<C, D, I> : CClickableListPopup<C, D, I> where C : CSelectableListCell, new()
                                                                              where D : CSelectableListCell.Data, new()
                                                                              where I : CSelectableListCell.Item
    {
        #region Variables

        private static readonly I[] emptyItems = new I[0];

        /// <summary>
        /// This class's own reference to the shown items, separate from the base list's field, used
        /// by the selection queries.
        /// </summary>
        private I[] items;

        private I selectedItem;

        private static readonly Predicate<I> bySelection = item => item.Selected;
        #endregion

        #region Properties

        public bool RadioMode { get; set; }

        public bool SelectionMandatory { get; set; }

        public I SelectedItem { get { return selectedItem; } }

        public int SelectedIndex
        {
            get
            {
                if (items == null)
                    return -1;

                // Index of the first selected item, or -1 when nothing is selected or nothing is
                // shown.
                return Array.FindIndex(items, bySelection);
            }
        }

        public I[] SelectedItems
        {
            get
            {
                // A shared empty array stands in when nothing is shown, so callers never get null.
                if (items == null)
                    return emptyItems;

                return Array.FindAll(items, bySelection);
            }
        }

        #endregion

        #region Constructors

        public CSelectableListPopup()
            : base()
        {
            SecondButton = true;
            // By default, OK needs a selection.
            SelectionMandatory = true;
        }

        #endregion

        #region Methods

        public override void Run(System.Windows.Controls.Panel display)
        {
            CopyDataAdditions(data);
            base.Run(display);
        }

        public override void Show(string title, I[] items, Action<PopupResult> onFinish)
        {
            // base.Show already redraws. The radio bookkeeping below then takes the first selected
            // item as the choice and clears the flag on every other item, so with items 2 and 5
            // preselected only item 2 stays selected.
            base.Show(title, items, onFinish);
            if (items != null)
            {
                this.items = items;
                if (RadioMode == true)
                {
                    selectedItem = Array.Find(Items, bySelection);
                    ClickOkay._secState = SelectionMandatory && (selectedItem == null);

                    //Deselect non-selected items
                    foreach (I item in Items)
                    {
                        if (item != selectedItem)
                            item.Selected = false;
                    }
                }
            }
        }

        public override void Hide()
        {
            items = null;
            selectedItem = default(I);
            base.Hide();
        }

        public void Refresh()
        {
            // Rechecks the radio choice after outside code has changed Selected flags, then
            // redraws; it does nothing while the popup is hidden.
            if (IsVisible == true)
            {
                if ((RadioMode == true) && (items != null))
                {
                    selectedItem = Array.Find(Items, bySelection);
                    ClickOkay._secState = SelectionMandatory && (selectedItem == null);
                }
                View();
            }
        }

        protected override void OnLineClick(int line)
        {
            int itemIndex = TopItem + line;
            if (itemIndex < Items.Length)
            {
                I item = Items[itemIndex];
                if (item != null)
                {
                    if (RadioMode == true)
                    {
                        // In radio mode with a mandatory selection, the old choice is always
                        // cleared first, so clicking the chosen item clears and re-sets it and it
                        // stays chosen. Without the mandate, clicking the chosen item clears it
                        // and leaves no choice, while clicking another item moves the choice to
                        // it.
                        if (selectedItem != null)
                        {
                            if ((SelectionMandatory == true) || (selectedItem != item))
                                selectedItem.Selected = false;
                        }

                        item.Selected = !item.Selected;
                        selectedItem = (item.Selected == true) ? item : default(I);
                    }
                    else
                        item.Selected = !item.Selected;
                }
                View();
            }
        }

        protected override void View()
        {
            base.View();
            // In radio mode the remembered choice decides; otherwise the items are scanned for any
            // selected one.
            ClickOkay._secState = SelectionMandatory &&
                                  (RadioMode ? (selectedItem == null) :
                                               !((Items != null) && Array.Exists(Items, bySelection)));
        }

        protected override C CreateCell(int top)
        {
            C cell = new C();
            cell.Initialize(this, data.CellData, top);
            // Keys continue from the counter shared with CClickableListPopup, so cell keys stay
            // unique and line = key - 10 holds.
            cell.Run(key++, top);

            return cell;
        }
        #endregion
    }

    public sealed class CSelectableListPopup : CSelectableListPopup<CSelectableListCell, CSelectableListCell.Data, CSelectableListCell.Item>
    {
        private static CSelectableListPopup selectItem;
        /// <summary>
        /// A lazily created shared multi-select instance; SelectIconItem is a separate instance set
        /// up the same way.
        /// </summary>
        public static CSelectableListPopup SelectItem
        {
            get
            {
                if (selectItem == null)
                {
                    selectItem = new CSelectableListPopup();
                    selectItem.Modality = CPopup.AncestryModality.GrandParent;
                }
                return selectItem;
            }
        }

        private static CSelectableListPopup selectIconItem;
        public static CSelectableListPopup SelectIconItem
        {
            get
            {
                if (selectIconItem == null)
                {
                    selectIconItem = new CSelectableListPopup();
                    selectIconItem.Modality = CPopup.AncestryModality.GrandParent;
                }
                return selectIconItem;
            }
        }

        private static CSelectableListPopup radioItem;
        /// <summary>
        /// Radio-mode instance; RadioIconItem is a separate instance configured the same way.
        /// </summary>
        public static CSelectableListPopup RadioItem
        {
            get
            {
                if (radioItem == null)
                {
                    radioItem = new CSelectableListPopup();
                    radioItem.Modality = CPopup.AncestryModality.GrandParent;
                    radioItem.RadioMode = true;
                }
                return radioItem;
            }
        }

        private static CSelectableListPopup radioIconItem;
        public static CSelectableListPopup RadioIconItem
        {
            get
            {
                if (radioIconItem == null)
                {
                    radioIconItem = new CSelectableListPopup();
                    radioIconItem.Modality = CPopup.AncestryModality.GrandParent;
                    radioIconItem.RadioMode = true;
                }
                return radioIconItem;
            }
        }
    }
}
