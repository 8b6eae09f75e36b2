/*
 * Declares a type that fills itself from an XmlReader.
 */
using System.Xml;

namespace dalnetix.Data
{
    public interface IData
    {
        void LoadData(XmlReader xml);
    }
}
