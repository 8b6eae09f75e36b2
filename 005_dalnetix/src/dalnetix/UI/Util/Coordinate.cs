/*
 * Stores a rectangle as a System.Drawing Point for its top-left corner plus a Size, and exposes
 * its edges and extent as doubles converted from the integer fields.
 */
using System.Drawing;

namespace dalnetix.UI.Util
{
    public sealed class Coordinate
    {
        private Point point;
        /// <summary>
        /// Point and Size are structs, so the getters return copies; changing a returned value
        /// leaves the stored one unchanged until it is assigned back.
        /// </summary>
        public Point Point
        {
            get
            {
                return point;
            }
            set
            {
                point = value;
            }
        }
        private Size size;
        public Size Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        public double Left
        {
            get
            {
                return point.X;
            }
        }
        public double Top
        {
            get
            {
                return point.Y;
            }
        }
        public double Width
        {
            get
            {
                return size.Width;
            }
        }
        public double Height
        {
            get
            {
                return size.Height;
            }
        }

        #region Constructors
        /// <summary>
        /// The default rectangle sits at the origin with zero size.
        /// </summary>
        public Coordinate()
        {
            point = new Point(0, 0);
            size = new Size(0, 0);
        }
        public Coordinate(int x, int y, int width, int height)
        {
            point = new Point(x, y);
            size = new Size(width, height);
        }
        #endregion
    }
}
