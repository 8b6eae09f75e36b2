namespace de.welvavia.config_framework
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    /// <summary>
    /// Klasse für das Einlesen der Icons
    /// </summary>
    public class CPluginImageManager
    {
        private string _PluginID = string.Empty;
        private string _BasePath = string.Empty;
        private Dictionary<string, List<CPluginImageItem>> _Categories = new Dictionary<string, List<CPluginImageItem>>();

        /// <summary>
        /// CTOR
        /// </summary>
		/// <param name="_pluginID">Namensattribut des geladenen Plugins, ist Basis für pfaddefinition für Icons, die pro Baustein enthalten sind.</param>
        /// <param name="_basePath">Absoluter Pfad für Kategorierung der gelesenene Icons</param>
        public CPluginImageManager(string _pluginID, string _basePath)
        {
            this._PluginID = _pluginID;
            this._BasePath = _basePath;
            // Folders are read once, here. Files added later are not seen, because nothing reads
            // the folders again.
            this.ReadDirectories();
        }

		/// <summary>
		/// Liest die Struktur mapped nach _basePath ein.
		/// </summary>
        private void ReadDirectories()
        {
            try
            {
                // A missing base path leaves the manager empty, without an error.
                if (Directory.Exists(this._BasePath))
                {
                    // Only direct subfolders are read, and each folder name becomes a category.
                    // Files directly under the base path and deeper folders are ignored.
                    string[] directories = Directory.GetDirectories(this._BasePath);

                    for (int i = 0; i < directories.Length; i++)
                    {
                        // Each folder catches its own errors, so one unreadable folder does not
                        // stop the others.
                        this.ReadDirectory(directories[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only when listing the base path fails. The error is logged and the
                // manager stays empty.
                CQConfig.FW.LogError(ex.Message);
            }
        }

		/// <summary>
		/// Liest die Pngs eines jeden Verzeichnis ein, welches unterhalb _basePath mappt
		/// </summary>
		/// <param name="_path">Verzeichnis wo die Pngs eingelesen werden</param>
        private void ReadDirectory(string _path)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(_path);
                string[] files = Directory.GetFiles(_path);

                for (int i = 0; i < files.Length; i++)
                {
                    string extension = Path.GetExtension( files[i] );

                    // ToLower makes the match case-insensitive, so "lamp.PNG" counts as well.
                    // Other files are skipped.
                    if( extension.ToLower().CompareTo( ".png" ) == 0) {

                        string name = Path.GetFileName( files[i] );
                        // Removes the four characters of ".png", which the extension check
                        // guarantees. For example, "lamp.png" becomes "lamp" and the key becomes
                        // "lamp.xaml".
                        string nameLessExtension = name.Substring( 0, name.Length - 4 );
                        string xamlName = nameLessExtension + ".xaml";
		        // With plugin ID "p1", folder "10_output" and file "lamp.png", the key is
		        // "#p1.10_output.lamp.xaml".
		        string i18n_id = "#" + this._PluginID + "." + di.Name + "." + xamlName;
			    // Without a translator set, CQConfig returns an empty string, so the item name is
			    // empty.
			    i18n_id = CQConfig.FW.Translate ( i18n_id );
			
                        CPluginImageItem item = new CPluginImageItem(files[i], i18n_id, xamlName );

                        // Categories are created on their first png file. A folder with no png
                        // files never becomes a category and counts as unknown.
                        if (this._Categories.ContainsKey(di.Name) == false)
                        {
                            this._Categories.Add(di.Name, new List<CPluginImageItem>());
                        }

                        // Items keep the order Directory.GetFiles returns, which is not guaranteed
                        // to be sorted.
                        this._Categories[di. Name].Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error here skips the remaining files of this folder. Items already added from
                // it are kept.
                CQConfig.FW.LogError(ex.Message);
            }
        }

		/// <summary>
		/// Prüft ob in einer Kategorie ein spezifisches Icon in der Liste vorhanden ist.
		/// </summary>
		/// <param name="_categorie">Welche Kategorie</param>
		/// <param name="_xamlKey">ist dieses Bild enthalten?</param>
		/// <returns>bool ob Icon vorhanden ist.</returns>
        public bool Contains(string _categorie, string _xamlKey)
        {
            // Matching uses the xaml key, such as "lamp.xaml", not the png path or the translated
            // name. A null category throws from ContainsKey.
            if (this._Categories.ContainsKey(_categorie))
            {
                for (int i = 0; i < this._Categories[_categorie].Count; i++)
                {
                    if (this._Categories[_categorie][i].Xaml.CompareTo(_xamlKey) == 0)
                    {
                        return true;
                    }
                }
			
            }
            return false;
        }

		/// <summary>
		/// Holt den Namen (übersetzt) eines Iconnamens.
		/// </summary>
		/// <param name="_categorie">Kategorie, in welcher das gewünschte Icon vorhanden ist.</param>
		/// <param name="_xamlKey">die präzise Datei in der CPluginImageItem-Liste</param>
		/// <returns>null wenn Icon nicht gefunden. Übersetztes String wenn vorhanden</returns>
        public string GetName(string _categorie, string _xamlKey)
        {
            // Contains runs first, so the loop below always finds an item. If keys repeat, the
            // first one in list order wins.
            if (this.Contains(_categorie, _xamlKey))
            {
                for (int i = 0; i < this._Categories[_categorie].Count; i++)
                {
                    if (this._Categories[_categorie][i].Xaml.CompareTo(_xamlKey) == 0)
                    {
                        return this._Categories[_categorie][i].Name;
                    }
                }
            }
            // Returned when the category or the key is unknown.
            return null;
        }

		/// <summary>
		/// Basispfad des Plugins für die Icons
		/// </summary>
		/// <value>String wo z.B.:"C:/Program/OPC-Server-Standart-Plugins/unified_plugin_list/icons/10_output"</value>
        public string BasePath
        {
            get
            {
                return this._BasePath;
            }
        }
        /// <summary>
        /// Listet alle Icons in einer Kategorie auf
        /// </summary>
        /// <param name="_categorie">zu holende Kategorie</param>
        /// <returns>Listung der Icons als Auflistung</returns>
        public List<CPluginImageItem> GetImages(string _categorie)
        {
            // A new list is returned, so callers can change it freely. The items are shared,
            // though, so setting Name on one changes it in the manager too.
            List<CPluginImageItem> list = new List<CPluginImageItem>();

            if (this._Categories.ContainsKey(_categorie)) {

                for( int i = 0; i < this._Categories[ _categorie ].Count; i++)
                {
                    list.Add(this._Categories[_categorie][i]);
                }

            }

            return list;
        }

		/// <summary>
		/// Iteriert über alle vorhandenen Ressourcen/Icons und wird an die aufrufende Stelle lokalisiert
		/// </summary>
        /// <param name="category">zu übersetzende Kategorie</param>
        /// <param name="prefix">Präfix, welches als Dateiname dient</param>
        public void Translate(string category, string prefix) {
            // Get the differences from filename to I18N-Key
            this.Translate( category, prefix, @"(.*)(\.xaml)", "$1" );
        }

		/// <summary>
		/// Automatische Bilderübersetzung
		/// </summary>
		/// <param name="category">iteriert über jedes Bild innerhalb einer Kategorie</param>
		/// <param name="prefix">text der vor dem dateinamen angehängt wird</param>
		/// <param name="pattern">Das pattern um welchem bearbeitet wird</param>
		/// <param name="substitution">das Wie und Was es bearbeitet werden soll</param>
        public void Translate(string category, string prefix, string pattern, string substitution) {

            // An unknown category does nothing, and the names from reading or an earlier Translate
            // call stay in place.
            if (this._Categories.ContainsKey( category )) {
                // ok ... get the pics i want to translate
                List<CPluginImageItem> pics = this._Categories[ category ];
                // With a null pattern the xaml name is used unchanged, giving a key such as "#" +
                // prefix + "lamp.xaml".
                Regex regEx = null;
                // compile it when neccessary
                if( pattern != null ) {
                    // A new compiled regex is built on every call. The overload with two arguments
                    // always passes a pattern.
                    regEx = new Regex( pattern, RegexOptions.Compiled );
                }
                // go through each item in the list
                foreach( CPluginImageItem pic in pics ) {
                    // get the filename
                    string name = pic.Xaml;
                    // check if there will happen pattern replacements
                    if( regEx != null ) {
                        // With the default pattern "(.*)(\.xaml)" and "$1", "lamp.xaml" becomes
                        // "lamp", so prefix "p1.icons." gives "#p1.icons.lamp". The translated
                        // name replaces the one set during reading.
                        name = regEx.Replace( name, substitution );
                    }
                    // put the 'Prefix' as I18N-Scope!
                    string key = "#" + prefix + name;
                    // get the translation
                    pic.Name = CQConfig.FW.Translate( key );
                }
            }
        }
    }
}
