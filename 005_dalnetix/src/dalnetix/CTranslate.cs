// Translation of the client's '#key' texts from the client language file the transfer program writes (client_language.xml).
using System;
using System.Collections.Generic;
using System.Xml;

namespace dalnetix
{
    public static class CTranslate
    {
        private static Dictionary<string, string> transDict = new Dictionary<string, string>();

        /// <summary> The text of a '#key'; an unknown key, or any other text, comes back as it is. </summary>
        public static string translate(string _key)
        {
            string text;
            if (_key != null && _key.StartsWith("#") && transDict.TryGetValue(_key, out text))
                return text;
            return _key;
        }

        /// <summary>
        /// Reads &lt;text key default&gt;&lt;lang id value/&gt;&lt;/text&gt; entries: the value of the language _langCode, else default.
        /// </summary>
        public static void load(string _file, string _langCode)
        {
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.Load(_file);
                foreach (XmlElement text in xd.GetElementsByTagName("text"))
                {
                    XmlElement lang = (XmlElement)text.SelectSingleNode("lang[@id='" + _langCode + "']");
                    transDict[text.GetAttribute("key")] = lang != null ? lang.GetAttribute("value") : text.GetAttribute("default");
                }
            }
            catch (Exception e)
            {
                CLog.logError(typeof(CTranslate).FullName, e);
            }
        }
    }
}
