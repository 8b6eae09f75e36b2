/*
 * Works out which user groups may use each KO, scene, sequence and timer, and carries the
 * program's entry point, configuration, status output and two data classes. getKOs resets the
 * shared static mask dictionaries in CConvert and then fills them, first through calcFloor's
 * recursive walk of floors, rooms and devices, then from functions, header KOs, plugin instances,
 * menus and MyTouch buttons held in CReader. KO numbers are turned into external numbers through a
 * table loaded from a pipe-separated list file. The other translate methods load similar tables
 * into static fields. CConfig.readConfigData sets the paths from the command line, and
 * CProject.writeStatus writes the collected log messages as XML.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq;


namespace Quadconverter
{
    /// <summary>
    /// Static state and the steps that build user-group bitmasks and the internal-to-external
    /// number tables. Every member is static, so each getKOs call replaces the mask dictionaries
    /// that earlier calls left behind.
    /// </summary>
    class CConvert
    {
       /// <summary>
       /// Each key is an external KO number and each value is the OR of the user-group bits of
       /// everything that uses it. Scene and sequence keys stay as raw slot values and are not
       /// translated.
       /// </summary>
       public static Dictionary<Int64, UInt64> KOsToUsergroups;
       public static Dictionary<Int64, UInt64> ScenesToUsergroups;
       public static Dictionary<Int64, UInt64> SequencesToUsergroups;
	   /// <summary>
	   /// Paths of the pipe-separated list files passed to CFileIO.readFromFile. Each line holds
	   /// the external number first and the internal number second.
	   /// </summary>
	   public static string koList_filename = "\\transfer\\co.lst";
	   public static string archList_filename = "\\transfer\\archive.lst";
	   public static string msgList_filename = "\\transfer\\msg.lst";
	   public static string camArchList_filename = "\\transfer\\ca.lst";
	   public static string scene_filename = "\\transfer\\scene.lst";
	   public static string sequence_filename = "\\transfer\\seq.lst";
	   
	    /// <summary>
	    /// Each map goes from an internal number (the second field of a list line) to an external
	    /// number (the first field).
	    /// </summary>
	    public static Dictionary<Int64, Int64> internalToExternalKOs;
	    public static Dictionary<Int64, Int64> internalToExternalArchives;
		/// <summary>
		/// Archive column number for each internal archive number, filled together with
		/// internalToExternalArchives from the third field of archive.lst.
		/// </summary>
		public static Dictionary<Int64, Int64> internalArchivesToSpalten;
	    public static Dictionary<Int64, Int64> internalToExternalMsgs;
		public static Dictionary<Int64, Int64> internalToExternalCamArchs;
		public static Dictionary<Int64, Int64> internalToExternalScenes;
		public static Dictionary<Int64, Int64> internalToExternalSequences;
        /// <summary>
        /// Bits of every timer_id, gathered from room devices in calcFloor and from function
        /// devices in getKOs.
        /// </summary>
        public static Dictionary<Int64, UInt64> timerToUsergroups;


        /// <summary>
        /// Needs CReader's functiones, pluginInstances, menues, myTouchButtons and header KOs
        /// loaded before the call. The floor tree is walked first, then the other sources OR their
        /// groups into the same dictionaries. A KO that cannot be translated is logged as fatal and
        /// skipped, and the walk carries on.
        /// </summary>
        public static void getKOs(List<Datatypes.CFloor> _rootFloors)
        {
            //get external KO names
            internalToExternalKOs = translateInternalToExternalKOs();
            // These four dictionaries are recreated here and not in calcFloor, so calcFloor has to
            // run only after getKOs has reset them.
            timerToUsergroups = new Dictionary<Int64, UInt64>();
            KOsToUsergroups = new Dictionary<Int64, UInt64>();
            ScenesToUsergroups = new Dictionary<Int64, UInt64>();
            SequencesToUsergroups = new Dictionary<Int64, UInt64>();

            // Each root floor is passed its own mask as the inherited mask, so for a root the AND
            // of inherited and floor mask equals the floor mask.
            foreach (Datatypes.CFloor _rootFloor in _rootFloors)
            {
                calcFloor(_rootFloor, _rootFloor.usergroup);
            }


            // get KOs from Functions
            foreach (Datatypes.CFunction _function in CReader.functiones)
            {
                // Function devices use their own usergrps directly. No room or floor mask is ANDed
                // in, unlike in calcFloor.
                foreach(Datatypes.CFunctionDevice _functionDevice in _function.functiondevices)
                {
                    if (_functionDevice.device != null)
                    {
                        foreach (Datatypes.CSlot key in _functionDevice.device.tplToslotIDs.Keys)
                        {
                            // Only constant and KO-text slots hold KO numbers that need
                            // translating. Scene and sequence slots are handled below with their
                            // raw values.
                            if (key.type == Datatypes.CSlot.Slottype.st_constant || key.type == Datatypes.CSlot.Slottype.st_ko_text)
                            {
                                // A slot value of 0 or less means no KO is assigned, so it is
                                // skipped without logging.
                                if (_functionDevice.device.tplToslotIDs[key] > 0)
                                {
                                    if (internalToExternalKOs.ContainsKey(_functionDevice.device.tplToslotIDs[key]))
                                    {
                                        Int64 ko = internalToExternalKOs[_functionDevice.device.tplToslotIDs[key]];
                                        if (KOsToUsergroups.ContainsKey(ko))
                                        {
                                            // Groups are merged with OR, so a KO is open to every
                                            // group from any source. A device mask of 0b0011 and a
                                            // menu mask of 0b0100 give 0b0111.
                                            KOsToUsergroups[ko] = KOsToUsergroups[ko] | _functionDevice.usergrps;
                                        }
                                        else
                                        {
                                            KOsToUsergroups[ko] = _functionDevice.usergrps;
                                        }
                                    }
                                    else
                                    {
                                        // The numbered prefixes (1) to (5) show which source held
                                        // the untranslatable KO: function device, plugin instance,
                                        // menu, MyTouch button or room device.
                                        CLog.logError("(1) Konnte internes KO '" + _functionDevice.device.tplToslotIDs[key].ToString() + "' nicht in ein externes übersetzen", CLog.Errortype.fatal, "kfkotrans", CLog.Itemtype.functiondevice, _functionDevice.id);
                                    }
                                }
                            }
                            
                            // Scene and sequence slot values are used as keys without translation
                            // and without the greater-than-zero check, so a value of 0 also gets
                            // an entry.
                            if (key.type == Datatypes.CSlot.Slottype.st_scene)
                            {
                                if (ScenesToUsergroups.ContainsKey(_functionDevice.device.tplToslotIDs[key]))
                                {
                                    ScenesToUsergroups[_functionDevice.device.tplToslotIDs[key]] = ScenesToUsergroups[_functionDevice.device.tplToslotIDs[key]] | _functionDevice.usergrps;
                                }
                                else
                                {
                                    ScenesToUsergroups[_functionDevice.device.tplToslotIDs[key]] = _functionDevice.usergrps;
                                }
                            }

                            if (key.type == Datatypes.CSlot.Slottype.st_sequence)
                            {
                                if (SequencesToUsergroups.ContainsKey(_functionDevice.device.tplToslotIDs[key]))
                                {
                                    SequencesToUsergroups[_functionDevice.device.tplToslotIDs[key]] = SequencesToUsergroups[_functionDevice.device.tplToslotIDs[key]] | _functionDevice.usergrps;
                                }
                                else
                                {
                                    SequencesToUsergroups[_functionDevice.device.tplToslotIDs[key]] = _functionDevice.usergrps;
                                }
                            }
                        }

                        //add timers from function
                        if (_functionDevice.device.has_timer)
                        {
                            // A device with a timer adds the function device's groups to its
                            // timer_id in the same OR-merge way as KOs.
                            if (timerToUsergroups.ContainsKey(_functionDevice.device.timer_id))
                            {
                                timerToUsergroups[_functionDevice.device.timer_id] = timerToUsergroups[_functionDevice.device.timer_id] | _functionDevice.usergrps;
                            }
                            else
                            {
                                timerToUsergroups[_functionDevice.device.timer_id] = _functionDevice.usergrps;
                            }
                        }
                    }
                }
            }

            //add VirtualKO's from Header
            if (internalToExternalKOs.ContainsKey(CReader.qcheader_co1))
            {
                Int64 ko = internalToExternalKOs[CReader.qcheader_co1];
                // Header KOs are given a fixed mask by assignment, which replaces whatever the
                // floors and functions added before. The plugin, menu and button sources that
                // follow can still OR further bits into it.
                KOsToUsergroups[ko] = 0x0FFFFFFFFFFFFFFFUL;
            }
            if (internalToExternalKOs.ContainsKey(CReader.qcheader_co2))
            {
                Int64 ko = internalToExternalKOs[CReader.qcheader_co2];
                KOsToUsergroups[ko] = 0x0FFFFFFFFFFFFFFFUL;
            }

            // get KOs from PluginInstances
            foreach (Datatypes.CPluginInstance _pluginInstance in CReader.pluginInstances)
            {
                // coCallPlugIn values of 0 or less mean the plugin instance calls no KO.
                if (_pluginInstance.coCallPlugIn > 0)
                {
                    if (internalToExternalKOs.ContainsKey(_pluginInstance.coCallPlugIn))
                    {
                        Int64 ko = internalToExternalKOs[_pluginInstance.coCallPlugIn];
                        if (KOsToUsergroups.ContainsKey(ko))
                        {
                            KOsToUsergroups[ko] = KOsToUsergroups[ko] | _pluginInstance.usergrps;
                        }
                        else
                        {
                            KOsToUsergroups[ko] = _pluginInstance.usergrps;
                        }
                    }
                    else
                    {
                        CLog.logError("(2) Konnte internes KO '" + _pluginInstance.coCallPlugIn.ToString() + "' nicht in ein externes übersetzen", CLog.Errortype.fatal, "kfkotrans", CLog.Itemtype.pluginInstance, _pluginInstance.id);
                    }
                }
            }

            // get KOs from Menu
            foreach (Datatypes.CMenu _menu in CReader.menues)
            {
                if (_menu.ko > 0)
                {
                    if (internalToExternalKOs.ContainsKey(_menu.ko))
                    {
                        Int64 ko = internalToExternalKOs[_menu.ko];
                        if (KOsToUsergroups.ContainsKey(ko))
                        {
                            KOsToUsergroups[ko] = KOsToUsergroups[ko] | _menu.usergrps;
                        }
                        else
                        {
                            KOsToUsergroups[ko] = _menu.usergrps;
                        }
                    }
                    else
                    {
                        CLog.logError("(3) Konnte internes KO '" + _menu.ko.ToString() + "' nicht in ein externes übersetzen", CLog.Errortype.fatal, "kfkotrans", CLog.Itemtype.menu, _menu.id);
                    }
                }
            }


            // get KOs from MyTouchButtons
            foreach (Datatypes.CMyTouchButtons _myTouchButtons in CReader.myTouchButtons)
            {
                // Every button takes the usergrps of its containing CMyTouchButtons group. Buttons
                // have no mask of their own here.
                foreach (Datatypes.CMyTouchButton _myTouchButton in _myTouchButtons.buttons)
                {
                    if (_myTouchButton.ko > 0)
                    {
                        if (internalToExternalKOs.ContainsKey(_myTouchButton.ko))
                        {
                            Int64 ko = internalToExternalKOs[_myTouchButton.ko];
                            if (KOsToUsergroups.ContainsKey(ko))
                            {
                                KOsToUsergroups[ko] = KOsToUsergroups[ko] | _myTouchButtons.usergrps;
                            }
                            else
                            {
                                KOsToUsergroups[ko] = _myTouchButtons.usergrps;
                            }
                        }
                        else
                        {
                            CLog.logError("(4) Konnte internes KO '" + _myTouchButton.ko.ToString() + "' nicht in ein externes übersetzen", CLog.Errortype.fatal, "kfkotrans", CLog.Itemtype.myTouchButtons, _myTouchButton.id);
                        }
                    }
                }
            }

            // Writes the final mask of each external KO to the info log, one line per KO.
            foreach (Int64 key in KOsToUsergroups.Keys)
            {
                CLog.logInfo("KO id:" + key.ToString() + " usergrp:" + KOsToUsergroups[key]);
            }
        }

        /// <summary>
        /// Recursive walk: _usergroup is the AND of the masks of all ancestor floors, and of _f
        /// itself when called from getKOs or from a parent. Child floors are fully processed before
        /// this floor's rooms. Each effective mask is device &amp; room &amp; floor &amp;
        /// inherited, OR-merged into the shared dictionaries.
        /// </summary>
        public static void calcFloor(Datatypes.CFloor _f, UInt64 _usergroup)
        {
            // recursive 
            foreach (Datatypes.CFloor floor in _f.childFloors)
            {
                // The child inherits the AND of the path so far and its own mask. It recurses
                // before its usergroup is narrowed, and because the argument already holds that
                // AND, its rooms see the same effective mask either way.
                calcFloor(floor, _usergroup & floor.usergroup);
                // This reduces to floor.usergroup & _usergroup, which stores the narrowed mask on
                // the floor after its whole subtree has been processed.
                floor.usergroup = floor.usergroup & (_usergroup & floor.usergroup);
            }
            // calc Rooms
            foreach (Datatypes.CRoom _room in _f.childRooms)
            {
                // get all KO-Lists for usergroups nextUserGroup
                foreach (Datatypes.CDevice _device in _room.devicesToUsergroup.Keys)
                {
                    //add timers to Timer to usergroup list
                    if (_device.has_timer)
                    {
                        if (timerToUsergroups.ContainsKey(_device.timer_id))
                        {
                            // With inherited 0b1110, floor 0b1011, room 0b0111 and device 0b1111,
                            // the effective mask is 0b0010, which is then ORed into any bits the
                            // timer already has.
                            timerToUsergroups[_device.timer_id] = timerToUsergroups[_device.timer_id] | (_room.devicesToUsergroup[_device] & _room.usergroup & _f.usergroup & _usergroup);
                        }
                        else
                        {
                            timerToUsergroups[_device.timer_id] = (_room.devicesToUsergroup[_device] & _room.usergroup & _f.usergroup & _usergroup);
                        }
                    }


                    foreach (Datatypes.CSlot key in _device.tplToslotIDs.Keys)
                    {
                        if (key.type == Datatypes.CSlot.Slottype.st_constant || key.type == Datatypes.CSlot.Slottype.st_ko_text)
                        {
                            // The same slot filter as for function devices: KO-bearing slots with
                            // a value above 0 are translated, and missing translations are logged
                            // with item type device.
                            if (_device.tplToslotIDs[key] > 0)
                            {
                                if (internalToExternalKOs.ContainsKey(_device.tplToslotIDs[key]))
                                {
                                    Int64 ko = internalToExternalKOs[_device.tplToslotIDs[key]];
                                    if (KOsToUsergroups.ContainsKey(ko))
                                    {
                                        KOsToUsergroups[ko] = KOsToUsergroups[ko] | (_room.devicesToUsergroup[_device] & _room.usergroup & _f.usergroup & _usergroup);
                                    }
                                    else
                                    {
                                        KOsToUsergroups[ko] = _room.devicesToUsergroup[_device] & _room.usergroup & _f.usergroup & _usergroup;
                                    }
                                }
                                else
                                {
                                    CLog.logError("(5) Konnte internes KO '" + _device.tplToslotIDs[key].ToString() + "' nicht in ein externes übersetzen", CLog.Errortype.fatal, "kfkotrans", CLog.Itemtype.device, _device.id);
                                }
                            }
                        }

                        if (key.type == Datatypes.CSlot.Slottype.st_scene)
                        {
                            if (ScenesToUsergroups.ContainsKey(_device.tplToslotIDs[key]))
                            {
                                ScenesToUsergroups[_device.tplToslotIDs[key]] = ScenesToUsergroups[_device.tplToslotIDs[key]] | (_room.devicesToUsergroup[_device] & _room.usergroup & _f.usergroup & _usergroup);
                            }
                            else
                            {
                                ScenesToUsergroups[_device.tplToslotIDs[key]] = _room.devicesToUsergroup[_device] & _room.usergroup & _f.usergroup & _usergroup;
                            }
                        }

                        if (key.type == Datatypes.CSlot.Slottype.st_sequence)
                        {
                            if (SequencesToUsergroups.ContainsKey(_device.tplToslotIDs[key]))
                            {
                                SequencesToUsergroups[_device.tplToslotIDs[key]] = SequencesToUsergroups[_device.tplToslotIDs[key]] | (_room.devicesToUsergroup[_device] & _room.usergroup & _f.usergroup & _usergroup);
                            }
                            else
                            {
                                SequencesToUsergroups[_device.tplToslotIDs[key]] = _room.devicesToUsergroup[_device] & _room.usergroup & _f.usergroup & _usergroup;
                            }
                        }
                    }
                }
                // Narrowed only after all of the room's devices are read, so the device masks
                // above use the room's original mask ANDed with the path masks.
                _room.usergroup = _room.usergroup & (_f.usergroup & _usergroup);
            }
        }


	/// <summary>
	/// Returns the table instead of storing it. getKOs assigns the result to internalToExternalKOs.
	/// </summary>
	public static Dictionary<Int64, Int64> translateInternalToExternalKOs()
	{
		Dictionary<Int64, Int64> returnvalue = new Dictionary<Int64, Int64>();
		foreach(string line in CFileIO.readFromFile(koList_filename))
		{
			String[] items = line.Split(new char[] { '|' });
			// Lines without a '|' are ignored. Extra fields after the second are ignored.
			if(items.Length > 1)
			{
				Int64 destinationKO = 0;
				Int64 sourceKO = 0;
				// A field that fails TryParse leaves 0, so a malformed line maps under key 0 or to
				// value 0 instead of being rejected.
				Int64.TryParse(items[1], out destinationKO);
				Int64.TryParse(items[0], out sourceKO);
				// For duplicate internal numbers the later line wins. Line "500|12" gives the
				// entry 12 → 500.
				returnvalue[destinationKO] = sourceKO;
			}
		}
		return returnvalue;
	}

	/// <summary>
	/// Needs at least three fields per line, and fills the column table under the same internal key
	/// as the translation. Line "500|12|3" gives 12 → 500 and column 3.
	/// </summary>
	public static void translateInternalToExternalArchives()
	{
		Dictionary<Int64, Int64> returnvalue = new Dictionary<Int64, Int64>();
		internalArchivesToSpalten = new Dictionary<Int64, Int64>();
		foreach(string line in CFileIO.readFromFile(archList_filename))
		{
			String[] items = line.Split(new char[] { '|' });
			if(items.Length > 2)
			{
				Int64 destinationKO = 0;
				Int64 sourceKO = 0;
				Int64 spaltenNr = 0;
				Int64.TryParse(items[1], out destinationKO);
				Int64.TryParse(items[0], out sourceKO);
				Int64.TryParse(items[2], out spaltenNr);
				returnvalue[destinationKO] = sourceKO;
				internalArchivesToSpalten[destinationKO] = spaltenNr;
			}
		}
		// The static field is replaced only after the whole file is read, so a reader sees either
		// the old table or the complete new one.
		internalToExternalArchives = returnvalue;
	}

	/// <summary>
	/// Same format and rules as the KO list, and the result is stored in internalToExternalMsgs.
	/// </summary>
	public static void translateInternalToExternalMsgs()
	{
		Dictionary<Int64, Int64> returnvalue = new Dictionary<Int64, Int64>();
		foreach(string line in CFileIO.readFromFile(msgList_filename))
		{
			String[] items = line.Split(new char[] { '|' });
			if(items.Length > 1)
			{
				Int64 destinationKO = 0;
				Int64 sourceKO = 0;
				Int64.TryParse(items[1], out destinationKO);
				Int64.TryParse(items[0], out sourceKO);
				returnvalue[destinationKO] = sourceKO;
			}
		}
		internalToExternalMsgs = returnvalue;
	}
	
	public static void translateInternalToExternalCamArchs()
	{
		Dictionary<Int64, Int64> returnvalue = new Dictionary<Int64, Int64>();
		foreach(string line in CFileIO.readFromFile(camArchList_filename))
		{
			String[] items = line.Split(new char[] { '|' });
			if(items.Length > 1)
			{
				Int64 destinationKO = 0;
				Int64 sourceKO = 0;
				Int64.TryParse(items[1], out destinationKO);
				Int64.TryParse(items[0], out sourceKO);
				returnvalue[destinationKO] = sourceKO;
			}
		}
		internalToExternalCamArchs = returnvalue;
	}
	
	public static void translateInternalToExternalScenes()
	{
		Dictionary<Int64, Int64> returnvalue = new Dictionary<Int64, Int64>();
		foreach(string line in CFileIO.readFromFile(scene_filename))
		{
			String[] items = line.Split(new char[] { '|' });
			if(items.Length > 1)
			{
				Int64 destinationKO = 0;
				Int64 sourceKO = 0;
				Int64.TryParse(items[1], out destinationKO);
				Int64.TryParse(items[0], out sourceKO);
				returnvalue[destinationKO] = sourceKO;
			}
		}
		internalToExternalScenes = returnvalue;
	}
	
	public static void translateInternalToExternalSequences()
	{
		Dictionary<Int64, Int64> returnvalue = new Dictionary<Int64, Int64>();
		foreach(string line in CFileIO.readFromFile(sequence_filename))
		{
			String[] items = line.Split(new char[] { '|' });
			if(items.Length > 1)
			{
				Int64 destinationKO = 0;
				Int64 sourceKO = 0;
				Int64.TryParse(items[1], out destinationKO);
				Int64.TryParse(items[0], out sourceKO);
				returnvalue[destinationKO] = sourceKO;
			}
		}
		internalToExternalSequences = returnvalue;
	}





        public static void getTimer(List<Datatypes.CFloor> _rootFloors)
        {
            foreach (Datatypes.CFloor _rootFloor in _rootFloors)
            {
            }
        }
    }
    static class Program
    {
        /// <summary>
        /// Windows Forms needs the main thread to run in a single-threaded apartment for COM-based
        /// features such as the clipboard and common dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Must run before any control is created so that Form1 is drawn with visual styles.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}

namespace Quadconverter.Datatypes
{
    public class CFunction
    {
        public string id = "";
        public string caption = "";
        public string path = "";
        public string bgimg = "";
        public bool useroomtext;
        public List<CFunctionDevice> functiondevices;
        /// <summary>
        /// The list starts empty, never null, so getKOs can loop over functiondevices without a
        /// null check.
        /// </summary>
        public CFunction()
        {
            functiondevices = new List<CFunctionDevice>();
        }


        /// <summary>
        /// Linear search using case-sensitive string equality. It returns the first function whose
        /// id matches, and returns null for a null list or no match.
        /// </summary>
        public static CFunction getFunctionByID(string _id, List<CFunction> _tpls)
        {
            if (_tpls != null)
            {
                foreach (CFunction _func in _tpls)
                    if (_func.id.Equals(_id))
                        return _func;
            }
            return null;
        }
    }
}

namespace Quadconverter
{
    /// <summary>
    /// Static settings filled by readConfigData from the command line. The initial values stay in
    /// place when fewer than three arguments are given.
    /// </summary>
    class CConfig
    {
        public static string TARGET_EXP_VERSION = "230";
        public static string LanguageCode = "de";
        public static string PluginPath = String.Empty;
        public static string TemplatePath = String.Empty;
        public static string ClientPath = String.Empty;
        public static string PublicPath = String.Empty;
        public static string ProjectFile = "";
        public static string ProjectPath = "";
        public static string OutputPath = "";
        public static string Mode = "submit";
        public static string Version = "1.2.100903";
        /// <summary>
        /// Invariant-style number format with '.' as decimal and ',' as group separator, so number
        /// output does not depend on the machine's locale.
        /// </summary>
        public static NumberFormatInfo GlobalNFI = null;

        public static void readConfigData(string _xmlFile)
        {
            GlobalNFI = new NumberFormatInfo();
            GlobalNFI.CurrencyDecimalSeparator = ".";
            GlobalNFI.NumberDecimalSeparator = ".";
            GlobalNFI.PercentDecimalSeparator = ".";
            GlobalNFI.CurrencyGroupSeparator = ",";
            GlobalNFI.NumberGroupSeparator = ",";
            GlobalNFI.PercentGroupSeparator = ",";

                try
                {
                    string sourcePath = "";
                    // Element 0 is the program path, so more than 3 elements means at least
                    // version, mode and project file were passed as arguments 1 to 3.
                    string[] s = Environment.GetCommandLineArgs();
                    if (s != null && s.Length > 3)
                    {
                        TARGET_EXP_VERSION = s[1];
                        string logsPath = "";
                        // An optional sixth element gives the log folder. The version checks below
                        // can replace it.
                        if (s.Length >= 6)
                        {
                            logsPath = s[5];
                        }
                        // Versions starting with "25" or "24" log to fixed folders under local
                        // application data, and "231" clears the log path. Each check overrides
                        // the argument.
                        if (TARGET_EXP_VERSION.StartsWith("25"))
                        {
                            logsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HS+FS Experte 2.5");
                        }
                        if (TARGET_EXP_VERSION.StartsWith("24"))
                        {
                            logsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HS+FS Experte");
                        }
                        if (TARGET_EXP_VERSION.Equals("231"))
                        {
                            logsPath = "";
                        }
                        // A log folder that does not exist becomes an empty string, so
                        // Path.Combine yields bare file names that resolve against the current
                        // directory.
                        logsPath = Directory.Exists(logsPath) ? logsPath : "";
                        // The log is opened here, before the remaining path steps, so the Quadpath
                        // line and any later exception can be written.
                        CLog.init(Path.Combine(logsPath, "transfer_log_error.txt"),
                                  Path.Combine(logsPath, "transfer_log_info.txt"));

                        Mode = s[2];
                        if (s.Length > 4)
                        {
                            sourcePath = s[4];
                            CLog.logInfo("Quadpath = " + s[4]);
                        }
                        else
                        {
                            // Without a source argument the quad folder sits beside the
                            // grandparent of the startup folder: a startup path A\B\C gives
                            // A\quad.
                            sourcePath = Directory.GetParent(Application.StartupPath).Parent.FullName;
                            sourcePath = Path.Combine(sourcePath, "quad");
                        }
                        ProjectFile = s[3];
                        // For a project file D:\x\proj.ext the output path becomes D:\x\proj, the
                        // project path D:\x\proj\quadconfig and the project file
                        // D:\x\proj\quadconfig\project.xml.
                        ProjectPath = Path.Combine(Path.GetDirectoryName(ProjectFile), Path.GetFileNameWithoutExtension(ProjectFile) + "\\quadconfig");
                        OutputPath = Path.Combine(Path.GetDirectoryName(ProjectFile), Path.GetFileNameWithoutExtension(ProjectFile));
                        ProjectFile = Path.Combine(ProjectPath,"project.xml");
                        TemplatePath = Path.Combine(sourcePath,"templates");
                        PluginPath = Path.Combine(sourcePath, "plugins");
                        PublicPath = Path.Combine(sourcePath, "public");
                        // The trailing backslash matters: GetParent of "X\templates\" is
                        // "X\templates", so .Parent is X and the client path becomes X\client, a
                        // sibling of templates.
                        if (!TemplatePath.EndsWith("\\"))
                        {
                            TemplatePath = TemplatePath + "\\";
                        }
                        DirectoryInfo _templatePath = Directory.GetParent(TemplatePath).Parent;
                        ClientPath = _templatePath.FullName + "\\client";
                    }
                    

                }
                catch (Exception e)
                {
                    // Any failure is logged as fatal under key "kfexc". Fields assigned before the
                    // exception keep their new values and the rest keep their defaults.
                    CLog.logError(e.ToString(), CLog.Errortype.fatal, "kfexc", CLog.Itemtype.none, 0);
                }
            CLog.logInfo("PluginPath = " + PluginPath);
            CLog.logInfo("TemplatePath = " + TemplatePath);
            CLog.logInfo("ProjectPath = " + ProjectFile);
            CLog.logInfo("Mode = " + Mode);
        }
    }
}

namespace Quadconverter.OutputFiles
{
    class CProject
    {
        /// <summary>
        /// Written unchanged as the text of the &lt;state&gt; element in the status file.
        /// </summary>
        public static int globalStatus = 0;

	/// <summary>
	/// Writes the status XML to a temporary file transfer_.log, copies it to transfer.log and then
	/// deletes the temporary file. A failure to delete the old or temporary file is swallowed so
	/// that the status is still written.
	/// </summary>
	public static void writeStatus()
        {
                try
                {
                    if (File.Exists(CConfig.OutputPath + "\\quadconfig\\transfer\\transfer.log"))
                    {
                        File.Delete(CConfig.OutputPath + "\\quadconfig\\transfer\\transfer.log");
                    }
                }
                catch
                {
                }
            XmlWriterSettings settings = new XmlWriterSettings();
            // Code page 28591 is ISO-8859-1, so the XML declaration and the bytes use that
            // encoding.
            settings.Encoding = Encoding.GetEncoding(28591);
            XmlWriter xmlWriter = XmlWriter.Create(CConfig.OutputPath + "\\quadconfig\\transfer\\transfer_.log", settings);
            xmlWriter.WriteStartElement("transfer");
                xmlWriter.WriteStartElement("state");
                xmlWriter.WriteString(globalStatus.ToString());
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("msgs");

                // Each message array needs at least six elements. Indexes 0, 1, 3, 4 and 5 become
                // attributes, and index 2 is not written.
                foreach(string[] msg in CLog.experteList)
                {
                    xmlWriter.WriteStartElement("msg");
                    xmlWriter.WriteAttributeString("type", msg[0]);
                    xmlWriter.WriteAttributeString("key", msg[1]);
                    xmlWriter.WriteAttributeString("itemtype", msg[3]);
                    xmlWriter.WriteAttributeString("id", msg[4]);
                    // An empty sixth element leaves the opt attribute out altogether instead of
                    // writing it empty.
                    if (msg[5] != "")
                    {
                        xmlWriter.WriteAttributeString("opt", msg[5]);
                    }
                    xmlWriter.WriteEndElement();
                }

                xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();

            xmlWriter.Flush();
            xmlWriter.Close();


                // The XML writer is closed above before this copy, so the copied file is complete.
                CFileIO.copyFile("\\quadconfig\\transfer\\transfer_.log", "\\quadconfig\\transfer\\transfer.log");
                try
                {
                    File.Delete(CConfig.OutputPath + "\\quadconfig\\transfer\\transfer_.log");
                }
                catch
                {
                }
        }
    }
}

namespace Quadconverter.Datatypes
{
    /// <summary>
    /// A set of MyTouch buttons that share one user-group mask. getKOs applies usergrps to the KO
    /// of every button in the list.
    /// </summary>
    public class CMyTouchButtons
    {
        public Int64 id;
        public int mode;
        public string bg = "";
        /// <summary>
        /// Bit mask of user groups, ORed into KOsToUsergroups for each button KO above 0.
        /// </summary>
        public UInt64 usergrps;
        public List<CMyTouchButton> buttons;

        public CMyTouchButtons()
        {
            buttons = new List<CMyTouchButton>();
        }
    }
}
