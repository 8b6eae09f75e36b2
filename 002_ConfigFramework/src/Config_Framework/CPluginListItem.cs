namespace de.welvavia.config_framework
{
    /// <summary>
    /// Defintion Klasse des Eintrages der Items innerhalb der ListView eines Plugins
    /// </summary>
    public class CPluginListItem
    {
        private int _ID;
        private object _Tag;

		/// <summary>
		/// Key erfüllter Wert
		/// </summary>
		/// <value>int wert</value>
        public int ID
        {
            get
            {
                return this._ID;
            }
        }

		/// <summary>
		/// Keyfeld
		/// </summary>
		/// <value>Anzeigeobjekt (im WPF: String)</value>
        public object Tag
        {
            get
            {
                return this._Tag;
            }
        }

		/// <summary>
		/// CTOR
		/// </summary>
		/// <param name="_id">Die ID, welche die Zeile in der Grid in einem Plugin repraesentiert</param>
		/// <param name="_tag">Anzeigetag der Zeile.</param>
        public CPluginListItem(int _id, object _tag)
        {
            // ID and Tag are fixed here. Neither property has a setter, so a changed row needs a
            // new item.
            this._ID = _id;
            this._Tag = _tag;
        }

		/// <summary>
		/// Toplevel Definition um den darzustellenden Inhalt zu holen.
		/// </summary>
		/// <returns>Wenn _Tag nichts hält: Leerstring. Sonst die einfache Übergabe der Return-Methode.</returns>
        public override string ToString()
        {
            // A null tag gives an empty string instead of a NullReferenceException. Any other tag
            // uses its own ToString.
            if (this._Tag != null)
            {
                return this._Tag.ToString();
            }
            return "";
        }
    }
}
