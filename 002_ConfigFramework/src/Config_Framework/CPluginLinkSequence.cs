namespace de.welvavia.config_framework
{
	/// <summary>
	/// Klasse die Sequenzen in der Queck-Station als Links bereit stellt
	/// </summary>
    public class CPluginLinkSequence : CPluginLink
    {
        /// <summary>
        /// CTOR
        /// </summary>
        public CPluginLinkSequence() { 
            // Only objects with ItemType 19001 can be dropped on this link.
            ItemType = LinkTypes.SEQUENCE;
        }
    }
}
