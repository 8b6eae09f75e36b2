/*
 * Extends icon data with outline-shape settings read from XML: type, color, thickness, margin and
 * fill, with defaults of margin 0, thickness 1 and no fill. Brush turns the color string into a
 * new SolidColorBrush through String2Color on each access, and CIconVector.runShape uses that
 * brush.
 */
using System;
using System.Windows.Controls;
using System.Xml;
using System.Windows.Media;

using dalnetix.UI;
using dalnetix.Core.Extension;

namespace dalnetix
{
  public class CIconVectorShapeData : CIconVectorData
  {
    public SHAPE_TYPE ShapeType { get; set; }
    public int Margin { get; set; }
    public int Thickness { get; set; }
    public Boolean Fill { get; set; }
    public String ColorString { get; set; }

    public Brush Brush
    {
      get
      {
        return GetBrush();
      }
    }

    public CIconVectorShapeData()
    {
      Margin = 0;
      Thickness = 1;
      Fill = false;
    }

    /// <summary>
    /// Chains to this() for the defaults, which calls the parameterless base constructor, so this
    /// class's loadXmlData reads the attributes only once.
    /// </summary>
    public CIconVectorShapeData(XmlReader _xml) : this()
    {
      loadXmlData(_xml);
    }

    protected void loadXmlData(XmlReader _xml)
    {
      base.loadXmlData(_xml);

      string data = _xml.GetAttribute("type");
      if(!String.IsNullOrEmpty(data))
      {
        ShapeType = ShapeType.Parse<SHAPE_TYPE>(data, true);
      }

      data = _xml.GetAttribute("color");
      if(!String.IsNullOrEmpty(data))
      {
        ColorString = data;
      }

      int i = 0;
      // TryParse fails on a missing attribute, so an absent thickness, margin or fill keeps its
      // default.
      if(Int32.TryParse(_xml.GetAttribute("thickness"), out i))
      {
        Thickness = i;
      }

      if(Int32.TryParse(_xml.GetAttribute("margin"), out i))
      {
        Margin = i;
      }

      Boolean b = false;
      if(Boolean.TryParse(_xml.GetAttribute("fill"), out b))
      {
        Fill = b;
      }
    }

    public Brush GetBrush()
    {
      return new SolidColorBrush(GetColor());
    }

    public Color GetColor()
    {
      return String2Color(ColorString);
    }

    /// <summary>
    /// Reads hex byte pairs from the right: "80FF0000" gives alpha 0x80, red 0xFF and green and
    /// blue 0, while "00FF00" gives opaque green. Characters left of the last eight are ignored.
    /// Null yields opaque red, and non-hex digits make Byte.Parse throw.
    /// </summary>
    public static Color String2Color(string _data)
    {
      if (_data != null)
      {
        int len = _data.Length;
        byte alpha = 255;
        byte red = 0;
        byte green = 0;
        byte blue = 0;
        if (len >= 2)
        {
          blue = Byte.Parse(_data.Substring(len - 2, 2), System.Globalization.NumberStyles.HexNumber);
        }
        if (len >= 4)
        {
          green = Byte.Parse(_data.Substring(len - 4, 2), System.Globalization.NumberStyles.HexNumber);
        }
        if (len >= 6)
        {
          red = Byte.Parse(_data.Substring(len - 6, 2), System.Globalization.NumberStyles.HexNumber);
        }
        if (len >= 8)
        {
          alpha = Byte.Parse(_data.Substring(len - 8, 2), System.Globalization.NumberStyles.HexNumber);
        }

        return Color.FromArgb(alpha, red, green, blue);
      }
      else
      {
        return Color.FromRgb(255, 0, 0);
      }
    }
  }
}
