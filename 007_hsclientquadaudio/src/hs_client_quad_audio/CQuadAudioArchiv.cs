/*
 * Shows the audio archive as a scrollable list on a canvas and turns list clicks into navigation
 * or playback through CAudioNavigation. onProjectData supplies the root folder and onDesignData
 * the action-button layout. Both have to arrive before run, which starts navigation at that root,
 * and before show, which builds the list. Line codes -1 and -2 go back one level or to the root;
 * any other line enters a folder or plays a file, and every navigation change returns through
 * onArchivChanged to refill the list.
 */
using System;
using System.Windows.Controls;
using System.Xml;
using System.IO;

using dalnetix;

namespace hs_client_quad_audio
{
    public class CQuadAudioArchiv : IQuadContent
    {
        private CButtonData dataBtnAction = null;
        private CQuadListe listeFull = null;
        private string myTitel;
        private int myId;
        /// <summary>
        /// Root folder taken from the project data. It stays null when no music element was read,
        /// and run then loads nothing.
        /// </summary>
        String baseUri;
        CAudioNavigation audioNav;
        private Canvas myDisplay = null;

        public CQuadAudioArchiv()
        {
            audioNav = CAudioNavigation.create();
        }

        public void init(int _id, string _titel)
        {
            myId = _id;
            myTitel = _titel;
        }
        public int _id { get { return myId; } set { myId = value; } }
        public string _title { get { return myTitel; } set { myTitel = value; } }

        public void onAbortAction() { }
        public void onHaltPlugin() { }
        public void onSetConfigState(bool _state) { }
        public void onProjectData(byte[] _data) {
            // Reads the elements inside the root element until its end tag. Only music elements
            // count, and a later one overrides an earlier path.
            XmlReader reader = XmlReader.Create(new MemoryStream(_data));
            reader.MoveToContent();
            if (!reader.IsEmptyElement)
            {
                String startName = reader.Name;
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
                            case "music":
                                this.baseUri = reader.GetAttribute("path");
                                break;
                        }
                    }
                }
            }
        }
        public void onUserDefData(byte[] _data) { }

        public void onBroadcast(string _msg, string _value)
        { }

        /// <summary>
        /// Uses the same scan as onProjectData; the last action_btn element supplies the button
        /// design.
        /// </summary>
        public void onDesignData(byte[] _data) {
            XmlReader reader = XmlReader.Create(new MemoryStream(_data));
            reader.MoveToContent();
            if (!reader.IsEmptyElement)
            {
                String startName = reader.Name;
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
                            case "action_btn":
                                this.dataBtnAction = new CButtonData(reader);
                                break;
                        }
                    }
                }
            }
        }

        public void run(Canvas _display)
        {
            myDisplay = _display;
            audioNav.run(baseUri);
        }
        /// <summary>
        /// Builds a new list on each call. getArchivList(true) reloads the root if no folder is
        /// loaded, and the last argument is true whenever the view is below the root.
        /// </summary>
        public void show(int _pos) 
        {
            try
            {
                this.listeFull = new CQuadListe();
                this.listeFull.show(myDisplay, true, this.dataBtnAction, true, false);
                this.listeFull.setDataList(audioNav.getArchivList(true),
                    audioNav.getTopPos(),
                    this.onLineClickCallback,
                    this.onActionClickCallback,
                    (audioNav.getArchivLevel() > 0));
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
        public void clear()
        {
            if (this.listeFull != null)
            {
                this.listeFull.clear(myDisplay);
                this.listeFull = null;
            }
        }

        public void onDataChanged(int _type, int _key)
        { }

        /// <summary>
        /// Negative line numbers are the back and top codes, so only real rows start playback.
        /// </summary>
        public void onActionClickCallback(int _topLine, int _clickLine)
        {
            if (_clickLine >= 0)
            {
                audioNav.playLocal(_clickLine);
            }
        }

        /// <summary>
        /// Saving _topLine before selectPos keeps the parent list's scroll offset, which goBack
        /// restores later.
        /// </summary>
        public void onLineClickCallback(int _topLine, int _clickLine)
        {
            if (_clickLine == -1)
            {
                audioNav.goBack(onArchivChanged);
            }
            else if (_clickLine == -2)
            {
                audioNav.goTop(onArchivChanged);
            }
            else
            {
                bool isDir = audioNav.getLineIsDir(_clickLine);
                if (isDir)
                {
                    audioNav.setTopPos(_topLine);
                    audioNav.selectPos(_clickLine, onArchivChanged);
                }
                else
                {
                    audioNav.playLocal(_clickLine);
                }
            }
        }

        /// <summary>
        /// Passes false so nothing is reloaded here, because the navigation has already replaced
        /// its current list.
        /// </summary>
        public void onArchivChanged()
        {
            this.listeFull.setDataList(audioNav.getArchivList(false),
                audioNav.getTopPos(),
                this.onLineClickCallback,
                this.onActionClickCallback,
                (audioNav.getArchivLevel() > 0));
        }
        

    }
}
