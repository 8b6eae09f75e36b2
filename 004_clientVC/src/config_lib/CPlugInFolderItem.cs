/*
 * One device-template folder entry, preset with default icon file names used when attributes are
 * absent.
 */
namespace de.welvavia.config_lib
{
	public class CPlugInFolderItem
	{
		public string Path = "";
		public string Key = "";
		public string FolderIcon = "folder.ico";
		public string EntryIcon = "qdevicetpl.ico";

		public CPlugInFolderItem()
		{
		}
	}
}
