using System.Collections.Generic;
using System;
using System.Windows.Forms;
using Quadconverter;
using Quadconverter.OutputFiles;
using ICSharpCode.SharpZipLib.Zip;

namespace Quadconverter.Datatypes
{
    public class CFloor
    {
        public long id;                         // internal id of floor
        public UInt64 usergroup;                // premissions of this floor
        public string text = "";                // floor name
        public List<CFloor> childFloors;        // floors in this floor
        public List<CRoom> childRooms;          // rooms in this floor

        public long pidNo = 0;                  // max number of plugin instances
        public bool isChild = false;            // is a child item in a more complex item

        /// <summary>
        /// Searches only the given list and not childFloors. Returns the first floor with the id,
        /// or null for a null list or no match.
        /// </summary>
        public static CFloor getFloorByID(long _id, List<CFloor> _tpls)
        {
            if (_tpls != null)
            {
                foreach (CFloor f in _tpls)
                {
                    if (f.id.Equals(_id))
                        return f;
                }
            }
            return null;
        }

        public CFloor()
        {
            childFloors = new List<CFloor>();
            childRooms = new List<CRoom>();
        }

        public override string ToString()
        {
            // e.g. "Ground [3]".
            return this.text + " [" + this.id + "]";
        }

    }
}
