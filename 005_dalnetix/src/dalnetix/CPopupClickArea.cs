/*
 * Defines a clickable popup button. CPopupClickAreaData reads an element's attributes and its text
 * and text_ext children as strings, and CPopupClickArea parses these into layout, icons and
 * labels, usually through create, which also runs it on a parent canvas. The button has a primary
 * and a secondary state, each with a normal and a pressed icon, and switches icons, label text and
 * label colour between them. A press and release on it report its key and state to the owning
 * IPopupBase through onKeyDown and onKeyUp; this is how CMessageBox gets OK and escape clicks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Xml;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;

namespace dalnetix
{
    public class CPopupClickAreaData
    {
        internal string myKey;
        internal string myLeft;
        internal string myTop;
        internal string myWidth;
        internal string myHeight;
        internal string myUpIconName;
        internal string myDownIconName;
        internal string mySecIconName;
        internal string mySecDownIconName;

        internal string myPrimeText;
        internal string mySecText;
        internal string myColor;
        internal string mySecColor;

        internal CTextData myTextData;
        internal CTextData myExtTextData;

        /// <summary>
        /// Expects the reader on the element's start tag. ReadSubtree limits reading to that
        /// element, and once the subtree reader is disposed the outer reader stands at the
        /// element's end, so the caller's loop continues after it.
        /// </summary>
        public CPopupClickAreaData(XmlReader reader)
        {
            loadXmlData(reader);
        }

        private void loadXmlData(XmlReader reader)
        {
            using (XmlReader _subReader = reader.ReadSubtree())
            {
                _subReader.MoveToContent();
                if (_subReader.HasAttributes)
                {
                    myKey = _subReader.GetAttribute("key");
                    myLeft = _subReader.GetAttribute("left");
                    myTop = _subReader.GetAttribute("top");
                    myWidth = _subReader.GetAttribute("width");
                    myHeight = _subReader.GetAttribute("height");
                    myUpIconName = _subReader.GetAttribute("up_ico");
                    myDownIconName = _subReader.GetAttribute("down_ico");
                    mySecIconName = _subReader.GetAttribute("sec_ico");
                    mySecDownIconName = _subReader.GetAttribute("sec_down_ico");
                }
                if (!_subReader.IsEmptyElement)
                {
                    while (_subReader.Read())
                    {
                        switch (_subReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (_subReader.Name)
                                {
                                    // Label text, secondary text and both colours come from
                                    // attributes of the text child; the same child is also passed
                                    // to CTextData for the label's own data.
                                    case "text":
                                        myPrimeText = _subReader.GetAttribute("text");
                                        mySecText = _subReader.GetAttribute("sec_text");
                                        myColor = _subReader.GetAttribute("color");
                                        mySecColor = _subReader.GetAttribute("sec_color");
                                        myTextData = new CTextData(_subReader);
                                        break;
                                    case "text_ext":
                                        myExtTextData = new CTextData(_subReader);
                                        break;
                                    default:
                                        break;
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
        }
    }
    public class CPopupClickArea : Canvas
    {
        //#region member variables
        int myKey;
        int myLeft;
        int myTop;
        int myWidth;
        int myHeight;
        string myUpIconName;
        string myDownIconName;
        string mySecIconName;
        string mySecDownIconName;

        IPopupBase popupParent;
        CIconVector upIcon;
        CIconVector downIcon;
        CIconVector secIcon;
        CIconVector secDownIcon;
        /// <summary>
        /// True from a press on this area until release or leaving it; a release counts as a click
        /// only while it is true.
        /// </summary>
        bool myIsDown;

        /// <summary>
        /// Secondary state, reported to the parent as not primary.
        /// </summary>
        bool myIsSecondary;

        System.Windows.Controls.Canvas myParent;
        //#region member variables (text)
        CText myText;
        CTextData myTextData;
        CText myExtText;
        CTextData myExtTextData;

        string myPrimeText;
        string mySecText;

        /// <summary>
        /// Set only when the XML gave a colour, so a state switch leaves the label colour unchanged
        /// instead of forcing the default black.
        /// </summary>
        bool hasPrimeColor = false;
        bool hasSecColor = false;

        internal bool _isInputText
        {
            set
            {
                if (myText != null)
                {
                    myText._isInputText = value;
                }
            }
        }

        public bool shouldTranslate = true;

        private Color myPrimeColor = Color.FromRgb(0, 0, 0);
        private Color mySecColor = Color.FromRgb(0, 0, 0);
        //#endregion
        //#region factory methods
        public static CPopupClickArea create(IPopupBase _base, CPopupClickAreaData _data, Canvas _parent, int _key)
        {
            if (_data != null)
            {
                CPopupClickArea _item = new CPopupClickArea(_base, _data);
                _item._key = _key;
                _item.run(_parent);

                return _item;
            }
            else
            {
                return null;
            }
        }
        public static CPopupClickArea create(IPopupBase _base, CPopupClickAreaData _data, Canvas _parent, int _key, string _text)
        {
            if (_data != null)
            {
                CPopupClickArea _item = new CPopupClickArea(_base, _data);
                _item._key = _key;
                _item.run(_parent);
                // Set after run so the label exists; this overwrites both the primary and
                // secondary text, so later state switches keep this text.
                _item._text = _text;

                return _item;
            }
            else
            {
                return null;
            }
        }
        //#endregion
        //#region constructors
        public CPopupClickArea(IPopupBase _popupParent, CPopupClickAreaData _clickData)
        {
            popupParent = _popupParent;
            loadData(_clickData);
        }
        //#endregion
        //#region public properties
        public bool _visible
        {
            // False sets Hidden; the getter counts only Visible as true.
            get
            {
                return (this.Visibility == Visibility.Visible ? true : false);
            }
            set
            {
                if (value == true)
                {
                    this.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Visibility = Visibility.Hidden;
                }
            }
        }
        public int _key
        {
            get { return myKey; }
            set { myKey = value; }
        }
        public bool _secState
        {
            get { return myIsSecondary; }
            set { setSecState(value); }
        }
        /// <summary>
        /// Both state texts get the value, so the label no longer changes with the state;
        /// shouldTranslate is handed to the label first so it applies to this value.
        /// </summary>
        public string _text
        {
            set
            {
                myPrimeText = value;
                mySecText = value;

                if (myText != null)
                {
                    myText.shouldTranslate = shouldTranslate;
                    myText._text = value;
                }
            }
        }
        public string _extText
        {
            set
            {
                if (myExtText != null)
                {
                    myExtText._text = value;
                }
            }
        }
        public int _align
        {
            set
            {
                if (myText != null)
                {
                    myText._align = value;
                }
            }
        }
        //#endregion
        //#region public methods
        public void run(Canvas _parent)
        {
            // The parent is kept so clear can remove the area; icons and texts exist only after
            // this, so properties such as _text reach the label only afterwards.
            myParent = _parent;
            run();
            myParent.Children.Add(this);
        }

        private void run()
        {
            // Each icon is created only when its name was given, so any of the four may be null
            // and later uses check for that; only the primary up icon starts visible.
            if (myUpIconName != null)
            {
                upIcon = CIconVector.create(myUpIconName, myWidth, myHeight, this);
                upIcon.Visibility = Visibility.Visible;
            }

            if (myDownIconName != null)
            {
                downIcon = CIconVector.create(myDownIconName, myWidth, myHeight, this);
                downIcon.Visibility = Visibility.Collapsed;
            }

            if (mySecIconName != null)
            {
                secIcon = CIconVector.create(mySecIconName, myWidth, myHeight, this);
                secIcon.Visibility = Visibility.Collapsed;
            }

            if (mySecDownIconName != null)
            {
                secDownIcon = CIconVector.create(mySecDownIconName, myWidth, myHeight, this);
                secDownIcon.Visibility = Visibility.Collapsed;
            }

            myText = CText.create(myTextData, this);
            myExtText = CText.create(myExtTextData, this);
            this.Width = myWidth;
            this.Height = myHeight;
            this.SetValue(Canvas.LeftProperty, (double)myLeft);
            this.SetValue(Canvas.TopProperty, (double)myTop);
            // A transparent brush rather than none lets the whole area receive mouse events, not
            // only the drawn icons.
            this.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

            this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this_MouseLeftButtonDown);
            this.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this_MouseLeftButtonUp);
            this.MouseLeave += new MouseEventHandler(this_MouseLeave);
        }

        public void clear()
        {
            if (myText != null)
            {
                myText.clear();
                myText = null;
            }

            if (myExtText != null)
            {
                myExtText.clear();
                myExtText = null;
            }

            if (upIcon != null)
            {
                upIcon.clear();
                upIcon = null;
            }

            if (downIcon != null)
            {
                downIcon.clear();
                downIcon = null;
            }

            if (secIcon != null)
            {
                secIcon.clear();
                secIcon = null;
            }

            if (secDownIcon != null)
            {
                secDownIcon.clear();
                secDownIcon = null;
            }

            // A new delegate for the same instance method compares equal to the one added in run,
            // so these lines detach the handlers.
            this.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(this_MouseLeftButtonDown);
            this.MouseLeftButtonUp -= new System.Windows.Input.MouseButtonEventHandler(this_MouseLeftButtonUp);
            this.MouseLeave -= new MouseEventHandler(this_MouseLeave);

            if (myParent != null)
            {
                myParent.Children.Remove(this);
                myParent = null;
            }
        }

        private void setSecState(bool _isSecondary)
        {
            // Only a real change acts. Text and colour switch only where the new state has a
            // value, and the other state's icons are hidden. calcDownIcon then chooses normal or
            // pressed, so a button held during the switch shows the new state's pressed icon.
            if (myIsSecondary != _isSecondary)
            {
                myIsSecondary = _isSecondary;
                if (_isSecondary)
                {
                    if (myText != null)
                    {
                        if (mySecText != null)
                        {
                            myText._text = mySecText;
                        }
                        if (hasSecColor)
                        {
                            myText._fontColor = mySecColor;
                        }
                    }
                    if (upIcon != null)
                    {
                        upIcon.Visibility = Visibility.Hidden;
                    }
                    if (downIcon != null)
                    {
                        downIcon.Visibility = Visibility.Hidden;
                    }
                    if (secIcon != null)
                    {
                        secIcon.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    if (myText != null)
                    {
                        if (myPrimeText != null)
                        {
                            myText._text = myPrimeText;
                        }
                        if (hasPrimeColor)
                        {
                            myText._fontColor = myPrimeColor;
                        }
                    }
                    if (secIcon != null)
                    {
                        secIcon.Visibility = Visibility.Hidden;
                    }
                    if (secDownIcon != null)
                    {
                        secDownIcon.Visibility = Visibility.Hidden;
                    }
                    if (upIcon != null)
                    {
                        upIcon.Visibility = Visibility.Visible;
                    }
                }
                calcDownIcon();
            }
        }
        //#endregion
        //#region private methods
        private void loadData(CPopupClickAreaData _data)
        {
            try
            {
                // An empty or missing key leaves 0. A missing or bad position or size makes
                // int.Parse throw, and the error is logged. Icon names, texts and colours after it
                // then stay null, so run creates no icons.
                if (_data.myKey != null && _data.myKey.Length > 0)
                {
                    myKey = int.Parse(_data.myKey);
                }
                myLeft = int.Parse(_data.myLeft);
                myTop = int.Parse(_data.myTop);
                myWidth = int.Parse(_data.myWidth);
                myHeight = int.Parse(_data.myHeight);
                myUpIconName = _data.myUpIconName;
                myDownIconName = _data.myDownIconName;
                mySecIconName = _data.mySecIconName;
                mySecDownIconName = _data.mySecDownIconName;

                myTextData = _data.myTextData;
                myExtTextData = _data.myExtTextData;
                myPrimeText = _data.myPrimeText;
                mySecText = _data.mySecText;

                if (_data.myColor != null)
                {
                    myPrimeColor = CTools.String2Color(_data.myColor);
                    hasPrimeColor = true;
                }
                if (_data.mySecColor != null)
                {
                    mySecColor = CTools.String2Color(_data.mySecColor);
                    hasSecColor = true;
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }
        //#endregion
        //#region event methods
        private void this_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            // isPrimary is the inverse of the secondary state, letting an owner such as
            // CMessageBox ignore clicks on a button in secondary state.
            myIsDown = true;
            popupParent.onKeyDown(myKey, !myIsSecondary);
            calcDownIcon();
        }
        private void this_MouseLeave(object sender, EventArgs e)
        {
            // Leaving while pressed cancels the press: the normal icon returns and no release is
            // reported.
            if (myIsDown == true)
            {
                myIsDown = false;
                calcDownIcon();
            }
        }
        private void this_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            if (myIsDown == true)
            {
                // The icon is reset before the parent is notified, so the owner's handler runs
                // with the button already shown released.
                myIsDown = false;
                calcDownIcon();
                popupParent.onKeyUp(myKey, !myIsSecondary);
            }
        }

        /// <summary>
        /// Shows the pressed or normal icon of the current state; the pressed icon replaces the
        /// normal one only if it exists, otherwise the normal one stays while pressed. The other
        /// state's icons are left to setSecState.
        /// </summary>
        private void calcDownIcon()
        {
            if (myIsSecondary)
            {
                if (myIsDown)
                {
                    if (secDownIcon != null)
                    {
                        if (secIcon != null)
                        {
                            secIcon.Visibility = Visibility.Hidden;
                        }
                        secDownIcon.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    if (secIcon != null)
                    {
                        secIcon.Visibility = Visibility.Visible;
                    }
                    if (secDownIcon != null)
                    {
                        secDownIcon.Visibility = Visibility.Hidden;
                    }
                }
            }
            else
            {
                if (myIsDown)
                {
                    if (downIcon != null)
                    {
                        if (upIcon != null)
                        {
                            upIcon.Visibility = Visibility.Hidden;
                        }
                        downIcon.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    if (upIcon != null)
                    {
                        upIcon.Visibility = Visibility.Visible;
                    }
                    if (downIcon != null)
                    {
                        downIcon.Visibility = Visibility.Hidden;
                    }
                }
            }
        }
        //#endregion
    }
}
