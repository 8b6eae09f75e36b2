/*
 * Sends the program's log output to three places: the form's text display via Form1.form.writeStr,
 * two text files set by init, and experteList, an in-memory list of error records. logError also
 * raises OutputFiles.CProject.globalStatus to 1 on a warning and to 2 on a fatal error, and never
 * lowers it. init must run before any logError call, because experteList is created there. logInfo
 * works before init, but then it writes only to the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Quadconverter.Datatypes;

namespace Quadconverter
{
    class CLog
    {
        /// <summary>
        /// Each record holds six strings: error type number, key, cleaned message, item type
        /// number, id and optional text.
        /// </summary>
        public static List<string[]> experteList;

        private static string myErrPath = null;
        private static string myInfoPath = null;

        /// <summary>
        /// Stored and displayed as its int value: info 0, warning 1, fatal 2.
        /// </summary>
        public enum Errortype
        {
            info,
            warning,
            fatal
        }

        /// <summary>
        /// Stored as its int value, from none = 0 up to browser = 19.
        /// </summary>
        public enum Itemtype
        {
            none,
            action,
            actioncmd,
            device,
            floor,
            function,
            functiondevice,
            menu,
            myTouchButton,
            myTouchButtons,
            plugin,
            pluginInstance,
            room,
            slot,
            template,
            timer,
            user,
            archiv,
            msgarchiv,
            browser
        }

        /// <summary>
        /// File.Create empties both files if they already exist, so each run starts with fresh
        /// logs; the two start lines go only to the info file, since they use logInfo.
        /// </summary>
        public static void init(string _errorPath, string _infoPath)
        {
            myErrPath = _errorPath;
            File.Create(myErrPath).Close();
            myInfoPath = _infoPath;
            File.Create(myInfoPath).Close();

            logInfo("STARTING...");
            logInfo("Quadtransfer Version: " + CConfig.Version);

            experteList = new List<string[]>();
        }

        /// <summary>
        /// long ids are turned into strings, and overloads without _opt pass an empty string, so
        /// every call ends in the six-argument overload.
        /// </summary>
        public static void logError(String _msg, Errortype _errortype, string _key, Itemtype _type, long _id)
        {
            CLog.logError(_msg, _errortype, _key, _type, _id.ToString(), "");
        }

        public static void logError(String _msg, Errortype _errortype, string _key, Itemtype _type, long _id, string _opt)
        {
            CLog.logError(_msg, _errortype, _key, _type, _id.ToString(), _opt);
        }

        public static void logError(String _msg, Errortype _errortype, string _key, Itemtype _type, string _id)
        {
            CLog.logError(_msg, _errortype, _key, _type, _id, "");
        }


        public static void logError(String _msg, Errortype _errortype, string _key, Itemtype _type, string _id, string _opt)
        {
            // CR, LF and '|' become spaces, so each stored message is a single line without pipe
            // characters.
            CLog.experteList.Add(new string[6]{ ((int)_errortype).ToString(),
                                          _key,
                                          _msg.Replace('\r',' ') // Replace Commands
                                              .Replace('\n',' ')
                                              .Replace('|',' '),
                                          ((int)_type).ToString(),
                                          _id,
                                          _opt
                                        });

            string pre = "";
            if (_errortype == Errortype.warning)
            {
                // A warning only raises status 0 to 1; a status of 2 from an earlier fatal error
                // stays.
                if (OutputFiles.CProject.globalStatus == 0)
                    OutputFiles.CProject.globalStatus = 1;
                pre = "WARNING: ";
            }
            if (_errortype == Errortype.fatal)
            {
                OutputFiles.CProject.globalStatus = 2;
                pre = "FATAL ERROR: ";
            }

            // The form output sits outside the try block, so only errors while writing the file
            // are swallowed.
            Form1.form.writeStr(pre + _msg, (int)_errortype);
            
            // Any failure opening or writing the error file is ignored, so a logging problem does
            // not interrupt the caller.
            try
            {
                if (myErrPath != null && myErrPath.Length > 0)
                {
                    // Locking on the path string object serializes appends to the same file from
                    // several threads.
                    lock (myErrPath)
                    {
                        StreamWriter w = File.AppendText(myErrPath);
                        try
                        {
                            // Each entry is a separator line with the current time, followed by
                            // the message.
                            w.WriteLine("---------- " + DateTime.Now.ToString());
                            w.WriteLine(_msg);
                        }
                        finally
                        {
                            w.Close();
                        }
                    }
                }
            }
            catch { }
        }

        public static void logInfo(String _msg)
        {
            // Info messages are shown on the form with level 0, the same number as Errortype.info.
            Form1.form.writeStr(_msg, 0);

            try
            {
                if (myInfoPath != null && myInfoPath.Length > 0)
                {
                    lock (myInfoPath)
                    {
                        StreamWriter w = File.AppendText(myInfoPath);
                        try
                        {
                            w.WriteLine("---------- " + DateTime.Now.ToString());
                            w.WriteLine(_msg);
                            w.Flush();
                        }
                        finally
                        {
                            w.Close();
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        public static void showInfo()
        {
            // Opens the current info log in Notepad as a separate process.
            System.Diagnostics.Process.Start("notepad", myInfoPath);
        }

        public static void showError()
        {
            System.Diagnostics.Process.Start("notepad", myErrPath);
        }
    }

}
