/*
 * Base canvas for UI controls that keeps integer position and size, fills them from
 * CBaseControlData and applies them when run. run(Canvas) records and joins the parent before
 * sizing, and clear leaves that parent again. The subclasses shown extend onLoadData, run and
 * clear and call the base versions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using dalnetix;

namespace dalnetix.UI
{
    public class CBaseControl : Canvas
    {
        internal Canvas myParent = null;
        protected int myLeft = 0;
        protected int myTop = 0;
        protected int myWidth = 0;
        protected int myHeight = 0;

        public CBaseControl()
        {
        }

        public CBaseControl(CBaseControlData _data)
        {
            if (_data != null)
            {
                // onLoadData is virtual and runs here, before a subclass constructor body;
                // overrides can rely on their field initializers but not on constructor code.
                onLoadData(_data);
            }
        }

        public virtual void run(Canvas _parent)
        {
            myParent = _parent;
            // The control joins _parent before run() because run() may read this.Parent to size
            // itself.
            _parent.Children.Add(this);
            run();
        }

		public virtual void run()
		{
            try
            {
                // Only when both sizes are 0 does the control take its parent's size, rounded; a
                // single zero dimension stays 0. Without a Canvas parent the cast throws, so the
                // sizing and positioning below are skipped and the error is only logged.
                if (myWidth == 0 && myHeight == 0)
                {
                    myWidth = (int)Math.Round(((Canvas)this.Parent).Width);
                    myHeight = (int)Math.Round(((Canvas)this.Parent).Height);
                }
                Width = myWidth;
                Height = myHeight;
                SetValue(Canvas.LeftProperty, (double)myLeft);
                SetValue(Canvas.TopProperty, (double)myTop);
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
		}

		public virtual void clear()
		{
            try
            {
                if (myParent != null)
                {
                    myParent.Children.Remove(this);
                    // Only a parent recorded by run(Canvas) is left; a control started with run()
                    // alone stays where it is.
                    myParent = null;
                }
            }
            catch (Exception e)
			{
                CLog.logError(e.ToString());
			}
		}

        public virtual bool _visible
        {
            get
            {
                return Visibility == Visibility.Visible;
            }
            set
            {
                if (value) {
                    Visibility = Visibility.Visible;
                }
                else {
                    // Hidden keeps the control's layout space, unlike Collapsed; the getter
                    // returns false for both.
                    Visibility = Visibility.Hidden;
                }
            }
        }

        protected virtual void onLoadData(CBaseControlData _data)
        {
            try
            {
                if (_data.myLeft != null)
                {
                    // A non-numeric value makes TryParse set the field to 0; a null value keeps
                    // the current one.
                    int.TryParse(_data.myLeft, out myLeft);
                }
                if (_data.myTop != null)
                {
                    int.TryParse(_data.myTop, out myTop);
                }
                if (_data.myWidth != null)
                {
                    int.TryParse(_data.myWidth, out myWidth);
                }
                if (_data.myHeight != null)
                {
                    int.TryParse(_data.myHeight, out myHeight);
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
    }
}
