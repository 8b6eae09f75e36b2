namespace de.welvavia.config_framework
{
    /// <summary>
    /// Klasse die CamArchive in der Queck-Station als Links bereit stellt
    /// </summary>
    public class CPluginLinkCamArchive : CPluginLink
    {
        /// <summary>
        /// CTOR
        /// </summary>
        public CPluginLinkCamArchive() {
            // Only objects with ItemType 16100 can be dropped on this link.
            ItemType = LinkTypes.CAM_ARCHIVE;
        }
    }
}
