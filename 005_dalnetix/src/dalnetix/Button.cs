/*
 * Reads a button's position, size, icon names and text colors from an XML element into
 * CButtonData, and CButton builds a transparent Canvas from that data with up, down and inactive
 * vector icons and an optional text. A button is constructed with its data, then one of the run
 * overloads (or a static create wrapper) stores the callbacks, adds it to a parent canvas, creates
 * the visuals and hooks the mouse. Pressing shows the down icon and, when repeat or long click is
 * enabled, arms a DispatcherTimer whose ticks fire repeated short clicks or a single long click.
 * Releasing fires a short click only if the timer has not already fired during that press. clear
 * undoes run and drops the data.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;

namespace dalnetix
{
    /// <summary>
    /// Layout values are kept as strings defaulting to "0", so CButton.loadData can int.Parse them
    /// even when the XML leaves an attribute out. Each icon data object is only created when its
    /// attribute is non-empty, and a null icon data means that state has no icon.
    /// </summary>
    public class CButtonData
    {
        internal string myLeft = "0";
        internal string myTop = "0";
        internal string myWidth = "0";
        internal string myHeight = "0";
        
        internal Color txtColorActive = Colors.White;
        internal Color txtColorInactive = Colors.White;

        internal CIconVectorData iconUpData = null;
        internal CTextData textData = null;
        internal CIconVectorData iconDownData = null;
        internal CIconVectorData iconInactiveData = null;
        
        /// <summary>
        /// Expects the reader to be positioned on the button element; when it returns, the reader
        /// is on that element's end tag, or still on the element if it was empty.
        /// </summary>
        public CButtonData (XmlReader _xml)
        {
            loadXmlData(_xml);
        }

        /// <summary>
        /// Write-only: a null or empty value leaves any existing up icon data untouched, otherwise
        /// it is replaced by a new object. The down and inactive setters below follow the same
        /// rule.
        /// </summary>
        public string _upIcon
        {
            set
            {
                if (value != null && value.Length > 0)
                {
                    iconUpData = new CIconVectorData();
                    iconUpData._icon = value;
                }
            }
        }

        public string _downIcon
        {
            set
            {
                if (value != null && value.Length > 0)
                {
                    iconDownData = new CIconVectorData();
                    iconDownData._icon = value;
                }
            }
        }

        public string _inactiveIcon
        {
            set
            {
                if (value != null && value.Length > 0)
                {
                    iconInactiveData = new CIconVectorData();
                    iconInactiveData._icon = value;
                }
            }
        }

        private void loadXmlData (XmlReader _xml)
        {
            // The ?? keeps the "0" default only when the attribute is absent; an attribute that is
            // present replaces it even if its value is empty.
            myLeft = _xml.GetAttribute("left") ?? myLeft;
            myTop = _xml.GetAttribute("top") ?? myTop;
            myWidth = _xml.GetAttribute("width") ?? myWidth;
            myHeight = _xml.GetAttribute("height") ?? myHeight;

            String ico = _xml.GetAttribute("ico_up");
            if (ico != null && ico.Length > 0)
            {
                iconUpData = new CIconVectorData();
                iconUpData._icon = ico;
            }

            ico = _xml.GetAttribute("ico_down");
            if (ico != null && ico.Length > 0)
            {
                iconDownData = new CIconVectorData();
                iconDownData._icon = ico;
            }

            ico = _xml.GetAttribute("ico_inactive");
            if (ico != null && ico.Length > 0)
            {
                iconInactiveData = new CIconVectorData();
                iconInactiveData._icon = ico;
            }

            // An empty element has no children and no end tag, so reading on would start consuming
            // the siblings that follow the button.
            if (_xml.IsEmptyElement)
                return;

            // The element name is kept so the loop stops at this element's own end tag and leaves
            // the reader there for the caller.
            string attributeName = _xml.Name;
            while (_xml.Read ()) 
            {
                if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == attributeName)
                    break;

                if (_xml.NodeType != XmlNodeType.Element)
                    continue;

                switch (_xml.Name)
                {
                    // Only btn_text children are used; any other child element is skipped by the
                    // switch.
                    case "btn_text":
                        
                        String txtColor = _xml.GetAttribute("color");
                        if (txtColor != null)
                        {
                            txtColorActive = CTools.String2Color(txtColor);
                        }

                        // This local shadows the field of the same name, which is why the
                        // assignments below go through this.
                        String txtColorInactive = _xml.GetAttribute("color_inactive");

                        if (txtColorInactive != null)
                        {
                            this.txtColorInactive = CTools.String2Color(txtColorInactive);
                        }
                        else
                        {
                            // With no color_inactive the inactive color copies the active one, so
                            // setBtnState sees equal colors and never changes the text color.
                            this.txtColorInactive = txtColorActive;
                        }

                        // CTextData reads the btn_text element itself from the current reader
                        // position.
                        textData = new CTextData(_xml);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Hit area and visuals of one button, built from CButtonData and placed on a parent Canvas by
    /// run.
    /// </summary>
    public class CButton : Canvas
    {
        /// <summary>
        /// The key variants pass back the int given at setup, so one handler can serve several
        /// buttons.
        /// </summary>
        public delegate void DelegateOnClickKey(int _key); // always primary key
        public delegate void DelegateOnClick();

        /// <summary>
        /// Plain and key callbacks are independent: if both are set for a click kind, both are
        /// invoked, key callback first.
        /// </summary>
        private DelegateOnClickKey onShortClickKey;
        private DelegateOnClick onShortClick;
        private int clickKeyShort;

        private DelegateOnClickKey onLongClickKey;
        private DelegateOnClick onLongClick;
        private int clickKeyLong;

        /// <summary>
        /// Each create overload returns null without building anything when _data is null.
        /// </summary>
        public static CButton create(CButtonData _data, Canvas _parent, DelegateOnClick _onClick)
        {
            if (_data != null)
            {
                CButton item = new CButton(_data);
                item.run(_parent, _onClick);
                return item;
            }

            return null;
        }

        public static CButton create(CButtonData _data, Canvas _parent, DelegateOnClickKey _onClick, int _key)
        {
            if (_data != null)
            {
                CButton item = new CButton(_data);
                item.run(_parent, _onClick, _key);
                return item;
            }

            return null;
        }

        /// <summary>
        /// canRepeat is only read when the button is pressed, so setting it after run still takes
        /// effect.
        /// </summary>
        public static CButton create(CButtonData _data, Canvas _parent, DelegateOnClickKey _onClick, int _key, bool _canRepeat)
        {
            if (_data != null)
            {
                CButton item = new CButton(_data);
                item.run(_parent, _onClick, _key);
                item.canRepeat = _canRepeat;
                return item;
            }

            return null;
        }

        /// <summary>
        /// hasLongClick is set here and again inside run, from the same condition.
        /// </summary>
        public static CButton create(CButtonData _data, Canvas _parent, DelegateOnClickKey _onShortClick, int _keyShort, DelegateOnClickKey _onLongClick, int _keyLong)
        {
            if (_data != null)
            {
                CButton item = new CButton(_data);
                item.hasLongClick = (_onLongClick != null);
                item.run(_parent, _onShortClick, _keyShort, _onLongClick, _keyLong);
                return item;
            }

            return null;
        }

        /// <summary>
        /// Integer copies of the parsed layout, filled by loadData.
        /// </summary>
        private int myLeft = 0;
        private int myTop = 0;
        private int myWidth = 0;
        private int myHeight = 0;

        private CButtonData myButtonData;

        /// <summary>
        /// isDown follows the pressed state shown on screen; isRepeating records that the timer
        /// already fired during the current press so the release does not fire another short click.
        /// </summary>
        protected bool isActive = true;
        protected bool isDown = false;
        private bool isRepeating = false;
        private bool canRepeat = false;
        private bool hasLongClick = false;

        private CIconVector iconUp;
        private CText btnText;
        private CIconVector iconDown;
        private CIconVector iconInactive;

        /// <summary>
        /// The first tick comes init_delay ms after the press; later ticks start at repeat_delay
        /// and dynamic_delay shrinks it per tick down to a floor of 100 ms.
        /// </summary>
        DispatcherTimer myRepeatTimer;
        int init_delay = 800;
        int repeat_delay = 300;
        int dynamic_delay = 0; 

        private Canvas myParent;

        public CButton(CButtonData _btnData)
        {
            // A fully transparent brush, rather than no background, makes the whole rectangle
            // receive mouse events, including areas with no icon.
            Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));
            loadData(_btnData);

            // The timer starts disabled and is only enabled by a press on a button with repeat or
            // long click.
            myRepeatTimer = new DispatcherTimer();
            myRepeatTimer.Tick += new EventHandler(onRepeatTimer);
            myRepeatTimer.IsEnabled = false;
        }

        /// <summary>
        /// On a parse error the error is logged and myButtonData stays unset, so run has no data to
        /// build from.
        /// </summary>
        private void loadData(CButtonData _data)
        {
            try
            {
                myLeft = int.Parse(_data.myLeft);
                myTop = int.Parse(_data.myTop);
                myWidth = int.Parse(_data.myWidth);
                myHeight = int.Parse(_data.myHeight);

                Width = myWidth;
                Height = myHeight;

                // Canvas.Left and Canvas.Top position the button relative to the parent Canvas it
                // is added to in run.
                SetValue(Canvas.LeftProperty, (double)myLeft);
                SetValue(Canvas.TopProperty, (double)myTop);

                myButtonData = _data;
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        /// <summary>
        /// Every run overload only stores its callbacks and flags, then continues in run(Canvas).
        /// </summary>
        public void run(Canvas _parent, DelegateOnClick _onClick)
        {
            onShortClick = _onClick;
            run(_parent);
        }

        public void run(Canvas _parent, DelegateOnClick _onClick, bool _canRepeat)
        {
            onShortClick = _onClick;
	        canRepeat = _canRepeat;
            run(_parent);
        }

        public void run(Canvas _parent, DelegateOnClick _onShortClick, DelegateOnClick _onLongClick)
        {
            onShortClick = _onShortClick;
            onLongClick = _onLongClick;
            hasLongClick = (_onLongClick != null);
            run(_parent);
        }

        public void run(Canvas _parent, DelegateOnClickKey _onClick, int _key)
        {
            onShortClickKey = _onClick;
            clickKeyShort = _key;
            run(_parent);
        }

        public void run(Canvas _parent, DelegateOnClickKey _onClick, int _key, bool _canRepeat)
        {
            onShortClickKey = _onClick;
            clickKeyShort = _key;
            canRepeat = _canRepeat;
            run(_parent);
        }

        public void run(Canvas _parent, DelegateOnClickKey _onShortClick, int _keyShort, DelegateOnClickKey _onLongClick, int _keyLong)
        {
            onShortClickKey = _onShortClick;
            clickKeyShort = _keyShort;

            onLongClickKey = _onLongClick;
            clickKeyLong = _keyLong;
            hasLongClick = (_onLongClick != null);

            run(_parent);
        }

        /// <summary>
        /// Adding to the parent is outside the try, so an error there reaches the caller, while
        /// errors while building the visuals are only logged.
        /// </summary>
        protected void run(Canvas _parent)
        {
            myParent = _parent;
            myParent.Children.Add(this);

            try
            {
                // All icons start collapsed; setBtnState below then makes exactly one of them
                // visible for the current state, so the icons must exist before it runs.
                iconUp = CIconVector.create(myButtonData.iconUpData, this);
                
                if (iconUp != null)
                {
                    iconUp.Visibility = Visibility.Collapsed;
                }

                iconDown = CIconVector.create(myButtonData.iconDownData, this);
                
                if (iconDown != null)
                {
                    iconDown.Visibility = Visibility.Collapsed;
                }

                iconInactive = CIconVector.create(myButtonData.iconInactiveData, this);

                if (iconInactive != null)
                {
                    iconInactive.Visibility = Visibility.Collapsed;
                }

                btnText = CText.create(myButtonData.textData, this);

                setBtnState();
                // Handlers are attached last, after the visuals exist, since every handler calls
                // setBtnState.
                RegisterMouseEventHandlers();
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        /// <summary>
        /// Virtual so a subclass can wire input differently; clear removes these four handlers.
        /// </summary>
        protected virtual void RegisterMouseEventHandlers()
        {
            MouseLeftButtonDown += new MouseButtonEventHandler(btn_MouseLeftButtonDown);
            MouseLeftButtonUp += new MouseButtonEventHandler(btn_MouseLeftButtonUp);

			MouseLeave += new MouseEventHandler(btn_MouseLeave);
			MouseEnter += new MouseEventHandler(btn_MouseEnter);
        }

        /// <summary>
        /// Reverses run: stops the timer, detaches handlers, clears the child visuals and removes
        /// the button from its parent.
        /// </summary>
        public virtual void clear()
        {
            try
            {
                myRepeatTimer.Stop();
                // The mouse handlers test myRepeatTimer for null, so after clear they no longer
                // touch the timer.
                myRepeatTimer = null;

                // Removing a freshly created delegate works because delegate equality compares
                // target and method, not instance.
                MouseLeftButtonDown -= new MouseButtonEventHandler(btn_MouseLeftButtonDown);
                MouseLeftButtonUp -= new MouseButtonEventHandler(btn_MouseLeftButtonUp);
                MouseLeave -= new MouseEventHandler(btn_MouseLeave);
                MouseEnter -= new MouseEventHandler(btn_MouseEnter);

                if (iconUp != null)
                {
                    iconUp.clear();
                    iconUp = null;
                }
                if (iconDown != null)
                {
                    iconDown.clear();
                    iconDown = null;
                }
                if (iconInactive != null)
                {
                    iconInactive.clear();
                    iconInactive = null;
                }
                if (btnText != null)
                {
                    btnText.clear();
                    btnText = null;
                }
                if (myParent != null)
                {
                    myParent.Children.Remove(this);
                    myParent = null;
                }

                myButtonData = null;
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        /// <summary>
        /// Invokes the key callback with clickKeyShort, then the plain callback; either may be
        /// null.
        /// </summary>
        private void clickShort()
        {
            if (onShortClickKey != null)
            {
                onShortClickKey(clickKeyShort);
            }
            if (onShortClick != null)
            {
                onShortClick();
            }
        }

        private void clickLong()
        {
            if (onLongClickKey != null)
            {
                onLongClickKey(clickKeyLong);
            }
            if (onLongClick != null)
            {
                onLongClick();
            }
        }

        /// <summary>
        /// Each tick first sets the interval for the next tick from dynamic_delay. Example: first
        /// tick at 800 ms, next after 300 ms, then 280, 260 and so on down to 100 ms, where it
        /// stays. Ticks while the button is not down do nothing.
        /// </summary>
        private void onRepeatTimer(Object sender, EventArgs e)
        {
            myRepeatTimer.Interval = new TimeSpan(0, 0, 0, 0, dynamic_delay);
            // With a long click configured there is no repetition: one tick fires clickLong and
            // turns the timer off.
            if (isDown && hasLongClick)
            {
                // long click: once after init_delay, no short click on release
                myRepeatTimer.IsEnabled = false;
                isRepeating = true;
                clickLong();
            }
            else if (isDown)
            {
                // Shortens the next interval by 20 ms; the clamp keeps it at 100 ms once it
                // reaches or passes that value.
                dynamic_delay -= 20;
                if (dynamic_delay <= 100)
                    dynamic_delay = 100;

                isRepeating = true;
                clickShort();
            }
        }

        /// <summary>
        /// Leaving shows the up state again; isDown becomes false, so a later release fires no
        /// click unless the pointer re-enters first.
        /// </summary>
        private void btn_MouseLeave(object sender, MouseEventArgs args)
        {
            try
            {
                if (isDown)
                {
                    isDown = false;
                    setBtnState();
                }
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        /// <summary>
        /// Fires the short click only for a press that started or re-entered on this button, and
        /// only if no tick has already clicked.
        /// </summary>
        private void btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs args)
        {
            try
            {
                // Marking the routed event handled keeps it from bubbling further to parent
                // elements.
                args.Handled = true;
                if (isDown)
                {
                    isDown = false;
                    setBtnState();
                    if (myRepeatTimer != null)
                    {
                        myRepeatTimer.IsEnabled = false;
                    }
                    if (!isRepeating)
                        clickShort();
                }
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        /// <summary>
        /// An inactive button ignores presses entirely: no down icon, no timer, no click on
        /// release.
        /// </summary>
        private void btn_MouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            try
            {
                args.Handled = true;
                if (isActive)
                {
                    // Reset per press so a previous press's repetition does not suppress this
                    // press's click.
                    isRepeating = false;
                    isDown = true;
                    setBtnState();

                    if (myRepeatTimer != null)
                    {
                        dynamic_delay = repeat_delay;
                        myRepeatTimer.Interval = new TimeSpan(0, 0, 0, 0, init_delay);
                        // The timer only runs if repeat or long click is wanted; otherwise the
                        // click comes solely from the release.
                        myRepeatTimer.IsEnabled = canRepeat || hasLongClick;
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }
		
		/// <summary>
		/// Re-entering with the left button held shows the down state again but does not restart
		/// the timer, so releasing then fires a short click if no tick has clicked.
		/// </summary>
		private void btn_MouseEnter(object sender, MouseEventArgs args)
        {
            try
            {
                args.Handled = true;
                if (isActive && args.LeftButton == MouseButtonState.Pressed)
                {
                    isDown = true;
                    setBtnState();
                }
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        /// <summary>
        /// Hides every icon, then shows one: the down icon when active and pressed, the up icon
        /// when active otherwise or when no down icon exists, and the inactive icon, or else the up
        /// icon, when inactive.
        /// </summary>
        protected void setBtnState()
        {
            try
            {
                if (iconUp != null)
                {
                    iconUp.Visibility = Visibility.Hidden;
                }

                if (iconDown != null)
                {
                    iconDown.Visibility = Visibility.Hidden;
                }

                if (iconInactive != null)
                {
                    iconInactive.Visibility = Visibility.Hidden;
                }

                if (isActive)
                {
                    if (isDown && iconDown != null)
                    {
                        iconDown.Visibility = Visibility.Visible;
                    }
                    else if (iconUp != null)
                    {
                        iconUp.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    if (iconInactive != null)
                    {
                        iconInactive.Visibility = Visibility.Visible;
                    }
                    else if (iconUp != null)
                    {
                        iconUp.Visibility = Visibility.Visible;
                    }
                }

                if (btnText != null)
                {
                    // When both colors are equal the text's own color is left alone, which is the
                    // case when the XML gave no color_inactive.
                    if (myButtonData.txtColorActive != myButtonData.txtColorInactive)
                    {
                        if (isActive == true)
                        {
                            btnText._fontColor = myButtonData.txtColorActive;
                        }
                        else
                        {
                            btnText._fontColor = myButtonData.txtColorInactive;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        #region PublicProperty

        /// <summary>
        /// Icon and DownIcon forward to the up and down icon objects, so the button must have those
        /// icons.
        /// </summary>
        public string Icon
        {
            get
            {
                return GetIcon();
            }
            set
            {
                SetIcon(value);
            }
        }

        public string DownIcon
        {
            get
            {
                return GetDownIcon();
            }
            set
            {
                SetDownIcon(value);
            }
        }

        /// <summary>
        /// false uses Hidden, which keeps the button's layout space; the getter is true only for
        /// Visible.
        /// </summary>
        public bool _visible
        {
            get
            {
                return (Visibility == Visibility.Visible);
            }
            set
            {
                if (value == true)
                    Visibility = Visibility.Visible;
                else
                    Visibility = Visibility.Hidden;
            }
        }


        /// <summary>
        /// Redraws only when the value really changes, switching icons and text color through
        /// setBtnState.
        /// </summary>
        public bool _active
        {
            get
            {
                return isActive;
            }
            set
            {
                try
                {
                    if (isActive != value)
                    {
                        isActive = value;
                        setBtnState();
                    }
                }
                catch (Exception e)
                {
                    CLog.logError(GetType().FullName, e);
                }
            }
        }

        /// <summary>
        /// Returns null when the button has no text element, and a set is then ignored.
        /// </summary>
        public string _text
        {
            get
            {
                if (btnText != null)
                {
                    return btnText._text;
                }
                return null;
            }
            set
            {
                if (btnText != null)
                {
                    btnText._text = value;
                }
            }
        }

        private string GetIcon()
        {
            return iconUp._icon;
        }

        private void SetIcon(string value)
        {
            iconUp._icon = value;
        }

        private string GetDownIcon()
        {
            return iconDown._icon;
        }

        private void SetDownIcon(string value)
        {
            iconDown._icon = value;
        }

        #endregion

        /// <summary>
        /// Pieces of the file names built by SetIcons.
        /// </summary>
        private const string IconDownSuffix = "down";
        private const string IconInactiveSuffix = "inactive";
        private const string SuffixSeparator = "_";
		private const String IconExtension = ".xaml";

        /// <summary>
        /// Example: "play" gives "play.xaml", "play_down.xaml" and "play_inactive.xaml". All three
        /// icons must exist, and their visibility is not recalculated here.
        /// </summary>
        public void SetIcons(String name)
        {
            iconUp._icon = name + IconExtension;
            iconDown._icon = name + SuffixSeparator + IconDownSuffix + IconExtension;
            iconInactive._icon = name + SuffixSeparator + IconInactiveSuffix + IconExtension;

        }
    }
}
