/*
 * Pairs a numeric id with a display name; ToString returns the name, so list controls show it.
 */
using System;
using System.Collections.Generic;

namespace de.welvavia.config_lib
{
    /// <summary>
    /// List entry for combo boxes
    /// </summary>
    public class CListEntry
    {
        public int id;
        public String name = "";

        public CListEntry(int _id, string _name)
        {
            this.id = _id;
            this.name = _name;
        }

        override public string ToString()
        {
            return this.name;
        }
    }
}
