// Example of the Quad client's part: a WPF window that hosts the quad plug-ins audio player, audio archive and diagram.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;
using dalnetix;
using hs_client_quad_audio;
using hs_client_quad_diagramm;

namespace QuadHost
{
    /// <summary>
    /// Wires a CQuadEnvironment to one window and three plug-ins, and stands in for the server with
    /// computed tag and archive values.
    /// </summary>
    public static class CQuadHost
    {
        /// <summary>
        /// The started plug-ins, in start order. Broadcasts and shutdown go to each of them.
        /// </summary>
        private static readonly List<IQuadContent> plugins = new List<IQuadContent>();
        /// <summary>
        /// One delegate per tag id. Several registrations for the same id are combined, so every
        /// listener is called.
        /// </summary>
        private static readonly Dictionary<int, CQuadEnvironment.DelegateOnTagChanged> tags = new Dictionary<int, CQuadEnvironment.DelegateOnTagChanged>();

        /// <summary> QuadHost.exe [music folder] — runs on Windows (WPF). </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // 1230 wide fits three 400-wide quads at lefts 0, 410 and 820, with 10 to spare.
            Canvas main = new Canvas { Width = 1230, Height = 320, Background = System.Windows.Media.Brushes.Black };
            Window window = new Window { Title = "Quad host", Content = main, SizeToContent = SizeToContent.WidthAndHeight };

            // host environment: main canvas, callbacks, log, icons, fonts, widget defaults, texts
            CQuadEnvironment env = CQuadEnvironment._item;
            env.mainCanvas = main;
            env.mainWindow = window;
            // A broadcast reaches every started plug-in, including the one that sent it.
            env.cbSendBroadcast = (key, value) => { foreach (IQuadContent p in plugins) p.onBroadcast(key, value); };
            env.cbRegisterTag = (id, onChanged) => tags[id] = tags.ContainsKey(id) ? tags[id] + onChanged : onChanged;
            // Archive requests are answered later through the dispatcher, not inside the call. The
            // precision argument is not used.
            env.cbGetArchiv = (start, blockSize, blockCount, keys, prec, onItem, onDone) =>
                main.Dispatcher.BeginInvoke(new Action(() => answerArchiv(start, blockSize, blockCount, keys, onItem, onDone)));
            CLog.init(Path.Combine(dir, "quad_err.log"), Path.Combine(dir, "quad_info.log"));
            CIconVector.init();
            CIconVector.addArchiv(Path.Combine(dir, "quad_icons.zip"));
            // Only the fonts, liste and sub_control elements of host_design.xml are passed on,
            // each as soon as the reader reaches it.
            using (XmlReader xml = XmlReader.Create(Path.Combine(dir, "host_design.xml")))
            {
                while (xml.Read())
                {
                    if (xml.NodeType != XmlNodeType.Element) continue;
                    if (xml.Name == "fonts") CFonts.onDesignData(xml);
                    else if (xml.Name == "liste") CQuadListe.loadListeDataDefault(xml);
                    else if (xml.Name == "sub_control") CQuadSubControl.loadDefaultData(xml);
                }
            }
            // Client texts are loaded in German.
            CTranslate.load(Path.Combine(dir, "client_language.xml"), "de");

            // the plug-ins, in the order the data needs: player before archive, design before project data
            string music = args.Length > 0 ? args[0] : Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            CQuadAudioPlayer player = new CQuadAudioPlayer();
            CQuadAudioArchiv archiv = new CQuadAudioArchiv();
            CQuadDiagramm diagramm = new CQuadDiagramm();
            // Each plug-in gets its design, then its project data, and the left position of its
            // quad.
            start(main, player, 1, "Audio", "audio_player_design.xml", System.Text.Encoding.UTF8.GetBytes("<plugin titel=\"Audio\" id=\"1\"/>"), 0);
            // The music path is escaped because it is placed inside an XML attribute.
            start(main, archiv, 2, "Music", "audio_archiv_design.xml",
                System.Text.Encoding.UTF8.GetBytes("<plugin><music path=\"" + System.Security.SecurityElement.Escape(music) + "\"/></plugin>"), 410);
            start(main, diagramm, 3, "Temperature", "diagramm_design.xml", File.ReadAllBytes(Path.Combine(dir, "diagramm_project.xml")), 820);

            // live tag values for the diagram's pointer
            DispatcherTimer tagTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            // Every 2 seconds, each registered tag gets 20 + 5·sin(second/10 + id), rounded to one
            // decimal. For example, at second 0 for tag 3, sin(3) is about 0.141, which gives
            // 20.7.
            tagTimer.Tick += (s, e) =>
            {
                foreach (KeyValuePair<int, CQuadEnvironment.DelegateOnTagChanged> tag in tags)
                {
                    double value = Math.Round(20 + 5 * Math.Sin(DateTime.Now.Second / 10.0 + tag.Key), 1);
                    tag.Value(tag.Key, value, value.ToString());
                }
            };
            tagTimer.Start();

            // On close, each plug-in is cleared first and then halted.
            window.Closed += (s, e) =>
            {
                foreach (IQuadContent p in plugins) { p.clear(); p.onHaltPlugin(); }
            };
            // Blocks until the application shuts down, which by default happens when this window
            // closes.
            new Application().Run(window);
        }

        /// <summary>
        /// Feeds a plug-in in a fixed order: init, design data, project data and empty user data.
        /// It then runs the plug-in in its own 400×300 canvas at top 10, shows it, and only then
        /// adds it to plugins.
        /// </summary>
        private static void start(Canvas _main, IQuadContent _plugin, int _id, string _title, string _design, byte[] _project, int _left)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            _plugin.init(_id, _title);
            _plugin.onDesignData(File.ReadAllBytes(Path.Combine(dir, _design)));
            _plugin.onProjectData(_project);
            _plugin.onUserDefData(new byte[0]);
            Canvas quad = new Canvas { Width = 400, Height = 300 };
            Canvas.SetLeft(quad, _left);
            Canvas.SetTop(quad, 10);
            _main.Children.Add(quad);
            _plugin.run(quad);
            _plugin.show(0);
            plugins.Add(_plugin);
        }

        /// <summary> One answer per key: a computed series of blockCount blocks, then the end. </summary>
        private static void answerArchiv(DateTime _start, int _blockSize, int _blockCount, int[] _keys,
            CQuadEnvironment.DelegateArchivItemComplete _onItem, CQuadEnvironment.DelegateArchivComplete _onDone)
        {
            foreach (int key in _keys)
            {
                // One sample per block, so every count is 1, and min and max lie 1 below and above
                // the value.
                int[] count = new int[_blockCount];
                double[] sum = new double[_blockCount], min = new double[_blockCount], max = new double[_blockCount];
                for (int i = 0; i < _blockCount; i++)
                {
                    // The time of block i, in hours since DateTime's zero point, is shifted by the
                    // key and divided by 4, so values stay between 15 and 25 and each key follows
                    // its own phase.
                    double value = 20 + 5 * Math.Sin(((double)_start.AddMinutes(i * _blockSize).Ticks / TimeSpan.TicksPerHour + key) / 4.0);
                    count[i] = 1;
                    sum[i] = value;
                    min[i] = value - 1;
                    max[i] = value + 1;
                }
                // One callback per requested key with all of its blocks; the completion callback
                // follows after the last key.
                _onItem(key, count, sum, min, max);
            }
            _onDone();
        }
    }
}
