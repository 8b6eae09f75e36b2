/*
 * Holds the playable entries of one folder, subfolders first and then accepted audio files, each
 * group sorted. A cursor (songPos) tracks the current entry. getFirstSong, getNextSong,
 * getPrevSong and getItemByPos move the cursor, and the three song getters mark the returned item
 * as played so shuffle mode can pick among unplayed ones. The player keeps one such list per
 * folder level while descending a folder tree, and calls clear before dropping a list. Accessors
 * compare indices against the list size and return 0, null or false when an index lies beyond it.
 */
namespace hs_client_quad_audio
{
    using System;
    using System.Collections.Generic;
    using dalnetix;

    public class CAudioList
    {
        private List<CAudioItem> songList;
        /// <summary>
        /// -1 means nothing has been selected yet. getNextSong then starts at index 0 and
        /// getPrevSong at the last index.
        /// </summary>
        private int songPos = -1;
        /// <summary>
        /// Stored index with no effect on navigation; only getTopPos and setTopPos read or write
        /// it.
        /// </summary>
        private int topPos = 0;
        private Random myRandom;

        public CAudioList()
        {
            songList = new List<CAudioItem>();
            myRandom = new Random();
        }

        public int getSize()
        {
            return songList.Count;
        }

        /// <summary>
        /// Starts a fresh pass at index 0, or at a uniformly random index when shuffling. Returns
        /// null for an empty list.
        /// </summary>
        public CAudioItem getFirstSong(bool _shuffle)
        {
            CAudioItem _songRet = null;
            try
            {
                if ((songList != null) && (songList.Count > 0))
                {
                    if (_shuffle)
                    {
                        int _newPos = myRandom.Next(0, songList.Count);
                        songPos = _newPos;
                        _songRet = songList[songPos];
                    }
                    else
                    {
                        songPos = 0;
                        _songRet = songList[songPos];
                    }
                }
                if (_songRet != null)
                {
                    _songRet.hasPlayed = true;
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
            return _songRet;
        }

        /// <summary>
        /// In sequential mode the cursor steps forward, and null comes back after the last entry;
        /// the player takes that as the end of this folder. In shuffle mode null comes back once
        /// every entry has been played.
        /// </summary>
        public CAudioItem getNextSong(bool _shuffle)
        {
            CAudioItem _songRet = null;
            try
            {
                if (songList != null)
                {
                    if (_shuffle)
                    {
                        int _randomStep = 0;
                        // Counts unplayed entries only to decide whether a random pick can
                        // succeed. With 10 entries of which 3 are unplayed, the loop below keeps
                        // drawing indices until it hits one of those 3.
                        foreach (CAudioItem _item in songList)
                        {
                            if (!_item.hasPlayed)
                            {
                                _randomStep = _randomStep + 1;
                            }
                        }
                        // The count is not decremented. The loop ends through the break, which is
                        // reached because at least one unplayed entry exists.
                        while (_randomStep > 0)
                        {
                            int _newPos = myRandom.Next(0, songList.Count);
                            if (!songList[_newPos].hasPlayed)
                            {
                                songPos = _newPos;
                                _songRet = songList[songPos];
                                break;
                            }
                        }
                    }
                    else
                    {
                        // From the initial -1, the first call selects index 0.
                        if (songPos < songList.Count - 1)
                        {
                            songPos = songPos + 1;
                            _songRet = songList[songPos];
                        }
                    }
                }
                if (_songRet != null)
                {
                    _songRet.hasPlayed = true;
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
            return _songRet;
        }

        /// <summary>
        /// Moves backwards and ignores shuffle. From the unset cursor it jumps to the last entry,
        /// so stepping back into a folder starts at its end; at index 0 it returns null.
        /// </summary>
        public CAudioItem getPrevSong()
        {
            CAudioItem _songRet = null;
            try
            {
                if ((songList != null) && (songList.Count > 0))
                {
                    if (songPos < 0)
                    {
                        songPos = songList.Count - 1;
                        _songRet = songList[songPos];
                    }
                    else if (songPos > 0)
                    {
                        songPos = songPos - 1;
                        _songRet = songList[songPos];
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
            if (_songRet != null)
            {
                _songRet.hasPlayed = true;
            }
            return _songRet;
        }

        /// <summary>
        /// Returns 0 both for the first entry and for an unset cursor.
        /// </summary>
        public int getAktPos()
        {
            if ((songList != null) && (songPos >= 0) && (songPos < songList.Count))
            {
                return songPos;
            }
            return 0;
        }

        /// <summary>
        /// Out-of-range values are ignored and the cursor keeps its old value.
        /// </summary>
        public void setAktPos(int _aktPos)
        {
            if ((songList != null) && (_aktPos >= 0) && (_aktPos < songList.Count))
            {
                songPos = _aktPos;
            }
        }

        public int getTopPos()
        {
            if ((songList != null) && (topPos >= 0) && (topPos < songList.Count))
            {
                return topPos;
            }
            return 0;
        }

        public void setTopPos(int _topPos)
        {
            if ((songList != null) && (_topPos >= 0) && (_topPos < songList.Count))
            {
                topPos = _topPos;
            }
        }

        public CAudioItem getAktSong()
        {
            CAudioItem _ret = null;
            if ((songList != null) && (songPos >= 0) && (songPos < songList.Count))
            {
                _ret = songList[songPos];
            }
            return _ret;
        }

        /// <summary>
        /// Unlike getItemUri and getLineIsDir, a hit also moves the cursor to _pos. With _dirOnly,
        /// a file at _pos yields null and leaves the cursor unchanged.
        /// </summary>
        public CAudioItem getItemByPos(int _pos, bool _dirOnly)
        {
            if (songList != null)
            {
                if (_pos < songList.Count)
                {
                    if ((!_dirOnly) || (songList[_pos].myIsDir))
                    {
                        songPos = _pos;
                        return songList[_pos];
                    }
                }
            }
            return null;
        }

        public string getItemUri(int _pos)
        {
            if (songList != null)
            {
                if (_pos < songList.Count)
                {
                    return songList[_pos].getCompleteUri();
                }
            }
            return null;
        }

        public bool getLineIsDir(int _pos)
        {
            if (songList != null)
            {
                if (_pos < songList.Count)
                {
                    return songList[_pos].myIsDir;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds one CListeDataItem per entry, in list order, showing the relative name without
        /// extension. Indexes in the result therefore match the positions used by getItemByPos.
        /// </summary>
        public List<CListeDataItem> getCompleteList()
        {
            List<CListeDataItem> _list = new List<CListeDataItem>();

            try
            {
                if (songList != null)
                {
                    foreach (CAudioItem _item in songList)
                    {
                        CListeDataItem _dataItem = new CListeDataItem();
                        _dataItem.myText1 = _item.getName();
                        _list.Add(_dataItem);
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }

            return _list;
        }

        /// <summary>
        /// Empties the list and drops both it and the random generator. The player releases its
        /// reference to the instance right after calling this.
        /// </summary>
        public void clear()
        {
            try
            {
                if (songList != null)
                {
                    while (songList.Count > 0)
                    {
                        CAudioItem _audioItem = songList[0];
                        songList.RemoveAt(0);
                    }
                    songList = null;
                    songPos = -1;
                }
                if (myRandom != null)
                {
                    myRandom = null;
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Array.Sort reorders the caller's arrays in place using the default string comparison.
        /// Directories are added before files, so in sequential order all subfolders of a folder
        /// play before its own files. A null array makes Sort throw; the exception is logged and
        /// any entries added so far remain.
        /// </summary>
        public void readContent(string _uri, string[] _dirList, string[] _fileList)
        {
            try
            {
                Array.Sort(_dirList);
                foreach (string _dir in _dirList)
                {
                    CAudioItem _audioItem = CAudioItem.createDir(_uri, _dir);
                    if (_audioItem != null)
                    {
                        songList.Add(_audioItem);
                    }
                }

                Array.Sort(_fileList);
                foreach (string _file in _fileList)
                {
                    CAudioItem _audioItem = CAudioItem.createSong(_uri, _file);
                    if (_audioItem != null)
                    {
                        songList.Add(_audioItem);
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }
    }
}
