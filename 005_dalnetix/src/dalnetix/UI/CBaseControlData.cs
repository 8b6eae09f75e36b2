/*
 * Holds a control's position and size as the raw attribute strings; derived data classes call
 * loadXmlData, and the int properties turn missing or non-numeric values into 0.
 */
using System;
using System.Xml;

namespace dalnetix.UI
{
    /// <summary>
    /// Common layout data (position and size) of a control.
    /// </summary>
    public class CBaseControlData
    {
        /// <summary>
        /// Stay null until loaded; a later load that lacks an attribute keeps the earlier value.
        /// </summary>
        internal string myLeft = null;
        internal string myTop = null;
        internal string myWidth = null;
        internal string myHeight = null;

        /// <summary>
        /// TryParse of null or bad text gives 0, so an unset Left reads as 0.
        /// </summary>
        public int Left { get { int v; int.TryParse(myLeft, out v); return v; } }
        public int Top { get { int v; int.TryParse(myTop, out v); return v; } }
        public int Width { get { int v; int.TryParse(myWidth, out v); return v; } }
        public int Height { get { int v; int.TryParse(myHeight, out v); return v; } }

        public CBaseControlData()
        {
        }

        /// <summary>
        /// Read the layout attributes that are present in the XML element.
        /// </summary>
        protected virtual void loadXmlData(XmlReader _xml)
        {
            String value = _xml.GetAttribute("left");
            if (value != null)
                myLeft = value;
            value = _xml.GetAttribute("top");
            if (value != null)
                myTop = value;
            value = _xml.GetAttribute("width");
            if (value != null)
                myWidth = value;
            value = _xml.GetAttribute("height");
            if (value != null)
                myHeight = value;
        }
    }
}
