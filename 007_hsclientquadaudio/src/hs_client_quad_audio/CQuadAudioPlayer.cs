/*
 * Drives a player panel on a canvas. It builds buttons, texts and sliders from design XML,
 * forwards clicks and broadcasts to the CAudioPlayer, and mirrors the player's reports back onto
 * the controls. onDesignData must fill the data fields and run must set the canvas before show
 * creates the controls and registers the change callbacks. clear detaches those callbacks and
 * removes every control again. In each pair or group of state icons, such as play and pause or the
 * three repeat icons, only the one matching the player's reported state is made visible.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Xml;
using System.IO;

using dalnetix;


namespace hs_client_quad_audio
{
    public class CQuadAudioPlayer : IQuadContent
    {
        /// <summary>
        /// Design data parsed from XML by onDesignData and turned into controls by show. A field
        /// stays null when its element is missing.
        /// </summary>
        public CIconVectorData dataIcoBg = null;
        public CButtonData dataIcoPause = null;
        public CButtonData dataIcoPlay = null;
        public CButtonData dataIcoSkipBack = null;
        public CButtonData dataIcoSkipForward = null;
        public CTextData dataTextSong = null;
        public CTextData dataTextPath = null;
        public CTextData dataTextBase = null;
        public CTextData dataTextPosition1 = null;
        public CTextData dataTextPosition2 = null;

        public CButtonData dataIcoShuffleOn = null;
        public CButtonData dataIcoShuffleOff = null;
        public CButtonData dataIcoRepeatAll = null;
        public CButtonData dataIcoRepeatOff = null;
        public CButtonData dataIcoRepeatOne = null;
        public CButtonData dataIcoVolumeDown = null;
        public CButtonData dataIcoVolumeUp = null;
        /// <summary>
        /// Position slider parts: a background, a knob placed by percentage, and the click area
        /// that seeks.
        /// </summary>
        public CIconVectorData dataIcoPositionSliderBg = null;
        public CIconVectorData dataIcoPositionSliderPos = null;
        public CClickAreaData dataPositionSliderArea = null;
        public CIconVectorData dataIcoVolumeSliderBg = null;
        public CIconVectorData dataIcoVolumeSliderPos = null;
        /// <summary>
        /// Volume change per click, read from the step attribute of the volume buttons; it is 1
        /// when the attribute is absent.
        /// </summary>
        public int dataVolumeDownStep = 1;
        public int dataVolumeUpStep = 1;
        /// <summary>
        /// True only while a mute came from an audio.mute broadcast. This way an unmute broadcast
        /// never undoes a mute chosen on the panel.
        /// </summary>
        bool myExternalMuted = false;
        /// <summary>
        /// Horizontal bounds inside the position click area that map to 0 and 100 percent. They are
        /// set by from_pos and to_pos and default to 0 and 10.
        /// </summary>
        public int dataPositionSliderAreaFrom = 0;
        public int dataPositionSliderAreaTo = 10;

        /// <summary>
        /// Controls created by show from the data fields above and released again by clear.
        /// </summary>
        private CIconVector myIcoBg = null;
        private CButton myIcoPause = null;
        private CButton myIcoPlay = null;
        private CButton myIcoSkipBack = null;
        private CButton myIcoSkipForward = null;
        private CText myTextSong = null;
        private CText myTextPath = null;
        private CText myTextBase = null;
        private CText myTextPosition1 = null;
        private CText myTextPosition2 = null;
        private CButton myIcoShuffleOn = null;
        private CButton myIcoShuffleOff = null;
        private CButton myIcoRepeatAll = null;
        private CButton myIcoRepeatOff = null;
        private CButton myIcoRepeatOne = null;
        private CButton myIcoVolumeDown = null;
        private CButton myIcoVolumeUp = null;
        private CIconVector myIcoPositionSliderBg = null;
        private CIconVector myIcoPositionSliderPos = null;
        private CClickArea myPositionSliderArea = null;
        private CIconVector myIcoVolumeSliderBg = null;
        private CIconVector myIcoVolumeSliderPos = null;

        private string myTitel;
        private int myId;
        /// <summary>
        /// Player obtained from CAudioPlayer.create in the constructor, so broadcasts and halt can
        /// reach it even before show runs.
        /// </summary>
        CAudioPlayer audioPlayer;
        private Canvas myDisplay = null;

        public CQuadAudioPlayer()
        {
            audioPlayer = CAudioPlayer.create();
        }

        public void init(int _id, string _titel)
        {
            myId = _id;
            myTitel = _titel;
        }
        public int _id { get { return myId; } set { myId = value; } }
        public string _title { get { return myTitel; } set { myTitel = value; } }

        public void onAbortAction() { }
        public void onHaltPlugin()
        {
            if (audioPlayer != null)
            {
                audioPlayer.halt();
            }
        }
        public void onSetConfigState(bool _state)
        { }
        /// <summary>
        /// audio.play with the value off pauses, and any other play value is ignored. audio.mute
        /// with on mutes and sets the external flag; any other value unmutes, but only when the
        /// mute came from a broadcast.
        /// </summary>
        public void onBroadcast(string _msg, string _value)
        {
            if (_msg == "audio.play" && _value == "off")
            {
                audioPlayer.callPause();
            }
            else if (_msg == "audio.mute")
            {
                if (_value == "on")
                {
                    myExternalMuted = true;
                    audioPlayer.mute(true);
                }
                else
                {
                    if (myExternalMuted)
                    {
                        myExternalMuted = false;
                        audioPlayer.mute(false);
                    }
                }
            }
        }
        /// <summary>
        /// Scans the child elements of the root until its closing tag and stores each known element
        /// as design data. Unknown names are skipped, and a repeated name overrides the earlier
        /// one. Int32.Parse throws on a non-numeric step or position attribute, and that exception
        /// is not caught here.
        /// </summary>
        public void onDesignData(byte[] _data)
        {
            XmlReader reader = XmlReader.Create(new MemoryStream(_data));
            reader.MoveToContent();
            string attrValue = null;
            if (!reader.IsEmptyElement)
            {
                string startName = reader.Name;
                while (reader.Read())
                {
                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == startName))
                    {
                        break;
                    }
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "ico_bg":
                                this.dataIcoBg = new CIconVectorData(reader);
                                break;
                            case "ico_pause":
                                this.dataIcoPause = new CButtonData(reader);
                                break;
                            case "ico_play":
                                this.dataIcoPlay = new CButtonData(reader);
                                break;
                            case "ico_skip_back":
                                this.dataIcoSkipBack = new CButtonData(reader);
                                break;
                            case "ico_skip_forward":
                                this.dataIcoSkipForward = new CButtonData(reader);
                                break;
                            case "txt_song":
                                this.dataTextSong = new CTextData(reader);
                                break;
                            case "txt_path":
                                this.dataTextPath = new CTextData(reader);
                                break;
                            case "txt_base":
                                this.dataTextBase = new CTextData(reader);
                                break;
                            case "txt_pos_1":
                                this.dataTextPosition1 = new CTextData(reader);
                                break;
                            case "txt_pos_2":
                                this.dataTextPosition2 = new CTextData(reader);
                                break;

                            case "ico_shuffle_on":
                                this.dataIcoShuffleOn = new CButtonData(reader);
                                break;
                            case "ico_shuffle_off":
                                this.dataIcoShuffleOff = new CButtonData(reader);
                                break;
                            case "ico_repeat_all":
                                this.dataIcoRepeatAll = new CButtonData(reader);
                                break;
                            case "ico_repeat_off":
                                this.dataIcoRepeatOff = new CButtonData(reader);
                                break;
                            case "ico_repeat_one":
                                this.dataIcoRepeatOne = new CButtonData(reader);
                                break;
                            case "ico_volume_down":
                                // The step comes from the button element itself, read before the
                                // button data is built from that element.
                                attrValue = reader.GetAttribute("step");
                                if (attrValue != null)
                                {
                                    this.dataVolumeDownStep = Int32.Parse(attrValue);
                                }
                                this.dataIcoVolumeDown = new CButtonData(reader);
                                break;
                            case "ico_volume_up":
                                attrValue = reader.GetAttribute("step");
                                if (attrValue != null)
                                {
                                    this.dataVolumeUpStep = Int32.Parse(attrValue);
                                }
                                this.dataIcoVolumeUp = new CButtonData(reader);
                                break;
                            case "ico_pos_slider_bg":
                                this.dataIcoPositionSliderBg = new CIconVectorData(reader);
                                break;
                            case "ico_pos_slider_pos":
                                this.dataIcoPositionSliderPos = new CIconVectorData(reader);
                                break;
                            case "ico_pos_slider_area":
                                this.dataPositionSliderArea = new CClickAreaData(reader);
                                // The bounds come from attributes on the click-area element. For
                                // example, from_pos 20 and to_pos 220 give a track 200 units wide
                                // that starts at x 20.
                                attrValue = reader.GetAttribute("from_pos");
                                if (attrValue != null)
                                {
                                    this.dataPositionSliderAreaFrom = Int32.Parse(attrValue);
                                }
                                attrValue = reader.GetAttribute("to_pos");
                                if (attrValue != null)
                                {
                                    this.dataPositionSliderAreaTo = Int32.Parse(attrValue);
                                }
                                break;
                            case "ico_volume_slider_bg":
                                this.dataIcoVolumeSliderBg = new CIconVectorData(reader);
                                break;
                            case "ico_volume_slider_pos":
                                this.dataIcoVolumeSliderPos = new CIconVectorData(reader);
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads only the root element's attributes. titel replaces the title and becomes null when
        /// absent; id replaces the id only when present.
        /// </summary>
        public void onProjectData(byte[] _data)
        {
            XmlReader reader = XmlReader.Create(new MemoryStream(_data));
            reader.MoveToContent();
            this.myTitel = reader.GetAttribute("titel");
            string attrValue = reader.GetAttribute("id");
            if (attrValue != null)
            {
                this.myId = Int32.Parse(attrValue);
            }
        }
        public void onUserDefData(byte[] _data)
        { }

        /// <summary>
        /// Stores the canvas that show draws into and starts the player, so this has to run before
        /// show.
        /// </summary>
        public void run(Canvas _display)
        {
            myDisplay = _display;
            audioPlayer.run();
        }
        public void show(int _pos) 
        {
            try
            {
                myIcoBg = CIconVector.create(dataIcoBg, myDisplay);
                myIcoPause = CButton.create(dataIcoPause, myDisplay, onClickPlayPause);
                myIcoPlay = CButton.create(dataIcoPlay, myDisplay, onClickPlayPause);
                // Pause starts visible and play hidden; onStateChange switches the pair once the
                // player reports its state.
                if (myIcoPlay != null)
                {
                    myIcoPlay.Visibility = Visibility.Hidden;
                }
                myIcoSkipBack = CButton.create(dataIcoSkipBack, myDisplay, onClickSkipBack);
                myIcoSkipForward = CButton.create(dataIcoSkipForward, myDisplay, onClickSkipForward);
                myTextSong = CText.create(dataTextSong, myDisplay);
                myTextPath = CText.create(dataTextPath, myDisplay);
                myTextBase = CText.create(dataTextBase, myDisplay);
                myTextPosition1 = CText.create(dataTextPosition1, myDisplay);
                myTextPosition2 = CText.create(dataTextPosition2, myDisplay);
                myIcoShuffleOn = CButton.create(dataIcoShuffleOn, myDisplay, onClickShuffle);
                // Shuffle-off starts visible and shuffle-on hidden; onShuffleChange then keeps
                // exactly one of them shown.
                if (myIcoShuffleOn != null)
                {
                    myIcoShuffleOn.Visibility = Visibility.Hidden;
                }
                myIcoShuffleOff = CButton.create(dataIcoShuffleOff, myDisplay, onClickShuffle);
                myIcoRepeatAll = CButton.create(dataIcoRepeatAll, myDisplay, onClickRepeat);
                myIcoRepeatOne = CButton.create(dataIcoRepeatOne, myDisplay, onClickRepeat);
                // Repeat-all starts as the only visible repeat icon until onRepeatChange picks one
                // of the three.
                if (myIcoRepeatOne != null)
                {
                    myIcoRepeatOne.Visibility = Visibility.Hidden;
                }
                myIcoRepeatOff = CButton.create(dataIcoRepeatOff, myDisplay, onClickRepeat);
                if (myIcoRepeatOff != null)
                {
                    myIcoRepeatOff.Visibility = Visibility.Hidden;
                }
                myIcoVolumeDown = CButton.create(dataIcoVolumeDown, myDisplay, onClickVolumeDown);
                myIcoVolumeUp = CButton.create(dataIcoVolumeUp, myDisplay, onClickVolumeUp);
                myIcoPositionSliderBg = CIconVector.create(dataIcoPositionSliderBg, myDisplay);
                myIcoPositionSliderPos = CIconVector.create(dataIcoPositionSliderPos, myDisplay);
                // The click area is not built through a create call. It is therefore added to the
                // canvas here and must be removed from the canvas by hand in clear.
                if (dataPositionSliderArea != null)
                {
                    myPositionSliderArea = new CClickArea(dataPositionSliderArea);
                    myDisplay.Children.Add(myPositionSliderArea);
                    myPositionSliderArea.run(onClickPositionSlider);
                }
                myIcoVolumeSliderBg = CIconVector.create(dataIcoVolumeSliderBg, myDisplay);
                myIcoVolumeSliderPos = CIconVector.create(dataIcoVolumeSliderPos, myDisplay);
                // The callbacks are registered after every control exists because they write to
                // the controls directly.
                audioPlayer.registerOnStateChange(onStateChange);
                audioPlayer.registerOnShuffleChange(onShuffleChange);
                audioPlayer.registerOnSongChange(onSongChange);
                audioPlayer.registerOnRepeatChange(onRepeatChange);
                audioPlayer.registerOnVolumeChange(onVolumeChange);
                audioPlayer.registerOnPositionChange(onPositionChange);
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
        /// <summary>
        /// Detaches the player callbacks first, so no report reaches controls that are being
        /// removed. It then clears each control show created and nulls its field, so a later show
        /// starts fresh.
        /// </summary>
        public void clear() 
        {
            try
            {
                audioPlayer.registerOnStateChange(null);
                audioPlayer.registerOnShuffleChange(null);
                audioPlayer.registerOnSongChange(null);
                audioPlayer.registerOnMuteChange(null);
                audioPlayer.registerOnRepeatChange(null);
                audioPlayer.registerOnVolumeChange(null);
                audioPlayer.registerOnPositionChange(null);
                if (myIcoBg != null)
                {
                    myIcoBg.clear();
                    myIcoBg = null;
                }
                if (myIcoPause != null)
                {
                    myIcoPause.clear();
                    myIcoPause = null;
                }
                if (myIcoPlay != null)
                {
                    myIcoPlay.clear();
                    myIcoPlay = null;
                }
                if (myIcoSkipBack != null)
                {
                    myIcoSkipBack.clear();
                    myIcoSkipBack = null;
                }
                if (myIcoSkipForward != null)
                {
                    myIcoSkipForward.clear();
                    myIcoSkipForward = null;
                }
                if (myTextSong != null)
                {
                    myTextSong.clear();
                    myTextSong = null;
                }
                if (myTextPath != null)
                {
                    myTextPath.clear();
                    myTextPath = null;
                }
                if (myTextBase != null)
                {
                    myTextBase.clear();
                    myTextBase = null;
                }
                if (myTextPosition1 != null)
                {
                    myTextPosition1.clear();
                    myTextPosition1 = null;
                }
                if (myTextPosition2 != null)
                {
                    myTextPosition2.clear();
                    myTextPosition2 = null;
                }
                if (myIcoShuffleOn != null)
                {
                    myIcoShuffleOn.clear();
                    myIcoShuffleOn = null;
                }
                if (myIcoShuffleOff != null)
                {
                    myIcoShuffleOff.clear();
                    myIcoShuffleOff = null;
                }
                if (myIcoRepeatAll != null)
                {
                    myIcoRepeatAll.clear();
                    myIcoRepeatAll = null;
                }
                if (myIcoRepeatOne != null)
                {
                    myIcoRepeatOne.clear();
                    myIcoRepeatOne = null;
                }
                if (myIcoRepeatOff != null)
                {
                    myIcoRepeatOff.clear();
                    myIcoRepeatOff = null;
                }
                if (myIcoVolumeDown != null)
                {
                    myIcoVolumeDown.clear();
                    myIcoVolumeDown = null;
                }
                if (myIcoVolumeUp != null)
                {
                    myIcoVolumeUp.clear();
                    myIcoVolumeUp = null;
                }
                if (myIcoPositionSliderBg != null)
                {
                    myIcoPositionSliderBg.clear();
                    myIcoPositionSliderBg = null;
                }
                if (myIcoPositionSliderPos != null)
                {
                    myIcoPositionSliderPos.clear();
                    myIcoPositionSliderPos = null;
                }
                // The click area also has to leave the canvas's Children, matching the manual Add
                // in show.
                if (myPositionSliderArea != null)
                {
                    myPositionSliderArea.clear();
                    myDisplay.Children.Remove(myPositionSliderArea);
                    myPositionSliderArea = null;
                }
                if (myIcoVolumeSliderBg != null)
                {
                    myIcoVolumeSliderBg.clear();
                    myIcoVolumeSliderBg = null;
                }
                if (myIcoVolumeSliderPos != null)
                {
                    myIcoVolumeSliderPos.clear();
                    myIcoVolumeSliderPos = null;
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        public void onDataChanged(int _type, int _key)
        { }

        /// <summary>
        /// Both the play and the pause button call this, so a single toggle serves whichever one is
        /// visible.
        /// </summary>
        public void onClickPlayPause()
        {
            audioPlayer.togglePause();
        }
        public void onClickShuffle()
        {
            audioPlayer.toggleShuffle();
        }
        /// <summary>
        /// Clears the external-mute flag first, so a later unmute broadcast does not reverse this
        /// manual toggle.
        /// </summary>
        public void onClickMute()
        {
            myExternalMuted = false;
            audioPlayer.toggleMute();
        }
        /// <summary>
        /// All three repeat icons share this handler; the visible icon changes only when the player
        /// reports through onRepeatChange.
        /// </summary>
        public void onClickRepeat()
        {
            audioPlayer.toggleRepeat();
        }
        public void onClickSkipBack()
        {
            audioPlayer.playPrev();
        }
        public void onClickSkipForward()
        {
            audioPlayer.playNext();
        }
        public void onClickVolumeDown()
        {
            audioPlayer.stepVolume(-Math.Abs(dataVolumeDownStep)); // leiser, ob der Schritt mit oder ohne Vorzeichen steht
        }
        /// <summary>
        /// The up step is passed with its configured sign, unlike the down step, so a negative
        /// value here would lower the volume.
        /// </summary>
        public void onClickVolumeUp()
        {
            audioPlayer.stepVolume(dataVolumeUpStep);
        }
        /// <summary>
        /// Maps the click's x coordinate to a 0 to 100 position. A click at or left of the from
        /// bound gives 0, at or right of the to bound gives 100, and anything between is linear.
        /// Example with from 0 and to 10: x 4.7 truncates to 4, which gives 4 / 10 * 100 = 40.
        /// </summary>
        public void onClickPositionSlider(Point _pos)
        {
            try
            {
                double pos = 0;
                int xLine = (int)_pos.X;
                if (xLine <= this.dataPositionSliderAreaFrom)
                {
                    pos = 0;
                }
                else if (xLine >= this.dataPositionSliderAreaTo)
                {
                    pos = 100;
                }
                else
                {
                    // This branch is reached only when from < x < to, so the width is at least 2
                    // and never zero, even if the bounds were configured the wrong way round.
                    int iFull = this.dataPositionSliderAreaTo - this.dataPositionSliderAreaFrom;
                    int iAbs = xLine - this.dataPositionSliderAreaFrom;
                    pos = ((double)iAbs / iFull) * 100;
                }
                // The value passed is a percentage of the track, not a time.
                audioPlayer.setPosition(pos);
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// After each report exactly one of play and pause is visible: pause while playing, play
        /// otherwise.
        /// </summary>
        public void onStateChange(bool _isPlaying)
        {
            if (_isPlaying)
            {
                myIcoPlay.Visibility = Visibility.Hidden;
                myIcoPause.Visibility = Visibility.Visible;
            }
            else
            {
                myIcoPlay.Visibility = Visibility.Visible;
                myIcoPause.Visibility = Visibility.Hidden;
            }
        }
        public void onShuffleChange(bool _isShuffle)
        {
            if (_isShuffle)
            {
                myIcoShuffleOn.Visibility = Visibility.Visible;
                myIcoShuffleOff.Visibility = Visibility.Hidden;
            }
            else
            {
                myIcoShuffleOn.Visibility = Visibility.Hidden;
                myIcoShuffleOff.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Repeat modes 0, 1 and 2 show the off, all and one icons; any other value leaves the
        /// icons as they are.
        /// </summary>
        public void onRepeatChange(int _repeat)
        {
            switch (_repeat)
            {
                case 0: myIcoRepeatOff.Visibility = Visibility.Visible;
                    myIcoRepeatAll.Visibility = Visibility.Hidden;
                    myIcoRepeatOne.Visibility = Visibility.Hidden;
                    break;
                case 1: myIcoRepeatOff.Visibility = Visibility.Hidden;
                    myIcoRepeatAll.Visibility = Visibility.Visible;
                    myIcoRepeatOne.Visibility = Visibility.Hidden;
                    break;
                case 2: myIcoRepeatOff.Visibility = Visibility.Hidden;
                    myIcoRepeatAll.Visibility = Visibility.Hidden;
                    myIcoRepeatOne.Visibility = Visibility.Visible;
                    break;
            }
        }
        /// <summary>
        /// The reported volume is used unchanged as the knob's percent offset from the left.
        /// </summary>
        public void onVolumeChange(int _volume)
        {
            this.myIcoVolumeSliderPos._percentFromLeft = _volume;
        }
        /// <summary>
        /// Formats elapsed and remaining time as minutes plus zero-padded seconds, with minutes
        /// never wrapped into hours, and moves the position knob. Example: position 125.7 s of 200
        /// s gives 2:05. The remaining 74.3 s truncates to 74 and gives - 1:14, and the knob goes
        /// to round(62.85) = 63 percent.
        /// </summary>
        public void onPositionChange(TimeSpan _position, TimeSpan _length)
        {
            try
            {
                double secPos = _position.TotalSeconds;
                // A position of 0 or less resets both texts and the knob in the else branch.
                if (secPos > 0)
                {
                    int iMin = (int)(secPos / 60);
                    int iSec = (int)(secPos % 60);
                    string outTime = iMin.ToString() + ":" + iSec.ToString().PadLeft(2, '0');
                    myTextPosition1._text = outTime;

                    // Without a known length only the elapsed time is shown, while the remaining
                    // text and the knob fall back to zero.
                    if (_length.TotalSeconds > 0)
                    {
                        // Remaining seconds are truncated to a whole number before they are split
                        // into minutes and seconds.
                        double secPos2 = (int)(_length.TotalSeconds - _position.TotalSeconds);
                        iMin = (int)(secPos2 / 60);
                        iSec = (int)(secPos2 % 60);
                        outTime = "- " + iMin.ToString() + ":" + iSec.ToString().PadLeft(2, '0');
                        myTextPosition2._text = outTime;

                        myIcoPositionSliderPos._percentFromLeft = (int)Math.Round(_position.TotalSeconds * 100 / _length.TotalSeconds);
                    }
                    else
                    {
                        myIcoPositionSliderPos._percentFromLeft = 0;
                        myTextPosition2._text = "- 0:00";
                    }
                }
                else
                {
                    myIcoPositionSliderPos._percentFromLeft = 0;
                    myTextPosition1._text = "0:00";
                    myTextPosition2._text = "- 0:00";
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
        /// <summary>
        /// Copies the three strings reported by the player into the song, path and base texts.
        /// </summary>
        public void onSongChange(String _base, String _path, String _song)
        {
            myTextSong._text = _song;
            myTextPath._text = _path;
            myTextBase._text = _base;
        }
    }
}
