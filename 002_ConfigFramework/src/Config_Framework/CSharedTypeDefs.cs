namespace de.welvavia.config_framework
{
	/// <summary>
	/// enum für Gridzeilentypen
	/// </summary>
    public enum GridLineType
    {
        /// <summary>
        /// Standard comes first and has value zero, which is what a field gets when it assigns no
        /// line type.
        /// </summary>
        Standard,
        Link,
        External,
        List,
        ImageLink,
        Checkbox,
        Group
    }
	
	/// <summary>
	/// enum für Bewegung innerhalb der Pluginlistaufzählung
	/// </summary>
    public enum MoveItemDirection
    {
        Up,
        Down
    }
	
	/// <summary>
	/// enum für die Veränderung an einem KO in der Datenbank / nach der Selektion
	/// </summary>
    public enum ItemChangedTypes
    {
        None,
        Changed,
        /// <summary>
        /// Removed is set to 3 explicitly, and no member has value 2.
        /// </summary>
        Removed = 3
    }
	
	/// <summary>
	/// enum für die unterstützten DD-Links in der Queck-Station
	/// </summary>
    public enum LinkTypes
    {
        None = 0,
        /// <summary>
        /// CanDrop casts CHsBase.ItemType to LinkTypes, so these numbers must match the item type
        /// numbers. CO_ALL stands for CO_INTERNAL and CO_EIB together.
        /// </summary>
        CO_ALL = 911001,
        CO_INTERNAL = 11001,
        CO_EIB = 11002,
        ARCHIVE_ITEM = 16201,
        MSG_ARCHIVE = 16300,
        SEQUENCE = 19001,
		SCENE = 19101,
		CAM_ARCHIVE = 16100
    }
	
	/// <summary>
	/// enum für die Umwelt der Pop-Up-Dialoge von Links E.g. "LinksNachAussen"
	/// </summary>
    public enum DragDropDestination
    {
        Grid = 1,
        List = 2
    }
}
