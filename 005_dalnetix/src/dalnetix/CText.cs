// Text label of the Quad controls: a Canvas holding the text (and its shadow) as CTextData and the font describe it.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace dalnetix
{
    /// <summary>
    /// A Canvas holding one TextBlock, plus a shadow TextBlock beneath it when a shadow offset is
    /// set; position, width and alignment live in the fields below and layoutText reapplies them to
    /// the blocks.
    /// </summary>
    public class CText : Canvas
    {
        public delegate void DelegateOnSliceComplete(string _text);

        /// <summary>
        /// Shared by every CText and used by measure as well, so measured widths match the rendered
        /// font.
        /// </summary>
        private static FontFamily fontFamily = new FontFamily("Arial");

        /// <summary> A text starting with '#' is a key for CTranslate while this is set. </summary>
        public bool shouldTranslate = true;

        private TextBlock myTextBlock;
        private TextBlock myShadowBlock;
        private string myText = "";
        private int myLeft;
        private int myTop;
        private int myWidth;
        private int myAlign;
        private bool myIsInputText;
        private double myFontSize = 12;
        private Color myColor = Color.FromRgb(255, 255, 255);
        private Color myShadowColor = Color.FromRgb(0, 0, 0);
        private int myShadowX;
        private int myShadowY;

        public static FontFamily getFontFamily()
        {
            return fontFamily;
        }

        /// <summary>
        /// Returns null for null data; otherwise builds the label and attaches it to _parent.
        /// </summary>
        public static CText create(CTextData _data, Canvas _parent)
        {
            if (_data == null)
                return null;
            CText text = new CText(_data);
            text.run(_parent);
            return text;
        }

        public CText(CTextData _data)
        {
            string text = null;
            try
            {
                // Font values are applied first and explicit size, colour and shadow values
                // override them; an exception from any parse is logged, and construction continues
                // with the values set so far and defaults for the rest.
                if (_data != null)
                {
                    text = _data.myText; // before the values that may not parse
                    myLeft = toInt(_data.myLeft);
                    myTop = toInt(_data.myTop);
                    myWidth = toInt(_data.myWidth);
                    myAlign = toInt(_data.myAlign);
                    if (_data.myFont != null)
                    {
                        CFontItem font = CFonts.getFont(int.Parse(_data.myFont));
                        myFontSize = font.Size;
                        myColor = font.Color;
                        myShadowColor = font.ShadowColor;
                        myShadowX = font.ShadowX;
                        myShadowY = font.ShadowY;
                    }
                    if (_data.mySize != null)
                        myFontSize = int.Parse(_data.mySize);
                    if (_data.Color != null)
                        myColor = CTools.String2Color(_data.Color);
                    if (_data.myShadowColor != null)
                        myShadowColor = CTools.String2Color(_data.myShadowColor);
                    if (_data.myShadowX != null)
                        myShadowX = int.Parse(_data.myShadowX);
                    if (_data.myShadowY != null)
                        myShadowY = int.Parse(_data.myShadowY);
                }
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }

            // The shadow block exists only for a non-zero offset and is added before the text
            // block, so it is drawn beneath it.
            if (myShadowX != 0 || myShadowY != 0)
            {
                myShadowBlock = newTextBlock(myShadowColor);
                Children.Add(myShadowBlock);
            }
            myTextBlock = newTextBlock(myColor);
            Children.Add(myTextBlock);

            SetValue(Canvas.LeftProperty, (double)myLeft);
            SetValue(Canvas.TopProperty, (double)myTop);
            // Assigned last because the setter writes to the text blocks and runs layoutText,
            // which needs the blocks and the parsed width.
            _text = text;
        }

        private TextBlock newTextBlock(Color _color)
        {
            TextBlock block = new TextBlock();
            block.FontFamily = fontFamily;
            block.FontSize = myFontSize;
            block.Foreground = new SolidColorBrush(_color);
            block.TextWrapping = TextWrapping.NoWrap;
            return block;
        }

        private static int toInt(string _value)
        {
            // Null or empty counts as 0; any other non-integer text throws, which the
            // constructor's catch handles.
            return string.IsNullOrEmpty(_value) ? 0 : int.Parse(_value);
        }

        public void run(Canvas _parent)
        {
            // Skipped when the label already has a parent, since a WPF element can belong to only
            // one parent.
            if (_parent != null && Parent == null)
                _parent.Children.Add(this);
        }

        public void clear()
        {
            Panel parent = Parent as Panel;
            if (parent != null)
                parent.Children.Remove(this);
        }

        public string _text
        {
            get { return myText; }
            set
            {
                // The untranslated text stays in myText, so changing _isInputText can show it
                // again translated or as typed.
                myText = value ?? "";
                // Input text is shown as typed, so a typed leading '#' stays literal.
                string shown = (shouldTranslate && !myIsInputText) ? CTranslate.translate(myText) : myText;
                myTextBlock.Text = shown;
                if (myShadowBlock != null)
                    myShadowBlock.Text = shown;
                layoutText();
            }
        }

        public Color _fontColor
        {
            get { return myColor; }
            set
            {
                myColor = value;
                // Only the main block changes; the shadow keeps its colour.
                myTextBlock.Foreground = new SolidColorBrush(myColor);
            }
        }

        public int _left
        {
            get { return myLeft; }
            set
            {
                myLeft = value;
                SetValue(Canvas.LeftProperty, (double)myLeft);
            }
        }

        public int _top
        {
            get { return myTop; }
            set
            {
                myTop = value;
                SetValue(Canvas.TopProperty, (double)myTop);
            }
        }

        public int _width
        {
            get { return myWidth; }
            set
            {
                myWidth = value;
                layoutText();
            }
        }

        /// <summary> 0 left, 1 centre, 2 right within _width. </summary>
        public int _align
        {
            get { return myAlign; }
            set
            {
                myAlign = value;
                layoutText();
            }
        }

        /// <summary> Input text: shown as typed, its end (the cursor) stays visible. </summary>
        public bool _isInputText
        {
            get { return myIsInputText; }
            set
            {
                myIsInputText = value;
                _text = myText;
            }
        }

        public bool _visible
        {
            get { return Visibility == Visibility.Visible; }
            // Hidden keeps the label's layout space, unlike Collapsed.
            set { Visibility = value ? Visibility.Visible : Visibility.Hidden; }
        }

        public bool _enabled
        {
            // Disabled is shown only by opacity 0.4; the getter reports enabled just at exactly
            // 1.0.
            get { return Opacity == 1.0; }
            set { Opacity = value ? 1.0 : 0.4; }
        }

        /// <summary>
        /// Shows the longest leading part of _text that fits _width on one line (cut after the last blank,
        /// else after the last character that fits) and hands it to _onSliceComplete.
        /// </summary>
        public void setMultilineText(string _text, DelegateOnSliceComplete _onSliceComplete)
        {
            string part = _text ?? "";
            // Width 0 means unlimited and nothing is cut. With 10 px per character, width 100 and
            // "abc def ghij" (120 px): length grows to 10 ("abc def gh"), the last blank at or
            // before index 9 is at 7, and the part becomes "abc def " with its blank.
            if (myWidth > 0 && measure(part) > myWidth)
            {
                int length = 0;
                while (length < part.Length && measure(part.Substring(0, length + 1)) <= myWidth)
                    length++;
                int blank = part.LastIndexOf(' ', Math.Max(length - 1, 0));
                // With no blank, or one only at index 0, the cut falls at length; if not even the
                // first character fits, length is 0 and the part is empty.
                part = part.Substring(0, blank > 0 ? blank + 1 : length);
            }
            // Translation is switched off for this one assignment so the slice appears as given,
            // then restored.
            bool translate = shouldTranslate;
            shouldTranslate = false;
            this._text = part;
            shouldTranslate = translate;
            // The callback receives the shown slice; the rest of the text is not kept here.
            if (_onSliceComplete != null)
                _onSliceComplete(part);
        }

        private double measure(string _text)
        {
            FormattedText formatted = new FormattedText(_text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), myFontSize, Brushes.Black);
            // Trailing whitespace counts, so a slice ending in a blank is measured with it.
            return formatted.WidthIncludingTrailingWhitespace;
        }

        /// <summary> Width, alignment and clipping of the text blocks. </summary>
        private void layoutText()
        {
            Width = myWidth;
            double left = 0;
            TextAlignment alignment = myAlign == 1 ? TextAlignment.Center : (myAlign == 2 ? TextAlignment.Right : TextAlignment.Left);
            double textWidth = myWidth;
            // Input text wider than the label is shifted left so its end stays visible: width 100
            // and 140 px measured give blocks 140 wide at left -40, aligned left, and the clip
            // hides the first 40 px.
            if (myIsInputText && myWidth > 0)
            {
                double measured = measure(myTextBlock.Text);
                if (measured > myWidth)
                {
                    left = myWidth - measured;
                    textWidth = measured;
                    alignment = TextAlignment.Left;
                }
            }
            foreach (TextBlock block in new TextBlock[] { myShadowBlock, myTextBlock })
            {
                if (block == null)
                    continue;
                block.TextAlignment = alignment;
                // Without a width the blocks size themselves (NaN is auto width).
                block.Width = textWidth > 0 ? textWidth : double.NaN;
                double offset = block == myShadowBlock ? myShadowX : 0;
                block.SetValue(Canvas.LeftProperty, left + offset);
                block.SetValue(Canvas.TopProperty, block == myShadowBlock ? myShadowY : 0.0);
            }
            // The clip limits horizontally to 0..width; vertically it spans from one font size
            // above the top to two below, e.g. -12 to 24 for size 12, leaving room for glyphs and
            // the shadow.
            Clip = myWidth > 0 ? new RectangleGeometry(new Rect(0, -myFontSize, myWidth, myFontSize * 3)) : null;
        }
    }
}
