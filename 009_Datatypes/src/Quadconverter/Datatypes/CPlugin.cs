// Datencontainer eines installierten Plug-ins (plugins/data/<id>).
using System.Collections.Generic;

namespace Quadconverter.Datatypes
{
    public class CPlugin
    {
        public string id = "";
        /// <summary>
        /// ID des Master-Plug-ins (leer = kein Wrapper)
        /// </summary>
        public string masterID = "";
        /// <summary>
        /// Klasse im Client
        /// </summary>
        public string namespc = "";
        /// <summary>
        /// Defaults to true, so a plugin counts as having icons unless set otherwise.
        /// </summary>
        public bool hasIcons_zip = true;
        public List<string> designs;

        /// <summary>
        /// Case-sensitive match on id; the first match wins. Returns null for a null list or when
        /// nothing matches.
        /// </summary>
        public static CPlugin getPluginByID(string _id, List<CPlugin> _l)
        {
            if (_l != null)
                foreach (CPlugin p in _l)
                {
                    if (p.id.Equals(_id))
                        return p;
                }
            return null;
        }

        public CPlugin()
        {
            designs = new List<string>();
        }
    }
}
