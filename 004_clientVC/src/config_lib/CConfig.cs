/*
 * Holds the client's settings as public static fields and stores part of them in a small XML file.
 * readConfigData remembers the file path and overwrites fields from matching elements, using fixed
 * defaults when a number or flag does not parse. SaveConfigData rewrites that same path, so it
 * does nothing until readConfigData has run. MoveLocalSetting moves one file into SettingsPath,
 * which must already be set. Errors inside their try blocks go to CLog.Error instead of
 * propagating.
 */
using System;
using System.IO;
using System.Xml;

namespace de.welvavia.config_lib
{
	public static class CConfig
	{
		#region defines

		/// <summary>
		/// Path of the configuration file, set by readConfigData even when the file does not exist,
		/// so a later save can create it.
		/// </summary>
		private static string _XmlFile = string.Empty;

		public static string LanguageCode = "de";
		public static string DefaultCode = "de";
		#region root pfad
		public static string ClientPath = string.Empty;
		public static string PluginPath = string.Empty;
		public static string TemplatePath = string.Empty;
		public static string PreviewPath = string.Empty;
		public static string DefaultProject = string.Empty;
		public static string ImagesPath = string.Empty;
		public static string BasePath = string.Empty;
		public static string HelpPath = string.Empty;
		public static string SettingsPath = string.Empty;
		public static string UserDataPath = string.Empty;
		public static string TempPath = string.Empty;
		public static string arg1 = "";
		public static string DesignPath = "";
		#endregion

		#region Form Settings

		public static double SubSplitter = 50;
		public static bool FormSubAuto = true;
		public static bool AskBeforeDelete = true;
		public static int TreeSearchPos = 2;
		public static int ListFilterPos = 2;
		public static int MainToolbar = 1;

		public static int WindowState = 1;

		#endregion

		#region connect Data

		public static string Profile1 = string.Empty;
		public static string Profile2 = string.Empty;
		public static string Profile3 = string.Empty;

		#endregion

		public static int ExpVersion = 0;
		public static string SystemStartNode = string.Empty;

		#endregion

		#region utils
		/// <summary>
		/// Moves _file from the _base folder to the same name under SettingsPath; a missing source
		/// is ignored, and a move that throws, for example because the target already exists, is
		/// only logged.
		/// </summary>
		public static void MoveLocalSetting(string _base, string _file)
		{
			string l_src = Path.Combine(_base, _file);
			if (!File.Exists(l_src))
				return;
			try
			{
				File.Move(l_src, Path.Combine(SettingsPath, _file));
			}
			catch (Exception e)
			{
				CLog.Error.Log(e);
			}
		}
		public static void SaveConfigData()
		{
			// No path has been read yet, so there is nowhere to save.
			if (_XmlFile == null || _XmlFile.Length == 0)
				return;

			// Created outside the try, so an error opening the file reaches the caller; an
			// existing file is replaced.
			System.Xml.XmlWriter writer = XmlWriter.Create(_XmlFile);
			try
			{
				writer.WriteStartElement("quadconfig");
				writer.WriteStartElement("language");
				writer.WriteAttributeString("key", LanguageCode);
				writer.WriteAttributeString("default", DefaultCode);
				writer.WriteEndElement();
				writer.WriteStartElement("sub_splitter");
				// Numbers and booleans are written with ToString, giving values such as 50 and
				// True that the TryParse calls in readConfigData read back.
				writer.WriteAttributeString("height", SubSplitter.ToString());
				writer.WriteEndElement();
				writer.WriteStartElement("f_sub");
				writer.WriteAttributeString("auto", FormSubAuto.ToString());
				writer.WriteEndElement();
				writer.WriteStartElement("settings");
				writer.WriteAttributeString("delete", AskBeforeDelete.ToString());
				writer.WriteAttributeString("treesearch", TreeSearchPos.ToString());
				writer.WriteAttributeString("listfilter", ListFilterPos.ToString());
				writer.WriteAttributeString("maintb", MainToolbar.ToString());
				writer.WriteAttributeString("ws", WindowState.ToString());
				writer.WriteEndElement();

				// The project element that readConfigData accepts is not written here.
				writer.WriteStartElement("profiles");
				writer.WriteAttributeString("p1", Profile1);
				writer.WriteAttributeString("p2", Profile2);
				writer.WriteAttributeString("p3", Profile3);
				writer.WriteEndElement();

				writer.WriteEndElement();
			}
			catch (Exception e)
			{
				CLog.Error.Log(e);
			}
			finally
			{
				writer.Flush();
				writer.Close();
			}
		}
		public static void readConfigData(string _xmlFile)
		{
			_XmlFile = _xmlFile;
			// A missing file leaves every field at its current value.
			if (File.Exists(_xmlFile))
			{
				XmlReader reader = null;
				try
				{
					reader = XmlReader.Create(_xmlFile);
					reader.MoveToContent();
					// An empty root such as <quadconfig/> holds no settings, so reading stops
					// there.
					if (!reader.IsEmptyElement)
					{
						while (reader.Read())
						{
							// Elements are matched by name at any depth; unknown names are
							// skipped, and a repeated name overwrites the earlier values.
							if (reader.NodeType == XmlNodeType.Element)
							{
								switch (reader.Name)
								{
									case "language":
										// A missing key attribute sets LanguageCode to null, while
										// a missing default keeps DefaultCode unchanged.
										LanguageCode = reader.GetAttribute("key");
										if (reader.GetAttribute("default") != null)
											DefaultCode = reader.GetAttribute("default");
										break;
									case "project":
										DefaultProject = reader.GetAttribute("default");
										break;
									case "sub_splitter":
										{
											// TryParse writes 0 or false into the field when it
											// fails, so the default is restored afterwards;
											// height="abc" gives 0 and then 50.
											if (!double.TryParse(reader.GetAttribute("height"), out SubSplitter))
												SubSplitter = 50;
										}
										break;
									case "f_sub":
										{
											if (!bool.TryParse(reader.GetAttribute("auto"), out FormSubAuto))
												FormSubAuto = true;
										}
										break;
									case "settings":
										{
											if (!bool.TryParse(reader.GetAttribute("delete"), out AskBeforeDelete))
												AskBeforeDelete = true;
											if (!int.TryParse(reader.GetAttribute("treesearch"), out TreeSearchPos))
												TreeSearchPos = 2;
											if (!int.TryParse(reader.GetAttribute("listfilter"), out ListFilterPos))
												ListFilterPos = 2;
											if (!int.TryParse(reader.GetAttribute("maintb"), out MainToolbar))
												MainToolbar = 1;
											if (!int.TryParse(reader.GetAttribute("ws"), out WindowState))
												WindowState = 1;
										}
										break;
									case "profiles":
										{
											Profile1 = reader.GetAttribute("p1");
											Profile2 = reader.GetAttribute("p2");
											Profile3 = reader.GetAttribute("p3");
										}
										break;
								}
							}
						}
					}
				}
				catch (Exception e)
				{
					CLog.Error.Log("#error.config.open", e);
				}
				finally
				{
					if (reader != null)
						reader.Close();
				}
			}
		}

		#endregion
	}
}
