/*
 * Loads popup layout defaults from XML into class-wide fields and fixed five-slot tables, and
 * provides the base canvas that places, shows and tears down a popup. onBaseData fills the
 * statics. Each new popup copies position, size and background icon in its constructor, so
 * onBaseData must run before a popup is created for that popup to get them. run stores the target
 * canvas, sizes and places the popup, builds its icon and input list and hooks mouse handlers.
 * show adds the popup to that canvas and focuses the first input field, hide takes it off, and
 * clear lets a subclass release everything.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Xml;
using dalnetix.Core.Util;

namespace dalnetix
{
    #region -- AlphaPopupBase --

    public class CAlphaPopupBase : Canvas, IPopupBase
    {
        /// <summary>
        /// Bounds every table below; the XML names run from suffix _1 to _5, which map to indexes 0
        /// to 4.
        /// </summary>
        private const byte FieldCount = 5;
        /// <summary>
        /// Slots stay null until onBaseData reads the matching element, and they are shared by
        /// every popup in the process.
        /// </summary>
        private static readonly CAlphaPopupFieldData[] inputFieldData = new CAlphaPopupFieldData[FieldCount];
        private static readonly CAlphaPopupFieldData[] listFieldData = new CAlphaPopupFieldData[FieldCount];
        /// <summary>
        /// The second dimension is the side: column 0 comes from click_field_N_left and column 1
        /// from click_field_N_right.
        /// </summary>
        private static readonly CPopupClickAreaData[,] clickFieldData = new CPopupClickAreaData[FieldCount, 2];
        /// <summary>
        /// The column is the second number in click_button_N_M minus one, so click_button_2_1 fills
        /// [1,0].
        /// </summary>
        private static readonly CPopupClickAreaData[,] clickButtonData = new CPopupClickAreaData[FieldCount, 2];
        private static readonly CPopupClickAreaData[] checkBoxData = new CPopupClickAreaData[FieldCount];
        private static readonly CPopupClickAreaData[] fieldButtonData = new CPopupClickAreaData[FieldCount];
        /// <summary>
        /// Array.AsReadOnly wraps the same array without copying, so slots that onBaseData fills
        /// later show through these views, while callers cannot replace a slot.
        /// </summary>
        private static readonly ReadOnlyCollection<CAlphaPopupFieldData> readonlyInputFieldData = Array.AsReadOnly(inputFieldData);
        private static readonly ReadOnlyTable<CPopupClickAreaData> readonlyFieldData = ReadOnlyTable<CPopupClickAreaData>.Create(clickFieldData);
        private static readonly ReadOnlyTable<CPopupClickAreaData> readonlyButtonData = ReadOnlyTable<CPopupClickAreaData>.Create(clickButtonData);
        private static readonly ReadOnlyCollection<CAlphaPopupFieldData> readonlyListFieldData = Array.AsReadOnly(listFieldData);
        private static readonly ReadOnlyCollection<CPopupClickAreaData> readonlyCheckBoxData = Array.AsReadOnly(checkBoxData);
        private static readonly ReadOnlyCollection<CPopupClickAreaData> readonlyFieldButtonData = Array.AsReadOnly(fieldButtonData);

        //header
        private static CAlphaPopupHeaderData defaultHeaderData;
        /// <summary>
        /// Null until an XML header element has been read; the click_ok, click_esc, click_up and
        /// click_down defaults below behave the same way.
        /// </summary>
        public static CAlphaPopupHeaderData _defaultHeaderData
        {
            get
            {
                return defaultHeaderData;
            }
        }
        private static CPopupClickAreaData defaultClickOkData;
        public static CPopupClickAreaData _defaultClickOkData
        {
            get
            {
                return defaultClickOkData;
            }
        }
        private static CPopupClickAreaData defaultClickEscData;
        public static CPopupClickAreaData _defaultClickEscData
        {
            get
            {
                return defaultClickEscData;
            }
        }
        private static CPopupClickAreaData defaultClickUpData;
        public static CPopupClickAreaData _defaultClickUpData
        {
            get
            {
                return defaultClickUpData;
            }
        }
        private static CPopupClickAreaData defaultClickDownData;
        public static CPopupClickAreaData _defaultClickDownData
        {
            get
            {
                return defaultClickDownData;
            }
        }

        public static ReadOnlyCollection<CAlphaPopupFieldData> InputFieldData
        {
            get { return readonlyInputFieldData; }
        }

        public static ReadOnlyCollection<CPopupClickAreaData> FieldButtonData
        {
            get { return readonlyFieldButtonData; }
        }

        public static ReadOnlyCollection<CAlphaPopupFieldData> ListFieldData
        {
            get { return readonlyListFieldData; }
        }

        public static ReadOnlyTable<CPopupClickAreaData> ClickFieldData
        {
            get { return readonlyFieldData; }
        }

        public static ReadOnlyTable<CPopupClickAreaData> ClickButtonData
        {
            get { return readonlyButtonData; }
        }

        public static ReadOnlyCollection<CPopupClickAreaData> CheckBoxData
        {
            get { return readonlyCheckBoxData; }
        }

        /// <summary>
        /// Each numbered alias reads InputFieldData at its number minus one when called, so it
        /// follows later loads and returns null for a slot not yet loaded.
        /// </summary>
        [Obsolete("use CAlphaPopupBase.InputFieldData[0]")]
        public static CAlphaPopupFieldData _defaultInputField1
        {
            get { return InputFieldData[0]; }
        }

        [Obsolete("use CAlphaPopupBase.InputFieldData[1]")]
        public static CAlphaPopupFieldData _defaultInputField2
        {
            get { return InputFieldData[1]; }
        }

        [Obsolete("use CAlphaPopupBase.InputFieldData[2]")]
        public static CAlphaPopupFieldData _defaultInputField3
        {
            get { return InputFieldData[2]; }
        }

        [Obsolete("use CAlphaPopupBase.InputFieldData[3]")]
        public static CAlphaPopupFieldData _defaultInputField4
        {
            get { return InputFieldData[3]; }
        }

        [Obsolete("use CAlphaPopupBase.InputFieldData[4]")]
        public static CAlphaPopupFieldData _defaultInputField5
        {
            get { return InputFieldData[4]; }
        }

        /// <summary>
        /// Left aliases read column 0 and right aliases column 1 of the row for the field number
        /// minus one; for example, _defaultClickField3_right reads [2,1].
        /// </summary>
        [Obsolete("use CAlphaPopupBase.ClickFieldData[0,0]")]
        public static CPopupClickAreaData _defaultClickField1_left
        {
            get { return ClickFieldData[0, 0]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickFieldData[0,1]")]
        public static CPopupClickAreaData _defaultClickField1_right
        {
            get { return ClickFieldData[0, 1]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickFieldData[1,0]")]
        public static CPopupClickAreaData _defaultClickField2_left
        {
            get { return ClickFieldData[1, 0]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickFieldData[1,1]")]
        public static CPopupClickAreaData _defaultClickField2_right
        {
            get { return ClickFieldData[1, 1]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickFieldData[2,0]")]
        public static CPopupClickAreaData _defaultClickField3_left
        {
            get { return ClickFieldData[2, 0]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickFieldData[2,1]")]
        public static CPopupClickAreaData _defaultClickField3_right
        {
            get { return ClickFieldData[2, 1]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickFieldData[3,0]")]
        public static CPopupClickAreaData _defaultClickField4_left
        {
            get { return ClickFieldData[3, 0]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickFieldData[3,1]")]
        public static CPopupClickAreaData _defaultClickField4_right
        {
            get { return ClickFieldData[3, 1]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickFieldData[4,0]")]
        public static CPopupClickAreaData _defaultClickField5_left
        {
            get { return ClickFieldData[4, 0]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickFieldData[4,1]")]
        public static CPopupClickAreaData _defaultClickField5_right
        {
            get { return ClickFieldData[4, 1]; }
        }

        /// <summary>
        /// The two digits of each alias are the row and column plus one: _defaultClickButton42
        /// reads [3,1], which is loaded from click_button_4_2.
        /// </summary>
        [Obsolete("use CAlphaPopupBase.ClickButtonData[0,0]")]
        public static CPopupClickAreaData _defaultClickButton11
        {
            get { return ClickButtonData[0, 0]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickButtonData[0,1]")]
        public static CPopupClickAreaData _defaultClickButton12
        {
            get { return ClickButtonData[0, 1]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickButtonData[1,0]")]
        public static CPopupClickAreaData _defaultClickButton21
        {
            get { return ClickButtonData[1, 0]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickButtonData[1,1]")]
        public static CPopupClickAreaData _defaultClickButton22
        {
            get { return ClickButtonData[1, 1]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickButtonData[2,0]")]
        public static CPopupClickAreaData _defaultClickButton31
        {
            get { return ClickButtonData[2, 0]; }
        }
        [Obsolete("use CAlphaPopupBase.ClickButtonData[2,1]")]
        public static CPopupClickAreaData _defaultClickButton32
        {
            get { return ClickButtonData[2, 1]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickButtonData[3,0]")]
        public static CPopupClickAreaData _defaultClickButton41
        {
            get { return ClickButtonData[3, 0]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickButtonData[3,1]")]
        public static CPopupClickAreaData _defaultClickButton42
        {
            get { return ClickButtonData[3, 1]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickButtonData[4,0]")]
        public static CPopupClickAreaData _defaultClickButton51
        {
            get { return ClickButtonData[4, 0]; }
        }

        [Obsolete("use CAlphaPopupBase.ClickButtonData[4,1]")]
        public static CPopupClickAreaData _defaultClickButton52
        {
            get { return ClickButtonData[4, 1]; }
        }

        //default position
        private static int baseTop = 0;
        /// <summary>
        /// These statics stay zero, and baseBgIcon stays null, until onBaseData assigns them;
        /// constructors copy whatever they hold at that moment.
        /// </summary>
        private static int baseLeft = 0;
        private static int baseWidth = 0;
        private static int baseHeight = 0;
        private static string baseBgIcon;
        /// <summary>
        /// Set by run and used by show, hide and clear; while it is null, show does nothing.
        /// </summary>
        protected Canvas displayCanvas = null;
        //input list for external response
        protected CAlphaInputList myInputList = null;
        //position
        protected int myTop;
        /// <summary>
        /// run reads these per-instance copies, so a subclass can change them after construction
        /// and before run to differ from the defaults.
        /// </summary>
        protected int myLeft;
        protected int myWidth;
        protected int myHeight;
        protected string myBgIcon;
        /// <summary>
        /// Built in run from myBgIcon at the popup's size and released in clear.
        /// </summary>
        protected CIconVector bgIcon = null;



        /// <summary>
        /// Applied to top only, and kept across calls, so a later one-argument onBaseData still
        /// adds the offset last passed to the two-argument overload.
        /// </summary>
        private static int myVerticalOffset = 0;//for overlaying window

        /// <summary>
        /// The popup starts hidden until show. Because the statics are copied here, a later
        /// onBaseData does not move popups that already exist.
        /// </summary>
        public CAlphaPopupBase()
        {
            this.Visibility = Visibility.Hidden;
            //set default position
            myTop = baseTop;
            myLeft = baseLeft;
            myWidth = baseWidth;
            myHeight = baseHeight;
            myBgIcon = baseBgIcon;
        }

        /// <summary>
        /// The offset is stored before parsing so that it is added to top; for example, top="40"
        /// with offset 20 gives baseTop 60.
        /// </summary>
        public static void onBaseData(XmlReader xml, int offset)
        {
            myVerticalOffset = offset;
            onBaseData(xml);
        }

        public static void onBaseData(XmlReader reader)
        {
            // A missing or non-numeric top, left, width or height throws; the error is logged and
            // parsing stops. Values assigned before the failing one keep their new value; later
            // values and all child slots keep their old ones. For example, a bad width updates
            // baseTop and baseLeft but leaves baseWidth, baseHeight, baseBgIcon and every slot
            // unchanged.
            try
            {
                // ReadSubtree limits reading to this element and its descendants. Disposing it
                // leaves the caller's reader on this element's end tag, so the caller's own loop
                // continues after it.
                using (XmlReader xml = reader.ReadSubtree())
                {
                    xml.MoveToContent();
                    baseTop = int.Parse(xml.GetAttribute("top")) + myVerticalOffset;
                    baseLeft = int.Parse(xml.GetAttribute("left"));
                    baseWidth = int.Parse(xml.GetAttribute("width"));
                    baseHeight = int.Parse(xml.GetAttribute("height"));
                    // Kept as the raw attribute string, which is null when the attribute is
                    // absent.
                    baseBgIcon = xml.GetAttribute("ico");

                    // An empty element has no children, so only the attributes apply and every
                    // slot keeps its previous content.
                    if (!xml.IsEmptyElement)
                        while (xml.Read())
                            if (xml.NodeType == XmlNodeType.Element)
                                switch (xml.Name)
                                {
                                    // Unknown names are skipped, and a repeated name overwrites
                                    // its slot, so the last occurrence wins. The field and header
                                    // data constructors read their element through their own
                                    // subtree, so nested elements such as text, field, title or
                                    // hint are consumed there and never reach this switch.
                                    case "header":
                                        defaultHeaderData = new CAlphaPopupHeaderData(xml);
                                        break;
                                    case "click_ok":
                                        defaultClickOkData = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_esc":
                                        defaultClickEscData = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_up":
                                        defaultClickUpData = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_down":
                                        defaultClickDownData = new CPopupClickAreaData(xml);
                                        break;
                                    // In each group, suffix n fills index n-1, so input_field_1
                                    // fills slot 0.
                                    case "input_field_1":
                                        inputFieldData[0] = new CAlphaPopupFieldData(xml);
                                        break;
                                    case "input_field_2":
                                        inputFieldData[1] = new CAlphaPopupFieldData(xml);
                                        break;
                                    case "input_field_3":
                                        inputFieldData[2] = new CAlphaPopupFieldData(xml);
                                        break;
                                    case "input_field_4":
                                        inputFieldData[3] = new CAlphaPopupFieldData(xml);
                                        break;
                                    case "input_field_5":
                                        inputFieldData[4] = new CAlphaPopupFieldData(xml);
                                        break;
                                    case "input_field_button_1":
                                        fieldButtonData[0] = new CPopupClickAreaData(xml);
                                        break;
                                    case "input_field_button_2":
                                        fieldButtonData[1] = new CPopupClickAreaData(xml);
                                        break;
                                    case "input_field_button_3":
                                        fieldButtonData[2] = new CPopupClickAreaData(xml);
                                        break;
                                    case "input_field_button_4":
                                        fieldButtonData[3] = new CPopupClickAreaData(xml);
                                        break;
                                    case "input_field_button_5":
                                        fieldButtonData[4] = new CPopupClickAreaData(xml);
                                        break;
                                    case "list_field_1":
                                        listFieldData[0] = new CAlphaPopupFieldData(xml);
                                        break;
                                    case "list_field_2":
                                        listFieldData[1] = new CAlphaPopupFieldData(xml);
                                        break;
                                    case "list_field_3":
                                        listFieldData[2] = new CAlphaPopupFieldData(xml);
                                        break;
                                    case "list_field_4":
                                        listFieldData[3] = new CAlphaPopupFieldData(xml);
                                        break;
                                    case "list_field_5":
                                        listFieldData[4] = new CAlphaPopupFieldData(xml);
                                        break;
                                    // Left goes to column 0 and right to column 1 of row n-1.
                                    case "click_field_1_left":
                                        clickFieldData[0, 0] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_field_1_right":
                                        clickFieldData[0, 1] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_field_2_left":
                                        clickFieldData[1, 0] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_field_2_right":
                                        clickFieldData[1, 1] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_field_3_left":
                                        clickFieldData[2, 0] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_field_3_right":
                                        clickFieldData[2, 1] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_field_4_left":
                                        clickFieldData[3, 0] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_field_4_right":
                                        clickFieldData[3, 1] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_field_5_left":
                                        clickFieldData[4, 0] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_field_5_right":
                                        clickFieldData[4, 1] = new CPopupClickAreaData(xml);
                                        break;
                                    // click_button_N_M fills [N-1, M-1].
                                    case "click_button_1_1":
                                        clickButtonData[0, 0] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_button_1_2":
                                        clickButtonData[0, 1] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_button_2_1":
                                        clickButtonData[1, 0] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_button_2_2":
                                        clickButtonData[1, 1] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_button_3_1":
                                        clickButtonData[2, 0] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_button_3_2":
                                        clickButtonData[2, 1] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_button_4_1":
                                        clickButtonData[3, 0] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_button_4_2":
                                        clickButtonData[3, 1] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_button_5_1":
                                        clickButtonData[4, 0] = new CPopupClickAreaData(xml);
                                        break;
                                    case "click_button_5_2":
                                        clickButtonData[4, 1] = new CPopupClickAreaData(xml);
                                        break;
                                    case "checkbox_1":
                                        checkBoxData[0] = new CPopupClickAreaData(xml);
                                        break;
                                    case "checkbox_2":
                                        checkBoxData[1] = new CPopupClickAreaData(xml);
                                        break;
                                    case "checkbox_3":
                                        checkBoxData[2] = new CPopupClickAreaData(xml);
                                        break;
                                    case "checkbox_4":
                                        checkBoxData[3] = new CPopupClickAreaData(xml);
                                        break;
                                    case "checkbox_5":
                                        checkBoxData[4] = new CPopupClickAreaData(xml);
                                        break;
                                }
                }
            }
            catch (Exception exc)
            {
                // typeof is used because this method is static and has no instance on which to
                // call GetType.
                CLog.logError(typeof(CAlphaPopupBase).FullName, exc);
            }
        }

        /// <summary>
        /// Must come before show and clear, because it sets the canvas and input list they use.
        /// Nothing is added to _displayCanvas here; show does that. The input list is parented to
        /// this popup, so its fields are drawn on the popup itself.
        /// </summary>
        public void run(Canvas _displayCanvas)
        {
            //set display canvas
            displayCanvas = _displayCanvas;
            //set position
            try
            {
                // WPF rejects a negative size by throwing; the empty catch leaves that dimension
                // unset and lets setup continue.
                this.Width = myWidth;
            }
            catch { }
            try
            {
                this.Height = myHeight;
            }
            catch { }
            // Position is set through Canvas attached properties, so it takes effect once the
            // popup is a child of a Canvas such as the display canvas.
            this.SetValue(Canvas.TopProperty, (double)myTop);
            this.SetValue(Canvas.LeftProperty, (double)myLeft);
            //background
            this.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));
            // The fully transparent brush set just before makes the whole popup area hit-testable
            // for mouse events, unlike a null background.
            bgIcon = CIconVector.create(myBgIcon, myWidth, myHeight, this);
            //create input list
            myInputList = new CAlphaInputList(this);
            //set mouse event handler
            this.MouseLeftButtonDown += new MouseButtonEventHandler(this_MouseLeftButtonDown);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(this_MouseLeftButtonUp);
            this.MouseLeave += new MouseEventHandler(this_MouseLeave);
        }

        /// <summary>
        /// Does nothing until run has set the display canvas. A second show without a hide makes
        /// Children.Add throw because the popup already has that parent; the error is logged and
        /// the popup's visibility is not changed.
        /// </summary>
        public void show()
        {
            try
            {
                if (displayCanvas != null)
                {
                    displayCanvas.Children.Add(this);
                    this.Visibility = Visibility.Visible;
                    // Only fields that already exist at this point can receive focus; on an empty
                    // list nothing is focused.
                    myInputList.setFocus();
                }
            }
            catch (Exception exc)
            {
                CLog.logError(this.GetType().FullName, exc);
            }
        }

        /// <summary>
        /// Visibility is hidden first. The Contains check lets hide run on a popup that is not on
        /// the canvas, in which case it only changes visibility.
        /// </summary>
        public void hide()
        {
            try
            {
                this.Visibility = Visibility.Hidden;
                if (displayCanvas != null && displayCanvas.Children.Contains(this))
                {
                    displayCanvas.Children.Remove(this);
                }
            }
            catch (Exception exc)
            {
                CLog.logError(this.GetType().FullName, exc);
            }
        }

        /// <summary>
        /// Lets subclasses release the popup: it takes the popup off the canvas, clears the icon
        /// and the input list, and unhooks the handlers. Afterwards the input list's inner list is
        /// null.
        /// </summary>
        protected void clear()
        {
            try
            {
                if (displayCanvas != null && displayCanvas.Children.Contains(this))
                {
                    displayCanvas.Children.Remove(this);
                }
                if (bgIcon != null)
                {
                    bgIcon.clear();
                    bgIcon = null;
                }
                myInputList.clear();
                //remove mouse event handler
                this.MouseLeftButtonDown -= new MouseButtonEventHandler(this_MouseLeftButtonDown);
                // Removing with fresh delegate instances works because delegates with the same
                // target and method compare equal.
                this.MouseLeftButtonUp -= new MouseButtonEventHandler(this_MouseLeftButtonUp);
                this.MouseLeave -= new MouseEventHandler(this_MouseLeave);
            }
            catch (Exception exc)
            {
                CLog.logError(this.GetType().FullName, exc);
            }
        }

        #region -- mouse event handler --
        private void this_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
        }

        private void this_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
        }

        private void this_MouseLeave(object sender, EventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// The base class ignores keys; subclasses override these to react.
        /// </summary>
        public virtual void onKeyDown(int _key, bool _isPrimary)
        {
        }

        public virtual void onKeyUp(int _key, bool _isPrimary)
        {
        }
    }

    #endregion
}
