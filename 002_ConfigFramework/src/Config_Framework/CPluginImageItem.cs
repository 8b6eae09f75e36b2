namespace de.welvavia.config_framework
{
    /// <summary>
    /// Hält das XAML ICON-Objekt im Speicher als lokalen, statischen Verweis, resett bei neustart
    /// </summary>
    public class CPluginImageItem
    {
        public string Xaml = string.Empty;
        public string Preview = string.Empty;
        public string Name = string.Empty;

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="_fullPath">Voller Pfad des Icons</param>
        /// <param name="_name">übersetzter Dateiname oder</param>
        /// <param name="_xamlKey">sonstiger manueller deklarierter Name.</param>
        public CPluginImageItem(string _fullPath, string _name, string _xamlKey)
        {
            // Xaml holds the key ending in ".xaml", Preview holds the full path of the png file,
            // and Name holds the translated text. The parameter order differs from the field
            // order.
            this.Xaml = _xamlKey;
            this.Preview = _fullPath;
            this.Name = _name;
        }
    }
}
