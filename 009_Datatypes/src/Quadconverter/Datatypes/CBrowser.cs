/*
 * Holds one web address entry: an ID, a user-group mask, a caption and six URL slots, with urlmode
 * starting at 1 and all strings empty.
 */
using System;

namespace Quadconverter.Datatypes
{
    /// <summary>
    /// Datencontainer einer Webadresse
    /// </summary>
    public class CBrowser
    {
        public long id;
        public UInt64 usergrps;
        public int urlmode = 1;
        public bool sb;

        public string caption = "";
        public string url0 = "";
        public string url1 = "";
        public string url2 = "";
        public string url3 = "";
        public string url4 = "";
        public string url5 = "";

        public CBrowser()
        {
        }
    }
}
