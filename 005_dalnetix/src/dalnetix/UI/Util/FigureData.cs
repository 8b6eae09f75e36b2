/*
 * Reads the layout of a WPF Figure from the attributes of the current XML element: width and
 * height as value-and-unit pairs, horizontal and vertical anchors by enum name, and padding as a
 * thickness. The conversion helpers in XmlWpfConversionUtils parse the text, and the results are
 * exposed through read-only properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using dalnetix.Core.Extension;

namespace dalnetix.UI.Util
{
    public sealed class FigureData
    {
        private FigureLength width;
        private FigureLength height;
        private FigureHorizontalAnchor horizontalAnchor;
        private FigureVerticalAnchor verticalAnchor;

        public FigureData(XmlReader xml)
        {
            LoadData(xml);
        }

        public FigureLength Width
        {
            get { return width; }
        }

        public FigureLength Height
        {
            get { return height; }
        }

        public FigureHorizontalAnchor HorizontalAnchor
        {
            get { return horizontalAnchor; }
        }

        public FigureVerticalAnchor VerticalAnchor
        {
            get { return verticalAnchor; }
        }

        public Thickness Padding
        {
            get;

            private set;
        }

        /// <summary>
        /// Without any attributes every value keeps its default, so Padding is zero on all sides; a
        /// single attribute that is missing or malformed falls back to the helpers' zero results.
        /// </summary>
        private void LoadData(XmlReader xml)
        {
            xml.MoveToContent();

            if (xml.HasAttributes)
            {
                width = XmlWpfConversionUtils.CreateFigureLength(xml.GetAttribute("width"));
                height = XmlWpfConversionUtils.CreateFigureLength(xml.GetAttribute("height"));
                horizontalAnchor = horizontalAnchor.Parse<FigureHorizontalAnchor>(xml.GetAttribute("horizontalAnchor"));
                verticalAnchor = verticalAnchor.Parse<FigureVerticalAnchor>(xml.GetAttribute("verticalAnchor"));
                Padding = XmlWpfConversionUtils.CreateThickness(xml.GetAttribute("padding"));
            }
        }
    }
}
