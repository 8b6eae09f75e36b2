/*
 * Describes a culture by language code, country code, optional compatibility code, keyboard code
 * and an id, built directly or from the "culture" elements of an XML file. LoadAvailableCultures
 * fills the static list that AvailableCultures exposes, and GetCurrentCulture scans a file for the
 * first matching culture. The By... methods return predicates for picking entries from such a
 * list. Each instance also gets two lookup keys made from fixed prefixes and its codes. Default,
 * de-DE, stands in where no file or no match exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;

namespace dalnetix.L10N
{
    public sealed class CultureProxy
    {
        #region Static

        private const string CountryKeyPrefix = "#iso.country.";
        private const string LanguageKeyPrefix = "#iso.language.";

        private static List<CultureProxy> cultures;
        private static ReadOnlyCollection<CultureProxy> availableCultures;

        public static ReadOnlyCollection<CultureProxy> AvailableCultures
        {
            get
            {
                // Reading this before LoadAvailableCultures has run throws, because cultures is
                // still null. The wrapper is a live view, so cultures added later show up in it.
                if (availableCultures == null)
                {
                    availableCultures = cultures.AsReadOnly();
                }

                return availableCultures;
            }
        }

        public static CultureProxy Default
        {
            // Each read creates a new instance with id 0.
            get { return new CultureProxy("de", "DE"); }
        }

        public static Func<CultureProxy, bool> ByCode(string code)
        {
            return delegate(CultureProxy item)
            {
                // Name is "language-country", compared case-sensitively, for example "de-DE".
                return item.Name.Equals(code);
            };
        }

        public static Func<CultureProxy, bool> ByLanguage(string language)
        {
            return delegate(CultureProxy item)
            {
                return item.Language.Equals(language);
            };
        }

        public static Func<CultureProxy, bool> ByLang(string lang)
        {
            return delegate(CultureProxy item)
            {
                // A longer code is cut to its first two characters, so "de-AT" is compared as "de"
                // against Lang; a one-character code makes Substring throw.
                return item.Lang.Equals(lang.Length == 2 ? lang : lang.Substring(0, 2));
            };
        }

        #endregion

        private string country;
        private string countryKey;
        private string language;
        private string languageKey;
        private string lang;
        private string keyboard;
        private int id;

        public CultureProxy(string language, string country)
            : this(0, language, country)
        { }

        public CultureProxy(int id, string language, string country)
        {
            this.id = id;
            this.language = language;
            this.country = country;

            CreateLocalizationKeys();
        }

        private CultureProxy(int id, XmlReader xml)
        {
            this.id = id;

            LoadData(xml);
            CreateLocalizationKeys();
        }

        public string Country
        {
            get { return country; }
        }

        public string Language
        {
            get { return language; }
        }

        public string Lang
        {
            get { return String.IsNullOrEmpty(lang) ? language : lang; }
        }

        public string Keyboard
        {
            get { return keyboard; }
        }

        public string CountryKey
        {
            get { return countryKey; }
        }

        public string LanguageKey
        {
            get { return languageKey; }
        }

        public string Name
        {
            get { return language + '-' + country; }
        }

        public int ID
        {
            get { return id; }
        }

        public static CultureProxy GetCurrentCulture(string file, string language, string country)
        {
            CultureProxy culture = null;

            if (File.Exists(file))
            {
                using (XmlReader xml = XmlReader.Create(file))
                {
                    culture = FindCulture(xml, language, country);
                }
            }

            // A missing file and a file with no matching element both give Default.
            return culture ?? Default;
        }

        public static void LoadAvailableCultures(string file)
        {
            // Dropping the wrapper is harmless, because the next read rebuilds it. cultures itself
            // is never cleared, so a second load appends the file's cultures again with ids
            // restarting at 0, and a missing file adds another Default each time.
            if (availableCultures != null)
            {
                availableCultures = null;
            }

            if (File.Exists(file))
            {
                if (cultures == null)
                {
                    cultures = new List<CultureProxy>(24);
                }

                using (XmlReader xml = XmlReader.Create(file))
                {
                    LoadCultures(xml);
                }
            }
            else
            {
                if (cultures == null)
                {
                    cultures = new List<CultureProxy>();
                }

                cultures.Add(Default);
            }
        }

        private static CultureProxy FindCulture(XmlReader xml, string language, string country)
        {
            if (language == null)
                return null;

            // Ids count culture elements in document order from 0, as LoadCultures does, so a
            // culture found here has the same id it gets in the loaded list.
            int id = 0;

            xml.MoveToContent();

            while (xml.Read())
            {
                if (xml.NodeType == XmlNodeType.Element)
                {
                    switch (xml.Name)
                    {
                        case "culture":
                            // ReadSubtree limits the constructor to this one element; disposing it
                            // leaves the outer reader after the element, so the scan continues.
                            using (XmlReader subtree = xml.ReadSubtree())
                            {
                                CultureProxy culture = new CultureProxy(id++, subtree);

                                // Without a country, a culture matches on its language code or its
                                // compatibility code. With a country, && binds before ||, so the
                                // test is language and country both equal, or compatibility code
                                // equal to the requested language; a compatibility-code match
                                // ignores the country.
                                if (String.IsNullOrEmpty(country))
                                {
                                    if (culture.language == language || culture.lang == language)
                                    {
                                        return culture;
                                    }
                                }
                                else if (culture.language == language && culture.country == country || culture.lang == language)
                                {
                                    return culture;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            return null;
        }

        private static void LoadCultures(XmlReader xml)
        {
            int id = 0;

            xml.MoveToContent();

            while (xml.Read())
            {
                if (xml.NodeType == XmlNodeType.Element)
                {
                    switch (xml.Name)
                    {
                        case "culture":
                            using (XmlReader subtree = xml.ReadSubtree())
                            {
                                CultureProxy culture = new CultureProxy(id++, subtree);
                                cultures.Add(culture);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }

        private void LoadData(XmlReader xml)
        {
            // The reader starts on the culture element and the loop walks its descendants; a
            // repeated element overwrites the earlier value, and a missing attribute leaves null.
            xml.MoveToContent();

            while (xml.Read())
            {
                if (xml.NodeType == XmlNodeType.Element)
                {   
                    switch (xml.Name)
                    {
                        case "language":
                            language = xml.GetAttribute("code");
                            lang = xml.GetAttribute("compatibilityCode");
                            break;
                        case "country":
                            country = xml.GetAttribute("code");
                            break;
                        case "keyboard":
                            keyboard = xml.GetAttribute("code");
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void CreateLocalizationKeys()
        {
            // For language "de" and country "DE" this gives "#iso.language.de" and
            // "#iso.country.DE"; a null code leaves just the prefix.
            languageKey = LanguageKeyPrefix + language;
            countryKey = CountryKeyPrefix + country;
        }
    }
}
