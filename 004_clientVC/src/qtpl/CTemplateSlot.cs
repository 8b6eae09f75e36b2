/*
 * Holds the display data of a template slot that an image package fills in. The Text getter marks
 * slots that are not required with " (optional)", and SlotTypeString looks up a translated label
 * for the slot type.
 */
using System;
using System.Windows.Forms;

namespace de.welvavia.config_lib
{
    /// <summary>
    /// Component of menu- or device- template that is available for the image package to fill in
    /// </summary>
    public class CTemplateSlot
    {
        #region FIELDS
        private string _Text = string.Empty;
        private string _ShortHelp = string.Empty;
        private string _ID = string.Empty;
        private string _SlotType = string.Empty;
        /// <summary>
        /// Slots are required unless set otherwise, so by default Text has no suffix.
        /// </summary>
        private bool _Required = true;
        #endregion FIELDS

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

        public string SlotType
        {
            get { return this._SlotType; }
            set { this._SlotType = value; }
        }

        public bool Required
        {
            get { return this._Required; }
            set { this._Required = value; }
        }

        public string SlotTypeString
        {
            // The type "ICON" gives the key "#qtpl.slot_icon"; an empty type gives "#qtpl.slot_".
            get { return CTranslate.Lng.Translate("#qtpl.slot_" + this._SlotType.ToLower()); }
        }
        #endregion PROPERTIES

        #region METHODS
        private string GetText()
        {
            if (!this.Required)
            {
                // The suffix is literal English and is not translated.
                return this._Text + " (optional)";
            }
            return this._Text;
        }
        #endregion METHODS

    }
}
