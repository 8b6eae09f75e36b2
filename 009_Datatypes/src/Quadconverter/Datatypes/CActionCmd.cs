// Datencontainer eines Befehls einer Schaltuhr-Aktion (interface.xml <cmd slot op value source/>).
namespace Quadconverter.Datatypes
{
    /// <summary>
    /// value starts as an empty string, while slot and source start null.
    /// </summary>
    public class CActionCmd
    {
        public int op;
        public CSlot slot;
        public CSlot source;
        public string value = "";

        public CActionCmd()
        {
        }
    }
}
