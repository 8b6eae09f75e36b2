/*
 * Appends timestamped entries to an error file and an info file whose paths init sets; until init
 * gives a non-empty path, the matching log calls write nothing. Each entry has a row of "=" whose
 * width grows with the module name, a header with the module and the local time, the message, and,
 * for errors, the exception text after a "-" row. Before each write, checkFile moves a file larger
 * than 500000 bytes to a ".bak" copy. Any exception while logging is swallowed, so a logging
 * failure never reaches the caller. The overloads taking an int level ignore that level.
 */
using System;
using System.IO;

namespace dalnetix
{
    public static class CLog
    {
        private static String myErrPath;
        private static String myInfoPath;

        public static void init(String _errorPath, String _infoPath)
        {
            myErrPath = _errorPath;
            myInfoPath = _infoPath;
            logError("START", "Starting Error-Log", null);
            logInfo("START", "Starting Info-Log");
        }


        public static void logError(String _module, String _msg, Exception _ex)
        {
            try
            {
                if (myErrPath != null
                 && myErrPath.Length > 0)
                {
                    // Locks on the path string object, so writers to the same file wait for each
                    // other while the two files are written independently.
                    lock (myErrPath)
                    {
                        checkFile(myErrPath);
                        using (StreamWriter _sw = System.IO.File.AppendText(myErrPath))
                        {
                            String delim = "================================";
                            String delim2 = "--------------------------------";
                            // The banner is 32 characters plus one per module character; for
                            // module "START" that gives 37.
                            for (int i=0; i<_module.Length; i++)
                            {
                                delim += "=";
                                delim2 += "-";
                            }
                            _sw.WriteLine(delim);
                            _sw.WriteLine("--- " + _module + " --- " + System.DateTime.Now.ToString() + " ---");
                            _sw.WriteLine(delim);
                            _sw.WriteLine(_msg);
                            // Only this three-argument form writes the exception separately; the
                            // other error overloads pass null here.
                            if (_ex != null)
                            {
                            _sw.WriteLine(delim2);
                            _sw.WriteLine(_ex.ToString());
                            }
                            _sw.WriteLine("");
                        }
                    }
                }
            }
            catch 
            {}
        }

        public static void logError(String _msg)
        {
            logError("Error", _msg, null);
        }

        public static void logError(String _module, Exception _ex)
        {
            // The exception text becomes the message, so no "-" separator row is written.
            // _ex.ToString() runs outside any try, so a null _ex throws to the caller.
            logError(_module, _ex.ToString(), null);
        }

        public static void logError(int _level, String _module, Exception _ex)
        {
            logError(_module,_ex.ToString(), null);
        }

        public static void logError(int _level,String _module, String _msg, Exception _ex)
        {
            logError(_module,_msg,_ex);
        }

        public static void logError(int _level,String _module, String _msg)
        {
            logError(_module,_msg,null);
        }

        public static void logInfo(String _module, String _msg)
        {
            try
            {
                if (myInfoPath != null
                 && myInfoPath.Length > 0)
                {
                    lock (myInfoPath)
                    {
                        checkFile(myInfoPath);
                        using (StreamWriter _sw = System.IO.File.AppendText(myInfoPath))
                        {
                            String delim = "================================";
                            for (int i = 0; i < _module.Length; i++)
                            {
                                delim += "=";
                            }
                            _sw.WriteLine(delim);
                            _sw.WriteLine("--- " + _module + " --- " + System.DateTime.Now.ToString() + " ---");
                            _sw.WriteLine(delim);
                            _sw.WriteLine(_msg);
                            _sw.WriteLine("");
                        }
                    }
                }
            }
            catch  { }
        }

        public static void logInfo(String _msg)
        {
            logInfo("Info", _msg);
        }

        public static void logInfo(int _level,String _module,String _msg)
        {
            logInfo(_module, _msg);
        }

        private static void checkFile(String _path)
        {
            try
            {
                if (File.Exists(_path))
                {
                    FileInfo _errInfo = new FileInfo(_path);
                    // Only one backup is kept: an existing ".bak" is deleted first, then the
                    // current file is renamed, so the next append starts a new file. If the delete
                    // or the move fails, the error is ignored and the append goes to the old file.
                    if (_errInfo.Length > 500000)
                    {
                        if (File.Exists(_path + ".bak")) File.Delete(_path + ".bak");
                        File.Move(_path, _path + ".bak");
                    }

                }

            }
            catch {}
        }

    }
}
