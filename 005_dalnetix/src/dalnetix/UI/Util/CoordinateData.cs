/*
 * Reads a rectangle from the attributes left, top, width and height of the current XML element and
 * exposes it as a Coordinate.
 */
using System;
using System.Xml;

namespace dalnetix.UI.Util
{
    public sealed class CoordinateData
    {
        private Coordinate coordinate;

        public CoordinateData(XmlReader xml)
        {
            LoadData(xml);
        }

        public Coordinate Coordinate
        {
            get { return coordinate; }
        }

        /// <summary>
        /// If an attribute is missing or not an integer, TryParse sets it to 0: left="10" with
        /// top="x" gives Coordinate(10, 0, width, height); an element with no attributes leaves
        /// coordinate unassigned.
        /// </summary>
        private void LoadData(XmlReader xml)
        {
            xml.MoveToContent();

            if (xml.HasAttributes)
            {
                int left;
                int top;
                int width;
                int height;

                Int32.TryParse(xml.GetAttribute("left"), out left);
                Int32.TryParse(xml.GetAttribute("top"), out top);
                Int32.TryParse(xml.GetAttribute("width"), out width);
                Int32.TryParse(xml.GetAttribute("height"), out height);

                coordinate = new Coordinate(left, top, width, height);
            }
        }
    }
}
