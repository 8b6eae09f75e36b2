/*
 * Builds a vertical stack of identical information rows on a Canvas. Data parses one XML
 * description: position, size, row count, orientation and optional label, value and separator
 * parts. CreateLines turns it into that many rows spaced by the row height, marks the bottom row
 * as Last, adds each row to the parent and calls Run, which creates its parts. Load fills in label
 * and value text, ClearContent blanks them, and Clear or ClearLines removes them.
 */
using dalnetix.UI.Util;
using dalnetix.UI.Extension;

using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;

using System.Xml;


namespace dalnetix.UI.Cell
{
    /// <summary>
    /// TOP_TO_BOTTOM 혹은 BOTTOM_TO_TOP 방식으로 세로로 나열하는 정보성 UI 라인 컴포넌트
    /// </summary>
    public sealed class CLine : Canvas
    {
        /// <summary>
        /// Top stacks rows downward from the design top, and Bottom stacks them upward from it.
        /// </summary>
        public enum Orientation : byte
        {
            Top,
            Bottom
        }



        public sealed class Data
        {
            private int left;
            private int top;
            private int width;
            private int height;
            /// <summary>
            /// Row count used by the CreateLines overloads that take no slots argument.
            /// </summary>
            private int slots;



            public Data(XmlReader xml)
            {
                LoadData(xml);
            }



            public CTextData LabelData
            {
                get;
                private set;
            }



            public CTextData ValueData
            {
                get;
                private set;
            }



            public CIconVectorData SeparatorData
            {
                get;
                private set;
            }



            public CLine.Orientation Orientation
            {
                get;
                private set;
            }



            public int Left
            {
                get
                {
                    return left;
                }
            }



            public int Top
            {
                get
                {
                    return top;
                }
            }



            public int Width
            {
                get
                {
                    return width;
                }
            }



            public int Height
            {
                get
                {
                    return height;
                }
            }



            public int Slots
            {
                get
                {
                    return slots;
                }
            }



            /// <summary>
            /// Reads the numeric attributes of the root element, and each stays 0 when it is
            /// missing or not an integer. The orientation attribute must name an enum member such
            /// as Top or Bottom; otherwise Enum.Parse throws and no Data is built.
            /// </summary>
            private void LoadData(
                XmlReader xml)
            {
                xml.MoveToContent();

                if (xml.HasAttributes)
                {
                    Int32.TryParse(xml.GetAttribute("left"), out left);
                    Int32.TryParse(xml.GetAttribute("top"), out top);
                    Int32.TryParse(xml.GetAttribute("width"), out width);
                    Int32.TryParse(xml.GetAttribute("height"), out height);
                    Int32.TryParse(xml.GetAttribute("slots"), out slots);

                    this.Orientation = (Orientation)Enum.Parse(typeof(Orientation), xml.GetAttribute("orientation"));
                }

                // Reads the rest of the document. Unknown elements are passed over, but the loop
                // still descends into their children, so part elements are found at any depth.
                while (xml.Read())
                {
                    switch (xml.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xml.Name)
                            {
                                case "txt_label":
                                    LabelData = new CTextData(xml);
                                    break;



                                case "txt_value":
                                    ValueData = new CTextData(xml);
                                    break;



                                case "ico_separator":
                                    SeparatorData = new CIconVectorData(xml);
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



        private Data data;
        private CText label;
        private CText value;
        private CIconVector separator;



        /// <summary>
        /// Places the row at the design top.
        /// </summary>
        public CLine(
            Data data)
            : this(data, data.Top)
        {

        }



        /// <summary>
        /// Positions the row on its Canvas parent at the design left and the given top, with the
        /// design width and height. Run creates the parts later.
        /// </summary>
        public CLine(
            Data data,
            int top)
        {
            this.data = data;


            this.SetValue(Canvas.LeftProperty, (double)data.Left);
            this.SetValue(Canvas.TopProperty, (double)top);

            this.Width = data.Width;
            this.Height = data.Height;
        }



        public CText Label
        {
            get
            {
                return label;
            }
            private set
            {
                label = value;
            }
        }



        public CText Value
        {
            get
            {
                return value;
            }
            private set
            {
                this.value = value;
            }
        }



        public CIconVector Separator
        {
            get
            {
                return separator;
            }
            private set
            {
                separator = value;
            }
        }



        public bool Last
        {
            get;
            set;
        }



        public static CLine[] CreateLines(
            Canvas parent,
            Data data)
        {
            return CreateLines(parent, data, data.Slots, Orientation.Top);
        }



        public static CLine[] CreateLines(
            Canvas parent,
            Data data,
            int slots)
        {
            return CreateLines(parent, data, slots, Orientation.Top);
        }



        public static CLine[] CreateLines(
            Canvas parent,
            Data data,
            Orientation orientation)
        {
            return CreateLines(parent, data, data.Slots, orientation);
        }



        /// <summary>
        /// Creates slots rows and returns them in slot order. Example with Top 10, Height 20 and
        /// three slots: Top orientation gives tops 10, 30 and 50 and marks slot 2 Last. Bottom
        /// orientation gives tops -30, -10 and 10 and also marks slot 2 Last, since that slot sits
        /// at the design top. Zero slots return an empty array and add nothing, and a negative
        /// count throws when the array is allocated.
        /// </summary>
        public static CLine[] CreateLines(
            Canvas parent,
            Data data,
            int slots,
            Orientation orientation)
        {
            CLine[] lines = new CLine[slots];

            if (lines.Length > 0)
            {
                // The first row built always sits at data.Top.
                CLine line = new CLine(data);
                switch (orientation)
                {
                    case Orientation.Top:
                        lines[0] = line;


                        if (lines.Length > 1)
                        {
                            int top = data.Top,
                                delta = data.Height;
                            for (int i = 1; i < slots; i++)
                            {
                                top += delta;
                                line = new CLine(data, top);
                                lines[i] = line;
                            }
                        }

                        // After the loop, line is the bottom row, or the only row when slots is 1.
                        line.Last = true;
                        break;



                    case Orientation.Bottom:
                        // In Bottom mode the design top belongs to the last slot, and earlier
                        // slots step upward from it.
                        lines[slots - 1] = line;
                        line.Last = true;


                        if (lines.Length > 1)
                        {
                            int top = data.Top,
                                delta = data.Height;
                            for (int i = slots - 2; i >= 0; i--)
                            {
                                top -= delta;
                                line = new CLine(data, top);
                                lines[i] = line;
                            }
                        }
                        break;
                }

                // Rows are added and run only after Last is settled, because Run skips the
                // separator for the Last row.
                for (int i = 0; i < slots; i++)
                {
                    line = lines[i];
                    parent.Children.Add(line);
                    line.Run();
                }
            }


            return lines;
        }



        /// <summary>
        /// Clears each row's parts, removes the row from the parent and nulls its slot in the
        /// caller's array. A null or empty array is ignored.
        /// </summary>
        public static void ClearLines(
            Canvas parent,
            CLine[] lines)
        {
            if (lines != null && lines.Length > 0)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    lines[i].Clear();
                    parent.Children.Remove(lines[i]);
                    lines[i] = null;
                }
            }
        }



        /// <summary>
        /// Builds each part the design defines and attaches it to this row. An exception is logged
        /// and stops the remaining parts from being created.
        /// </summary>
        public void Run()
        {
            try
            {
                //trap label
                if (data.LabelData != null)
                {
                    label = new CText(data.LabelData);
                    label.run(this);
                }


                //trap value
                if (data.ValueData != null)
                {
                    value = new CText(data.ValueData);
                    value.run(this);
                }


                //trap separator
                if (data.SeparatorData != null && this.Last == false)
                {
                    // The Last row gets no separator, so none appears below the final entry.
                    separator = new CIconVector(data.SeparatorData);
                    separator.run(this);
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }



        /// <summary>
        /// Clears and drops each existing part, so a later Run can build them again.
        /// </summary>
        public void Clear()
        {
            try
            {
                //trap label
                if (label != null)
                {
                    label.clear();
                    label = null;
                }


                //trap value
                if (value != null)
                {
                    value.clear();
                    value = null;
                }


                //trap separator
                if (separator != null)
                {
                    separator.clear();
                    separator = null;
                }
            }
            catch (System.Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }



        public void ClearContent()
        {
            // Blanks the label and value through CCanvasUtils.ClearContent and disables the
            // separator, keeping all parts for a later Load.
            CCanvasUtils.ClearContent(label, value);

            if (separator != null)
            {
                separator.Disable();
            }
        }



        public void Load(string label, string value)
        {
            // Changes nothing unless both strings and both parts exist, so the previous content
            // stays. Empty strings are accepted.
            if (label != null && value != null && this.label != null && this.value != null)
            {
                this.label._text = label;
                this.value._text = value;

                this.label.Enable();
                this.value.Enable();
                if (separator != null && this.Last == false)
                {
                    separator.Enable();
                }
            }
        }
    }
}
