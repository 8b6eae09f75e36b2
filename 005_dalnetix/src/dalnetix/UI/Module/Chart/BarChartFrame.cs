/*
 * Builds and drives one bar-chart screen that shows a configured series (or two) over a chosen
 * time range, such as 24 hours, 7 days, 28 days or 52 weeks. The static LoadDesignData reads the
 * shared layout and the list of chart details once. Each instance then reads its own settings from
 * XML in Init, filters that list by its enabled ranges, and builds its controls in show. Start
 * creates the chart, and ReDrawChart asks the DataSource for data. The DataSource answers on other
 * threads through four callbacks, which are marshalled to the UI thread. They fill bars, labels
 * and statistics, and an hourly or daily timer repeats the request while the frame is running.
 */
using dalnetix.UI.Frame;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Windows.Threading;

namespace dalnetix.UI.Module.Chart
{
    public class BarChartFrame : CChildFrame
    {
        // width and height of this frame
        private static double myWidth = 0;
        private static double myHeight = 0;
        /// <summary>
        /// Offset passed to BarChartDetail.run in Start as the chart's left and top position; set
        /// only by LoadDesignData, default 0.
        /// </summary>
        private static int myLeft = 0;
        private static int myTop = 0;

        // design resources, static forever:
        static CIconVectorData icoBackground_Data = null;
        /// <summary>
        /// Design data filled by LoadDesignData and shared by all instances. A field stays null
        /// when the design XML has no matching element, and show then skips building that control.
        /// </summary>
        static CButtonData btnBlank_Data = null;
        static CButtonData btnLeft_Data = null;
        static CButtonData btnRight_Data = null;
        static CButtonData btnBack_Data = null;
        static CIconVectorData icoBrandData = null;
        static CTextData lblTimestampData = null;
        static CIconVectorData icoSerial1Data = null;
        static CTextData lblValue1Data = null;
        static CIconVectorData icoSerial2Data = null;
        static CTextData lblValue2Data = null;
        static ChartStatisticInfoData statisticInfoData = null;
        static ChartLegendData legend1Data = null;
        static ChartLegendData legend2Data = null;

        static ChartYAxisData myAxisYData = null;

        /// <summary>
        /// Every chart_detail element read by LoadDesignData, in document order. Each call appends
        /// to it and nothing here clears it, so it must be loaded before a frame is constructed,
        /// because the EnableChart setters in Init filter from it.
        /// </summary>
        static List<BarChartDetailData> myChartDetailsAll = new List<BarChartDetailData>();

        /// <summary>
        /// Signatures used to wrap the handlers for Dispatcher.Invoke, so DataSource callbacks from
        /// other threads run on the UI thread.
        /// </summary>
        delegate void dlgDataSetChanged( int layer, DataSet ds );
        delegate void dlgDataValueChanged( int layer, DataValue val );
        delegate void dlgReload();

        // --------------------------------------
        // members
        // --------------------------------------
        // Timer to reload chart
        Timer myReloadTimer;
        // between Start and Stop: only then the timer reloads
        volatile bool isRunning;

        /// <summary>
        /// Index into myChartDetails of the range currently shown; changed by show, onPrevChart and
        /// onNextChart.
        /// </summary>
        int myChartNo;
        /// <summary>
        /// True only for LAYER_BOTH with differing units or maximum values; computed in Start and
        /// passed to every chart call that scales the Y axis.
        /// </summary>
        bool myNeed2YAxis;
        /// <summary>
        /// When true, show disables the back button, so onClose cannot be reached from it.
        /// </summary>
        bool mySingleMode;

        SimulationData simulationData;

        /// <summary>
        /// Layout as an int, the form the chart's show and SetSelectedBar calls take.
        /// </summary>
        private int LayerType
        {
            get
            {
                return (int)myLayerType;
            }
        }

        LAYOUT_TYPE myLayerType;
        /// <summary>
        /// Called with 0 by onClickBack; null means the back button does nothing.
        /// </summary>
        Action<int> onClose;

        /// <summary>
        /// Created anew in Start; until then show does not redraw and the data handlers would have
        /// no chart to write to.
        /// </summary>
        BarChartDetail myChart;
        // design resources:
        CIconVector icoBackground;
        /// <summary>
        /// Range selector whose arrows step through myChartDetails by calling onPrevChart and
        /// onNextChart.
        /// </summary>
        CQuadSubControl myChartSelect;
        CButton btnBlank;
        CButton btnLeft;
        CButton btnRight;
        CButton btnBack;
        CIconVector icoBrand;
        CText lblTimestamp;
        CIconVector icoSerial1;
        CText lblValue1;
        CIconVector icoSerial2;
        CText lblValue2;
        ChartStatisticInfo statisticInfo;

        DataSource dataSource;
        /// <summary>
        /// The enabled subset of myChartDetailsAll, rebuilt by every EnableChart setter; myChartNo
        /// indexes into it.
        /// </summary>
        List<BarChartDetailData> myChartDetails = new List<BarChartDetailData>();

        /// <summary>
        /// Latest current value per source layer: index 0 holds layer 1 and index 1 holds layer 2,
        /// written by CurrentValueChanged and drawn by DrawValue.
        /// </summary>
        double[] currentValue = new double[2];
        /// <summary>
        /// Added to the current values in DrawValue; reset to 0 on every ReDrawChart.
        /// </summary>
        double myOffsetValue1 = 0;
        double myOffsetValue2 = 0;

        /// <summary>
        /// Backing fields of the EnableChart properties, which also rebuild myChartDetails when
        /// set.
        /// </summary>
        bool myEnableChart_24h = true;
        bool myEnableChart_7d = true;
        bool myEnableChart_28d = true;
        bool myEnableChart_52w = true;

        string myLabel1 = "";
        string myLabel2 = "";

        /// <summary>
        /// Running statistics per series. Between InitializeStatistics and ConfirmStatistics,
        /// average holds a sum rather than a mean.
        /// </summary>
        double min1, max1, average1;
        double min2, max2, average2;
        ChartLegend legend1;
        ChartLegend legend2;

        // Constructor:
        public BarChartFrame( XmlReader _xml, LAYOUT_TYPE _type, bool _singleMode )
        {
            // Frame without a data source; DataSource must be set before ReDrawChart can request
            // data, or it only logs an error.
            Init(_xml, _type, _singleMode);
        }

        /// <summary>
        /// Same as the first constructor, but simulationData is stored before Init runs.
        /// </summary>
        public BarChartFrame( XmlReader _xml, LAYOUT_TYPE _type, bool _singleMode,
            SimulationData _simulationData )
        {
            simulationData = _simulationData;
            Init(_xml, _type, _singleMode);
        }

        /// <summary>
        /// Chains to the plain constructor and assigns DataSource afterwards, so the callbacks are
        /// wired only once Init has loaded the XML.
        /// </summary>
        public BarChartFrame( DataSource datasource, XmlReader _xml, LAYOUT_TYPE _type, bool _singleMode )
            : this(_xml, _type, _singleMode)
        {
                DataSource = datasource;
        }

        /// <summary>
        /// Normalises the layout, prepares the stopped reload timer, enables all ranges, then lets
        /// the XML override them. The EnableChart setters rebuild myChartDetails on each
        /// assignment, which is why the static design list must already be loaded.
        /// </summary>
        private void Init(XmlReader _xml, LAYOUT_TYPE _type, bool _singleMode)
        {
            myLayerType = _type;
            // Any other layout value, LAYER_1 for example, becomes LAYER_SINGLE, so the rest of
            // the class only ever sees these two.
            if (_type != LAYOUT_TYPE.LAYER_BOTH
                && _type != LAYOUT_TYPE.LAYER_SINGLE)
            {
                // fall back to single chart in any case
                myLayerType = LAYOUT_TYPE.LAYER_SINGLE;
            }
            mySingleMode = _singleMode;

            // init timer to update data
            myReloadTimer = new Timer();
            // reload values every hour:
            myReloadTimer.Interval = 3600000;
            // AutoReset keeps firing until Stop; Start and Stop decide, through isRunning, whether
            // an elapsed tick reloads.
            myReloadTimer.AutoReset = true;
            myReloadTimer.Elapsed += onReloadTimer;
            myReloadTimer.Enabled = false;

            // Each assignment rebuilds myChartDetails from myChartDetailsAll, so after these four
            // lines every known range is in the list.
            EnableChart_24h = true;
            EnableChart_7d = true;
            EnableChart_28d = true;
            EnableChart_52w = true;
            
            // Without XML, all four ranges stay enabled and title, units and icons stay null.
            if (_xml != null)
            {
                loadXmlData(_xml);
            }
            // At least one range must remain, so disabling all four in the XML falls back to the
            // 7-day chart alone.
            if (!EnableChart_24h && !EnableChart_28d && !EnableChart_52w && !EnableChart_7d)
            {
                EnableChart_7d = true;
            }
            // OnLoad copies the labels into the controller once the element is loaded; Stop
            // removes this handler again.
            this.Loaded += OnLoad;
        }
            

        /// <summary>
        /// Reads one frame element's attributes. Missing or unparsable numbers become 0, and
        /// missing booleans become false, except the use_chart flags, which keep their current
        /// value unless the attribute parses.
        /// </summary>
        private void loadXmlData( XmlReader _xml )
        {
            _xml.MoveToContent();
            this.Title = _xml.GetAttribute( "name" );
            myLabel1 = _xml.GetAttribute("label1");
            myLabel2 = _xml.GetAttribute("label2");
            Int32 value_I32 = 0;
            // TryParse writes 0 on failure, so a missing maxval1 gives MaxValue1 = 0, which
            // RequestComplete and DrawValue treat as "let the chart pick its own maximum".
            Int32.TryParse(_xml.GetAttribute("maxval1"), out value_I32);
            this.MaxValue1 = value_I32;
            Int32.TryParse(_xml.GetAttribute("maxval2"), out value_I32);
            this.MaxValue2 = value_I32;

            Unit1 = _xml.GetAttribute("unit1");
            Unit2 = _xml.GetAttribute("unit2");

            bool value_Bool = false;
            bool.TryParse(_xml.GetAttribute("useStatistics"), out value_Bool);
            UseStatisticInfo = value_Bool;

            this.BarColor = ParseBarColor( _xml.GetAttribute( "colorScheme" ) );

            this.IconNameSerial1 = _xml.GetAttribute( "icon1" );
            // A frame with a single series may give its icon as plain "icon"; icon1 wins when both
            // are present.
            if(String.IsNullOrEmpty(this.IconNameSerial1))
            {
                this.IconNameSerial1 = _xml.GetAttribute("icon");
            }
            this.IconNameSerial2 = _xml.GetAttribute( "icon2" );

            if (Boolean.TryParse(_xml.GetAttribute("use_chart_24h"), out value_Bool))
            {
                EnableChart_24h = value_Bool;
            }
            if (Boolean.TryParse(_xml.GetAttribute("use_chart_7d"), out value_Bool))
            {
                EnableChart_7d = value_Bool;
            }
            if (Boolean.TryParse(_xml.GetAttribute("use_chart_28d"), out value_Bool))
            {
                EnableChart_28d = value_Bool;
            }
            if (Boolean.TryParse(_xml.GetAttribute("use_chart_52w"), out value_Bool))
            {
                EnableChart_52w = value_Bool;
            }

            // Hook for subclasses to read further attributes from the same element after the base
            // ones are set.
            loadMoreXmlData(_xml);
        }

        virtual protected void loadMoreXmlData(XmlReader _xml)
        {
        }

        /// <summary>
        /// Maps a colour name to BAR_COLOR without regard to case. Example: "Grey" lowers to "grey"
        /// and gives GRAY. Null, empty or unknown names all give YELLOW.
        /// </summary>
        static public BAR_COLOR ParseBarColor( string _col )
        {
            if (string.IsNullOrEmpty( _col ))
            {
                _col = "default";
            }
            switch (_col.ToLower())
            {
                case "red":
                    return BAR_COLOR.RED;
                case "green":
                    return BAR_COLOR.GREEN;
                case "blue":
                    return BAR_COLOR.BLUE;
                case "yellow":
                    return BAR_COLOR.YELLOW;
                case "gray":
                case "grey":
                    return BAR_COLOR.GRAY;
                default:
                    return BAR_COLOR.YELLOW;
            }
        }

        /// <summary>
        /// Maps "min", "max" or "average", in any case, to ARCHIVE_AGGREGATION; null, empty or
        /// unknown text gives MAX.
        /// </summary>
        protected ARCHIVE_AGGREGATION ParseAggregation( string _val )
        {
            if (string.IsNullOrEmpty( _val ))
            {
                return ARCHIVE_AGGREGATION.MAX;
            }
            switch (_val.ToUpper())
            {
                case "MIN":
                    return ARCHIVE_AGGREGATION.MIN;
                case "MAX":
                    return ARCHIVE_AGGREGATION.MAX;
                case "AVERAGE":
                    return ARCHIVE_AGGREGATION.AVERAGE;    
                default:
                    return ARCHIVE_AGGREGATION.MAX;
            }
        }

        /// <summary>
        /// Reads the shared design once for all instances. The frame's own attributes give size and
        /// position, and each known child element fills one static data field. An empty element
        /// leaves everything untouched.
        /// </summary>
        public static void LoadDesignData( XmlReader _xml )
        {
            if (!_xml.IsEmptyElement)
            {
                _xml.MoveToContent();

                if (_xml.HasAttributes)
                {
                    // A missing or unparsable attribute leaves the field at 0, because TryParse
                    // writes 0 on failure.
                    double.TryParse(_xml.GetAttribute( "width" ), out myWidth);
                    double.TryParse( _xml.GetAttribute( "height" ), out myHeight );
                    int.TryParse( _xml.GetAttribute( "left" ), out myLeft );
                    int.TryParse( _xml.GetAttribute( "top" ), out myTop );
                }
                // Reads to the end of the input; elements with unknown names are passed over, and
                // a repeated name overwrites the earlier data except chart_detail, which appends.
                while (_xml.Read())
                {
                    switch (_xml.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (_xml.Name)
                            {
                                case "frame_icons":
                                    break;
                                case "ico_bg":
                                    icoBackground_Data = new CIconVectorData( _xml );
                                    break;
                                case "btn_blank":
                                    btnBlank_Data = new CButtonData( _xml );
                                    break;
                                case "btn_left":
                                    btnLeft_Data = new CButtonData( _xml );
                                    break;
                                case "btn_right":
                                    btnRight_Data = new CButtonData( _xml );
                                    break;
                                case "btn_ok":
                                    btnBack_Data = new CButtonData( _xml );
                                    break;
                                case "ico_brand":
                                    icoBrandData = new CIconVectorData( _xml );
                                    break;
                                case "label_timestamp":
                                    lblTimestampData = new CTextData( _xml );
                                    break;
                                case "label_value1":
                                    lblValue1Data = new CTextData( _xml );
                                    break;
                                case "label_value2":
                                    lblValue2Data = new CTextData( _xml );
                                    break;
                                case "ico_serial1":
                                    icoSerial1Data = new CIconVectorData( _xml );
                                    break;
                                case "ico_serial2":
                                    icoSerial2Data = new CIconVectorData( _xml );
                                    break;
                                case "legend_s1":
                                    // These four types read from a subtree reader. When it is
                                    // disposed, the outer reader is left on the element's end tag,
                                    // so the loop continues with the next sibling and not inside
                                    // the child's content.
                                    using (XmlReader inner_ID_5 = _xml.ReadSubtree())
                                    {
                                        legend1Data = new ChartLegendData( inner_ID_5 );
                                    }
                                    break;
                                case "legend_s2":
                                    using (XmlReader inner_ID_6 = _xml.ReadSubtree())
                                    {
                                        legend2Data = new ChartLegendData( inner_ID_6 );
                                    }
                                    break;
                                case "axis":
                                    using (XmlReader inner_ID_7 = _xml.ReadSubtree())
                                    {
                                        myAxisYData = new ChartYAxisData( inner_ID_7 );
                                    }
                                    break;
                                case "chart_detail":
                                    // Each detail is appended; its ID ("24h", "7d", "28d", "52w")
                                    // decides later which enable flag filters it and which data
                                    // request and reload interval ReDrawChart uses.
                                    myChartDetailsAll.Add( new BarChartDetailData( _xml ) );
                                    break;
                                case "statistic":
                                    using (XmlReader inner_ID_8 = _xml.ReadSubtree())
                                    {
                                        statisticInfoData = new ChartStatisticInfoData( inner_ID_8 );
                                    }
                                    break;
                            }
                            break;
                    }
                }
            }
        }

        #region Standard Functions from inherited CFrame

        /// <summary>
        /// Start drawing Outlines
        /// </summary>
        public override void Start()
         {
             // The frame is pinned to the canvas origin; the chart inside is placed by the design
             // offsets myLeft and myTop.
             this.Visibility = Visibility.Visible;
             isRunning = true;
             this.SetValue( Canvas.LeftProperty, 0d );
             this.SetValue( Canvas.TopProperty, 0d );

             // chart uses two axes if both layers are to be displayed but with different units or range
             myChart = new BarChartDetail();
             // Example: LAYER_BOTH with Unit1 "kWh" and Unit2 "kWh" but maxval1 100 and maxval2 50
             // gives true. A single layout always gives false.
             myNeed2YAxis = (myLayerType == LAYOUT_TYPE.LAYER_BOTH) && ((Unit1 != Unit2) || (MaxValue1 != MaxValue2));
             myChart.run( this, myLeft, myTop, myNeed2YAxis);
         }

        /// <summary>
        /// This will be called when Frame looses focus. 
        /// Hide Frame and do cleanups.
        /// </summary>
        public override void Stop()
        {
            // isRunning is cleared before stopping the timer, so a tick that is already running
            // does not reload or restart it.
            this.Loaded -= OnLoad;
            isRunning = false;
            myReloadTimer.Stop();
            clear();
        }

        /// <summary>
        /// After Loading, this Frame will draw itself.
        /// </summary>
        protected virtual void OnLoad( object sender, System.Windows.RoutedEventArgs args )
        {
            // The controller's labels are optional; each is set only when present.
            if (null != Controller)
            {
                if (null != Controller.ValueLabel[0])
                {
                    Controller.ValueLabel[0]._text = myLabel1;
                }
                if (null != Controller.ValueLabel[1])
                {
                    Controller.ValueLabel[1]._text = myLabel2;
                }
            }
        }

        #endregion

        /// <summary>
        /// In LAYER_BOTH the data layer and the chart layer are swapped: source layer 1 draws into
        /// chart layer 2 and 2 into 1. Other ids, and every id in the single layout, pass through
        /// unchanged.
        /// </summary>
        private int GetLayerID( int _id )
        {
            if (LAYOUT_TYPE.LAYER_BOTH == myLayerType)
            {
                switch (_id)
                {
                    case 1:
                        return 2;
                    case 2:
                        return 1;
                }
            }
            return _id;
        }

        private void SimulationMode( LAYOUT_TYPE _type, int _count, string _mode )
        {
        }

        #region EVENTHANDLER DATASOURCE

        /// <summary>
        /// Runs on the UI thread for each data set. Value j becomes bar j of the mapped layer, and
        /// its short and long names label axis position j. With statistics on, the series sum is
        /// then divided by the value count.
        /// </summary>
        private void DataChanged( int layer, DataSet ds)
        {
            // set values and meta-data
            for (var j = 0; j < ds.Values.Count; j++)
            {
                DataValue d = ds.Values[j];

                myChart.SetBarValue(GetLayerID(layer), j, d.Value);
                myChart.SetAxis(j, d.ShortName, d.Name);
            }
            
            if (UseStatisticInfo)
            {
                ConfirmStatistics(layer, ds.Values.Count);
            }
        }

        private void onDataChanged( int layer, DataSet ds )
        {
            // Invoke blocks the DataSource thread until the UI thread has applied the set, so sets
            // arrive in order and one data set is completely drawn before the next.
            Dispatcher.Invoke( DispatcherPriority.Normal, new dlgDataSetChanged( DataChanged ), layer, new object[] { ds } );
        }

        /// <summary>
        /// Finishes a request on the UI thread: scales the Y axis (automatically when MaxValue1 is
        /// 0), replaces sentinel statistics with 0, shows them, and redraws the selected value.
        /// </summary>
        private void RequestComplete()
        {
            if (0 == MaxValue1)
            {
                myChart.SetMaxValue(myNeed2YAxis);
            }
            else
            {
                myChart.SetMaxValue(myNeed2YAxis, MaxValue1, MaxValue2);
            }

            if (UseStatisticInfo)
            {
                ValidateStatistics();
                UpdateStatistic();
            }

            DrawValue();
        }

        private void onRequestComplete()
        {
            Dispatcher.Invoke( DispatcherPriority.Normal, new dlgReload( RequestComplete ) );
        }

        /// <summary>
        /// Puts the live value on the last bar of the selected range and labels it. Layers above 2
        /// are ignored, and any exception is logged rather than passed back to the dispatcher.
        /// </summary>
        private void CurrentValueChanged( int layer, DataValue val)
        {
            try
            {
                if (myChartDetails.Count > 0 && layer <= 2)
                {
                    // The last index of layer 1's data is used for both layers, so the two layers
                    // are expected to have the same number of bars.
                    int i = myChartDetails[myChartNo].myBarLayer1_Data.Count - 1;
                    myChart.SetBarValue(GetLayerID(layer), i, val.Value);
                    // Missing names are made from the range ID and the bar position. Example for
                    // "7d" with 8 bars: i is 7, so GetWeekDay(7, 6, ...) supplies the names.
                    if (string.IsNullOrEmpty(val.ShortName))
                    {
                        switch (myChartDetails[myChartNo].ID)
                        {
                            case "24h":
                                val.ShortName = DataSource.GetHour(24, (i - 1), false);
                                val.Name = DataSource.GetHour(24, (i - 1), true);
                                break;
                            case "7d":
                        
                                val.ShortName = DataSource.GetWeekDay(7, (i - 1), false);
                                val.Name = DataSource.GetWeekDay(7, (i - 1), true);
                                break;
                            case "28d":
                                val.ShortName = DataSource.GetWeekDay(28, (i - 1), false);
                                val.Name = DataSource.GetWeekDay(28, (i - 1), true);
                                break;
                            case "52w":
                                val.ShortName = DataSource.GetCalendarWeek(i, false );
                                val.Name = DataSource.GetCalendarWeek(i, true);
                                break;
                            default:
                                val.ShortName = "-";
                                val.Name = "---";
                                break;
                        }
                    }
                    myChart.SetAxis(i, val.ShortName, val.Name);
                    // Layer 0 would give index -1 here; the resulting exception is caught and
                    // logged below.
                    currentValue[layer -1] = val.Value;

                    // Both branches give the same result once the layer swap is traced: in
                    // LAYER_BOTH GetLayerID(1) is 2, so source layer 1 still lands in
                    // ValueString[0] with Unit1 and layer 2 in ValueString[1] with Unit2.
                    if (LAYOUT_TYPE.LAYER_SINGLE == myLayerType)
                    {
                        if (1 == GetLayerID(layer))
                        {
                            if (null != Controller)
                            {
                                Controller.ValueString[0]._text = val.Value.ToString() + " " + Unit1;
                            }
                        }
                        else
                        {
                            if (null != Controller)
                            {
                                Controller.ValueString[1]._text = val.Value.ToString() + " " + Unit2;
                            }
                        }
                    }
                    else
                    {
                        if (1 == GetLayerID(layer))
                        {
                            if (null != Controller)
                            {
                                Controller.ValueString[1]._text = val.Value.ToString() + " " + Unit2;
                            }
                        }
                        else
                        {
                            if (null != Controller)
                            {
                                Controller.ValueString[0]._text = val.Value.ToString() + " " + Unit1;
                            }
                        }
                    }
                    DrawValue();
                }
            }
            catch (Exception ex)
            {
                CLog.logError("BarChartFrame", ex);
            }
        }

        public void onCurrentValue( int layer, DataValue val )
        {
            Dispatcher.Invoke( DispatcherPriority.Normal, new dlgDataValueChanged( CurrentValueChanged ), layer, new object[] { val } );
        }

        /// <summary>
        /// Each single value of a request feeds the running min, max and sum; ConfirmStatistics
        /// turns the sum into a mean once the whole set is in.
        /// </summary>
        private void DataValueChanged(int layer, DataValue val)
        {
            if (UseStatisticInfo)
            {
                AppendStatistic(layer, val.Value);
            }
        }

        public void onDataValue( int layer, DataValue val)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new dlgDataValueChanged(DataValueChanged), layer, new object[] { val });
        }

        /// <summary>
        /// Sentinels make the first appended value both the min and the max; ValidateStatistics
        /// replaces any sentinel left untouched with 0.
        /// </summary>
        private void InitializeStatistics()
        {
            min1 = double.MaxValue;
            min2 = double.MaxValue;
            max1 = double.MinValue;
            max2 = double.MinValue;

            average1 = 0;
            average2 = 0;
        }

        /// <summary>
        /// Turns the accumulated sum into a mean. Example: values 2, 4 and 6 give sum 12 and count
        /// 3, so average 4. With a count of 0 the division gives NaN. Any series other than 1 is
        /// treated as series 2.
        /// </summary>
        private void ConfirmStatistics(int _series, int _cnt)
        {
            if (_series == 1)
            {
                average1 = average1 / _cnt;
            }
            else
            {
                average2 = average2 / _cnt;
            }
        }

        /// <summary>
        /// A series that received no values keeps its sentinels; showing 0 instead avoids
        /// double.MaxValue or double.MinValue in the statistics panel.
        /// </summary>
        private void ValidateStatistics()
        {
            if (min1 == double.MaxValue)
            {
                min1 = 0;
            }
            if (max1 == double.MinValue)
            {
                max1 = 0;
            }
            if (min2 == double.MaxValue)
            {
                min2 = 0;
            }
            if (max2 == double.MinValue)
            {
                max2 = 0;
            }
        }

        /// <summary>
        /// Series 1 goes to the first set of fields, and every other series number goes to the
        /// second.
        /// </summary>
        private void AppendStatistic(int _series, double _val)
        {

            if (_series == 1)
            {
                if (max1 < _val)
                {
                    max1 = _val;
                }
                if (min1 > _val)
                {
                    min1 = _val;
                }
                average1 += _val;
            }
            else
            {
                if (max2 < _val)
                {
                    max2 = _val;
                }
                if (min2 > _val)
                {
                    min2 = _val;
                }
                average2 += _val;
            }
        }

        #endregion

        /// <summary>
        /// Shows the first enabled range.
        /// </summary>
        public void show()
        {
           show(0);
        }

        /// <summary>
        /// Builds all controls for the frame and selects range position. Each control is created
        /// only when its design data was loaded. The chart is drawn only if Start has already
        /// created it. An invalid position is logged by the catch, and the rest of the controls are
        /// still built.
        /// </summary>
        public void show(int position)
        {
            myChartSelect = new CQuadSubControl();
            myChartNo = position;
            myChartSelect.run( onPrevChart, onNextChart );
            try
            {
                myChartSelect._text = string.Format("{0} [{1}]", Title, CTranslate.translate(myChartDetails[myChartNo].Name));
                // Arrows are active only where a neighbouring range exists. Example: 3 ranges at
                // position 2 gives left active and right inactive.
                myChartSelect._leftActive = (myChartNo > 0);
                myChartSelect._rightActive = ( myChartDetails.Count-1 > myChartNo );
            }
            catch (Exception ex)
            {
                CLog.logError(GetType().FullName, ex);
            }
            this.Children.Add( myChartSelect );

            if (null != icoBackground_Data)
            {
                icoBackground = new CIconVector( icoBackground_Data );
                icoBackground.run( this );
            }

            if (null != btnBlank_Data)
            {
                btnBlank = new CButton( btnBlank_Data );
                btnBlank.run( this, null );
            }
            if (null != btnLeft_Data)
            {
                btnLeft = new CButton( btnLeft_Data );
                btnLeft.run( this, onClickLeft, true );
            }
            if (null != btnRight_Data)
            {
                btnRight = new CButton( btnRight_Data );
                btnRight.run( this, onClickRight, true );
            }
            if (null != btnBack_Data)
            {
                btnBack = new CButton( btnBack_Data );
                btnBack.run( this, onClickBack );
                btnBack._active = (!mySingleMode);
            }
            if (null != icoBrandData)
            {
                icoBrand = new CIconVector( icoBrandData );
                icoBrand.run( this );
            }
            if (null != lblTimestampData)
            {
                lblTimestamp = new CText( lblTimestampData );
                lblTimestamp.run( this );
            }

            // one specific bar does not have a predefined icon
            if (null != icoSerial1Data)
            {
                icoSerial1 = new CIconVector( icoSerial1Data );
                // A configured icon name overrides the design's default icon for the series.
                icoSerial1._icon = (!string.IsNullOrEmpty( IconNameSerial1 )) ? IconNameSerial1 : icoSerial1Data._icon;
                icoSerial1.run( this );
            }

            if (null != lblValue1Data)
            {
                // In the single layout the first value label is built from the second label's
                // design data.
                if (LAYOUT_TYPE.LAYER_SINGLE == myLayerType )
                {
                    lblValue1 = new CText(lblValue2Data);
                    lblValue1.run(this);
                }
                else
                {
                    lblValue1 = new CText(lblValue1Data);
                    lblValue1.run(this);
                }
            }
            if (null != legend1Data)
            {
                legend1 = new ChartLegend(legend1Data);
                // icoSerial1Data is read here without a null check whenever IconNameSerial1 is
                // empty.
                legend1.IconName = (!string.IsNullOrEmpty(IconNameSerial1)) ? IconNameSerial1 : icoSerial1Data._icon;
                legend1.run(this, BarColor, LAYOUT_TYPE.LAYER_1);
            }

            // The second series' icon, value label and legend exist only when both layers are
            // shown; clear and DrawValue rely on lblValue2 being set in this case.
            if (LAYOUT_TYPE.LAYER_BOTH == myLayerType)
            {
                if (null != icoSerial2Data)
                {
                    icoSerial2 = new CIconVector( icoSerial2Data );
                    icoSerial2._icon = (!string.IsNullOrEmpty( this.IconNameSerial2 )) ? this.IconNameSerial2 : icoSerial2Data._icon;
                    icoSerial2.run( this );
                }
                if (null != lblValue2Data)
                {
                    lblValue2 = new CText( lblValue2Data );
                    lblValue2.run(this);
                }
                if (null != legend2Data)
                {
                    legend2 = new ChartLegend(legend2Data);
                    legend2.IconName = (!string.IsNullOrEmpty(IconNameSerial2)) ? IconNameSerial2 : icoSerial2Data._icon;
                    legend2.run(this, BarColor, LAYOUT_TYPE.LAYER_2);
                }
            }

            // The panel is built from statisticInfoData, which LoadDesignData sets only when the
            // design has a statistic element.
            if (UseStatisticInfo)
            {
                statisticInfo = new ChartStatisticInfo(statisticInfoData, myLayerType);
                statisticInfo.Unit1 = Unit1;
                statisticInfo.Unit2 = Unit2;
                statisticInfo.run(this);
            }

            if (myChart != null)
            {
                ReDrawChart( position );
            }
        }

        /// <summary>
        /// Hide Frame and do cleanups.
        /// </summary>
        public void clear()
        {
            if (null != myChartSelect)
            {
                myChartSelect.clear();
                this.Children.Remove( myChartSelect );
                myChartSelect = null;
            }
            if (null != icoBackground)
            {
                icoBackground.clear();
                icoBackground = null;
            }
            if (null != btnBlank)
            {
                btnBlank.clear();
                btnBlank = null;
            }
            if (null != btnLeft)
            {
                btnLeft.clear();
                btnLeft = null;
            }
            if (null != btnRight)
            {
                btnRight.clear();
                btnRight = null;
            }
            if (null != btnBack)
            {
                btnBack.clear();
                btnBack = null;
            }
            if (null != icoBrand)
            {
                icoBrand.clear();
                icoBrand = null;
            }
            if (null != lblTimestamp)
            {
                lblTimestamp.clear();
                lblTimestamp = null;
            }
            if (null != icoSerial1)
            {
                icoSerial1.clear();
                icoSerial1 = null;
            }
            if (null != lblValue1)
            {
                lblValue1.clear();
                lblValue1 = null;
            }
            if (null != icoSerial2)
            {
                icoSerial2.clear();
                icoSerial2 = null;
            }
            if (null != lblValue2)
            {
                lblValue2.clear();
                lblValue2 = null;
            }
            if (null != legend1)
            {
                legend1.clear();
                legend1 = null;
            }
            if (null != legend2)
            {
                legend2.clear();
                legend2 = null;
            }
            if (null != myChart)
            {
                myChart.clear();
            }
            if (null != statisticInfo)
            {
                statisticInfo.clear();
                statisticInfo = null;
            }
        }

        #region Private Funktions
        /// <summary>
        /// Switches the chart to a range. The timer is stopped, the chart is rebuilt with the last
        /// bar selected, the statistics are reset and data is requested; results arrive later
        /// through the DataSource callbacks. The reload timer is then restarted with an interval
        /// that suits the range.
        /// </summary>
        private void ReDrawChart( int selectedChartNo)
        {
            // Stopping first keeps a tick from firing in the middle of the rebuild; the interval
            // chosen below applies from the restart onward.
            myReloadTimer.Stop();

            myChart.clear();
        
            // relate these values as design defined:
            myAxisYData.Unit1 = Unit1;
            myAxisYData.Unit2 = Unit2;

            myChart.show( LayerType, myChartDetails[selectedChartNo], BarColor, myAxisYData, myNeed2YAxis );
            try
            {
                myChartSelect._text = string.Format( "{0} [{1}]", 
                        Title, CTranslate.translate(myChartDetails[selectedChartNo].Name));
            }
            catch (Exception ex)
            {
                CLog.logError(GetType().FullName, ex);
            }
            // The newest bar is selected, so there is nothing to its right: the right button is
            // disabled and the left one enabled.
            myChart.SetSelectedBar( LayerType, myChartDetails[selectedChartNo].myBarLayer1_Data.Count - 1 );
            btnRight._active = false;
            btnLeft._active = true;
            myOffsetValue1 = 0;
            myOffsetValue2 = 0;

            if (null != this.DataSource)
            {
                if (UseStatisticInfo)
                {
                    // Sentinels are set before the request so that values arriving through
                    // onDataValue start from a clean state.
                    InitializeStatistics();
                }
                switch( myChartDetails[selectedChartNo].ID )
                {
                    case "24h":
                        this.DataSource.RequestData( DataSourceType.bar_24h );
                        break;
                    case "7d":

                        this.DataSource.RequestData( DataSourceType.bar_7d );
                        break;
                    case "28d":
                        this.DataSource.RequestData( DataSourceType.bar_28d );
                        break;
                    case "52w":
                        this.DataSource.RequestData( DataSourceType.bar_52w );
                        break;
                    // An unknown range ID falls back to requesting 28-day data.
                    default:
                        this.DataSource.RequestData( DataSourceType.bar_28d );
                        break;
                }
            }
            else
            {
                CLog.logError( 0, "BarChartFrame.ReDrawChart", "No DataSource assigned!" );
            }

            // 600000 ms is 10 minutes, 3600000 ms one hour and 86400000 ms one day. An unknown ID
            // keeps the previous interval.
            switch( myChartDetails[selectedChartNo].ID )
            {
                case "24h":
                     myReloadTimer.Interval = 600000;
                     break;
                case "7d":
                     myReloadTimer.Interval = 3600000;
                     break;
                case "28d":
                     myReloadTimer.Interval = 86400000;
                     break;
                case "52w":
                     myReloadTimer.Interval = 86400000;
                     break;
            }
            myReloadTimer.Start();
        }

        virtual protected void onClickBack()
        {
            if (null != onClose)
            {
                onClose.Invoke(0);
            }
        }

        /// <summary>
        /// Writes the current values, plus offsets, into the last bars and shows the selected bar's
        /// value and timestamp. It does nothing while the first value label is absent. In
        /// LAYER_BOTH, GetLayerID(1) is 2, so the first label uses Unit2 and the second uses Unit1.
        /// </summary>
        private void DrawValue()
        {
            // only draw textual values when header is present, if no header frame/top/bottom is present
            // so we have no head to draw it into...
            if (null != lblValue1)
            {
                myChart.SetBarValue(GetLayerID(1), myChartDetails[myChartNo].myBarLayer1_Data.Count - 1, currentValue[0] + myOffsetValue1);

                // myChart.GetSelectedUnit() can be incorrect:
                string u = Unit1;
                if(GetLayerID(1) != 1)
                {
                    u = Unit2;
                }
                // "0.#" keeps at most one decimal: 12.345 shows as "12.3" and 12.0 as "12".
                lblValue1._text = myChart.GetSelectedValue(1).ToString("0.#") + " " + u;

                if (LAYOUT_TYPE.LAYER_BOTH == myLayerType)
                {
                    myChart.SetBarValue( GetLayerID( 2 ), myChartDetails[myChartNo].myBarLayer2_Data.Count - 1, currentValue[1] + myOffsetValue2 );
                    u = Unit2;
                    if (GetLayerID(2) != 2)
                    {
                        u = Unit1;
                    }
                    lblValue2._text = myChart.GetSelectedValue(2).ToString("0.#") + " " + u;
                }

                lblTimestamp._text = myChart.GetSelectedTimestamp();

                try
                {
                    // With an automatic scale, the maximum is recomputed after the bars change, so
                    // a new highest value stays inside the axis.
                    if (0 == MaxValue1)
                    {
                        myChart.SetMaxValue(myNeed2YAxis);
                    }
                }
                catch (Exception ex)
                {
                    CLog.logError(GetType().FullName, ex);
                }
            }
        }

        /// <summary>
        /// The average pushed here is the mean only after ConfirmStatistics has run for the series;
        /// the second series is shown only in LAYER_BOTH.
        /// </summary>
        private void UpdateStatistic()
        {
            statisticInfo.MinValue1 = min1;
            statisticInfo.MaxValue1 = max1;
            statisticInfo.AverageValue1 = average1;
            if (myLayerType == LAYOUT_TYPE.LAYER_BOTH)
            {
                statisticInfo.MinValue2 = min2;
                statisticInfo.MaxValue2 = max2;
                statisticInfo.AverageValue2 = average2;
            }
        }

        /// <summary>
        /// Moves the selection one bar back. The return value of SetSelectedBar becomes the left
        /// button's active state, and the right button becomes active again.
        /// </summary>
        private void onClickLeft()
        {
            try
            {
                btnRight._active = true;
                btnLeft._active = myChart.SetSelectedBar(
                     LayerType, myChart.SelectedBar - 1 );
                DrawValue();
            }
            catch (Exception ex)
            {
                CLog.logError(GetType().FullName, ex);
            }
        }

        /// <summary>
        /// Mirror of onClickLeft: moves one bar forward and lets SetSelectedBar's result decide
        /// whether the right button stays active.
        /// </summary>
        private void onClickRight()
        {
            try
            {
                btnLeft._active = true;
                btnRight._active = myChart.SetSelectedBar(
                      LayerType, myChart.SelectedBar + 1 );
                DrawValue();
            }
            catch (Exception ex)
            {
                CLog.logError(GetType().FullName, ex);
            }
        }

        /// <summary>
        /// No bounds check is made here; the selector's left arrow is active only while myChartNo
        /// is above 0.
        /// </summary>
        private void onPrevChart()
        {
            try
            {
                myChartNo--;
                myChartSelect._leftActive = (myChartNo > 0);
                myChartSelect._rightActive = true;
                ReDrawChart( myChartNo );
            }
            catch (Exception ex)
            {
                CLog.logError(GetType().FullName, ex);
            }
        }

        /// <summary>
        /// Relies on the right arrow being active only while a later range exists; a failing redraw
        /// is logged and not passed on.
        /// </summary>
        private void onNextChart()
        {
            try
            {
                myChartNo++;
                myChartSelect._rightActive = ( myChartDetails.Count-1 > myChartNo );
                myChartSelect._leftActive = true;
                ReDrawChart( myChartNo );
            }
            catch (Exception ex)
            {
                CLog.logError(GetType().FullName, ex);
            }
        }

        /// <summary>
        /// Rebuilds myChartDetails from the static list using all four current flags, whatever flag
        /// changed, and keeps the static order. Details with any other ID are left out. Example:
        /// with only 7d and 52w enabled, the list holds those two in design order.
        /// </summary>
        private void SetEnableChart(string p, bool value)
        {
            myChartDetails.Clear();
            foreach (BarChartDetailData detail in myChartDetailsAll)
            {
                switch (detail.ID)
                {
                    case "24h":
                        if (EnableChart_24h)
                        {
                            myChartDetails.Add(detail);
                        }
                        break;
                    case "7d":
                        if (EnableChart_7d)
                        {
                            myChartDetails.Add(detail);
                        }
                        break;
                    case "28d":
                        if (EnableChart_28d)
                        {
                            myChartDetails.Add(detail);
                        }
                        break;
                    case "52w":
                        if (EnableChart_52w)
                        {
                            myChartDetails.Add(detail);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Skips the reload if Stop ran between the tick and this dispatched call.
        /// </summary>
        private void ReloadChart()
        {
            if (!isRunning)
                return;
            CLog.logInfo("QUAD", "Reload BarChart (byTimer)");
            ReDrawChart(myChartNo);
        }

        /// <summary>
        /// Runs on a timer thread, so the reload is marshalled to the UI thread. The finally block
        /// restarts the timer only while the frame is still running.
        /// </summary>
        private void onReloadTimer(object source, ElapsedEventArgs args)
        {
            try
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new dlgReload(ReloadChart));
            }
            catch (Exception ex)
            {
                CLog.logError(GetType().FullName, ex);
            }
            finally
            {
                if (isRunning)
                    myReloadTimer.Start();
            }
        }

        public DataSource DataSource { 
            get
            {
                return dataSource;
            }

            // Replaces all four callbacks on the given source with this frame's marshalling
            // handlers, so one source serves one frame at a time; a null value throws.
            set
            {
                dataSource = value;
                dataSource.OnData = new DelegateOnData(onDataChanged);
                dataSource.OnRequestComplete = new DelegateOnRequestComplete(onRequestComplete);
                dataSource.OnCurrentValue = new DelegateOnCurrentValue(onCurrentValue);
                dataSource.OnDataValue = new DelegateOnDataValue(onDataValue);
            }
        }

        public string Title
        {
            get;
            set;
        }

        public string IconNameSerial1
        {
            get;
            set;
        }

        public string IconNameSerial2
        {
            get;
            set;
        }

        public BAR_COLOR BarColor
        {
            get;
            set;
        }

        public string Unit1
        {
            get;
            set;
        }

        public string Unit2
        {
            get;
            set;
        }

        public bool UseStatisticInfo
        {
            get;
            set;
        }

        /// <summary>
        /// 0 means an automatic scale; see RequestComplete and DrawValue.
        /// </summary>
        public int MaxValue1
        {
            get;
            set;
        }

        public int MaxValue2
        {
            get;
            set;
        }

        public bool EnableChart_24h
        {
            get
            {
                return myEnableChart_24h;
            }

            // Each enable setter stores its flag and then rebuilds the whole filtered list of
            // ranges.
            set
            {
                myEnableChart_24h = value;
                SetEnableChart("24h", value);
            }
        }

        public bool EnableChart_7d
        {
            get
            {
                return myEnableChart_7d;
            }

            set
            {
                myEnableChart_7d = value;
                SetEnableChart("7d", value);
            }
        }

        public bool EnableChart_28d
        {
            get
            {
                return myEnableChart_28d;
            }

            set
            {
                myEnableChart_28d = value;
                SetEnableChart("28d", value);
            }
        }

        public bool EnableChart_52w
        {
            get
            {
                return myEnableChart_52w;
            }

            set
            {
                myEnableChart_52w = value;
                SetEnableChart("52w", value);
            }
        }

        /// <summary>
        /// Handler called by the back button; see onClickBack.
        /// </summary>
        public Action<int> OnClose
        {
            get
            {
                return onClose;
            }

            set
            {
                onClose = value;
            }
        }

        public SimulationData SimulationData
        {
            get
            {
                return simulationData;
            }
            set
            {
                this.simulationData = value;
            }
        }
        #endregion
    }
}
