/*
 * Shows an icon, a caption and one to three value texts inside a clickable frame. Design data is
 * parsed once into static Data objects shared by all frames of this class, one for the 2x3 grid
 * and one for the 1x3 grid. Each instance parses its own Configuration for the caption and icon
 * name. Start picks the Data by Design, widens the click area for 1x3, builds the components on
 * that area and then calls the two Apply hooks. Stop clears the components before the base removes
 * the area.
 */
using dalnetix.UI.Cell;
using dalnetix.UI.Panel;

using System;

using System.Windows.Controls;

using System.Xml;


namespace dalnetix.UI.Frame
{
    /// <summary>
    /// 정보성 데이터를 출력해주는 기본 프레임으로, 컴포넌트 지정에 따라 프레임의 성격도 변경된다.
    /// 따라서 사용하는 정보에 따라서 다양한 컴포넌트를 지정할 수 있다.
    /// 숫자 혹은 문자열 등 모든 형식 정의
    /// </summary>
    public abstract class CBasicFrame : CClickableFrame
    {
        public class Configuration
        {
            public Configuration(XmlReader xml)
            {
                LoadData(xml);
            }



            public string Caption
            {
                get;
                protected set;
            }



            public string Icon
            {
                get;
                protected set;
            }



            public virtual void LoadData(XmlReader xml)
            {
                // Reads only the root element's attributes: name becomes Caption and icon becomes
                // Icon, each null when absent.
                xml.MoveToContent();

                if (xml.HasAttributes)
                {
                    Caption = xml.GetAttribute("name");
                    Icon = xml.GetAttribute("icon");
                }
            }
        }



        //data
        protected new class Data : CClickableFrame.Data
        {
            public Data(XmlReader xml)
                : base(xml)
            {

            }





            //property
            public CTextData CaptionData
            {
                get;
                protected set;
            }



            public CTextData ValueData
            {
                get;
                protected set;
            }



            public CIconVectorData IconData
            {
                get;
                protected set;
            }



            public CLine.Data LineData
            {
                get;
                protected set;
            }





            //method
            protected override void LoadDataAdditions(XmlReader xml)
            {
                // Handles the frame's own parts. Any other element, such as click_area, goes
                // through a sub-reader to the clickable-frame parser.
                while (xml.Read())
                {
                    switch (xml.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xml.Name)
                            {
                                case "txt_caption":
                                    CaptionData = new CTextData(xml);
                                    break;



                                case "txt_value":
                                    ValueData = new CTextData(xml);
                                    break;



                                case "icon":
                                    IconData = new CIconVectorData(xml);
                                    break;



                                case "line":
                                    // CLine.Data keeps reading until its reader ends, so it gets a
                                    // sub-reader bounded by the line element, and the outer reader
                                    // continues after it.
                                    using (XmlReader tmpXml = xml.ReadSubtree())
                                    {
                                        LineData = new CLine.Data(tmpXml);
                                    }
                                    break;



                                default:
                                    using (XmlReader tmpXml = xml.ReadSubtree())
                                    {
                                        base.LoadDataAdditions(tmpXml);
                                    }
                                    break;
                            }
                            break;
                    }
                }
            }
        }



        /// <summary>
        /// Size of the value arrays; at most three CLine rows can be copied into them.
        /// </summary>
        private const byte valueStringNumber = 3;



        /// <summary>
        /// Hides CClickableFrame.data. This is the 2x3 design shared by every instance and loaded
        /// once.
        /// </summary>
        protected static CBasicFrame.Data data;
        /// <summary>
        /// Separate shared design for the 1x3 grid. Loading it does not fill the base design
        /// fields.
        /// </summary>
        protected static CBasicFrame.Data data_1x3;
        protected CBasicFrame.Configuration configuration;
        private CIconVector myIcon;
        private CText myLabelCaption;
        /// <summary>
        /// Indexed by row. In single display only slot 0 of ValueString is used.
        /// </summary>
        private CText[] myValueLabel = new CText[valueStringNumber];
        private CText[] myValueString = new CText[valueStringNumber];
        private CLine[] lines;
        /// <summary>
        /// Chooses between one value text and CLine rows. For rows, (int)DisplayType is passed as
        /// the row count.
        /// </summary>
        protected DISPLAY_TYPE DisplayType = DISPLAY_TYPE.dtSingle;





        //constructor
        public CBasicFrame(XmlReader xml)
            : base()
        {
            // Defaults to the 2x3 grid, and a derived class can change Design before Start.
            this.Design = Tiler<CFrame>.Design.Grid_2x3;

            // LoadConfigurationData is virtual, so an override runs here, before the derived
            // constructor body has set any of its fields.
            LoadConfigurationData(xml);
        }





        //property
        public CIconVector Icon
        {
            get
            {
                return myIcon;
            }
            set
            {
                myIcon = value;
            }
        }



        public CText LabelCaption
        {
            get
            {
                return myLabelCaption;
            }
            set
            {
                myLabelCaption = value;
            }
        }



        public CText[] ValueLabel
        {
            get
            {
                return myValueLabel;
            }
            set
            {
                myValueLabel = value;
            }
        }



        public CText[] ValueString
        {
            get
            {
                return myValueString;
            }
        }



        public CLine[] Lines
        {
            get
            {
                return lines;
            }
            set
            {
                lines = value;
            }
        }



        protected Tiler<CFrame>.Design Design
        {
            get;
            set;
        }





        //method
        public static void LoadDesignData(XmlReader xml, Tiler<CFrame>.Design design)
        {
            // Routes the XML to the static Data for the given design. Any design other than
            // Grid_1x3 loads the 2x3 data.
            switch (design)
            {
                case Tiler<CFrame>.Design.Grid_1x3:
                    LoadDesignData_1x3(xml);
                    break;



                default:
                case Tiler<CFrame>.Design.Grid_2x3:
                    LoadDesignData(xml);
                    break;
            }
        }



        private static void LoadDesignData(XmlReader xml)
        {
            // The first call wins, and later calls ignore their XML. It also fills
            // CClickableFrame.data and CFrame.data when they are still empty, so the base Start
            // builds the click area from this design; the 1x3 loader never does this.
            if (data == null)
            {
                data = new Data(xml);
            }
            if (CClickableFrame.data == null)
            {
                CClickableFrame.data = data;
            }
            if (CFrame.data == null)
            {
                CFrame.data = data;
            }

        }



        private static void LoadDesignData_1x3(XmlReader xml)
        {
            if (data_1x3 == null)
            {
                data_1x3 = new Data(xml);
            }
        }



        protected virtual void LoadConfigurationData(XmlReader xml)
        {
            // The configuration is created once per instance. The field is still null on the first
            // call, which comes from the constructor.
            if (configuration == null)
            {
                configuration = new Configuration(xml);
            }
        }



        public override void Start()
        {
            // Must run first because it creates Area, which the components attach to. It reads
            // CClickableFrame.data, so the 2x3 design or the clickable-frame design must be loaded
            // before any Start.
            base.Start();

            try
            {
                switch (Design)
                {
                    case Tiler<CFrame>.Design.Grid_1x3:
                        if (Area != null)
                        {
                            // Doubles the click area width for the 1x3 layout, for example 150 by
                            // 100 becomes 300 by 100, and widens the highlight to match.
                            Area.Size((int)(Area.Width * 2d), (int)Area.Height);
                        }
                        if (HighlightBackground != null)
                        {
                            HighlightBackground._width *= 2;
                        }
                        CreateComponents(data_1x3);
                        break;



                    case Tiler<CFrame>.Design.Grid_2x3:
                    default:
                        CreateComponents(data);
                        break;
                }
                // Custom design data is applied before configuration, so the configuration is
                // applied last. An exception in any step is logged and skips the steps after it.
                ApplyCustomDesignData();
                ApplyConfigurationData();
            }
            catch (System.Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }



        private void CreateComponents(CBasicFrame.Data data)
        {
            //trap icon
            if (data.IconData != null)
            {
                myIcon = new CIconVector(data.IconData);
                myIcon.run(Area);
            }

            
            //trap label
            if (data.CaptionData != null)
            {
                myLabelCaption = new CText(data.CaptionData);
                myLabelCaption.run(Area);
            }


            // Display types other than single, double and triple get only the icon and caption.
            switch (DisplayType)
            {
                case DISPLAY_TYPE.dtSingle:
                    //trap value
                    if (data.ValueData != null)
                    {
                        myValueString[0] = new CText(data.ValueData);
                        myValueString[0].run(Area);
                    }
                    break;



                case DISPLAY_TYPE.dtDouble:
                case DISPLAY_TYPE.dtTriple:
                    // Takes the row count from the display type and the orientation from the line
                    // design, so this needs a line element in the design.
                    lines = CLine.CreateLines(Area, data.LineData, (int)DisplayType, data.LineData.Orientation);
                    for (int i = 0; i < lines.Length; i++)
                    {
                        myValueLabel[i] = lines[i].Label;
                        myValueString[i] = lines[i].Value;
                    }
                    break;
            }
        }



        protected virtual void ApplyCustomDesignData()
        {

        }

        

        protected virtual void ApplyConfigurationData()
        {
            // Needs LabelCaption, which exists only when the design has a txt_caption element.
            if (configuration != null)
            {
                this.LabelCaption._text = configuration.Caption;
            }
        }


        public override void Stop()
        {
            // The inner catch logs clean-up errors, and the finally block runs the base Stop even
            // when clearing fails, so the click area and highlight are still removed.
            try
            {
                try
                {
                    //trap icon
                    if (myIcon != null)
                    {
                        myIcon.clear();
                        myIcon = null;
                    }


                    //trap label
                    if (myLabelCaption != null)
                    {
                        myLabelCaption.clear();
                        myLabelCaption = null;
                    }


                    // A null lines array, as in single display, is ignored.
                    CLine.ClearLines(Area, lines);
                }
                catch (System.Exception e)
                {
                    CLog.logError(this.GetType().FullName, e);
                }
            }
            finally
            {
                base.Stop();
            }
        }
    }
}
