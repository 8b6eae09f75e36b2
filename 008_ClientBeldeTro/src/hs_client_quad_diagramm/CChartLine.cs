/*
 * Describes one plotted line read from an XML element: its title, a color index, an axis index, a
 * calculation number, one archive id per chart period and an optional live tag. The owning diagram
 * builds it from a reader and calls run to register the tag. From then on, each new tag value is
 * stored and passed, together with the line's color index, to the callback set through
 * _onTagChanged.
 */
using System.Xml;

namespace hs_client_quad_diagramm
  {
  class CChartLine
    {
    //------------------------------------------------------
    internal delegate void dlgOnTagChanged(int _color, double _value);

    //------------------------------------------------------
    private string myTitle;
    private int myColor;
    /// <summary>
    /// Holds one archive id per period, indexed by the kChartHour..kChartYear constants (five
    /// slots). A slot left at 0 means no archive for that period, and the diagram counts only ids
    /// above 0 as present.
    /// </summary>
    private int[] myArchivId;
    private int myCalc;
    private int myTagId;
    /// <summary>
    /// Stays NaN until the first tag notification arrives.
    /// </summary>
    double myTagValue = double.NaN;
    private dlgOnTagChanged cbTagChanged;
    private int myAxis;

    //------------------------------------------------------
    public CChartLine(XmlReader _xml)
      {
      myArchivId = new int[hs_client_quad_diagramm.CQuadDiagramm.kChartYear + 1];
      loadXmlData(_xml);
      }

    //------------------------------------------------------
    internal dlgOnTagChanged _onTagChanged
      {
      // Only one callback is held: assigning replaces the previous one, and null turns
      // notifications off.
      set { cbTagChanged = value; }
      }

    //------------------------------------------------------
    internal double _tagValue
      {
      get { return myTagValue; }
      }

    //------------------------------------------------------
    internal int _color
      {
      get { return myColor; }
      }

    //------------------------------------------------------
    internal string _title
      {
      get { return myTitle; }
      }

    //------------------------------------------------------
    internal int[] _archivId
      {
      get { return myArchivId; }
      }

    //------------------------------------------------------
    internal int _calc
      {
      get { return myCalc; }
      }

    //------------------------------------------------------
    internal int _axis
      {
      get { return myAxis; }
      }

    //------------------------------------------------------
    private void loadXmlData(XmlReader _xml)
      {
      myTitle = _xml.GetAttribute("title");
      string str = _xml.GetAttribute("color");
      if (str != null)
        {
        int val = int.Parse(str);
        // The attribute is 1-based, so color="2" becomes index 1. Values outside 1 to 3 leave the
        // index at 0.
        if ((val >= 1) && (val <= 3))
          {
          myColor = val - 1;
          }
        }
      str = _xml.GetAttribute("calc");
      if (str != null)
        {
        myCalc = int.Parse(str);
        }
      str = _xml.GetAttribute("tag");
      if (str != null)
        {
        myTagId = int.Parse(str);
        }
      str = _xml.GetAttribute("axis");
      if (str != null)
        {
        // Also 1-based in XML, so axis="2" is stored as 1. Without the attribute it stays 0.
        myAxis = int.Parse(str) - 1;
        }

      // A self-closing element has no children and no end tag, so reading on would consume the
      // caller's following siblings.
      if (!_xml.IsEmptyElement)
        {
        string container_name = _xml.Name;
        while (_xml.Read())
          {
          // Stops on this element's own end tag and leaves the reader there, so the caller's loop
          // resumes with the next sibling.
          if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == container_name))
            break;
          if (_xml.NodeType != XmlNodeType.Element)
            {
            continue;
            }
          switch (_xml.Name)
            {
            case "archiv_hour":
              // The id attribute is required here: int.Parse throws if it is missing or not
              // numeric.
              myArchivId[hs_client_quad_diagramm.CQuadDiagramm.kChartHour] = int.Parse(_xml.GetAttribute("id"));
              break;

            case "archiv_day":
              myArchivId[hs_client_quad_diagramm.CQuadDiagramm.kChartDay] = int.Parse(_xml.GetAttribute("id"));
              break;

            case "archiv_week":
              myArchivId[hs_client_quad_diagramm.CQuadDiagramm.kChartWeek] = int.Parse(_xml.GetAttribute("id"));
              break;

            case "archiv_month":
              myArchivId[hs_client_quad_diagramm.CQuadDiagramm.kChartMonth] = int.Parse(_xml.GetAttribute("id"));
              break;

            case "archiv_year":
              myArchivId[hs_client_quad_diagramm.CQuadDiagramm.kChartYear] = int.Parse(_xml.GetAttribute("id"));
              break;
            }
          }
        }
      }

    //------------------------------------------------------
    internal void run()
      {
      // A line without a tag attribute keeps id 0 and is never registered, so its value stays NaN.
      if (myTagId > 0)
        {
        dalnetix.CQuadEnvironment._item.registerTag(myTagId, new dalnetix.CQuadEnvironment.DelegateOnTagChanged(this.onTagChanged));
        }
      }

    //------------------------------------------------------
    public void onTagChanged(int _tagId, double _numValue, string _textValue)
      {
      // Tag id and text value are ignored. The value is stored before the callback runs, so
      // _tagValue already matches what the callback receives.
      myTagValue = _numValue;
      if (cbTagChanged != null)
        {
        cbTagChanged(myColor, myTagValue);
        }
      }
    }
  }
