/*
 * Adds clickable cells to the list popup. Each cell gets the popup as its owner and its own key,
 * counting up from 10, and the base onKeyUp turns that key back into a line index by subtracting
 * 10.
 */
using dalnetix.UI.Cell;

namespace dalnetix.UI.Popup
{
    public class CClickableListPopup<C, D, I> : CListPopup<C, D, I> where C : CClickableListCell, new()
                                                                    where D : CClickableListCell.Data, new()
                                                                    where I : CListCell.Item
    {
        #region Variables

        protected int key;
        #endregion

        #region Constructors

        public CClickableListPopup()
            : base()
        {
            key = 10;
        }

        #endregion

        #region Methods

        public override void Run(System.Windows.Controls.Panel display)
        {
            // Fills in missing paging areas before base.Run creates them from data.
            CopyDataAdditions(data);
            base.Run(display);
        }

        protected override C CreateCell(int top)
        {
            C cell = new C();
            cell.Initialize(this, data.CellData, top);
            // key++ gives the first cell 10, the next 11 and so on.
            cell.Run(key++, top);

            return cell;
        }
        #endregion
    }

    public sealed class CClickableListPopup : CClickableListPopup<CClickableListCell, CClickableListCell.Data, CListCell.Item>
    {
    }
}
