/*
 * Holds the left, top, width, height and id attributes of an XML element as raw strings for
 * CIconPixel, which parses the numbers later.
 */
using System.Xml;

namespace dalnetix
{
	public class CIconPixelData
	{
		internal string myLeft = null;
		internal string myTop = null;
        internal string myWidth = null;
        internal string myHeight = null;
		internal string myId = null;

		public CIconPixelData(XmlReader _xml)
		{
			loadXmlData(_xml);
		}

        private void loadXmlData(XmlReader _xml)
        {
            // GetAttribute returns null for an absent attribute, and the null field tells
            // CIconPixel to keep its own default.
            string data = _xml.GetAttribute("left");
            if (data != null) {
                myLeft = data;
            }
            data = _xml.GetAttribute("top");
            if (data != null) {
                myTop = data;
            }
            data = _xml.GetAttribute("width");
            if (data != null) {
                myWidth = data;
            }
            data = _xml.GetAttribute("height");
            if (data != null) {
                myHeight = data;
            }

            data = _xml.GetAttribute("id");
            if (data != null) {
                myId = data;
            }
        }
	}
}
