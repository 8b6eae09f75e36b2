/*
 * Keeps the folder-browsing state for an audio archive rooted at one base directory: the list for
 * the folder shown now, plus a stack of the lists above it. run sets the root and loads it through
 * callTop. selectPos goes down a level by pushing the current list and loading the chosen folder.
 * goBack pops one level, and goTop returns to the bottom stack entry, which is the root. Each load
 * reads the folder's subfolders and files from disk into a new CAudioList and then fires the
 * stored change callback; create hands out one static instance, so callers that use it share the
 * same position.
 */
using dalnetix;
using System;
using System.Collections.Generic;
using System.IO;


namespace hs_client_quad_audio
{
    public class CAudioNavigation
    {
        /// <summary>
        /// Callback raised after the shown list has been replaced, so a view can fetch its rows
        /// again.
        /// </summary>
        public delegate void DelegateOnArchivChanged();

        /// <summary>
        /// Root directory. It stays null until run is given one, and every reload through callTop
        /// starts here.
        /// </summary>
        string baseUri;
        /// <summary>
        /// Lists of the folders above the current one, oldest first. Once a folder has been
        /// entered, index 0 holds the root list, and Count is the depth below the root.
        /// </summary>
        List<CAudioList> stackList = null;
        /// <summary>
        /// List of the folder shown now. It is kept apart from stackList and is pushed onto it only
        /// when a deeper folder is loaded.
        /// </summary>
        CAudioList audioList = null;
        /// <summary>
        /// Stored by selectPos and fired by loadContent. It stays null until a selectPos call
        /// passes one, so the first load from run fires nothing.
        /// </summary>
        private DelegateOnArchivChanged onArchivChanged = null;
        private static CAudioNavigation audioNavInstance = null;

        /// <summary>
        /// Returns the single static instance and creates it on first use; every caller that comes
        /// through here shares one navigation state.
        /// </summary>
        public static CAudioNavigation create()
        {
            if (audioNavInstance == null)
            {
                audioNavInstance = new CAudioNavigation();
            }
            return audioNavInstance;
        }

        public CAudioNavigation()
        {
        }

        /// <summary>
        /// Creates an empty stack and loads the root. A null root leaves everything unloaded, and
        /// any exception is logged rather than thrown.
        /// </summary>
        public void run(string _baseUri)
        {
            try
            {
                this.baseUri = _baseUri;
                if (this.baseUri != null)
                {
                    this.stackList = new List<CAudioList>();
                    this.callTop();
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Calls clear on each stacked list before dropping it, always taking the front entry until
        /// the stack is empty.
        /// </summary>
        private void clearStackList()
        {
            try
            {
                if (stackList != null)
                {
                    while (stackList.Count > 0)
                    {
                        stackList[0].clear();
                        stackList.RemoveAt(0);
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Returns the rows of the current list. If nothing is loaded and _canReload is set, it
        /// reloads the root first; otherwise it yields an empty list rather than null.
        /// </summary>
        public List<CListeDataItem> getArchivList(bool _canReload)
        {
            if (audioList != null)
            {
                return this.audioList.getCompleteList();
            }
            else
            {
                if (_canReload)
                {
                    this.callTop();
                    if (audioList != null)
                    {
                        return this.audioList.getCompleteList();
                    }
                }
            }
            return new List<CListeDataItem>();
        }
        public bool getLineIsDir(int _line)
        {
            if (audioList != null)
            {
                return this.audioList.getLineIsDir(_line);
            }
            return false;
        }

        /// <summary>
        /// Discards the current list and the whole stack, then loads the root. Because loadContent
        /// only pushes an existing list, the depth is 0 afterwards and the root is current.
        /// </summary>
        private void callTop()
        {
            try
            {
                if (this.baseUri != null)
                {
                    if (audioList != null)
                    {
                        audioList.clear();
                        this.audioList = null;
                    }
                    clearStackList();
                    this.loadContent(baseUri);
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Enters the entry at _pos: loadContent pushes the current list and makes the folder's
        /// list current. A null URI from the list leaves the state unchanged, and a null callback
        /// keeps the one stored earlier.
        /// </summary>
        public void selectPos(int _pos, DelegateOnArchivChanged _onArchivChanged)
        {
            try
            {
                if (audioList != null)
                {
                    string newUri = audioList.getItemUri(_pos);
                    if (newUri != null)
                    {
                        if (_onArchivChanged != null)
                        {
                            this.onArchivChanged = _onArchivChanged;
                        }
                        this.loadContent(newUri);
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
        public int getTopPos()
        {
            if (audioList != null)
            {
                return audioList.getTopPos();
            }
            return 0;
        }
        /// <summary>
        /// Called before descending, so the offset stays in the parent list and goBack later
        /// restores it.
        /// </summary>
        public void setTopPos(int _topPos)
        {
            if (audioList != null)
            {
                audioList.setTopPos(_topPos);
            }
        }
        /// <summary>
        /// Number of levels below the root; for example, 2 after entering a folder and then one of
        /// its subfolders.
        /// </summary>
        public int getArchivLevel()
        {
            return stackList.Count;
        }
        /// <summary>
        /// Makes the bottom stack entry, the root list, current again and clears the old current
        /// list and every other stacked level. The scroll offset is reset to 0, and the callback
        /// fires even when the view is already at the root.
        /// </summary>
        public void goTop(DelegateOnArchivChanged _onArchivChanged)
        {
            try
            {
                if (stackList.Count > 0)
                {
                    if (audioList != null)
                    {
                        audioList.clear();
                        audioList = null;
                    }
                    audioList = stackList[0];
                    stackList.RemoveAt(0);
                    clearStackList();
                }
                audioList.setTopPos(0);
                if (_onArchivChanged != null)
                {
                    _onArchivChanged();
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
        /// <summary>
        /// Replaces the current list with the most recently pushed one, which still holds the
        /// scroll offset set before descending; the callback fires even when the stack is empty.
        /// </summary>
        public void goBack(DelegateOnArchivChanged _onArchivChanged)
        {
            try
            {
                if (stackList.Count > 0)
                {
                    if (audioList != null)
                    {
                        audioList.clear();
                        audioList = null;
                    }
                    audioList = stackList[stackList.Count - 1];
                    stackList.RemoveAt(stackList.Count - 1);
                }
                if (_onArchivChanged != null)
                {
                    _onArchivChanged();
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Passes the item at _pos together with the root to CAudioPlayer.setBase. Nothing happens
        /// when the list returns no item for that position.
        /// </summary>
        public void playLocal(int _pos)
        {
            try
            {
                if (this.audioList != null)
                {
                    CAudioItem audioItem = this.audioList.getItemByPos(_pos, false);
                    if (audioItem != null)
                    {
                        CAudioPlayer.setBase(audioItem, this.baseUri);
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Both directory reads run before the stack changes. A folder that cannot be read
        /// therefore leaves the current list and the stack untouched, and the error is only logged.
        /// </summary>
        private void loadContent(string _uri)
        {
            try
            {
                string[] dirs = Directory.GetDirectories(_uri);
                string[] files = Directory.GetFiles(_uri);

                // Only an existing list is pushed, which keeps the stack empty after a load
                // started by callTop.
                if (audioList != null)
                {
                    stackList.Add(audioList);
                }
                audioList = new CAudioList();
                audioList.readContent(_uri, dirs, files);

                if (onArchivChanged != null)
                {
                    onArchivChanged();
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }


    }
}
