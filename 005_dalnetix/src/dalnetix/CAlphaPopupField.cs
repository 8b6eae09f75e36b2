/*
 * Parses the layout of one popup input field and runs that field as a text entry with a cursor and
 * optional password masking. CAlphaPopupFieldData holds the parsed text and field layouts. In run,
 * CAlphaPopupField builds a title text and a click area from them, keeps the typed value itself
 * and redraws the click area after each change. Commands it does not handle go to its container
 * with the key it was given, and each redraw also notifies that container.
 */
using System.Windows;
using System.Windows.Controls;

namespace dalnetix
{
    #region -- AlphaPopupField --

    public class CAlphaPopupFieldData
    {
        internal CTextData myTextData = null;
        internal CPopupClickAreaData myFieldData = null;
        /// <summary>
        /// The raw is_password attribute; run treats only the exact string "1" as a password field.
        /// </summary>
        internal string isPassword = null;

        public CAlphaPopupFieldData(System.Xml.XmlReader xml)
        {
            loadXmlData(xml);
        }

        private void loadXmlData(System.Xml.XmlReader reader)
        {
            using (System.Xml.XmlReader xml = reader.ReadSubtree())
            {
                xml.MoveToContent();
                isPassword = xml.GetAttribute("is_password");
                // Only text and field children are read; other children are skipped, and a
                // repeated name keeps the last one.
                if (!xml.IsEmptyElement)
                    while (xml.Read())
                        if (xml.NodeType == System.Xml.XmlNodeType.Element)
                        {
                            switch (xml.Name)
                            {
                                case "text":
                                    myTextData = new CTextData(xml);
                                    break;
                                case "field":
                                    myFieldData = new CPopupClickAreaData(xml);
                                    break;
                            }
                        }
            }
        }
    }

    public class CAlphaPopupField : IPopupBase, IAlphaField
    {
        private Canvas parentCanvas;
        private CAlphaPopupFieldData fieldData;
        private CText myTitle = null;
        private CPopupClickArea myField = null;

        /// <summary>
        /// The index assigned by the container, sent back with each forwarded command.
        /// </summary>
        private int myKey;
        private string myValue = "";
        private bool hasFocus;

        private IAlphaFieldContainer myContainer = null;
        private bool isDisabled;
        bool isPassword;


        public CAlphaPopupField(CAlphaPopupFieldData _data, IAlphaFieldContainer _container, int _key)
        {
            fieldData = _data;
            myContainer = _container;
            myKey = _key;
        }

        /// <summary>
        /// The setter redraws by writing to the click area, so run must have been called first; the
        /// same holds for _isPassword and _textAlign.
        /// </summary>
        public string _value
        {
            get
            {
                return myValue;
            }
            set
            {
                myValue = value;
                displayText();
            }
        }

        /// <summary>
        /// Before run there is no title, so the getter returns null and the setter does nothing.
        /// </summary>
        public string _caption
        {
            get
            {
                if (myTitle != null)
                {
                    return myTitle._text;
                }
                return null;
            }
            set
            {
                if (myTitle != null)
                {
                    myTitle._text = value;
                }
            }
        }

        public bool _isPassword
        {
            get
            {
                return isPassword;
            }
            set
            {
                isPassword = value;
                displayText();
            }
        }

        public int _textAlign
        {
            set
            {
                myField._align = value;
            }
        }

        /// <summary>
        /// When focused, the text gets a trailing underscore as a cursor; password values show one
        /// star per character. For example, abc as a password shows ***_ when focused and *** when
        /// not. An empty value takes the plain branch, giving _ or nothing. Because every redraw
        /// notifies the container, its change callback also fires on focus moves.
        /// </summary>
        private void displayText()
        {
            if (hasFocus)
            {
                if (isPassword && myValue.Length > 0)
                {
                    myField._text = "".PadRight(myValue.Length, '*') + "_";
                }
                else
                {
                    myField._text = myValue + "_";
                }
                myField._isInputText = true;
            }
            else
            {
                if (isPassword && myValue.Length > 0)
                {
                    myField._text = "".PadRight(myValue.Length, '*');
                }
                else
                {
                    myField._text = myValue;
                }
                myField._isInputText = false;
            }
            if (myContainer != null)
            {
                myContainer.onValueChanged();
            }
        }

        public void run(Canvas _parent)
        {
            parentCanvas = _parent;
            myTitle = CText.create(fieldData.myTextData, parentCanvas);
            myField = new CPopupClickArea(this, fieldData.myFieldData);
            myField.run(parentCanvas);
            // Anything other than exactly "1", including an absent attribute, means plain text.
            if (fieldData.isPassword != null && fieldData.isPassword == "1")
            {
                isPassword = true;
            }
            else
            {
                isPassword = false;
            }
        }

        /// <summary>
        /// Does nothing if run was never called.
        /// </summary>
        public void clear()
        {
            if (parentCanvas != null)
            {
                if (myTitle != null)
                {
                    myTitle.clear();
                    myTitle = null;
                }
                if (myField != null)
                {
                    myField.clear();
                    myField = null;
                }
            }
        }

        #region -- IAlphaField --

        public bool _focus
        {
            get
            {
                return hasFocus;
            }
            // Ignored before run and after clear, when there is no click area; in that case the
            // focus flag keeps its value.
            set
            {
                if (myField != null)
                {
                    hasFocus = value;
                    myField._secState = hasFocus;
                    displayText();
                }
            }
        }

        public bool _isDisabled
        {
            get
            {
                return isDisabled;
            }
            set
            {
                isDisabled = value;
            }
        }

        public void onKeyboardCmd(int _cmd)
        {
            if (!isDisabled)
            {
                // Backspace removes the last character (ab becomes a) and does nothing on an empty
                // value. Del empties the whole value. Any other command goes to the container with
                // this field's key, which is where field navigation is handled.
                switch (_cmd)
                {
                    case 907:   //backspace
                        if (myValue != null && myValue.Length > 0)
                        {
                            myValue = myValue.Substring(0, myValue.Length - 1);
                            displayText();
                        }
                        break;
                    case 908:   //del
                        myValue = "";
                        displayText();
                        break;
                    default:
                        myContainer.onKeyboardCmd(_cmd, myKey);
                        break;
                }
            }
        }

        public void onKeyboardChar(string _char)
        {
            if (!isDisabled)
            {
                // The string is appended whole, so a multi-character input adds all of it at once.
                myValue += _char;
                displayText();
            }
        }

        public void onKeyDown(int _key, bool _isPrimary)
        {
        }

        /// <summary>
        /// A release event makes this field the focus target unless it is disabled.
        /// </summary>
        public void onKeyUp(int _key, bool _isPrimary)
        {
            if (!isDisabled)
            {
                CTastatur._item._focus = this;
            }
        }

        #endregion
    }

    #endregion
}
