/*
 * Manages one kind of installable package, with each kind held in a lazily created static instance
 * whose prefix is the root element name in version.xml. Init must run first: it sets the kind and
 * the base, data and src folders, then loads into Items every data subfolder whose version.xml
 * passes CheckPlugIn. Imports extract a zip into a random temp folder and read it with
 * CheckPlugIn. The result is compared by ID and version against Items, the user is asked before an
 * entry is replaced, and the package's own Install is called. Deletion confirms with the user and
 * removes the data folder. For menu images it also removes matching previews and zip entries under
 * the base folder.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;

namespace de.welvavia.config_lib
{
	public class CPlugInManager
	{
		/// <summary>
		/// Subfolder of the system temp directory under which every extraction folder is created.
		/// </summary>
		public const string TempBasePath = "quadconfig";

		/// <summary>
		/// Creates the container manager on first access with root element container; the next
		/// three properties follow the same pattern with plugin, template and qcm.
		/// </summary>
		public static CPlugInManager Containers {
			get {
            	if(_Containers == null)
                {
                	_Containers = new CPlugInManager("container");
                }
                return _Containers;
            }
        }
        public static CPlugInManager PlugIns {
	    	get {
	        	if(_PlugIns == null) {
	            	_PlugIns = new CPlugInManager("plugin");
	            }
	            return _PlugIns;
	        }
		}
		public static CPlugInManager Templates {
			get {
            	if(_Templates == null) {
            		_Templates = new CPlugInManager("template");
                 }
                 return _Templates;
            }
        }
        public static CPlugInManager MenuImages {
	    	get {
	        	if(_MenuImages == null) {
	                _MenuImages = new CPlugInManager("qcm");
	            }
	         	return _MenuImages;
            }
        }

        /// <summary>
        /// Matches digits, a hyphen and digits anywhere in a string, because it is not anchored:
        /// 12-3 matches, and so does x12-3y. Delete removes menu image packages only when their ID
        /// matches.
        /// </summary>
        public static readonly Regex PackageIDRegex = new Regex(@"\d+-\d+", RegexOptions.Compiled);

        /// <summary>
        /// Characters allowed in slot and parameter IDs: ASCII letters, digits, hyphen and
        /// underscore. IDs with other characters are logged but still accepted.
        /// </summary>
        public static string CorrectSlotChars = "qwertzuiopasdfghjklyxcvbnmQWERTZUIOPASDFGHJKLYXCVBNM-_0123456789";

        private static CPlugInManager _Containers = null;
        private static CPlugInManager _PlugIns = null;
        private static CPlugInManager _Templates = null;
        private static CPlugInManager _MenuImages = null;

        /// <summary>
        /// Items and GetData return the same live list, so callers see, and can change, the
        /// manager's state.
        /// </summary>
        public List<CBasePlugIn> Items {
        	get { return _Items; }
        }

        private string _basePath = string.Empty;
        private string _dataPath = string.Empty;
        private string _srcPath = string.Empty;
        private string _prefix = string.Empty;
          
        /// <summary>
        /// Loaded packages in scan order. Init clears the list, imports add or replace entries, and
        /// deletes remove them.
        /// </summary>
        private List<CBasePlugIn> _Items = new List<CBasePlugIn>();
        /// <summary>
        /// Set by Init and read by CheckPlugIn to choose the concrete package class.
        /// </summary>
        private EPlugInType _type;

        public CPlugInManager(string _prefix)
        {
            this._prefix = _prefix;
        }

        /// <summary>
        /// Returns a fresh folder quadconfig/&lt;random name&gt; under the temp directory. A
        /// leftover folder with the same random name is deleted first, so extraction starts empty.
        /// CreateDirectory also creates quadconfig itself if it is missing.
        /// </summary>
        private static string GetExtractionPath()
        {
            string target = Path.Combine(Path.GetTempPath(), TempBasePath);
            string extractDir = Path.Combine(target, Path.GetRandomFileName());

            if (Directory.Exists(extractDir))
            {
                Directory.Delete(extractDir, true);
            }

            if (!Directory.Exists(extractDir))
            {
                Directory.CreateDirectory(extractDir);
            }
            return extractDir;
        }

        /// <summary>
        /// Calling Init again rescans from scratch, because Items is cleared.
        /// </summary>
        public void Init(string _path, EPlugInType _type)
        {
            this._type = _type;

            _basePath = _path;
            _dataPath = Path.Combine(_path, "data");
            _srcPath = Path.Combine(_path, "src");

		        // A failure to create the folders is logged rather than thrown; the scan below
		        // then runs only if the data folder exists.
		        try {
		        	if(!Directory.Exists(_dataPath))
		            {
		            	Directory.CreateDirectory(_dataPath);
		            }
		            if(!Directory.Exists(_srcPath))
		            {
		            	Directory.CreateDirectory(_srcPath);
		            }
		        } catch (Exception _error) {
		        
		            CLog.Error.Log("#error.plugins.init", _error);
		        }
		
		        _Items.Clear();
		
		        if (Directory.Exists(_dataPath))
		        {
		            string[] plugIns = Directory.GetDirectories(_dataPath);
		
		            foreach (string dir in plugIns)
		            {
		                if (!dir.Equals(".") && !dir.Equals(".."))
		                {
		                	// dir is already a full path, so Path.Combine returns it unchanged;
		                	// info.Name is the bare folder name used in the log message.
		                	string path = Path.Combine(_dataPath, dir);
							DirectoryInfo info = new DirectoryInfo(path);
		                    CBasePlugIn item = null;
		                    string id_file = Path.Combine(path, "version.xml");
		
		                    if (File.Exists(id_file))
		                    {
								item = CheckPlugIn(id_file, info.Name);
		
		                        if (item != null)
		                        {
		                            _Items.Add(item);
		                        }
		                    }
		                    // Folders without version.xml, and folders whose version.xml is
		                    // rejected, are both logged as not being a package and skipped.
		                    if (item == null)
		                    {
		                        string s = string.Format(CTranslate.Lng.Translate("#error.plugins.noplugin"), info.Name);
		                        CLog.Error.Log(s);
		                    }
		                }
		            }
		        }
		}

        public List<CBasePlugIn> GetData()
        {
            return _Items;
        }

        /// <summary>
        /// Returns a package object filled from version.xml and from the config_lang.xml and
        /// interface.xml beside it. It returns null when the kind is unknown, the file is missing
        /// or any step throws; exceptions are logged, not rethrown. FilePath becomes the folder of
        /// the version file.
        /// </summary>
        public CBasePlugIn CheckPlugIn(string _filename, string _key)
        {
            if (File.Exists(_filename))
            {
            	CBasePlugIn plug = null;
            	switch ( _type)
                {
                    case EPlugInType.PlugIn:
                        plug = new CPluginTemplate();
                        break;
                    case EPlugInType.Template:
                        plug = new CDeviceTemplate();
                        break;
                    case EPlugInType.MenuImage:
                        plug = new CMenuImagePackage();
                        break;
                    case EPlugInType.Unknown:
                    default:
                        return null;
                }
            	try {
            		plug.FilePath = Path.GetDirectoryName(_filename);
            	} catch(Exception _err) {
		            CLog.Error.Log("#error.plugins.init", _err);
            	}
                XmlNode node;
                XmlDocument doc = new XmlDocument();
                // With XmlResolver set to null, the loader does not fetch external entities or
                // DTDs.
                doc.XmlResolver = null;

                try
                {
                    doc.Load(_filename);

                    node = doc.SelectSingleNode(_prefix + "/header/id");
                    // The ID must be non-empty and usable as a single folder name directly inside
                    // the data folder, since Install and Delete build paths from it.
                    if (node == null || String.IsNullOrEmpty(node.InnerText) || !IsPackageFolderName(node.InnerText))
                    {
                        throw new ArgumentException("Invalid package ID!", "id");
                    }
                    plug.InternalID = node.InnerText;
                    // version and name are required: if either node is missing, reading InnerText
                    // throws, the catch below logs it and null is returned.
                    node = doc.SelectSingleNode(_prefix + "/header/version");
                    plug.Version = node.InnerText;
                    node = doc.SelectSingleNode(_prefix + "/header/name");
                    plug.Name = node.InnerText;
                    // The name text is kept as the language key and is translated once
                    // config_lang.xml has been opened.
                    plug.LngKey = node.InnerText;

                    node = doc.SelectSingleNode(_prefix + "/header/manufacturer");
                    if (node != null)
                    {
                        plug.Manufacturer = node.InnerText;
                    }
                    node = doc.SelectSingleNode(_prefix + "/header/contact");
                    if (node != null)
                    {
                        plug.Contact = node.InnerText;
                    }

                    node = doc.SelectSingleNode(_prefix + "/header/support_gipc");
                    if (node != null)
                    {
                        bool result = false;
                        // support_gipc keeps its default of false when the element is absent or
                        // its text does not parse as a boolean.
                        if (bool.TryParse(node.InnerText, out result))
                        {
                            plug.SupportGIPC = result;
                        }
                    }

                    CMenuImagePackage mip = plug as CMenuImagePackage;
                    if (mip != null)
                    {
                    	node = doc.SelectSingleNode(_prefix + "/header/conversion");
                    	if (node != null) {
                        	// conversion must match a ConversionMode member name exactly, while
                        	// imageType is parsed case-insensitively. An unknown value throws and
                        	// the package is rejected.
                        	mip.Conversion = (CMenuImagePackage.ConversionMode) Enum.Parse(typeof(CMenuImagePackage.ConversionMode), node.InnerText);
                        }

                    	node = doc.SelectSingleNode(_prefix + "/header/imageType");
                    	if (node != null) {
                        	mip.Type = (CMenuImagePackage.ImageType) Enum.Parse(typeof(CMenuImagePackage.ImageType), node.InnerText, true);
                        }
                    }

                    string plugDir = System.IO.Path.GetDirectoryName(_filename);
                    string lang = System.IO.Path.Combine(plugDir, "config_lang.xml");

                    // The package's own language file is loaded into the shared translator first,
                    // so the name and interface texts translated afterwards resolve against it.
                    CTranslate.Lng.Open(lang);

		        	plug.Name = CTranslate.Lng.Translate(plug.LngKey);

                    // Only the template and plugin kinds read interface.xml; the type check pairs
                    // the manager kind with the object created above.
                    if (_type == EPlugInType.Template && plug is CDeviceTemplate)
                    {
                    	string face = System.IO.Path.Combine(plugDir, "interface.xml");

                        readTemplateInterface(plug as CDeviceTemplate, face);
                    }
                    else if (_type == EPlugInType.PlugIn && plug is CPluginTemplate)
                    {
                        string face = System.IO.Path.Combine(plugDir, "interface.xml");

                        readPluginInterface(plug as CPluginTemplate, face);
                    }

                   	return plug;
                }
                catch (Exception _except)
                {
                    CLog.Error.Log(String.Empty, _except);
                }
            }
            return null;
        }

        /// <summary>
        /// Rejects IDs containing characters that are invalid in a file name, then requires the
        /// resolved path of data/&lt;ID&gt; to lie strictly inside the data folder. For example, ..
        /// contains no invalid character but resolves to the parent of data, which is shorter than
        /// root, so it fails. An ID of 12-3 resolves to data\12-3 and passes. While _dataPath is
        /// still empty, the current directory is the base.
        /// </summary>
        private bool IsPackageFolderName(string id)
        {
            if (id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return false;
            }
            string baseDir = String.IsNullOrEmpty(_dataPath) ? "." : _dataPath;
            // The trailing separator is appended so that a sibling folder such as data2 cannot
            // pass the prefix check for data.
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(baseDir, id));
            return target.Length > root.Length && target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Streams interface.xml element by element and fills the template's timer flag, function
        /// key, folder, slots, icon sets, parameters and subtemplate names. Texts are translated
        /// through the language file that is already open. Any exception propagates to CheckPlugIn,
        /// which rejects the package.
        /// </summary>
        private void readTemplateInterface(CDeviceTemplate _plug, String _filename)
        {
            _plug.TplName = _plug.Name;

            XmlReader reader = System.Xml.XmlReader.Create(_filename);
            try
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "template":
	                            string _has_timer = reader.GetAttribute("has_timer");
	                            bool result = false;
	                            bool.TryParse(_has_timer, out result);
	                            _plug.HasTimer = result;
                                _plug.FunctionKey = reader.GetAttribute("function_key");
                                _plug.FolderKey = reader.GetAttribute("folder");
                                // FolderPath is resolved only when a non-empty folder attribute is
                                // present.
                                if (_plug.FolderKey != null && _plug.FolderKey.Length > 0)
                                {
                                    _plug.FolderPath = CPlugInFolder.Devices.GetPath(_plug.FolderKey);
                                }
                                break;
                            case "slot":
                                CTemplateSlot slot = new CTemplateSlot();
                                slot.ID = reader.GetAttribute("id");

                                // A slot without an id leaves slot.ID null, so this loop throws
                                // and the whole package is rejected. An id with a disallowed
                                // character is logged once, and the slot is still added.
                                for (int i = 0; i < slot.ID.Length; ++i)
                                {
                                    if (!CorrectSlotChars.Contains(slot.ID[i].ToString()))
                                    {
                                        CLog.Error.Log(string.Format(CTranslate.Lng.Translate("#error.plugins.wrongslotid"), _plug.Name));
                                        break;
                                    }
                                }
                                string text = reader.GetAttribute("text");
                                if( text != null ) {
                                    slot.Text = CTranslate.Lng.Translate(text);
                                }
                                string help = reader.GetAttribute("help");
                                if( help != null ) {
                                    slot.ShortHelp = CTranslate.Lng.Translate(help);
                                }
                                slot.SlotType = reader.GetAttribute("type");
                                
                                // required defaults to true when the attribute is absent or not a
                                // valid boolean, so only an explicit false makes a slot optional.
                                bool _required = true;
                                if (!Boolean.TryParse(reader.GetAttribute("required"), out _required)) {
                                    _required = true;
                                }
                                slot.Required = _required;
                                
                                _plug.Slots.Add(slot);
                                break;
                            case "iconset":
                                // The shared CIconSet instance receives the reader while it is
                                // positioned on the iconset element, together with the package ID.
                                CIconSet._item.loadData(_plug.InternalID, reader);
                                break;
                            case "parameter":
                                CTemplateParameter param = new CTemplateParameter(_plug.InternalID, reader);

                                for (int i = 0; i < param.ID.Length; ++i)
                                {
                                    if (!CorrectSlotChars.Contains(param.ID[i].ToString()))
                                    {
                                        CLog.Error.Log(string.Format(CTranslate.Lng.Translate("#error.plugins.wrongparamid"), _plug.Name));
                                        break;
                                    }
                                }
                                string _text = reader.GetAttribute("text");
                                if( _text != null ) {
                                    param.Text = CTranslate.Lng.Translate(_text);
                                }
                                string _help = reader.GetAttribute("help");
                                if( _help != null ) {
                                    param.ShortHelp = CTranslate.Lng.Translate(_help);
                                }

                                _plug.Parameters.Add(param);
                                break;
                            case "subtemplate":
                                string _sub_text = reader.GetAttribute("text");
                                if( _sub_text != null ) {
                                    _plug.SubTemplates.Add(CTranslate.Lng.Translate(_sub_text));
                                }
                                break;
                        }
                    }
                }
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Reads only the class element: nsconfig becomes ClassName, and IsRemanent changes only
        /// when remanent parses as a boolean.
        /// </summary>
        public void readPluginInterface(CPluginTemplate _plug, String _filename)
        {
            XmlReader reader = XmlReader.Create(_filename);
            try
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "class":
                                _plug.ClassName = reader.GetAttribute("nsconfig");

                                bool remanent = false;

                                if (Boolean.TryParse(reader.GetAttribute("remanent"), out remanent))
                                {
                                    _plug.IsRemanent = remanent;
                                }
                                break;
                        }
                    }
                }
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Extracts a container zip and imports each .hsm, .hsp and .hst file in it through the
        /// static menu image, plugin and template managers. Each imported package is collected with
        /// its [exists, overwrite] state. The managers are read through their backing fields, so
        /// the MenuImages, PlugIns and Templates properties must have been accessed beforehand.
        /// </summary>
        public IDictionary<CBasePlugIn, bool[]> ImportContainer(string package)
        {
            IDictionary<CBasePlugIn, bool[]> result = new Dictionary<CBasePlugIn, bool[]>();
            CBasePlugIn plugin = null;
            bool[] state = null;
            string extract = GetExtractionPath();    

            FastZip zip = new FastZip();
            zip.RestoreDateTimeOnExtract = true;
            zip.ExtractZip(package, extract, string.Empty);

            // The *.hs? pattern picks extensions that start with hs; any extension other than the
            // three cases below is ignored.
            foreach (string importFile in Directory.GetFiles(extract, "*.hs?"))
            {
                string extension = importFile.Substring(importFile.LastIndexOf('.'));
                switch (extension)
                {
                    case ".hsm":
                        plugin = _MenuImages.ImportPackage(importFile, out state);
                        if (plugin != null)
                            result.Add(plugin, state);
                        break;
                    case ".hsp":
                        plugin = _PlugIns.ImportPackage(importFile, out state);
                        if (plugin != null)
                            result.Add(plugin, state);
                        break;
                    case ".hst":
                        IDictionary<CBasePlugIn, bool[]> tmplImport = _Templates.ImportTemplate(importFile, out state);
                        foreach (KeyValuePair<CBasePlugIn, bool[]> item in tmplImport)
                        {
                            result.Add(item);
                        }
                        break;
                }
            }

			return result;
        }

        /// <summary>
        /// Imports one package file and returns the package read from it, or null when the archive
        /// has no version.xml or CheckPlugIn rejects it. state[0] tells whether the ID was already
        /// installed, and state[1] whether the user agreed to replace it. A new ID is installed and
        /// added. The same ID with a different version, or with any version starting with DEV_,
        /// prompts the user. The same non-DEV version is only logged and skipped.
        /// </summary>
        public CBasePlugIn ImportPackage(string package, out bool[] state)
        {
            CBasePlugIn plug = null;

            bool exists = false;
            bool overwrite = false;
            string extract = GetExtractionPath();    

            FastZip zip = new FastZip();
            zip.RestoreDateTimeOnExtract = true;
            zip.ExtractZip(package, extract, string.Empty);

            string info = Path.Combine(extract, "version.xml");

            if (File.Exists(info))
            {
                try
                {
                    plug = this.CheckPlugIn(info, null);

                    if (plug != null)
                    {
                    	for (int i = 0; i < _Items.Count; i++)
                        {
                        	CBasePlugIn item = _Items[i];
                            if (plug.InternalID.Equals(item.InternalID))
                            {
                                exists = true;

                                // For example, with 1.0 installed, importing 1.1 prompts the user
                                // and importing 1.0 is logged and skipped. Importing DEV_5 prompts
                                // even when DEV_5 is installed.
                                if (!plug.Version.Equals(item.Version) || plug.Version.StartsWith("DEV_"))
                                {
                                    string msg = string.Format(CTranslate.Lng.Translate("#msg.tpl.exists"), plug.Name, _Items[i].Version, plug.Version);
                                    DialogResult dlgres = MessageBox.Show(msg, CTranslate.Lng.Translate("#msg.msg"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                                    if (dlgres != DialogResult.Yes)
                                    {
                                        break;
                                    }

                                    overwrite = true;
                                    // The list entry is replaced here, so after the install below
                                    // the new object is not added a second time.
                                    _Items[i] = plug;
                                    break;
                                }
                                else
                                {
                                    CLog.Msg.Log(string.Format(CTranslate.Lng.Translate("#error.plugins.ignoreImport"), plug.InternalID, plug.Name, plug.Version));
                                    break;
                                }
                            }
                        }
                        if (!exists || overwrite)
                        {
                            // Install copies the extracted folder into data/<ID>, deletes the
                            // extracted folder and copies the package file into src.
                            if (plug.Install(package, extract, _dataPath, _srcPath) && !overwrite)
                            {
                                _Items.Add(plug);
                            }
                        }
                    }
                }
                finally
                {
                    // Install normally removes the extraction folder already, hence the existence
                    // check before deleting it.
                    if (Directory.Exists(extract))
                    {
                        Directory.Delete(extract, true);
                    }
                }
            }

            state = new bool[2] { exists, overwrite };
            return plug;
        }
		/// <summary>
		/// Imports the menu image packages embedded in a template archive before the template
		/// itself, so the dictionary holds those packages followed by the template. state reflects
		/// only the template.
		/// </summary>
		public IDictionary<CBasePlugIn, bool[]> ImportTemplate(string package, out bool[] state)
        {
            IDictionary<CBasePlugIn, bool[]> result = ImportContainedPackages(package, ".hsm");
            CBasePlugIn plug = this.ImportPackage(package, out state);
            if (plug != null)
                result.Add(plug, state);
            return result;
        }
		/// <summary>
		/// Scans the archive's entry names and extracts each entry ending in type into one temp
		/// folder, then imports it through the MenuImages manager. The result collects each
		/// non-null package with its state.
		/// </summary>
		private IDictionary<CBasePlugIn, bool[]> ImportContainedPackages(string package, string type)
        {
            Dictionary<CBasePlugIn, bool[]> result = new Dictionary<CBasePlugIn, bool[]>();
            string extract = GetExtractionPath();

            FastZip zip = new FastZip();
            zip.RestoreDateTimeOnExtract = true;

            using (ZipInputStream inputStream = new ZipInputStream(File.OpenRead(package)))
            {
                ZipEntry entry;
                bool[] state = null;
                while ((entry = inputStream.GetNextEntry()) != null)
                {
                    if (!entry.Name.EndsWith(type))
                    {
                        continue;
                    }

                    // The entry name is passed as FastZip's file filter, so only matching entries
                    // are extracted.
                    zip.ExtractZip(package, extract, entry.Name);
                    CBasePlugIn plug2 = CPlugInManager.MenuImages.ImportPackage(Path.Combine(extract, entry.Name), out state);
                    if (plug2 != null)
                        result.Add(plug2, state);
                }
			}
            return result;
        }

        /// <summary>
        /// FilePath is reset to data/&lt;ID&gt;, so the folder deleted is the one in this manager's
        /// data folder. Returns the chosen helper's result, or false when the user cancels or the
        /// package type is not handled here.
        /// </summary>
        public bool Delete(CBasePlugIn plugin)
        {
            bool failed = false;
			plugin.FilePath = Path.Combine(_dataPath, plugin.InternalID);
            if (plugin is CDeviceTemplate)
            {
                CDeviceTemplate plugTpl = plugin as CDeviceTemplate;
                if (this.ShowDeletionConfirmationDialog(plugTpl))
                {
                    failed = this.DeleteTemplate(plugTpl);
                }
            }
            else if (plugin is CPluginTemplate)
            {
                CPluginTemplate plugPlg = plugin as CPluginTemplate;
                if (this.ShowDeletionConfirmationDialog(plugPlg))
                {
                    failed = this.DeletePlugin(plugPlg);
                }
            }
            else if (plugin is CMenuImagePackage && PackageIDRegex.IsMatch(plugin.InternalID))
            {
                CMenuImagePackage package = plugin as CMenuImagePackage;
                if (this.ShowDeletionConfirmationDialog(package))
                {
                    failed = this.DeleteImages(package);
                }
            }
            return failed;
        }

        /// <summary>
        /// The translated message receives the localized manager kind, the ID, the name and the src
        /// folder as format arguments 0 to 3; only OK confirms.
        /// </summary>
        private bool ShowDeletionConfirmationDialog(CBasePlugIn plugin)
        {
        	string message = CTranslate.Lng.Translate("#msg.plugin.removal");
            DialogResult result = MessageBox.Show(string.Format(message, _type.AsString<Localization>(), plugin.InternalID, plugin.Name, _srcPath), 
                                                  CTranslate.Lng.Translate("#msg.msg"), 
                                                  MessageBoxButtons.OKCancel, 
                                                  MessageBoxIcon.Asterisk, 
                                                  MessageBoxDefaultButton.Button1);
            return result == DialogResult.OK;
        }

        /// <summary>
        /// Removes the template folder and its conversions file, then drops the template from
        /// Items. An error in either delete is logged and leaves the template in Items, and the
        /// method returns true in every case.
        /// </summary>
        private bool DeleteTemplate(CDeviceTemplate template)
        {
            try
            {
                Directory.Delete(template.FilePath, true);
                File.Delete(template.GetConversionsFile());
                _Items.Remove(template);
            }
            catch (Exception _error)
            {
                CLog.Error.Log(_error);
            }
            return true;
        }

		/// <summary>
		/// Deletes plugin_config.dll first. If that fails, the user is told the file is in use,
		/// nothing else is removed and false is returned. Otherwise the folder is deleted and the
		/// plugin is removed from Items, with errors shown and logged, and true is returned.
		/// </summary>
		private bool DeletePlugin(CPluginTemplate plugin)
        {
            bool failed = false;
            try
            {
                string pluginDll = Path.Combine(plugin.FilePath, "plugin_config.dll");
                File.Delete(pluginDll);
            }
            catch (Exception)
            {
                MessageBox.Show(CTranslate.Lng.Translate("#error.plugins.fileinuse"));
                failed = true;
            }

            if (!failed)
            {
                try
                {
                    Directory.Delete(plugin.FilePath, true);
                    _Items.Remove(plugin);
                }
                catch (Exception _error)
                {
                    MessageBox.Show(_error.Message);
                    CLog.Error.Log(_error);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the package folder, then its preview images, then its zip entries. An
        /// IOException stops the remaining steps and is logged, while other exceptions propagate.
        /// In every case the package is removed from Items.
        /// </summary>
        private bool DeleteImages(CMenuImagePackage package)
        {
            try
            {
                Directory.Delete(package.FilePath, true);

                RemovePreviews(package);

                this.RemoveArchiveEntries(package);
            }
            catch (IOException _ioe)
            {
                CLog.Error.Log(_ioe);
            }
            finally
            {
				_Items.Remove(package);
            }
            return true;
        }

        /// <summary>
        /// Previews live under &lt;base&gt;/preview/&lt;design&gt;; for menu image packages, one
        /// more level named after the image type is appended. Files are first selected by
        /// &lt;ID&gt;*.png and then filtered by the regex. For ID 12-3, the file 12-3_a.png is
        /// deleted, but 12-34_a.png is kept.
        /// </summary>
        private void RemovePreviews(CBasePlugIn package)
        {
            string previewDir = "preview";
            string[] designs = Directory.GetDirectories(Path.Combine(_basePath, previewDir));
            CMenuImagePackage mip = package as CMenuImagePackage;
            if(mip != null) {
               for(int i = 0; i < designs.Length; ++i)
               { 
               		designs[i] = Path.Combine(designs[i], mip.Type.ToString());
               }            	
            }
            foreach (string dir in designs)
            {
                if (Directory.Exists(dir))
                {
                    string[] previews = Directory.GetFiles(dir, package.InternalID + "*.png");
                    foreach (string preview in previews)
                    {
                        if (Regex.IsMatch(Path.GetFileName(preview), "^" + Regex.Escape(package.InternalID) + @"\D"))   // nicht die Bilder einer längeren ID
                            File.Delete(preview);
                    }
                }
            }
        }

        /// <summary>
        /// Design folders whose name ends in 0, for example design_0 but also design_10, have every
        /// zip cleaned; all other design folders only have icons.zip cleaned.
        /// </summary>
        private void RemoveArchiveEntries(CBasePlugIn package)
        {
            string[] designs = Directory.GetDirectories(_basePath, "design_*");

            foreach (string design in designs)
            {
                if (design.EndsWith("0"))
                {
                    string[] archives = Directory.GetFiles(design, "*.zip");
                    foreach (string archive in archives)
                    {
                        RemoveArchiveEntries(package.InternalID, archive);
                    }
                }
                else
                {
                    RemoveArchiveEntries(package.InternalID, Path.Combine(design, "icons.zip"));
                }
            }
        }

        /// <summary>
        /// Opens the archive for update and deletes every file entry named exactly key, or starting
        /// with key followed by a non-digit. For key 12-3, the entries 12-3.png and 12-3/a.png are
        /// removed, but 12-30.png stays. Deletions are collected between BeginUpdate and
        /// CommitUpdate, and empty archives are left untouched.
        /// </summary>
        private static void RemoveArchiveEntries(string key, string archive)
        {
            using (ZipFile zf = new ZipFile(archive))
            {
                if (zf.Count > 0)
                {
                    zf.BeginUpdate();
                    foreach (ZipEntry item in zf)
                    {
                        if (item.IsFile && Regex.IsMatch(item.Name, "^" + Regex.Escape(key) + @"(\D|$)"))   // nicht die Einträge einer längeren ID
                        {
                            zf.Delete(item);
                        }
                    }
                    zf.CommitUpdate();
                }
            }
        }
    }
}
