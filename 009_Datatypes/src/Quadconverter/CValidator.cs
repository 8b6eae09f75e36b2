// Prüft, ob eine XML-Datei (z.B. template.xml einer Vorlage) gelesen werden kann.
using System;
using System.Xml;

namespace Quadconverter
{
    class CValidator
    {
        /// <summary>
        /// true, wenn die Datei als XML geladen werden kann; false (mit Warnung) bei fehlender oder fehlerhafter Datei.
        /// </summary>
        public static bool validateXML(string _file)
        {
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.Load(_file);
                return true;
            }
            catch (Exception e)
            {
                CLog.logError("Datei '" + _file + "' ist kein gültiges XML: " + e.Message, CLog.Errortype.warning, "kwxmlinv", CLog.Itemtype.template, _file);
                return false;
            }
        }
    }
}
