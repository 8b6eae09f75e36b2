// Datencontainer eines Geräts (Instanz einer Vorlage) im Quad-Projekt.
using System;
using System.Collections.Generic;

namespace Quadconverter.Datatypes
{
    /// <summary>
    /// Datencontainer eines Geräts
    /// </summary>
    public class CDevice
    {
        public long id;
        public string caption = "";
        /// <summary>
        /// ID der Vorlage (project.xml), aufgelöst in tpl
        /// </summary>
        public string tplID = "";
        public CTemplate tpl;
        /// <summary>
        /// Nummer der Untervorlage (0 = keine)
        /// </summary>
        public int subtplID;
        public bool has_timer;
        public Int64 timer_id;
        /// <summary>
        /// Slot der Vorlage -> internes KO / Szene / Sequenz
        /// </summary>
        public Dictionary<CSlot, Int64> tplToslotIDs;
        /// <summary>
        /// Parameter der Vorlage -> Wert
        /// </summary>
        public Dictionary<CParameter, string> tpl2Params;

        /// <summary>
        /// Linear search. With duplicate ids the first match wins. Returns null for a null list or
        /// when nothing matches.
        /// </summary>
        public static CDevice getDeviceByID(long _id, List<CDevice> _l)
        {
            if (_l != null)
                foreach (CDevice d in _l)
                {
                    if (d.id == _id)
                        return d;
                }
            return null;
        }

        /// <summary>
        /// leerer Konstruktor
        /// </summary>
        public CDevice()
        {
            // Lookups use CSlot's and CParameter's own equality, so both maps start empty and are
            // filled per device.
            tplToslotIDs = new Dictionary<CSlot, long>();
            tpl2Params = new Dictionary<CParameter, string>();
        }

        public override string ToString()
        {
            return caption + " [" + id.ToString() + "]";
        }
    }
}
