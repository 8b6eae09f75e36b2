/*
 * Mutable holder of red, green and blue bytes, each limited to 0 to 255 by its type; the
 * constructor stores them through the public setters, which add no further checks.
 */
using System;

namespace dalnetix.Data
{
	public sealed class RGBValue
    {
        private Byte color_red;
        private Byte color_green;
        private Byte color_blue;

        public Byte ColorRed
        {
            get { return color_red; }
            set { color_red = value; }
        }

        public Byte ColorGreen
        {
            get { return color_green; }
            set { color_green = value; }
        }

        public Byte ColorBlue
        {
            get { return color_blue; }
            set { color_blue = value; }
        }

        public RGBValue(Byte red, Byte green, Byte blue)
        {
            ColorRed = red;
            ColorGreen = green;
            ColorBlue = blue;
        }

    }
}
