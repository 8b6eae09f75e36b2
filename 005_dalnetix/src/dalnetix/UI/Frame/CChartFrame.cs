/*
 * A controller frame that hosts one bar-chart child and manages its own icon. CreateChartFrame
 * builds the frame and the child from the same XML, links them through the Child setter, and sets
 * the icon names and bar color. The icon is settled in stages. First comes the design icon name,
 * then a non-empty configuration icon if there is one. At Start, a fallback from the shared design
 * data is used only when the icon is still empty. Show and OnFinish forward to the child, and
 * Start routes the child's close callback to OnFinish.
 */
using System.Windows;
using System.Xml;
using dalnetix.UI.Panel;
using dalnetix.UI.Module;
using dalnetix.UI.Module.Chart;

namespace dalnetix.UI.Frame
{
    public class CChartFrame : CChildControllerFrame
    {
        protected new class Data : CBasicFrame.Data
        {
            public string Icon { get; protected set; }

            public Data(XmlReader xml)
                : base(xml)
            {
            }

            protected override void LoadAttributeAdditions(XmlReader xml)
            {
                Icon = xml.GetAttribute("icon");
            }
        }
        /// <summary>
        /// Shared by every CChartFrame and filled by the first LoadDesignData call; later calls are
        /// ignored. Start reads it for the fallback icon, so it must be loaded first.
        /// </summary>
        private static Data data;

        private BarChartFrame child;
        public CChartFrame(XmlReader xml, Tiler<CFrame>.Design design, DISPLAY_TYPE type)
            : base(xml)
        {
            this.Design = design;
            this.DisplayType = type;
        }
        public override CFrame Child
        {
            get { return this.child; }
            set
            {
                // Setting Child also makes this frame the child's controller, so the child can
                // reach back to it.
                this.child = value as BarChartFrame;
                this.child.Controller = this;
            }
        }
        public string IconName { get; set; }
        public static CChartFrame CreateChartFrame(XmlReader xml, Tiler<CFrame>.Design design, DISPLAY_TYPE type, LAYOUT_TYPE layout, string frameIcon, BAR_COLOR color,string chartIcon1, string chartIcon2)
        {
            CChartFrame frame = new CChartFrame(xml, design, type);
            CBarChartFrame child = new CBarChartFrame(xml, layout, false);
            frame.Child = child;
            frame.IconName = frameIcon;
            child.BarColor = color;
            child.IconNameSerial1 = chartIcon1;
            child.IconNameSerial2 = chartIcon2;
            return frame;

        }
        public static void LoadDesignData(XmlReader xml)
        {
            if (data == null)
            {
                data = new Data(xml);
            }
        }
        protected override void ApplyCustomDesignData()
        {
            base.ApplyCustomDesignData();
            this.SetDesignIcon();

        }
        protected override void ApplyConfigurationData()
        {
            base.ApplyConfigurationData();
            this.SetConfigurationIcon();
        }
        public override void Start()
        {
            base.Start();
            if (this.child != null)
            {
                // Closing the chart runs this frame's OnFinish, which in turn clears the child.
                this.child.OnClose = this.OnFinish;
                this.SetDefaultIcon();
            }
        }
        protected override void Show(System.Windows.Point point)
        {
            base.Show(point);
            this.child.show();
        }
        protected override void OnFinish(int value)
        {
            base.OnFinish(value);
            this.child.clear();
        }
        private void SetDesignIcon()
        {
            if (this.Icon!=null)
            {
                this.Icon._icon = this.IconName;
            }
        }
        private void SetConfigurationIcon()
        {
            if (this.configuration != null && !string.IsNullOrEmpty(this.configuration.Icon) && this.Icon!=null)
            {
                this.Icon._icon = this.configuration.Icon;
            }
        }
        private void SetDefaultIcon()
        {
            // Only an empty icon takes the default, so a design or configuration icon set earlier
            // is kept.
            if (this.Icon!=null && string.IsNullOrEmpty(this.Icon._icon))
            {
                this.Icon._icon = data.Icon;
            }
        }
    }
}
