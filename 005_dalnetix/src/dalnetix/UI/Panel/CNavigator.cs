/*
 * Canvas of navigation buttons that tracks a scroll position over itemCount items shown in
 * slotCount visible slots. Layout and button designs come from one static Data, loaded once
 * through LoadDesignData. It must be loaded before a navigator is constructed, because Initialize
 * copies geometry from it, and before Run, which builds buttons from it. Run creates each button
 * the design defines and wires its handler. Reset and Synchronize set the count and position from
 * outside. Line and page handlers move the position, refresh which buttons are active and report
 * the new position through onChange.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using dalnetix.UI.Extension;

namespace dalnetix.UI.Panel
{
    public sealed class CNavigator : Canvas
    {
        /// <summary>
        /// Design read from an XML element. Attributes give geometry, slot count and step width,
        /// and child elements describe the five buttons.
        /// </summary>
        public sealed class Data
        {
            private int left;
            private int top;
            private int width;
            private int height;
            private int slotCount;
            private int stepWidth;

            public Data(XmlReader xml)
            {
                LoadData(xml);
            }

            public CButtonData ActionButtonData { get; private set; }
            public CButtonData PreviousPageButtonData { get; private set; }
            public CButtonData NextPageButtonData { get; private set; }
            public CButtonData PreviousLineButtonData { get; private set; }
            public CButtonData NextLineButtonData { get; private set; }

            public int Left { get { return left; } }
            public int Top { get { return top; } }
            public int Width { get { return width; } }
            public int Height { get { return height; } }
            public int SlotCount { get { return slotCount; } }
            public int StepWidth { get { return stepWidth; } }

            public string OpaqueBackgroundColor { get; private set; }

            private void LoadData(XmlReader xml)
            {
                xml.MoveToContent();

                if (xml.HasAttributes)
                {
                    // A missing or unparsable attribute leaves the value at 0.
                    Int32.TryParse(xml.GetAttribute("left"), out left);
                    Int32.TryParse(xml.GetAttribute("top"), out top);
                    Int32.TryParse(xml.GetAttribute("width"), out width);
                    Int32.TryParse(xml.GetAttribute("height"), out height);
                    // slots is tried first, then frames, and then a default of 6. When the element
                    // has no attributes at all, none of this runs, so SlotCount and StepWidth stay
                    // 0.
                    if (!Int32.TryParse(xml.GetAttribute("slots"), out slotCount))
                    {
                        if (!Int32.TryParse(xml.GetAttribute("frames"), out slotCount))
                        {
                            slotCount = 6;
                        }
                    }
                    // A missing step_width means moving one item per line step.
                    if (!Int32.TryParse(xml.GetAttribute("step_width"), out stepWidth))
                    {
                        stepWidth = 1;
                    }

                    OpaqueBackgroundColor = xml.GetAttribute("opaqueBackgroundColor");
                }

                // Reads the rest of the reader. Each known button element is handed to CButtonData
                // with the reader positioned on it, and other nodes are skipped.
                while (xml.Read())
                {
                    switch (xml.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xml.Name)
                            {
                                #region buttons
                                case "btn_action":
                                    ActionButtonData = new CButtonData(xml);
                                    break;
                                case "btn_prev_page":
                                    PreviousPageButtonData = new CButtonData(xml);
                                    break;
                                case "btn_next_page":
                                    NextPageButtonData = new CButtonData(xml);
                                    break;
                                case "btn_prev_line":
                                    PreviousLineButtonData = new CButtonData(xml);
                                    break;
                                case "btn_next_line":
                                    NextLineButtonData = new CButtonData(xml);
                                    break;
                                #endregion
                            }

                            continue;
                    }
                }
            }
        }

        /// <summary>
        /// Shared by every navigator. Only the first LoadDesignData call fills it.
        /// </summary>
        private static Data data;

        private CButton actionButton;
        private CButton prevPageButton;
        private CButton nextPageButton;
        private CButton prevLineButton;
        private CButton nextLineButton;

        private Action<int> onChange;
        private Action<int> onClick;
        private int position;
        private int itemCount;
        private int slotCount;
        private int stepWidth;
        private bool actionButtonAvailable;

        public CNavigator()
        {
            Initialize();
        }

        /// <summary>
        /// Replaces the slot count and step width copied from the design after Initialize has run.
        /// </summary>
        internal CNavigator(int slots, int stepWidth)
            : this()
        {
            slotCount = slots;
            this.stepWidth = stepWidth;
        }
        	
        public int ItemCount { get { return itemCount; } }
        public int Position { get { return position; } }
        internal CButton ActionButton { get { return actionButton; } }
        /// <summary>
        /// Only the flag is stored while the action button does not exist yet. Once the button
        /// exists, the setter also toggles it active and shows or clears its design text.
        /// </summary>
        public bool ActionButtonAvailable
        {
            get
            {
                return actionButtonAvailable;
            }
            set
            {
                actionButtonAvailable = value;
                if (actionButton == null)
                    return;
                actionButton._active = value;
                actionButton._text = value ? data.ActionButtonData.textData.myText : null;
            }
        }

        /// <summary>
        /// Write-only. true with a design color converts that color string through BrushConverter.
        /// false, or no color, clears the background.
        /// </summary>
        public bool OpaqueBackground
        {
            set
            {
                Background = value && !string.IsNullOrEmpty(data.OpaqueBackgroundColor)
                    ? new BrushConverter().ConvertFromString(data.OpaqueBackgroundColor) as Brush
                    : null;
            }
        }

        /// <summary>
        /// Later calls return the cached design and ignore their reader.
        /// </summary>
        internal static Data LoadDesignData(XmlReader xml)
        {
            if (data == null)
                data = new Data(xml);
            return data;
        }

        public void Run(Action<int> onChange)
        {
            Run(onChange, null);
        }

        /// <summary>
        /// Only buttons with design data are created. Each gets this canvas as host and its
        /// handler, and EnableButtons then sets their initial active state. Errors are logged, not
        /// thrown.
        /// </summary>
        public void Run(Action<int> onChange, Action<int> onClick)
        {
            try
            {
                this.onChange = onChange;
                this.onClick = onClick;

                if (data.ActionButtonData != null)
                {
                    actionButton = new CButton(data.ActionButtonData);
                    actionButton.run(this, OnClick);
                }

                if (data.PreviousPageButtonData != null)
                {
                    prevPageButton = new CButton(data.PreviousPageButtonData);
                    prevPageButton.run(this, OnPagePrev);
                }

                if (data.NextPageButtonData != null)
                {
                    nextPageButton = new CButton(data.NextPageButtonData);
                    nextPageButton.run(this, OnPageNext);
                }

                if (data.PreviousLineButtonData != null)
                {
                    prevLineButton = new CButton(data.PreviousLineButtonData);
                    prevLineButton.run(this, OnLinePrev);
                }

                if (data.NextLineButtonData != null)
                {
                    nextLineButton = new CButton(data.NextLineButtonData);
                    nextLineButton.run(this, OnLineNext);
                }

                EnableButtons();
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        /// <summary>
        /// Clears each button and drops the reference, so Run can build them again.
        /// </summary>
        public void Clear()
        {
            try
            {
                if (actionButton != null)
                {
                    actionButton.clear();
                    actionButton = null;
                }

                if (prevPageButton != null)
                {
                    prevPageButton.clear();
                    prevPageButton = null;
                }

                if (nextPageButton != null)
                {
                    nextPageButton.clear();
                    nextPageButton = null;
                }

                if (prevLineButton != null)
                {
                    prevLineButton.clear();
                    prevLineButton = null;
                }

                if (nextLineButton != null)
                {
                    nextLineButton.clear();
                    nextLineButton = null;
                }
            }
            catch (Exception e)
            {
                CLog.logError(GetType().FullName, e);
            }
        }

        public void Reset(int itemCount)
        {
            Reset(itemCount, 0);
        }

        /// <summary>
        /// The position is taken as given, without clamping.
        /// </summary>
        public void Reset(int itemCount, int position)
        {
            this.itemCount = itemCount;
            this.position = position;
            EnableButtons();
        }

        /// <summary>
        /// Refreshes buttons only when the position actually changes.
        /// </summary>
        public void Synchronize(int position)
        {
            if (this.position != position)
            {
                this.position = position;
                EnableButtons();
            }
        }

        public void Synchronize(int itemCount, int position)
        {
            this.itemCount = itemCount;
            // When all items fit in the slots, the position is forced to 0.
            this.position = this.itemCount > slotCount ? position : 0;
            EnableButtons();
        }

        private void Initialize()
        {
            if (data != null)
            {
                slotCount = data.SlotCount;
                stepWidth = data.StepWidth;

                SetValue(Canvas.LeftProperty, (double)data.Left);
                SetValue(Canvas.TopProperty, (double)data.Top);
                Width = data.Width;
                Height = data.Height;
            }
        }

        private void EnableButtons()
        {
            // Both directions are inactive when the items fit. Example with itemCount 10,
            // slotCount 6 and stepWidth 1: previous is active from position 1, and next while
            // position < 10 - 6 + 0 = 4. With itemCount 11 and stepWidth 2, next stays active
            // while position < 5 + 1 = 6.
            bool prev = (itemCount > slotCount) && (position >= stepWidth);
            bool next = (itemCount > slotCount) && (position < itemCount - slotCount + itemCount % stepWidth);
            if (prevLineButton != null) prevLineButton._active = prev;
            if (prevPageButton != null) prevPageButton._active = prev;
            if (nextLineButton != null) nextLineButton._active = next;
            if (nextPageButton != null) nextPageButton._active = next;
        }

        #region Events

        /// <summary>
        /// The click is forwarded only when a callback was given to Run and ActionButtonAvailable
        /// is true.
        /// </summary>
        private void OnClick()
        {
            if (onClick != null && actionButtonAvailable)
            {
                onClick(position);
            }
        }

        /// <summary>
        /// Moves back one step and clamps at 0. ExecuteOnChange reports only if the position moved.
        /// </summary>
        private void OnLinePrev()
        {
            var lastPosition = position;

            position -= stepWidth;

            if (position < 0) position = 0;

            ExecuteOnChange(lastPosition);
        }

        private void OnLineNext()
        {
            var lastPosition = position;

            // Steps forward only while the result stays within itemCount - slotCount + 1 +
            // itemCount % stepWidth. With 10 items, 6 slots and a step of 1, the bound is 5, so
            // from position 3 the step to 4 is taken.
            if (position + stepWidth <= itemCount - slotCount + 1 + itemCount % stepWidth)
                position += stepWidth;

            ExecuteOnChange(lastPosition);
        }

        private void OnPagePrev()
        {
            var lastPosition = position;

            // Moves back a whole page, clamped at 0. For example, from position 4 with 6 slots it
            // goes to 0.
            position -= slotCount;

            if (position < 0) position = 0;

            ExecuteOnChange(lastPosition);
        }

        private void OnPageNext()
        {
            var lastPosition = position;

            // Moves a full page when it fits within the same bound. Otherwise it jumps to
            // itemCount - slotCount + itemCount % stepWidth. With 10 items and 6 slots, from 0 the
            // check 6 <= 5 fails, so the position becomes 4.
            if (position + slotCount <= itemCount - slotCount + 1 + itemCount % stepWidth)
                position += slotCount;
            else
                position = itemCount - slotCount + itemCount % stepWidth;

            ExecuteOnChange(lastPosition);
        }

        /// <summary>
        /// Button states and the callback are updated only when the position changed, so a clamped
        /// move that ends where it started reports nothing.
        /// </summary>
        private void ExecuteOnChange(int lastPosition)
        {
            if (position != lastPosition)
            {
                EnableButtons();

                if (onChange != null) onChange(position);
            }
        }

        #endregion
    }
}
