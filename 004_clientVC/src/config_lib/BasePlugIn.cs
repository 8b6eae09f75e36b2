/*
 * Holds the descriptive data shared by the package types derived from it, and finds their
 * per-language help and preview files under the install folder. GetHelpFile and GetPreviewFile
 * both try the current language code first and fall back to the default code. Install copies an
 * extracted package into a data subfolder named after the ID, keeps a copy of the package file in
 * the source folder, and points FilePath at the new data folder. FilePath must therefore be set,
 * by loading or by installing, before either lookup method is called.
 */
using System;
using System.IO;

namespace de.welvavia.config_lib
{
    public class CBasePlugIn
    {
        protected const byte DesignsCount = 7;

        public string InternalID {
        	get {
            	return _InternalID;
            }
            set {
                _InternalID = value;
            }
        }

        public string LngKey {
        	get {
            	return _LngKey;
            }
            set {
                _LngKey = value;
            }
        }

        public string Name {
        	get {
            	return _Name;
            }
            set {
                _Name = value;
            }
        }
        public string Version {
        	get {
            	return _Version;
            }
            set {
                _Version = value;
            }
        }

        public string FilePath {
        	get {
            	return _FilePath;
            }
            set {
                _FilePath = value;
            }
        }

        public string Manufacturer {
        	get { return _Manufacturer; }
        	set { _Manufacturer = value; }
        }

        public string Contact {
        	get { return _Contact; }
        	set { _Contact = value; }
        }

        public bool SupportGIPC {
            get { return _SupportGIPC; }
            set { _SupportGIPC = value; }
        }

        private string _InternalID;
        /// <summary>
        /// LngKey, Manufacturer and Contact start empty, so they are non-null even when the version
        /// file omits them; the other strings stay null until set.
        /// </summary>
        private string _LngKey = String.Empty;
        private string _Name;
        private string _Version;
        private string _FilePath;
        private string _Manufacturer = String.Empty;
        private string _Contact = String.Empty;
        private bool   _SupportGIPC;

        /// <summary>
        /// Builds help paths as help/p&lt;ID&gt;_&lt;lang&gt; for plugin templates and
        /// help/t&lt;ID&gt;_&lt;lang&gt; for device templates, preferring .pdf over .chm. For ID 7
        /// the order tried is p7_&lt;lang&gt;.pdf, then p7_&lt;lang&gt;.chm, then
        /// p7_&lt;default&gt;.pdf or .chm. For any other type both paths stay empty and an empty
        /// string is returned.
        /// </summary>
        public string GetHelpFile()
        {
            string result = string.Empty;
            string fallback = string.Empty;
            string helpPath = Path.Combine(FilePath, "help");

            if (this is CPluginTemplate)
            {
                result = Path.Combine(helpPath, "p" + InternalID + "_" + CConfig.LanguageCode + ".pdf");
                // If neither the pdf nor the chm exists, result ends as the .chm path, and the
                // File.Exists check at the end sends the caller to the fallback.
                if (!File.Exists(result))
                {
                    result = Path.Combine(helpPath, "p" + InternalID + "_" + CConfig.LanguageCode + ".chm");
                }

                fallback = Path.Combine(helpPath, "p" + InternalID + "_" + CConfig.DefaultCode + ".pdf");
                if (!File.Exists(fallback))
                {
                    fallback = Path.Combine(helpPath, "p" + InternalID + "_" + CConfig.DefaultCode + ".chm");
                }
            }
            else if (this is CDeviceTemplate)
            {
                result = Path.Combine(helpPath, "t" + InternalID + "_" + CConfig.LanguageCode + ".pdf");
                if (!File.Exists(result))
                {
                    result = Path.Combine(helpPath, "t" + InternalID + "_" + CConfig.LanguageCode + ".chm");
                }

                fallback = Path.Combine(helpPath, "t" + InternalID + "_" + CConfig.DefaultCode + ".pdf");
                if (!File.Exists(fallback))
                {
                    fallback = Path.Combine(helpPath, "t" + InternalID + "_" + CConfig.DefaultCode + ".chm");
                }
            }

            if (File.Exists(result))
            {
                return result;
            }
            // The fallback is returned without an existence check, so callers may receive a path
            // that does not exist.
            return fallback;
        }

        /// <summary>
        /// The preview is thumbs/prev_&lt;lang&gt;.png, with the default-language image as an
        /// unchecked fallback.
        /// </summary>
        public string GetPreviewFile()
        {
            string result = string.Empty;
            string fallback = string.Empty;

            string filePath = Path.Combine(FilePath, "thumbs");
            result = Path.Combine(filePath, "prev_" + CConfig.LanguageCode + ".png");

            fallback = Path.Combine(filePath, "prev_" + CConfig.DefaultCode + ".png");

            if (File.Exists(result))
            {
                return result;
            }
            return fallback;
        }

        public CBasePlugIn()
        {
        }

        /// <summary>
        /// Creates _dest if needed, then copies every file of _src into it, overwriting existing
        /// files. When _sub is set it recurses into subfolders, forming each target path by
        /// replacing _src in the subfolder path with _dest.
        /// </summary>
        private static void CopyFolder(string _src, string _dest, bool _sub)
        {
            if (!Directory.Exists(_dest))
            {
                Directory.CreateDirectory(_dest);
            }

            string[] files = Directory.GetFiles(_src);

            foreach (string file in files)
            {
                string destpath = Path.Combine(_dest, Path.GetFileName(file));
                File.Copy(file, destpath, true);
            }
            if (_sub)
            {
                string[] dirs = Directory.GetDirectories(_src);

                foreach (string dir in dirs)
                {
                    string destpath = dir.Replace(_src, _dest);

                    CopyFolder(dir, destpath, true);
                }
            }
        }

        /// <summary>
        /// Returns true only when the folder copy and the package file copy succeeded. On failure
        /// the user sees a translated message box, the error is logged and FilePath is left
        /// unchanged.
        /// </summary>
        public virtual bool Install(string srcFile, string srcPath, string destData, string destSrc)
        {
            bool result = false;
            string id = this.InternalID;
            try
            {
                CopyFolder(srcPath, Path.Combine(destData, id), true);
                try
                {
                    // The extracted source folder is removed after copying; a failure here is only
                    // logged, so the install still counts as successful.
                    Directory.Delete(srcPath, true);
                }
                catch(Exception _err)
                {
                	CLog.Error.Log(_err);
                }

                // The package archive is kept as <ID><original extension> in destSrc. The copy is
                // skipped when the package already sits at that path, because File.Copy onto the
                // same file throws.
                string src = Path.Combine(destSrc, id + Path.GetExtension(srcFile));
                if (!srcFile.Equals(src))
                {
                    File.Copy(srcFile, src, true);
                }

                this.FilePath = Path.Combine(destData, id);
                result = true;
            }
            catch (Exception error)
            {
                string str = string.Format(CTranslate.Lng.Translate("#msg.system.copy.error"), error.Message);
                System.Windows.Forms.MessageBox.Show(str, CTranslate.Lng.Translate("#msg.error"));
                CLog.Error.Log(error);
            }
            return result;
        }

    } // class
} // namespace
