/*
 * Prepares plugin files for upload and collects usergroup permissions from plugin links.
 * copyPluginsContent goes through CReader.plugins and CReader.pluginInstances. It copies each
 * plugin's client assembly, language file and per-design files from CConfig.PluginPath into the
 * hsupload\quad\plugins tree under CConfig.OutputPath, and records each copied file in
 * CSystem.filelist relative to OutputPath. readPluginsKO reads quadconfig\plugins\links.xml from
 * the output tree. For each link to a known plugin instance, it ORs the instance's usergrps
 * bitmask into the linked object's entry, held either in the three dictionaries here or in
 * CConvert's maps.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Quadconverter;
using Quadconverter.Datatypes;
using Quadconverter.OutputFiles;

namespace Quadconverter.OutputFiles
{
    class CPlugins
    {
        /// <summary>
        /// Keyed by the full archive column link id, i.e. archive × 100 + column; null until
        /// readPluginsKO runs, and replaced on each call.
        /// </summary>
        public static Dictionary<long, UInt64> archivesToUsergrps = null;
        /// <summary>
        /// Keyed by the id of a 16300 link, taken as given.
        /// </summary>
        public static Dictionary<long, UInt64> msgsToUsergrps = null;
        /// <summary>
        /// Keyed by camera archive id as given in the link.
        /// </summary>
        public static Dictionary<long, UInt64> camArchsToUsergrps = null;

        /// <summary>
        /// Both folders are relative to CConfig.OutputPath.
        /// </summary>
        public static string assemblyDir = @"hsupload\quad\plugins\assembly";
        public static string languageDir = @"hsupload\quad\plugins\language";

        /// <summary>
        /// Copies overwrite, so a repeated run replaces earlier output. Missing sources other than
        /// the assembly are skipped without an error; a missing assembly is logged as fatal, which
        /// sets the project status to 2 through CLog.
        /// </summary>
        public static void copyPluginsContent()
        {
            string srcPath, dstPath, dstPath2;

            foreach (CPlugin plugin in CReader.plugins)
            {
                // Base source folder of this plugin: PluginPath "C:\p" and id "clock" give
                // "C:\p\data\clock"; it is used for the assembly and the language file.
                srcPath = Path.Combine(CConfig.PluginPath, @"data\" + plugin.id);                    // the path of the source data

                dstPath = "";
                dstPath2 = "";

                // A plugin with a masterID gets no assembly copied, only its language and design
                // files.
                if ((plugin.masterID == null) || (plugin.masterID == ""))       // only move non-wrapper plugins
                {
                    // Do actions for plugin-assembly
                    dstPath = Path.Combine(CConfig.OutputPath, CPlugins.assemblyDir);
                    // Example: OutputPath "C:\out\" and id "clock" give
                    // "C:\out\hsupload\quad\plugins\assembly\clock_client.dll".
                    dstPath = Path.Combine(dstPath, plugin.id + "_client.dll");               // create the destination path of the assembly
                    CFileIO.checkDirs(dstPath);              // check if the directory exist, create if missing

                    dstPath2 = Path.Combine(srcPath, plugin.id + "_client.dll");
                    if (File.Exists(dstPath2))
                    {
                        File.Copy(dstPath2, dstPath, true);        // copy file to output dir
                        // Removing the OutputPath text leaves the relative path, here
                        // "hsupload\quad\plugins\assembly\clock_client.dll", which is what
                        // filelist holds.
                        CSystem.filelist.Add(dstPath.Replace(CConfig.OutputPath, ""));
                    }
                    else
                    {
                        CLog.logError("Das Assembly '" + dstPath2 + "' wurde nicht gefunden.", CLog.Errortype.fatal, "kfasnf", CLog.Itemtype.plugin, plugin.id);
                    }
                }

                // Do actions for plugin-language
                dstPath = Path.Combine(CConfig.OutputPath, CPlugins.languageDir);
                dstPath = Path.Combine(dstPath, plugin.id + "_lang.xml");               // create the destination path of the language file
                // The directory is created even when the plugin has no language file.
                CFileIO.checkDirs(dstPath);              // check if the directory exist, create if missing

                dstPath2 = Path.Combine(srcPath, plugin.id + "_lang.xml");
                if (File.Exists(dstPath2))
                {
                    File.Copy(dstPath2, dstPath, true);        // copy file to output dir
                    CSystem.filelist.Add(dstPath.Replace(CConfig.OutputPath, ""));

                }

                // Do actions for plugin-designs
                foreach (string design in plugin.designs)
                {
                    // A design is skipped only when it equals one of the six configured design
                    // names whose use flag is false. Example: a design equal to nameDesign2 with
                    // useDesign2 false is skipped, and a design matching none of the six names is
                    // copied.
                    if ( ( design != CReader.nameDesign1 || CReader.useDesign1 ) &&
                         ( design != CReader.nameDesign2 || CReader.useDesign2 ) &&
                         ( design != CReader.nameDesign3 || CReader.useDesign3 ) &&
                         ( design != CReader.nameDesign4 || CReader.useDesign4 ) &&
                         ( design != CReader.nameDesign5 || CReader.useDesign5 ) &&
                         ( design != CReader.nameDesign6 || CReader.useDesign6 )
                        )
                    {
                        int i;
                        // Three passes: i = 0 copies the design XML to <design>\design, 1 the
                        // icons zip to <design>\icons, and 2 the images zip to <design>\images.
                        for (i = 0; i < 3; i++ )                  // copy design.xml / icons / images
                        {
                            string[][] dstpathes = { new string[] { plugin.id + "_design.xml", @"\design" },
                                                    new string[] { plugin.id + "_icons.zip",  @"\icons" },
                                                    new string[] { plugin.id + "_images.zip", @"\images" }
                            };

                            srcPath = Path.Combine(CConfig.PluginPath, @"data\" + plugin.id + @"\" + design);
                            srcPath = Path.Combine(srcPath, dstpathes[i][0]);          // distinct between Design-XML and images/icons

                            dstPath = Path.Combine(CConfig.OutputPath, @"hsupload\quad\plugins\");
                            // design plus "\icons" forms a two-level relative path such as
                            // "blue\icons", giving
                            // "...\hsupload\quad\plugins\blue\icons\clock_icons.zip"; all plugins
                            // of one design share that folder and are kept apart by the id prefix.
                            dstPath = Path.Combine(dstPath, design + dstpathes[i][1]); // merging images and icons
                            dstPath = Path.Combine(dstPath, dstpathes[i][0]);
                            CFileIO.checkDirs(dstPath);                 // check if the directory exist, create if missing

                            if (File.Exists(srcPath))
                            {
                                File.Copy(srcPath, dstPath, true);         // copy file to output dir
                                CSystem.filelist.Add(dstPath.Replace(CConfig.OutputPath, ""));
                            }
                            else
                            {
                                // Only a missing icons zip is recorded: hasIcons_zip becomes false
                                // if any selected design lacks it, and it is not set back to true
                                // here. A missing design XML or images zip leaves no trace.
                                if (i == 1)
                                    plugin.hasIcons_zip = false;  // icons files not founded.
                            }

                        }
                    }
                }
            }

            // Instance XML files are read from quadconfig\plugins under OutputPath, so they must
            // already be written there. The copy keeps the name "<plugin id>_<instance id>.xml",
            // for example "clock_7.xml", and goes to hsupload\quad\plugins\project; a missing
            // source is skipped without logging.
            foreach (CPluginInstance pluginInstance in CReader.pluginInstances)
            { 
                // copy plugin-instance XML to design upload
                dstPath = Path.Combine(CConfig.OutputPath, @"hsupload\quad\plugins\project\" + pluginInstance.parentPlugin.id + "_" + pluginInstance.id.ToString() + ".xml");
                CFileIO.checkDirs(dstPath);              // check if the directory exist, create if missing

                srcPath = Path.Combine(CConfig.OutputPath, @"quadconfig\plugins\" + pluginInstance.parentPlugin.id + "_" + pluginInstance.id.ToString() + ".xml");

                if (File.Exists(srcPath))
                {
                    File.Copy(srcPath, dstPath, true);        // copy file to output dir
                    CSystem.filelist.Add(dstPath.Replace(CConfig.OutputPath, ""));
                }
            }
        }

        /// <summary>
        /// Starts the three dictionaries empty, then adds entries to them and to
        /// CConvert.KOsToUsergroups, ScenesToUsergroups and SequencesToUsergroups. CConvert's maps
        /// are not cleared, so their earlier entries remain. When links.xml is missing, the three
        /// dictionaries stay empty and CConvert's maps are untouched.
        /// </summary>
        public static void readPluginsKO()
        {
            // Reading the XML
            string path = Path.Combine(CConfig.OutputPath, @"quadconfig\plugins\links.xml");

            CPlugins.archivesToUsergrps = new Dictionary<long, UInt64>();
            CPlugins.msgsToUsergrps = new Dictionary<long, UInt64>();
            CPlugins.camArchsToUsergrps = new Dictionary<long, UInt64>();

            if (File.Exists(path))
            {
                using (XmlReader reader = XmlReader.Create(path))
                {
                // Moves to the root element; an empty root means no links are read.
                reader.MoveToContent();
                if (!reader.IsEmptyElement)
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "link":
                                    {
                                        long plugin_id = 0;
                                        long id = 0;

                                        // TryParse leaves 0 when an attribute is missing or not a
                                        // number, so such a link is handled with id 0 or plugin_id
                                        // 0.
                                        Int64.TryParse(reader.GetAttribute("plugin_id"), out plugin_id);
                                        Int64.TryParse(reader.GetAttribute("id"), out id);
                                        
                                        // The type attribute decides which map receives the
                                        // usergroups; each handled value matches only one of the
                                        // checks below, and any other value is ignored.
                                        string type = reader.GetAttribute("type");

                                        // handle link to KO
                                        if (type == "911001" || type == "11001" || type == "11002")
                                        {
                                            // A link whose plugin_id matches no instance in
                                            // CReader.pluginInstances is ignored without a log
                                            // entry.
                                            CPluginInstance pli = CPluginInstance.getplugininstByID(plugin_id, CReader.pluginInstances);
                                            if ( pli != null )
                                            {
                                                // The link's id is internal; usergroups are stored
                                                // under the external KO number that
                                                // CConvert.internalToExternalKOs gives for it.
                                                if (CConvert.internalToExternalKOs.ContainsKey(id) && (pli != null))
                                                {
                                                    // PARENTPLUGIN ZU HAUPTUSERGROUP HINZUFÜGEN
                                                    long nKO = CConvert.internalToExternalKOs[id];
                                                    if (CConvert.KOsToUsergroups.ContainsKey(nKO))
                                                    {
                                                        // ORing merges all instances linked to the same KO:
                                                        // usergrps 0x1 from one instance and 0x4 from
                                                        // another leave 0x5.
                                                        CConvert.KOsToUsergroups[nKO] |= pli.usergrps;
                                                    }
                                                    else
                                                    {
                                                        CConvert.KOsToUsergroups[nKO] = pli.usergrps;
                                                    }
                                                }
                                                else if (pli != null)
                                                {
                                                    // Without a translation the link is not stored, and
                                                    // a fatal error is logged for the instance.
                                                    CLog.logError("(6) Konnte internes KO '" + id.ToString() + "' nicht in ein externes übersetzen", CLog.Errortype.fatal, "kfkotrans", CLog.Itemtype.pluginInstance, pli.id);
                                                }
                                            }
                                        }
                                        if (type == "16201")
                                        {
                                            // handle link to columns/archives

                                            CPluginInstance pli = CPluginInstance.getplugininstByID(plugin_id, CReader.pluginInstances);
                                            if (pli != null)
                                            {
                                                // Archive column links pack two numbers into one id:
                                                // 1203 gives archive 12 and column 3.
                                                long id_archive = (id / 100);
                                                long id_column = (id % 100);

                                                // Accepted when the archive is known and the column
                                                // does not exceed the value stored for it; a value
                                                // of 5 lets column 5 pass and rejects column 6. The
                                                // full id, such as 1203, is the key.
                                                if (( CConvert.internalArchivesToSpalten.ContainsKey(id_archive)) && (id_column <= CConvert.internalArchivesToSpalten[id_archive]))
                                                {
                                                    if (archivesToUsergrps.ContainsKey(id))
                                                    {
                                                        archivesToUsergrps[id] |= pli.usergrps;
                                                    }
                                                    else
                                                    {
                                                        archivesToUsergrps[id] = pli.usergrps;
                                                    }
                                                }
                                                else
                                                    CLog.logError("Konnte Archivspalte " + id_column.ToString() + " von Archiv " + id_archive.ToString() + " nicht finden.", CLog.Errortype.fatal, "kfarcnf", CLog.Itemtype.archiv, pli.id);
                                            }
                                        }
                                        if ( type == "16300" )
                                        {
                                            CPluginInstance pli = CPluginInstance.getplugininstByID(plugin_id, CReader.pluginInstances);
                                            if (pli != null)
                                            {
                                                // Message links are stored with no existence check.
                                                if (msgsToUsergrps.ContainsKey(id))
                                                {
                                                    msgsToUsergrps[id] |= pli.usergrps;
                                                }
                                                else
                                                {
                                                    msgsToUsergrps[id] = pli.usergrps;
                                                }
                                            }
                                        }
                                        if (type == "16100")
                                        {
                                            // handle link to camera archiv

                                            CPluginInstance pli = CPluginInstance.getplugininstByID(plugin_id, CReader.pluginInstances);
                                            if (pli != null)
                                            {
                                                // The usergroups are recorded first; the lookup in
                                                // internalToExternalCamArchs only decides whether a
                                                // fatal error is logged, and the entry stays either
                                                // way.
                                                if (camArchsToUsergrps.ContainsKey(id))
                                                {
                                                    camArchsToUsergrps[id] |= pli.usergrps;
                                                }
                                                else
                                                {
                                                    camArchsToUsergrps[id] = pli.usergrps;
                                                }
                                                if (!CConvert.internalToExternalCamArchs.ContainsKey(id))
                                                    CLog.logError("Konnte Kameraarchiv " + id.ToString() + " nicht finden.", CLog.Errortype.fatal, "kfcanf2", CLog.Itemtype.msgarchiv, pli.id);
                                            }
                                        }
                                        if (type == "19001")
                                        {
                                            // handle link to scene

                                            CPluginInstance pli = CPluginInstance.getplugininstByID(plugin_id, CReader.pluginInstances);
                                            if (pli != null)
                                            {
                                                // Scene links go into CConvert's map under the id as
                                                // given, with no translation or check.
                                                if (CConvert.ScenesToUsergroups.ContainsKey(id))
                                                {
                                                    CConvert.ScenesToUsergroups[id] |= pli.usergrps;
                                                }
                                                else
                                                {
                                                    CConvert.ScenesToUsergroups[id] = pli.usergrps;
                                                }
                                            }
                                        }
                                        if (type == "19101")
                                        {
                                            // handle link to sequence

                                            CPluginInstance pli = CPluginInstance.getplugininstByID(plugin_id, CReader.pluginInstances);
                                            if (pli != null)
                                            {
                                                // Sequence links are stored the same way as scenes,
                                                // in CConvert.SequencesToUsergroups.
                                                if (CConvert.SequencesToUsergroups.ContainsKey(id))
                                                {
                                                    CConvert.SequencesToUsergroups[id] |= pli.usergrps;
                                                }
                                                else
                                                {
                                                    CConvert.SequencesToUsergroups[id] = pli.usergrps;
                                                }
                                            }
                                        }

                                        break;
                                    }

                                default:
                                    { break; }
                            }
                        }
                    }
                }
                }
            }
        }
    }
}
