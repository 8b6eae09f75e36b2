// Datencontainer einer Plug-in-Instanz im Quad-Projekt.
using System;
using System.Collections.Generic;

namespace Quadconverter.Datatypes
{
    /// <summary>
    /// Fields only apart from the lookup; parentPlugin starts null, parent and caption empty.
    /// </summary>
    public class CPluginInstance
    {
        public long id;
        /// <summary>
        /// ID des Plug-ins, aufgelöst in parentPlugin
        /// </summary>
        public string parent = "";
        public CPlugin parentPlugin;
        public string caption = "";
        public UInt64 usergrps;
        public int quad_3_pos;
        public int quad_2_pos;
        public bool visibleInIPhone;
        public Int64 coCallPlugIn;

        /// <summary>
        /// Linear search returning the first instance with the id; a null list or no match gives
        /// null.
        /// </summary>
        public static CPluginInstance getplugininstByID(long _id, List<CPluginInstance> _l)
        {
            if (_l != null)
                foreach (CPluginInstance i in _l)
                {
                    if (i.id.Equals(_id))
                        return i;
                }
            return null;
        }

        public CPluginInstance()
        {
        }
    }
}
