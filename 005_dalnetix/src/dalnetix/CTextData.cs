/*
 * Holds a text element's placement and style as raw strings and leaves parsing to the code that
 * reads them. The XML constructor reads the attributes of the element the reader is on, without
 * moving it, and missing attributes stay null. The numeric constructor stores ToString forms and
 * leaves colour, text, size and shadow null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Xml;

namespace dalnetix {
	public class CTextData {
		public CTextData(XmlReader _xml) {
			loadXmlData(_xml);
		}

		public CTextData(int _left, int _top, int _width, int _font, int _align) {
			myLeft = _left.ToString();
			myTop = _top.ToString();
			myWidth = _width.ToString();
			myFont = _font.ToString();
			myAlign = _align.ToString();
		}
		
		private string myColor;

		internal string myLeft;
		internal string myTop;
		internal string myWidth;
		internal string myAlign;
		internal string myFont;
		
		internal string myText;
		internal string mySize;
		
		internal string myShadowColor;
		internal string myShadowX;
		internal string myShadowY;

		public string Color {
			get { return myColor; }
			set { myColor = value; }
		}
		
		public string _text {
			get { return myText; }
		}

		private void loadXmlData(XmlReader _xml) {
			myLeft = _xml.GetAttribute("left");
			myTop = _xml.GetAttribute("top");
			myWidth = _xml.GetAttribute("width");
			myAlign = _xml.GetAttribute("align");
			myFont = _xml.GetAttribute("font");
			myColor = _xml.GetAttribute("color");
			myText = _xml.GetAttribute("text");
			mySize = _xml.GetAttribute("size");
			
			myShadowColor = _xml.GetAttribute("shadow_color");
			myShadowX = _xml.GetAttribute("shadow_x");
			myShadowY = _xml.GetAttribute("shadow_y");
		}
	}
}
