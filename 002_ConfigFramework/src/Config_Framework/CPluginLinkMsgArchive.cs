namespace de.welvavia.config_framework
{
    /// <summary>
    /// Klasse die MSG-Archive in der Queck-Station als Links bereit stellt
    /// </summary>
    public class CPluginLinkMsgArchive : CPluginLink
    {
        /// <summary>
        /// CTOR
        /// </summary>
        public CPluginLinkMsgArchive() {
            // Only objects with ItemType 16300 can be dropped on this link.
            ItemType = LinkTypes.MSG_ARCHIVE;
        }
    }
}
