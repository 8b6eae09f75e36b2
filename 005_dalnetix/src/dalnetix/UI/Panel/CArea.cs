/*
 * A canvas area that positions and sizes itself from parsed XML data and can carry a background
 * icon. Data reads the position, size and icon name from the root element's attributes and hands
 * each child element to a hook that subclasses override. When an area's own data names no icon,
 * the icon name from the design data loaded once through LoadDesignData is used. run applies the
 * data to the canvas, and clear releases the icon.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using dalnetix.Data;
using dalnetix.UI.Extension;

namespace dalnetix.UI.Panel
{
    public class CArea : Canvas
    {
        public class Data : IData
        {
            private int left;
            private int top;
            private int width;
            private int height;

            public Data()
            {
            }

            public Data(XmlReader xml)
            {
                this.LoadData(xml);
            }

            public int Left { get { return this.left; } }
            public int Top { get { return this.top; } }
            public int Width { get { return this.width; } }
            public int Height { get { return this.height; } }
            public string IconName { get; internal set; }

            public void LoadData(XmlReader xml)
            {
                xml.MoveToContent();
                if (xml.HasAttributes)
                {
                    // A missing or non-numeric attribute leaves the value 0, since TryParse writes
                    // 0 on failure.
                    int.TryParse(xml.GetAttribute("top"), out this.top);
                    int.TryParse(xml.GetAttribute("left"), out this.left);
                    int.TryParse(xml.GetAttribute("width"), out this.width);
                    int.TryParse(xml.GetAttribute("height"), out this.height);

                    this.IconName = xml.GetAttribute("ico");

                    this.LoadAttributeAdditions(xml);
                }
                // Each child element is given as its own subtree reader, so a subclass hook sees
                // one element at a time and cannot move the outer reader past it.
                while (xml.Read())
                {
                    XmlNodeType nodeType = xml.NodeType;
                    if (nodeType == XmlNodeType.Element)
                    {
                        string name = xml.Name;
                        using (XmlReader sub = xml.ReadSubtree())
                        {
                            this.LoadDataAdditions(sub);
                        }
                    }
                }
            }

            protected virtual void LoadAttributeAdditions(XmlReader xml)
            {
            }

            protected virtual void LoadDataAdditions(XmlReader xml)
            {
            }
        }
        /// <summary>
        /// Fallback for the icon name, read by SetAdditionalDataAttributes, so CArea.LoadDesignData
        /// must run before any area is given data.
        /// </summary>
        private static Data defaultData;
        private Data data;
        private CIconVector icon;

        /// <summary>
        /// Leaves data unset, so SetData must be called before run.
        /// </summary>
        public CArea()
        {
        }

        public CArea(Data data)
        {
            this.data = data;
            this.SetAdditionalDataAttributes();
        }

        public double Left { get { return (double)this.GetValue(Canvas.LeftProperty); } set { this.SetValue(Canvas.LeftProperty, value); } }

        public double Top { get { return (double)this.GetValue(Canvas.TopProperty); } set { this.SetValue(Canvas.TopProperty, value); } }

        protected CIconVector BackgroundIcon { get { return this.icon; } }

        public static void LoadDesignData(XmlReader xml)
        {
            if (defaultData == null)
            {
                defaultData = new Data(xml);
            }
        }

        public virtual void SetData(IData data)
        {
            // An IData that is not a CArea.Data gives null here.
            this.data = data as Data;
            this.SetAdditionalDataAttributes();
        }

        /// <summary>
        /// Executes the instance based on its data object
        /// </summary>
        public virtual void run()
        {
            try
            {
                FrameworkElementExtensions.Left(this, this.data.Left);
                FrameworkElementExtensions.Top(this, this.data.Top);
                this.Width = this.data.Width;
                this.Height = this.data.Height;
                if (!string.IsNullOrEmpty(this.data.IconName))
                {
                    // The icon is sized from the data's width and height, matching the area as run
                    // sets it.
                    this.icon = CIconVector.create(data.IconName, data.Width, data.Height, this);
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }

        public virtual void clear()
        {
            try
            {
                if (this.icon!=null)
                {
                    this.icon.clear();
                    this.icon = null;
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }

        public void Size(Size size)
        {
            // Fractions are dropped: a size of 100.7 by 50.2 becomes 100 by 50.
            this.Size((int)size.Width, (int)size.Height);
        }

        public virtual void Size(int width, int height)
        {
            this.Width = width;
            this.Height = height;
            if (this.icon == null)
                return;
            // Both the icon's own size fields and its element size follow the area.
            this.icon._width = width;
            this.icon._height = height;
            this.icon.Width = width;
            this.icon.Height = height;
        }

        protected void SetAdditionalDataAttributes()
        {
            // Null and empty both take the default, so a non-empty icon name already in the data
            // is kept.
            if (string.IsNullOrEmpty(this.data.IconName))
            {
                this.data.IconName = CArea.defaultData.IconName;
            }
        }
    }
}
