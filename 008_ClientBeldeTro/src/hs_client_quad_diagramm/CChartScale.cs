/*
 * Holds one axis scale read from XML attributes: optional fixed min and max (NaN when absent,
 * parsed with the invariant culture), the number of decimals (0 by default) and the unit text.
 */
using System;
using dalnetix;

namespace hs_client_quad_diagramm
{
    class CChartScale
    {
        private int myPrec;
        private string myUnit;
        /// <summary>
        /// NaN means drawYTicks derives this bound from the data extremes.
        /// </summary>
        private double myMin = double.NaN;
        private double myMax = double.NaN;

        public CChartScale(System.Xml.XmlReader _xml)
        {
            loadXmlData(_xml);
        }

        internal int _prec
        {
            get { return myPrec; }
        }
        internal string _unit
        {
            get { return myUnit; }
        }
        internal double _min
        {
            get { return myMin; }
        }
        internal double _max
        {
            get { return myMax; }
        }

        private void loadXmlData(System.Xml.XmlReader _xml)
        {
            string s = _xml.GetAttribute("min");
            if ((s != null) && (s.Length > 0))
                myMin = double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
            s = _xml.GetAttribute("max");
            if ((s != null) && (s.Length > 0))
                myMax = double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
            // Read with the current culture and used as the number of decimal places for labels
            // and step size.
            s = _xml.GetAttribute("prec");
            if ((s != null) && (s.Length > 0))
                myPrec = Int32.Parse(s);
            myUnit = _xml.GetAttribute("unit");
        }
    }
}
