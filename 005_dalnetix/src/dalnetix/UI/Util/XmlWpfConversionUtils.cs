/*
 * Turns short strings from XML into WPF Thickness and FigureLength values. Parts may be split by
 * any of the characters in Separators, and input that is empty or can't be used gives a zero
 * value.
 */
using System;
using System.Globalization;
using System.Windows;

using dalnetix.Core.Extension;

namespace dalnetix.UI.Util
{
    public static class XmlWpfConversionUtils
    {
        /// <summary>
        /// The three separators can be swapped for one another: "4:2", "4;2" and "4|2" all split
        /// the same way.
        /// </summary>
        public static readonly char[] Separators = new[] { ':', ';', '|' };

        /// <summary>
        /// Parts are parsed in the current culture, unparseable parts become 0 and negative values
        /// are made positive, so "4:-2" gives left and right 4 with top and bottom 2, and "4::2"
        /// gives Thickness(4, 0, 2, 0).
        /// </summary>
        public static Thickness CreateThickness(string definition)
        {
            if (!String.IsNullOrEmpty(definition))
            {
                var strs = definition.Split(Separators);

                if (strs.Length > 0)
                {
                    var values = new double[strs.Length];

                    for (var i = 0; i < strs.Length; i++)
                    {
                        Double.TryParse(strs[i], out values[i]);
                        values[i] = Math.Abs(values[i]);
                    }

                    switch (strs.Length)
                    {
                        // top = bottom = left = right
                        case 1: return new Thickness(values[0]);

                        // left = right = x, top = bottom = y
                        case 2: return new Thickness(values[0], values[1], values[0], values[1]);

                        // left = x, top = y, right = z, bottom = y
                        case 3: return new Thickness(values[0], values[1], values[2], values[1]);

                        // left = x, top = y, right = z, bottom = u
                        default: return new Thickness(values[0], values[1], values[2], values[3]);
                    }
                }
            }

            return new Thickness(0);
        }

        /// <summary>
        /// Needs exactly two parts, a number in the invariant culture plus a unit name read by
        /// Parse with Auto as the starting value. Other input, such as "50" or "50:Pixel:x", gives
        /// FigureLength(0), which is zero pixels.
        /// </summary>
        public static FigureLength CreateFigureLength(string definition)
        {
            if (!String.IsNullOrEmpty(definition))
            {
                var strs = definition.Split(Separators);

                double value;

                if (strs.Length == 2 && Double.TryParse(strs[0], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    var unit = FigureUnitType.Auto;
                    unit = unit.Parse<FigureUnitType>(strs[1]);

                    return new FigureLength(value, unit);
                }  
            }

            return new FigureLength(0);
        }
    }
}
