/*
 * Places a read-only, scrollable flow document at a fixed position and size inside a panel, styled
 * from XML attributes. The nested Data class parses the root element's attributes into
 * coordinates, colours, font settings, line height, padding and alignment. It then passes each
 * child element to a virtual hook that subclasses override for extra content. The view constructor
 * applies that data to itself and its FlowDocument, builds one paragraph holding a single empty
 * Run, and adds itself to the given panel.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using dalnetix.Core.Extension;
using dalnetix.UI.Util;
using XmlWpfConversionUtils = dalnetix.UI.Util.XmlWpfConversionUtils;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;
namespace dalnetix.UI.Panel {
    public class CFlowDocumentView : FlowDocumentScrollViewer {
        #region Members

        private Data data;

        private Paragraph paragraph;
        private Run body;

        #endregion

        #region Base Methods

        #region Construct

        public CFlowDocumentView() {
            // The data constructor chains here, so Document exists before any of its properties
            // are set.
            Document = new FlowDocument();
        }

        public CFlowDocumentView(
            Data data,
            System.Windows.Controls.Panel parent
        ) : this() {
            #region Set variables

            this.data = data;

            // These attached properties position the view only when the parent lays out its
            // children as a Canvas.
            SetValue(Canvas.LeftProperty, data.Coordinate.Left);
            SetValue(Canvas.TopProperty, data.Coordinate.Top);
            Width = data.Coordinate.Width;
            Height = data.Coordinate.Height;

            Document.LineHeight = data.LineHeight;
            Document.PagePadding = data.PagePadding;
            Document.TextAlignment = data.TextAlignment;

            BrushConverter colorConv = new BrushConverter();

            #region Default Values

            if (data.BackgroundColor != null) {
                Document.Background = (Brush) colorConv.ConvertFromString(data.BackgroundColor);
            }

            // Font settings are layered: a registered font id supplies size and colour, then a
            // positive explicit font size and a non-empty font colour override them. For example,
            // font=3 without fontSize parses fontSize as 0.0, so the registered font's size stays.
            if (data.FontID > 0) {
                CFontItem font = CFonts.getFont(data.FontID);

                if (font != null) {
                    FontSize = font.Size;
                    Foreground = new SolidColorBrush(font.Color);
                }
            }

            if (data.FontSize > 0) {
                FontSize = data.FontSize;
            }

            if (!String.IsNullOrEmpty(data.FontColor)) {
                Foreground = (Brush) colorConv.ConvertFromString(data.FontColor);
            }
            
            // The control's resolved font size is copied onto the document only after all
            // overrides have been applied.
            Document.FontFamily = CText.getFontFamily();
            Document.FontSize = FontSize;

            #endregion

            paragraph = new Paragraph();
            body = new Run();

            // Must come after data is stored, because it reads the scroll bar modes from it.
            InitializeSettings();

            paragraph.Inlines.Add(body);
            Document.Blocks.Add(paragraph);
            parent.Children.Add(this);

            #endregion
        }

        #endregion

        #endregion

        #region Public Properties

        public Paragraph Paragraph {
            get { return paragraph; }
        }

        public Run Body {
            get { return body; }
        }

        #endregion

        #region Private Methods

        private void InitializeSettings() {
            #region Set values

            IsSelectionEnabled = false; // Avoid copy text

            HorizontalScrollBarVisibility = data.HorizontalScrollBarMode;
            VerticalScrollBarVisibility = data.VerticalScrollBarMode;

            #endregion
        }

        #endregion

        #region Data

        public class Data {
            #region Members

            private int fontID;
            private double fontSize;
            private double lineHeight;

            #endregion

            #region Construct

            public Data(XmlReader xml) {

                // These setters are private and no shown parsing changes them, so both scroll bars
                // stay hidden.
                HorizontalScrollBarMode = ScrollBarVisibility.Hidden;
                VerticalScrollBarMode = ScrollBarVisibility.Hidden;

                LoadData(xml);
            }

            #endregion

            #region Public Properties

            public Coordinate Coordinate { get; private set; }
            public String BackgroundColor { get; private set; }
            public int FontID {
                get { return fontID; }
                private set { fontID = value; }
            }
            public double FontSize {
                get { return fontSize; }
                private set { fontSize = value; }
            }
            public String FontColor { get; private set; }
            public double LineHeight {
                get { return lineHeight; }
                private set { lineHeight = value; }
            }
            public Thickness PagePadding { get; private set; }
            public TextAlignment TextAlignment { get; private set; }
            public ScrollBarVisibility HorizontalScrollBarMode { get; private set; }
            public ScrollBarVisibility VerticalScrollBarMode { get; private set; }

            #endregion

            #region Protected Methods

            protected void LoadData(XmlReader xml) {
                // Skips the declaration and whitespace, so the attributes read are those of the
                // root element.
                xml.MoveToContent();

                // Without attributes nothing here is parsed: Coordinate stays null, which the view
                // constructor dereferences, and the numeric values stay at zero.
                if (xml.HasAttributes) {
                    int left, top, width, height;

                    // A missing or non-numeric attribute leaves the value at 0, since TryParse
                    // sets its out argument to zero on failure.
                    int.TryParse(xml.GetAttribute("left"), out left);
                    int.TryParse(xml.GetAttribute("top"), out top);
                    int.TryParse(xml.GetAttribute("width"), out width);
                    int.TryParse(xml.GetAttribute("height"), out height);

                    Coordinate = new Coordinate(left, top, width, height);
                    BackgroundColor = xml.GetAttribute("color");
                    FontColor = xml.GetAttribute("fontColor");

                    int.TryParse(xml.GetAttribute("font"), out fontID);

                    // This parse uses the current culture. The fallback is 0.0 when a font id is
                    // given, so the registered font's size is not overridden, and 10.0 otherwise.
                    if (!double.TryParse(xml.GetAttribute("fontSize"), out fontSize)) {
                        fontSize = (fontID > 0) ? 0.0 : 10.0;
                    }

                    // Parsed with the invariant culture, so lineHeight="1.5" reads as 1.5 in any
                    // locale; a missing or bad value becomes 12.0.
                    if (!double.TryParse(xml.GetAttribute("lineHeight"), NumberStyles.Number, CultureInfo.InvariantCulture, out lineHeight)) {
                        lineHeight = 12.0;
                    }

                    PagePadding = XmlWpfConversionUtils.CreateThickness(xml.GetAttribute("padding"));
                    TextAlignment = EnumExtensions.Parse<TextAlignment>(TextAlignment, xml.GetAttribute("alignment"));
                }

                // Every child element reaches the default branch and is handed to
                // LoadDataAdditions through its own subtree. After the subtree is disposed, the
                // outer reader sits on that element's end, so grandchildren are never seen by this
                // loop.
                while (xml.Read()) {
                    switch (xml.NodeType) {
                        case XmlNodeType.Element:

                            switch (xml.Name) {
                                default:
                                    using (XmlReader sub = xml.ReadSubtree()) {
                                        LoadDataAdditions(sub);
                                    }
                                    break;
                            }

                            break;
                    }
                }
            }
            
            /// <summary>
            /// Called from LoadData inside the Data constructor, so overrides run before derived
            /// constructor bodies; the reader they get covers a single child element.
            /// </summary>
            protected virtual void LoadDataAdditions(XmlReader xml) {
                
            }
            #endregion
        }

        #endregion
    }
}
