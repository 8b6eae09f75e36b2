/*
 * Hosts a plugin that shows one of five period charts, from hour to year, on a canvas with left
 * and right navigation. Design data fills a five-by-two table of chart objects, one per period and
 * axis variant. Project data then reads the axis count, lines, two scales and reload spans, and
 * the spans are written into objects already in that table, so design data must come first and the
 * chart element must precede reload. run registers line tags and marks periods that some line
 * archives as valid. show then builds the valid charts, shows one, adds the navigation control and
 * starts a reload timer that clear or onHaltPlugin stops.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Xml;
using System.Timers;
using dalnetix;

namespace hs_client_quad_diagramm
  {
  public class CQuadDiagramm : IQuadContent
    {
    /// <summary>
    /// Period indexes 0 to 4. They index both the first dimension of myChartDataArray and each
    /// line's _archivId, and the up and down searches rely on their order.
    /// </summary>
    public const int kChartHour = 0;
    public const int kChartDay = 1;
    public const int kChartWeek = 2;
    public const int kChartMonth = 3;
    public const int kChartYear = 4;

    CQuadSubControl chartControl;

    private string myTitel;
    private int myId;
    private Canvas myDisplay;
    /// <summary>
    /// Indexed [period][variant]: variant 0 comes from *_1 elements and variant 1 from *_2. Only
    /// the variant at myAxisCount is ever used.
    /// </summary>
    private CChartDesignDataBase[][] myChartDataArray;
    private int aktChart;
    /// <summary>
    /// Set only by run, by OR over all lines, so once a period is valid it stays valid.
    /// </summary>
    private bool[] myIsValidChart;
    private List<CChartLine> myChartLines;
    private CChartScale[] myChartScale;
    /// <summary>
    /// Zero-based, from the chart element's axis attribute minus one, so it must be 0 or 1 to index
    /// the variant arrays.
    /// </summary>
    private int myAxisCount;

    //------------------------------------------------------
    public CQuadDiagramm()
      {
      myChartDataArray = new CChartDesignDataBase[kChartYear + 1][];
      for (int i = 0; i <= kChartYear; ++i)
        {
        myChartDataArray[i] = new CChartDesignDataBase[2];
        }

      // Two slots, filled by scale_1 and scale_2; the whole array is handed to every chart's run.
      myChartScale = new CChartScale[2];
      myIsValidChart = new bool[kChartYear + 1];
      myChartLines = new List<CChartLine>();
      }

    //------------------------------------------------------
    public void init(int _id, string _titel)
      {
      myId = _id;
      myTitel = _titel;
      }

    //------------------------------------------------------
    public int _id
      {
      get
        {
        return myId;
        }

      set
        {
        myId = value;
        }
      }

    //------------------------------------------------------
    public string _title
      {
      get
        {
        return myTitel;
        }

      set
        {
        myTitel = value;
        }
      }

    //------------------------------------------------------
    public void onBroadcast(string _msg, string _value)
      {
      }

    //------------------------------------------------------
    public void onAbortAction()
      {
      }

    //------------------------------------------------------
    public void onHaltPlugin()
      {
      // Close releases the timer. Nulling the field keeps an Elapsed call that is already running
      // from restarting it in its finally block.
      if (reloadTimer != null)
        {
        reloadTimer.Close();
        reloadTimer = null;
        }
      }

    //------------------------------------------------------
    public void onSetConfigState(bool _state)
      {
      }

    //------------------------------------------------------
    public void onDesignData(byte[] _data)
      {
      XmlReader xml = XmlReader.Create(new MemoryStream(_data));
      // Moves past the declaration to the root element, whose end tag ends the loop below.
      xml.MoveToContent();
      if (!xml.IsEmptyElement)
        {
        string container_name = xml.Name;
        while (xml.Read())
          {
          if ((xml.NodeType == XmlNodeType.EndElement) && (xml.Name == container_name))
            break;
          if (xml.NodeType != XmlNodeType.Element)
            {
            continue;
            }
          switch (xml.Name)
            {
            case "chart_base_1":
              // Base data goes to a static loader with the variant index and is not stored in this
              // object.
              CChartDesignDataBase.loadBaseData(0, xml);
              break;

            case "chart_base_2":
              CChartDesignDataBase.loadBaseData(1, xml);
              break;

            case "chart_hour_1":
              {
              // Each chart object is told its period. A repeated element replaces the earlier
              // object in its slot.
              CChartDesignDataBase data = new CChartDesignData1(xml);
              data._chartType = kChartHour;
              myChartDataArray[kChartHour][0] = data;
              }
              break;

            case "chart_hour_2":
              {
              CChartDesignDataBase data = new CChartDesignData2(xml);
              data._chartType = kChartHour;
              myChartDataArray[kChartHour][1] = data;
              }
              break;

            case "chart_day_1":
              {
              CChartDesignDataBase data = new CChartDesignData1(xml);
              data._chartType = kChartDay;
              myChartDataArray[kChartDay][0] = data;
              }
              break;

            case "chart_day_2":
              {
              CChartDesignDataBase data = new CChartDesignData2(xml);
              data._chartType = kChartDay;
              myChartDataArray[kChartDay][1] = data;
              }
              break;

            case "chart_week_1":
              {
              CChartDesignDataBase data = new CChartDesignData1(xml);
              data._chartType = kChartWeek;
              myChartDataArray[kChartWeek][0] = data;
              }
              break;

            case "chart_week_2":
              {
              CChartDesignDataBase data = new CChartDesignData2(xml);
              data._chartType = kChartWeek;
              myChartDataArray[kChartWeek][1] = data;
              }
              break;

            case "chart_month_1":
              {
              CChartDesignDataBase data = new CChartDesignData1(xml);
              data._chartType = kChartMonth;
              myChartDataArray[kChartMonth][0] = data;
              }
              break;

            case "chart_month_2":
              {
              CChartDesignDataBase data = new CChartDesignData2(xml);
              data._chartType = kChartMonth;
              myChartDataArray[kChartMonth][1] = data;
              }
              break;

            case "chart_year_1":
              {
              CChartDesignDataBase data = new CChartDesignData1(xml);
              data._chartType = kChartYear;
              myChartDataArray[kChartYear][0] = data;
              }
              break;

            case "chart_year_2":
              {
              CChartDesignDataBase data = new CChartDesignData2(xml);
              data._chartType = kChartYear;
              myChartDataArray[kChartYear][1] = data;
              }
              break;
            }
          }
        }
      }

    //------------------------------------------------------
    public void onProjectData(byte[] _data)
      {
      XmlReader xml = XmlReader.Create(new MemoryStream(_data));
      xml.MoveToContent();
      if (!xml.IsEmptyElement)
        {
        string container_name = xml.Name;
        while (xml.Read())
          {
          if ((xml.NodeType == XmlNodeType.EndElement) && (xml.Name == container_name))
            break;
          if (xml.NodeType != XmlNodeType.Element)
            {
            continue;
            }
          switch (xml.Name)
            {
            case "chart":
              // axis="1" gives variant 0 and axis="2" gives variant 1. Reload spans read later use
              // this value, so the chart element must come first.
              myAxisCount = int.Parse(xml.GetAttribute("axis")) - 1;
              break;
            
            case "line":
              {
              // Lines are appended in document order and never removed.
              CChartLine data = new CChartLine(xml);
              myChartLines.Add(data);
              }
              break;

            case "scale_1":
              myChartScale[0] = new CChartScale(xml);
              break;

            case "scale_2":
              myChartScale[1] = new CChartScale(xml);
              break;

            case "reload":
              onReloadData(xml);
              break;
            }
          }
        }
      }

    //------------------------------------------------------
    private void onReloadData(XmlReader _xml)
      {
      if (!_xml.IsEmptyElement)
        {
        string container_name = _xml.Name;
        while (_xml.Read())
          {
          if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == container_name))
            break;
          if (_xml.NodeType != XmlNodeType.Element)
            {
            continue;
            }

          switch (_xml.Name)
            {
            case "archiv_hour":
              // Requires the design data to have created this period's chart for the current
              // variant; otherwise the assignment throws.
              myChartDataArray[kChartHour][myAxisCount]._reloadSpan = int.Parse(_xml.GetAttribute("span"));
              break;

            case "archiv_day":
              myChartDataArray[kChartDay][myAxisCount]._reloadSpan = int.Parse(_xml.GetAttribute("span"));
              break;

            case "archiv_week":
              myChartDataArray[kChartWeek][myAxisCount]._reloadSpan = int.Parse(_xml.GetAttribute("span"));
              break;

            case "archiv_month":
              myChartDataArray[kChartMonth][myAxisCount]._reloadSpan = int.Parse(_xml.GetAttribute("span"));
              break;

            case "archiv_year":
              myChartDataArray[kChartYear][myAxisCount]._reloadSpan = int.Parse(_xml.GetAttribute("span"));
              break;
            }
          }
        }
      }

    //------------------------------------------------------
    public void onUserDefData(byte[] _data)
      {
      }

    //------------------------------------------------------
    public void run(Canvas _display)
      {
      // This canvas is the one that show and clear later add to and remove from.
      myDisplay = _display;
      foreach (CChartLine line in myChartLines)
        {
        line.run();
        for (int i = 0;  i < kChartYear +1; i++)
          {
          // Example: one line with hour id 5 and year id 0, and another with hour id 0 and year id
          // 7, make periods 0 and 4 valid.
          myIsValidChart[i] |= line._archivId[i] > 0;
          }
        }
      }

    //------------------------------------------------------
    private int findValidChartUp(int _pos)
      {
      // Returns the nearest valid period above _pos, or -1. With valid periods {0, 2, 4}, _pos 2
      // gives 4 and _pos 4 gives -1.
      if (_pos<kChartYear)
        for (int i = _pos + 1; i <= kChartYear; ++i)
          {
          if (myIsValidChart[i]) return i;
          }
      return -1;
      }

    //------------------------------------------------------
    private int findValidChartDown(int _pos)
      {
      // Mirrors findValidChartUp: with valid periods {0, 2, 4}, _pos 2 gives 0 and _pos 0 gives
      // -1.
      if (_pos>0)
        for (int i = _pos - 1; i >= 0; --i)
          {
          if (myIsValidChart[i]) return i;
          }
      return -1;
      }

    //------------------------------------------------------
    public void show(int _pos)
      {
      try
        {
        // An index outside 0 to 4 throws here and ends in the catch below.
        if (myIsValidChart[_pos])
          {
          aktChart = _pos;
          }
        else
          {
          // Falls back to the nearest higher valid period, then the nearest lower one. With
          // periods 1 and 3 valid, _pos 4 finds nothing above and picks 3. With none valid,
          // aktChart becomes -1 and the indexing below throws into the catch.
          aktChart = findValidChartUp(_pos);
          if (aktChart < 0)
            aktChart = findValidChartDown(_pos);
          }
        // Every valid period gets its chart built on the canvas, but only the current one is shown
        // next.
        for (int i = 0; i <= kChartYear; ++i)
          {
          if ((myChartDataArray[i][myAxisCount] != null) && (myIsValidChart[i]))
            myChartDataArray[i][myAxisCount].run(myDisplay, myChartLines, myChartScale);
          }

        myChartDataArray[aktChart][myAxisCount].show();
        chartControl = new dalnetix.CQuadSubControl();
        myDisplay.Children.Add(chartControl);
        chartControl.run(new CQuadSubControl.DelegateOnClick(onLeftClick), new CQuadSubControl.DelegateOnClick(onRightClick));
        // Each button is enabled only when a valid period exists in its direction.
        chartControl._leftActive = findValidChartDown(aktChart) >= 0;
        chartControl._rightActive = findValidChartUp(aktChart) >= 0;
        chartControl._text = myChartDataArray[aktChart][myAxisCount]._title;

        // With AutoReset off, the timer fires once and onTimerElapsed restarts it after the
        // reload. Reloads therefore never overlap, and each starts 60 seconds after the previous
        // one ended.
        reloadTimer = new Timer(60000);
        reloadTimer.AutoReset = false;
        reloadTimer.Elapsed += onTimerElapsed;
        reloadTimer.Start();
        }
      catch (Exception ex)
        {
        CLog.logError(ex.ToString());
        // Any failure while building is logged, and clear then removes what was already added.
        clear();
        }
      }

    Timer reloadTimer;

    private void onTimerElapsed(object source, ElapsedEventArgs e)
      {
      try
        {
        // Only the chart on screen is reloaded. System.Timers.Timer raises Elapsed on a
        // thread-pool thread here, so onReload runs off the caller's thread.
        if (myChartDataArray[aktChart][myAxisCount] != null)
          {
          myChartDataArray[aktChart][myAxisCount].onReload();
          }
        }
      catch (Exception ex)
        {
        CLog.logError(ex.ToString());
        }
      finally
        {
        Timer timer = reloadTimer; // clear() oder onHaltPlugin() können das Feld inzwischen geleert haben
        if (timer != null)
          timer.Start();
        }
      }
    //------------------------------------------------------
    public void clear()
      {
      if (reloadTimer != null)
        {
        try
          {
          // Unsubscribing and nulling the field mean a running handler finds no timer to restart.
          // Exceptions are swallowed so the rest of the teardown still runs.
          reloadTimer.Stop();
          reloadTimer.Elapsed -= onTimerElapsed;
          reloadTimer = null;
          }
        catch
          {
          }
        }
      if (chartControl != null)
        {
        try
          {
          // The control is removed from the canvas before its own clear. The finally drops the
          // reference even if either call throws, so a second clear skips this block.
          myDisplay.Children.Remove(chartControl);
          chartControl.clear();
          }
        catch
          {
          }
        finally
          {
          chartControl = null;
          }
        }
      // Only valid periods were built in show, so only those are cleared; lines, scales and tag
      // registrations are kept.
      for (int i = 0; i <= kChartYear; ++i)
        {
        if ((myChartDataArray[i][myAxisCount] != null) && (myIsValidChart[i]))
          myChartDataArray[i][myAxisCount].clear();
        }
      }

    //------------------------------------------------------
    private void showChart()
      {
      // Hides every built chart, the current one included, then shows only the current one.
      for (int i = 0; i <= kChartYear; ++i)
        {
        if ((myChartDataArray[i][myAxisCount] != null) && (myIsValidChart[i]))
          myChartDataArray[i][myAxisCount].hide();
        }
      myChartDataArray[aktChart][myAxisCount].show();

      }

    //------------------------------------------------------
    public void onLeftClick()
      {
      try
        {
        // The left button is enabled only when a lower valid period exists. An exception from the
        // change is logged and not rethrown.
        aktChart = findValidChartDown(aktChart);
        setAktChart();
        }
      catch (Exception ex)
        {
        CLog.logError(ex.ToString());
        }
      }

    //------------------------------------------------------
    public void onRightClick()
      {
      try
        {
        // Moves to the next higher valid period, under the same rule as onLeftClick.
        aktChart = findValidChartUp(aktChart);
        setAktChart();
        }
      catch (Exception ex)
        {
        CLog.logError(ex.ToString());
        }
      }
    /// <summary>
    /// Recomputes both button states and the caption for the new period before swapping the visible
    /// chart.
    /// </summary>
    private void setAktChart()
      {
      chartControl._leftActive = findValidChartDown(aktChart) >= 0;
      chartControl._rightActive = findValidChartUp(aktChart) >= 0;
      chartControl._text = myChartDataArray[aktChart][myAxisCount]._title;
      showChart();
      }
    }
  }
