/*
 * Starts the configuration application from its command-line arguments: process id, base path,
 * optional start node, expert folder and language code. It loads config.xml from the expert folder
 * and language.xml from the program folder, then opens the error and info logs. Start is refused
 * if a "QCONFIG" or "QCSYSTEM" mutex already exists. Otherwise it creates "QCSYSTEM", requires a
 * process id and base path, sets the CConfig folder paths and shows FMain.
 */
using System;
using System.IO;
using System.Windows.Forms;

using de.welvavia.config_lib;

namespace de.welvavia.config_system
{
	internal static class Program
	{
        /// <summary>
        /// This attribute stelt ProjectInfo als internal property zur verfügung.
        /// </summary>
        internal static readonly ProjectInfo ProjectInfo = new ProjectInfo(System.Reflection.Assembly.GetExecutingAssembly());
        
        private const string expertName = "HS+FS Experte";
        
		/// <summary>
		/// This methode starts tha application Management (Config).
		/// </summary>
        [STAThread]
		private static void Main()
		{
			// Configuration of visual environment.
			
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            string applicationPath = Path.GetDirectoryName(Application.ExecutablePath);
            string basePath = string.Empty;
            string processId = string.Empty;
            
            string expertPath = string.Empty;
            string expertFolder = string.Empty;

		    // GetCommandLineArgs puts the executable path at index 0, so user arguments start at
		    // index 1 and a length of 3 means both process id and base path were given.
		    string[] args = Environment.GetCommandLineArgs();

		    // Get parameters.
		    
            if ((args != null) && (args.Length >= 3)) {
            	processId = args[1];
            	basePath = args[2];
            }

            if (args.Length >= 4) {
                CConfig.SystemStartNode = args[3];
            }
            
            if (args.Length >= 5) {
            	expertPath = args[4];
            } else if (basePath.IndexOf(expertName) >= 0) {
                
                // The expert folder is cut from the first "HS+FS Experte" up to the next
                // backslash, e.g. base path "D:\Data\HS+FS Experte X\Proj" gives "HS+FS Experte
                // X".
                expertFolder = basePath.Substring(basePath.IndexOf(expertName));
                if (expertFolder.IndexOf('\\') >= 0)
                    expertFolder = expertFolder.Substring(0, expertFolder.IndexOf('\\'));
                
                expertPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), expertFolder);
                
                if (!Directory.Exists(expertPath)) {
                	// Local AppData is used whenever the roaming folder is missing, without
                	// checking that this one exists.
                	expertPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), expertFolder);
                }
            }
            
            // If expertPath stays empty, the path is just "config.xml", relative to the current
            // directory.
            CConfig.readConfigData(Path.Combine(expertPath, "config.xml"));

            // Applied after readConfigData so that the argument overrides the language read from
            // config.xml.
            if (args.Length >= 6)
                CConfig.LanguageCode = args[5];

            CTranslate.Lng.LanguageCode = CConfig.LanguageCode;
            CTranslate.Lng.Open(Path.Combine(applicationPath, "language.xml"));
            
            CLog.Error.Init(Path.Combine(expertPath, "error_qcsys.log"));
            CLog.Msg.Init(Path.Combine(expertPath, "info_qcsys.log"));

            string mutexKey = "QCONFIG";
            
            // Only "QCSYSTEM" is created below; "QCONFIG" is checked so that this program does not
            // start while another config process holds that key.
            if (CMutex.Exist(CMutex.CreateKey(string.Empty, mutexKey))) {
            	MessageBox.Show(CTranslate.Lng.Translate("#msg.system.config.running"), CTranslate.Lng.Translate("#msg.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                CLog.Error.Log("QCSYSTEM: Config is running.");
                
            	Application.Exit();
            	return;
            }
            
            mutexKey = "QCSYSTEM";
            
            if (CMutex.Exist(CMutex.CreateKey(string.Empty, mutexKey))) {
            	MessageBox.Show(CTranslate.Lng.Translate("#msg.system.running"), CTranslate.Lng.Translate("#msg.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                CLog.Error.Log("QCSYSTEM: App is already running.");
                
            	Application.Exit();
            	return;
            }
            
            CMutex.Create(CMutex.CreateKey(string.Empty, mutexKey));
            
            // This exit comes after the "QCSYSTEM" mutex was created, and every path set below
            // depends on basePath.
            if ((processId.Length == 0) || (basePath.Length == 0)) {
            	Application.Exit();
            	return;
            }
            
        	CConfig.BasePath = basePath;
            CConfig.ClientPath = Path.Combine(basePath, "client");
            CConfig.PluginPath = Path.Combine(basePath, "plugins");
            CConfig.TemplatePath = Path.Combine(basePath, "templates");

            Application.Run(new FMain());
		}
	}
}
