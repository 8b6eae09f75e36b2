namespace de.welvavia.config_framework
{
    /// <summary>
    /// Klasse die Szenen in der Queck-Station als Links bereit stellt
    /// </summary>
    public class CPluginLinkScene : CPluginLink
    {
        /// <summary>
        /// CTOR
        /// </summary>
        public CPluginLinkScene() { 
            // Only objects with ItemType 19101 can be dropped on this link.
            ItemType = LinkTypes.SCENE;
        }
    }
}
