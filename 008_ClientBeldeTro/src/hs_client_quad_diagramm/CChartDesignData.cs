/*
 * Builds one WPF chart panel from XML layout data and fills it with archived values. loadBaseData
 * loads static template data (legend, unit, factor and tick texts, and three line styles) into a
 * slot shared by every instance with the same axisKey, while each instance reads its own title,
 * graph rectangle and axis settings. run creates the canvases and text elements for a given set of
 * chart lines and scales. show makes the panel visible, and checkFetchData then either requests
 * archive data or only repositions the value pointers. onArchivItemComplete reduces each archive
 * result to one value per tick and tracks per-axis extremes, and the subclass onArchivComplete
 * draws ticks and lines for one or two axes. dataFetchAktiv blocks overlapping fetches until the
 * completion handler or an exception resets it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using dalnetix;

namespace hs_client_quad_diagramm
{
    /// <summary>
    /// Style template for one line slot: its color, plus a vector icon used as a value pointer that
    /// moves vertically from valuePointerFrom across valuePointerRange pixels.
    /// </summary>
    class CChartLineBase
    {
        internal System.Windows.Media.Color lineColor = Color.FromRgb(0, 0, 0);

        internal CIconVectorData valuePointerData;
        internal int valuePointerFrom;
        internal int valuePointerRange;
        /// <summary>
        /// Indexed by axis number (0 or 1); run picks the entry matching the line's axis as the
        /// pointer's left position.
        /// </summary>
        internal int[] valuePointerXPos = new int[2];

        internal CChartLineBase(System.Xml.XmlReader _xml)
        {
            loadXmlData(_xml);
        }

        /// <summary>
        /// Absent or non-numeric position attributes leave 0 through TryParse. An exception from
        /// the color or icon parsing is logged, and every field after it keeps its default, so
        /// valuePointerData can stay null.
        /// </summary>
        protected void loadXmlData(System.Xml.XmlReader _xml)
        {
            try
            {
                lineColor = CTools.String2Color(_xml.GetAttribute("color"));

                valuePointerData = new CIconVectorData(_xml);
                int.TryParse(_xml.GetAttribute("top"), out valuePointerFrom);
                int.TryParse(_xml.GetAttribute("range"), out valuePointerRange);
                int.TryParse(_xml.GetAttribute("left"), out valuePointerXPos[0]);
                int.TryParse(_xml.GetAttribute("left_2"), out valuePointerXPos[1]);
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
    }

    /// <summary>
    /// Base chart panel. The static arrays hold per-slot templates; the instance fields hold the
    /// layout, the UI elements and the archive results of one panel.
    /// </summary>
    class CChartDesignDataBase
    {
        /// <summary>
        /// Each static array has two slots indexed by axisKey and is shared by all instances.
        /// loadBaseData must have filled a slot before run is called on an instance using it.
        /// </summary>
        protected static List<CTextData>[] legendBaseList = new List<CTextData>[2];
        protected static CTextData[][] unitTextData = new CTextData[2][];
        protected static CTextData[][] factorTextData = new CTextData[2][];
        protected static List<CTextData>[][] yTickDataList = new List<CTextData>[2][];
        /// <summary>
        /// Three line styles per slot, indexed by a chart line's _color value (0 to 2).
        /// </summary>
        protected static CChartLineBase[][] chartLineBase = new CChartLineBase[2][];
        /// <summary>
        /// Chart types 2 and 3 use the _7 tick templates; every other type uses the _6 templates
        /// (see run).
        /// </summary>
        protected static List<CTextData>[] xTickDataList_6 = new List<CTextData>[2];
        protected static List<CTextData>[] xTickDataList_7 = new List<CTextData>[2];

        /// <summary>
        /// Also indexes each chart line's _archivId array in run, so it must be set before run.
        /// </summary>
        protected int myChartType = -1;
        protected string myTitle;
        /// <summary>
        /// Minutes between archive fetches; checkFetchData compares it with lastDataFetch.
        /// </summary>
        protected int myReloadSpan = 60;
        protected string myBgIconData;

        /// <summary>
        /// MinValue makes the first checkFetchData after run always fetch.
        /// </summary>
        protected DateTime lastDataFetch = DateTime.MinValue;
        protected DateTime startDate = DateTime.MinValue;
        protected String timeTickFormat = "";

        protected Canvas myDisplay;
        protected Canvas baseCanvas;
        protected CIconVector myBgIcon;
        protected bool dataFetchAktiv = false;
        protected List<CText> legendList;

        /// <summary>
        /// Parallel arrays with one entry per chart line index, sized in run; the jagged ones hold
        /// one value per tick and are filled by onArchivItemComplete.
        /// </summary>
        protected int[] archDataId;
        protected int[] archDataAxis;
        protected int[] archDataPrec;
        protected int[][] archDataCount;
        protected double[][] archDataSum;
        protected double[][] archDataMin;
        protected double[][] archDataMax;
        protected double[][] archDataValue;
        protected int archLinesCount = 0;

        protected int graphLeft;
        protected int graphTop;
        protected int graphHeight;
        protected int graphWidth;

        protected Canvas graphCanvas;
        protected List<CChartLine> myChartLines;
        protected CChartScale[] myChartScale = new CChartScale[2];

        protected List<CText> xTickList;
        protected List<CText>[] yTickList = new List<CText>[2] { new List<CText>(), new List<CText>() };

        /// <summary>
        /// Per-axis extremes over all reduced tick values; they stay NaN until a tick with data
        /// arrives.
        /// </summary>
        protected double[] archCompleteMin = new double[2] { double.NaN, double.NaN };
        protected double[] archCompleteMax = new double[2] { double.NaN, double.NaN };
        /// <summary>
        /// Displayed y range per axis in label units (divided by valueFactor), set by drawYTicks;
        /// pointers and lines multiply it back by valueFactor.
        /// </summary>
        protected double[] myMinYValue = new double[2] { double.NaN, double.NaN };
        protected double[] myMaxYValue = new double[2] { double.NaN, double.NaN };

        /// <summary>
        /// Indexed by line color: the axis each pointer is scaled against, set in run.
        /// </summary>
        protected int[] valuePointerAxis = new int[3];
        protected CIconVector[] valuePointer =  new CIconVector[3];

        protected int myTickSize;
        protected int myTickCount;
        /// <summary>
        /// Power of ten by which y labels are divided so they fit into myYTickLen characters; shown
        /// as "x N" in factorText.
        /// </summary>
        protected int[] valueFactor = new int[2] { 1, 1 };

        protected int myYTickLen;
        protected int myXTickDist;
        protected int myRangeUnit;
        protected int myRangeSize;

        protected CText[] unitText = new CText[2];
        protected CText[] factorText = new CText[2];

        /// <summary>
        /// Selects which static template slot (0 or 1) this panel uses.
        /// </summary>
        protected int axisKey;

        public CChartDesignDataBase(int _axisKey, System.Xml.XmlReader _xml)
        {
            axisKey = _axisKey;

            legendList = new List<CText>();
            xTickList = new List<CText>();
            loadXmlData(_xml);
        }

        /// <summary>
        /// Resets slot _pos and fills it from the child elements of the element the reader is on,
        /// leaving the reader on its end tag. Repeated single entries overwrite earlier ones, list
        /// entries append, and unknown element names are skipped.
        /// </summary>
        public static void loadBaseData(int _pos, System.Xml.XmlReader _xml)
        {
            legendBaseList[_pos] = new List<CTextData>();
            unitTextData[_pos] = new CTextData[2];
            factorTextData[_pos] = new CTextData[2];
            yTickDataList[_pos] = new List<CTextData>[2] { new List<CTextData>(), new List<CTextData>() };
            chartLineBase[_pos] = new CChartLineBase[3];
            xTickDataList_6[_pos] = new List<CTextData>();
            xTickDataList_7[_pos] = new List<CTextData>();

            // For an empty element the slot keeps empty lists and null entries.
            if (!_xml.IsEmptyElement)
            {
                string name = _xml.Name;
                while (_xml.Read())
                {
                    // Stops at the end tag whose name matches the element that was current on
                    // entry.
                    if ((_xml.NodeType == System.Xml.XmlNodeType.EndElement) && (_xml.Name == name))
                        break;

                    if (_xml.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "legend":
                                legendBaseList[_pos].Add(new CTextData(_xml));
                                break;
                            case "unit":
                            // The names with and without the _1 suffix both fill axis 0.
                            case "unit_1":
                                unitTextData[_pos][0] = new CTextData(_xml);
                                break;
                            case "unit_2":
                                unitTextData[_pos][1] = new CTextData(_xml);
                                break;
                            case "factor":
                            case "factor_1":
                                factorTextData[_pos][0] = new CTextData(_xml);
                                break;
                            case "factor_2":
                                factorTextData[_pos][1] = new CTextData(_xml);
                                break;
                            case "y_tick":
                            case "y_tick_1":
                                yTickDataList[_pos][0].Add(new CTextData(_xml));
                                break;
                            case "y_tick_2":
                                yTickDataList[_pos][1].Add(new CTextData(_xml));
                                break;
                            case "line_1":
                                chartLineBase[_pos][0] = new CChartLineBase(_xml);
                                break;
                            case "line_2":
                                chartLineBase[_pos][1] = new CChartLineBase(_xml);
                                break;
                            case "line_3":
                                chartLineBase[_pos][2] = new CChartLineBase(_xml);
                                break;
                            case "x_tick_6":
                                xTickDataList_6[_pos].Add(new CTextData(_xml));
                                break;
                            case "x_tick_7":
                                xTickDataList_7[_pos].Add(new CTextData(_xml));
                                break;
                        }
                    }
                }
            }
        }

        internal int _chartType
        {
            get { return myChartType; }
            set { myChartType = value;}
        }

        internal string _title
        {
            get { return myTitle; }
        }

        /// <summary>
        /// Reads the panel attributes, then the graph, x_axis and y_axis children. Int32.Parse
        /// throws on a missing or non-numeric attribute, and the exception reaches the
        /// constructor's caller.
        /// </summary>
        protected void loadXmlData(System.Xml.XmlReader _xml)
        {
            myTitle = _xml.GetAttribute("title");
            timeTickFormat = _xml.GetAttribute("time_tick_format");

            myBgIconData = _xml.GetAttribute("ico_bg");

            if (!_xml.IsEmptyElement)
            {
                string name = _xml.Name;
                while (_xml.Read())
                {
                    if ((_xml.NodeType == System.Xml.XmlNodeType.EndElement) && (_xml.Name == name))
                        break;

                    if (_xml.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "graph":
                                graphLeft = Int32.Parse(_xml.GetAttribute("left"));
                                graphTop = Int32.Parse(_xml.GetAttribute("top"));
                                graphWidth = Int32.Parse(_xml.GetAttribute("width"));
                                graphHeight = Int32.Parse(_xml.GetAttribute("height"));
                                break;
                            case "x_axis":
                                myTickSize = Int32.Parse(_xml.GetAttribute("point_size"));
                                // Stores point count plus one: 24 points give 25 tick slots and 24
                                // line segments in drawData.
                                myTickCount = Int32.Parse(_xml.GetAttribute("point_count")) + 1;
                                myXTickDist = Int32.Parse(_xml.GetAttribute("point_dist"));
                                myRangeUnit = Int32.Parse(_xml.GetAttribute("range_unit"));
                                myRangeSize = Int32.Parse(_xml.GetAttribute("range_size"));
                                break;
                            case "y_axis":
                                myYTickLen = Int32.Parse(_xml.GetAttribute("text_len"));
                                break;
                        }
                    }
                }
            }
        }

        internal int _reloadSpan
        {
            get { return myReloadSpan; }
            set { myReloadSpan = value; }
        }

        /// <summary>
        /// Binds the panel to its display, lines and scales, sizes the archive arrays, and creates
        /// the hidden UI. It must run before show, and again after clear.
        /// </summary>
        internal void run(Canvas _display, List<CChartLine> _chartLines, CChartScale[] _chartScale)
        {
            myDisplay = _display;
            myChartLines = _chartLines;
            myChartScale = _chartScale;

            lastDataFetch = DateTime.MinValue;
            dataFetchAktiv = false;
            archLinesCount = myChartLines.Count;
            archDataId = new int[archLinesCount];
            archDataAxis = new int[archLinesCount];
            archDataPrec = new int[archLinesCount];
            archDataCount = new int[archLinesCount][];
            archDataSum = new double[archLinesCount][];
            archDataMin = new double[archLinesCount][];
            archDataMax = new double[archLinesCount][];
            archDataValue = new double[archLinesCount][];
            for (int i = 0; i < archLinesCount; i++)
            {
                // The archive id is chosen per chart type, so the same line reads a different
                // archive per chart type.
                archDataId[i] = myChartLines[i]._archivId[myChartType];
                archDataAxis[i] = myChartLines[i]._axis;
                // Requests two more decimals than the scale shows; for example, prec 1 asks the
                // archive for 3.
                archDataPrec[i] = myChartScale[archDataAxis[i]]._prec + 2;
            }
        
            // The base canvas covers the whole display and stays hidden until show.
            baseCanvas = new Canvas();
            baseCanvas.SetValue(Canvas.LeftProperty, 0.0);
            baseCanvas.SetValue(Canvas.TopProperty, 0.0);
            
            baseCanvas.Width = _display.Width;
            baseCanvas.Height = _display.Height;
            baseCanvas.Visibility = Visibility.Hidden;
            myDisplay.Children.Add(baseCanvas);

            myBgIcon = CIconVector.create(myBgIconData, (int)baseCanvas.Width, (int)baseCanvas.Height, baseCanvas);

            // Data lines are drawn in graph canvas coordinates, offset by the graph rectangle from
            // the XML.
            graphCanvas = new Canvas();
            graphCanvas.SetValue(Canvas.LeftProperty, (double)graphLeft);
            graphCanvas.SetValue(Canvas.TopProperty, (double)graphTop);
            graphCanvas.Width = graphWidth;
            graphCanvas.Height = graphHeight;
            baseCanvas.Children.Add(graphCanvas);

            // Legend texts pair with chart lines by position. Texts beyond the number of lines
            // keep their template text and color.
            int lineIndex = 0;
            foreach (CTextData textData in legendBaseList[axisKey])
            {
                CText text = CText.create(textData, baseCanvas);
                legendList.Add(text);
                if (lineIndex < myChartLines.Count)
                {
                    text._fontColor = chartLineBase[axisKey][myChartLines[lineIndex]._color].lineColor;
                    text._text = myChartLines[lineIndex]._title;
                }
                lineIndex++;
            }

            // Chart types 2 and 3 take the x_tick_7 templates; all others take x_tick_6.
            List<CTextData> xTickData = null;
            if ((myChartType == 2) || (myChartType == 3))
                xTickData = xTickDataList_7[axisKey];
            else
                xTickData = xTickDataList_6[axisKey];
            foreach (CTextData textData in xTickData)
            {
                CText text = CText.create(textData, baseCanvas);
                xTickList.Add(text);
            }

            for (int j = 0; j < 2; ++j)
            {
                foreach (CTextData textData in yTickDataList[axisKey][j])
                {
                    CText text = CText.create(textData, baseCanvas);
                    yTickList[j].Add(text);
                }
            }

            for (int j = 0; j < 2; j++)
            {
                if (unitTextData[axisKey] != null)
                    unitText[j] = CText.create(unitTextData[axisKey][j], baseCanvas);
                if (factorTextData[axisKey] != null)
                    factorText[j] = CText.create(factorTextData[axisKey][j], baseCanvas);
            }

            // Pointers are created hidden; syncDisplayTag shows one only once it has a valid range
            // and value.
            for (int j = 0; j < 3; j++)
            {
                if (chartLineBase[axisKey][j].valuePointerData != null)
                {
                    valuePointer[j] = CIconVector.create(chartLineBase[axisKey][j].valuePointerData, baseCanvas);
                    valuePointer[j]._visible = false;
                }
            }

            // Links each pointer color to its line's axis and takes the x position for that axis.
            // If two lines share a color, the last one wins.
            foreach (CChartLine chartLine in _chartLines)
            {
                int color = chartLine._color;
                this.valuePointerAxis[color] = chartLine._axis;

                if (this.valuePointer[color] != null)
                    this.valuePointer[color]._left = chartLineBase[axisKey][color].valuePointerXPos[chartLine._axis];
            }
        }

        /// <summary>
        /// Makes the panel visible, fetches if the data is stale (otherwise redraws the pointers),
        /// then routes every line's tag changes to displayTag.
        /// </summary>
        internal void show()
        {
            baseCanvas.Visibility = Visibility.Visible;
            checkFetchData();
            foreach (CChartLine chartLine in myChartLines)
                chartLine._onTagChanged = new CChartLine.dlgOnTagChanged(displayTag);
        }

        /// <summary>
        /// Removes every UI element, drops the archive results and resets the displayed ranges. The
        /// text lists are emptied but kept, so run can rebuild the panel.
        /// </summary>
        internal void clear()
        {
            foreach (CText text in legendList)
                text.clear();
            legendList.Clear();
            foreach (CText text in xTickList)
                text.clear();
            xTickList.Clear();
            for (int i = 0; i < 2; i++)
            {
                foreach (CText text in yTickList[i])
                    text.clear();
                yTickList[i].Clear();
            }

            if (this.myBgIcon != null)
            {
                this.myBgIcon.clear();
                this.myBgIcon = null;
            }

            if (this.graphCanvas != null)
            {
                this.graphCanvas.Children.Clear();
                this.baseCanvas.Children.Remove(this.graphCanvas);
                this.graphCanvas = null;
            }

            if (this.baseCanvas != null)
            {
                this.myDisplay.Children.Remove(this.baseCanvas);
                this.baseCanvas = null;
            }

            // Runs before the outer arrays are nulled below, since it indexes them.
            for (int i = 0; i < archLinesCount; i++)
            {
                this.archDataCount[i] = null;
                this.archDataSum[i] = null;
                this.archDataMin[i] = null;
                this.archDataMax[i] = null;
                this.archDataValue[i] = null;
            }

            this.myMinYValue[0] = double.NaN;
            this.myMinYValue[1] = double.NaN;
            this.myMaxYValue[0] = double.NaN;
            this.myMaxYValue[1] = double.NaN;

            for (int i = 0; i < 3; i++)
            {
                if (this.valuePointer[i] != null)
                {
                    this.valuePointer[i].clear();
                    this.valuePointer[i] = null;
                }
            }

            for (int i = 0; i < 2; i++)
            {
                if (this.unitText[i] != null)
                {
                    this.unitText[i].clear();
                    this.unitText[i] = null;
                }
                if (this.factorText[i] != null)
                {
                    this.factorText[i].clear();
                    this.factorText[i] = null;
                }
            }

            this.archDataId = null;
            this.archDataPrec = null;
            this.archDataCount = null;
            this.archDataSum = null;
            this.archDataMin = null;
            this.archDataMax = null;
            this.archDataValue = null;
            this.myDisplay = null;
            this.myChartLines = null;
        }

        /// <summary>
        /// Only hides the panel; data and pointers are kept for the next show.
        /// </summary>
        internal void hide()
        {
            baseCanvas.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Repositions every pointer from its line's current tag value without fetching.
        /// </summary>
        protected void displayTags()
        {
            foreach (CChartLine chartLine in myChartLines)
                displayTag(chartLine._color, chartLine._tagValue);
        }

        internal void onReload()
        {
            checkFetchData();
        }

        /// <summary>
        /// With a 60-minute span and the last fetch at 10:00, a check at 10:59 only redraws
        /// pointers; a check at 11:00 or later fetches.
        /// </summary>
        protected void checkFetchData()
        {
            if (lastDataFetch.AddMinutes(myReloadSpan) <= DateTime.Now)
                fetchData();
            else
                displayTags();
        }
        protected void fetchData()
        {
            try
            {
                // An active request is never overlapped; the flag is cleared in onArchivComplete
                // of the subclasses or on an exception.
                if (!dataFetchAktiv)
                {
                    dataFetchAktiv = true;
                    // The fetch time is recorded before the request, so a failed request is not
                    // repeated until the span has passed again.
                    lastDataFetch = DateTime.Now;

                    DateTime currentDate = DateTime.Now;
                    DateTime roundedDate = DateTime.Now;

                    // The start lies myRangeSize-1 units before now, truncated to the unit's
                    // start. Unit 2 with size 24 at 14:35 goes back 23 hours to 15:35 of the
                    // previous day, giving 15:00. Other unit values keep the previous startDate.
                    switch (myRangeUnit)
                    {
                        case 1:
                            roundedDate = currentDate.AddMinutes(-1 * (myRangeSize - 1));
                            startDate = new DateTime(roundedDate.Year, roundedDate.Month, roundedDate.Day, roundedDate.Hour, roundedDate.Minute, 0);
                            break;
                        case 2:
                            roundedDate = currentDate.AddHours(-1 * (myRangeSize - 1));
                            startDate = new DateTime(roundedDate.Year, roundedDate.Month, roundedDate.Day, roundedDate.Hour, 0, 0);
                            break;
                        case 3:
                            roundedDate = currentDate.AddDays(-1 * (myRangeSize - 1));
                            startDate = new DateTime(roundedDate.Year, roundedDate.Month, roundedDate.Day, 0, 0, 0);
                            break;
                    }

                    loadChartData();
                }
            }
            catch (Exception e)
            {
                dataFetchAktiv = false;
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// The first label is one tick distance after startDate, and each following label is
        /// myXTickDist minutes later. For example, 15:00 with distance 60 gives 16:00, 17:00, and
        /// so on, formatted with time_tick_format.
        /// </summary>
        protected void drawXTicks()
        {
            DateTime textDate = startDate;

            foreach (CText text in this.xTickList)
            {
                textDate = textDate.AddMinutes(myXTickDist);
                text._text = textDate.ToString(timeTickFormat);
            }
        }

        /// <summary>
        /// Picks a 1-2-5 step near a quarter of the range, starting two decades below the range's
        /// magnitude. For min 0 and max 37: log10 37 ≈ 1.57, ceil gives 2, potenz 0, maxStep 9.25,
        /// and 5 ≤ 9.25 ≤ 10 returns 10. It returns 1 if no pair brackets maxStep within ten
        /// decades, for example when max is below min.
        /// </summary>
        protected double calcStep(double _min, double _max)
        {
            try
            {
                double diff = _max - _min;
                double potenz = 0;

                try
                {
                    double power = System.Math.Log10(System.Math.Abs(diff));
                    potenz = (int)System.Math.Ceiling(power) - 2;
                }
                catch
                {
                    potenz = 0;
                }

                double[] steps = new double[] { 1, 2, 5, 10 };
                double factor = System.Math.Pow(10, potenz);
                double maxStep = diff / 4;
                double[] usedSteps = new double[4];
                for (int i = 0; i < 4; i++)
                    usedSteps[i] = factor * steps[i];

                // Each outer round moves the candidates {1, 2, 5, 10} up one decade.
                for (int i = 0; i < 10; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        if ((usedSteps[j] <= maxStep) && (maxStep <= usedSteps[j + 1]))
                            return usedSteps[j + 1];
                    }

                    factor *= 10;
                    for (int j = 0; j < 4; j++)
                        usedSteps[j] = factor * steps[j];
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }

            return 1;
        }

        /// <summary>
        /// Sets the y labels of one axis, its displayed range and its factor text. It does nothing
        /// until the axis has data extremes and a scale.
        /// </summary>
        protected void drawYTicks(int _axis)
        {
            if ((!double.IsNaN(this.archCompleteMin[_axis])) &&
                (!double.IsNaN(this.archCompleteMax[_axis])) &&
                (this.myChartScale[_axis] != null))
            {
                double start = double.NaN;
                double step = double.NaN;

                // Fixed min or max from the scale replaces the data extremes.
                double min = this.archCompleteMin[_axis];
                if (!double.IsNaN(this.myChartScale[_axis]._min))
                    min = this.myChartScale[_axis]._min;
                double max = this.archCompleteMax[_axis];
                if (!double.IsNaN(this.myChartScale[_axis]._max))
                    max = this.myChartScale[_axis]._max;

                double valFaktor = 1.0;
                // Tries up to 20 factors of ten. Each try divides the range, computes a step and
                // start, formats every label, and accepts the factor once the longest label fits
                // myYTickLen.
                for (int m = 0; m < 20; m++)
                {
                    double usedMin = min / valFaktor;
                    double usedMax = max / valFaktor;

                    double usedStep = calcStep(usedMin, usedMax);

                    // The step is never finer than the shown precision; prec 1 gives a minimum of
                    // 0.1.
                    double usedPrecStep = 1 / System.Math.Pow(10, myChartScale[_axis]._prec);
                    if (usedStep < (usedPrecStep))
                        usedStep = usedPrecStep;

                    double usedStart;
                    // Rounds the start down to a step multiple: min 3.7 with step 2 gives
                    // ceil(0.85) = 1, so the start is 2; min -3.7 gives ceil(-2.85) = -2, so the
                    // start is -4.
                    if ((usedMin % usedStep) != 0)
                        usedStart = System.Math.Ceiling((usedMin / usedStep) - 1) * usedStep;
                    else
                        usedStart = usedMin;

                    string format = "#0";
                    if (myChartScale[_axis]._prec > 0)
                        format = "#0." + "".PadRight(myChartScale[_axis]._prec,'0');

                    double currentValue = usedStart;
                    int len = 0;
                    for (int i = 0; i < this.yTickList[_axis].Count; i++)
                    {
                        string text = currentValue.ToString(format);
                        len = Math.Max(len, text.Length);
                        currentValue += usedStep;
                    }

                    // For example, label "12000" with text_len 4 is too long, so the next try
                    // divides by 10 and shows "1200".
                    if (len > this.myYTickLen)
                        valFaktor *= 10;
                    else
                    {
                        start = usedStart;
                        step = usedStep;
                        valueFactor[_axis] = (int)valFaktor;
                        break;
                    }
                }

                // If no factor fits within 20 tries, the labels and the displayed range keep their
                // previous values.
                if ((!double.IsNaN(start)) && (!double.IsNaN(step)))
                {
                    this.myMinYValue[_axis] = start;
                    // The top is start plus (tick count - 1) steps, so it can exceed max: start 0,
                    // step 10 and 5 ticks give 0 to 40.
                    this.myMaxYValue[_axis] = start + ((this.yTickList[_axis].Count - 1) * step);

                    double currentValue = start;
                    String format = "#0";
                    if (myChartScale[_axis]._prec > 0)
                        format = "#0." + "".PadRight(myChartScale[_axis]._prec, '0');
                    foreach (CText text in this.yTickList[_axis])
                    {
                        text._text = currentValue.ToString(format);
                        currentValue += step;
                    }
                }

                if (this.factorText[_axis] != null)
                    this.factorText[_axis]._text = (valFaktor > 1.0) ? "x " + valFaktor.ToString("#0") : "";

                if (this.unitText[_axis] != null)
                    this.unitText[_axis]._text = this.myChartScale[_axis]._unit;
            }
        }

        private delegate void dlgDisplayTag(int _color, double _value);

        /// <summary>
        /// Marshals the pointer update synchronously onto the display's dispatcher; after clear,
        /// myDisplay is null and the call does nothing.
        /// </summary>
        protected void displayTag(int _color, double _value)
        {
            if (this.myDisplay != null)
                this.myDisplay.Dispatcher.Invoke(DispatcherPriority.Normal, new dlgDisplayTag(this.syncDisplayTag), _color, _value);
        }

        /// <summary>
        /// Maps a raw value into the pointer's travel range on its axis, with higher values placing
        /// it higher.
        /// </summary>
        protected void syncDisplayTag(int _color, double _value)
        {
            try
            {
                if (this.valuePointer[_color] != null)
                {
                    int axis = this.valuePointerAxis[_color];
                    if ((!double.IsNaN(this.myMinYValue[axis])) && (!double.IsNaN(this.myMaxYValue[axis]))
                        && (!double.IsNaN(_value)))
                    {
                        // Converts the label-unit range back to raw units with the axis factor.
                        double diffYValue = (this.myMaxYValue[axis] - this.myMinYValue[axis]) * this.valueFactor[axis];
                        double minYValue = this.myMinYValue[axis] * this.valueFactor[axis];
                        // With range 0 to 40, valuePointerRange 200, valuePointerFrom 50 and value
                        // 10: futop = 10/40*200 = 50, so top = 50+200-50 = 200. Values out of
                        // range are clamped to the ends.
                        double futop = ((_value - minYValue) / diffYValue * chartLineBase[axisKey][_color].valuePointerRange);
                        if (futop < 0)
                            futop = 0;
                        if (futop > chartLineBase[axisKey][_color].valuePointerRange)
                            futop = chartLineBase[axisKey][_color].valuePointerRange;
                        int top = (int)Math.Round(chartLineBase[axisKey][_color].valuePointerFrom + chartLineBase[axisKey][_color].valuePointerRange - futop);
                        this.valuePointer[_color]._top = top;
                        this.valuePointer[_color]._visible = true;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Draws one axis's lines against the range that drawYTicks set for that axis, so
        /// drawYTicks must run first.
        /// </summary>
        protected void drawData(int _axis)
        {
            // Tick spacing in pixels: width 480 with 25 tick slots gives 20.
            double archDivisor = (double)graphWidth / (myTickCount - 1);
            double diffYValue = (this.myMaxYValue[_axis] - this.myMinYValue[_axis]) * this.valueFactor[_axis];
            double minYValue = this.myMinYValue[_axis] * this.valueFactor[_axis];

            for (int i = 0; i < myChartLines.Count; i++)
            {
                if (myChartLines[i]._axis != _axis)
                    continue;

                double xPos = 0.0;
                double lastYPos = double.NaN;
                SolidColorBrush lineBrush = new SolidColorBrush(chartLineBase[axisKey][myChartLines[i]._color].lineColor);

                for (int j = 0; j < myTickCount; j++)
                {
                    // Segments are drawn only between two adjacent ticks that both have samples;
                    // an empty tick breaks the line.
                    if (archDataCount[i][j] > 0)
                    {
                        // Scales into the graph height and clamps. Canvas y grows downward, so the
                        // line coordinates use graphHeight minus the position.
                        double yPos = (archDataValue[i][j] - minYValue) / diffYValue * graphHeight;
                        if (yPos < 0)
                            yPos = 0;
                        if (yPos > graphHeight)
                            yPos = graphHeight;

                        if (!double.IsNaN(lastYPos))
                        {
                            Line dataLine = new Line();
                            dataLine.X1 = xPos - archDivisor;
                            dataLine.Y1 = graphHeight - lastYPos;
                            dataLine.X2 = xPos;
                            dataLine.Y2 = graphHeight - yPos;
                            dataLine.StrokeThickness = 1;
                            dataLine.Stroke = lineBrush;
                            graphCanvas.Children.Add(dataLine);
                        }
                        lastYPos = yPos;
                    }
                    else
                    {
                        lastYPos = double.NaN;
                    }
                    xPos += archDivisor;
                }
            }
        }

        /// <summary>
        /// Drops the previous results and extremes, then requests myTickCount ticks of myTickSize
        /// from startDate. The item callback fires per archive and the completion callback triggers
        /// drawing.
        /// </summary>
        protected void loadChartData()
        {
            try
            {
                if (myTickSize > 0)
                {
                    for (int i = 0; i < this.archLinesCount; i++)
                    {
                        this.archDataCount[i] = null;
                        this.archDataSum[i] = null;
                        this.archDataMin[i] = null;
                        this.archDataMax[i] = null;
                        this.archDataValue[i] = null;
                    }
                    this.archCompleteMin[0] = double.NaN;
                    this.archCompleteMin[1] = double.NaN;
                    this.archCompleteMax[0] = double.NaN;
                    this.archCompleteMax[1] = double.NaN;

                    CQuadEnvironment._item.getArchiv(startDate, myTickSize, myTickCount, archDataId, archDataPrec,
                                                                            new CQuadEnvironment.DelegateArchivItemComplete(onArchivItemComplete),
                                                                            new CQuadEnvironment.DelegateArchivComplete(onArchivComplete));
                }
            }
            catch (Exception e)
            {
                dataFetchAktiv = false;
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Stores one archive result for every line whose archive id equals _key, so lines sharing
        /// an id share the arrays.
        /// </summary>
        protected void onArchivItemComplete(int _key, int[] _count, double[] _sum, double[] _min, double[] _max)
        {
            try
            {
                // Results arriving after clear are ignored.
                if (this.graphCanvas != null)
                {
                    for (int i = 0; i < archLinesCount; i++)
                    {
                        if (_key == this.archDataId[i])
                        {
                            this.archDataCount[i]  = _count;
                            this.archDataSum[i] = _sum;
                            this.archDataMin[i] = _min;
                            this.archDataMax[i] = _max;

                            int axis = archDataAxis[i];

                            this.archDataValue[i] = new double[this.myTickCount];
                            for (int j = 0; j < myTickCount; j++)
                            {
                                if (archDataCount[i][j] > 0)
                                {
                                    // calc 1 takes the minimum, 2 the average (sum 10 over count 4
                                    // gives 2.5), and 3 the maximum. Any other value leaves 0.
                                    switch (this.myChartLines[i]._calc)
                                    {
                                        case 1:
                                            archDataValue[i][j] = archDataMin[i][j];
                                            break;
                                        case 2:
                                            archDataValue[i][j] = archDataSum[i][j] / archDataCount[i][j];
                                            break;
                                        case 3:
                                            archDataValue[i][j] = archDataMax[i][j];
                                            break;
                                    }

                                    // Only ticks with samples update the axis extremes; ticks
                                    // without samples store 0 and are left out.
                                    if ((double.IsNaN(this.archCompleteMin[axis])) || (archDataValue[i][j] < this.archCompleteMin[axis]))
                                        this.archCompleteMin[axis] = archDataValue[i][j];
                                    if ((double.IsNaN(this.archCompleteMax[axis])) || (archDataValue[i][j] > this.archCompleteMax[axis]))
                                        this.archCompleteMax[axis] = archDataValue[i][j];
                                }
                                else
                                    archDataValue[i][j] = 0.0;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// The base class draws nothing; the subclasses override this to render after all archive
        /// items have arrived.
        /// </summary>
        protected virtual void onArchivComplete()
        {
        }
    }

    /// <summary>
    /// Single-axis panel using template slot 0.
    /// </summary>
    class CChartDesignData1 : CChartDesignDataBase
    {
        public CChartDesignData1(System.Xml.XmlReader _xml)
            : base(0, _xml)
        {
        }

        /// <summary>
        /// Redraws axis 0 from scratch. The finally block always clears dataFetchAktiv so the next
        /// reload can fetch.
        /// </summary>
        protected override void onArchivComplete()
        {
            try
            {
                if (this.graphCanvas != null)
                {
                    this.graphCanvas.Children.Clear();

                    drawXTicks();
                    drawYTicks(0);
                    drawData(0);
                    displayTags();
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
            finally
            {
                dataFetchAktiv = false;
            }
        }
    }

    /// <summary>
    /// Two-axis panel using template slot 1.
    /// </summary>
    class CChartDesignData2 : CChartDesignDataBase
    {
        public CChartDesignData2(System.Xml.XmlReader _xml)
            : base(1, _xml)
        {
        }

        protected override void onArchivComplete()
        {
            try
            {
                if (this.graphCanvas != null)
                {
                    this.graphCanvas.Children.Clear();

                    drawXTicks();
                    // Both y ranges must be set before drawData uses them.
                    drawYTicks(0);
                    drawYTicks(1);
                    drawData(0);
                    drawData(1);
                    displayTags();
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
            finally
            {
                dataFetchAktiv = false;
            }
        }
    }
}
