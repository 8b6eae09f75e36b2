/*
 * A text frame that pages through a list of items with a left/right selector, on top of the line
 * scrolling of CTextFrame. run builds the base parts with no finish handler on the action bar and
 * gives finishing to the selector instead. Show stores the list and the current index. Each step
 * to the next or previous item calls View, which runs the overridden AdjustNavigation so the
 * selector arrows match the new position.
 */
using System;
using System.Collections.Generic;

using dalnetix.UI.Extension;

namespace dalnetix.UI.Frame
{
    public abstract class CTextListFrame<T> : CTextFrame
    {
        private CQuadSubControl selector;
        private List<T> items;
        private T item;
        private int position;

        public CTextListFrame()
            : base(data)
        {
        }

        protected CQuadSubControl Selector { get { return this.selector; } private set { selector = value; } }

        protected List<T> Items { get { return this.items; } set { items = value; } }

        protected virtual T Item { get { return this.item; } set { item = value; } }

        protected int Position { get { return this.position; } set { position = value; } }

        public static void LoadDesignData(System.Xml.XmlReader xml)
        {
            // Writes the same static field as CTextFrame.LoadDesignData, so whichever of the two
            // runs first supplies the data for both.
            if (CTextFrame.data == null)
            {
                CTextFrame.data = new CTextFrame.Data(xml);
            }
        }

        public virtual void run(CQuadSubControl.DelegateOnClick onFinish, Action<System.Windows.Point> onAction1, Action<System.Windows.Point> onAction2)
        {
            base.run(null, onAction1, onAction2);
            try
            {
                if (this.Title != null)
                {
                    this.Title.Disable();
                }
                this.selector = new CQuadSubControl();
                this.Children.Add(this.selector);
                // The selector's first two callbacks move between items and its fourth finishes
                // the frame; the third gets no handler.
                this.selector.run(this.OnPreviousItem, this.OnNextItem, null, onFinish);
                this.selector.Top(0);
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }

        public override void clear()
        {
            try
            {
                if (this.selector != null)
                {
                    this.selector.clear();
                    this.selector = null;
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
            finally
            {
                base.clear();
            }
        }

        public virtual void Show(List<T> items, int position)
        {
            this.items = items;
            this.position = position;
            // position must be a valid index into items, or the indexer throws.
            this.item = items[position];
            this.AdjustNavigation();
        }

        public override void Hide()
        {
            this.items = null;
            this.position = 0;
        }

        protected override void AdjustNavigation()
        {
            base.AdjustNavigation();
            // With 3 items, position 0 enables only right and position 2 only left. This needs run
            // and Show to have set selector and items.
            this.selector._leftActive = this.position > 0;
            this.selector._rightActive = this.position < this.items.Count - 1;
        }

        private void OnNextItem()
        {
            if (this.position < this.items.Count - 1)
            {
                ++this.position;
                this.View();
            }
        }

        private void OnPreviousItem()
        {
            if (this.position > 0)
            {
                --this.position;
                this.View();
            }
        }
    }
}
