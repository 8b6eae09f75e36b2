namespace de.welvavia.config_framework
{
    /// <summary>
    /// Klasse CHsBase die jedes KO, Archiv oder Sequenz result illustriert
    /// </summary>
    public class CHsBase
    {

        /// <summary>
        /// All four fields are protected and their properties are read-only, so only subclasses can
        /// set the type and the IDs.
        /// </summary>
        protected int _ItemType;
        protected int _ID;
        protected int _PID;
        protected int _GID;

		/// <summary>
		/// Welchen Types ist das Objekt?
		/// </summary>
        public int ItemType
        {
            get
            {
                return this._ItemType;
            }
        }

		/// <summary>
		/// Next ID
		/// </summary>
		/// <value>id als int</value> 
        public int ID
        {
            get
            {
                return this._ID;
            }
        }

		/// <summary>
		/// Einzuordnender Container (Top, 1- Bit-Pos, 3-... etc.):
		/// </summary>
		/// <value>PID als int</value>
        public int PID
        {
            get
            {
                return this._PID;
            }
        }

		/// <summary>
		/// Gruppenzugehörigkeit des Objektes (Tableneintrag des Objektes)
		/// </summary>
		/// <value>GID als int</value>
        public int GID
        {
            get
            {
                return this._GID;
            }
        }

		/// <summary>
		/// Liefert den Anzeigenamen, wenn nötig erweitern.
		/// </summary>
		/// <returns><value>null</value> wenn kein "Caption" definiert ist und vererbt werden soll.</returns>
        public virtual string GetCaption() { 
			// Returning null here makes ResolveLink write null into CPluginLink.Text for every
			// subclass that does not override GetCaption.
			return null; 
		}

    }
}
