/*
 * Displays a named vector icon as a canvas taken from a static archive and scaled to the control's
 * size, adding position, size, clipping, opacity and an optional outline shape on top of
 * CBaseControl. init must create the archive before addArchiv or any icon display. run sizes the
 * control through the base class and then calls displayIcon. The _icon, _width and _height setters
 * keep the borrowed canvas and its scale current, and clear or an icon change hands the canvas
 * back through returnDepotIcon before dropping it. The clip setters and _percentFromLeft feed
 * calcClip, which rebuilds the clip rectangle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using dalnetix.UI;

namespace dalnetix
{
	public class CIconVector : CBaseControl
	{
		/// <summary>
		/// Insets in pixels from each edge of the control that calcClip cuts away.
		/// </summary>
		private int myClipLeft = 0;
		private int myClipTop = 0;
		private int myClipRight = 0;
		private int myClipBottom = 0;

        Canvas icoCanvas = null;

		/// <summary>
		/// Static flag shared by all instances; when set, run draws an unfilled rectangle shape of
		/// thickness 1 on every control, and an icon change draws it only when the new name is
		/// non-empty.
		/// </summary>
		public static bool checkMode = false;


		public static CIconVector create(CIconVectorData _data, Canvas _parent)
		{
			if (_data != null)
			{
				CIconVector image = new CIconVector(_data);
				image.run(_parent);
				return image;
			}

			return null;
		}

		/// <summary>
		/// Places the icon at 0,0 inside _parent with the given size.
		/// </summary>
		public static CIconVector create(string _iconName, int _width, int _height, Canvas _parent)
		{
			CIconVector image = new CIconVector(_iconName, 0, 0, _width, _height);
			image.run(_parent);
			return image;
		}

		public static void init()
		{
			try
			{
				iconArchiv = new CIconVectorArchiv();
			}
			catch (Exception e)
			{
                CLog.logError(e.ToString());
			}
		}

		public static void addArchiv(Stream _archData)
		{
			iconArchiv.addArchiv(_archData);
		}

		public static void addArchiv(string _archFile)
		{
			iconArchiv.addArchiv(_archFile);
		}

        /// <summary>
        /// base(_data) calls onLoadData before this body; myIconName's initializer has already run
        /// by then, so the name loaded there is kept.
        /// </summary>
        public CIconVector(CIconVectorData _data) : base(_data)
        {
        }

		/// <summary>
		/// Uses the parameterless base constructor, so no data is loaded and the fields are set
		/// directly.
		/// </summary>
		public CIconVector(string _iconName, int _left, int _top, int _width, int _height)
		{
			myLeft = _left;
			myTop = _top;
			myWidth = _width;
			myHeight = _height;
			myIconName = _iconName;
		}

		public override void run()
		{
            base.run();

			try
			{
                // An empty name, such as from data with neither id nor ico, leaves the control
                // without an icon canvas.
                if (myIconName != null && myIconName.Length > 0)
                {
                    displayIcon();
                }

				if (checkMode)
				{
					runShape(SHAPE_TYPE.RECTANGLE, 1, 0, false);
					this.myShape.SetColor(100, 255, 255, 0);
				}
			}
			catch (Exception e)
			{
                CLog.logError(e.ToString());
			}
		}

        public override void clear()
        {
            try
            {
                if (icoCanvas != null)
                {
                    Children.Remove(icoCanvas);
                    // The canvas is removed from Children before it is handed back, and the name
                    // passed is still the one it was fetched with.
                    iconArchiv.returnDepotIcon(this.myIconName, this.icoCanvas);
                    icoCanvas = null;
                }
                this.clearShape();
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
            // base.clear runs after the icon and shape are gone and detaches the control from its
            // parent.
            base.clear();
        }

		public String _icon
		{
			get
			{
				return myIconName;
			}

			set
			{
				try
				{
                    if (myIconName != value)
                    {

                        // The old canvas is returned before myIconName changes, so returnDepotIcon
                        // gets the name it was fetched with.
                        if (icoCanvas != null)
                        {
                            Children.Remove(icoCanvas);
                            iconArchiv.returnDepotIcon(myIconName, icoCanvas);
                            icoCanvas = null;
                        }

                        myIconName = value;

                        if (myIconName != null && myIconName.Length > 0)
                        {
                            displayIcon();

                            if (checkMode)
                            {
                                this.clearShape();
                                this.runShape(SHAPE_TYPE.RECTANGLE, 1, 0, false);
                                this.myShape.SetColor(100, 255, 255, 0);

                            }
                        }
                    }
				}
				catch (Exception e)
				{
                    CLog.logError(e.ToString());
				}
			}
		}

		public CShape myShape = null;

        public void runShape(SHAPE_TYPE _type, int _thickness, int _margin, Boolean _fill)
		{
			// An existing CShape is reused, and only its settings are replaced before draw.
			if (myShape == null)
			{
				myShape = new CShape();
			}

			myShape.ShapeMargin = _margin;
			myShape.FillShape = _fill;
			myShape.ShapeThickness = _thickness;
			// This overload always uses Brushes.Honeydew; the next one takes the brush from the
			// caller.
			myShape.ShapeColor = Brushes.Honeydew;
			myShape.draw(this, _type);
		}

        public void runShape(SHAPE_TYPE _type, Brush _brush, int _thickness, int _margin, Boolean _fill)
		{
			if (myShape == null)
			{
				myShape = new CShape();
			}

			myShape.ShapeMargin = _margin;
			myShape.FillShape = _fill;
			myShape.ShapeThickness = _thickness;
			myShape.ShapeColor = _brush;
			myShape.draw(this, _type);
		}

        public void runShape(Canvas _parent, CIconVectorShapeData data)
        {
            // Runs the control inside _parent first, then draws the shape; data.Brush builds a new
            // SolidColorBrush from the data's color string on each access.
            run(_parent);
            runShape(data.ShapeType, data.Brush, data.Thickness, data.Margin, data.Fill);
        }

		public void clearShape()
		{
			if (myShape != null)
			{
				myShape.clear();
				myShape = null;
			}
		}

		public int _height
		{
			get
			{
				return myHeight;
			}

			set
			{
				try
				{
                    if (this.myHeight != value)
                    {
                        this.myHeight = value;

                        if (icoCanvas != null) // also back to the native size: scale 1
                        {
                            // Scale is the target size over the canvas's own size, computed in
                            // double: a 32x32 canvas with _width 64 and _height 32 gets ScaleX 2
                            // and ScaleY 1.
                            double scaleX = myWidth / icoCanvas.Width;
                            double scaleY = myHeight / icoCanvas.Height;

                            ScaleTransform htmlScale = new ScaleTransform();
                            htmlScale.ScaleX = scaleX;
                            htmlScale.ScaleY = scaleY;
                            icoCanvas.RenderTransform = htmlScale;


                            // Without an icon canvas only myHeight changes, not the control's
                            // Height.
                            this.Height = myHeight;
                        }
                    }
				}
				catch (Exception e)
				{
                    CLog.logError(e.ToString());
				}
			}
		}

		public int _left
		{
			get
			{
				return myLeft;
			}

			set
			{
                if (myLeft != value)
                {
                    myLeft = value;
                    // Updates the attached Canvas.Left at once, so the move shows without another
                    // run.
                    SetValue(Canvas.LeftProperty, (double)myLeft);
                }
			}
		}

		public int _top
		{
			get
			{
				return myTop;
			}

			set
			{
                if (myTop != value)
                {
                    myTop = value;
                    SetValue(Canvas.TopProperty, (double)myTop);
                }
			}
		}

		public int _width
		{
			get
			{
				return myWidth;
			}

			set
			{
				try
				{
                    if (myWidth != value)
                    {
                        myWidth = value;

                        if (icoCanvas != null) // also back to the native size: scale 1
                        {
                            double scaleX = myWidth / icoCanvas.Width;
                            double scaleY = myHeight / icoCanvas.Height;

                            ScaleTransform htmlScale = new ScaleTransform();
                            htmlScale.ScaleX = scaleX;
                            htmlScale.ScaleY = scaleY;
                            icoCanvas.RenderTransform = htmlScale;


                            // Same rule as _height: the control's Width follows only while an icon
                            // canvas exists.
                            this.Width = myWidth;
                        }
                    }
				}
				catch (Exception e)
				{
                    CLog.logError(e.ToString());
				}
			}
		}
        private Boolean myEnabled = true;
		public Boolean _enabled
		{
            get
            {
                return myEnabled;
            }
            set
            {
                myEnabled = value;
                if (myEnabled)
                {
                    // Only opacity changes: 1.0 when enabled, 0.4 when disabled.
                    Opacity = 1.0;
                }
                else
                {
                    Opacity = 0.4;
                }
            }
		}

        private void calcClip()
        {
            try
            {
                this.Clip = null;
                // Visibility is set back to Visible only when it was Visible on entry; otherwise
                // it stays Collapsed.
                Boolean wasVisible = this.Visibility == Visibility.Visible;
                this.Visibility = Visibility.Collapsed;

                RectangleGeometry rectGeometry = new RectangleGeometry();
                // Example: width 100, clipLeft 10 and clipRight 20 give a clip rectangle that
                // starts at x 10 and is 70 wide; top and bottom work the same way on the height.
                rectGeometry.Rect = new Rect(myClipLeft, myClipTop, myWidth - myClipLeft - myClipRight, myHeight - myClipTop - myClipBottom);

                this.Clip = rectGeometry;

                if (wasVisible)
                {
                    this.Visibility = Visibility.Visible;
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        public int _percentFromLeft
        {
            set
            {
                try
                {
                    // Integer math keeps the leftmost value percent visible: width 200 and value
                    // 25 give 200 - 50 = 150 clipped from the right, showing 50 pixels.
                    // Out-of-range percents are clamped so the right inset stays between 0 and the
                    // width.
                    int val = myWidth - (myWidth * value / 100);

                    if (val < 0)
                    {
                        val = 0;
                    }
                    else if (val > myWidth)
                    {
                        val = myWidth;
                    }

                    // Goes through the _clipRight setter, so calcClip runs only when the inset
                    // actually changes.
                    _clipRight = val;
                }
                catch (Exception e)
                {
                    CLog.logError(e.ToString());
                }
            }
        }

        public int _clipLeft
        {
            get
            {
                return myClipLeft;
            }
            set
            {
                if (myClipLeft != value)
                {
                    myClipLeft = value;
                    calcClip();
                }
            }
        }

        public int _clipRight
        {
            get
            {
                return myClipRight;
            }
            set
            {
                if (myClipRight != value)
                {
                    myClipRight = value;
                    calcClip();
                }
            }
        }

        public int _clipTop
        {
            get
            {
                return myClipTop;
            }
            set
            {
                if (myClipTop != value)
                {
                    myClipTop = value;
                    calcClip();
                }
            }
        }

        public int _clipBottom
        {
            get
            {
                return myClipBottom;
            }
            set
            {
                if (myClipBottom != value)
                {
                    myClipBottom = value;
                    calcClip();
                }
            }
        }

        private void displayIcon()
        {
            try
            {
                // getDepotIcon runs on each display, and the canvas stays in icoCanvas until clear
                // or an icon change returns it.
                this.icoCanvas = iconArchiv.getDepotIcon(myIconName);
                // No transform is set when the canvas already has the control's size; otherwise
                // ScaleX and ScaleY stretch it independently, so the aspect ratio is not kept.
                if (myWidth != icoCanvas.Width || myHeight != icoCanvas.Height)
                {
                    double scaleX = myWidth / icoCanvas.Width;
                    double scaleY = myHeight / icoCanvas.Height;

                    ScaleTransform htmlScale = new ScaleTransform();
                    htmlScale.ScaleX = scaleX;
                    htmlScale.ScaleY = scaleY;
                    icoCanvas.RenderTransform = htmlScale;
                }

                Children.Add(icoCanvas);
            }
            catch (Exception e)
            {
                CLog.logError("Quad", "displayIcon: " + myIconName, e);
            }
        }

        // Archiv
        private static CIconVectorArchiv iconArchiv;

		private string myIconName = "";

        protected override void onLoadData(CBaseControlData _data)
		{
            base.onLoadData(_data);

			try
			{
                CIconVectorData data = _data as CIconVectorData;

				// A null or empty id keeps the current name; with the initial empty name, run
				// shows no icon.
				if (data.myId != null && data.myId.Length > 0)
				{
					myIconName = data.myId;
				}
			}
			catch (Exception e)
			{
                CLog.logError(e.ToString());
			}
		}
	}
}
