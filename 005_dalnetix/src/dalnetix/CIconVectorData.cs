/*
 * Carries the icon name for CIconVector on top of the base control data, read from XML or set
 * through _icon.
 */
using System.Xml;
using dalnetix.UI;

namespace dalnetix
{
  public class CIconVectorData : CBaseControlData
  {
    internal string myId = null;

    public CIconVectorData()
    {

    }

    public CIconVectorData(XmlReader _xml)
    {
      loadXmlData(_xml);
    }

    public string _icon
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
    protected void loadXmlData(XmlReader _xml)
    {
      base.loadXmlData(_xml);

      string data = _xml.GetAttribute("id");
      if (data != null)
      {
        myId = data;
      }

      // When both attributes are present, ico overrides id.
      data = _xml.GetAttribute("ico");
      if (data != null)
      {
        myId = data;
      }
    }
  }
}
