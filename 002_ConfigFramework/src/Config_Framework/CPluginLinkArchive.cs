namespace de.welvavia.config_framework
{
	/// <summary>
	/// Klasse die Archive in der Queck-Station als Links bereit stellt
	/// </summary>
    public class CPluginLinkArchive : CPluginLink
    {
        /// <summary>
        /// CTOR
        /// </summary>
        public CPluginLinkArchive() {
            // Only objects with ItemType 16201 can be dropped on this link.
            ItemType = LinkTypes.ARCHIVE_ITEM;
        }
    }
}
