/*
 * Keeps the skins read from design XML in a dictionary keyed by skin id, plus one selected skin id
 * for each of the menu, rooms and devices views. onDesignData must run before getSkin, because
 * getSkin reads that dictionary. A selected id comes either from the write-only setters or from
 * onDesignLayout. onDesignLayout fills only slots that are still zero, so an id set earlier, or
 * the first one read, is kept. getSkin maps a view constant to its skin, or returns null when
 * nothing is selected or the lookup fails.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ICSharpCode.SharpZipLib.Zip;

namespace dalnetix {
	public class CSkins {
		public const int kMenu    = 1;
		public const int kRooms   = 2;
		public const int kDevices = 3;

		/// <summary>
		/// Built anew on each onDesignData call; a repeated skin id replaces the earlier item.
		/// </summary>
		private static Dictionary<int,CSkinItem> hSkins;

		/// <summary>
		/// Zero means no skin is chosen, and getSkin then returns null.
		/// </summary>
		private static int layoutMenu;
		private static int layoutRooms;
		private static int layoutDevices;

		public static int _layoutMenu {
			set { layoutMenu = value; }
		}
		
		public static int _layoutRooms {
			set { layoutRooms = value; }
		}
		
		public static int _layoutDevices {
			set { layoutDevices = value; }
		}
		
		/// <summary>
		/// A selected id that is not in hSkins, or a dictionary not loaded yet, throws inside the
		/// try; the error is logged and the method returns null.
		/// </summary>
		public static CSkinItem getSkin(int _type) {
			try {
				switch(_type) {
					case kMenu :
						if(layoutMenu > 0)
							return hSkins[layoutMenu];
						break;
					case kRooms :
						if(layoutRooms > 0)
							return hSkins[layoutRooms];
						break;
					case kDevices :
						if(layoutDevices > 0)
							return hSkins[layoutDevices];
						break;
				}
			}
			catch(Exception e) {
				CLog.logError(e.ToString());
			}
			return null;
		}

		public static void onDesignData(XmlReader _xml) {
			hSkins = new Dictionary<int,CSkinItem>();
			if(!_xml.IsEmptyElement) {
				string nName = _xml.Name;
				while(_xml.Read()) {
					if((_xml.NodeType == XmlNodeType.EndElement) &&(_xml.Name == nName))
						break;
					if(_xml.NodeType == XmlNodeType.Element) {
						switch( _xml.Name ) {
							case "skin" :
								CSkinItem pItem = new CSkinItem();
								pItem.onDesignData(_xml);
								hSkins[pItem.myId] = pItem;
								break;
						}
					}
				}
			}
		}

		public static void onDesignLayout(XmlReader _xml) {
			if(!_xml.IsEmptyElement) {
				string nName = _xml.Name;
				while(_xml.Read()) {
					if((_xml.NodeType == XmlNodeType.EndElement) &&(_xml.Name == nName))
						break;
					if(_xml.NodeType == XmlNodeType.Element) {
						string strTemp = null;
						switch(_xml.Name) {
							case "menu" :
								strTemp = _xml.GetAttribute("skin");
								// The zero check keeps the first value, so a later menu element
								// cannot override it. int.Parse on a non-numeric value throws out
								// of this method, since nothing here catches it.
								if(strTemp != null && strTemp.Length > 0 && layoutMenu == 0)
									layoutMenu = int.Parse(strTemp);
								break;
							case "rooms" :
								strTemp = _xml.GetAttribute("skin");
								if(strTemp != null && strTemp.Length > 0 && layoutRooms == 0)
									layoutRooms = int.Parse(strTemp);
								break;
							case "devices" :
								strTemp = _xml.GetAttribute("skin");
								if(strTemp != null && strTemp.Length > 0 && layoutDevices == 0)
									layoutDevices = int.Parse(strTemp);
								break;
						}
					}
				}
			}
		}
	}
}
