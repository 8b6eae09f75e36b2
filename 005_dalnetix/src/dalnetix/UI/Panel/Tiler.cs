/*
 * A Canvas that lays out frames in a grid of columns by rows slots and pages through them, with an
 * optional navigator, scroll bar, background and brand icon. Shared layout is loaded once by
 * LoadDesignData into a static Data object on Tiler<CFrame>, and every tiler reads it through
 * DesignData. The intended order is: construct (Create also adds the tiler to a display), add
 * frames, call Run to build child controls and compute slot coordinates, then Show or Scroll to
 * place a page of frames. Hide(F) and Show(F) move frames between the visible list and a hidden
 * list. Clear stops everything and releases it.
 */
using dalnetix.Core.Attribute;
using dalnetix.Core.Extension;
using dalnetix.UI.Extension;
using dalnetix.UI.Frame;
using dalnetix.UI.Popup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace dalnetix.UI.Panel
{
    public class Tiler<F> : Canvas, IPopupVisualParent
      where F : CFrame
   {
        /// <summary>
        /// The Columns and Rows attributes give each design its grid shape. The slot count is their
        /// product, for example 2 × 3 = 6 for Grid_2x3.
        /// </summary>
        public enum Design : byte
      {
            [Columns(2), Rows(3)] Grid_2x3,
            [Columns(1), Rows(3)] Grid_1x3,
            [Columns(1), Rows(5)] Grid_1x5,
            [Columns(1), Rows(6)] Grid_1x6,
            [Columns(1), Rows(7)] Grid_1x7,
            [Columns(1), Rows(8)] Grid_1x8
      }

      /// <summary>
      /// Per-tiler settings that override the shared design data: the grid design, the top
      /// position, the height and the logo.
      /// </summary>
      public sealed class Configuration
      {
            private int columns;
            private int rows;

            private int top, height;

            public Design Design { get; private set; }
            public string Logo { get; private set; }
            
         public int Columns { get { return columns; } }
            public int Rows { get { return rows; } }

            public int Top { get { return top; } }
            public int Height { get { return height; } }

            /// <summary>
            /// Height is copied from the shared design data only if LoadDesignData has already run.
            /// Otherwise it stays 0.
            /// </summary>
            public Configuration(Design design, int top, string logo)
            {
                Design = design;
                columns = Design.Get<Columns>().AsInteger;
                rows = Design.Get<Rows>().AsInteger;
                this.top = top;
                if (Tiler<CFrame>.data != null)
                    height = Tiler<CFrame>.data.Height;
                Logo = logo;
            }

            public Configuration(XmlReader xml)
            {
                LoadData(xml);
            }

            /// <summary>
            /// When top or height is missing, the value falls back to the shared design data. That
            /// data must therefore be loaded before a Configuration is read from XML.
            /// </summary>
            private void LoadData(XmlReader xml)
            {
                xml.MoveToContent();

                if (xml.HasAttributes)
                {
                    Design = this.Design.Parse<Design>(xml.GetAttribute("design"));

                    columns = Design.Get<Columns>().AsInteger;
                    rows = Design.Get<Rows>().AsInteger;

                    if (!int.TryParse(xml.GetAttribute("top"), out top))
                        top = Tiler<CFrame>.data.Top;

                    if (!int.TryParse(xml.GetAttribute("height"), out height))
                        height = Tiler<CFrame>.data.Height;

                    Logo = xml.GetAttribute("logo");
                }
            }
        }

      private const string XamlExtension = ".xaml";
      /// <summary>
      /// For example, a background icon named "bg" in a 2-column, 3-row grid resolves to
      /// "bg_2x3.xaml".
      /// </summary>
      private const string BackgroundIconNameTemplate = "{0}_{1:D}x{2:D}.xaml";

      /// <summary>
      /// These are the column indexes into the second dimension of frameCoordinates.
      /// </summary>
      private const byte leftIndex = 0;
      private const byte topIndex = 1;
      
        /// <summary>
        /// Each closed generic type gets its own copy of this static field. Only
        /// Tiler&lt;CFrame&gt;'s copy is ever assigned, by LoadDesignData.
        /// </summary>
        private static Tiler<CFrame>.Data data = null;

      private CIconVector brand;
      private CIconVector background;

      private CNavigator navigator;
      private CPanelScroll scrollBar;

      private List<F> frames;
      /// <summary>
      /// Frames removed with Hide(F) are kept here, so that Show(F) can put them back and Clear can
      /// stop them.
      /// </summary>
      private List<F> hiddens;
      private Action<int> onAction = null;

      private string logo = null;
      private string backgroundIcon = null;

      /// <summary>
      /// Holds one row per slot with that slot's left and top offsets. CalculateFrameCoordinates
      /// fills it during Run.
      /// </summary>
      private double[,] frameCoordinates;

      private double frameWidth;
      private double frameHeight;

      private Design design;

      private int columns;
      private int rows;
      private int slots;

      private bool opaqueNavigator = false;

        public Tiler() : this(Design.Grid_2x3)
        {}

        /// <summary>
        /// This chains to the design constructor first, which applies the shared position and size.
        /// The configuration's top, height and logo then replace those values.
        /// </summary>
        public Tiler(Configuration configuration) : this(configuration.Design)
        {
            design = configuration.Design;
            this.Top(configuration.Top);
            Height = configuration.Height;
            logo = configuration.Logo;
        }

        /// <summary>
        /// Columns, rows and slots are fixed here from the design. Initialize sizes the frame list
        /// and the coordinate table from the slot count.
        /// </summary>
        public Tiler(Design design)
        {
            this.design = design;
            columns = this.design.Get<Columns>().AsInteger;
            rows = this.design.Get<Rows>().AsInteger;
            slots = columns * rows;

            Initialize();
        }

        public List<F> Frames
        {
            get { return frames; }
            protected set { frames = value; }
        }

        public string Logo
        {
            get { return logo; }
            set { logo = value; }
        }

        public string BackgroundIcon 
        {
            get { return backgroundIcon; }
            set { backgroundIcon = value; }
        }

        public bool OpaqueNavigator
        {
            get { return opaqueNavigator; }
            set { opaqueNavigator = value; }
        }

        public Action<int> OnAction
        {
            get { return onAction; }
            set { onAction = value; }
        }

        /// <summary>
        /// Popups opened inside this tiler are offset by the shared design Offset. That value
        /// equals the shared top unless the XML sets it.
        /// </summary>
        double IPopupVisualParent.TopOffset
        {
            get { return DesignData.Offset; }
        }

        protected CNavigator Navigator 
        {
            get { return navigator; }
        }

        protected CPanelScroll ScrollBar
        {
            get { return scrollBar; }
        }

        protected int Columns
        {
            get { return columns; }
        }

        protected int Rows
        {
            get { return rows; }
        }

        protected int Slots
        {
            get { return slots; }
        }

        public static Tiler<F> Create(System.Windows.Controls.Panel display)
        {
            return Create(Design.Grid_2x3, display);
        }
        
        public static Tiler<F> Create(Configuration configuration, System.Windows.Controls.Panel display)
        {
            return Create(new Tiler<F>(configuration), display);
        }

        public static Tiler<F> Create(Design design, System.Windows.Controls.Panel display)
        {
            return Create(new Tiler<F>(design), display);
        }

        /// <summary>
        /// Adds the tiler to the display's children before returning it, so callers get a tiler
        /// that is already attached.
        /// </summary>
        private static Tiler<F> Create(Tiler<F> tiler, System.Windows.Controls.Panel display)
        { 
            display.Children.Add(tiler);
            return tiler;
        }

        /// <summary>
        /// Only the first call has an effect. Later calls leave the loaded design data as it is,
        /// even when given different XML.
        /// </summary>
        public static void LoadDesignData(XmlReader xml)
        {
            if (Tiler<CFrame>.data == null)
                Tiler<CFrame>.data = new Tiler<CFrame>.Data(xml);
        }

        /// <summary>
        /// Falls back to Tiler&lt;CFrame&gt;'s data whenever this closed type's own static copy is
        /// null. This is always the case for any F other than CFrame.
        /// </summary>
        private static Tiler<CFrame>.Data DesignData
        {
            get { return data == null ? Tiler<CFrame>.data : data; }
        }

        public void Insert(int index, F frame)
        {
            frames.Insert(index, frame);
        }

        public void Add(F frame)
        {
            frames.Add(frame);
        }

        public bool Remove(F frame)
        {
            return frames.Remove(frame);
        }

        /// <summary>
        /// Builds the child controls in this order: background, frames, scroll bar, navigator,
        /// brand. Slot coordinates are computed last, so ShowFrames and Scroll have no valid layout
        /// until Run has completed. Any exception is logged, and whatever was built before it stays
        /// in place.
        /// </summary>
        public virtual void Run()
        {
            try
            {
                if (DesignData.BackgroundData != null)
                {
                    background = new CIconVector(DesignData.BackgroundData);

                    // The background is clipped so that it never extends below the tiler's own
                    // height.
                    if (background._height > Height)
                        background._height = (int) Height;

                    background.run(this);

                    // An explicitly set BackgroundIcon wins. Otherwise the name is derived from
                    // the design icon and the grid shape.
                    if (!string.IsNullOrEmpty(backgroundIcon))
                        background._icon = backgroundIcon;
                    else
                        background._icon = DetectBackground();
                }

                if(frames != null)
                {
                  foreach (F frame in frames)
                  {
                      Children.Add(frame);
                      frame.Start();
                  }
                }

                // A tiler whose Top was never set is treated as sitting at the shared top. For
                // example, a shared top of 100 and a tiler top of 160 give an offset of 60.
                double? topOffset = double.IsNaN(this.Top()) ? DesignData.Top : this.Top();
                double? offset = topOffset - DesignData.Top;

                if (DesignData.ScrollBarData != null)
                {
                    scrollBar = new CPanelScroll(DesignData.ScrollBarData);
                    Children.Add(scrollBar);

                    // With a non-zero offset, the scroll bar's height and scroll range both shrink
                    // by that offset. In the example above, both lose 60.
                    if (offset != 0d || offset == null)
                    {
                        scrollBar.Height -= (double)offset;
                        scrollBar.ScrollRange -= (int)offset;
                    }

                    scrollBar.run();
                    // Sizes the scroll bar from the slot count and the number of frames. Frames
                    // must not be null at this point.
                    scrollBar.calcSize(slots, frames.Count);
                }

                if (DesignData.NavigatorData != null)
                {
                    navigator = new CNavigator(slots, columns);

                    if (offset != 0d || offset == null)
                        navigator.Top(DesignData.NavigatorData.Top - (double)offset);

                    navigator.OpaqueBackground = opaqueNavigator;
                    Children.Add(navigator);
                    // The navigator calls back into Scroll when the page changes and into Execute
                    // when its action button is pressed. The button is shown as available only
                    // when OnAction is set.
                    navigator.Run(Scroll, Execute);
                    navigator.ActionButtonAvailable = onAction != null;
                    navigator.Reset(frames.Count);
                }

                // The brand icon needs brand design data, a non-empty logo and a navigator. It is
                // drawn on the navigator and takes the action button's place, which is deactivated
                // and has its text cleared.
                if (DesignData.BrandData != null && !string.IsNullOrEmpty(logo) && navigator != null)
                {
                    brand = new CIconVector(DesignData.BrandData);
                    brand.run(navigator);

                    navigator.ActionButton._active = false;
                    navigator.ActionButton._text = null;

                    brand._icon = logo;
                }

                CalculateFrameCoordinates();
            }
            catch (Exception ex)
            {
                CLog.logError(GetType().FullName, ex);
            }
        }

        /// <summary>
        /// Disables, stops and removes every visible frame, and stops every hidden frame, which was
        /// never a child. The background, scroll bar, navigator and brand are then cleared.
        /// Afterwards frames and hiddens are null.
        /// </summary>
        public virtual void Clear()
        {
            try
            {
                if (frames != null)
                {
                    for (int i = 0; i < frames.Count; i++)
                    {
                        var frame = frames[i];

                        frame.Disable();
                        frame.Stop();

                        Children.Remove(frame);

                        frame = null;
                    }

                    frames.Clear();
                    frames = null;
                }

                if(hiddens != null)
                {
                    for (int i = 0; i < hiddens.Count; i++)
                    {
                        var frame = hiddens[i];
                        frame.Stop();

                        frame = null;
                    }

                    hiddens.Clear();
                    hiddens = null;
                }

                if (background != null)
                {
                    background.clear();
                    background = null;
                }

                if (scrollBar != null)
                {
                    scrollBar.clear();
                    Children.Remove(scrollBar);
                    scrollBar = null;
                }

                if (navigator != null)
                {
                    navigator.Clear();
                    Children.Remove(navigator);
                    navigator = null;
                }

                if (brand != null)
                {
                    brand.clear();
                    brand = null;
                }
            }
            catch (Exception ex)
            {
                CLog.logError(GetType().FullName, ex);
            }
        }

        public void Show()
        {
            Show(0);
        }

        /// <summary>
        /// The navigator is synchronized before scrolling so that its position matches the page
        /// being shown. The tiler itself is enabled last.
        /// </summary>
        public void Show(int index)
        {
            if (navigator != null)
                navigator.Synchronize(index);

            Scroll(index);
            this.Enable();
        }

        /// <summary>
        /// Each frame is collapsed individually before the tiler is collapsed.
        /// </summary>
        public void Hide()
        {
            CollapseFrames();
            this.Collapse();
        }

        public void Show(F frame)
        {
            Show(frame, 0);
        } 

        /// <summary>
        /// Does nothing for a frame that is already visible. Otherwise it scrolls to the first page
        /// when the insert index falls inside it. For example, with 6 slots, index 4 scrolls to 0
        /// and index 8 scrolls to 8.
        /// </summary>
        public void Show(F frame, int index)
        {
            if (!frames.Contains(frame))
            {
                hiddens.Remove(frame);

                frames.Insert(index, frame);
                frame.Enable();

                if (navigator != null)
                    navigator.Synchronize(frames.Count, navigator.Position);

                if(scrollBar != null)
                  scrollBar.calcSize(slots, frames.Count);

                Scroll(index < slots ? 0 : index);
            }
        }

        /// <summary>
        /// A removed frame moves to the hidden list and is disabled. The view then re-scrolls to
        /// the navigator's current position, or to 0 when there is no navigator.
        /// </summary>
        public bool Hide(F frame)
        {
            bool result = frames.Remove(frame);

            if (result)
            {
                hiddens.Add(frame);
                frame.Disable();

                if (navigator != null)
                    navigator.Synchronize(frames.Count, navigator.Position);

                if (scrollBar != null)
                    scrollBar.calcSize(slots, frames.Count);

                Scroll(navigator != null ? navigator.Position : 0);
            }
               
            return result;
        }

        /// <summary>
        /// i walks the frame list and j walks the slots. When all frames fit in the slots, the page
        /// always starts at 0. Example with 6 slots and 10 frames: start 6 places frames 6 to 9
        /// into slots 0 to 3.
        /// </summary>
        public virtual void ShowFrames(int start)
        {
            int i = frames.Count > slots ? start : 0;
            int j = 0;

            int end = Math.Min(start + slots, frames.Count);

            for (; i < end; i++, j++)
            {
                var frame = frames[i];

                frame.Left(frameCoordinates[j, leftIndex]);
                frame.Top(frameCoordinates[j, topIndex]);

                frame.Width = frameWidth;
                frame.Height = frameHeight;

                frame.Enable();
            }
        }

        /// <summary>
        /// All visible frames are disabled first, so that frames from the previous page do not stay
        /// visible beside the new one.
        /// </summary>
        protected virtual void Scroll(int index)
        {
            HideFrames();
         
            ShowFrames(index);
            CalculateScrollBar(index);
        }

        /// <summary>
        /// The scroll bar position is counted in rows. For example, index 6 with 2 columns gives
        /// row 3.
        /// </summary>
        protected void CalculateScrollBar(int index)
        {
            if (scrollBar != null)
                scrollBar._pos = index / columns;              
        }

        /// <summary>
        /// Fills the slots row by row, left to right. Example: a 400 × 600 tiler with a 2x3 design
        /// gives 200 × 200 frames, with slot 0 at (0,0), slot 1 at (200,0) and slot 2 at (0,200).
        /// </summary>
        private void CalculateFrameCoordinates()
        {
            double left = 0d, top = 0d;

            double frameWidth = Width / columns;
            double frameHeight = Height / rows;

            for (int i = 0; i < slots; i++)
            {
                // clear is true at the first slot of every row except the first row. It resets
                // left to 0 and moves top down by one frame height.
                bool clear = i >= columns && i % columns == 0;

                left = clear ? 0d : left;
                top += clear ? frameHeight : 0d;

                frameCoordinates[i, leftIndex] = left;
                frameCoordinates[i, topIndex] = top;

                left += frameWidth;
            }

            this.frameWidth = frameWidth;
            this.frameHeight = frameHeight;
        }

        /// <summary>
        /// Only frames that are currently visible get Disable called on them.
        /// </summary>
        private void HideFrames()
        {
            if (frames != null && frames.Count > 0)
            {
                foreach (F frame in frames)
                {
                    if (frame.IsVisible)
                        frame.Disable();
                }
            }
        }

        private void CollapseFrames()
        {
            if (frames != null && frames.Count > 0)
            {
                foreach (F frame in frames)
                {
                    frame.Collapse();
                }
            }
        }

        /// <summary>
        /// Position and size come from the shared design data only if it was loaded before
        /// construction. The tiler starts disabled until Show enables it.
        /// </summary>
        private void Initialize()
        {
            frames = new List<F>(slots);
            frameCoordinates = new double[slots, 2];
            hiddens = new List<F>();

            if (DesignData != null)
            {
                this.Left(DesignData.Left);
                this.Top(DesignData.Top);

                Width = DesignData.Width;
                Height = DesignData.Height;
            }

            this.Disable();
        }

        private void Execute(int index)
        {
            if (onAction != null)
                onAction(index);
        }

        /// <summary>
        /// Used by Run only when no BackgroundIcon was set.
        /// </summary>
        private string DetectBackground()
        {
            return string.Format(BackgroundIconNameTemplate, DesignData.BackgroundData._icon, columns, rows);
        }

      
        /// <summary>
        /// The shared layout read from one XML element: position, size, popup offset and design
        /// from its attributes, plus optional brand, background, navigator and scroll bar child
        /// elements.
        /// </summary>
        private sealed class Data
        {
            private int left, top, width, height;

            private int offset;

            public Design Design { get; private set; }

            public CIconVectorData BrandData { get; private set; }
            public CIconVectorData BackgroundData { get; private set; }

            public CNavigator.Data NavigatorData { get; private set; }
            public CPanelScrollData ScrollBarData { get; private set; }

            public int Left { get { return left; } }
            public int Top { get { return top; } }

            public int Width { get { return width; } }
            public int Height { get { return height; } }

            public int Offset { get { return offset; } }

            public Data(XmlReader xml)
            {
                LoadData(xml);
            }

            private void LoadData(XmlReader xml)
            {
                xml.MoveToContent();

                if (xml.HasAttributes)
                {
                    int.TryParse(xml.GetAttribute("top"), out top);
                    int.TryParse(xml.GetAttribute("left"), out left);
                    int.TryParse(xml.GetAttribute("width"), out width);
                    int.TryParse(xml.GetAttribute("height"), out height);

                    // When no offset attribute is present, the popup offset equals the top value.
                    if (!int.TryParse(xml.GetAttribute("offset"), out offset))
                        offset = top;

                    Design = this.Design.Parse<Design>(xml.GetAttribute("design"));
                }

                // The loop reads every remaining node of the reader and does not stop at this
                // element's end tag. Element names it doesn't recognize are ignored.
                while (xml.Read())
                {
                    switch (xml.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xml.Name)
                            {
                                case "ico_brand":
                                    BrandData = new CIconVectorData(xml);
                                    break;

                                case "ico_background":
                                    BackgroundData = new CIconVectorData(xml);
                                    break;

                                case "navigator":
                                    // ReadSubtree limits the navigator parser to the navigator
                                    // element. Disposing the subtree reader leaves the outer
                                    // reader at that element's end.
                                    using (XmlReader nav = xml.ReadSubtree())
                                        NavigatorData = CNavigator.LoadDesignData(nav);

                                    break;

                                case "scroll":
                                    ScrollBarData = new CPanelScrollData(xml);

                                    break;
                            }
                        break;
                  }
               }
            }
         }
      }
}
