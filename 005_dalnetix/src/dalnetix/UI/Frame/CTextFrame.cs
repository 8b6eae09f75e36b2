/*
 * A scrollable text view built from shared design data: an optional title, a flow document, an
 * action bar and an optional scroll bar. run builds these parts. The document's Loaded event then
 * finds the inner ScrollViewer, which exists only once the document's visual tree is built.
 * Line-by-line paging moves a tracked vertical position by one line height. Every scroll change
 * updates the scroll bar position and enables or disables the scroll buttons. Show sets the title
 * and text and returns to the top.
 */
using System;
using System.Windows;
using System.Xml;
using System.Windows.Controls;
using dalnetix.UI.Panel;
using dalnetix.UI.Extension;

namespace dalnetix.UI.Frame
{
    public abstract class CTextFrame : CArea
    {
        public class Data : CArea.Data
        {
            public Data(XmlReader xml)
                : base(xml)
            {
            }

            public CTextData TitleData { get; protected set; }

            public CFlowDocumentView.Data DocumentData { get; protected set; }

            public CActionBar<CCustomClickArea, CCustomClickArea.Data>.Data ActionBarData { get; protected set; }

            public CPanelScrollData ScrollBarData { get; protected set; }

            /// <summary>
            /// Called for each top-level child element with a reader over just that element. Known
            /// names fill their part's data, and the document and bar get their own subtree reader
            /// so their parsers stop at the element's end. Anything else goes to the base hook,
            /// which does nothing in CArea, so it is skipped whole.
            /// </summary>
            protected override void LoadDataAdditions(XmlReader xml)
            {
                while (xml.Read())
                {
                    XmlNodeType nodeType = xml.NodeType;
                    if (nodeType == XmlNodeType.Element)
                    {
                        string name = xml.Name;
                        switch (name)
                        {
                            case "title":
                                this.TitleData = new CTextData(xml);
                                break;
                            case "document":
                                using (XmlReader sub = xml.ReadSubtree())
                                {
                                    this.DocumentData = new CFlowDocumentView.Data(sub);
                                }
                                break;
                            case "bar":
                                using (XmlReader sub = xml.ReadSubtree())
                                {
                                    this.ActionBarData = new CActionBar<CCustomClickArea,CCustomClickArea.Data>.Data(sub);
                                }
                                break;
                            case "scroll":
                                this.ScrollBarData = new CPanelScrollData(xml);
                                break;
                            default:
                                using (XmlReader sub = xml.ReadSubtree())
                                {
                                    base.LoadDataAdditions(sub);
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared by CTextFrame and CTextListFrame and set only by the first LoadDesignData call.
        /// The parameterless constructor hands it to CArea at construction, so it must be loaded
        /// before any frame is created.
        /// </summary>
        protected static Data data;
        private CText title;
        private CPanelScroll scrollBar;
        private CCustomActionBar actionBar;
        private CFlowDocumentView document;
        private ScrollViewer scroller;
        /// <summary>
        /// Tracked scroll offset in pixels, moved by one line height per step. The scroll bar
        /// position and AdjustNavigation are both derived from it rather than from the
        /// ScrollViewer's own offset.
        /// </summary>
        private double verticalPosition;

        public CTextFrame()
            : base(data)
        {
        }

        protected CTextFrame(Data data)
            : base(data)
        {
        }

        public abstract string Header { get; }
        public abstract string Content { get; }

        protected CText Title { get { return this.title; } private set { title = value; } }

        protected CPanelScroll ScrollBar { get { return this.scrollBar;} private set { scrollBar = value; } }

        protected CCustomActionBar ActionBar { get { return this.actionBar; } private set { actionBar = value; } }

        protected virtual CFlowDocumentView Document { get { return this.document; } set { document = value; } }

        protected ScrollViewer Scroller { get { return this.scroller; } set { scroller = value; } }

        protected double VerticalPosition { get { return verticalPosition; } set { verticalPosition = value; } }

        public static void LoadDesignData(XmlReader xml)
        {
            if (data == null)
            {
                data = new Data(xml);
            }
        }

        /// <summary>
        /// The action bar gets the caller's three handlers unchanged plus two more that scroll the
        /// text back or forward by one line.
        /// </summary>
        public virtual void run(Action<System.Windows.Point> onFinish, Action<Point> onAction1, Action<System.Windows.Point> onAction2)
        {
            base.run();
            try
            {
                if (data.TitleData != null)
                {
                    this.title = CText.create(data.TitleData, this);
                }
                this.actionBar = new CCustomActionBar(data.ActionBarData);
                this.Children.Add(this.ActionBar);
                this.actionBar.run(onFinish, onAction1, onAction2, this.OnPrevious, this.OnNext);

                if (data.ScrollBarData != null)
                {
                    this.scrollBar = new CPanelScroll(data.ScrollBarData);
                    this.Children.Add(this.scrollBar);
                    this.scrollBar.run();
                }

                this.CreateDocument();
                // The ScrollViewer inside the document cannot be reached until the document is
                // loaded, so scroll setup waits for this event.
                this.Document.Loaded += this.OnDocumentLoaded;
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
                if (this.title != null)
                {
                    this.title.clear();
                    this.Children.Remove(this.title);
                    this.title = null;
                }
                if (this.actionBar != null)
                {
                    this.actionBar.clear();
                    this.actionBar = null;
                }
                if (this.scrollBar != null)
                {
                    this.scrollBar.clear();
                    this.Children.Remove(this.scrollBar);
                    this.scrollBar = null;
                }
                // base.clear in the finally block releases the background icon even when a step
                // above throws.
                this.Document = null;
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

        public virtual void Show(string title, string content)
        {
            if (this.title != null)
                this.title._text = title;
            // The text goes in first and the scroll is reset after it, so new content starts at
            // the top.
            this.PrepareText(content);
            this.AdjustNavigation();
        }

        public virtual void Hide()
        {
        }

        protected virtual void CreateDocument()
        {
            this.Document = new CFlowDocumentView(data.DocumentData, this);
        }

        protected void PrepareText(string text)
        {
            this.Document.Body.Text = text;
        }

        protected virtual void View()
        {
            this.AdjustNavigation();
        }

        protected virtual void AdjustNavigation()
        {
            // Only a positive position is reset, so at the top the ScrollViewer is left alone; a
            // position of 40 is set back to 0 and the view scrolled there.
            if (this.VerticalPosition > 0)
            {
                this.VerticalPosition = 0;
                if (this.scroller != null)
                {
                    this.scroller.ScrollToVerticalOffset(this.VerticalPosition);
                }
            }
        }

        private void OnNext(Point point)
        {
            if (this.scroller != null)
            {
                // The tracked position grows before the scroll call, so with a line height of 20,
                // three presses from 0 scroll to 60.
                this.scroller.ScrollToVerticalOffset(verticalPosition += this.Document.Document.LineHeight);
            }
        }

        private void OnPrevious(Point point)
        {
            if (this.scroller != null)
            {
                this.scroller.ScrollToVerticalOffset(verticalPosition -= this.Document.Document.LineHeight);
            }
        }

        private void OnDocumentLoaded(object sender, RoutedEventArgs args)
        {
            this.scroller = this.Document.GetVisualChild<ScrollViewer>();
            if (this.scroller != null)
            {
                // Starting from the document's top page padding means that, when the padding is
                // above zero, the next AdjustNavigation sees a positive position and scrolls back
                // to 0.
                this.verticalPosition = this.Document.Document.PagePadding.Top;
                this.scroller.ScrollChanged += this.OnScrollChanged;
                this.AdjustScrollBar();
                this.AdjustScrollButtons();
            }
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs args)
        {
            // A position of 0, as left by AdjustNavigation, triggers a fresh size calculation
            // because the content may have changed.
            if (verticalPosition == 0)
            {
                this.AdjustScrollBar();
            }
            if (this.scrollBar != null)
            {
                // The bar position is the whole number of lines scrolled: 50 pixels at a line
                // height of 20 gives 2.
                this.scrollBar._pos = (int) (verticalPosition / this.Document.Document.LineHeight);
            }
            this.AdjustScrollButtons();
        }

        private void AdjustScrollBar()
        {
            if (this.scroller != null && this.scrollBar != null)
            {
                // Both values are in lines, rounded: a 200-pixel viewport over 300 more scrollable
                // pixels at a line height of 20 gives 10 visible lines of 25 in total.
                this.scrollBar.calcSize((int)Math.Round(this.scroller.ViewportHeight / this.Document.Document.LineHeight), (int)Math.Round((this.scroller.ViewportHeight + this.scroller.ScrollableHeight) / this.Document.Document.LineHeight));
            }
        }

        private void AdjustScrollButtons()
        {
            if (this.scroller!=null && this.actionBar!=null)
            {
                // Entry 4 is enabled when there is text above the viewport, and entry 5 when there
                // is text below it.
                this.actionBar[4].Active = this.scroller.VerticalOffset > 0;
                this.actionBar[5].Active = this.scroller.VerticalOffset < this.scroller.ScrollableHeight;
            }
        }
    }
}
