/*
 * Holds a room's data along with per-device overrides for user group, caption and iPhone
 * visibility. Each override is kept twice: once keyed by device ID and once keyed by the CDevice
 * object. The constructor creates all six maps empty, so callers can add entries without null
 * checks. getRoomByID finds a room in a list by linear search.
 */
using System;
using System.Collections.Generic;

namespace Quadconverter.Datatypes
{
    /// <summary>
    /// Datencontainer eines Raums
    /// </summary>
    public class CRoom
    {
        /// <summary>
        /// Raum-ID (Gruppen-ID)
        /// </summary>
        public long id;

        /// <summary>
        /// Nutzergruppe
        /// </summary>
        public UInt64 usergroup;

        /// <summary>
        /// Bezeichnung
        /// </summary>
        public string text = "";
        /// <summary>
        /// floor and floorID are separate fields, and nothing in this class keeps them in step, so
        /// code that sets one must set the other itself.
        /// </summary>
        public CFloor floor;
        /// <summary>
        /// Ferneingabe
        /// </summary>
        public string ftext = "";
        /// <summary>
        /// Hintergund-Grafik
        /// </summary>
        public string bgimg = "";
        public long floorID;
        public Dictionary<long, UInt64> deviceIDsToUsergroup;
        public Dictionary<CDevice, UInt64> devicesToUsergroup;
        public Dictionary<long, string> deviceIDsToCaption;
        public Dictionary<CDevice, string> devicesToCaption;
        public Dictionary<long, bool> deviceIDsToIphoneVisibility;
        public Dictionary<CDevice, bool> devicesToIphoneVisibility;
        
        /// <summary>
        /// Raum nach ID suchen
        /// </summary>
        /// <param name="_id"></param>
        /// <param name="_tpls"></param>
        /// <returns></returns>
        public static CRoom getRoomByID(long _id, List<CRoom> _tpls)
        {
            // A null list returns null, the same as no match, and with duplicate IDs the first
            // room in list order wins.
            if (_tpls != null)
                foreach (CRoom tpl in _tpls)
                {
                    if (tpl.id.Equals(_id))
                        return tpl;
                }
            return null;
        }

        /// <summary>
        /// leerer Konstruktor
        /// </summary>
        public CRoom()
        {
            deviceIDsToUsergroup = new Dictionary<long, ulong>();
            devicesToUsergroup = new Dictionary<CDevice, ulong>();
            deviceIDsToCaption = new Dictionary<long, string>();
            devicesToCaption = new Dictionary<CDevice, string>();
            deviceIDsToIphoneVisibility = new Dictionary<long, bool>();
            devicesToIphoneVisibility = new Dictionary<CDevice, bool>();
        }

        /// <summary>
        /// For example, text "Kitchen" and id 12 give "Kitchen [12]".
        /// </summary>
        public override string ToString()
        {
            return text + " [" + this.id.ToString() + "]";
        }

    }
}
