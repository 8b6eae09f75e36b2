namespace de.welvavia.config_framework
{
	/// <summary>
	/// Klasse ist ein Nachrichtenbausteinbild (XAML) welches ein Konfrontat der CPluginImageManager Funktionalität darstellt.
	/// </summary>
    public class CPluginImage
    {
        /// <summary>
        /// Null until Init is called. SetFile does nothing while it is null.
        /// </summary>
        private CPluginImageManager _Images;

        private string _Xaml = "";
        private string _Text = "";
        private string _AlternativeText = "";
        private string _Category = string.Empty;

        /// <summary>
        /// Kategorieverzeichnis des XAML Bildes
        /// </summary>
        public string Category
        {
            get
            {
                return this._Category;
            }
        }

        /// <summary>
        /// Darstellungstext.
        /// </summary>
        /// <returns>Falls der Text nicht vorhanden ist: Das gesetzte AlternativText-Feld sonst den Text</returns>
        public override string ToString()
        {
            // Null or empty text falls back to the alternative text. Before Init, and before any
            // SetFile has matched, both values are empty strings.
            if ( this._Text != null && this._Text.Length > 0 )
            {
                return this._Text;
            }
            return this._AlternativeText;
        }

        /// <summary>
        /// Initialisierung des Bildreferenzierenden XAMLS
        /// </summary>
		/// <param name="_mgr">Zu holender ImageMgr des Plugins</param>
		/// <param name="_category">Kategorieverzeichnis des XAML Bildes</param>
		/// <param name="_alternativeText">Alternativtext falls XAML Bild nichterreichbar</param>
        public void Init(CPluginImageManager _mgr, string _category, string _alternativeText)
        {
            this._Images = _mgr;
            this._Category = _category;
            this._AlternativeText = _alternativeText;
        }

		/// <summary>
		/// Setzt das XAML Bild in die Klasse wenn es in der Kategorie enthalten ist.
		/// </summary>
        /// <param name="_xaml">Dateiname des XAML Bildes</param>
        public void SetFile(string _xaml)
        {
            // An unknown file, an unknown category or a missing manager leaves the previous Xaml
            // and Text unchanged and raises no error.
            if (this._Images != null && this._Images.Contains(this._Category, _xaml))
            {
                this._Xaml = _xaml;
                // The text is the manager's translated name. If translation returned an empty
                // string, ToString falls back to the alternative text.
                this._Text = this._Images.GetName(this._Category, _xaml);
            }
        }

		/// <summary>
		/// Holt das XAML Bild
		/// </summary>
		/// <returns>Dateiname des XAML Bildes</returns>
        public string GetFile()
        {
            return this._Xaml;
        }

		/// <summary>
		/// Hohlt den Bildmanager des aufrufenden Plugins.
		/// </summary>
		/// <returns>Objekt CPluginImageManager</returns>
        public CPluginImageManager GetImageManager()
        {
            return this._Images;
        }
    }
}
