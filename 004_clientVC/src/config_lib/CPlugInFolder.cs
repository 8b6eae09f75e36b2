/*
 * Loads device-template folder entries from an XML file into a dictionary keyed by their key
 * attribute, and answers icon and path lookups from it through the shared instance Devices.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace de.welvavia.config_lib
{
	public class CPlugInFolder
	{
		private static CPlugInFolder _Devices;
		public static CPlugInFolder Devices
		{
			get
			{
				if (_Devices == null)
					_Devices = new CPlugInFolder();
				return _Devices;
			}
		}

		public Dictionary<string, CPlugInFolderItem> _Folder = new Dictionary<string, CPlugInFolderItem>();
	
		public CPlugInFolder()
		{
		}

		public void Load(string _file)
		{
			_Folder.Clear();
			if (!File.Exists(_file))
				return;

			XmlReader reader = null;
			try
			{
				reader = XmlReader.Create(_file);
				while (reader.Read())
				{
					if (reader.NodeType != XmlNodeType.Element)
						continue;

					switch (reader.Name)
					{
						case "devicetpl":
							{
								CPlugInFolderItem row = new CPlugInFolderItem();
								// Absent icon attributes keep the item's default icon names.
								if (reader.GetAttribute("folder_icon") != null)
									row.FolderIcon = reader.GetAttribute("folder_icon");
								if (reader.GetAttribute("entry_icon") != null)
									row.EntryIcon = reader.GetAttribute("entry_icon");
								row.Key = reader.GetAttribute("key");
								// Path holds the translated text attribute, not a file path.
								row.Path = CTranslate.Lng.Translate(reader.GetAttribute("text"));
								
								// Entries without a key are skipped; a duplicate key makes
								// Dictionary.Add throw, which ends loading with the earlier
								// entries kept.
								if (row.Key != null && row.Key.Length > 0)
									_Folder.Add(row.Key, row);
							}
							break;
					}
				}
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		/// <summary>
		/// Falls back to _default when the key is null or unknown.
		/// </summary>
		public string GetEntryIcon(string _key, string _default)
		{
			if ((_key != null) && _Folder.ContainsKey(_key) && (_Folder[_key].EntryIcon != null))
				return _Folder[_key].EntryIcon;
			return _default;
		}

		public string GetFolderIcon(string _key, string _default)
		{
			if ((_key != null) && _Folder.ContainsKey(_key) && (_Folder[_key].FolderIcon != null))
				return _Folder[_key].FolderIcon;
			return _default;
		}

		/// <summary>
		/// An unknown key gives an empty string.
		/// </summary>
		public string GetPath(string _key)
		{
			if (_Folder.ContainsKey(_key))
				return _Folder[_key].Path;
			return "";
		}
	}
}
