/*
 * Writes the Quad system text files from converter state. Each method builds one pipe-separated
 * line per entry and passes the list to CFileIO.writeToFile with its fixed path. The user_*
 * methods write ID|group|group for each key of the given map, and the trans_* methods pair
 * internal and external IDs using the CConvert lookup tables. user_stamm, index_var and index_fix
 * derive their lines from the user list. Several methods read shared static state from CConvert
 * and CReader, so those must be filled before these methods are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quadconverter.Datatypes;

namespace Quadconverter.OutputFiles
{
    class CSystem
    {
        // ---  ---  ---  ---  ---  ---  ---  ---  ---  --- filepaths ---  ---  ---  ---  ---  ---  ---  ---  ---  ---
        public static string user_ko_filename = "\\hsupload\\quad\\system\\user_ko.txt";
        /// <summary>
        /// Each path starts with \hsupload\quad\system\ and is passed unchanged to
        /// CFileIO.writeToFile.
        /// </summary>
        public static string user_arch_filename = "\\hsupload\\quad\\system\\user_arch.txt";
        public static string user_msg_filename = "\\hsupload\\quad\\system\\user_msg.txt";
        public static string user_camarch_filename = "\\hsupload\\quad\\system\\user_camarch.txt";
        public static string user_scene_filename = "\\hsupload\\quad\\system\\user_szene.txt";
        public static string user_sequence_filename = "\\hsupload\\quad\\system\\user_sequenz.txt";

        /// <summary>
        /// These are the paths for the trans_* files, which map IDs to other IDs rather than to
        /// user groups.
        /// </summary>
        public static string trans_ko_filename = "\\hsupload\\quad\\system\\trans_ko.txt";
        public static string trans_arch_filename = "\\hsupload\\quad\\system\\trans_arch.txt";
        public static string trans_msg_filename = "\\hsupload\\quad\\system\\trans_msg.txt";
        public static string trans_camarch_filename = "\\hsupload\\quad\\system\\trans_camarch.txt";
        public static string trans_scene_filename = "\\hsupload\\quad\\system\\trans_szene.txt";
        public static string trans_sequence_filename = "\\hsupload\\quad\\system\\trans_sequenz.txt";

        public static string user_stamm_filename = "\\hsupload\\quad\\system\\user_stamm.txt";

        /// <summary>
        /// index_var lists per-group and plugin files with their group masks, and index_fix lists
        /// every registered file with a combined or public mask.
        /// </summary>
        public static string index_var_filename = "\\hsupload\\quad\\system\\index_var.txt";
        public static string index_fix_filename = "\\hsupload\\quad\\system\\index_fix.txt";

        public static string user_uhr_filename = "\\hsupload\\quad\\system\\user_uhr.txt";
        // ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---

        public static List<string> filelist = new List<string>();
        /// <summary>
        /// filelist and filelistPublic are shared static lists filled outside this class's write
        /// methods. write_index_fix reads them at call time, so files added after it runs are not
        /// listed.
        /// </summary>
        public static List<string> filelistPublic = new List<string>();

        /// <summary>
        /// Writes one line per KO key: the external ID, then the group value twice. For example,
        /// external ID 4001 with value 6 gives "4001|6|6".
        /// </summary>
        public static void write_user_ko(Dictionary<long, UInt64> _KOsToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long internalInternalID in _KOsToUsergrps.Keys)
            {
                // Finds the external ID by scanning CConvert.internalToExternalKOs for an entry
                // whose value equals this ID and taking its key. The scan never stops early, so
                // with several matches the last one enumerated wins, and with none the ID stays 0.
                long externalID = 0;
                foreach (long internalExternalID in CConvert.internalToExternalKOs.Keys)
                {
                    if (CConvert.internalToExternalKOs[internalExternalID] == internalInternalID)
                        externalID = internalExternalID;
                }

                lines.Add(string.Join("|", new string[]
                {
                    externalID.ToString(),
                    _KOsToUsergrps[internalInternalID].ToString(),
                    _KOsToUsergrps[internalInternalID].ToString(),
                }));
            }

            CFileIO.writeToFile(lines, user_ko_filename);
        }

        /// <summary>
        /// Writes archID|value|value for each key exactly as passed, with no translation. An empty
        /// map yields an empty line list.
        /// </summary>
        public static void write_user_arch(Dictionary<long, UInt64> _ArchsToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long archID in _ArchsToUsergrps.Keys)
            {
                lines.Add(string.Join("|", new string[]
                {
                    archID.ToString(),
                    _ArchsToUsergrps[archID].ToString(),
                    _ArchsToUsergrps[archID].ToString()
                }));
            }

            CFileIO.writeToFile(lines, user_arch_filename);
        }

        /// <summary>
        /// Same line shape as write_user_arch, one line per message ID.
        /// </summary>
        public static void write_user_msg(Dictionary<long, UInt64> _ArchsToUsergrps)
        {

            List<string> lines = new List<string>();

            foreach (long msgID in _ArchsToUsergrps.Keys)
            {
                lines.Add(string.Join("|", new string[]
                {
                    msgID.ToString(),
                    _ArchsToUsergrps[msgID].ToString(),
                    _ArchsToUsergrps[msgID].ToString()
                }));
            }

            CFileIO.writeToFile(lines, user_msg_filename);
        }

        /// <summary>
        /// Same ID|value|value shape, one line per camera archive ID.
        /// </summary>
        public static void write_user_camarch(Dictionary<long, UInt64> _ArchsToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long camarchID in _ArchsToUsergrps.Keys)
            {
                lines.Add(string.Join("|", new string[]
                {
                    camarchID.ToString(),
                    _ArchsToUsergrps[camarchID].ToString(),
                    _ArchsToUsergrps[camarchID].ToString()
                }));
            }

            CFileIO.writeToFile(lines, user_camarch_filename);
        }

        /// <summary>
        /// Same shape, one line per scene ID, with keys written untranslated.
        /// </summary>
        public static void write_user_scenes(Dictionary<long, UInt64> _ArchsToUsergrps)
        {

            List<string> lines = new List<string>();

            foreach (long sceneID in _ArchsToUsergrps.Keys)
            {
                lines.Add(string.Join("|", new string[]
                {
                    sceneID.ToString(),
                    _ArchsToUsergrps[sceneID].ToString(),
                    _ArchsToUsergrps[sceneID].ToString()
                }));
            }

            CFileIO.writeToFile(lines, user_scene_filename);
        }

        /// <summary>
        /// Same shape, one line per sequence ID.
        /// </summary>
        public static void write_user_sequences(Dictionary<long, UInt64> _ArchsToUsergrps)
        {

            List<string> lines = new List<string>();

            foreach (long sequenceID in _ArchsToUsergrps.Keys)
            {
                lines.Add(string.Join("|", new string[]
                {
                    sequenceID.ToString(),
                    _ArchsToUsergrps[sequenceID].ToString(),
                    _ArchsToUsergrps[sequenceID].ToString()
                }));
            }

            CFileIO.writeToFile(lines, user_sequence_filename);
        }




        /// <summary>
        /// Writes external|internal, the reverse column order of the other trans_* files, using the
        /// same value scan as write_user_ko. An unmapped KO is written as 0|internal. Only the
        /// map's keys are used; its values are ignored.
        /// </summary>
        public static void write_trans_ko(Dictionary<long, UInt64> _KOsToUsergrps)
        {

            List<string> lines = new List<string>();

            foreach (long internalInternalID in _KOsToUsergrps.Keys)
            {
                long externalID = 0;
                foreach (long internalExternalID in CConvert.internalToExternalKOs.Keys)
                {
                    if (CConvert.internalToExternalKOs[internalExternalID] == internalInternalID)
                        externalID = internalExternalID;
                }

                lines.Add(string.Join("|", new string[]
                {
                    externalID.ToString(),
                    internalInternalID.ToString()
                }));
            }

            CFileIO.writeToFile(lines, trans_ko_filename);
        }

        public static void write_trans_arch(Dictionary<long, UInt64> _ArchsToUsergrps)
        {
            List<string> lines = new List<string>();

            List<long> usedArchives = new List<long>();
            long arc;
            foreach (long archID in _ArchsToUsergrps.Keys)
            {
                // Dividing by 100 gives the archive number: for example, keys 1203 and 1247 both
                // become 12, so each archive is listed once however many keys share it.
                arc = archID / 100L; // store this archive
                if (!usedArchives.Contains(arc))
                    usedArchives.Add(arc);
            }

            // Archives are written in first-seen order. One missing from
            // CConvert.internalToExternalArchives is logged as fatal and left out, but the
            // remaining lines are still written.
            foreach (long archID in usedArchives)
            {
                if (CConvert.internalToExternalArchives.ContainsKey(archID))
                {
                    lines.Add(string.Join("|", new string[]
                {
                    archID.ToString(),
                    CConvert.internalToExternalArchives[archID].ToString()
                }));
                }
                else
                {
                    CLog.logError("Konnte Archiv " + archID.ToString() + " nicht finden.", CLog.Errortype.fatal, "kfarcnf2", CLog.Itemtype.archiv, archID);
                }
            }


            CFileIO.writeToFile(lines, trans_arch_filename);
        }

        /// <summary>
        /// Writes internal|external for each message ID. Unknown IDs are logged as fatal and
        /// skipped.
        /// </summary>
        public static void write_trans_msg(Dictionary<long, UInt64> _MsgsToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long msgID in _MsgsToUsergrps.Keys)
            {
                if (CConvert.internalToExternalMsgs.ContainsKey(msgID))
                {
                    lines.Add(string.Join("|", new string[]
                {
                    msgID.ToString(),
                    CConvert.internalToExternalMsgs[msgID].ToString()
                }));
                }
                else
                {
                    CLog.logError("Konnte Nachrichtenarchiv " + msgID.ToString() + " nicht finden.", CLog.Errortype.fatal, "kfmsgnf2", CLog.Itemtype.msgarchiv, msgID);
                }
            }

            CFileIO.writeToFile(lines, trans_msg_filename);
        }
        /// <summary>
        /// A camera archive missing from CConvert.internalToExternalCamArchs is skipped without a
        /// log entry, unlike in the other trans_* methods.
        /// </summary>
        public static void write_trans_camarch(Dictionary<long, UInt64> _MsgsToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long camID in _MsgsToUsergrps.Keys)
            {
                if (CConvert.internalToExternalCamArchs.ContainsKey(camID))
                {
                    lines.Add(string.Join("|", new string[]
                {
                    camID.ToString(),
                    CConvert.internalToExternalCamArchs[camID].ToString()
                }));
                }
            }

            CFileIO.writeToFile(lines, trans_camarch_filename);
        }

        /// <summary>
        /// Scene IDs are looked up directly, without the division used for archives. Missing ones
        /// are logged as fatal with item type none and skipped.
        /// </summary>
        public static void write_trans_scene(Dictionary<long, UInt64> _ScenesToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long sceneID in _ScenesToUsergrps.Keys)
            {
                if (CConvert.internalToExternalScenes.ContainsKey(sceneID))
                {
                    lines.Add(string.Join("|", new string[]
                {
                    sceneID.ToString(),
                    CConvert.internalToExternalScenes[sceneID].ToString()
                }));
                }
                else
                {
                    CLog.logError("Konnte Szene " + sceneID.ToString() + " nicht finden.", CLog.Errortype.fatal, "kfscenf", CLog.Itemtype.none, sceneID);
                }
            }

            CFileIO.writeToFile(lines, trans_scene_filename);

        }

        /// <summary>
        /// Same as write_trans_scene, but uses CConvert.internalToExternalSequences.
        /// </summary>
        public static void write_trans_sequence(Dictionary<long, UInt64> _SequencesToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long sequenceID in _SequencesToUsergrps.Keys)
            {
                if (CConvert.internalToExternalSequences.ContainsKey(sequenceID))
                {
                    lines.Add(string.Join("|", new string[]
                {
                    sequenceID.ToString(),
                    CConvert.internalToExternalSequences[sequenceID].ToString()
                }));
                }
                else
                {
                    CLog.logError("Konnte Sequenz " + sequenceID.ToString() + " nicht finden.", CLog.Errortype.fatal, "kfseqnf", CLog.Itemtype.none, sequenceID);
                }
            }
            CFileIO.writeToFile(lines, trans_sequence_filename);
        }



        /// <summary>
        /// Writes one login line per user: quoted name, quoted password, group, then flags su, rsu,
        /// rsy and rno as 1 or 0. Note that rsu comes before rsy here. A user with a null or empty
        /// name gets no line and is logged as fatal using its caption and id.
        /// </summary>
        public static void write_user_stamm(List<CUser> _users)
        {
            List<string> lines = new List<string>();

            foreach (CUser user in _users)
            {
                if (!string.IsNullOrEmpty(user.name))
                {
                    lines.Add(string.Join("|", new string[]
                {
                    "\"" + user.name + "\"",
                    "\"" + user.pw + "\"",
                    user.usergrp.ToString(),
                    user.su ? "1" : "0",
                    user.rsu ? "1" : "0",
                    user.rsy ? "1" : "0",
                    user.rno ? "1" : "0",
                }));
                }
                else
                {
                    CLog.logError("Benutzername für " + user.caption + " ist nicht definiert.", CLog.Errortype.fatal, "kfusernd", CLog.Itemtype.user, user.id);
                }
            }
            CFileIO.writeToFile(lines, user_stamm_filename);
        }

        /// <summary>
        /// For each distinct user group, in first-seen order, writes three entries for that group's
        /// favorites, settings and urls XML files. Each entry uses the single-bit mask 2^(group-1),
        /// so group 3 gives mask 4. The usergroups list makes repeated groups add nothing. Group 0
        /// gives 2^-1 = 0.5, which the cast truncates to 0.
        /// </summary>
        public static void write_index_var(List<CUser> _users)
        {
            List<ulong> usergroups = new List<ulong>();
            List<string> lines = new List<string>();

            foreach (CUser user in _users)
            {
                if (!usergroups.Contains(user.usergrp))
                {
                    lines.Add(string.Join("|", new string[]
                {
                    "\"favorites/usergroup_" + user.usergrp.ToString() + ".xml\"",
                    ((ulong)Math.Pow(2, user.usergrp - 1.0)).ToString(),
                    ((ulong)Math.Pow(2, user.usergrp - 1.0)).ToString()
                }));
                    lines.Add(string.Join("|", new string[]
                {
                    "\"settings/usergroup_" + user.usergrp.ToString() + ".xml\"",
                    ((ulong)Math.Pow(2, user.usergrp - 1.0)).ToString(),
                    ((ulong)Math.Pow(2, user.usergrp - 1.0)).ToString()
                }));
                    lines.Add(string.Join("|", new string[]
                {
                    "\"urls/usergroup_" + user.usergrp.ToString() + ".xml\"",
                    ((ulong)Math.Pow(2, user.usergrp - 1.0)).ToString(),
                    ((ulong)Math.Pow(2, user.usergrp - 1.0)).ToString()
                }));
                    usergroups.Add(user.usergrp);
                }
            }

            // Then adds one entry per plugin instance in CReader.pluginInstances, using the
            // instance's own usergrps value as its mask.
            foreach (CPluginInstance pinst in CReader.pluginInstances)
            {
                lines.Add(string.Join("|", new string[]
                {
                    "\"plugins/userdef/userdef" + pinst.id.ToString() + ".dat\"",
                    pinst.usergrps.ToString(),
                    pinst.usergrps.ToString()
                }));
            }
            CFileIO.writeToFile(lines, index_var_filename);
        }

        /// <summary>
        /// ORs the single-bit masks of all users, so groups 1, 3 and 3 give 1|4 = 5. With no users
        /// the mask is 0.
        /// </summary>
        public static void write_index_fix(List<CUser> _users)
        {
            ulong usergrps = 0;
            foreach (CUser user in _users)
                usergrps |= ((ulong)Math.Pow(2, user.usergrp - 1.0));

            List<string> lines = new List<string>();

            // hsupload files
            foreach (string file in filelist)
                lines.Add("\"" + file.Replace("\\hsupload\\", "").Replace('\\', '/') + "\"|" + usergrps.ToString());

            // public files
            foreach (string file in filelistPublic)
                lines.Add("\"" + file.Replace("\\hsupload\\", "").Replace('\\', '/') + "\"|-1");

            CFileIO.writeToFile(lines, index_fix_filename);
        }
        /// <summary>
        /// Writes timer_id|value|value for each device that has a timer whose timer_id is in
        /// CConvert.timerToUsergroups. Other devices are skipped silently. Two devices sharing a
        /// timer_id produce two identical lines.
        /// </summary>
        public static void write_user_uhr()
        {
            List<string> lines = new List<string>();

            foreach (CDevice device in CReader.devices)
            {
                if (device.has_timer && CConvert.timerToUsergroups.ContainsKey(device.timer_id))
                {
                    lines.Add(string.Join("|", new string[]
                    {
                        device.timer_id.ToString(),
                        CConvert.timerToUsergroups[device.timer_id].ToString(),
                        CConvert.timerToUsergroups[device.timer_id].ToString()
                    }));
                }
            }

            CFileIO.writeToFile(lines, user_uhr_filename);
        }
    }
}
