namespace de.welvavia.config_framework
{
	/// <summary>
	/// Klasse die KOs in der Queck-Station als Links bereit stellt
	/// </summary>
    public class CPluginLinkCObject : CPluginLink
    {
		/// <summary>
		/// CTOR
		/// </summary>
        public CPluginLinkCObject() {
            // Starts as CO_ALL, so internal and EIB objects are both accepted until ChangeType
            // narrows it.
            this.ItemType = LinkTypes.CO_ALL;
        }

		/// <summary>
		/// Changes the type if the object is type of CO
		/// </summary>
		/// <param name="_type">ein temporärer Änderungstyp, der unterstützt wird.</param>
		/// <returns>false, falls _type nicht dort aufgelistet ist bzw. true</returns>
		public bool ChangeType(LinkTypes _type) {
			// Only the three CO kinds are allowed. Any other type returns false and leaves
			// ItemType unchanged.
			if(_type == LinkTypes.CO_ALL || _type == LinkTypes.CO_EIB || _type == LinkTypes.CO_INTERNAL) {
				this.ItemType = _type;
				return true;
			}
			return false;
		}

    }
}
