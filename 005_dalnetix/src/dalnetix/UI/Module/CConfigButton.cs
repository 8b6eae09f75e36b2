/*
 * Builds a canvas-based button from design data: a vector background, with an optional button and
 * text created on it, optionally added to a parent panel and wired to an action. LoadDesignData
 * parses the design data from XML once into a shared default, which is used whenever no Data is
 * given. Construction calls Run to create the children, then applies the text and an optional
 * vertical offset; Clear or Dispose(ref) detaches the canvas and clears each child. Without a
 * prior LoadDesignData, a default-data button has no data, so Run logs the resulting exception and
 * the canvas stays empty.
 */
using System;
using System.Xml;
using dalnetix.UI.Extension;

namespace dalnetix.UI.Module
{
    using System.Windows.Controls;
    public sealed class CConfigButton : Canvas
    {
        /// <summary>
        /// Shared by every button built without explicit Data; only the first LoadDesignData call
        /// sets it.
        /// </summary>
        private static Data defaultData;

        private Data data;
        private CIconVector background;
        private CButton button;
        private CText text;
        private Panel parent;
        private Action action;

        public CConfigButton(Panel parent, Action action, string text) : this(defaultData, parent, action, text)
        { }

        public CConfigButton(Panel parent, Action action, string text, int offset) : this(defaultData, parent, action, text, offset)
        { }

        public CConfigButton(Data data, Panel parent, Action action, string text) : this(data, parent, action, text, 0)
        { }

        private CConfigButton(Data data, Panel parent, Action action, string text, int offset)
        {
            this.data = data;
            this.parent = parent;
            this.action = action;
            Run();
            // Text starting with '#' is treated as a translation key, and it is applied only if
            // the design data produced a text element.
            if (text != null && this.text != null)
                this.text._text = (text.StartsWith("#")) ? CTranslate.translate(text) : text;
            // The background moves down by offset and loses the same amount of height, while the
            // button and text, which Run creates with background as their container argument, move
            // up by offset. Example: offset 10 on a background at top 0 with height 50 gives top
            // 10 and height 40.
            if (offset > 0 && background != null)
            {
                background.Top(background.Top() + offset);
                background.Height -= offset;
                button.Top(button.Top() - offset);
                this.text._top -= offset;
            }
            // The canvas is added to the parent last, after its children and text have been set
            // up.
            if (this.parent != null)
                this.parent.Children.Add(this);
        }

        public static CConfigButton Create(Panel parent, Action action, string text)
        {
            return Create(null, parent, action, text, 0);
        }

        public static CConfigButton Create(Panel parent, Action action, string text, int offset)
        {
            return Create(null, parent, action, text, offset);
        }

        public static CConfigButton Create(Data data, Panel parent, Action action, string text)
        {
            return Create(data, parent, action, text, 0);
        }

        /// <summary>
        /// A null Data falls back to the shared default through the public constructor.
        /// </summary>
        private static CConfigButton Create(Data data, Panel parent, Action action, string text, int offset)
        {
            if (data == null)
                return new CConfigButton(parent, action, text, offset);
            else
                return new CConfigButton(data, parent, action, text, offset);
        }

        /// <summary>
        /// The variable is passed by ref so the caller's reference is nulled after clearing; a null
        /// variable is left untouched.
        /// </summary>
        public static void Dispose(ref CConfigButton button)
        {
            if (button != null)
            {
                button.Clear();
                button = null;
            }
        }

        public static void LoadDesignData(XmlReader xml)
        {
            // Once default data exists, later calls are ignored.
            if (defaultData == null)
                defaultData = new Data(xml);
        }

        public void Run()
        {
            try
            {
                // Button and text are created only when a background exists, since both are
                // attached to it.
                if (data.BackgroundData != null)
                {
                    background = CIconVector.create(data.BackgroundData, this);
                    if (data.ButtonData != null)
                        button = CButton.create(data.ButtonData, background, onClick);
                    if (data.TextData != null)
                        text = CText.create(data.TextData, background);
                }
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        public void Clear()
        {
            try
            {
                // Each child is nulled after clearing, so a second Clear call skips it.
                if (parent != null)
                    parent.Children.Remove(this);
                if (background != null)
                {
                    background.clear();
                    background = null;
                }
                if (button != null)
                {
                    button.clear();
                    button = null;
                }
                if (text != null)
                {
                    text.clear();
                    text = null;
                }
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        private void onClick()
        {
            if (action != null)
                action();
        }

        public sealed class Data
        {
            public Data(XmlReader xml)
            {
                LoadData(xml);
            }

            public CIconVectorData BackgroundData
            {
                get;
                private set;
            }

            public CButtonData ButtonData
            {
                get;
                private set;
            }

            public CTextData TextData
            {
                get;
                private set;
            }

            private void LoadData(XmlReader xml)
            {
                // Reading runs to the end of the reader rather than to a closing tag, so every
                // following background, button and text element is taken, and a later element
                // replaces an earlier one with the same name.
                xml.MoveToContent();
                while (xml.Read())
                {
                    switch (xml.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xml.Name)
                            {
                                case "background":
                                    BackgroundData = new CIconVectorData(xml);
                                    break;

                                case "button":
                                    ButtonData = new CButtonData(xml);
                                    break;

                                case "text":
                                    TextData = new CTextData(xml);
                                    break;
                            }
                            break;
                    }
                }
            }
        }
    }
}
