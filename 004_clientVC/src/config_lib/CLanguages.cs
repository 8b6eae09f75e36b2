/*
 * Loads the list of selectable languages from an XML file into a shared instance reached through
 * Lng.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace de.welvavia.config_lib
{
	public class CLanguages
	{
		#region defines
		private static CLanguages _Lng;
		/// <summary>
		/// Created on first access and reused afterwards.
		/// </summary>
		public static CLanguages Lng
		{
			get
			{
				if (_Lng == null)
					_Lng = new CLanguages();
				return _Lng;
			}
		}

		public List<CLanguageItem> Data = new List<CLanguageItem>();
		#endregion

		public void Init(string _file)
		{
			// Cleared first, so a missing file leaves an empty list and a failing read leaves a
			// partial one; read errors are not caught and reach the caller.
			Data.Clear();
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
						case "language":
							{
								CLanguageItem row = new CLanguageItem();
								row.Code = reader.GetAttribute("code");
								row.Text = reader.GetAttribute("text");
								if (row.Code != null && row.Text != null)
									Data.Add(row);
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
	}
}
