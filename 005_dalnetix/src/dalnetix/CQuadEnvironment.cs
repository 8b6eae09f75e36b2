/*
 * Acts as the shared link between screen content and the host application. A single lazily created
 * instance stores callbacks that the host installs: tag access, sequence and scene commands,
 * archive queries, on-top display, broadcasts and uploads. It also stores the shared canvases, the
 * window and display settings. Each public wrapper forwards to its installed callback, and does
 * nothing or returns null while that callback is unset. Separate subscriber lists carry
 * foreground, popup-clear and room-selection notifications that the host raises. The remaining
 * classes read list layout from an XmlReader, where each nested reader consumes its element up to
 * the matching end tag so the parent loop resumes after it.
 */
using dalnetix.Net.Util;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace dalnetix
{
    /// <summary>
    /// Reached only through _item. The host assigns the cb* properties, and content calls the
    /// lowercase methods. Any method whose callback has not been assigned silently does nothing, so
    /// calls made before host setup are lost and are not queued.
    /// </summary>
    public class CQuadEnvironment
    {
        /// <summary>
        /// Each callback delegate type has the same parameters as the wrapper method below that
        /// forwards to it.
        /// </summary>
        public delegate void DelegateRegisterTag(int _tagId, DelegateOnTagChanged _onTagChanged);
        public delegate void DelegateReleaseTag(int _tagId, DelegateOnTagChanged _onTagChanged);
        public delegate void DelegateWriteTagNum(int _tagId, double _numValue);
        public delegate void DelegateToggleTagNum(int _tagId, double _numValue);
        public delegate void DelegateWriteTagText(int _tagId, string _textValue);
        public delegate void DelegateCallSequenceCmd(int _seqId, int _cmd);
        public delegate void DelegateCallSceneCmd(int _scId, int _cmd);
        public delegate void DelegateOnTopAndClearPopups(IQuadContent _instance, int _pos);
        public delegate void DelegateOnTopEnqueue(IQuadContent _instance, int _priority, int _lease, int _pos);
        public delegate void DelegateArchivComplete();
        public delegate void DelegateArchivItemComplete(int _key, int[] _count, double[] _sum, double[] _min, double[] _max);
        public delegate void DelegateMsgArchivComplete(int _key, string[] _date, string[] _text);
        public delegate void DelegateCamArchivComplete(int _key, string[] _date, string[] _id);
        public delegate Uri DelegateBuildCamArchivPicUrl(int _archivKey, int _picKey);
        public delegate void DelegateNotification();
        public delegate void DelegateSendBroadcast(string _key, string _value);
        public delegate void DelegateUploadUserDef(int _id, byte[] _data);
        public delegate void DelegateShowRoomPanel(string _name);
        public delegate void DelegateGetArchiv(DateTime _start, int _blockSize, int _blockCount, int[] _keys, int[] _prec, DelegateArchivItemComplete _onItemComplete, DelegateArchivComplete _onComplete);
        public delegate void DelegateGetMsgArchiv(int _key, int _count, DelegateMsgArchivComplete _onMsgArchivComplete);
        public delegate void DelegateGetCamArchiv(int _key, DelegateCamArchivComplete _onCamArchivComplete);
        public delegate void DelegateOnSetSelectedRoom(int _deviceGroupID, string _title);

        public delegate void DelegateOnForegroundChanged(bool _isFront);
        public delegate void DelegateOnClearPopups();
        /// <summary>
        /// Each notification type keeps its own subscriber list. Only the room-selection list has
        /// an unregister method, so foreground and clear-popup subscribers stay listed for the
        /// lifetime of the instance.
        /// </summary>
        private List<DelegateOnForegroundChanged> foregroundChangeList = new List<DelegateOnForegroundChanged>();
        private List<DelegateOnClearPopups> clearPopupsList = new List<DelegateOnClearPopups>();
        private List<DelegateOnSetSelectedRoom> onSelectRoomEventList = new List<DelegateOnSetSelectedRoom>();

        /// <summary>
        /// Holds the last state passed to forgroundChanged. It starts as true, so a subscriber that
        /// registers before any report is told it is in front.
        /// </summary>
        bool isFront = true;

        /// <summary>
        /// _item fills this on first access, and afterwards every caller shares the same instance,
        /// callbacks and lists.
        /// </summary>
        private static CQuadEnvironment myItem;
        /// <summary>
        /// An explicit static constructor stops the runtime from marking the type beforefieldinit,
        /// so static initialization happens at first use.
        /// </summary>
        static CQuadEnvironment() { }
        public static CQuadEnvironment _item
        {
            get
            {
                if (myItem == null)
                { myItem = new CQuadEnvironment(); }
                return myItem;
            }
        }

        DelegateNotification _cbResetMyTouch;
        /// <summary>
        /// These callback properties can only be set. Assigning null, or never assigning, turns the
        /// matching wrapper method into a no-op. Assigning again replaces the previous callback
        /// instead of adding to it.
        /// </summary>
        public DelegateNotification cbResetMyTouchTimeout { set { _cbResetMyTouch = value; } }

        DelegateSendBroadcast _cbSendBroadcast;
        public DelegateSendBroadcast cbSendBroadcast { set { _cbSendBroadcast = value; } }
        DelegateUploadUserDef _cbUploadUserDef;
        public DelegateUploadUserDef cbUploadUserDef { set { _cbUploadUserDef = value; } }
        DelegateRegisterTag _cbRegisterTag;
        public DelegateRegisterTag cbRegisterTag { set { _cbRegisterTag = value; } }
        DelegateReleaseTag _cbReleaseTag;
        public DelegateReleaseTag cbReleaseTag { set { _cbReleaseTag = value; } }
        DelegateWriteTagNum _cbWriteTagNum;
        public DelegateWriteTagNum cbWriteTagNum { set { _cbWriteTagNum = value; } }
        DelegateCallSequenceCmd _cbCallSequenceCmd;
        public DelegateCallSequenceCmd cbCallSequenceCmd { set { _cbCallSequenceCmd = value; } }
        DelegateCallSceneCmd _cbCallSceneCmd;
        public DelegateCallSceneCmd cbCallSceneCmd { set { _cbCallSceneCmd = value; } }
        DelegateToggleTagNum _cbToggleTagNum;
        public DelegateToggleTagNum cbToggleTagNum { set { _cbToggleTagNum = value; } }
        DelegateWriteTagText _cbWriteTagText;
        public DelegateWriteTagText cbWriteTagText { set { _cbWriteTagText = value; } }
        DelegateGetArchiv _cbGetArchiv;
        public DelegateGetArchiv cbGetArchiv { set { _cbGetArchiv = value; } }
        DelegateGetMsgArchiv _cbGetMsgArchiv;
        public DelegateGetMsgArchiv cbGetMsgArchiv { set { _cbGetMsgArchiv = value; } }
        DelegateGetCamArchiv _cbGetCamArchiv;
        public DelegateGetCamArchiv cbGetCamArchiv { set { _cbGetCamArchiv = value; } }
        DelegateBuildCamArchivPicUrl _cbBuildCamArchivPicUrl;
        public DelegateBuildCamArchivPicUrl cbBuildCamArchivPicUrl { set { _cbBuildCamArchivPicUrl = value; } }
        DelegateOnTopAndClearPopups _cbOnTopAndClearPopups;
        public DelegateOnTopAndClearPopups cbOnTopAndClearPopups { set { _cbOnTopAndClearPopups = value; } }
        DelegateOnTopEnqueue _cbOnTopEnqueue;
        public DelegateOnTopEnqueue cbOnTopEnqueue { set { _cbOnTopEnqueue = value; } }
        DelegateShowRoomPanel _cbShowRoomPanel;
        public DelegateShowRoomPanel cbShowRoomPanel { set { _cbShowRoomPanel = value; } }

        /// <summary>
        /// Must be set before sendBroadcast or uploadUserDef runs with a callback installed,
        /// because both dispatch through this canvas's Dispatcher.
        /// </summary>
        Canvas _mainCanvas;
        public Canvas mainCanvas { get { return _mainCanvas; } set { _mainCanvas = value; } }
        Canvas _quadFullScaleCanvas;
        public Canvas quadFullScaleCanvas { get { return _quadFullScaleCanvas; } set { _quadFullScaleCanvas = value; } }
        Window _mainWindow;
        public Window mainWindow { get { return _mainWindow; } set { _mainWindow = value; } }

        string _systemId;
        public string systemId { get { return _systemId; } set { _systemId = value; } }

        /// <summary>
        /// Calls NetUtils on every read and caches nothing, so repeated reads repeat the lookup.
        /// </summary>
        public string macAddress
        {
            get
            {
                return NetUtils.RequestMACAddress();
            }
        }

        /// <summary>
        /// Both start at -1 until the host assigns them. Nothing in this class reads them; they are
        /// only stored for other code.
        /// </summary>
        double _scaleWidth = -1;
        double _scaleHeight = -1;

        public double scaleWidth
        {
            get { return _scaleWidth;}
            set { _scaleWidth = value; }
        }
        public double scaleHeight
        {
            get { return _scaleHeight; }
            set { _scaleHeight = value; }
        }

        /// <summary>
        /// Both default to 0 and are only stored here. Their meaning is decided by whoever reads
        /// them.
        /// </summary>
        int _scaleImage = 0;
        public int scaleImage
        {
            get { return _scaleImage; }
            set { _scaleImage = value; }
        }
        int _scaleCamera = 0;
        public int scaleCamera
        {
            get { return _scaleCamera; }
            set { _scaleCamera = value; }
        }

        string _currentUser;
        public string currentUser
        {
            get { return _currentUser; }
            set { _currentUser = value; }
        }

        int _screenMode;
        public int ScreenMode
        {
            get { return _screenMode; }
            set { _screenMode = value; }
        }

        clientType _clientType;
        public clientType ClientType
        {
            get { return _clientType; }
            set { _clientType = value; }
        }

        /// <summary>
        /// Runs the callback synchronously on the caller's thread, unlike the two dispatcher-based
        /// methods that follow.
        /// </summary>
        public void resetMyTouchTimeout()
        {
            if (_cbResetMyTouch != null)
            { _cbResetMyTouch(); }
        }

        /// <summary>
        /// Dispatcher.Invoke at Normal priority runs the callback on the thread that owns
        /// mainCanvas and blocks the caller until it finishes. It therefore requires mainCanvas
        /// whenever a broadcast callback is set.
        /// </summary>
        public void sendBroadcast(string _key, string _value)
        {
            if (_cbSendBroadcast != null)
            { _mainCanvas.Dispatcher.Invoke(DispatcherPriority.Normal, _cbSendBroadcast, _key, _value); }
        }

        /// <summary>
        /// Marshalled to the canvas thread in the same way as sendBroadcast. The byte array
        /// reference is handed on unchanged.
        /// </summary>
        public void uploadUserDef(int _id, byte[] _data)
        {
            if (_cbUploadUserDef != null)
            { _mainCanvas.Dispatcher.Invoke(DispatcherPriority.Normal, _cbUploadUserDef, _id, _data); }
        }

        /// <summary>
        /// Tag, sequence and scene calls run directly on the caller's thread with no dispatcher
        /// hop. Any marshalling needed is left to the host callback.
        /// </summary>
        public void registerTag(int _tagId, DelegateOnTagChanged _onTagChanged)
        {
            if (_cbRegisterTag != null)
            { _cbRegisterTag(_tagId, _onTagChanged); }
        }
        /// <summary>
        /// Forwards the same (_tagId, callback) pair shape that registerTag uses.
        /// </summary>
        public void releaseTag(int _tagId, DelegateOnTagChanged _onTagChanged)
        {
            if (_cbReleaseTag != null)
            { _cbReleaseTag(_tagId, _onTagChanged); }
        }
        public void writeTagNum(int _tagId, double _numValue)
        {
            if (_cbWriteTagNum != null)
            { _cbWriteTagNum(_tagId, _numValue); }
        }
        public void toggleTagNum(int _tagId, double _numValue)
        {
            if (_cbToggleTagNum != null)
            { _cbToggleTagNum(_tagId, _numValue); }
        }
        public void writeTagText(int _tagId, string _textValue)
        {
            if (_cbWriteTagText != null)
            { _cbWriteTagText(_tagId, _textValue); }
        }

        public void callSequenceCmd(int _seqId, int _cmd)
        {
            if (_cbCallSequenceCmd != null)
            { _cbCallSequenceCmd(_seqId, _cmd); }
        }
        public void callSceneCmd(int _scId, int _cmd)
        {
            if (_cbCallSceneCmd != null)
            { _cbCallSceneCmd(_scId, _cmd); }
        }

        /// <summary>
        /// Convenience overload that passes position 0.
        /// </summary>
        public void onTopAndClearPopups(IQuadContent _instance)
        {
            onTopAndClearPopups(_instance, 0);
        }

        /// <summary>
        /// The position value is passed through unchanged, and this class never interprets it.
        /// </summary>
        public void onTopAndClearPopups(IQuadContent _instance, int _pos)
        {
            if (_cbOnTopAndClearPopups != null)
            { _cbOnTopAndClearPopups(_instance, _pos); }
        }

        /// <summary>
        /// Convenience overload that passes position 0 with the given priority and lease.
        /// </summary>
        public void onTopEnqueue(IQuadContent _instance, int _priority, int _lease)
        {
            onTopEnqueue(_instance, _priority, _lease, 0);
        }

        /// <summary>
        /// Priority, lease and position are all forwarded untouched to the host's queue callback.
        /// </summary>
        public void onTopEnqueue(IQuadContent _instance, int _priority, int _lease, int _pos)
        {
            if (_cbOnTopEnqueue != null)
            { _cbOnTopEnqueue(_instance, _priority, _lease, _pos); }
        }


        public void selectRoomPanelByName(string _name)
        {
            if (_cbShowRoomPanel != null)
            { _cbShowRoomPanel(_name); }
        }

        /// <summary>
        /// Results come back only through _onItemComplete and _onComplete, which the host receives.
        /// If no host callback is set, neither is ever called, so a caller that waits for
        /// _onComplete would wait indefinitely.
        /// </summary>
        public void getArchiv(DateTime _start, int _blockSize, int _blockCount, int[] _keys, int[] _prec, DelegateArchivItemComplete _onItemComplete, DelegateArchivComplete _onComplete)
        {
            if (_cbGetArchiv != null)
            { _cbGetArchiv(_start, _blockSize, _blockCount, _keys, _prec, _onItemComplete, _onComplete); }
        }
        /// <summary>
        /// As with getArchiv, _onComplete is never called while no host callback is installed.
        /// </summary>
        public void getMsgArchiv(int _key, int _count, DelegateMsgArchivComplete _onComplete)
        {
            if (_cbGetMsgArchiv != null)
            { _cbGetMsgArchiv(_key, _count, _onComplete); }
        }

        /// <summary>
        /// The completion callback is the only result path, and it is skipped entirely when no host
        /// callback exists.
        /// </summary>
        public void getCamArchiv(int _key, DelegateCamArchivComplete _onComplete)
        {
            if (_cbGetCamArchiv != null)
            { _cbGetCamArchiv(_key, _onComplete); }
        }
        /// <summary>
        /// Returns null when no URL builder is installed, so callers must handle a null Uri before
        /// loading a picture.
        /// </summary>
        public Uri buildCamArchivPicUrl(int _archivKey, int _picKey)
        {
            if (_cbBuildCamArchivPicUrl != null)
            { return _cbBuildCamArchivPicUrl(_archivKey, _picKey); }
            else
            { return null; }
        }


        /// <summary>
        /// Adds the subscriber first and then calls it at once with the current isFront, so it
        /// starts in sync. If that first call throws, the exception is logged and the subscriber
        /// stays registered. Registering the same delegate twice adds it twice, and it is then
        /// called twice per change.
        /// </summary>
        public void registerForegroundChange(DelegateOnForegroundChanged _onForegroundChanged)
        {
            try
            {
                if (_onForegroundChanged != null)
                {
                    foregroundChangeList.Add(_onForegroundChanged);
                    _onForegroundChanged(isFront);
                }
            }
            catch (Exception ex) { CLog.logError(ex.ToString()); }
        }

        /// <summary>
        /// Unlike foreground registration, this method makes no immediate call. Duplicates are kept
        /// and each copy is invoked by clearPopups.
        /// </summary>
        public void registerClearPopups(DelegateOnClearPopups _onClearPopups)
        {
            try
            {
                if (_onClearPopups != null)
                {
                    clearPopupsList.Add(_onClearPopups);
                }

            }
            catch (Exception ex) { CLog.logError(ex.ToString()); }
        }

        /// <summary>
        /// Stores the new state before notifying, so subscribers registered later receive this
        /// value. Each subscriber runs inside its own empty catch, so one failing subscriber
        /// neither stops the others nor gets logged.
        /// </summary>
        public void forgroundChanged(bool _isFront) 
        {
            isFront = _isFront;
            foreach (DelegateOnForegroundChanged dele in foregroundChangeList)
            {
                try
                {
                    dele(isFront);
                }
                catch { }
            }
        }

        /// <summary>
        /// Calls every subscriber in registration order. Exceptions are swallowed per subscriber,
        /// the same way forgroundChanged handles them.
        /// </summary>
        public void clearPopups()
        {
            foreach (DelegateOnClearPopups dele in clearPopupsList)
            {
                try
                {
                    dele();
                }
                catch { }
            }
        }

        /// <summary>
        /// Does not store the room, so a subscriber that registers later is not told the current
        /// selection, unlike foreground registration.
        /// </summary>
        public void selectedRoomChanged(int _deviceGroupID, string _title)
        {
            foreach (DelegateOnSetSelectedRoom dele in onSelectRoomEventList)
            {
                try
                {
                    dele(_deviceGroupID, _title);
                }
                catch { }
            }
        }

        // Selection
        public void registerChangeSelectedRoom(DelegateOnSetSelectedRoom _onSetSelectedRoom)
        {
            try
            {
                if (_onSetSelectedRoom != null)
                {
                    onSelectRoomEventList.Add(_onSetSelectedRoom);
                }
            }
            catch (Exception ex) { CLog.logError(ex.ToString()); }
        }

        /// <summary>
        /// List.Remove removes only the first equal entry. Delegates compare equal by target and
        /// method, so a newly created delegate for the same method on the same object still matches
        /// a registered one.
        /// </summary>
        public void unregisterChangeSelectedRoom(DelegateOnSetSelectedRoom _onSetSelectedRoom)
        {
            try
            {
                if (_onSetSelectedRoom != null)
                {
                    onSelectRoomEventList.Remove(_onSetSelectedRoom);
                }
            }
            catch (Exception ex) { CLog.logError(ex.ToString()); }
        }

        /// <summary>
        /// Declared inside the class, so code outside refers to it as
        /// CQuadEnvironment.DelegateOnTagChanged.
        /// </summary>
        public delegate void DelegateOnTagChanged(int _tagId, double _numValue, string _textValue);
    }

    /// <summary>
    /// Layout of the horizontal separator line inside a list header, filled from a line_hor
    /// element.
    /// </summary>
    class CListeLineData
    {
        internal int myLeft;
        internal int myTop;
        internal int myWidth;
        internal int myHeight;
        internal int myOffset;
        internal int myCount;

        internal string myIcoBgName = "";

        /// <summary>
        /// The six numeric attributes are required, and int.Parse throws if any is missing or
        /// non-numeric. A missing ico_bg attribute replaces the "" default with null. Only
        /// attributes are read and the reader is not advanced, so the parent loop continues from
        /// this element.
        /// </summary>
        internal void onDesignData(System.Xml.XmlReader _xml)
        {
            myTop = int.Parse(_xml.GetAttribute("top"));
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));
            myOffset = int.Parse(_xml.GetAttribute("offset"));
            myCount = int.Parse(_xml.GetAttribute("count"));
            myIcoBgName = _xml.GetAttribute("ico_bg");
        }
    }

    /// <summary>
    /// Style for one text column of a row. Both colours default to white (255, 255, 255) and both
    /// widths default to 0 when the attributes are absent.
    /// </summary>
    class CListeRowDataText
    {
        internal System.Windows.Media.Color txtColorActive = System.Windows.Media.Color.FromRgb(255, 255, 255);
        internal System.Windows.Media.Color txtColorInactive = System.Windows.Media.Color.FromRgb(255, 255, 255);
        internal CTextData txtData;
        internal int txtWidthShort;
        internal int txtWidthLong;

        /// <summary>
        /// All four attributes are optional and keep their defaults when missing. The "width"
        /// attribute sets txtWidthLong. txtData is built from the same reader after the attributes
        /// have been read.
        /// </summary>
        internal void onDesignData(System.Xml.XmlReader _xml)
        {
            String _val = _xml.GetAttribute("color");
            if (_val != null)
            { txtColorActive = CTools.String2Color(_val); }

            _val = _xml.GetAttribute("color_inactive");
            if (_val != null)
            { txtColorInactive = CTools.String2Color(_val); }

            _val = _xml.GetAttribute("width_short");
            if (_val != null)
            { txtWidthShort = int.Parse(_val); }

            _val = _xml.GetAttribute("width");
            if (_val != null)
            { txtWidthLong = int.Parse(_val); }

            txtData = new CTextData(_xml);
        }

        /// <summary>
        /// Only the short variant overrides the width. For example, with width_short="120" and
        /// width="300", createText(true) sets _width to 120, while createText(false) keeps whatever
        /// width CText takes from txtData, because txtWidthLong is not applied here. This requires
        /// onDesignData to have run first, since that is the only place txtData is set.
        /// </summary>
        internal CText createText(bool _short)
        {
            CText _text = new CText(txtData);

            if (_short)
            {
                _text._width = txtWidthShort;
            }
            return _text;
        }

    }

    /// <summary>
    /// Row layout, with up to two text columns and a status icon. Any child that is absent leaves
    /// its field null.
    /// </summary>
    class CListeRowData
    {
        internal int myLeft;
        internal int myTop;
        internal int myWidth;
        internal int myHeight;
        internal int myOffset;
        internal int myCount;

        internal string myIconDownName = "";

        internal CListeRowDataText myText1Data;
        internal CListeRowDataText myText2Data;
        internal CIconVectorData myIconStatusData;



        /// <summary>
        /// The six numeric attributes are required, and ico_down becomes null if absent. For a
        /// non-empty element the loop reads children until &lt;/row&gt;. For example, &lt;row
        /// ...&gt;&lt;txt_1 .../&gt;&lt;ico_status .../&gt;&lt;/row&gt; sets myText1Data and
        /// myIconStatusData and leaves myText2Data null. Unknown child names are skipped, and a
        /// repeated txt_1 replaces the earlier one.
        /// </summary>
        internal void onDesignData(System.Xml.XmlReader _xml)
        {
            myTop = int.Parse(_xml.GetAttribute("top"));
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));
            myOffset = int.Parse(_xml.GetAttribute("offset"));
            myCount = int.Parse(_xml.GetAttribute("count"));
            myIconDownName = _xml.GetAttribute("ico_down");

            // For a self-closing <row/> nothing more is read, and the reader stays on the element
            // for the parent loop.
            if (!_xml.IsEmptyElement)
            {
                while (_xml.Read())
                {
                    if (_xml.NodeType == System.Xml.XmlNodeType.EndElement)
                    {
                        if (_xml.Name == "row")
                        { return; }
                    }

                    if (_xml.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "txt_1":
                                myText1Data = new CListeRowDataText();
                                myText1Data.onDesignData(_xml);
                                break;
                            case "txt_2":
                                myText2Data = new CListeRowDataText();
                                myText2Data.onDesignData(_xml);
                                break;
                            case "ico_status":
                                myIconStatusData = new CIconVectorData(_xml);
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plain holder for one list entry's texts and icon name. Nothing in this code fills or reads
    /// these fields.
    /// </summary>
    public class CListeDataItem
    {
        public string myText1;
        public string myText2;
        public string myIcon;

    }
    /// <summary>
    /// One header variant, containing a row layout, a separator line and a scroll bar. The same
    /// class serves four differently named elements, so it stops at the end tag of whichever
    /// element it was called on.
    /// </summary>
    class CQuadListeHeader
    {
        internal CListeRowData rowData;
        internal CListeLineData lineData;
        internal CPanelScrollData dataScrollBar;

        internal void onDesignData(System.Xml.XmlReader _xml)
        {
            // The name must be captured before the first Read, because Name then follows the
            // reader to child nodes.
            string _endName = _xml.Name;

            if (!_xml.IsEmptyElement)
            {
                while (_xml.Read())
                {
                    if (_xml.NodeType == System.Xml.XmlNodeType.EndElement)
                    {
                        if (_xml.Name == _endName)
                        { return; }
                    }

                    if (_xml.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "row":
                                rowData = new CListeRowData();
                                rowData.onDesignData(_xml);
                                break;
                            case "line_hor":
                                lineData = new CListeLineData();
                                lineData.onDesignData(_xml);
                                break;
                            case "scroll":
                                dataScrollBar = new CPanelScrollData(_xml);
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Full design of a list screen: four header variants and seven navigation buttons. Any element
    /// missing from the XML leaves its field null, so users must check before use.
    /// </summary>
    class CQuadListeData
    {
        internal CQuadListeHeader dataHeaderFullSingle;
        internal CQuadListeHeader dataHeaderFullDouble;
        internal CQuadListeHeader dataHeaderSubSingle;
        internal CQuadListeHeader dataHeaderSubDouble;

        internal CButtonData dataBtnBack;
        internal CButtonData dataBtnPrevPage;
        internal CButtonData dataBtnNextPage;

        internal CButtonData dataBtnPrevLine;
        internal CButtonData dataBtnNextLine;

        internal CButtonData dataBtnTreeTop;
        internal CButtonData dataBtnTreeBack;


        /// <summary>
        /// The reader must be positioned on the container element. For example, in
        /// &lt;list&gt;&lt;header_full_single&gt;&lt;row ...&gt;...&lt;/row&gt;&lt;scroll
        /// .../&gt;&lt;/header_full_single&gt;&lt;btn_back .../&gt;&lt;/list&gt;, the header
        /// consumes the row through &lt;/row&gt;, then scroll, and returns at
        /// &lt;/header_full_single&gt;. This loop then handles btn_back and returns at
        /// &lt;/list&gt;, or stops when Read reaches the end of input.
        /// </summary>
        internal void onDesignData(System.Xml.XmlReader _xml)
        {            
            if (!_xml.IsEmptyElement)
            {
                string _endName = _xml.Name;

                while (_xml.Read())
                {
                    if (_xml.NodeType == System.Xml.XmlNodeType.EndElement)
                    {
                        if (_xml.Name == _endName)
                        { return; }
                    }

                    if (_xml.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        // Names not listed are ignored, but their child elements are still visited
                        // by this loop, so a known name nested inside an unknown element is still
                        // picked up.
                        switch (_xml.Name)
                        {
                            case "header_full_single":
                                dataHeaderFullSingle = new CQuadListeHeader();
                                dataHeaderFullSingle.onDesignData(_xml);
                                break;
                            case "header_full_double":
                                dataHeaderFullDouble = new CQuadListeHeader();
                                dataHeaderFullDouble.onDesignData(_xml);
                                break;
                            case "header_sub_single":
                                dataHeaderSubSingle = new CQuadListeHeader();
                                dataHeaderSubSingle.onDesignData(_xml);
                                break;
                            case "header_sub_double":
                                dataHeaderSubDouble = new CQuadListeHeader();
                                dataHeaderSubDouble.onDesignData(_xml);
                                break;
                                

                            case "btn_back":
                                dataBtnBack = new CButtonData(_xml);
                                break;
                            case "btn_prev_page":
                                dataBtnPrevPage = new CButtonData(_xml);
                                break;
                            case "btn_next_page":
                                dataBtnNextPage = new CButtonData(_xml);
                                break;
                            case "btn_prev_line":
                                dataBtnPrevLine = new CButtonData(_xml);
                                break;
                            case "btn_next_line":
                                dataBtnNextLine = new CButtonData(_xml);
                                break;
                            case "btn_tree_top":
                                dataBtnTreeTop = new CButtonData(_xml);
                                break;
                            case "btn_tree_back":
                                dataBtnTreeBack = new CButtonData(_xml);
                                break;
                        }
                    }
                }
            }
        }
    }
}
