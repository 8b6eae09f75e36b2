/*
 * Installs a menu image package into the client folders. Install first creates the repository
 * folder destData\InternalID. It then collects the package's image files into a map from target
 * zip path to source files: common files go to the client design folders, the other design_N
 * folders go to the matching client folders, and design_0 subfolders go to separate archives in
 * the client design_0. When conversion is Automatic, it queues an image conversion on design_0 and
 * waits for it before reading design_0. It then updates the archives, copies the previews,
 * metadata and package file, and returns true only if no step before the package copy threw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

using ICSharpCode.SharpZipLib.Zip;

namespace de.welvavia.config_lib
{
	/// <summary>
	/// Plugin to install images into client folder
	/// </summary>
	public class CMenuImagePackage : CBasePlugIn
	{
		#region FIELDS
		/// <summary>
		/// Only its enum name is used, as the preview subfolder name in CopyPreviewImages.
		/// </summary>
		private ImageType _imageType;
		/// <summary>
		/// When Automatic, Install queues an ImageConverter over the package's design_0 and waits
		/// for it before listing that folder.
		/// </summary>
		private ConversionMode _conversion;
		#endregion FIELDS

		#region PROPERTIES
		internal ImageType Type { get { return _imageType; } set { _imageType = value; } }
		internal ConversionMode Conversion { get { return _conversion; } set { _conversion = value; } }
		#endregion PROPERTIES

		#region EMBEDDED_TYPES
		#region IMAGE_TYPE
		/// <summary>
		/// Each value carries a Prefix attribute that can be read with
		/// EnumExtensions.Get&lt;Prefix&gt;.
		/// </summary>
		internal enum ImageType : byte
		{
			[Prefix("mnu")]
			menu,
			[Prefix("tpl")]
			template,
			[Prefix("mytouch1")]
			mytouch1,
			[Prefix("mytouch4")]
			mytouch4,
		}
		#endregion IMAGE_TYPE

		#region CONVERSION_MODE
		internal enum ConversionMode : byte
		{
			None,
			Automatic
		}
		#endregion CONVERSION_MODE
		#endregion TYPES

		#region METHODS
		/// <summary>
		/// Copy menu image package into the client folder
		/// </summary>
		/// <param name="srcFile">Package file</param>
		/// <param name="srcPath">Filesystem path to package content on HD</param>
		/// <param name="destData">Destination folder to package content</param>
		/// <param name="destSrc">Folder for package distributable</param>
		/// <returns>TRUE on success</returns>
		public override bool Install(string srcFile, string srcPath, string destData, string destSrc)
		{
			bool ret = false;
			String sKey = this.InternalID;
			String path = string.Empty;
			String zipPath = string.Empty;

			try
			{
				// check repository directory
				path = Path.Combine(destData, sKey);
				// Created first because CopyMetadata copies into this folder and fails if it does
				// not exist.
				Directory.CreateDirectory(path);

				{
					List<string> designDirectories = new List<string>();

					// These are the client design folders; the common files are routed to them by
					// the name patterns below.
					string[] dirarr = Directory.GetDirectories(CConfig.ClientPath, "design_*");
					foreach (var item in dirarr)
					{
						designDirectories.Add(item);
					}
					
					// icon.*.zip                            
					string[] srctypes = new string[] { "*.xaml", "*.png" };					
					// Maps each target zip path to the files it should receive; several sources
					// can add to the same zip.
					Dictionary<string, List<string>> icons = new Dictionary<String, List<string>>(7);

                    ManualResetEvent evt = null;
                    // assemble SC icons                    
                    string basedir = null;
                    // The subfolders of the package's design_0 each become an icons.<name>.zip in
                    // the client design_0, which is handled after the wait below.
                    dirarr = Directory.GetDirectories(srcPath, "design_0");
                    if (dirarr.Length > 0)
                    {
                        basedir = dirarr[0];
                        if (_conversion == ConversionMode.Automatic)
                        {
                            evt = new ManualResetEvent(false);
                            if (dirarr != null && dirarr.Length > 0)
                            {
                                ImageConverter cnv = new ImageConverter(@"converter.config.xml", basedir, evt);
                                ThreadPool.QueueUserWorkItem(cnv.ConvertImages);
                            }
                        }
                    }
                    
					// select source directory for common files
					path = Path.Combine(srcPath, "common");
					// Common files come from "common", or from "xaml" when "common" is missing; if
					// neither exists, no common files are added.
					if (!Directory.Exists(path))
					{
						path = Path.Combine(srcPath, "xaml");
					}

					if (Directory.Exists(path))
					{
						foreach (var srctype in srctypes)
						{
							// Only files whose names start with the package ID are taken, e.g.
							// "abc*.xaml" for the ID "abc".
							string[] srcarr = Directory.GetFiles(path, sKey + srctype);
							foreach (var src in srcarr)
							{
								foreach (var item in designDirectories)
								{
									// XAML files go to design folders whose name has a word
									// character, "_" and a digit from 1 to 4; PNG files go to
									// those with 5 or 6. For example, design_2 receives the XAML
									// and design_6 the PNGs.
									if ((srctype.Equals("*.xaml") && Regex.IsMatch(item, @"\w_[1234]", RegexOptions.Compiled)) ||
										(srctype.Equals("*.png") && Regex.IsMatch(item, @"\w_[56]", RegexOptions.Compiled)))
									{
										zipPath = Path.Combine(Path.Combine(CConfig.ClientPath, item), "icons.zip");
										if (!icons.ContainsKey(zipPath))
										{
											icons.Add(zipPath, new List<string>());
										}
										icons[zipPath].Add(src);
									}
								}
							}
						}
					}
					
					// Each package design folder maps to icons.zip in the client folder of the
					// same name. The key is registered even if no files match, so the archive is
					// still created.
					dirarr = Directory.GetDirectories(srcPath, "design_*");
					foreach(String dir in dirarr)
					{
						// Skips every folder name ending in 0; this includes design_0, which is
						// handled separately below.
						if (!dir.EndsWith("0"))
						{
							DirectoryInfo pathInfo = new DirectoryInfo(dir);
							zipPath = Path.Combine(Path.Combine(CConfig.ClientPath, pathInfo.Name), "icons.zip");
							if (!icons.ContainsKey(zipPath))
							{
								icons.Add(zipPath, new List<string>());
							}

							if (!dir.Equals(".") && !dir.Equals(".."))
							{
								// select design specific image files
								foreach (String srctype in srctypes)
								{
									string[] srcarr = Directory.GetFiles(dir, sKey + srctype);
									foreach (var src in srcarr)
									{
										icons[zipPath].Add(src);
									}
								}
							}
						}
					}

                    if (evt != null)
                    {
                        // Blocks on the event handed to the converter, which was created
                        // unsignalled, so design_0 is read only after it is set.
                        evt.WaitOne();
                    }

                    // assemble SC icons
                    if (basedir != null)
                    {
                        string targetName = "icons.zip";
                        // The client design_0 is created if missing. Each package subfolder, e.g.
                        // "large", gets its own archive "icons.large.zip", which is created empty
                        // if absent.
                        string targetPath = Path.Combine(CConfig.ClientPath, @"design_0");
                        string icoFiles = sKey + "*.*";
                        CheckDesignZero(targetPath, null);
                        dirarr = Directory.GetDirectories(basedir);
                        foreach (String dir in dirarr) 
                        {
                            DirectoryInfo scDir = new DirectoryInfo(dir);
                            targetName = @"icons." + scDir.Name + @".zip";
                            CheckDesignZero(targetPath, targetName);
                            zipPath = Path.Combine(targetPath, targetName);
                            if (!icons.ContainsKey(zipPath))
                            {
                                icons.Add(zipPath, new List<string>());
                            }

                            // select specific image files
                            string[] icoArr = Directory.GetFiles(dir, icoFiles);
                            foreach (var ico in icoArr)
                            {
                                icons[zipPath].Add(ico);
                            }
                        }
                    }

					// create/update icons.zip                    
					UpdateIconArchives(icons);
										
					// copy image previews                   
					CopyPreviewImages(srcPath, _imageType.ToString(), "en");
					// Previews are copied for "en" and "de" only.
					CopyPreviewImages(srcPath, _imageType.ToString(), "de");
					
					// copy/update image meta data files
					CopyMetadata(srcPath, destData, sKey, @"version.xml");										
					// Both files are expected in the package root; a missing one throws, and
					// Install then reports the error and returns false.
					CopyMetadata(srcPath, destData, sKey, @"config_lang.xml");
					
					// copy the package itself
					try
					{
						// An ID "abc" and a source "x.zip" give destSrc\abc.zip; the copy is
						// skipped when the source already is that file.
						path = Path.Combine(destSrc, sKey + Path.GetExtension(srcFile));
                        if(!srcFile.Equals(path))
                        { 
						    File.Copy(srcFile, path, true);
                        }
					}
					catch (Exception e)
					{
						// A failed package copy is only logged; Install still returns true.
						CLog.Error.Log(e);
					}

					ret = true;
				}
			}
			catch (Exception e)
			{
				// Any earlier exception shows a translated message with the exception text, is
				// logged, and leaves the result false.
				string msg = string.Format(CTranslate.Lng.Translate("#msg.system.copy.error"), e.Message);

				MessageBox.Show(
						msg,
						CTranslate.Lng.Translate("#msg.error"));
				CLog.Error.Log(e);
			}

			return ret;
		}
		
		/// <summary>
		/// Ensure that the design directory (design_0 or any other) and the archive exist
		/// </summary>
		/// <param name="dir">path to design directory</param>
		/// <param name="archiveName">name of the archive to check</param>
		private static void CheckDesignZero(string dir, string archiveName)
		{
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			if (!string.IsNullOrEmpty(archiveName))
			{
				string path = Path.Combine(dir, archiveName);
				if (!File.Exists(path))
				{
					// An empty update writes a valid archive, so that new ZipFile(path) can later
					// open it.
					using (ZipFile zip = ZipFile.Create(path))
					{
						zip.BeginUpdate();
						zip.CommitUpdate();
					}
				}
			}
		}
		
		/// <summary>
		/// Update/create zip archives found in the client directory
		/// </summary>
		/// <param name="archives">necessary information about paths and the files that are to be integrated</param>
		private void UpdateIconArchives(Dictionary<string, List<string>> archives)
		{
			foreach (string archive in archives.Keys)
			{
				// Ensures the folder and the archive exist, because new ZipFile opens an existing
				// file.
				CheckDesignZero(Path.GetDirectoryName(archive), Path.GetFileName(archive));
				using (ZipFile zip = new ZipFile(archive))
				{
					zip.BeginUpdate();

					// For IDs that match the package ID pattern, every listed file is added; for
					// other IDs, only new or newer files are added.
					if (CPlugInManager.PackageIDRegex.IsMatch(this.InternalID))
					{
						foreach (var item in archives[archive])
						{
							// Entries are stored by file name only, so the source folder structure
							// is flattened.
							zip.Add(item, Path.GetFileName(item));
						}
					}
					else
					{
						foreach (var item in archives[archive])
						{
							FileInfo info = new FileInfo(item);
							// A file is added when its entry is missing or older than the file's
							// last write time, e.g. an entry from 10:00 and a file written at
							// 11:00.
							ZipEntry entry = zip.GetEntry(info.Name);
							
							// update zip if necessary
							if (entry == null ||
								entry.DateTime < info.LastWriteTime)
							{
								zip.Add(item, info.Name);
							}
						}
					}

					// All changes to one archive are written in a single commit.
					zip.CommitUpdate();
				}
			}
		}
		
		/// <summary>
		/// Copy menu image package previews into the client/preview folder
		/// </summary>
		/// <param name="sourcePath">Path to menu image package</param>
		/// <param name="imageType"></param>
		/// <param name="language">Preview language indicator</param>
		private void CopyPreviewImages(String sourcePath, String imageType, String language)
		{
			// For language "en", this is the package's preview_en folder; if it is missing,
			// nothing is copied.
			string preview = Path.Combine(sourcePath, "preview" + "_" + language);

			if (Directory.Exists(preview))
			{
				string[] files = Directory.GetFiles(preview);
				// Language "de" and type menu give BasePath\client\preview\de\menu\.
				String dest = Path.Combine(CConfig.BasePath, String.Format(@"client\preview\{0}\{1}\", language, imageType));
				if (!Directory.Exists(dest))
				{
					Directory.CreateDirectory(dest);
				}
			
				foreach(String file in files) 
				{
					String filedest = Path.Combine(dest, Path.GetFileName(file));
					// Existing previews with the same name are overwritten.
					File.Copy(file, filedest, true);
				}
			}
		}
		
		/// <summary>
		/// Copy metadata files to repository destination
		/// </summary>
		/// <param name="sourcePath">path to the package content folder</param>
		/// <param name="destinationPath">root folder of the plugin repository</param>
		/// <param name="sKey">internal id string of the package</param>
		/// <param name="fileName">metadata file</param>
		private static void CopyMetadata(string sourcePath, string destinationPath, string sKey, string fileName)
		{
			string file = Path.Combine(sourcePath, fileName);
			// The target is destData\sKey\fileName; Install creates that folder before calling
			// this.
			string filedest = Path.Combine(Path.Combine(destinationPath, sKey), fileName);
			File.Copy(file, filedest, true);
		}
		#endregion METHODS
	}
}
