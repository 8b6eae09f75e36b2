/*
 * Builds a borderless text box from attributes read off an XML element and places it on its parent
 * panel. Data parses the attributes and fills in defaults. The constructor then applies position,
 * size, background, font, editability, wrapping, alignment and scroll bar modes, and adds the box
 * to the parent's children. An explicit font size overrides the size that comes from a font entry.
 */
using dalnetix.Core.Extension;
using dalnetix.UI.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;

namespace dalnetix.UI.Panel
{
  public sealed class CTextBox : TextBox
  {
        private Data data;

        public CTextBox()
        {}

        /// <summary>
        /// Constructing the box with data attaches it to the parent at once. The position is set
        /// through Canvas attached properties, so it only has an effect when the parent is a
        /// Canvas.
        /// </summary>
        public CTextBox(Data data, System.Windows.Controls.Panel parent)
        {
            this.data = data;

            SetValue(Canvas.LeftProperty, data.Coordinate.Left);
            SetValue(Canvas.TopProperty, data.Coordinate.Top);
            
            Width = data.Coordinate.Width;
            Height = data.Coordinate.Height;

            BrushConverter brushConverter = new BrushConverter();

            // The background is set only when a color attribute was present. The string is turned
            // into a brush by WPF's BrushConverter.
            if (data.BackgroundColor != null)
                Background = brushConverter.ConvertFromString(data.BackgroundColor) as Brush;

            // A font id of 0 or less means no font entry is used. In that case the font size and
            // foreground keep their TextBox defaults unless a size is given.
            if (data.FontID > 0)
            {
                CFontItem font = CFonts.getFont(data.FontID);

                if (font != null) 
                {
                    FontSize = font.Size;
                    Foreground = new SolidColorBrush(font.Color);
                }
            }

            // This runs after the font lookup, so an explicit size wins. For example, font="3"
            // with size="14" ends up at 14, and font="3" with no size keeps the font's own size.
            if (data.FontSize > 0d)
                FontSize = data.FontSize;

            IsReadOnly = !data.Editable;

            TextWrapping = data.WrapMode;
            TextAlignment = data.TextAlignment;

            HorizontalScrollBarVisibility = data.HorizontalScrollBarMode;
            VerticalScrollBarVisibility = data.VerticalScrollBarMode;

            Initialize();

            parent.Children.Add(this);
        }

        private void Initialize()
        {
            BorderThickness = new Thickness(0d);
        }

        public sealed class Data
        {
            public Coordinate Coordinate { get; private set; }
            public string BackgroundColor { get; private set; }

            public int FontID { get; private set; }
            public double FontSize { get; private set; }

            public bool Editable { get; private set; }

            public TextWrapping WrapMode { get; private set; }
            public TextAlignment TextAlignment { get; private set; }

            public ScrollBarVisibility HorizontalScrollBarMode { get; private set; }
            public ScrollBarVisibility VerticalScrollBarMode { get; private set; }

            /// <summary>
            /// The wrap and scroll bar defaults are set before LoadData runs, and LoadData never
            /// reads them from attributes. These values therefore always reach the text box
            /// unchanged.
            /// </summary>
            public Data(XmlReader xml)
            {
                WrapMode = TextWrapping.Wrap;

                HorizontalScrollBarMode = ScrollBarVisibility.Hidden;
                VerticalScrollBarMode = ScrollBarVisibility.Auto;

                LoadData(xml);
            }

            private void LoadData(XmlReader xml)
            {
                // MoveToContent skips whitespace and declarations so that the attributes are read
                // from the element itself.
                xml.MoveToContent();

                if (xml.HasAttributes)
                {
                    int left;
                    int top;

                    int width;
                    int height;

                    double fontSize;

                    // A missing or non-numeric attribute makes TryParse leave the value at 0. For
                    // example, a missing width gives a zero-width box.
                    int.TryParse(xml.GetAttribute("left"), out left);
                    int.TryParse(xml.GetAttribute("top"), out top);

                    int.TryParse(xml.GetAttribute("width"), out width);
                    int.TryParse(xml.GetAttribute("height"), out height);

                    Coordinate = new Coordinate(left, top, width, height);

                    BackgroundColor = xml.GetAttribute("color");

                    int id;
                    int.TryParse(xml.GetAttribute("font"), out id);

                    FontID = id;

                    // When size is missing or can't be parsed, the default depends on the font.
                    // With a font id the size becomes 0, which the constructor treats as "use the
                    // font's size". Without one it becomes 10.
                    if (!double.TryParse(xml.GetAttribute("size"), out fontSize))
                        fontSize = (id > 0) ? 0d : 10d;

                    FontSize = fontSize;

                    bool editable;
                    // Editable is true only when the attribute parses as a boolean true, such as
                    // "true" or "True". A missing or other value leaves the box read-only.
                    Editable = bool.TryParse(xml.GetAttribute("editable"), out editable) && editable;

                    TextAlignment = this.TextAlignment.Parse<TextAlignment>(xml.GetAttribute("alignment"));
                }
            }
        }
  }
}
