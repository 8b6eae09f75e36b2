/*
 * Keeps lists of icon names per icon set, keyed as "internalID:setID". loadData fills them from
 * XML, and GetIconSet returns them, as template parameters do with their iconset attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace de.welvavia.config_lib
{
	public class CIconSet
	{
		static private CIconSet myItem;

		/// <summary>
		/// One shared instance, created on the first read of _item.
		/// </summary>
		static public CIconSet _item
		{
			get
			{
				if(myItem == null)
				{
					myItem = new CIconSet();
				}
				return myItem;
			}
		}
		
		private Dictionary<string, List<string>> myIcons = new Dictionary<string, List<string>>();

		public CIconSet()
		{
		}

		public void loadData(string myInternalID, XmlReader _xml)
		{
			string id = "0";
			List<string> icons = new List<string>();

			// An internal ID "pkg" and an id attribute "2" give the key "pkg:2"; a missing id
			// attribute gives "pkg:".
			id = myInternalID + ":" + _xml.GetAttribute("id");

			if (!_xml.IsEmptyElement)
			{
				String element = _xml.Name;
				while (_xml.Read())
				{
					if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == element)
						break;
					else if (_xml.NodeType == XmlNodeType.Element)
					{
						String elementName = _xml.Name;
						switch (elementName)
						{
							case "icon":
								string val = _xml.GetAttribute("name");
								icons.Add(val);
								break;
						}
					}
				}
			}

			// A set with no icons is not stored; a set with icons replaces any earlier list under
			// the same key.
			if(icons.Count > 0)
			{
				myIcons[id] = icons;
			}
		}
		
		public List<string> GetIconSet(string _id)
		{
			if(_id == null)
				return null;
			if(myIcons.ContainsKey(_id))
			{
				return myIcons[_id];
			}
			return null;
		}
	}
}
