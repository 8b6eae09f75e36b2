/*
 * Produces the client-side output of a project conversion. It merges icon archives per design,
 * merges language entries, copies each design's client_design.xml, assembles per-design template
 * XML, and writes the project and plugin XML files. All methods are static and read their input
 * from the static lists and flags of CReader and the paths of CConfig. Each method appends the
 * output-relative path of every file it produces to CSystem.filelist. A design counts as enabled
 * unless its name equals one of nameDesign1 to nameDesign6 whose matching useDesign flag is false.
 * Content problems are reported through CLog, while file-system exceptions are not caught in most
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

using Quadconverter.Datatypes;
using Quadconverter;

namespace Quadconverter.OutputFiles
{
    /// <summary>
    /// Holds only static methods and the filename strings at the end, so it keeps no per-run state
    /// of its own; everything it writes comes from CReader, CConfig and the template folders.
    /// </summary>
    class CClient
    {
        // output files
        // - client_templates.xml
        // - client_project.xml

        /// <summary>
        /// Arbeitet alle Dateien, die jetzt schon in das Iconfile-Zip gehören, ein.
        /// </summary>
        public static void mergeClientIcons(List<CTemplate> _usedTemplates)
        {
            // Starts with every design name CReader knows, enabled or not, and then adds designs
            // named only by the used templates; disabled designs are dropped by the check in the
            // second loop.
            List<string> allDesigns = new List<string>(CReader.designs);
            
            // Sammle alle Design-Namen ein, die für die verwendenten Templates notwendig sind.
            foreach (CTemplate e in _usedTemplates)
            {
                foreach (string d in e.designs)
                {
                    // A template design is skipped when it equals one of the six configured design
                    // names whose use flag is false; e.g. if nameDesign3 is "X" and useDesign3 is
                    // false, "X" is never added. Names matching none of the six always pass.
                    if ((d == CReader.nameDesign1 && !CReader.useDesign1)
                    || (d == CReader.nameDesign2 && !CReader.useDesign2)
                    || (d == CReader.nameDesign3 && !CReader.useDesign3)
                    || (d == CReader.nameDesign4 && !CReader.useDesign4)
                    || (d == CReader.nameDesign5 && !CReader.useDesign5)
                    || (d == CReader.nameDesign6 && !CReader.useDesign6)
                    )
                        continue;
                    // Keeps each design name once, so a design shared by several templates
                    // produces one merged archive, not one per template.
                    if (!allDesigns.Contains(d))
                        allDesigns.Add(d);
                }
            }

            List<String> filesFound = new List<String>();

            foreach (String design in allDesigns)
            {
                // The same filter is repeated here because the names copied from CReader.designs
                // at the start were never filtered.
                if ((design == CReader.nameDesign1 && !CReader.useDesign1)
                    || (design == CReader.nameDesign2 && !CReader.useDesign2)
                    || (design == CReader.nameDesign3 && !CReader.useDesign3)
                    || (design == CReader.nameDesign4 && !CReader.useDesign4)
                    || (design == CReader.nameDesign5 && !CReader.useDesign5)
                    || (design == CReader.nameDesign6 && !CReader.useDesign6)
                    )
                    continue;
                // Sources for this design's merged archive: the client's own icons.zip for the
                // design first, then the icons.zip of each used template that lists this design,
                // in _usedTemplates order.
                List<string> icons = new List<string>();
                String designPath = Path.Combine(CConfig.ClientPath, design);
                String iconZipClient = Path.Combine(designPath, "icons.zip");
                // A missing zip is not an error; only files that exist are put on the merge list,
                // so the list may be empty.
                if (File.Exists(iconZipClient))
                {
                    icons.Add(iconZipClient);
                }
                foreach (CTemplate t in _usedTemplates)
                {
                    if (t.designs.Contains(design))
                    {
                        // Template icon archives sit at TemplatePath\data\<id>\<design>\icons.zip;
                        // icons_zip_filename starts with a backslash so it can be appended
                        // directly to the design name.
                        String iconZipTemplate = Path.Combine(CConfig.TemplatePath, "data\\" + t.id + "\\" + design + CClient.icons_zip_filename);
                        if (File.Exists(iconZipTemplate))
                        {
                            icons.Add(iconZipTemplate);
                        }
                    }
                }
                // The merged archive is named by its output-relative path ending in
                // \<design>\client_icons.zip, and this same string is what is registered in
                // CSystem.filelist.
                String fn = Path.Combine(@"\hsupload\quad\client\", design + CClient.client_icons_filename);
                // The list returned by mergeZip is what the icon checks below search, so a menu or
                // button image must match one of its entries as an exact string.
                List<string> m = CFileIO.mergeZip(icons, fn);
                filesFound.AddRange(m);
                CSystem.filelist.Add(fn);

                CLog.logInfo("CHECK MENU ICONS");
                string genImg = "";
                foreach (CMenu men in CReader.menues)
                {
                    genImg = men.img;
                    // For designs 5 and 6 the menu image is looked up with a png extension, e.g.
                    // "home.xaml" is checked as "home.png"; every other design checks the name as
                    // stored.
                    if (design == CReader.nameDesign5 || design == CReader.nameDesign6)
                    {
                        genImg = Path.ChangeExtension(men.img, "png");
                    }
                    CLog.logInfo("Check Menu-Icon: " + genImg);
                    if (!m.Contains(genImg))
                    {
                        // A missing menu icon is logged as fatal with the menu id, but the loop
                        // goes on, so every missing icon in every design is reported in a single
                        // run.
                        CLog.logError("Konnte Icon '" + genImg + "' in Design '" + design + "' für Menu '" + men.line1 + "' nicht finden.", CLog.Errortype.fatal, "kwmenimgnf", CLog.Itemtype.menu, men.id);
                    }
                }
                foreach (CMyTouchButtons bl in CReader.myTouchButtons)
                {
                    foreach (CMyTouchButton b in bl.buttons)
                    {
                        genImg = b.img;
                        // Button icons are checked only outside designs 5 and 6, and a missing one
                        // is logged as a warning rather than as fatal.
                        if (design != CReader.nameDesign5 && design != CReader.nameDesign6 && !m.Contains(genImg))
                        {
                            CLog.logError("Konnte Icon '" + genImg + "' ' in Design '" + design + "' für Button '" + b.caption + "' nicht finden.", CLog.Errortype.warning, "kwbutimgnf", CLog.Itemtype.myTouchButton, b.id);
                        }
                    }
                }
            }
        }
        
        
        /// <summary>
        /// Arbeitet alle Dateien, die jetzt schon in die language.xml gehöre, ein.
        /// </summary>
        public static void write_client_language_xml(List<CTemplate> _usedTemplates)
        {
            // Records every key already written, so the first source that defines a key wins: the
            // client's own language.xml first, then each template's file in _usedTemplates order.
            List<string> allKeys = new List<string>();

            // The writer is opened before any source is read, so the output exists even if no
            // input file is found; it then contains only an empty language element. No directory
            // is created here, so the output folder must already exist.
            XmlTextWriter xwr = new XmlTextWriter(CConfig.OutputPath + CClient.client_language_filename, Encoding.UTF8);
            xwr.Formatting = Formatting.Indented;
            xwr.WriteStartDocument();
            xwr.WriteStartElement("language");

            String fn = Path.Combine(CConfig.ClientPath, "language.xml");
            XmlDocument xd = new XmlDocument();
            // With XmlResolver set to null, Load does not fetch external DTDs or entities that the
            // file refers to.
            xd.XmlResolver = null;
            if (File.Exists(fn))
            {
                try
                {
                    xd.Load(fn);
                    XmlElement root = xd.DocumentElement;
                    // ChildNodes also contains comments and text nodes; the cast to XmlElement
                    // throws for those, and the empty catch below simply skips that node.
                    for (int o = 0; o < root.ChildNodes.Count; o++)
                    {
                        try
                        {
                            XmlElement xe = (XmlElement)root.ChildNodes[o];
                            String genKey = xe.GetAttribute("key");
                            if (genKey != null)
                            {
                                if (!allKeys.Contains(genKey))
                                {
                                    // WriteTo copies the whole element, attributes and children
                                    // included, into the output unchanged.
                                    xe.WriteTo(xwr);
                                    allKeys.Add(genKey);
                                }
                                else
                                {
                                    // A repeated key is not written again; the earlier definition
                                    // stays and only a warning is logged.
                                    CLog.logError("Zwei gleiche Schlüssel '" + genKey + "' in der Datei language.xml: '" + genKey.ToString() + "'", CLog.Errortype.warning, "kwlangdkey", CLog.Itemtype.none, 0);
                                }
                            }
                        }
                        catch { }
                    }
                }
                catch (Exception e)
                {
                    // A load or parse failure is logged as fatal, but elements already written
                    // stay in the output and the template files are still processed.
                    CLog.logError("Fehler beim Einlesen der language.xml [" + fn + "]: " + e.ToString(), CLog.Errortype.fatal, "kfexcproj", CLog.Itemtype.none, 0);
                }
            }

            foreach (CTemplate t in _usedTemplates)
            {
                // Each used template may supply its own language.xml in its data folder; a missing
                // file is silently skipped.
                fn = Path.Combine(CConfig.TemplatePath, "data\\" + t.id + "\\language.xml");
                try
                {
                    if (File.Exists(fn))
                    {
                        xd = new XmlDocument();
                        xd.XmlResolver = null;
                        xd.Load(fn);
                        XmlElement root = xd.DocumentElement;
                        // SelectNodes("*") returns only element children, so comments and text
                        // never reach the cast in this loop.
                        foreach (XmlElement xe in root.SelectNodes("*"))
                        {
                            try
                            {
                                String genKey = xe.GetAttribute("key");
                                if (genKey != null)
                                {
                                    if (!allKeys.Contains(genKey))
                                    {
                                        xe.WriteTo(xwr);
                                        allKeys.Add(genKey);
                                    }
                                    else
                                    {
                                        CLog.logError("Zwei gleiche Schlüssel '" + genKey + "' in der Datei language.xml: '" + genKey.ToString() + "'", CLog.Errortype.warning, "kwlangdkey", CLog.Itemtype.none, 0);
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure in one template's file is logged and does not stop the remaining
                    // templates from being merged.
                    CLog.logError("Fehler beim Einlesen der language.xml [" + fn + "]: " + e.ToString(), CLog.Errortype.fatal, "kfexcproj", CLog.Itemtype.none, 0);
                }
            }

            // Closing the root and the writer flushes the file; the path is registered only after
            // the file is complete.
            xwr.WriteEndElement();
            xwr.Close();

            CSystem.filelist.Add(CClient.client_language_filename);
        }

        /// <summary>
        /// Arbeitet alle Dateien, die jetzt schon in die client_design.xml gehöre, ein.
        /// </summary>
        public static void write_client_design_xml(List<String> _designs)
        {
            // Copies ClientPath\<design>\client_design.xml unchanged into the output for every
            // enabled design in _designs; disabled designs are skipped by the same six-name check
            // used elsewhere.
            String targetFN;
            foreach (String design in _designs)
            {
                if ((design == CReader.nameDesign1 && !CReader.useDesign1)
                    || (design == CReader.nameDesign2 && !CReader.useDesign2)
                    || (design == CReader.nameDesign3 && !CReader.useDesign3)
                    || (design == CReader.nameDesign4 && !CReader.useDesign4)
                    || (design == CReader.nameDesign5 && !CReader.useDesign5)
                    || (design == CReader.nameDesign6 && !CReader.useDesign6)
                    )
                    continue;
                // The target is built by string concatenation onto OutputPath, and its
                // output-relative part is the string registered in CSystem.filelist.
                targetFN = CConfig.OutputPath + @"\hsupload\quad\client\" + design + @"\client_design.xml";
                CSystem.filelist.Add(@"\hsupload\quad\client\" + design + @"\client_design.xml");
                // checkDirs is handed the full target file path before File.Copy, which fails if
                // the target folder does not exist.
                CFileIO.checkDirs(targetFN);

                CLog.logInfo("write_client_design_xml Copy: " + Path.Combine(Path.Combine(CConfig.ClientPath, design), "client_design.xml") + " --> " + targetFN);
                // Overwrite is true, so a file left by an earlier run is replaced; a missing
                // source makes File.Copy throw, which is not caught here, so designs after it are
                // not copied.
                File.Copy(Path.Combine(Path.Combine(CConfig.ClientPath, design), "client_design.xml"), targetFN, true);
            }
        }

        public static void mergeClientTemplates(List<CTemplate> _usedTemplates)
        {
            // Enabled designs are taken only from the six use flags, in design 1 to 6 order;
            // unlike the icon merge, template designs outside the six configured names are never
            // built here.
            List<string> designsToBuild = new List<string>();

            if (CReader.useDesign1)
                designsToBuild.Add(CReader.nameDesign1);
            if (CReader.useDesign2)
                designsToBuild.Add(CReader.nameDesign2);
            if (CReader.useDesign3)
                designsToBuild.Add(CReader.nameDesign3);
            if (CReader.useDesign4)
                designsToBuild.Add(CReader.nameDesign4);
            if (CReader.useDesign5)
                designsToBuild.Add(CReader.nameDesign5);
            if (CReader.useDesign6)
                designsToBuild.Add(CReader.nameDesign6);
            
            foreach (String design in designsToBuild)
            {
                List<string> filesFound = new List<string>();
                CLog.logInfo("write client_templates for design " + design);   
                // One client_templates.xml is written per enabled design; no directory is created
                // here, so OutputPath\hsupload\quad\client\<design> must already exist when the
                // writer is opened.
                XmlTextWriter xwr = new XmlTextWriter(CConfig.OutputPath + "\\hsupload\\quad\\client\\" + design + CClient.client_templates_filename, Encoding.UTF8);
                xwr.Formatting = Formatting.Indented;
                CSystem.filelist.Add("\\hsupload\\quad\\client\\" + design + CClient.client_templates_filename);
                xwr.WriteStartDocument();
                xwr.WriteStartElement("templates");
                foreach (CTemplate t in _usedTemplates)
                {
                    // This test depends only on the design, so when the design is not in
                    // CReader.designs the file ends up with an empty templates element.
                    if (CReader.designs.Contains(design))
                    {
                        // A template with no sub-templates contributes one template.xml; otherwise
                        // it contributes numbered files instead.
                        if (t.subTemplates == 0)
                        {
                            // Prefers a design-specific template.xml and falls back to the generic
                            // one in the template's data folder; the path is built by
                            // concatenation, so TemplatePath must end with a separator here.
                            String fn = CConfig.TemplatePath + "data\\" + t.id + "\\" + design + client_xmltemplate_filename;
                            if (!File.Exists(fn))
                                fn = CConfig.TemplatePath + "data\\" + t.id + "\\" + client_xmltemplate_filename;
                            
                            // The entry is written only when the file exists or the template lists
                            // this design, and CValidator.validateXML accepts the chosen path.
                            if ((File.Exists(fn) || t.designs.Contains(design)) && (CValidator.validateXML(fn)))
                            {
                                filesFound.Add(fn);
                                XmlDocument xd = new XmlDocument();
                                xd.XmlResolver = null;
                                xd.Load(fn);
                                XmlElement root = xd.DocumentElement;
                                xwr.WriteStartElement("template");
                                // The id attribute carries internalID; the root's encoding
                                // attribute is copied only when non-empty, since GetAttribute
                                // returns an empty string when it is absent.
                                xwr.WriteAttributeString("id", t.internalID);
                                String enc = root.GetAttribute("encoding");
                                if (enc != null && enc != "")
                                {
                                    xwr.WriteAttributeString("encoding", enc);
                                }
                                // WriteContentTo emits only the root's children, so the file's own
                                // root element is replaced by the template wrapper.
                                root.WriteContentTo(xwr);
                                xwr.WriteEndElement();
                                xd.Clone();
                            }
                        }
                        else
                        {
                            // Runs ist from 1 to subTemplates inclusive; e.g. subTemplates 3 reads
                            // template_1.xml, template_2.xml and template_3.xml.
                            for (int ist = 1; ist - 1 < t.subTemplates; ist++)
                            {
                                // As for single templates, the design-specific folder is tried
                                // first and the template's data folder is the fallback.
                                String fn = CConfig.TemplatePath + "data\\" + t.id + "\\" + design + "\\template_" + ist.ToString() + ".xml";
                                if (!File.Exists(fn))
                                    fn = CConfig.TemplatePath + "data\\" + t.id + "\\\\template_" + ist.ToString() + ".xml";

                                if (File.Exists(fn) || t.designs.Contains(design))
                                {
                                    if (CValidator.validateXML(fn))
                                    {
                                        filesFound.Add(fn);
                                        XmlDocument xd = new XmlDocument();
                                        xd.XmlResolver = null;
                                        xd.Load(fn);
                                        XmlElement root = xd.DocumentElement;
                                        xwr.WriteStartElement("template");
                                        // Each sub-template gets a suffixed id, e.g. internalID
                                        // "T" and ist 2 give "T_2"; sub-templates never get an
                                        // encoding attribute.
                                        xwr.WriteAttributeString("id", t.internalID + "_" + ist.ToString());
                                        root.WriteContentTo(xwr);
                                        xwr.WriteEndElement();
                                        xd.Clone();
                                    }
                                }
                            }
                        }
                    }
                }
                // Closes the templates root and the file before the next design's writer is
                // opened.
                xwr.WriteEndElement();
                xwr.Close();
            }
        }
        
        
        /// <summary>
        /// Schreibt die client_project.xml
        /// </summary>
        public static void write_project_xml(List<CFloor> _rootFloors)
        {
            // checkDirs is given the full output file path before the writer is opened on it.
            CFileIO.checkDirs(CConfig.OutputPath + CClient.client_project_filename);
            XmlTextWriter xwr = new XmlTextWriter(CConfig.OutputPath + CClient.client_project_filename, Encoding.UTF8);
            xwr.Formatting = Formatting.Indented;
            // The path is registered before any content is written, so it is listed even if
            // writing fails later.
            CSystem.filelist.Add(CClient.client_project_filename);
            xwr.WriteStartDocument();
            xwr.WriteStartElement("project");

            // The menu section holds one mnu_item per entry of CReader.menues, in list order; an
            // item can get several cmd children.
            xwr.WriteStartElement("menu");

            // The background attribute is written only when an image is set.
            if (CReader.menuBGimg != null)
                xwr.WriteAttributeString("bg_img", CReader.menuBGimg);

            foreach (CMenu men in CReader.menues)
            {
                xwr.WriteStartElement("mnu_item");
                xwr.WriteAttributeString("txt1", men.line1);
                xwr.WriteAttributeString("txt2", men.line2);
                xwr.WriteAttributeString("ico", men.img);
                xwr.WriteAttributeString("group", men.usergrps.ToString());
                xwr.WriteAttributeString("visibleiniphone", (men.visibleInIPhone ? "1" : "0"));
                // list selects a navigation cmd: 1 gives type "1"; 2 gives type "3" with the room
                // id; 3 gives type "4" with the device_group id. Any other positive value yields a
                // cmd element with no attributes.
                if (men.list > 0)
                {
                    xwr.WriteStartElement("cmd");
                    if (men.list == 1)
                    {
                        xwr.WriteAttributeString("type", men.list.ToString());
                    }
                    if (men.list == 2)
                    {
                        xwr.WriteAttributeString("type", (men.list + 1).ToString());
                        xwr.WriteAttributeString("room", men.roomID.ToString());
                    }
                    if (men.list == 3)
                    {
                        xwr.WriteAttributeString("type", (men.list + 1).ToString());
                        xwr.WriteAttributeString("device_group", men.functionID.ToString());
                    }
                    xwr.WriteEndElement();
                }
                // Up to three plugin cmds follow, each written only when its plugin ID is
                // positive, in slot order 1, 2, 3, all with type "2".
                if (men.plugin1ID > 0)
                {
                    xwr.WriteStartElement("cmd");
                    xwr.WriteAttributeString("type", "2");
                    xwr.WriteAttributeString("plugin_id", men.plugin1ID.ToString());
                    xwr.WriteAttributeString("pos", men.plugin1Pos.ToString());
                    xwr.WriteEndElement();
                }
                if (men.plugin2ID > 0)
                {
                    xwr.WriteStartElement("cmd");
                    xwr.WriteAttributeString("type", "2");
                    xwr.WriteAttributeString("plugin_id", men.plugin2ID.ToString());
                    xwr.WriteAttributeString("pos", men.plugin2Pos.ToString());
                    xwr.WriteEndElement();
                }
                if (men.plugin3ID > 0)
                {
                    xwr.WriteStartElement("cmd");
                    xwr.WriteAttributeString("type", "2");
                    xwr.WriteAttributeString("plugin_id", men.plugin3ID.ToString());
                    xwr.WriteAttributeString("pos", men.plugin3Pos.ToString());
                    xwr.WriteEndElement();
                }
                // op 1 writes "set" and any other positive op writes "toggle"; the tag attribute
                // carries the ko number.
                if (men.op > 0)
                {
                    xwr.WriteStartElement("cmd");
                    xwr.WriteAttributeString("type", "5");
                    xwr.WriteAttributeString("tag", men.ko.ToString());
                    xwr.WriteAttributeString("op", (men.op == 1) ? "set" : "toggle");
                    xwr.WriteAttributeString("value", men.val);
                    xwr.WriteEndElement();
                }
                // urlmode 1 writes only url0, while any other positive urlmode writes url1 to
                // url5; key carries the menu id.
                if (men.urlmode > 0)
                {
                    xwr.WriteStartElement("cmd");
                    xwr.WriteAttributeString("type", "6");
                    xwr.WriteAttributeString("urlmode", men.urlmode.ToString());
                    xwr.WriteAttributeString("sb", men.sb ? "1" : "0");
                    xwr.WriteAttributeString("key", men.id);
                    if (men.urlmode == 1)
                    {
                        xwr.WriteAttributeString("url0", men.url0);
                    }
                    else
                    {
                        xwr.WriteAttributeString("url1", men.url1);
                        xwr.WriteAttributeString("url2", men.url2);
                        xwr.WriteAttributeString("url3", men.url3);
                        xwr.WriteAttributeString("url4", men.url4);
                        xwr.WriteAttributeString("url5", men.url5);
                    }
                    xwr.WriteEndElement();
                }
                xwr.WriteEndElement();
            }
            xwr.WriteEndElement();
            // The rooms section holds the floor tree; each root floor is written recursively with
            // its sub-floors and rooms.
            xwr.WriteStartElement("rooms");
            if (CReader.roomlistBGimg != null)
                xwr.WriteAttributeString("bg_img", CReader.roomlistBGimg);
            foreach (CFloor f in _rootFloors)
            {
                CClient.write_project_xml_floors(f, xwr);
            }
            xwr.WriteEndElement();

            xwr.WriteStartElement("uhren");
            
            long uhr_id_zaehler = 1;
            // One uhr element per device with a timer, in CReader.devices order; both id and key
            // carry the device's timer_id.
            foreach (CDevice d in CReader.devices)
            {
                if (d.has_timer)
                {
                    xwr.WriteStartElement("uhr");
                    xwr.WriteAttributeString("id", d.timer_id.ToString());
                    xwr.WriteAttributeString("key", d.timer_id.ToString());
                    xwr.WriteEndElement();
                    uhr_id_zaehler++;
                }
            }
            xwr.WriteEndElement();
            xwr.WriteStartElement("tags");

            // The keys of KOsToUsergroups are copied into a list so each external KO can be looked
            // up below.
            List<long> ugKeys = new List<long>(CConvert.KOsToUsergroups.Keys); // Alle eindeutigen Keys der ko2ug Optionen
            // An internal KO is written only when its external counterpart is a key of
            // KOsToUsergroups; e.g. internal 12 mapped to external 5005 appears as id and ko "12"
            // only if 5005 is such a key. Both attributes carry the internal number.
            foreach (long l in CConvert.internalToExternalKOs.Keys)
            {
                Boolean doBreak = ugKeys.Contains(CConvert.internalToExternalKOs[l]);
                if (!doBreak)
                {
                    continue;
                }
                xwr.WriteStartElement("tag");
                xwr.WriteAttributeString("id", l.ToString());
                xwr.WriteAttributeString("ko", l.ToString());
                xwr.WriteEndElement();
            }
            xwr.WriteEndElement();

            // Device groups come from rooms first and then from functions; a room group's id is
            // the room id, which write_project_xml_floors also writes into each room's
            // device_group attribute.
            xwr.WriteStartElement("device_groups");
            long dev_id_zaehler = 1;
            foreach (CRoom r in CReader.rooms)
            {
                xwr.WriteStartElement("device_group");
                xwr.WriteAttributeString("id", r.id.ToString());
                xwr.WriteAttributeString("title", r.text);
                xwr.WriteAttributeString("bg_img", r.bgimg);
                // A room's devices are the keys of devicesToUsergroup; caption and iPhone
                // visibility are looked up by the same device in the room's other dictionaries, so
                // every key must be present in all three.
                foreach (CDevice d in r.devicesToUsergroup.Keys)
                {
                    xwr.WriteStartElement("device");
                    xwr.WriteAttributeString("id", d.id.ToString());
                    xwr.WriteAttributeString("text", r.devicesToCaption[d]);
                    xwr.WriteAttributeString("group", r.devicesToUsergroup[d].ToString());
                    xwr.WriteAttributeString("visibleiniphone", r.devicesToIphoneVisibility[d] ? "1" : "0");
                    xwr.WriteEndElement();
                }
                dev_id_zaehler++;
                xwr.WriteEndElement();
            }
            foreach (CFunction f in CReader.functiones)
            {
                xwr.WriteStartElement("device_group");
                xwr.WriteAttributeString("id", f.id);
                xwr.WriteAttributeString("title", f.caption);
                xwr.WriteAttributeString("bg_img", f.bgimg);
                // With useroomtext, the function's devices are written grouped by the room they
                // belong to, each room introduced by a header entry.
                if (f.useroomtext)
                {
                    // Forward map from function device to device and reverse map from device to
                    // function device; if two function devices share a device, the reverse map
                    // keeps only the later one.
                    Dictionary<CFunctionDevice, CDevice> functionsToDevice = new Dictionary<CFunctionDevice, CDevice>(); // Hier werden zuerst alle verfügbaren Geräte gelistet
                    Dictionary<CDevice, CFunctionDevice> useFunctionText = new Dictionary<CDevice, CFunctionDevice>();
                    foreach (CFunctionDevice fd in f.functiondevices)
                    {
                        if (fd.device != null)
                        {
                            functionsToDevice[fd] = fd.device;
                            useFunctionText[fd.device] = fd;
                        }
                    }
                    //
                    //Jetzt wird für jeden Raum (und dessen Devices) geprüft, ob eine Function auf ein RaumDevice zeigt.
                    //Diese Funktion wird dann gelöscht, bzw. der Text wird übernommen
                    foreach (CRoom ro in CReader.rooms)
                    {
                        // After this loop, useFunctionText holds only devices that belong to no
                        // room at all.
                        foreach (CDevice d in ro.devicesToUsergroup.Keys)
                        {
                            List<CDevice> list = new List<CDevice>(useFunctionText.Keys);
                            if (list.Contains(d))
                            {
                                useFunctionText.Remove(d);
                            }
                        }
                    }
                    //
                    foreach (CFunctionDevice fd in useFunctionText.Values)
                    {
                        // Removing those leaves functionsToDevice with only the function devices
                        // whose device lies in some room.
                        functionsToDevice.Remove(fd);
                    }

                    //Jetzt die Devices, für welche die als Funktionsdevices belegt wurden, schreiben!
                    foreach (CFunctionDevice fd in useFunctionText.Values)
                    {
                        // Function devices without a room are written first, with fd.deviceid as
                        // the id.
                        xwr.WriteStartElement("device");
                        xwr.WriteAttributeString("id", fd.deviceid.ToString());
                        xwr.WriteAttributeString("text", fd.caption);
                        xwr.WriteAttributeString("group", fd.usergrps.ToString());
                        xwr.WriteAttributeString("visibleiniphone", fd.visibleInIPhone ? "1" : "0");
                        xwr.WriteEndElement();
                    }

                    //Jetzt die restlichen Raumdevices schreiben...
                    List<CDevice> usedDevices = new List<CDevice>();
                    // usedDevices makes a device that appears in several rooms be written only
                    // once, under the first room in CReader.rooms order.
                    foreach (CRoom r in CReader.rooms)
                    {
                        Boolean deviceWritten = false;
                        foreach (CDevice d in r.devicesToUsergroup.Keys)
                        {
                            if (new List<CDevice>(functionsToDevice.Values).Contains(d)
                                && !usedDevices.Contains(d))
                            {
                                // Before the first matching device of a room, a header device with
                                // id "0" and the room's ftext is written, taking its group from
                                // that device's room usergroup.
                                if (!deviceWritten)
                                {
                                    xwr.WriteStartElement("device");
                                    xwr.WriteAttributeString("id", "0");
                                    xwr.WriteAttributeString("text", r.ftext);
                                    xwr.WriteAttributeString("group", r.devicesToUsergroup[d].ToString());
                                    xwr.WriteEndElement();
                                    deviceWritten = true;
                                }
                                CFunctionDevice function = null;
                                // Scans every remaining function device and compares device ids,
                                // so the last match wins. E.g. A on device 10 in Kitchen, B on
                                // device 20 in no room, C on device 11 in Kitchen give B, then the
                                // Kitchen header, then 10 and 11.
                                foreach (CFunctionDevice fd in functionsToDevice.Keys)
                                {
                                    if (functionsToDevice[fd].id == d.id)
                                        function = fd;
                                }
                                xwr.WriteStartElement("device");
                                xwr.WriteAttributeString("id", function.device.id.ToString());
                                xwr.WriteAttributeString("text", function.caption);
                                xwr.WriteAttributeString("group", function.usergrps.ToString());
                                xwr.WriteAttributeString("visibleiniphone", function.visibleInIPhone ? "1" : "0");
                                xwr.WriteEndElement();
                                usedDevices.Add(function.device);
                            }
                        }
                    }
                }
                else
                {
                    // Without useroomtext, function devices are written in list order with
                    // device.id, and those without a device are skipped.
                    foreach (CFunctionDevice fd in f.functiondevices)
                    {
                        if (fd.device == null)
                            continue;
                        xwr.WriteStartElement("device");
                        xwr.WriteAttributeString("id", fd.device.id.ToString());
                        xwr.WriteAttributeString("text", fd.caption);
                        xwr.WriteAttributeString("group", fd.usergrps.ToString());
                        xwr.WriteAttributeString("visibleiniphone", fd.visibleInIPhone ? "1" : "0");
                        xwr.WriteEndElement();
                    }
                }
                xwr.WriteEndElement();
            }
            xwr.WriteEndElement();

            xwr.WriteStartElement("devices");
            foreach (CDevice d in CReader.devices)
            {
                xwr.WriteStartElement("device");
                xwr.WriteAttributeString("id", d.id.ToString());
                xwr.WriteAttributeString("txt", d.caption);
                // The template reference is tpl.id, with "_" and subtplID appended when subtplID
                // is positive; e.g. "T" with 2 gives "T_2", and with 0 gives "T".
                xwr.WriteAttributeString("template", d.tpl.id + ((d.subtplID > 0) ? "_" + d.subtplID.ToString() : ""));
                if (d.has_timer)
                {
                    xwr.WriteAttributeString("uhr", d.timer_id.ToString());
                }
                foreach (CSlot s in d.tplToslotIDs.Keys)
                {
                    xwr.WriteStartElement("connect");
                    xwr.WriteAttributeString("slot", s.id);
                    // Slots of type ko_read or ko_text write their mapped value as a tag
                    // attribute; every other slot type writes it as id.
                    if (s.type == CSlot.Slottype.st_ko_read 
                     || s.type ==  CSlot.Slottype.st_ko_text)
                    {
                        xwr.WriteAttributeString("tag", d.tplToslotIDs[s].ToString());
                    }
                    else
                    {
                        xwr.WriteAttributeString("id", d.tplToslotIDs[s].ToString());
                    }
                    xwr.WriteEndElement();
                }
                // Each template parameter is written with its value as stored in tpl2Params,
                // without conversion.
                foreach (CParameter p in d.tpl2Params.Keys)
                {
                    xwr.WriteStartElement("set");
                    xwr.WriteAttributeString("parameter", p.id);
                    xwr.WriteAttributeString("value", d.tpl2Params[p]);
                    xwr.WriteEndElement();
                }
                xwr.WriteEndElement();
            }
            xwr.WriteEndElement();

            // The header section carries the two tag numbers qcheader_co1 and qcheader_co2 as
            // temp_in and temp_out.
            xwr.WriteStartElement("header");
            xwr.WriteStartElement("temp_in");
            xwr.WriteAttributeString("tag", CReader.qcheader_co1.ToString());
            xwr.WriteEndElement();
            xwr.WriteStartElement("temp_out");
            xwr.WriteAttributeString("tag", CReader.qcheader_co2.ToString());
            xwr.WriteEndElement();
            xwr.WriteEndElement();

            xwr.WriteStartElement("mytouches");
            foreach (CMyTouchButtons bs in CReader.myTouchButtons)
            {
                xwr.WriteStartElement("mytouch");
                xwr.WriteAttributeString("multi", bs.mode.ToString());
                xwr.WriteAttributeString("bg_img", bs.bg);
                xwr.WriteAttributeString("group", bs.usergrps.ToString());
                // The position counter restarts at 1 for each button group.
                long pos = 1;
                foreach (CMyTouchButton b in bs.buttons)
                {
                    xwr.WriteStartElement("btn");
                    // Mode 0 writes pos "0" for every button; any other mode numbers the buttons
                    // 1, 2, 3 in list order.
                    xwr.WriteAttributeString("pos", (bs.mode == 0) ? "0" : pos.ToString());
                    xwr.WriteAttributeString("ico_up", b.img);
                    // The pressed icon name drops every ".xaml" and appends "_down.xaml", e.g.
                    // "light.xaml" gives "light_down.xaml" and "light.png" gives
                    // "light.png_down.xaml".
                    xwr.WriteAttributeString("ico_down", b.img.Replace(".xaml", "") + "_down.xaml");
                    xwr.WriteAttributeString("text", b.caption);
                    xwr.WriteAttributeString("close", b.close ? "1" : "0");
                    pos++;
                    // Button commands follow the same list, plugin, op and urlmode rules as menu
                    // items.
                    if (b.list > 0)
                    {
                        xwr.WriteStartElement("cmd");
                        if (b.list == 1)
                        {
                            xwr.WriteAttributeString("type", b.list.ToString());
                        }
                        if (b.list == 2)
                        {
                            xwr.WriteAttributeString("type", (b.list + 1).ToString());
                            xwr.WriteAttributeString("room", b.roomID.ToString());
                        }
                        if (b.list == 3)
                        {
                            xwr.WriteAttributeString("type", (b.list + 1).ToString());
                            xwr.WriteAttributeString("device_group", b.functionID.ToString());
                        }
                        xwr.WriteEndElement();
                    }
                    if (b.plugin1ID > 0)
                    {
                        xwr.WriteStartElement("cmd");
                        xwr.WriteAttributeString("type", "2");
                        xwr.WriteAttributeString("plugin_id", b.plugin1ID.ToString());
                        xwr.WriteAttributeString("pos", b.plugin1Pos.ToString());
                        xwr.WriteEndElement();
                    }
                    if (b.plugin2ID > 0)
                    {
                        xwr.WriteStartElement("cmd");
                        xwr.WriteAttributeString("type", "2");
                        xwr.WriteAttributeString("plugin_id", b.plugin2ID.ToString());
                        xwr.WriteAttributeString("pos", b.plugin2Pos.ToString());
                        xwr.WriteEndElement();
                    }
                    if (b.plugin3ID > 0)
                    {
                        xwr.WriteStartElement("cmd");
                        xwr.WriteAttributeString("type", "2");
                        xwr.WriteAttributeString("plugin_id", b.plugin3ID.ToString());
                        xwr.WriteAttributeString("pos", b.plugin3Pos.ToString());
                        xwr.WriteEndElement();
                    }
                    if (b.op > 0)
                    {
                        xwr.WriteStartElement("cmd");
                        xwr.WriteAttributeString("type", "5");
                        xwr.WriteAttributeString("tag", b.ko.ToString());
                        xwr.WriteAttributeString("op", (b.op == 1) ? "set" : "toggle");
                        xwr.WriteAttributeString("value", b.val);
                        xwr.WriteEndElement();
                    }
                    if (b.urlmode > 0)
                    {
                        xwr.WriteStartElement("cmd");
                        xwr.WriteAttributeString("type", "6");
                        xwr.WriteAttributeString("urlmode", b.urlmode.ToString());
                        xwr.WriteAttributeString("key", b.id);
                        xwr.WriteAttributeString("sb", b.sb ? "1" : "0");
                        if (b.urlmode == 1)
                        {
                            xwr.WriteAttributeString("url0", b.url0);
                        }
                        else
                        {
                            xwr.WriteAttributeString("url1", b.url1);
                            xwr.WriteAttributeString("url2", b.url2);
                            xwr.WriteAttributeString("url3", b.url3);
                            xwr.WriteAttributeString("url4", b.url4);
                            xwr.WriteAttributeString("url5", b.url5);
                        }
                        xwr.WriteEndElement();
                    }
                    xwr.WriteEndElement();
                }
                xwr.WriteEndElement();
            }
            xwr.WriteEndElement();

            xwr.WriteStartElement("browsers");
            // The timeout is browserTimeout multiplied by 60, e.g. 5 is written as "300".
            xwr.WriteAttributeString("timeout", (CReader.browserTimeout * 60).ToString());
            foreach (CBrowser b in CReader.browsers)
            {
                xwr.WriteStartElement("browser");
                xwr.WriteAttributeString("text", b.caption);
                xwr.WriteAttributeString("key", b.id.ToString());
                xwr.WriteAttributeString("urlmode", b.urlmode.ToString());
                xwr.WriteAttributeString("group", b.usergrps.ToString());
                xwr.WriteAttributeString("sb", b.sb ? "1" : "0");
                // Same URL rule as for menus: urlmode 1 writes url0, every other value writes url1
                // to url5.
                if (b.urlmode == 1)
                {
                    xwr.WriteAttributeString("url0", b.url0);
                }
                else
                {
                    xwr.WriteAttributeString("url1", b.url1);
                    xwr.WriteAttributeString("url2", b.url2);
                    xwr.WriteAttributeString("url3", b.url3);
                    xwr.WriteAttributeString("url4", b.url4);
                    xwr.WriteAttributeString("url5", b.url5);
                }
                xwr.WriteEndElement();
            }
            xwr.WriteEndElement();
            
            // Closes the project root; Close flushes and releases the file.
            xwr.WriteEndElement();
            xwr.Close();
        }

        /// <summary>
        /// Schreibt quad_plugin.xml
        /// </summary>
        public static void write_quad_plugin_xml()
        {
            // Writes plugin classes, then plugin instances, from CReader.plugins and
            // CReader.pluginInstances; the writer is opened at OutputPath plus the fixed name, and
            // no directory is created here.
            XmlTextWriter xwr = new XmlTextWriter(CConfig.OutputPath + CClient.quad_plugin_filename, Encoding.UTF8);
            xwr.Formatting = Formatting.Indented;
            CSystem.filelist.Add(CClient.quad_plugin_filename);
            xwr.WriteStartDocument();
            xwr.WriteStartElement("plugins");
                xwr.WriteStartElement("classes");
                    foreach (CPlugin p in CReader.plugins)
                    {
                        xwr.WriteStartElement("plugin_class");
                        xwr.WriteAttributeString("id", p.id);
                        xwr.WriteAttributeString("master_id", p.masterID);
                        xwr.WriteAttributeString("class", p.namespc);
                        // The assembly is named after masterID when it is set and after the
                        // plugin's own id otherwise, e.g. id "p1" with no master gives
                        // "p1_client.dll"; design and language names always use the plugin's own
                        // id.
                        if (p.masterID != null && p.masterID != "")
                        {
                            xwr.WriteAttributeString("assembly", p.masterID + "_client.dll");
                        }
                        else
                        {
                            xwr.WriteAttributeString("assembly", p.id + "_client.dll");
                        }
                        xwr.WriteAttributeString("design", p.id + "_design.xml");
                        // The icons attribute appears only for plugins flagged as having an icons
                        // zip.
                        if (p.hasIcons_zip)
                        {
                            xwr.WriteAttributeString("icons", p.id + "_icons.zip");
                        }
                        xwr.WriteAttributeString("language", p.id + "_lang.xml");
                        xwr.WriteEndElement();
                    }
                xwr.WriteEndElement();
                xwr.WriteStartElement("instances");
                    // Instances are written in CReader order; master_id and the project name are
                    // read from parentPlugin, so it must be set on every instance.
                    foreach (CPluginInstance i in CReader.pluginInstances)
                    {
                        xwr.WriteStartElement("plugin_instance");
                        xwr.WriteAttributeString("id", i.id.ToString());
                        xwr.WriteAttributeString("class", i.parent);
                        xwr.WriteAttributeString("master_id", i.parentPlugin.masterID);
                        xwr.WriteAttributeString("title", i.caption);
                        xwr.WriteAttributeString("group", i.usergrps.ToString());
                        // The project file combines the parent plugin id and the instance id, e.g.
                        // "p1" and 7 give "p1_7.xml", with a user file named "userdef7.dat".
                        xwr.WriteAttributeString("project", i.parentPlugin.id + "_" + i.id.ToString() + ".xml");
                        xwr.WriteAttributeString("userdef", "userdef" + i.id.ToString() + ".dat");
                        xwr.WriteAttributeString("quad_3", i.quad_3_pos.ToString());
                        xwr.WriteAttributeString("quad_2", i.quad_2_pos.ToString());
                        xwr.WriteAttributeString("visibleiniphone", (i.visibleInIPhone ? "1" : "0"));
                        if(i != null)
                        {
                            xwr.WriteAttributeString("coCallPlugIn", i.coCallPlugIn.ToString());
                        }
                        xwr.WriteEndElement();
                    }
                xwr.WriteEndElement();
            xwr.WriteEndElement();
            xwr.Close();
        }

        /// <summary>
        /// Schreibt die Raum- und Floorgeschichten in die client_project.xml
        /// </summary>
        public static void write_project_xml_floors(CFloor _floor, XmlWriter _xmlwr)
        {
            // Writes one floor element, with all child floors nested inside it before its rooms,
            // and closes the element itself, so the caller's writer is left at the same nesting
            // level. Each room repeats its id as device_group, which links it to the device group
            // of the same id written by write_project_xml.
            _xmlwr.WriteStartElement("floor");
            _xmlwr.WriteAttributeString("txt", _floor.text);
            _xmlwr.WriteAttributeString("group", _floor.usergroup.ToString());
            // The recursion has no depth limit or visited set, so childFloors must form a tree.
            foreach (CFloor childFloor in _floor.childFloors)
            {
                CClient.write_project_xml_floors(childFloor, _xmlwr);
            }
            foreach (CRoom room in _floor.childRooms)
            {
                _xmlwr.WriteStartElement("room");
                _xmlwr.WriteAttributeString("txt", room.text);
                _xmlwr.WriteAttributeString("group", room.usergroup.ToString());
                _xmlwr.WriteAttributeString("id", room.id.ToString());
                _xmlwr.WriteAttributeString("device_group", room.id.ToString());
                _xmlwr.WriteEndElement();
            }
            _xmlwr.WriteEndElement();
        }

        // const values
        public static string icons_zip_filename = @"\icons.zip";
        /// <summary>
        /// Each name starts with a backslash so it can be appended by string concatenation to a
        /// directory or a design name; the last three are output-relative paths and are also
        /// registered in CSystem.filelist.
        /// </summary>
        public static string client_xmltemplate_filename = @"\template.xml";
        public static string client_icons_filename = @"\client_icons.zip";
        public static string client_templates_filename = @"\client_templates.xml";
        public static string client_project_filename = @"\hsupload\quad\client\client_project.xml";
        public static string client_language_filename = @"\hsupload\quad\client\client_language.xml";
        public static string quad_plugin_filename = @"\hsupload\quad\client\quad_plugin.xml";
    }
}
