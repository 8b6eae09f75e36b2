/*
 * Builds a clickable panel area that can show an optional vector icon and an optional text label
 * on top of the base click area. XML is parsed into the nested Data class, which holds the icon
 * and text settings. run then creates the children from that data, and clear removes them before
 * the base area is torn down. The Icon, Text, Active and visibility members act only on children
 * that currently exist, so they have no effect before run or after clear.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using dalnetix.Data;
using dalnetix.UI.Util;

namespace dalnetix.UI.Panel {
    public class CCustomClickArea : CBaseClickArea {
        #region Enumerator

        public enum VisibilityMode : byte {
            Icon = 0x00,
            Text = 0x01,
            Both = 0x02
        }

        #endregion

        #region Members

        /// <summary>
        /// Typed view of the data passed in. It is null when the parameterless constructor was used
        /// and SetData was not called, or when SetData received another IData type.
        /// </summary>
        private Data data;

        private CIconVector icon;
        private CText text;

        #endregion

        #region Base Methods

        #region Construct

        public CCustomClickArea() {
            
        }

        public CCustomClickArea(
            Data data
        ) : base(data) {
            this.data = data;
        }

        #endregion


        #endregion

        #region Public Properties

        /// <summary>
        /// Returns null while no icon exists, and assignments made in that state are silently
        /// dropped, so it should be set after run.
        /// </summary>
        public string Icon {
            get { return icon == null ? null : icon._icon; }
            set { if (icon != null) icon._icon = value; }
        }

        public string Text {
            get { return text == null ? null : text._text; }
            set { if (text != null) text._text = value; }
        }

        /// <summary>
        /// A null Active counts as enabled for the children: false disables icon and text, while
        /// true or null enables them.
        /// </summary>
        public override bool? Active {
            get { return base.Active; }
            set {
                base.Active = value;

                var enabled = value ?? true;

                if (icon != null) icon._enabled = enabled;
                if (text != null) text._enabled = enabled;
            }
        }

        #endregion

        #region Public Methods

        public override void SetData(IData data) {
            base.SetData(data);

            // The as cast yields null for any IData that is not this Data type; run then fails
            // inside its try block and only logs the error.
            this.data = data as Data;
        }

        /// <summary>
        /// Modes other than the three listed fall through the switch and change nothing, and a
        /// child that does not exist is skipped.
        /// </summary>
        public void SetVisibility(VisibilityMode mode, bool enable) {
            switch (mode) {
                case VisibilityMode.Both:
                    if (text != null) text._visible = enable;
                    if (icon != null) icon._visible = enable;
                    break;

                case VisibilityMode.Icon:
                    if (icon != null) icon._visible = enable;
                    break;

                case VisibilityMode.Text:
                    if (text != null) text._visible = enable;
                    break;
            }
        }

        public override void run(
            Action<Point> action
        ) {
            // The base area is set up first; the icon and text are then created with this area
            // passed to their create calls.
            base.run(action);

            try {
                #region Add variables

                if (data.IconData != null) {
                    icon = CIconVector.create(data.IconData, this);
                }

                if (data.TextData != null) {
                    text = CText.create(data.TextData, this);
                }
                #endregion
            } catch (Exception e) {
                CLog.logError(GetType().FullName, e);
            }
        }

        /// <summary>
        /// Children are cleared and released before base.clear. That call runs in finally, so the
        /// base area is torn down even when clearing a child throws.
        /// </summary>
        public override void clear() {
            try {
                #region Remove variables

                if (icon != null) {
                    icon.clear();
                    icon = null;
                }

                if (text != null) {
                    text.clear();
                    text = null;
                }
                #endregion
            } catch (Exception e) {
                CLog.logError(GetType().FullName, e);
            } finally {
                base.clear();
            }
        }

        #endregion

        #region Data

        public class Data : CBaseClickArea.Data {
            #region Construct

            public Data() {
                
            }

            public Data(
                XmlReader xml
            ) : base(xml) {
                
            }

            #endregion

            #region Public Properties

            public CIconVectorData IconData { get; private set; }
            public CTextData TextData { get; private set; }

            #endregion

            #region Protected Methods

            /// <summary>
            /// Scans every remaining node of the reader and keeps the last icon and text elements
            /// it meets. Other elements are ignored, and a duplicate icon replaces the earlier one.
            /// </summary>
            protected override void LoadDataAdditions(
                XmlReader xml
            ) {
                while (xml.Read()) {
                    switch (xml.NodeType) {
                        case XmlNodeType.Element:
                            switch (xml.Name) {
                                case "icon":
                                    IconData = new CIconVectorData(xml);
                                    break;
                                case "text":
                                    TextData = new CTextData(xml);
                                    break;
                            }
                            break;
                    }
                }
            }

            #endregion
        }

        #endregion
    }
}
