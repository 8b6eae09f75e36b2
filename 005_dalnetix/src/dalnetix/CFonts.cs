/*
 * Parses font entries from an XML section into a static table keyed by id, which the rest of the
 * program reads through getFont. onDesignData walks the children of the current element and turns
 * each font element into a CFontItem. Attributes override defaults of size 0, white color, black
 * shadow and zero shadow offsets.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml;

namespace dalnetix
{
  public class CFontItem
  {
    internal int myId = 0;
    internal int mySize = 0;
    internal Color myColor = Color.FromRgb(255, 255, 255);
    internal Color myShadowColor = Color.FromRgb(0, 0, 0);
    internal int myShadowX = 0;
    internal int myShadowY = 0;

    public int ID { get { return myId; } }
    public int Size { get { return mySize; } }
    public Color Color { get { return myColor; } }
    public Color ShadowColor { get { return myShadowColor; } }
    public int ShadowX { get { return myShadowX; } }
    public int ShadowY { get { return myShadowY; } }

    public CFontItem(XmlReader _xml)
    {
      loadXmlData(_xml);
    }

    private void loadXmlData(XmlReader _xml)
    {
      // The id attribute is required: when it is missing or not a number, int.Parse throws and the
      // exception leaves both the constructor and onDesignData.
      myId = int.Parse(_xml.GetAttribute("id"));

      string data = _xml.GetAttribute("size");
      if (data != null)
      {
        mySize = int.Parse(data);
      }

      data = _xml.GetAttribute("color");
      if (data != null)
      {
        myColor = CTools.String2Color(data);
      }

      data = _xml.GetAttribute("shadow_color");
      if (data != null)
      {
        myShadowColor = CTools.String2Color(data);
      }
      data = _xml.GetAttribute("shadow_x");
      if (data != null)
      {
        myShadowX = int.Parse(data);
      }

      data = _xml.GetAttribute("shadow_y");
      if (data != null)
      {
        myShadowY = int.Parse(data);
      }
    }
  }

  public static class CFonts
  {

    private static Dictionary<int, CFontItem> hFonts = new Dictionary<int, CFontItem>();

    public static CFontItem getFont(int _id)
    {
      // Throws KeyNotFoundException for an id that no loaded font element declared.
      return hFonts[_id];
    }

    public static void onDesignData(XmlReader _xml)
    {
      if (!_xml.IsEmptyElement)
      {
        string element = _xml.Name;
        while (_xml.Read())
        {
          // Stops at the end tag whose name matches the element the reader was on at entry,
          // leaving the reader on that end tag; elements other than font are ignored.
          if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == element)
          {
            break;
          }
          else if (_xml.NodeType == XmlNodeType.Element)
          {
            switch (_xml.Name)
            {
              case "font":
                {
                  CFontItem font = new CFontItem(_xml);
                  // Indexer assignment lets a later font with the same id replace an earlier one
                  // instead of throwing.
                  hFonts[font.myId] = font;
                }
                break;
            }
          }
        }
      }
    }
  }
}
