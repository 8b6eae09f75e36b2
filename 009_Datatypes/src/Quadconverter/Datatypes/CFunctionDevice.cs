// Datencontainer eines Geräts in einer Funktion.
using System;

namespace Quadconverter.Datatypes
{
    /// <summary>
    /// Fields only; the empty constructor leaves the numbers at zero, device null and caption
    /// empty.
    /// </summary>
    public class CFunctionDevice
    {
        public long id;
        public long deviceid;
        public CDevice device;
        public string caption = "";
        public UInt64 usergrps;
        public bool visibleInIPhone;

        public CFunctionDevice()
        {
        }
    }
}
