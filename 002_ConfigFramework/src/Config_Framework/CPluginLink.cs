namespace de.welvavia.config_framework
{
	/// <summary>
	/// Base Objekt für Links in der Stad CO "Queck-Station"
	/// </summary>
    public class CPluginLink
    {
        //textuelle Representation des Links
        public string Text = string.Empty;
        //ID des einheitlichen Verknüpfungsobjekts
        public int ID;
        //Art des weiterzuleitenden Elementes
        public LinkTypes ItemType;

		/// <summary>
		/// usercontrol objekt festlegung
		/// </summary>
		/// <returns><value>Text</value> für die View.</returns>
        public override string ToString()
        {
            return this.Text;
        }

		/// <summary>
		/// Virtuelle Trickmethode für externe Verknüpfung
		/// </summary>
		/// <returns>Aufruf der Rückgabe der entsprechenden Überklasse</returns>
        public virtual bool CallExternalLink()
        {
            // The base class has no external target and always reports false. Subclasses override
            // this to act on the link.
            return false;
        }

		/// <summary>
		/// Initialisation
		/// </summary>
		/// <param name="_id">der mindestens Typ spezifizieren, Next ID</param>
        public void SetID(int _id)
        {
            this.ID = _id;
            // ResolveLink runs after the assignment and may reset ID to 0 when no object is found,
            // so ID can differ from _id afterwards.
            CQConfig.FW.ResolveLink(this, _id);
        }

		/// <summary>
		/// ist das KO drag&amp;drop tauglich
		/// </summary>
		/// <param name="_obj">zu prüfendes CHsBase Objekt</param>
		/// <returns>true falls tauglich, sonst immer false</returns>
        public bool CanDrop(CHsBase _obj)
        {
            // CO_ALL is not a real item type. It accepts both internal (11001) and EIB (11002)
            // communication objects.
            if (_obj != null && this.ItemType == LinkTypes.CO_ALL)
            {
                if (_obj.ItemType == 11002 || _obj.ItemType == 11001)
                {
                    return true;
                }
            }
            // In every other case the object's numeric ItemType must equal the LinkTypes value
            // exactly.
            if (_obj != null && this.ItemType == (LinkTypes)_obj.ItemType)
            {
                return true;
            }
            return false;
        }
    }
}
