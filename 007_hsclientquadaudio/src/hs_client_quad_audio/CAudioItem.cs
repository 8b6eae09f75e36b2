/*
 * Represents one entry of a music folder listing. An entry is either a subfolder or an .mp3/.wma
 * file, stored as a base folder path plus a name relative to it. The two factory methods filter
 * raw directory and file paths and return null for anything they don't accept, so callers can
 * simply skip nulls. getCompleteUri rebuilds the full backslash-separated path from base, name and
 * extension. getBase and getPath turn folder paths into breadcrumb strings joined with " > " for
 * display. Exceptions are caught and logged through CLog, leaving a null or empty result.
 */
namespace hs_client_quad_audio
{
    using System;
    using dalnetix;

    public class CAudioItem
    {
        /// <summary>
        /// Name relative to myBaseUri. For songs it excludes the extension, which is kept in
        /// myType; for directories myType is empty.
        /// </summary>
        public string myName;
        public bool myIsDir;
        public string myType;
        public string myBaseUri;
        public int aktPos;
        /// <summary>
        /// Set by CAudioList when the item is handed out as first, next or previous song. Shuffle
        /// mode uses it to avoid repeats within a list.
        /// </summary>
        public bool hasPlayed;

        /// <summary>
        /// Returns null for a null directory string, so CAudioList.readContent skips it.
        /// </summary>
        public static CAudioItem createDir(string _baseUri, string _dir)
        {
            try
            {
                if (_dir != null)
                {
                    return new CAudioItem(_baseUri, _dir, "", true);
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
            return null;
        }

        public static CAudioItem createSong(string _baseUri, string _file)
        {
            try
            {
                // Splits at the last dot: "C:\Music\a.b.mp3" gives uri "C:\Music\a.b" and type
                // "mp3". A path without a dot, or whose last dot is at index 0, yields null.
                int _dot = _file.LastIndexOf('.');
                if (_dot > 0)
                {
                    string _uri = _file.Substring(0, _dot);
                    string _type = _file.Substring(_dot + 1);

                    // The extension test is exact and case-sensitive, so "song.MP3" is rejected
                    // and null is returned.
                    if (_type == "mp3" || _type == "wma")
                    {
                        return new CAudioItem(_baseUri, _uri, _type, false);
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
            return null;
        }

        public CAudioItem(string _baseUri, string _url, string _type, bool _isDir)
        {
            try
            {
                myBaseUri = _baseUri;
                // With base "C:\Music" and url "C:\Music\Rock", the +1 also skips the separating
                // backslash, so myName becomes "Rock". A url not under the base is kept whole.
                if (_url.StartsWith(_baseUri))
                {
                    myName = _url.Substring(_baseUri.Length + 1);
                }
                else
                {
                    myName = _url;
                }
                myType = _type;
                myIsDir = _isDir;
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public string getName()
        {
            return myName;
        }

        /// <summary>
        /// Builds the breadcrumb of the played root (_audioBase), not of this item. It takes the
        /// root's path without extension, removes the _urlBase prefix and replaces backslashes with
        /// " &gt; ". For root "D:\share\Music\Rock" and _urlBase "D:\share" the result is "Music
        /// &gt; Rock". Returns "" when _audioBase is null.
        /// </summary>
        public string getBase(CAudioItem _audioBase, string _urlBase)
        {
            try
            {
                if (_audioBase != null)
                {
                    string _uriBase = _audioBase.getCompleteUri(false);
                    if (_urlBase != null)
                    {
                        if (_uriBase.StartsWith(_urlBase))
                        {
                            _uriBase = _uriBase.Substring(_urlBase.Length);
                        }
                    }

                    _uriBase = _uriBase.Trim('\\');
                    string[] _paths = _uriBase.Split('\\');
                    if (_paths.Length > 0)
                    {
                        return string.Join(" > ", _paths);
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
            return "";
        }

        /// <summary>
        /// Breadcrumb of the folder holding this item, relative to the root _audioBase. Root
        /// "C:\Music\Rock" and myBaseUri "C:\Music\Rock\Live\2001" give "Live &gt; 2001". An item
        /// lying directly in the root, a null root, or the root item itself gives "".
        /// </summary>
        public string getPath(CAudioItem _audioBase)
        {
            try
            {
                if ((_audioBase != null) && (_audioBase != this))
                {
                    string _dirBase = myBaseUri;
                    string _uriBase = _audioBase.getCompleteUri();
                    if (myBaseUri.StartsWith(_uriBase))
                    {
                        _dirBase = _dirBase.Substring(_uriBase.Length);
                    }

                    _dirBase = _dirBase.Trim('\\');
                    string[] _paths = _dirBase.Split('\\');
                    if (_paths.Length > 0)
                    {
                        return string.Join(" > ", _paths);
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
            return "";
        }

        public string getCompleteUri()
        {
            return getCompleteUri(true);
        }

        /// <summary>
        /// Directories never get an extension; for a song, _withType false drops it. Base
        /// "C:\Music", name "a", type "mp3" gives "C:\Music\a.mp3", or "C:\Music\a" without type.
        /// </summary>
        public string getCompleteUri(bool _withType)
        {
            string _result = null;
            try
            {
                if (myIsDir || (!_withType))
                {
                    _result = myBaseUri + "\\" + myName;
                }
                else
                {
                    _result = myBaseUri + "\\" + myName + "." + myType;
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
            return _result;
        }
    }
}
