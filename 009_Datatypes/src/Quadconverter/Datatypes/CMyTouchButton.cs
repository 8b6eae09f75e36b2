// Datencontainer einer Taste einer MyTouch-Seite.
using System;

namespace Quadconverter.Datatypes
{
    /// <summary>
    /// Carries the same target fields as CMenu (list, room, function, three plugin id/position
    /// pairs, op, ko, val, urlmode, sb, url0 to url5), with caption and close instead of the two
    /// text lines, user groups and iPhone flag.
    /// </summary>
    public class CMyTouchButton
    {
        public string id = "";
        public string img = "";
        public string caption = "";
        public bool close;
        public int list;
        public long roomID;
        public string functionID = "";
        public long plugin1ID;
        public int plugin1Pos;
        public long plugin2ID;
        public int plugin2Pos;
        public long plugin3ID;
        public int plugin3Pos;
        public int op;
        public Int64 ko;
        public string val = "";
        public int urlmode;
        public bool sb;
        public string url0 = "";
        public string url1 = "";
        public string url2 = "";
        public string url3 = "";
        public string url4 = "";
        public string url5 = "";

        public CMyTouchButton()
        {
        }
    }
}
