// Fenster des Transferprogramms: zeigt das Protokoll und führt den Transfer in der Reihenfolge aus, die die Daten verlangen.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Quadconverter.OutputFiles;

namespace Quadconverter
{
    class Form1 : Form
    {
        /// <summary>
        /// Set by the constructor so code outside the window can reach it, e.g. for writeStr; the
        /// last window constructed wins.
        /// </summary>
        public static Form1 form;

        private ListBox lbLog;

        public Form1()
        {
            form = this;
            this.Text = "Quadtransfer " + CConfig.Version;
            this.Size = new Size(700, 400);
            this.lbLog = new ListBox();
            this.lbLog.Dock = DockStyle.Fill;
            this.lbLog.DrawMode = DrawMode.OwnerDrawFixed;
            this.lbLog.ItemHeight = this.lbLog.Font.Height + 2; // Zeilen so hoch wie die Schrift; Mono zeichnet sie 2 px unter der Oberkante
            this.lbLog.DrawItem += lbLog_DrawItem;
            this.Controls.Add(this.lbLog);
        }

        /// <summary>
        /// Schreibt eine Protokollzeile ins Fenster (0 Info, 1 Warnung, 2 Fehler); aus jedem Thread.
        /// </summary>
        public void writeStr(string _msg, int _type)
        {
            // Calls from other threads are re-posted to the UI thread with BeginInvoke, so they
            // return before the line appears but keep their order; BeginInvoke also throws
            // InvalidOperationException while no handle exists yet.
            if (this.InvokeRequired || !this.IsHandleCreated)
            {
                try { this.BeginInvoke(new Action<string, int>(writeStr), _msg, _type); }
                catch (InvalidOperationException) { } // Fenster schon geschlossen: die Zeile steht nur noch in den Logdateien
                return;
            }
            // lbLog_DrawItem expects exactly this pair of message and type.
            this.lbLog.Items.Add(new object[] { _msg, _type });
            // Scrolls so the newest line is visible.
            this.lbLog.TopIndex = this.lbLog.Items.Count - 1;
        }

        private void lbLog_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when an empty list box is drawn.
            if (e.Index < 0)
                return;
            object[] item = (object[])this.lbLog.Items[e.Index];
            // Types other than 1 and 2 are drawn in the normal colour, like info.
            Color color = (int)item[1] == 2 ? Color.Red : ((int)item[1] == 1 ? Color.DarkOrange : e.ForeColor);
            e.DrawBackground();
            TextRenderer.DrawText(e.Graphics, (string)item[0], e.Font, e.Bounds, color, TextFormatFlags.Left);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The configuration is read on the UI thread before the transfer starts; a null
            // CLog.experteList afterwards leads to the usage message and no transfer.
            CConfig.readConfigData("");
            if (CLog.experteList == null)
            {
                MessageBox.Show("Quadtransfer <version> <mode> <project file> [quad folder] [logs folder]", this.Text);
                this.Close();
                return;
            }
            // The transfer runs on its own thread so the window stays responsive and shows the
            // log; it is a foreground thread, so the process keeps running until the transfer ends
            // even if the window was closed.
            new Thread(() =>
            {
                transfer();
                // After the transfer the window closes itself on the UI thread.
                try { this.BeginInvoke(new Action(this.Close)); }
                catch (InvalidOperationException) { } // vom Benutzer schon geschlossen
            }).Start();
        }

        /// <summary>
        /// Der Transfer: Projekt lesen, IDs übersetzen, Client-, Plug-in- und Systemdateien schreiben, Status.
        /// </summary>
        private static void transfer()
        {
            try
            {
                // The language code is set before anything is read.
                CTranslate._langCode = CConfig.LanguageCode;
                CReader.read();

                // The steps pass data through static members such as CReader.rootFloors and
                // CConvert.KOsToUsergroups, so each step's input must be filled by the time it
                // runs.
                CConvert.getKOs(CReader.rootFloors);
                CConvert.translateInternalToExternalArchives();
                CConvert.translateInternalToExternalMsgs();
                CConvert.translateInternalToExternalCamArchs();
                CConvert.translateInternalToExternalScenes();
                CConvert.translateInternalToExternalSequences();

                CPlugins.readPluginsKO();
                CPlugins.copyPluginsContent();

                CClient.write_project_xml(CReader.rootFloors);
                CClient.mergeClientIcons(CReader.templates);
                CClient.write_client_design_xml(CReader.designs);
                CClient.write_client_language_xml(CReader.templates);
                CClient.mergeClientTemplates(CReader.templates);
                CClient.write_quad_plugin_xml();

                CSystem.write_user_ko(CConvert.KOsToUsergroups);
                CSystem.write_trans_ko(CConvert.KOsToUsergroups);
                CSystem.write_user_arch(CPlugins.archivesToUsergrps);
                CSystem.write_trans_arch(CPlugins.archivesToUsergrps);
                CSystem.write_user_msg(CPlugins.msgsToUsergrps);
                CSystem.write_trans_msg(CPlugins.msgsToUsergrps);
                CSystem.write_user_camarch(CPlugins.camArchsToUsergrps);
                CSystem.write_trans_camarch(CPlugins.camArchsToUsergrps);
                CSystem.write_user_scenes(CConvert.ScenesToUsergroups);
                CSystem.write_trans_scene(CConvert.ScenesToUsergroups);
                CSystem.write_user_sequences(CConvert.SequencesToUsergroups);
                CSystem.write_trans_sequence(CConvert.SequencesToUsergroups);
                CSystem.write_user_stamm(CReader.users);
                CSystem.write_index_var(CReader.users);
                CSystem.write_user_uhr();

                CTimer.write_timer_txt();
                CSystem.write_index_fix(CReader.users);
            }
            catch (Exception e)
            {
                // Any exception stops the remaining steps and is logged as fatal with its full
                // text and stack.
                CLog.logError(e.ToString(), CLog.Errortype.fatal, "kfexc", CLog.Itemtype.none, 0);
            }
            finally
            {
                // The status is written in finally, after success and after a fatal error alike.
                CProject.writeStatus();
            }
        }
    }
}
