/*
 * Sends log messages to an optional UI callback and to a text file, through three shared
 * instances, Error, Msg and Warn, each with its own file path. LogFile appends time-stamped lines
 * and writes nothing to disk until Init has set a path. Exception overloads send only the message
 * to the UI, and the full text, source and stack trace to the file.
 */
using System;
using System.IO;

namespace de.welvavia.config_lib
{
	public class CLog
	{
		///////////////////////////////////////////////////////////////////////////
		// defines
		private static CLog _Error;
		private static CLog _Msg;
		private static CLog _Warn;

		private string _path;
		public delegate void delegateOnLog(string _msg, object _tag);
		/// <summary>
		/// Receives each non-empty UI message; while null, UI logging is skipped.
		/// </summary>
		public delegateOnLog OnLog;

		public static CLog Error
		{
			get
			{
				if (_Error == null)
					_Error = new CLog();
				return _Error;
			}
		}

		public static CLog Msg
		{
			get
			{
				if (_Msg == null)
					_Msg = new CLog();
				return _Msg;
			}
		}

		public static CLog Warn
		{
			get
			{
				if (_Warn == null)
					_Warn = new CLog();
				return _Warn;
			}
		}

		public void Init(string _path)
		{
			this._path = _path;
		}

		public void Log(string _msg)
		{
			LogUI(_msg, null);
			LogFile(_msg);
		}

		public void Log(string _key, Exception _e)
		{
			if (_key != null && _key.Length > 0)
			{
				// The key is translated once for the UI and again for the file.
				LogUI(CTranslate.Lng.Translate(_key), null);
				LogFile(CTranslate.Lng.Translate(_key));
			}
			if (_e != null)
				LogException(_e);
		}

		public void Log(Exception _e)
		{
			if (_e != null)
			{
				LogUI(_e.Message, null);
				LogException(_e);
			}
		}
		private void LogException(Exception _e)
		{
			if (_e != null)
			{
				LogFile("*** " + _e.ToString());
				LogFile(_e.Source);
				LogFile(_e.StackTrace);
				LogFile("---");
			}
		}
		///////////////////////////////////////////////////////////////////////////
		// public interface
		public void LogFile(string _msg)
		{
			try
			{
				if (_path != null && _path.Length > 0 && _msg != null && _msg.Length > 0)
				{
					lock (_path)
					{
						if (File.Exists(_path))
						{
							try
							{
								FileInfo info = new FileInfo(_path);
								// Once the file exceeds 100000 bytes it becomes the .bak file,
								// replacing any older one, and a new file is started, so at most
								// two files of history are kept.
								if (info.Length > 100000)
								{
									if (File.Exists(_path + ".bak"))
										File.Delete(_path + ".bak");
									File.Move(_path, _path + ".bak");
								}
							}
							catch (Exception)
							{
							}
						}
						StreamWriter writer = File.AppendText(_path);
						try
						{
							writer.WriteLine("[" + DateTime.Now.ToString() + "] " + _msg);
						}
						finally
						{
							writer.Close();
						}
					}
				}
			}
			catch
			{}
		}

		public void LogUI(string _msg, object _tag)
		{
			if (OnLog != null && _msg != null && _msg.Length > 0)
				OnLog(_msg, _tag);
		}
	}
}
