/*
 * Describes one user-editable template parameter read from an XML element. The constructor hands
 * the element's subtree to loadData, which reads the attributes and the dependency and entry
 * children. The properties then expose the display text with range, the type, the default value,
 * the list entries and the dependencies. A default that starts with "$" links the parameter to a
 * template slot and disables it; GetAssignedSlot and GetAssignedSlotProperty split that reference.
 * Icon choices come from CIconSet under the key "internalID:iconset".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

namespace de.welvavia.config_lib
{
    /// <summary>
    /// Component of menu- or device template that is customizable by the user
    /// </summary>
    public class CTemplateParameter
    {
        #region FIELDS
        private string myInternalID = "";
        private string _Text = string.Empty;
        private string _ShortHelp = string.Empty;
        private string _ID = string.Empty;
        private string _ParamType = string.Empty;
        /// <summary>
        /// loadData replaces this with the iconset attribute, which can be null.
        /// </summary>
        private string myIconSet = "0";
        private string myDefaultValue = string.Empty;
        private bool hasRangeMin = false;
        private bool hasRangeMax = false;
        /// <summary>
        /// These stay 0 unless a min or max attribute is given.
        /// </summary>
        private double myMinValue;
        private double myMaxValue;
        public bool isVisible = true;
        public List<CDependencyParameter> dependencyList;
        public List<CListEntry> entryList;
        #endregion FIELDS

        #region CONSTRUCTOR
        public CTemplateParameter(String _internalID, XmlReader _xml)
        {
            myInternalID = _internalID;

            dependencyList = new List<CDependencyParameter>();
            entryList = new List<CListEntry>();

            // ReadSubtree limits loadData's read loop to this element, so it stops at the
            // element's end instead of reading into the following siblings.
            using (XmlReader reader = _xml.ReadSubtree())
            {
                loadData(reader);
            }
        }
        #endregion CONSTRUCTOR

        #region METHODS
        public void loadData(XmlReader _xml)
        {
            // Moves the subtree reader onto the element itself so its attributes can be read.
            _xml.MoveToContent();
            this._ID = _xml.GetAttribute("id");

            string t = _xml.GetAttribute("text");
            if (t != null)
            {
                this.Text = CTranslate.Lng.Translate(t);
            }

            t = _xml.GetAttribute("help");
            if (t != null)
            {
                this.ShortHelp = CTranslate.Lng.Translate(t);
            }            

            // The type attribute is required, because ToUpper on a missing value throws. Upper
            // case matches the names tested in ParamTypeName and GetDefaultValue.
            this.ParamType = _xml.GetAttribute("type").ToUpper();
            String val = _xml.GetAttribute("min");
            if (!string.IsNullOrEmpty(val))
            {
                // Parses with the invariant culture first ("1.5"), then with the current culture
                // (e.g. "1,5" under German). If both fail, the value is 0 but the range flag is
                // still set.
                if (double.TryParse(_xml.GetAttribute("min"), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out this.myMinValue) == false)
                {
                    double.TryParse(_xml.GetAttribute("min"), NumberStyles.Float, NumberFormatInfo.CurrentInfo, out this.myMinValue);
                }
                this.hasRangeMin = true;
            }
            val = _xml.GetAttribute("max");
            if (!string.IsNullOrEmpty(val))
            {
                if (double.TryParse(_xml.GetAttribute("max"), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out this.myMaxValue) == false)
                {
                    double.TryParse(_xml.GetAttribute("max"), NumberStyles.Float, NumberFormatInfo.CurrentInfo, out this.myMaxValue);
                }
                this.hasRangeMax = true;
            }

            // The default goes through translation, so a translation key can serve as the default.
            this.myDefaultValue = CTranslate.Lng.Translate(_xml.GetAttribute("default"));
            this.myIconSet = _xml.GetAttribute("iconset");

            // A missing or unparsable visible attribute counts as true.
            if (!Boolean.TryParse(_xml.GetAttribute("visible"), out this.isVisible))
            {
                this.isVisible = true;
            }
                        
            // Reads every descendant, nested ones included, until the subtree ends.
            while (_xml.Read())
            {
                if (_xml.NodeType == XmlNodeType.Element)
                {
                    String elementName = _xml.Name;
                    switch (elementName)
                    {
                        case "dependency":
                            String on_now = _xml.GetAttribute("visible_on");
                            String on_sel = _xml.GetAttribute("visible_selection");
                            // Without visible_selection, the dependency is boolean: visible_on
                            // defaults to true when missing or invalid, and follow may be null.
                            // With visible_selection, its value is parsed as a selection list.
                            // Dependencies without an id are dropped in both cases.
                            if (string.IsNullOrEmpty(on_sel))
                            {
                                Boolean on = true;
                                if (!Boolean.TryParse(on_now, out on))
                                    on = true;
                                String id = _xml.GetAttribute("id");
                                if (!string.IsNullOrEmpty(id))
                                {
                                    this.dependencyList.Add(new CDependencyParameter(id, on, _xml.GetAttribute("follow")));
                                }
                            }
                            else
                            {
                                String id = _xml.GetAttribute("id");
                                if (!string.IsNullOrEmpty(id))
                                {
                                    this.dependencyList.Add(new CDependencyParameter(id, on_sel));
                                }
                            }
                            break;
                        case "entry":
                            Int32 eid = 0;
                            // A missing or non-numeric id gives 0.
                            Int32.TryParse(_xml.GetAttribute("id"), out eid);
                            this.entryList.Add(new CListEntry(eid, CTranslate.Lng.Translate(_xml.GetAttribute("name"))));
                            break;
                    }
                }
            }
        }
        #endregion METHODS

        #region PROPERTIES
        public string Text
        {
            get { return GetText(); }
            set { this._Text = value; }
        }

        public string ShortHelp
        {
            get { return this._ShortHelp; }
            set { this._ShortHelp = value; }
        }

        public string ID
        {
            get { return this._ID; }
            set { this._ID = value; }
        }

        public string ParamType
        {
            get { return this._ParamType; }
            set { this._ParamType = value; }
        }

        public String[] ListEntries
        {
            get { return GetListEntries(); }
        }

        /// <summary>
        /// Returns the entry names in document order.
        /// </summary>
        private String[] GetListEntries()
        {
            String[] result = new String[entryList.Count];

            for (int i = 0; i < entryList.Count; i++)
            {
                result[i] = entryList[i].ToString();
            }
            return result;
        }

        public Boolean IsEnabled
        {
            // The parameter is disabled when its value is taken from a slot.
            get { return !HasAssignedSlot(); }
        }

        public string ParamTypeString
        {
            // The type INTEGER gives the key "#qtpl.param_integer".
            get { return CTranslate.Lng.Translate("#qtpl.param_" + this._ParamType.ToLower()); }
        }

        public string ParamTypeName()
        {
            // TEXT and any unknown type both map to "Value".
            switch (ParamType)
            {
                case "INTEGER":
                    return "IntValue";
                case "FLOAT":
                    return "FloatValue";
                case "BOOLEAN":
                    return "BoolValue";
                case "TEXT":
                    return "Value";
                case "ICON":
                    return "Icon";
                case "SELECT":
                    return "ListValue";
                default:
                    return "Value";
            }
        }

        public double MinValue
        {
            get { return this.myMinValue; }
        }
        public double MaxValue
        {
            get { return this.myMaxValue; }
        }

        public string DefaultValue
        {
            get { return GetDefaultValue(); }           
        }

        public Boolean HasDependencies
        {
            get { return this.dependencyList.Count > 0; }
        }

        public void SetValue(String _val)
        {
            // Overwrites the default, so a value starting with "$" makes the parameter
            // slot-assigned.
            this.myDefaultValue = _val;
        }

        public Boolean HasAssignedSlot()
        {
            // "$speed.max" is slot-assigned; "speed" and an empty default are not.
            if (!string.IsNullOrEmpty(this.myDefaultValue) && this.myDefaultValue[0] == '$')
                return true;
            else
                return false;
        }
        
        public string GetAssignedSlot()
        {
            if (HasAssignedSlot())
            {
                try
                {
                    // Both "$speed.max" and "$speed" give "speed".
                    return myDefaultValue.Split(new char[] { '.' })[0].Substring(1);
                }
                catch
                {
                    return null;
                }
            }
            else
                return null;
        }       

        public SlotProperty GetAssignedSlotProperty()
        {
            if (HasAssignedSlot())
            {
                try
                {
                    // Takes the part after the first dot, compared case-insensitively. "$speed"
                    // has no such part, so the index throws, which is caught and gives Unknown.
                    String res = myDefaultValue.Split(new char[] { '.' })[1];

                    switch (res.ToLower())
                    {
                        case "init": return SlotProperty.Init;
                        case "min": return SlotProperty.Min;
                        case "max": return SlotProperty.Max;
                        case "steps": return SlotProperty.Steps;
                        case "list": return SlotProperty.List;
                        default: return SlotProperty.Unknown;
                    }
                }
                catch
                {
                    return SlotProperty.Unknown;
                }
            }
            else
                return SlotProperty.Unknown;
        }

        public List<string> GetAssignedItemSet()
        {
            // A missing iconset gives the key "internalID:", which returns null unless a set with
            // an empty id was loaded.
            return CIconSet._item.GetIconSet(myInternalID + ":" + myIconSet);
        }

        private string GetDefaultValue()
        {
            if (ParamType == "ICON")
            {
                // "arrow" becomes "arrow.xaml", and "arrow.xaml" is returned unchanged.
                if (this.myDefaultValue.IndexOf(".xaml") > 0)
                {
                    return this.myDefaultValue;
                }
                else
                {
                    return this.myDefaultValue + ".xaml";
                }
            }
            return this.myDefaultValue;
        }

        private string GetText()
        {
            if (this.hasRangeMin || this.hasRangeMax)
            {
                // Min 0 and max 100 give "Speed (0..100)"; only min 5 gives "Speed (5..)". The
                // numbers are formatted with the current culture.
                return this._Text + " (" 
                    + (this.hasRangeMin ? this.myMinValue.ToString() : "") 
                    + ".."
                    + (this.hasRangeMax ? this.myMaxValue.ToString() : "") 
                    + ")";
            }
            return this._Text;
        }
        #endregion METHODS
    }
}
