// Datencontainer eines Menüeintrags.
using System;

namespace Quadconverter.Datatypes
{
    /// <summary>
    /// Fields only; strings start empty and numbers at zero, so an unset entry has list 0, none of
    /// the three values listed.
    /// </summary>
    public class CMenu
    {
        public string id = "";
        public string img = "";
        public string line1 = "";
        public string line2 = "";
        public UInt64 usergrps;
        public bool visibleInIPhone;
        public int list;                // 1 Raumliste, 2 Raum, 3 Funktion
        public long roomID;
        public string functionID = "";
        /// <summary>
        /// Three plugin slots, each an instance id with its position in the field that follows it.
        /// </summary>
        public long plugin1ID;
        public int plugin1Pos;
        public long plugin2ID;
        public int plugin2Pos;
        public long plugin3ID;
        public int plugin3Pos;
        public int op;                  // 1 setzen, sonst umschalten
        public Int64 ko;                // internes KO
        public string val = "";
        public int urlmode;             // 1 = url0, sonst url1..url5
        public bool sb;
        public string url0 = "";
        public string url1 = "";
        public string url2 = "";
        public string url3 = "";
        public string url4 = "";
        public string url5 = "";

        /// <summary>
        /// The constructor is empty; every default comes from the field initializers.
        /// </summary>
        public CMenu()
        {
        }
    }
}
