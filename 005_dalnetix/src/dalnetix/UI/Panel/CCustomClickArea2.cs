/*
 * Extends the custom click area with a second text label configured from a text2 element. run and
 * clear wrap the parent's versions: setup runs the parent first and then adds the second label.
 * Teardown removes the second label first and then lets the parent clear icon, text and the base
 * area. Its Data parser handles text2 itself and hands every other element to the parent parser.
 */
using System;
using System.Windows;
using System.Xml;
using dalnetix.Data;
using dalnetix.UI.Util;

namespace dalnetix.UI.Panel {
    public class CCustomClickArea2 : CCustomClickArea {
        #region Members

        /// <summary>
        /// Separate from the parent's private field of the same name; the constructor and SetData
        /// chains set both from the same object.
        /// </summary>
        private Data data;

        private CText text2;

        #endregion

        #region Base Methods

        #region Construct

        public CCustomClickArea2() {
            
        }

        public CCustomClickArea2(
            Data data
        ) : base(data) {
            this.data = data;
        }

        #endregion

        #endregion

        #region Public Properties

        public string Text2 {
            get { return text2 == null ? null : text2._text; }
            set { if (text2 != null) text2._text = value;  }
        }

        public override bool? Active {
            get { return base.Active; }
            set {
                // The parent setter updates icon and text first; the second label then gets the
                // same flag, with null again meaning enabled.
                base.Active = value;

                var enabled = value ?? true;

                if (text2 != null) text2._enabled = enabled;
            }
        }

        #endregion

        #region Public Methods

        public override void SetData(IData data) {
            base.SetData(data);

            this.data = data as Data;
        }

        public override void run(
            Action<Point> action
        ) {
            // Icon and text are created by the parent first, and errors in that step are caught
            // and logged there, so creation of the second label still runs.
            base.run(action);

            try {
                #region Add variables

                if (data.Text2Data != null) {
                    text2 = CText.create(data.Text2Data, this);
                }

                #endregion
            } catch (Exception e) {
                CLog.logError(GetType().FullName, e);
            }
        }

        public override void clear() {
            try {
                #region Remove variables

                if (text2 != null) {
                    text2.clear();
                    text2 = null;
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

        public class Data : CCustomClickArea.Data {
            #region Construct

            public Data() {
                
            }

            public Data(
                XmlReader xml
            ) : base(xml) {
                
            }

            #endregion

            #region Public Properties

            public CTextData Text2Data { get; private set; }

            #endregion

            #region Protected Methods

            protected override void LoadDataAdditions(
                XmlReader xml
            ) {
                while (xml.Read()) {
                    switch (xml.NodeType) {
                        case XmlNodeType.Element:
                            switch (xml.Name) {
                                case "text2":
                                    Text2Data = new CTextData(xml);
                                    break;
                                default:
                                    // Each other element is wrapped in a subtree reader, so the
                                    // parent parser sees only that element and its descendants.
                                    // Disposing it leaves the outer reader on the element's end,
                                    // and the next Read continues with the following node.
                                    using (XmlReader sub = xml.ReadSubtree()) {
                                        base.LoadDataAdditions(sub); // CCustomClickArea LoadDataAdditions
                                    }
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
