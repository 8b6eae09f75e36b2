/*
 * A transparent clickable rectangle: CClickAreaData holds its raw layout strings and optional down
 * icon name from an XML element, and CClickArea parses them, treating any unparsable value as 0.
 * After run, a press shows the down icon, leaving cancels the press, and a release over the area
 * hands the pointer position, relative to the area, to the callback. clear detaches the handlers
 * and the icon but leaves the area in its parent.
 */
using System;
using System.Xml;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace dalnetix
{
    /// <summary>
    /// Values are null when the attribute is missing; only this element's attributes are read and
    /// the reader is not moved.
    /// </summary>
    public class CClickAreaData
    {
        internal string myLeft = "";
        internal string myTop = "";
        internal string myWidth = "";
        internal string myHeight = "";
        internal string myIconDownName = null;

        /// <summary>
        /// TryParse yields 0 for null or non-numeric text, so for example "12px" reads as 0.
        /// </summary>
        public int Left { get { int v; int.TryParse(myLeft, out v); return v; } }
        public int Top { get { int v; int.TryParse(myTop, out v); return v; } }
        public int Width { get { int v; int.TryParse(myWidth, out v); return v; } }
        public int Height { get { int v; int.TryParse(myHeight, out v); return v; } }

        public CClickAreaData(XmlReader _xml)
        {
            loadXmlData(_xml);
        }

        private void loadXmlData(XmlReader _xml)
        {
            myLeft = _xml.GetAttribute("left");
            myTop = _xml.GetAttribute("top");
            myWidth = _xml.GetAttribute("width");
            myHeight = _xml.GetAttribute("height");
            myIconDownName = _xml.GetAttribute("ico_down");
        }
    }

    public class CClickArea : Canvas
    {
        public delegate void DelegateOnClick(Point _pos);

        CIconVector downIcon;
        string myIconDownName;

        bool myIsDown = false;
        DelegateOnClick myOnClick = null;

        int myLeft = 0;
        int myTop = 0;
        int myWidth = 0;
        int myHeight = 0;

        bool active = true;
        DateTime myDownTime = DateTime.Now;

        public CClickArea(CClickAreaData _data)
        {
            loadData(_data);
        }

        /// <summary>
        /// Write-only. An inactive area still tracks presses but never calls the callback, and
        /// disabling the down icon keeps it from showing.
        /// </summary>
        public bool Active
        {
            set 
            {
                active = value;
                if (downIcon != null)
                {
                    downIcon.IsEnabled = value;
                }
            }
        }

        private void loadData(CClickAreaData _data)
        {
            try
            {
                // On failure TryParse stores 0 in the field, so a bad value gives a 0 position or
                // size rather than an error.
                int.TryParse(_data.myLeft, out myLeft);
                int.TryParse(_data.myTop, out myTop);
                int.TryParse(_data.myWidth, out myWidth);
                int.TryParse(_data.myHeight, out myHeight);
                this.myIconDownName = _data.myIconDownName;

                Width = myWidth;
                Height = myHeight;

                SetValue(Canvas.LeftProperty, (double)myLeft);
                SetValue(Canvas.TopProperty, (double)myTop);
                
                // The transparent brush makes the whole rectangle hit-testable even without an
                // icon.
                Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        public void run(DelegateOnClick _onClick)
        {
            try
            {
                myOnClick = _onClick;
                // The down icon is sized to the area and stays collapsed until a press.
                if ( this.myIconDownName != null )
                {
                    downIcon = CIconVector.create(myIconDownName, myWidth, myHeight, this);
                    downIcon.Visibility = Visibility.Collapsed;
                }

                MouseLeftButtonDown += new MouseButtonEventHandler(this_MouseLeftButtonDown);
                MouseLeftButtonUp += new MouseButtonEventHandler(this_MouseLeftButtonUp);
                MouseLeave += new MouseEventHandler(this_MouseLeave);

            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        public void clear()
        {
            try
            {
                if (downIcon != null)
                {
                    downIcon.clear();
                    downIcon = null;
                }
                
                MouseLeftButtonDown -= new MouseButtonEventHandler(this_MouseLeftButtonDown);
                MouseLeftButtonUp -= new MouseButtonEventHandler(this_MouseLeftButtonUp);
                MouseLeave -= new MouseEventHandler(this_MouseLeave);
				
                myOnClick = null;
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        /// <summary>
        /// Fractional sizes are truncated, e.g. 10.7 becomes 10. Position is not changed.
        /// </summary>
        public void Size(System.Windows.Size size)
        {
            Size((int)size.Width, (int)size.Height);
        }

        public void Size(int width, int height)
        {
            myWidth = width;
            myHeight = height;

            Width = width;
            Height = height;

            // The icon gets both its own size values and its element size so it keeps covering the
            // whole area.
            if (this.downIcon != null)
            {
                this.downIcon._width = width;
                this.downIcon._height = height;
                this.downIcon.Width = width;
                this.downIcon.Height = height;
            }
        }

        private void this_MouseLeftButtonDown(object sender, MouseEventArgs args)
        {
            try
            {
                // The press is recorded even when the area is inactive; only the callback is
                // withheld on release.
                myIsDown = true;
                if (downIcon != null)
                {
                    if (downIcon.IsEnabled == true)
                    {
                        downIcon.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        private void this_MouseLeave(object sender, EventArgs args)
        {
            try
            {
                // Cancels the press so a later release over the area does not count as a click.
                if (myIsDown)
                {
                    myIsDown = false;
                    if (downIcon != null)
                    {
                        if (downIcon.IsEnabled == true)
                        {
                            downIcon.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        private void this_MouseLeftButtonUp(object sender, MouseEventArgs args)
        {
            try
            {
                if (myIsDown)
                {
                    myIsDown = false;
                    if (downIcon != null)
                    {
                        if (downIcon.IsEnabled == true)
                        {
                            downIcon.Visibility = Visibility.Collapsed;
                        }
                    }

                    if (active == true && myOnClick != null)
                    {
                        // GetPosition(this) gives the pointer position in this area's own
                        // coordinates.
                        myOnClick(args.GetPosition(this));
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }

        }
    }
}
