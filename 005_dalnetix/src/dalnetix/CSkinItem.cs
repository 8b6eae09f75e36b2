/*
 * Holds one skin's button type and colour ids, read from an XML skin element, and builds icon file
 * names that cycle through those colours by position.
 */
using System.Collections.Generic;
using System.Xml;

namespace dalnetix
{

	public class CSkinItem
	{
		internal int myId = 0;
		private string myName = "";
		private string myBtnType = "";
		private List<string> myColorList = null;

		public CSkinItem()
		{
		}

		/// <summary>
		/// The colour index is the position modulo the colour count; three colours and position 4
		/// pick the second. Any failure is logged and yields skin_dummy.xaml.
		/// </summary>
		public string getIconName(int _pos)
		{
			string tmpName = "skin_dummy.xaml";
			int tmpCount = 9999;

			try
			{
				tmpCount = (_pos % myColorList.Count);
				tmpName = "skin_" + myBtnType + "_" + myColorList[tmpCount] + ".xaml";
			}
			catch
			{
				CLog.logError("CSkinItem " + myBtnType + " / " + tmpCount);
			}


			return tmpName;
		}

		internal void onDesignData(XmlReader _xml)
		{
			myId = int.Parse(_xml.GetAttribute("id"));
			myName = _xml.GetAttribute("name");
			myBtnType = _xml.GetAttribute("btn_type");

			myColorList = new List<string>();

			if (!_xml.IsEmptyElement)
			{
				while (_xml.Read())
				{
					// end of the skin data
					if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == "skin")
					{
						return;
					}
					else if (_xml.NodeType == XmlNodeType.Element)
					{
						switch (_xml.Name)
						{
							case "color":

								string colorId = _xml.GetAttribute("id");
								if (colorId != null)
								{
									myColorList.Add(colorId);
								}
								break;
						}
					}
				}
			}
		}
	}
}
