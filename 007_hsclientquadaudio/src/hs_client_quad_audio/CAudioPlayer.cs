/*
 * Plays audio through one WPF MediaElement, either a single file or every .mp3/.wma below a chosen
 * folder, walking the tree depth-first. callBase sets the root. playNextSong and playPrevSong take
 * entries from audioList; through loadContent they descend into subfolders by pushing the current
 * list onto stackList, and they pop the parent list when a folder is exhausted. MediaElement
 * events feed that walk: an ended song advances, and a failed one skips on while the tryNext
 * budget lasts. Most callbacks are raised through the MediaElement's dispatcher, and a one-shot
 * timer drives position updates. run must be called first.
 */
namespace hs_client_quad_audio
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Timers;
    using dalnetix;

    public class CAudioPlayer
    {
        public delegate void DelegateOnStateChange(bool _isPlaying);
        public delegate void DelegateOnShuffleChange(bool _isShuffle);
        public delegate void DelegateOnSongChange(string _base, string _path, string _song);
        public delegate void DelegateOnMuteChange(bool _isMute);
        public delegate void DelegateOnRepeatChange(int _repeat);
        public delegate void DelegateOnVolumeChange(int _volume);
        public delegate void DelegateOnPositionChange(TimeSpan _position, TimeSpan _length);

        /// <summary>
        /// Retry budget: tryNext starts here and is reset to this value on every successful open
        /// and on each new root.
        /// </summary>
        private const int maxRetry = 10;
        private MediaElement myMediaElement;
        private CAudioItem audioBase;
        /// <summary>
        /// Parent folder lists, innermost last. Each keeps its cursor on the subfolder being
        /// played, so the walk resumes after that subfolder when the list is popped.
        /// </summary>
        private List<CAudioList> stackList;
        /// <summary>
        /// Listing of the folder currently being walked. It is null before the first load and right
        /// after a folder is finished.
        /// </summary>
        private CAudioList audioList;
        private bool isPlaying;
        private bool isShuffle;
        private CAudioItem myPlayingSong;
        /// <summary>
        /// Prefix removed from the root path in the breadcrumb sent to the song callback.
        /// </summary>
        private string urlBase;
        /// <summary>
        /// Decremented on each failed media open and each empty folder listing. At 0, playNextSong
        /// and playPrevSong do nothing, which ends loops over trees with nothing playable.
        /// </summary>
        private int tryNext = maxRetry;
        /// <summary>
        /// Direction to continue in after a failed open or a folder read. playNextSong and
        /// playPrevSong set it; doLoadAudio and onMediaOpened reset it to true.
        /// </summary>
        private bool playDirNext = true;
        /// <summary>
        /// 0 for a user or initial step, and 1 while advancing after a song ended. It becomes 2
        /// once that advance has run past the whole tree and reloads the root; doLoadAudio uses 2
        /// to decide whether to stop.
        /// </summary>
        private int nextByPlayer;
        /// <summary>
        /// Holds 0, 1 or 2, cycled by toggleRepeat. 2 restarts the current song when it ends, and 0
        /// stops after wrapping to the root's first song. With 1, playback continues from the
        /// root's start.
        /// </summary>
        private int repeatState = 1;
        private DelegateOnStateChange myOnStateChange;
        private DelegateOnShuffleChange myOnShuffleChange;
        private DelegateOnSongChange myOnSongChange;
        private DelegateOnMuteChange myOnMuteChange;
        private DelegateOnRepeatChange myOnRepeatChange;
        private DelegateOnVolumeChange myOnVolumeChange;
        private DelegateOnPositionChange myOnPositionChange;
        /// <summary>
        /// One-shot 1000 ms timer created in run. onTimer restarts it only while a position
        /// callback is registered.
        /// </summary>
        public System.Timers.Timer audioTimer;

        private static CAudioPlayer audioPlayerInstance = null;
        /// <summary>
        /// Lazily creates the shared instance. The static setBase reaches the player only once this
        /// has been called.
        /// </summary>
        public static CAudioPlayer create()
        {
            if (audioPlayerInstance == null)
            {
                audioPlayerInstance = new CAudioPlayer();
            }
            return audioPlayerInstance;
        }

        public static void setBase(CAudioItem _audioItem, string _urlBase)
        {
            if (audioPlayerInstance != null)
            {
                audioPlayerInstance.callBase(_audioItem, _urlBase);
            }
        }

        /// <summary>
        /// Each register method stores a single callback, replacing any earlier one. It then calls
        /// the callback once with the current value so a new listener starts in sync; passing null
        /// unregisters.
        /// </summary>
        public void registerOnStateChange(DelegateOnStateChange _onStateChange)
        {
            try
            {
                myOnStateChange = _onStateChange;
                if (myOnStateChange != null)
                {
                    myOnStateChange(isPlaying);
                }
                // The current state is also broadcast as "audio.play" with "on" or "off", the same
                // message setPlayState sends on each change.
                CQuadEnvironment._item.sendBroadcast("audio.play", isPlaying ? "on" : "off");
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public void registerOnShuffleChange(DelegateOnShuffleChange _onShuffleChange)
        {
            try
            {
                myOnShuffleChange = _onShuffleChange;
                if (myOnShuffleChange != null)
                {
                    myOnShuffleChange(isShuffle);
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public void registerOnMuteChange(DelegateOnMuteChange _onMuteChange)
        {
            try
            {
                myOnMuteChange = _onMuteChange;
                if (myOnMuteChange != null)
                {
                    myOnMuteChange(myMediaElement.IsMuted);
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public void registerOnRepeatChange(DelegateOnRepeatChange _onRepeatChange)
        {
            try
            {
                myOnRepeatChange = _onRepeatChange;
                if (myOnRepeatChange != null)
                {
                    myOnRepeatChange(repeatState);
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public void registerOnVolumeChange(DelegateOnVolumeChange _onVolumeChange)
        {
            try
            {
                myOnVolumeChange = _onVolumeChange;
                if (myOnVolumeChange != null)
                {
                    // Volume is kept on the MediaElement as 0.0 to 1.0 and reported as a rounded
                    // percentage; for example, 0.42 is reported as 42.
                    myOnVolumeChange((int)Math.Round(myMediaElement.Volume * 100));
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public void registerOnSongChange(DelegateOnSongChange _onSongChange)
        {
            try
            {
                myOnSongChange = _onSongChange;
                if (myOnSongChange != null)
                {
                    if (myPlayingSong != null)
                    {
                        // Reports three parts: the root's breadcrumb, the path of the song's
                        // folder relative to the root, and the song name. With no song, all three
                        // are empty.
                        myOnSongChange(myPlayingSong.getBase(audioBase, urlBase), myPlayingSong.getPath(audioBase), myPlayingSong.getName());
                    }
                    else
                    {
                        myOnSongChange("", "", "");
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public void registerOnPositionChange(DelegateOnPositionChange _onPositionChange)
        {
            try
            {
                myOnPositionChange = _onPositionChange;
                if (myOnPositionChange != null)
                {
                    // Length is reported as 0 until the media exposes a natural duration, for
                    // example before it has opened.
                    if (myMediaElement.NaturalDuration.HasTimeSpan)
                    {
                        myOnPositionChange(myMediaElement.Position, myMediaElement.NaturalDuration.TimeSpan);
                    }
                    else
                    {
                        myOnPositionChange(myMediaElement.Position, new TimeSpan(0));
                    }
                    // Starts the periodic position updates. Without a registered callback the
                    // timer is not started here.
                    audioTimer.Start();
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Creates the MediaElement on the main canvas, hooks its events and builds the stack and
        /// timer. Other instance methods use these objects, so this has to run first, on the
        /// canvas's UI thread.
        /// </summary>
        public void run()
        {
            try
            {
                myMediaElement = new MediaElement();
                CQuadEnvironment._item.mainCanvas.Children.Add(myMediaElement);
                stackList = new List<CAudioList>();
                myMediaElement.MediaEnded += new RoutedEventHandler(onMediaEnded);
                myMediaElement.MediaFailed += new EventHandler<ExceptionRoutedEventArgs>(onMediaFailed);
                myMediaElement.MediaOpened += new RoutedEventHandler(onMediaOpened);
                // Manual lets Play, Pause and Stop be driven from code, as the rest of this class
                // does.
                myMediaElement.LoadedBehavior = MediaState.Manual;

                audioTimer = new System.Timers.Timer();
                audioTimer.Elapsed += new System.Timers.ElapsedEventHandler(onTimer);
                audioTimer.Interval = 1000;
                // With AutoReset false, each Start produces one Elapsed, so updates never overlap;
                // onTimer restarts the timer.
                audioTimer.AutoReset = false;
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Closes the current media and releases the element.
        /// </summary>
        public void halt()
        {
            if (myMediaElement != null)
            {
                myMediaElement.Close();
                myMediaElement = null;
            }
        }

        public void callPositionChange()
        {
            try
            {
                if (myOnPositionChange != null)
                {
                    if (myMediaElement.NaturalDuration.HasTimeSpan)
                    {
                        myOnPositionChange(myMediaElement.Position, myMediaElement.NaturalDuration.TimeSpan);
                    }
                    else
                    {
                        myOnPositionChange(myMediaElement.Position, new TimeSpan(0));
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public delegate void dlgPositionChange();

        /// <summary>
        /// Runs on a thread-pool thread, so the position read is marshalled synchronously to the
        /// MediaElement's dispatcher. The timer is restarted only while a callback remains, so
        /// registering null stops the updates.
        /// </summary>
        public void onTimer(object sender, EventArgs e)
        {
            try
            {
                audioTimer.Stop();
                if (myOnPositionChange != null)
                {
                    myMediaElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new dlgPositionChange(callPositionChange));
                    audioTimer.Start();
                }
            }
            catch (Exception e2) { CLog.logError(e2.ToString()); }
        }

        /// <summary>
        /// repeatState 2 restarts the same song from zero. Any other value advances and marks the
        /// step as player-driven, so a wrap to the root can be recognised.
        /// </summary>
        private void onMediaEnded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (repeatState == 2)
                {
                    // One
                    myMediaElement.Position = new TimeSpan(0);
                    setPlayState(true);
                    myMediaElement.Play();
                }
                else 
                {
                    nextByPlayer = 1;
                    playNextSong();
                }
            }
            catch (Exception e2) { CLog.logError(e2.ToString()); }
        }

        /// <summary>
        /// A successful open restores the retry budget and the forward direction.
        /// </summary>
        private void onMediaOpened(object sender, RoutedEventArgs e)
        {
            tryNext = maxRetry;
            playDirNext = true;
        }

        /// <summary>
        /// Each failure uses one retry and skips on in playDirNext's direction. After maxRetry
        /// failures without a successful open, the walk stops.
        /// </summary>
        private void onMediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            try
            {
                tryNext--;
                if (playDirNext)
                {
                    playNextSong();
                }
                else
                {
                    playPrevSong();
                }
            }
            catch (Exception e2) { CLog.logError(e2.ToString()); }
        }

        /// <summary>
        /// Clears and removes every parent list, front to back.
        /// </summary>
        private void clearStackList()
        {
            try
            {
                if (stackList != null)
                {
                    while (stackList.Count > 0)
                    {
                        CAudioList _item = stackList[0];
                        _item.clear();
                        stackList.RemoveAt(0);
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public delegate void dlgStatusAudio(bool _isPlaying);

        public delegate void dlgClearPlayer();
        /// <summary>
        /// Run on the dispatcher by callBase: stops playback, unloads the source and reports an
        /// empty song.
        /// </summary>
        private void clearPlayer()
        {
            myMediaElement.Stop();
            myMediaElement.Source = null;
            myPlayingSong = null;
            sendSongChange(myPlayingSong);
        }

        /// <summary>
        /// Starts playback for a new root. It resets retries, empties the player and drops the
        /// current list and the whole stack, then plays a file directly or loads a folder.
        /// Exceptions, such as one from a null _audioItem, are logged.
        /// </summary>
        public void callBase(CAudioItem _audioItem, string _urlBase)
        {
            try
            {
                tryNext = maxRetry;
                // Invoke is synchronous, so the old song is stopped before the new listing starts.
                myMediaElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new dlgClearPlayer(clearPlayer));

                audioBase = _audioItem;
                urlBase = _urlBase;
                if (audioList != null)
                {
                    audioList.clear();
                    audioList = null;
                }
                clearStackList();
                if (!audioBase.myIsDir)
                {
                    playSong(audioBase);
                }
                else
                {
                    // laden
                    nextByPlayer = 0;
                    // nextByPlayer 0 keeps doLoadAudio from treating the first song as an
                    // end-of-tree stop.
                    playNextSong();
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Advances the depth-first walk by one playable song. It recurses through loadContent and
        /// the stack until a song is loaded or tryNext reaches 0.
        /// </summary>
        private void playNextSong()
        {
            try
            {
                CAudioItem _nextItem = null;
                if ((audioBase != null) && (tryNext > 0))
                {
                    // A single-file root is replayed whenever the walk advances, including after
                    // it ends.
                    if (!audioBase.myIsDir)
                    {
                        playSong(audioBase);
                    }
                    else
                    {
                        playDirNext = true;
                        // No list yet, so read the root; loadContent then calls back into this
                        // method to pick its first entry.
                        if (audioList == null)
                        {
                            // An end-of-song advance that has to read the root counts as a wrap,
                            // so doLoadAudio may stop.
                            if (nextByPlayer == 1)
                            {
                                nextByPlayer = 2;
                            }
                            loadContent(audioBase.getCompleteUri());
                        }
                        else
                        {
                            _nextItem = audioList.getNextSong(isShuffle);
                            if (_nextItem != null)
                            {
                                // Entering a subfolder: loadContent pushes the current list, whose
                                // cursor stays on this folder entry.
                                if (_nextItem.myIsDir)
                                {
                                    loadContent(_nextItem.getCompleteUri());
                                }
                                else
                                {
                                    playSong(_nextItem);
                                }
                            }
                            else
                            {
                                // Folder finished: discard its list and resume in the parent,
                                // whose cursor still points at the subfolder just completed, so
                                // the next step moves past it.
                                audioList.clear();
                                audioList = null;
                                if (stackList.Count > 0)
                                {
                                    // nächste Liste aus dem Stack holen
                                    audioList = stackList[stackList.Count - 1];
                                    stackList.RemoveAt(stackList.Count - 1);
                                    playNextSong();
                                }
                                else
                                {
                                    // Whole tree finished: reload the root to start over. The
                                    // reload is flagged as a wrap when a song ending led here.
                                    if (nextByPlayer == 1)
                                    {
                                        nextByPlayer = 2;
                                    }
                                    loadContent(audioBase.getCompleteUri());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Mirror of playNextSong walking backwards. Newly read folders start at their last entry,
        /// and finished folders resume in the parent before the subfolder. At the start of the tree
        /// it reloads the root and continues from the root's last entry; no wrap flag is set here.
        /// </summary>
        private void playPrevSong()
        {
            try
            {
                CAudioItem _prevSong = null;
                if ((audioBase != null) && (tryNext > 0))
                {
                    if (!audioBase.myIsDir)
                    {
                        playSong(audioBase);
                    }
                    else
                    {
                        playDirNext = false;
                        if (audioList == null)
                        {
                            loadContent(audioBase.getCompleteUri());
                        }
                        else
                        {
                            // From an unset cursor this returns the list's last entry, so a
                            // freshly loaded folder is entered from its end.
                            _prevSong = audioList.getPrevSong();
                            if (_prevSong != null)
                            {
                                if (_prevSong.myIsDir)
                                {
                                    loadContent(_prevSong.getCompleteUri());
                                }
                                else
                                {
                                    playSong(_prevSong);
                                }
                            }
                            else
                            {
                                audioList.clear();
                                audioList = null;
                                if (stackList.Count > 0)
                                {
                                    // nächste Liste aus dem Stack holen
                                    audioList = stackList[stackList.Count - 1];
                                    stackList.RemoveAt(stackList.Count - 1);
                                    playPrevSong();
                                }
                                else
                                {
                                    loadContent(audioBase.getCompleteUri());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Only an actual change is reported: the state callback runs on the dispatcher, then the
        /// "audio.play" broadcast follows.
        /// </summary>
        private void setPlayState(bool _isPlaying)
        {
            try
            {
                if (isPlaying != _isPlaying)
                {
                    isPlaying = _isPlaying;
                    if (myOnStateChange != null)
                    {
                        myMediaElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, myOnStateChange, isPlaying);
                    }
                    CQuadEnvironment._item.sendBroadcast("audio.play", isPlaying ? "on" : "off");
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public delegate void dlgSendSongChange(CAudioItem _song);

        /// <summary>
        /// The base part comes from myPlayingSong, while path and name come from _song. playSong
        /// passes myPlayingSong itself, so both refer to the same item there.
        /// </summary>
        public void sendSongChange(CAudioItem _song)
        {
            try
            {
                if (myOnSongChange != null)
                {
                    if (_song != null)
                    {
                        myOnSongChange(myPlayingSong.getBase(audioBase, urlBase), _song.getPath(audioBase), _song.getName());
                    }
                    else
                    {
                        myOnSongChange("", "", "");
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Loads and starts the file first, then records it as the playing song and reports it on
        /// the dispatcher thread.
        /// </summary>
        public void playSong(CAudioItem _audioItem)
        {
            try
            {
                string _uri = _audioItem.getCompleteUri();
                if (_uri != null)
                {
                    loadAudio(_uri);
                    myPlayingSong = _audioItem;
                    if (myOnSongChange != null)
                    {
                        myMediaElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new dlgSendSongChange(sendSongChange), myPlayingSong);
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public delegate void dlgLoadAudio(string _uri);

        /// <summary>
        /// Marshals doLoadAudio synchronously to the MediaElement's dispatcher, so callers on other
        /// threads return only after the source is set.
        /// </summary>
        private void loadAudio(string _uri)
        {
            myMediaElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new dlgLoadAudio(doLoadAudio), _uri);
        }

        private void doLoadAudio(string _uri)
        {
            try
            {
                myMediaElement.Stop();
                playDirNext = true;

                bool stop = (nextByPlayer == 2) && (repeatState == 0); // Liste zu Ende, Wiederholung aus: erstes Lied laden, nicht spielen
                // Reset here so the flag affects only this one load.
                nextByPlayer = 0;
                setPlayState(!stop);
                myMediaElement.Source = new System.Uri(_uri);
                if (!stop)
                    myMediaElement.Play();
            }
            catch (Exception e) { CLog.logError(e.Message); }
        }

        /// <summary>
        /// At volume 0.50, a step of 5 sets 55. A result above 100 or below 0 is clamped by
        /// setVolume.
        /// </summary>
        public void stepVolume(int _step)
        {
            int _newVol = (int)Math.Round(myMediaElement.Volume * 100) + _step;
            setVolume(_newVol);
        }

        /// <summary>
        /// Clamps to 0 to 100 and stores the value as a fraction, so 120 becomes 1.0. The callback
        /// receives the value read back from the element.
        /// </summary>
        public void setVolume(int _volume)
        {
            try
            {
                if (_volume < 0)
                {
                    _volume = 0;
                }
                else if (_volume > 100)
                {
                    _volume = 100;
                }
                myMediaElement.Volume = (double)_volume / 100;
                if (myOnVolumeChange != null)
                {
                    int _intVolume = (int)Math.Round(myMediaElement.Volume * 100);
                    myMediaElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, myOnVolumeChange, _intVolume);
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// _position is a percentage of the track length, clamped to 0 to 100. For a 200 s track,
        /// 25 gives 50 s; the target is rounded to whole seconds.
        /// </summary>
        public void setPosition(double _position)
        {
            try
            {
                if (_position < 0)
                {
                    _position = 0;
                }
                else if (_position > 100)
                {
                    _position = 100;
                }
                if (myMediaElement.NaturalDuration.HasTimeSpan)
                {
                    // The seek happens only once the duration is known and playback has moved past
                    // zero; otherwise the call is ignored.
                    if (myMediaElement.Position.TotalSeconds > 0)
                    {
                        myMediaElement.Position = new TimeSpan(0, 0, (int)Math.Round(myMediaElement.NaturalDuration.TimeSpan.TotalSeconds * _position / 100));
                        // Reports the new position at once instead of waiting for the next timer
                        // tick.
                        callPositionChange();
                    }
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Shuffle only affects how getNextSong picks within each folder list; the current song
        /// keeps playing.
        /// </summary>
        public void toggleShuffle()
        {
            try
            {
                isShuffle = !isShuffle;
                if (myOnShuffleChange != null)
                {
                    myMediaElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, myOnShuffleChange, isShuffle);
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Flips between pause and play and reports the new state through setPlayState.
        /// </summary>
        public void togglePause()
        {
            try
            {
                if (isPlaying)
                {
                    myMediaElement.Pause();
                    setPlayState(false);
                }
                else
                {
                    myMediaElement.Play();
                    setPlayState(true);
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Pauses only if playing; unlike togglePause, it never resumes.
        /// </summary>
        public void callPause()
        {
            if (isPlaying)
            {
                myMediaElement.Pause();
                setPlayState(false);
            }
        }

        public void toggleMute()
        {
            mute(!myMediaElement.IsMuted);
        }

        public void mute(bool _mute)
        {
            try
            {
                myMediaElement.IsMuted = _mute;
                if (myOnMuteChange != null)
                {
                    myMediaElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, myOnMuteChange, myMediaElement.IsMuted);
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Cycles 1 to 2 to 0 and back to 1.
        /// </summary>
        public void toggleRepeat()
        {
            try
            {
                repeatState = repeatState + 1;
                if (repeatState > 2)
                {
                    repeatState = 0;
                }
                if (myOnRepeatChange != null)
                {
                    myMediaElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, myOnRepeatChange, repeatState);
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        public void playNext()
        {
            // A user skip clears any end-of-song marker, so the loaded song is not stopped as an
            // end-of-tree wrap.
            nextByPlayer = 0;
            playNextSong();
        }

        /// <summary>
        /// Unlike playNext, this leaves nextByPlayer unchanged.
        /// </summary>
        public void playPrev()
        {
            playPrevSong();
        }

        /// <summary>
        /// Reads the subfolders and files of _uri and pushes the current list, if any, onto the
        /// stack. The new listing becomes current, and the walk continues in playDirNext's
        /// direction. An empty listing uses one retry, so a root with nothing playable is read ten
        /// times in all before tryNext reaches 0 and the walk stops.
        /// </summary>
        private void loadContent(string _uri)
        {
            try
            {

                // For a missing or inaccessible folder these throw. The exception is logged and
                // the walk stops there without using a retry.
                string[] listDirs = Directory.GetDirectories(_uri);
                string[] listFiles = Directory.GetFiles(_uri);

                if (audioList != null)
                {
                    stackList.Add(audioList); // aktuelle Liste in Stack einhängen
                }
                audioList = new CAudioList();
                audioList.readContent(_uri, listDirs, listFiles);

                if (audioList.getSize() == 0)
                {
                    tryNext--;
                }

                if (playDirNext)
                {
                    playNextSong();
                }
                else
                {
                    playPrevSong();
                }
            }
            catch (Exception e) { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Public, though create() returns the shared instance, and setBase acts only on that one.
        /// </summary>
        public CAudioPlayer()
        {
        }
    }
}
