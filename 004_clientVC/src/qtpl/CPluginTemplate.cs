/*
 * Plugin type that adds a class name and an IsRemanent flag to the base plugin; both are plain
 * stored values.
 */
using System;
using System.Windows.Forms;

namespace de.welvavia.config_lib
{
    public class CPluginTemplate : CBasePlugIn
    {
        private string _ClassName = string.Empty;

        public string ClassName
        {
            get { return _ClassName; }
            set { _ClassName = value; }
        }

        private Boolean _IsRemanent;

        public Boolean IsRemanent
        {
            get { return _IsRemanent; }
            set { _IsRemanent = value; }
        }
    }
}
