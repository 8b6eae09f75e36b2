/*
 * Maps key ids to the text a page shows and types, read from the "key" children of one page
 * element. A repeated id keeps the last text. A missing or bad id stops loading, and the error is
 * logged.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;

using System.Xml;

namespace dalnetix {
	internal class CTastaturLayoutPage {
		internal CTastaturLayoutPage() {
			keyDict = new Dictionary<int,string>();
		}
		
		internal void load(XmlReader xml) {
			try {
				if(!xml.IsEmptyElement) {
					string nName = xml.Name;
					while( xml.Read() ) {
						if((xml.NodeType == XmlNodeType.EndElement) &&(xml.Name == nName))
							break;
						if(xml.NodeType == XmlNodeType.Element) {
							string strTemp;
							switch(xml.Name) {
								case "key" :
									int id = int.Parse(xml.GetAttribute("id"));
									strTemp = xml.GetAttribute("text");
									keyDict[id] = strTemp;
									break;
							}
						}
					}
				}
			}
			catch(Exception e) {
				CLog.logError(this.GetType().FullName, e);
			}
		}
		
		/// <summary>
		/// An unknown id gives an empty string, which CTastatur shows as a blank label and does not
		/// type.
		/// </summary>
		internal string getText(int id) {
			if(keyDict.ContainsKey(id))
				return keyDict[id];
			else
				return string.Empty;
		}
		
		private Dictionary<int,string> keyDict;
	}
}
