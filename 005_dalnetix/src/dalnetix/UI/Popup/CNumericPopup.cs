/*
 * Implements a numeric keypad popup. NumberProxy holds the typed number as text and enforces digit
 * count, range and decimal places, Data reads the key areas and display from XML, and the popup
 * wires key presses to the proxy. Each key press goes through onKeyUp to a helper that changes
 * Number and redraws the display, while Number's change callback, onNumberChange, flags the OK,
 * clear and backspace areas. The code treats area positions 10 to 14, taken from XML order, as
 * sign, separator, clear, backspace and a mask-mode area, and three static instances come preset
 * for general numbers, masked PIN entry and visible PIN entry.
 */
using dalnetix.UI.Extension;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace dalnetix.UI.Popup
{
    public class CNumericPopup : CPopup
    {
        /// <summary>
        /// Keeps the editable number as a string, together with the state the keys need: whether a
        /// separator was typed, how many decimals follow it, and whether the next digit replaces
        /// the text.
        /// </summary>
        public class NumberProxy
        {
            #region Constants

            private const byte capacity = 8;

            #endregion

            #region Variables

            /// <summary>
            /// Taken from the culture that is current when the type is first used; NumberFormat
            /// replaces them per instance.
            /// </summary>
            private static string defaultDecimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

            private static string defaultGroupSeparator = NumberFormatInfo.CurrentInfo.NumberGroupSeparator;

            private StringBuilder literal;

            /// <summary>
            /// Allowed decimal places; Reset sets it to 255, which in effect allows any number of
            /// them.
            /// </summary>
            private byte scale;

            private Action<bool> onChange;

            private StringBuilder formatBuilder;

            private StringBuilder maskBuilder;

            private string format;

            private string unit;

            private double maximum;

            private double minimum;

            private int decimals;

            /// <summary>
            /// Length of the text of maximum; IsComplete and the leading-zero input path compare
            /// the literal's length with it.
            /// </summary>
            private int maximumDigits;

            private int minimumDigits;

            private bool isDecimal;
            /// <summary>
            /// True right after Clear, or when the text becomes empty in placeholder mode; the next
            /// digit then replaces the text instead of being appended.
            /// </summary>
            private bool isFirstInput;
            private bool maskMode;
            /// <summary>
            /// When false, an empty number shows a placeholder 0 that the first digit replaces;
            /// when true, zeros are kept as typed, as a PIN needs.
            /// </summary>
            private bool useLeadingZero;

            private string decimalSeparator = defaultDecimalSeparator;

            private string groupSeparator = defaultGroupSeparator;

            private NumberFormatInfo numberFormatInfo = NumberFormatInfo.CurrentInfo;

            #endregion

            #region Properties

            public string Literal
            {
                get
                {
                    return literal.ToString();
                }
                // Clear runs first and raises onChange while the text is still empty. The new text
                // is appended afterwards with no second notification, and a null value leaves the
                // text empty.
                set
                {
                    Clear();
                    literal.Append(value);
                }
            }

            public double Value
            {
                get
                {
                    // An empty text or a lone minus sign is not yet a number, so NaN is returned
                    // instead of calling Parse.
                    if (literal.Length <= 0 || Literal == "-")
                        return double.NaN;
                    return double.Parse(Literal, numberFormatInfo);
                }
                set
                {
                    Clear();
                    // The text uses the Precision format, but decimals counts the value's own
                    // digits: 3.5 with Precision 2 becomes the text 3.50 while decimals is 1.
                    this.Literal = value.ToString(format, numberFormatInfo);
                    decimals = GetScale(value);
                    isDecimal = decimals > 0;
                }
            }

            public double Maximum
            {
                get
                {
                    return maximum;
                }
                set
                {
                    maximum = value;
                    // The digit count is the length of the bound's default text, so 9999 gives 4.
                    maximumDigits = maximum.ToString().Length;
                }
            }
            public double Minimum
            {
                get
                {
                    return minimum;
                }
                set
                {
                    minimum = value;
                    minimumDigits = minimum.ToString().Length;
                }
            }
            /// <summary>
            /// Turns a digit count into an all-nines maximum: 4 gives 9999 and so maximumDigits 4.
            /// Zero or negative lengths change nothing.
            /// </summary>
            public int Length
            {
                set
                {
                    if (value > 0)
                    {
                        double maximum = 9;
                        for (int index = 1; index < value; index++)
                            maximum = maximum * 10 + 9;
                        Maximum = maximum;
                    }
                }
            }
            /// <summary>
            /// Builds the format used by the Value setter: 2 gives 0.00 and 0 gives 0.
            /// </summary>
            public byte Precision
            {
                set
                {
                    scale = value;
                    if (value > 0)
                    {
                        formatBuilder.Length = 0;
                        formatBuilder.Append("0.");

                        for (int index = 0; index < value; index++)
                            formatBuilder.Append("0");
                    }
                    else
                    {
                        formatBuilder.Length = 0;
                        formatBuilder.Append("0");
                    }
                    format = formatBuilder.ToString();
                }
                get
                {
                    return scale;
                }
            }
            public NumberFormatInfo NumberFormat
            {
                get
                {
                    return numberFormatInfo;
                }
                set
                {
                    // Keeps the separators in step with the format, so the separator key and the
                    // digit bookkeeping use the same character as parsing.
                    numberFormatInfo = value;
                    decimalSeparator = value.NumberDecimalSeparator;
                    groupSeparator = value.NumberGroupSeparator;
                }
            }
            public string Unit
            {
                get
                {
                    return unit;
                }
                set
                {
                    unit = value;
                }
            }
            public bool IsComplete
            {
                get
                {
                    // Complete means exactly maximumDigits characters, so a sign or a separator
                    // counts as a character too.
                    return literal.Length == maximumDigits;
                }
            }
            public bool IsEmpty
            {
                get
                {
                    // A lone 0 counts as empty when it is only the placeholder, that is, when
                    // leading zeros are not kept.
                    return (literal.Length == 0) || ((useLeadingZero == false) && (literal.Length == 1) && (literal[0] == '0'));
                }
            }
            public bool IsValid
            {
                get
                {
                    // Valid needs some text, a value within minimum and maximum, and no more
                    // decimals than scale.
                    return (literal.Length > 0) && validateRange() && validateScale();
                }
            }
            public bool MaskMode
            {
                get
                {
                    return maskMode;
                }
                set
                {
                    maskMode = value;
                    // The mask buffer is created on first use; getMask relies on MaskMode having
                    // been set to true.
                    if (value && (maskBuilder == null))
                        maskBuilder = new StringBuilder(capacity);
                }
            }
            public bool UseLeadingZero
            {
                get
                {
                    return useLeadingZero;
                }
                set
                {
                    useLeadingZero = value;
                }
            }

            #endregion

            #region Constructors

            /// <summary>
            /// Starts with format 0 and no limits; Reset does not call onChange.
            /// </summary>
            public NumberProxy()
            {
                literal = new StringBuilder(capacity);
                formatBuilder = new StringBuilder("0");
                format = formatBuilder.ToString();
                Reset();
            }

            public NumberProxy(Action<bool> onChange)
                : this()
            {
                this.onChange = onChange;
            }

            #endregion

            #region Methods

            /// <summary>
            /// Counts fraction digits in the value's default text by splitting at the separator's
            /// first character: 1.25 gives 2 and 7 gives 0.
            /// </summary>
            private int GetScale(double value)
            {
                string[] splittedValue = value.ToString(numberFormatInfo).Split(decimalSeparator[0]);

                if (splittedValue.Length > 1)
                    return splittedValue[1].Length;
                return 0;
            }

            /// <summary>
            /// An empty text gets a leading 0 first. The separator itself is added only after a
            /// digit has been typed, so right after Clear the press just leaves 0, which the next
            /// digit then replaces.
            /// </summary>
            public void AddDecimalSeparator()
            {
                if (literal.Length == 0)
                    literal.Append("0");
                if ((isDecimal == false) && (isFirstInput == false))
                {
                    literal.Append(decimalSeparator);
                    isDecimal = true;
                }
            }

            public void AddDigit(string digit)
            {
                // The first digit after a clear replaces whatever text is there.
                if (isFirstInput == true)
                {
                    Clear();
                    literal.Append(digit);
                    isFirstInput = false;
                }
                else if (useLeadingZero == false)
                {
                    // The placeholder 0 is replaced: inserting 7 gives 70, and dropping the last
                    // character leaves 7.
                    if ((literal.Length == 1) && (literal[0] == '0'))
                    {
                        literal.Insert(0, digit);
                        literal.Length--;
                    }
                    else
                        literal.Append(digit);

                    if (isDecimal == true)
                        decimals++;
                    // A digit that breaks the scale or the maximum is undone at once through
                    // RemoveDigit. With maximum 9999, typing 1 after 9999 gives 99991, which is
                    // removed again. A lone minus gives NaN, which never exceeds the maximum.
                    if ((decimals > scale) || (Value > maximum))
                        RemoveDigit();
                }
                else
                {
                    // In leading-zero mode only the length is checked; with Length 4, a fifth
                    // digit is removed again.
                    literal.Append(digit);
                    if (literal.Length > maximumDigits)
                        RemoveDigit();
                }
                // onChange receives IsEmpty, which the popup uses to flag its clear and backspace
                // areas.
                if (onChange != null)
                    onChange(IsEmpty);
            }

            public void Clear()
            {
                literal.Length = 0;
                decimals = 0;
                isDecimal = false;
                isFirstInput = true;

                if (onChange != null)
                    onChange(IsEmpty);
            }

            public void RemoveDigit()
            {
                if (literal.Length > 0)
                {
                    // Removing the separator ends decimal mode, and removing a digit after it
                    // lowers the decimal count. Removing from 1.5 gives 1. with decimals 0, and
                    // removing again gives 1.
                    if (literal[literal.Length - 1] == decimalSeparator[0])
                        isDecimal = false;
                    if (isDecimal == true)
                        decimals--;
                    literal.Length--;
                }

                // An emptied text gets the placeholder 0 back unless leading zeros are kept, and
                // the next digit will replace it.
                if (literal.Length == 0)
                {
                    if (useLeadingZero == false)
                        literal.Append("0");
                    isFirstInput = true;
                }

                if (onChange != null)
                    onChange(IsEmpty);
            }

            public void ToggleSign()
            {
                // The sign is toggled only on non-empty text, so a minus cannot start an entry.
                if (literal.Length > 0)
                {
                    if (literal[0] == '-')
                        literal.Remove(0, 1);
                    else
                        literal.Insert(0, '-');
                }

                if (onChange != null)
                    onChange(IsEmpty);
            }

            /// <summary>
            /// Drops a trailing separator, so 12. becomes 12. It reads the last character, so it
            /// expects non-empty text.
            /// </summary>
            public void Format()
            {
                if (literal[literal.Length - 1] == decimalSeparator[0])
                    literal.Length--;
            }

            public override string ToString()
            {
                // Mask mode takes precedence over the unit, so a masked entry never shows its
                // unit.
                if (maskMode)
                {
                    return getMask();
                }
                if (string.IsNullOrEmpty(unit) == false)
                    return (Literal + " " + unit);
                return Literal;
            }

            /// <summary>
            /// Lifts all limits but keeps the text, the Precision format and the unit. Scale 255
            /// and the int extremes let every check pass, and IsComplete then never becomes true.
            /// </summary>
            internal void Reset()
            {
                maximum = double.MaxValue;
                minimum = double.MinValue;

                scale = byte.MaxValue;
                decimals = 0;
                maximumDigits = int.MaxValue;
                minimumDigits = int.MinValue;

                isDecimal = false;
                isFirstInput = true;
            }

            private string getMask()
            {
                maskBuilder.Length = 0;
                for (int index = 0; index < literal.Length; index++)
                    maskBuilder.Append("*");
                return maskBuilder.ToString();
            }

            private bool validateRange()
            {
                double number = Value;
                // For a whole number, digits is set to minimumDigits, so the digit check passes
                // and only the range is tested. For a fraction, the full text length, including
                // separator and sign, must reach minimumDigits.
                int digits = ((number % 1) == 0) ? minimumDigits : literal.Length;

                return (digits >= minimumDigits) &&
                       (minimum <= number) && (number <= maximum);
            }

            private bool validateScale()
            {
                if (isDecimal == false)
                    return true;

                return decimals <= scale;
            }
            #endregion
        }

        protected class Data : CPopup.Data
        {
            #region Properties

            /// <summary>
            /// Key area designs in XML order. The popup addresses them by position, so the order in
            /// the XML decides which area is the sign, separator, clear or backspace key.
            /// </summary>
            private List<CPopupClickAreaData> clickDataList = new List<CPopupClickAreaData>(16);
            public List<CPopupClickAreaData> ClickDataList { get { return clickDataList; } }

            public CTextData NumberDisplayData { get; private set; }
            #endregion

            #region Constructors

            public Data(XmlReader xml)
                : base(xml)
            {
            }

            #endregion

            #region Methods

            /// <summary>
            /// Elements other than click and display are passed over, but the reader still walks
            /// through their children.
            /// </summary>
            protected override void LoadDataAdditions(XmlReader xml)
            {
                while (xml.Read())
                {
                    XmlNodeType nodeType = xml.NodeType;
                    switch (nodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xml.Name)
                            {
                                case "click":
                                    CPopupClickAreaData clickData = new CPopupClickAreaData(xml);
                                    ClickDataList.Add(clickData);
                                    break;
                                case "display":
                                    NumberDisplayData = new CTextData(xml);
                                    break;
                            }
                            break;
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Design data shared by all instances; LoadDesignData must fill it before any instance
        /// runs.
        /// </summary>
        protected static Data data;

        private static CNumericPopup item;
        /// <summary>
        /// A lazily created general-purpose instance that is reused for every request.
        /// </summary>
        public static CNumericPopup Item
        {
            get
            {
                if (item == null)
                {
                    item = new CNumericPopup();
                    item.Modality = CPopup.AncestryModality.GrandParent;
                }
                return item;
            }
        }

        private static CNumericPopup pinItem;
        /// <summary>
        /// PIN instance: digits only, shown as asterisks, with leading zeros kept. Length is set to
        /// 4 on every access, so each use starts with a 9999 maximum and four-digit completeness.
        /// </summary>
        public static CNumericPopup PINItem
        {
            get
            {
                if (pinItem == null)
                {
                    pinItem = new CNumericPopup();
                    pinItem.Modality = CPopup.AncestryModality.GrandParent;
                    pinItem.UseDecimal = false;
                    pinItem.UseSign = false;
                    pinItem.Number.MaskMode = true;
                    pinItem.Number.UseLeadingZero = true;
                }
                pinItem.Number.Length = 4;
                return pinItem;
            }
        }

        private static CNumericPopup openPinItem;
        /// <summary>
        /// Like PINItem, but it uses OpenMaskMode instead of MaskMode, so the digits stay visible
        /// while OK still waits for four of them.
        /// </summary>
        public static CNumericPopup OpenPINItem
        {
            get
            {
                if (openPinItem == null)
                {
                    openPinItem = new CNumericPopup();
                    openPinItem.Modality = CPopup.AncestryModality.GrandParent;
                    openPinItem.UseDecimal = false;
                    openPinItem.UseSign = false;
                    openPinItem.OpenMaskMode = true;
                    openPinItem.Number.UseLeadingZero = true;
                }
                openPinItem.Number.Length = 4;
                return openPinItem;
            }
        }

        #region Variables

        /// <summary>
        /// Maps keys 0 to 9 to the digit text passed to the proxy.
        /// </summary>
        private static readonly string[] digits = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };

        private List<CPopupClickArea> clickAreas;

        private CText numberDisplay;

        private NumberFormatInfo numberFormatInfo;

        /// <summary>
        /// Accepted codes for mask mode, set by the string Show overloads; null outside mask mode.
        /// </summary>
        private string[] presets;
        #endregion

        #region Properties

        public NumberProxy Number { get; private set; }

        public NumberFormatInfo NumberFormat
        {
            get
            {
                return numberFormatInfo;
            }
            set
            {
                numberFormatInfo = value;
                Number.NumberFormat = value;
                // Position 11 is the separator key, so its label follows the format. The list is
                // filled only by Run, so this setter needs Run to have been called first.
                clickAreas[11]._text = value.NumberDecimalSeparator;
            }
        }

        public bool UseDecimal { get; set; }

        public bool UseSign { get; set; }


        public bool OpenMaskMode { get; set; }

        private bool HasPreset
        {
            get { return ((presets != null) && (presets.Length > 0)); }
        }
        #endregion

        #region Constructors

        public CNumericPopup()
            : base()
        {
            // The list is sized for all designed areas when the design data is already loaded; its
            // contents come from Run.
            clickAreas = new List<CPopupClickArea>(data != null ? data.ClickDataList.Count : 0);
            // Every change to Number calls onNumberChange, which indexes clickAreas, so Number
            // must not be changed before Run.
            Number = new NumberProxy(onNumberChange);

            SecondButton = true;
            UseDecimal = true;
            UseSign = true;
            numberFormatInfo = NumberFormatInfo.CurrentInfo;
        }

        #endregion

        #region Methods

        public static void LoadDesignData(XmlReader xml)
        {
            if (data == null)
                data = new Data(xml);
            if (CPopup.data == null)
                CPopup.data = data;
        }

        public override void Run(System.Windows.Controls.Panel display)
        {
            base.Run(display);
            try
            {
                // Areas are created in XML order, which gives them the positions used below and in
                // onNumberChange.
                foreach (CPopupClickAreaData clickData in data.ClickDataList)
                {
                    CPopupClickArea clickArea = new CPopupClickArea(this, clickData);
                    clickAreas.Add(clickArea);
                    clickArea.run(this);
                }
                clickAreas[11]._text = numberFormatInfo.NumberDecimalSeparator;

                numberDisplay = CText.create(data.NumberDisplayData, this);

                // OK and Cancel get keys 101 and 102 so they do not collide with the digit keys 1
                // and 2; onKeyUp maps them back to 1 and 2 for the base popup.
                ClickOkay._key = 101;
                ClickCancel._key = 102;

                // The sign and separator areas are flagged when those features are turned off.
                clickAreas[10]._secState = !UseSign;
                clickAreas[11]._secState = !UseDecimal;
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed, so a missing area leaves Run partly done
                // instead of failing the caller.
                CLog.logError(GetType().FullName, exception);
            }
        }

        public void Show(string title, double number, Action<PopupResult> onFinish)
        {
            base.Show(title, onFinish);
            try
            {
                Number.Clear();
                presets = null;
                // Equals is used because NaN == NaN is false while NaN.Equals(NaN) is true; a NaN
                // number therefore leaves the entry empty.
                if (number.Equals(double.NaN) == false)
                {
                    Number.Value = transformNumber(number);
                }
                // The clear and backspace areas are flagged only when the number passed is exactly
                // 0.
                InitializeState(number == 0);
                displayNumber();
            }
            catch (Exception exception)
            {
                CLog.logError(GetType().FullName, exception);
            }
        }

        public void Show(string title, string number, Action<PopupResult> onFinish)
        {
            Show(title, onFinish, number);
        }

        public void Show(string title, Action<PopupResult> onFinish, params string[] numbers)
        {
            base.Show(title, onFinish);
            try
            {
                Number.Clear();
                presets = null;
                // In mask mode the strings are the accepted codes, not a start value. The text
                // stays empty, and OK stays flagged until a matching code is typed.
                if (Number.MaskMode)
                {
                    presets = numbers;
                    ClickOkay._secState = true;
                }
                else
                {
                    // Otherwise the first string, if there is one, becomes the start text; null or
                    // empty leaves the entry empty and flags clear and backspace.
                    string number = (((numbers != null) && (numbers.Length > 0)) ? numbers[0] : null);

                    Number.Literal = number;
                    InitializeState((number == null) || (number.Length == 0));
                }
                displayNumber();
            }
            catch (Exception exception)
            {
                CLog.logError(GetType().FullName, exception);
            }
        }

        public override void Show(string title, Action<PopupResult> onFinish, IMarkableCanvas owner)
        {
            // Without a value, the popup opens with 0.
            Show(title, 0, onFinish, owner);
        }

        public void Show(string title, double number, Action<PopupResult> onFinish, IMarkableCanvas owner)
        {
            Owner = owner;
            Show(title, number, onFinish);
        }

        public void Show(string title, string number, Action<PopupResult> onFinish, IMarkableCanvas owner)
        {
            Owner = owner;
            Show(title, number, onFinish);
        }

        public void Reset()
        {
            Number.Reset();
        }

        public override void onKeyUp(int key, bool isPrimary)
        {
            // Only primary key events are handled. Keys 0 to 13 follow the area positions, and 101
            // and 102 are the remapped OK and Cancel keys.
            if (isPrimary)
            {
                switch (key)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        addDigit(digits[key]);
                        break;
                    case 10:
                        toggleSign();
                        break;
                    case 11:
                        addDecimalSeparator();
                        break;
                    case 12:
                        removeAll();
                        break;
                    case 13:
                        removeDigit();
                        break;
                    case 101:
                        base.onKeyUp(1, isPrimary);
                        break;
                    case 102:
                        base.onKeyUp(2, isPrimary);
                        break;
                }
            }
        }

        protected override void OnOk()
        {
            // A trailing separator is removed before the result is delivered, so 12. is confirmed
            // as 12.
            Number.Format();
            base.OnOk();
        }

        private void InitializeState(bool enable)
        {
            onNumberChange(enable);
        }

        private double transformNumber(double number)
        {
            // Fits a start value to the enabled features: with sign and decimals both off, -3.7
            // becomes 3.7 and then 3, truncated toward zero.
            double tNumber = number;

            if (UseSign == false)
                tNumber = Math.Abs(tNumber);
            if (UseDecimal == false)
                tNumber = (int)tNumber;

            return tNumber;
        }

        private void addDecimalSeparator()
        {
            Number.AddDecimalSeparator();
            displayNumber();
        }

        private void addDigit(string digit)
        {
            if (Number.MaskMode == true)
            {
                // A complete but rejected code is discarded before the new digit is added, so the
                // user can simply type again.
                if ((Number.IsComplete == true) && (IsCertified() == false))
                    Number.Clear();
                Number.AddDigit(digit);
                displayNumber();
                // With presets, typing the last digit of a matching code sends the OK key
                // automatically. With preset 1234, the keys 1, 2, 3, 4 trigger OK without an OK
                // press.
                if ((HasPreset == true) && (Number.IsComplete == true) && (IsCertified() == true))
                    onKeyUp(101, true);
            }
            else
            {
                Number.AddDigit(digit);
                displayNumber();
            }
        }

        private void removeAll()
        {
            Number.Clear();
            // AddDigit right after Clear takes the first-input path, so the text becomes 0 and
            // isFirstInput is false; the next digit then replaces that 0.
            if (Number.UseLeadingZero == false)
                Number.AddDigit("0");
            displayNumber();
        }

        private void removeDigit()
        {
            Number.RemoveDigit();
            displayNumber();
        }

        private void toggleSign()
        {
            Number.ToggleSign();
            displayNumber();
        }

        private void displayNumber()
        {
            // The display shows Number.ToString, so masking and the unit are applied here.
            numberDisplay._text = Number.ToString();
        }

        private void onNumberChange(bool enable)
        {
            // OpenMaskMode needs only a complete entry. MaskMode also needs a certified one and
            // flags area 14 while a complete entry is rejected; otherwise OK follows IsValid.
            if (OpenMaskMode)
            {
                ClickOkay._secState = !Number.IsComplete;
            }
            else if (Number.MaskMode == true)
            {
                ClickOkay._secState = (!Number.IsComplete || !IsCertified());
                clickAreas[14]._secState = ((Number.IsComplete == true) && (IsCertified() == false));
            }
            else
            {
                ClickOkay._secState = !Number.IsValid;
            }
            // When called from the proxy, enable is IsEmpty, so clear and backspace are flagged
            // while nothing has been typed.
            clickAreas[12]._secState = enable;
            clickAreas[13]._secState = enable;
        }

        private bool IsCertified()
        {
            // Without presets, any complete entry counts as certified.
            if (HasPreset)
                return CheckPresets();
            return Number.IsComplete;
        }

        private bool CheckPresets()
        {
            string literal = Number.Literal;

            foreach (string number in presets)
            {
                // The match is exact: the literal 0123 matches only the preset 0123, not 123.
                if (number.Equals(literal))
                    return true;
            }
            return false;
        }
        #endregion
    }
}
