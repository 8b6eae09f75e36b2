/*
 * Declares how user settings are written to XML and read back from XML.
 */
using System.Xml;

namespace dalnetix.UI.Popup
{
    public interface IUserSettings
    {
        void writeUserSettings(XmlWriter xml);
        void onLoadUserSettings(XmlReader xml);
    }
}
