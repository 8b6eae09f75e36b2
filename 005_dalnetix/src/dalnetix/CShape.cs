/*
 * Draws one WPF Rectangle or Ellipse into a parent Canvas, sized to the parent less a margin, with
 * a stroke thickness, a brush and an optional fill in the same brush. Margin, thickness and colour
 * can be set before draw, when they are only stored, or after it, when they are also applied to
 * the live shape. draw builds the shape only while none exists. clear removes it from the parent
 * and forgets it, so the next draw builds a new one from the stored settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

#region namespace dalnetix
namespace dalnetix
{
    #region class CShape
    public class CShape
    {
        private Canvas myParent;
        private Shape myShape;
        private SHAPE_TYPE myType;
        private double myShapeMargin;
        private bool myFillShape = true;
        private int myShapeThickness = 1;
        private Brush myShapeColor = Brushes.Yellow;
        #region Property FillShape
        public bool FillShape { get { return myFillShape; } set { myFillShape = value; } }
        #endregion
        #region Property ShapeMargin
        public double ShapeMargin
        {
            get
            {
                return myShapeMargin;
            }
            set
            {
                SetShapeMargin(value);
            }
        }
        //-------------------------------------------------------
        private void SetShapeMargin(double value)
    	{
            // The margin is clamped between 0 and an upper limit: 10 without a parent, otherwise
            // half the parent height minus the thickness. For a parent 40 high with thickness 2
            // the limit is 18, so a requested 25 becomes 18 and leaves a shape 4 high.
            if (value < 0) value = 0;

            myShapeMargin = value;
            double maxWidth = 10;

            if (myParent != null)
            {
                if (myShapeThickness < 1) myShapeThickness = 1;
                maxWidth = (myParent.Height / 2.0) - myShapeThickness;
            }

            if (myShapeMargin > maxWidth)
            {
                myShapeMargin = maxWidth;
            }

            if (myShapeMargin < 0) myShapeMargin = 0;

            // myParent is always set here, because only draw creates the shape and it sets the
            // parent first. All four sides get the same margin, so the extra sideways margin that
            // draw gives a circle is replaced.
            if (myShape != null)
            {
                myShape.Width = myParent.Width - (2 * myShapeMargin);
                myShape.Height = myParent.Height - (2 * myShapeMargin);
                myShape.Margin = new System.Windows.Thickness(myShapeMargin, myShapeMargin, myShapeMargin, myShapeMargin);
            }
        }
        #endregion
        #region property ShapeThickness
        //-------------------------------------------------------
        public int ShapeThickness
        {
            get
            {
                return myShapeThickness;
            }
            set
            {
                SetShapeThickness(value);
            }
        }
        //-------------------------------------------------------
        private void SetShapeThickness(int value)
        {
            // Values up to 1 become 1. The limit is 10 without a parent, otherwise twice the sum
            // of margin and parent height, truncated to int: margin 2.25 and height 40 give 84.
            if (value <= 1) value = 1;
            myShapeThickness = value;

            double max = 10;
            if (myParent != null) max = 2 * (myShapeMargin + myParent.Height);

            if (value > max)
            {
                myShapeThickness = (int)(max);
            }

            if (myShape != null)
            {
                myShape.StrokeThickness = myShapeThickness;
            }
        }

        #endregion
        #region property ShapeColor
        //-------------------------------------------------------
        public Brush ShapeColor
        {
            get
            {
                return myShapeColor;
            }
            set
            {
                SetShapeColor(value);
            }
        }

        //-------------------------------------------------------
        private void SetShapeColor(Brush _brush)
        {
            myShapeColor = _brush;
            if (myShape != null)
            {
                myShape.Stroke = _brush;
            }
        }
        #endregion
        //-------------------------------------------------------
        public void draw(Canvas _parent, SHAPE_TYPE _type)
        {
            try
            {
                // The parent is replaced on every call, but an existing shape is neither rebuilt
                // nor moved, so a second draw only changes which parent clear later removes it
                // from.
                myParent = _parent;

                if (myShape == null)
                {
                    switch (_type)
                    {
                        case SHAPE_TYPE.RECTANGLE:
                            myShape = new System.Windows.Shapes.Rectangle();
                            break;
                        default:
                            myShape = new System.Windows.Shapes.Ellipse();
                            break;
                    }

                    myType = _type;

                    double marginX = myShapeMargin, marginY = myShapeMargin;
                    if (myType == SHAPE_TYPE.CIRCLE)
                    {
                        // the longer side takes half the difference as extra margin
                        double delta = _parent.Width - _parent.Height;
                        // Example: a parent 100 wide and 60 high with margin 5 gives delta 40,
                        // marginX 25 and a 50 by 50 shape; a parent 60 wide and 100 high raises
                        // marginY to 25 instead.
                        if (delta > 0) marginX += delta / 2;
                        else marginY -= delta / 2;
                    }
                    myShape.Width = _parent.Width - (2 * marginX);
                    myShape.Height = _parent.Height - (2 * marginY);

                    myShape.SetValue(Canvas.LeftProperty, 0.0);
                    myShape.SetValue(Canvas.TopProperty, 0.0);

                    myShape.StrokeThickness = myShapeThickness;
                    myShape.Margin = new System.Windows.Thickness(marginX, marginY, marginX, marginY);
                    myShape.Stroke = myShapeColor;
                    // FillShape is read only here and in the colour setters, so changing it after
                    // draw has no effect until a colour is set again.
                    if (myFillShape)
                    {
                        myShape.Fill = myShapeColor;
                    }
                    if (_parent.Children.IndexOf(myShape) < 0)
                    {
                        _parent.Children.Add(myShape);
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.logError("Quad-FW", "CShape.draw", ex);
            }
        }
        #region clear
        //-------------------------------------------------------
        public void clear()
        {
            if (myShape != null
             && myParent != null)
            {
                myParent.Children.Remove(myShape);
                myShape = null;
            }
        }
        #endregion
        #region property Color
        /// <summary>
        /// Starts with all channels 0, so calling SetColor_R, _G or _B before any SetColor(Color)
        /// gives a brush with alpha 0.
        /// </summary>
        private Color myColor;
        //-------------------------------------------------------
        public Color Color 
        { 
            get
            {
                return myColor;
            }
            set
            {
                SetColor(value);
            }
        }
        //-------------------------------------------------------
        public void SetColor(byte a, byte r, byte g, byte b)
        {
            // Applies the colour to the live shape only; myColor and myShapeColor keep their
            // values, and without a shape the call does nothing.
            if (myShape != null)
            {
                myShape.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(a, r, g, b));
                if (myFillShape)
                {
                    myShape.Fill = myShape.Stroke;
                }
            }
        }
        //-------------------------------------------------------
        public void SetColor(Color _color)
        {
            // myColor is a copy of the struct, so forcing its alpha to 255 changes only the stored
            // value, while the brush is built from _color with the alpha passed in.
            // SetColor_A(128) therefore gives a half-transparent brush, while Color reads back
            // alpha 255.
            myColor = _color;
            myColor.A = 255;  // immer voll sichtbar 
            myShapeColor = new SolidColorBrush(_color);
            if (myShape != null)
            {
                myShape.Stroke = myShapeColor;
                if (myFillShape)
                {
                    myShape.Fill = myShapeColor;
                }
            }
        }
        //-------------------------------------------------------
        public void SetColor_R(byte _r)
        {
            // Changes one channel of the stored colour and reapplies it; after any SetColor(Color)
            // the stored alpha is 255, so the result is opaque.
            myColor.R = _r;
            SetColor(myColor);
        }
        //-------------------------------------------------------
        public void SetColor_G(byte _g)
        {
            myColor.G = _g;
            SetColor(myColor);
        }
        //-------------------------------------------------------
        public void SetColor_B(byte _b)
        {
            myColor.B = _b;
            SetColor(myColor);
        }
        //-------------------------------------------------------
        public void SetColor_A(byte _a)
        {
            myColor.A = _a;
            SetColor(myColor);
        }
        #endregion
    }
    #endregion
}
#endregion
