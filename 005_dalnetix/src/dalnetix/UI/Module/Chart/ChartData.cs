/*
 * Holds bar chart layout data parsed from XML: x-axis settings, bar dimensions, per-color bar icon
 * file names, and the detail chart that groups three bar layers with an axis. Numeric attributes
 * are read with TryParse, so a missing or invalid one becomes 0. BarChartDetailData walks the
 * children of its element and hands the reader to BarChartData and ChartAxisXData. These read
 * attributes from the current element, then pass the reader on to the icon and text data
 * constructors.
 */
using System.Xml;
using dalnetix.Core;

namespace dalnetix.UI.Module.Chart
{
    #region Data
    class ChartAxisXData
    {
        internal int Count;
        internal int Space1;
        internal int Space2;
        internal int Ignore;
        internal CTextData LabelData;

        public ChartAxisXData(XmlReader _xml)
        {
            loadXmlData(_xml);
        }

        private void loadXmlData(XmlReader _xml)
        {
            // Each TryParse writes 0 to the field when the attribute is missing or not a number.
            int.TryParse(_xml.GetAttribute("count"), out Count);
            int.TryParse(_xml.GetAttribute("space1"), out Space1);
            int.TryParse(_xml.GetAttribute("space2"), out Space2);
            int.TryParse(_xml.GetAttribute("ignore"), out Ignore);
            // The label text data is read from the same axis_x element as the numbers.
            LabelData = new CTextData(_xml);
        }
    }

    class BarChart_BarIconData
    {
        internal string icon = "";
        internal string icon_active = "";
        internal string icon_neutral = "";
        internal string icon_layer1 = "";
        internal string icon_layer1_active = "";
        internal string icon_layer2 = "";
        internal string icon_layer2_active = "";

        /// <summary>
        /// Every icon name begins with this prefix and ends in .xaml.
        /// </summary>
        private const string B_NAME = "barchart_";

        internal BarChart_BarIconData()
        {
            // The neutral icon has no color variant; the other names are derived from yellow until
            // BarColor is set.
            icon_neutral = B_NAME + "ico_neutral.xaml";
            this.BarColor = BAR_COLOR.YELLOW;
        }

        /// <summary>
        /// Write-only: setting it rebuilds all six colored icon names.
        /// </summary>
        internal BAR_COLOR BarColor
        {
            set
            {
                SetBarColor(value);
            }
        }

        private static string GetColorPrefix(BAR_COLOR _color)
        {
            switch (_color)
            {
                case BAR_COLOR.RED: return "red";
                case BAR_COLOR.GREEN: return "green";
                case BAR_COLOR.BLUE: return "blue";
                case BAR_COLOR.YELLOW: return "yellow";
                case BAR_COLOR.GRAY: return "gray";
            }
            // Unknown colors fall back to the yellow prefix.
            return "yellow";
        }

        private void SetBarColor(BAR_COLOR value)
        {

            string prefix = GetColorPrefix(value);
            // Example: GREEN yields barchart_green.xaml, barchart_green_active.xaml and
            // barchart_green_layer1_active.xaml, among the six names.
            this.icon = B_NAME + prefix + ".xaml";
            this.icon_active = B_NAME + prefix + "_active.xaml";
            this.icon_layer1 = B_NAME + prefix + "_layer1.xaml";
            this.icon_layer1_active = B_NAME + prefix + "_layer1_active.xaml";
            this.icon_layer2 = B_NAME + prefix + "_layer2.xaml";
            this.icon_layer2_active = B_NAME + prefix + "_layer2_active.xaml";
        }

        /// <summary>
        /// LAYER_1 gets the plain icon, LAYER_2 the _layer1 icon, and any other layout the _layer2
        /// icon. Example: RED with LAYER_2 gives barchart_red_layer1.xaml.
        /// </summary>
        internal static string GetLegendIconName(BAR_COLOR _color, LAYOUT_TYPE _layout)
        {
            switch (_layout)
            {
                case LAYOUT_TYPE.LAYER_1: return B_NAME + GetColorPrefix(_color) + ".xaml";
                case LAYOUT_TYPE.LAYER_2: return B_NAME + GetColorPrefix(_color) + "_layer1.xaml";
                default: return B_NAME + GetColorPrefix(_color) + "_layer2.xaml";
            }
        }
    }

    class BarChartData
    {
        internal CIconVectorData bar_Data;
        internal BarChart_BarIconData icon_Data;
        internal int Count;
        internal int Space1;
        internal int Space2;
        internal int FullHeight;

        public BarChartData(XmlReader _xml)
        {
            icon_Data = new BarChart_BarIconData();
            loadXmlData(_xml);
        }

        private void loadXmlData(XmlReader _xml)
        {
            int.TryParse(_xml.GetAttribute("count"), out Count);
            int.TryParse(_xml.GetAttribute("space1"), out Space1);
            int.TryParse(_xml.GetAttribute("space2"), out Space2);
            // The height attribute fills FullHeight.
            int.TryParse(_xml.GetAttribute("height"), out FullHeight);
            bar_Data = new CIconVectorData(_xml);
        }
    }

    class BarChartDetailData
    {
        internal string Name { get { return myName; } }
        internal int TimeSpan { get { return myTimeSpan; } }
        internal string Type { get { return myType; } }
        internal string ID { get; set; }

        private string myName = "";
        private int myTimeSpan = 1440;
        private string myType = "D";

        internal BarChartData myBarLayer0_Data;
        internal BarChartData myBarLayer1_Data;
        internal BarChartData myBarLayer2_Data;

        internal ChartAxisXData myChartAxisXData;

        internal BarChartDetailData(XmlReader _xml)
        {
            loadXmlData(_xml);
        }

        private void loadXmlData(XmlReader _xml)
        {
            // An empty element has no children or end tag to read, so all defaults stay and no
            // layer or axis data is created.
            if (_xml.IsEmptyElement == false)
            {
                string detailChartTag = _xml.Name;
                myName = _xml.GetAttribute("name");
                int tmpTimeSpan;
                // TryParse leaves 0 on failure, which replaces the 1440 default; likewise, a
                // missing name or type attribute sets that field to null.
                int.TryParse(_xml.GetAttribute("timespan"), out tmpTimeSpan);
                myTimeSpan = tmpTimeSpan;
                myType = _xml.GetAttribute("type");
                ID = _xml.GetAttribute("id");
                while (_xml.Read())
                {
                    // The loop stops at the end tag carrying this element's own name.
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == detailChartTag) break;
                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "bar":
                                // All three layer objects are built, one after another, from the
                                // reader positioned at this bar element.
                                myBarLayer0_Data = new BarChartData(_xml);
                                myBarLayer1_Data = new BarChartData(_xml);
                                myBarLayer2_Data = new BarChartData(_xml);
                                break;
                            case "axis_x":
                                myChartAxisXData = new ChartAxisXData(_xml);
                                break;
                            default: break;
                        };
                    }
                };
            }
        }
    }
    #endregion 
}
