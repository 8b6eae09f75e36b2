/*
 * Looks up display texts for one language by keys that start with '#'. Setting _langCode selects
 * the language and empties the table. readTransData then parses an XML file or stream whose "text"
 * elements carry a key, a default and "lang" children; for each key it stores the value for the
 * selected language, or else the default. translate returns the stored text, or the key itself
 * when nothing applies. transDict is created only by the _langCode setter, so the language must be
 * set before reading data or translating a '#' key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace Quadconverter
{
    class CTranslate
    {
        private static string langCode;
        public static string _langCode
        {
            get { return CTranslate.langCode; }
            set
            {
                // Texts loaded for the previous language are dropped, so readTransData must be
                // called again after each change.
                CTranslate.langCode = value;
                CTranslate.transDict = new Dictionary<string, string>();      // Hier werden die Übersetzungen gespeichert
            }
        }

        private static Dictionary<string, string> transDict;
        
        static CTranslate()
        {
        }
        

        public static string translate(string _key)
        {
            // Example: "#save" with an entry returns that entry's text, while "save", "#missing"
            // and null come back unchanged.
            if (_key != null && _key.StartsWith("#") && CTranslate.transDict.ContainsKey(_key) )
            {
                // (nur) dann kann die Funktion etwas bringen:
                //      - nicht bei NULL
                //      - nur wenn das erste Zeichen '#' ist
                //      - gibt es einen Eintrag in der Liste.
                return CTranslate.transDict[_key];
            }
            else
                return _key;
        }

        public static void readTransData(string _xmlFile)
        {
            try
            {
                // Only errors while creating the reader end up in this catch and are logged as
                // fatal; parse errors are caught inside loadXmlData and logged there as warnings.
                XmlReader reader = XmlReader.Create(_xmlFile);
                CTranslate.loadXmlData(reader);
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString(), CLog.Errortype.fatal, "kfreadtransdata", CLog.Itemtype.none, 0);
            }
        }

        public static void readTransData(System.IO.Stream _xmlStream)
        {
            try
            {
                XmlReader reader = XmlReader.Create(_xmlStream);
                CTranslate.loadXmlData(reader);
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString(), CLog.Errortype.fatal, "kfreadtransdata", CLog.Itemtype.none, 0);
            }
        }
        
        
        private static void loadXmlData(XmlReader _xml)
        {
            try
            {
                if (_xml != null)
                {
                    // Moves to the root element; an empty root element means nothing is loaded.
                    _xml.MoveToContent();
                    if (!_xml.IsEmptyElement)
                    {
                        // Reads to the end of the document; every element named "text" that this
                        // loop reaches is handled, and all other elements are ignored.
                        while (_xml.Read())
                        {
                            if (_xml.NodeType == XmlNodeType.Element)
                            {
                                switch (_xml.Name)
                                {
                                    case "text":
                                        {

                                            // A missing attribute gives null; a null key makes the
                                            // dictionary throw, which ends loading with a warning,
                                            // and entries stored so far remain.
                                            string key = _xml.GetAttribute("key");
                                            string defaultText = _xml.GetAttribute("default");

                                            seekTranslation(key, defaultText, _xml);

                                            break;
                                        }

                                    default:
                                        {
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString(), CLog.Errortype.warning, "kwloadxml", CLog.Itemtype.none, 0);
            }
        }

        /// <summary>
        /// Consumes the children of the current "text" element and stops on its end tag, so
        /// loadXmlData continues with the next sibling.
        /// </summary>
        private static void seekTranslation(string _key, string _text, XmlReader _xml)
        {
            bool found = false;

            // An element such as <text key="#a" default="A"/> has no children, so its default is
            // stored right away.
            if (!_xml.IsEmptyElement)
            {
                string t = _xml.Name;
                while ( _xml.Read() )
                {
                    if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == t))
                        break;

                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "lang":
                                {

                                    string id = _xml.GetAttribute("id");
                                    string val = _xml.GetAttribute("value");

                                    // Example: with langCode "de", <lang id="de" value="X"/>
                                    // stores "X" for the key; if several children match, the last
                                    // one wins.
                                    if (id == CTranslate.langCode)
                                    {
                                        found = true;
                                        CTranslate.transDict[_key] = val;            // setze UebersetzungsTable
                                    }

                                    break;

                                }
                        }
                    }
                }
            }

            // The default is also stored when lang children exist but none match, so every
            // processed key gets an entry, which is null if the default attribute is missing.
            if (!found)
            {
                CTranslate.transDict[_key] = _text;                // setze UebersetzungsTable auf Default
            }
        }
    }
}
