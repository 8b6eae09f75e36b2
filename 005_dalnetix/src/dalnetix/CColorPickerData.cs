using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace dalnetix
{
    /// <summary>
    /// Data for color picker icons.
    /// </summary>
    public class CColorPickerData : UI.CBaseControlData
    {
        internal string myIconBG = null;
        internal string myIconCP = null;
        internal string myIconFG = null;
        
        /// <summary>
        /// Just use a new ColorPickerData object.
        /// </summary>
        public CColorPickerData()
        {
        }
        
        /// <summary>
        /// Parse XML for layout, texts, icons, etc.
        /// </summary>
        /// <param name="_xml"></param>
        public CColorPickerData(XmlReader _xml)
        {
            // Reads layout attributes and icon names in one pass, because the override calls the
            // base reader first.
            loadXmlData(_xml);
        }

        /// <summary>
        /// Get specific attributes in XML file.
        /// </summary>
        protected override void loadXmlData(XmlReader _xml)
        {
            base.loadXmlData(_xml);

            // An absent attribute leaves the icon name as it was (null for a new object); an empty
            // attribute value still replaces it.
            String ico = _xml.GetAttribute("ico_bg");
            if ( ico != null )
                myIconBG = ico;
            ico = _xml.GetAttribute("ico_cp");
            if ( ico != null )
                myIconCP = ico;
            ico = _xml.GetAttribute("ico_fg");
            if ( ico != null )
                myIconFG = ico;
        }
    }
}
