using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace de.welvavia.config_lib
{
    /// <summary>
    /// Template plugin
    /// </summary>
    public class CDeviceTemplate : CBasePlugIn
    {
        #region FIELDS
        /// <summary>
        /// available slots
        /// </summary>
        private List<CTemplateSlot> _Slots = new List<CTemplateSlot>();
        /// <summary>
        /// available Parameters
        /// </summary>
        private List<CTemplateParameter> _Parameters = new List<CTemplateParameter>();
        /// <summary>
        /// internal template name (all internally filled into config)
        /// </summary>
        public string TplName = string.Empty;
        /// <summary>
        /// known sub templates
        /// </summary>
        private List<string> _SubTemplates = new List<string>();
        private bool _HasTimer;
        /// <summary>
        /// owning url of template (e.g. template://VID/PID/ActionKeyCode:FolderKeyCode)
        /// </summary>
        private string _FunctionKey;
        /// <summary>
        /// folder key of this template (folder templates only)
        /// </summary>
        private string _FolderKey;
        /// <summary>
        /// folder path of this template (folder templates only)
        /// </summary>
        private string _FolderPath = string.Empty;
        /// <summary>
        /// Resolved relative to FilePath and two levels up, e.g. C:\r\a\b\..\..\transform resolves
        /// to C:\r\transform.
        /// </summary>
        private const string TransformDirectory = @"..\..\transform";
        private const string ConversionsFile = "conversions.xml";
        #endregion FIELDS

        #region PROPERTIES        
        /// <summary>
        /// Slots that need to be filled by the user
        /// </summary>
        public List<CTemplateSlot> Slots
        {
            get { return _Slots; }
        }
        /// <summary>
        /// Parameters that are available for this template
        /// </summary>
        public List<CTemplateParameter> Parameters
        {
            get { return _Parameters; }
        }

        /// <summary>
        /// Counts only the isVisible flag and ignores dependencies.
        /// </summary>
        public Int32 VisibleParamsCount()
        {
            Int32 ret = 0;
            foreach (CTemplateParameter p in this.Parameters)
            {
                if (p.isVisible)
                    ret++;
            }
            return ret;
        }

        /// <summary>
        /// Defines if this template has timer support
        /// </summary>
        public bool HasTimer
        {
            get { return this._HasTimer; }
            set { this._HasTimer = value; }
        }
        /// <summary>
        /// Template support sub templates
        /// </summary>
        public bool HasSubTpl
        {
            get { return this._SubTemplates != null && this._SubTemplates.Count > 0; }
        }
        public List<string> SubTemplates
        {
            get { return this._SubTemplates; }
        }
        /// <summary>
        /// functionkey matching that of some menucontroller (incl templateURL, default:menucontroller / reboot)
        /// </summary>
        public string FunctionKey
        {
            get { return this._FunctionKey; }
            set { this._FunctionKey = value; }
        }
        /// <summary>
        /// customkey of templates folder
        /// </summary>
        public string FolderKey
        {
            get { return this._FolderKey; }
            set { this._FolderKey = value; }
        }
        /// <summary>
        /// for folder templates full path to folder
        /// </summary>
        public string FolderPath
        {
            get { return this._FolderPath; }
            set { this._FolderPath = value; }
        }
        #endregion PROPERTIES

        #region METHODS
        /// <summary>
        /// Copy template into client folder
        /// </summary>
        /// <param name="srcFile"></param>
        /// <param name="srcPath"></param>
        /// <param name="destData"></param>
        /// <param name="destSrc"></param>
        /// <returns></returns>
        public override bool Install(string srcFile, string srcPath, string destData, string destSrc)
        {
            // The conversions file is copied only after the base install has succeeded. A copy
            // failure is reported but does not change the returned value.
            bool ret = base.Install(srcFile, srcPath, destData, destSrc);
            if (ret)
            {
                try
                {
                    string file = Path.Combine(this.FilePath, ConversionsFile);
                    // conversions.xml is optional in a template.
                    if (File.Exists(file))
                    {
                        string dest = GetConversionsFile();
                        // The target file name carries the internal id, so templates sharing one
                        // transform folder do not overwrite each other.
                        File.Copy(file, dest, true);
                    }
                }
                catch (Exception e)
                {
                    string msg = string.Format(CTranslate.Lng.Translate("#msg.system.copy.error"), e.Message);

                    MessageBox.Show(
                            msg,
                            CTranslate.Lng.Translate("#msg.error"));
                    CLog.Error.Log(e);
                }
            }
            return ret;
        }

        internal string GetConversionsFile()
        {
            // E.g. InternalID "t1" gives FilePath\..\..\transform\t1_conversions.xml. The
            // transform folder is not created here, so a missing one makes File.Copy throw, which
            // Install catches.
            return Path.Combine(Path.Combine(this.FilePath, TransformDirectory), this.InternalID + "_" + ConversionsFile);
        }
        #endregion METHODS
    }
}
