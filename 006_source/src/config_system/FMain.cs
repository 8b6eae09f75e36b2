using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using de.welvavia.config_lib;

namespace de.welvavia.config_system
{
    /// <summary> Zentrales Programm-Fenster. </summary>
    public partial class FMain : Form
    {
        /// <summary> Panel-ID der Wurzel. </summary>
        private const int PANEL_ROOT = 0;
        /// <summary> Panel-ID der PlugIns. </summary>
        private const int PANEL_PLUGINS = 1;
        /// <summary> Panel-ID der Device-Templates. </summary>
        private const int PANEL_TEMPLATES = 2;
        /// <summary> Panel-ID der Menü-Images. </summary>
        private const int PANEL_MENUIMGS = 3;

        /// <summary> Initialisiert eine neue Instanz der <see cref="FMain"/> Klasse. </summary>
        public FMain()
        {
            // Translation works on the designer controls, so it runs after InitializeComponent.
            this.InitializeComponent();
            // Übersetzungen laden und Fenster-Texte im Hauptfenster übersetzen.
            CTranslate.Lng.TranslateForm(this, "system");
            // The version is appended after TranslateForm so the translated title still carries
            // it.
            this.Text = this.Text + " " + Program.ProjectInfo.Version;
            // The tree and the start panel come first. Init then loads the managers and fills the
            // three lists.
            this.InitTree();
            this.Init();
        }

        /// <summary> Initialisiert den Baum. </summary>
        public void InitTree()
        {
            // Each node's Tag holds its panel id, which tvMain_AfterSelect reads back.
            TreeNode node1 = new TreeNode(CTranslate.Lng.Translate("#system.root"));
            node1.Tag = PANEL_ROOT;
            TreeNode node2, node3;
            node2 = node1.Nodes.Add(CTranslate.Lng.Translate("#system.plugintpl"));
            node2.Tag = PANEL_PLUGINS;
            node3 = node1.Nodes.Add(CTranslate.Lng.Translate("#system.devicetpl"));
            node3.Tag = PANEL_TEMPLATES;
            TreeNode node4 = node1.Nodes.Add(CTranslate.Lng.Translate("#system.menuimg"));
            node4.Tag = PANEL_MENUIMGS;
            node1.Expand();
            this.tvMain.Nodes.Add(node1);

            // SystemStartNode picks the first node shown: HST shows templates, HSP plug-ins and
            // HSM menu images. Any other value selects the root.
            switch (CConfig.SystemStartNode)
            {
                case "HST":
                    this.tvMain.SelectedNode = node3;
                    break;
                case "HSP":
                    this.tvMain.SelectedNode = node2;
                    break;
                case "HSM":
                    this.tvMain.SelectedNode = node4;
                    break;
                default:
                    this.tvMain.SelectedNode = node1;
                    break;
            }
        }

        /// <summary> Startet die Initialisierung. </summary>
        public void Init()
        {
            // PlugIns
            CPlugInManager.PlugIns.Init(CConfig.PluginPath, EPlugInType.PlugIn);
            // Templates
            CPlugInManager.Templates.Init(CConfig.TemplatePath, EPlugInType.Template);
            // Menü-Images
            CPlugInManager.MenuImages.Init(CConfig.ClientPath, EPlugInType.MenuImage);
            // Each manager is initialised from its own folder before its list is filled from its
            // Items. BeginUpdate suspends redrawing while a list is refilled, and the finally
            // block makes sure EndUpdate runs even if adding a row throws.
            this.lvPlugins.BeginUpdate();
            try
            {
                // Clearing first means Init can run again without producing duplicate rows.
                this.lvPlugins.Items.Clear();
                for (int index = 0; index < CPlugInManager.PlugIns.Items.Count; index++)
                {
                    CBasePlugIn item = CPlugInManager.PlugIns.Items[index];
                    this.AddPlugin(this.lvPlugins, item);
                }
            }
            finally
            {
                this.lvPlugins.EndUpdate();
            }
            this.lvTpl.BeginUpdate();
            try
            {
                this.lvTpl.Items.Clear();
                for (int index = 0; index < CPlugInManager.Templates.Items.Count; index++)
                {
                    CBasePlugIn item = CPlugInManager.Templates.Items[index];
                    this.AddPlugin(this.lvTpl, item);
                }
            }
            finally
            {
                this.lvTpl.EndUpdate();
            }
            this.lvImages.BeginUpdate();
            try
            {
                this.lvImages.Items.Clear();
                for (int index = 0; index < CPlugInManager.MenuImages.Items.Count; index++)
                {
                    CBasePlugIn item = CPlugInManager.MenuImages.Items[index];
                    this.AddPlugin(this.lvImages, item);
                }
            }
            finally
            {
                this.lvImages.EndUpdate();
            }
        }

        /// <summary> Tree-Event-Handler. </summary>
        /// <param name="sender"> Quelle des Events. </param>
        /// <param name="args"> Ereignisparameter. </param>
        private void tvMain_AfterSelect(object sender, TreeViewEventArgs args)
        {
            // A node without a Tag falls back to the root panel.
            int id = 0;
            if (args.Node != null && args.Node.Tag != null)
                id = (int)args.Node.Tag;
            this.ShowPanel(id);
        }

        /// <summary> Fügt einen PlugIn-Eintrag in die jeweilige Übersichtstabelle ein. </summary>
        /// <param name="sender"> Sender, z.B. PlugIn-Tabelle. </param>
        /// <param name="plugin"> PlugIn-Meta-Daten. </param>
        private void AddPlugin(ListView sender, CBasePlugIn plugin)
        {
            // The column order (name, version, manufacturer, contact, internal id) must match the
            // sub-item indexes RefreshPlugin writes. Tag keeps the plug-in so RemovePlugin and
            // RefreshPlugin can find it again.
            ListViewItem li = sender.Items.Add(plugin.Name);
            li.SubItems.Add(plugin.Version);
            li.SubItems.Add(plugin.Manufacturer);
            li.SubItems.Add(plugin.Contact);
            li.SubItems.Add(plugin.InternalID);
            li.Tag = plugin;
        }

        /// <summary> Aktuallisiert den Zeileneintrag des übergebenen PlugIns in der jeweiligen Übersichtstabelle. </summary>
        /// <param name="plugin"> PlugIn, dessen Zeile aktualisiert werden soll. </param>
        private void RefreshPlugin(ListView sender, CBasePlugIn plugin)
        {
            // Rows are matched by InternalID, and only the first matching row is rewritten.
            for (int index = 0; index < sender.Items.Count; index++)
            {
                ListViewItem li = sender.Items[index];
                CBasePlugIn p = li.Tag as CBasePlugIn;
                if (p.InternalID.Equals(plugin.InternalID) && li.SubItems.Count >= 3)
                {
                    li.Text = plugin.Name;
                    li.SubItems[1].Text = plugin.Version;
                    li.SubItems[2].Text = plugin.Manufacturer;
                    li.SubItems[3].Text = plugin.Contact;
                    li.SubItems[4].Text = plugin.InternalID;
                    li.Tag = plugin;
                    break;
                }
            }
        }

        /// <summary> Aktuallisiert die entsprechenden Listen. </summary>
        private void UpdateLists(IDictionary<CBasePlugIn, bool[]> plugins)
        {
            // Dispatch is on the exact runtime type, so subclasses of these types match no list.
            // Entries of any other type are ignored.
            Type t;
            foreach (KeyValuePair<CBasePlugIn, bool[]> entry in plugins)
            {
                t = entry.Key.GetType();
                if (t == typeof(CPluginTemplate))
                    this.UpdateList(this.lvPlugins, entry.Key, entry.Value);
                else if (t == typeof(CDeviceTemplate))
                    this.UpdateList(this.lvTpl, entry.Key, entry.Value);
                else if (t == typeof(CMenuImagePackage))
                    this.UpdateList(this.lvImages, entry.Key, entry.Value);
            }
        }

        /// <summary> Aktuallisiert die entsprechende Liste. </summary>
        /// <param name="sender"> Zu aktualisierende Liste. </param>
        /// <param name="plugin"> PlugIn-Objekt mit Daten, die eingetragen bzw. aktualisiert werden sollen. </param>
        /// <param name="state"> Status des PlugIns (Existent/Update). </param>
        private void UpdateList(ListView sender, CBasePlugIn plugin, bool[] state)
        {
            // state[0] says the plug-in already existed and state[1] says it was updated. A new
            // plug-in gets a row. An existing one is rewritten only if it was updated, otherwise
            // its row is left alone.
            bool existing = state[0];
            bool update = state[1];
            if (!existing)
                this.AddPlugin(sender, plugin);
            else if (update)
                this.RefreshPlugin(sender, plugin);
        }

        /// <summary> Soll das Panel angezeigt werden. </summary>
        /// <param name="id"> Identifikation des jeweiligen Fensters. </param>
        private void ShowPanel(int id)
        {
            // For each known id exactly one panel is visible, while an unknown id hides all of
            // them. The delete buttons stay disabled until a row is selected again.
            this.pnRoot.Visible = id == PANEL_ROOT;
            this.pnPlugins.Visible = id == PANEL_PLUGINS;
            this.pnTpl.Visible = id == PANEL_TEMPLATES;
            this.pnMenuImg.Visible = id == PANEL_MENUIMGS;
            this.btnDeletePlugin.Enabled = false;
            this.btnDeleteTpl.Enabled = false;
            this.btnMenuImgDelete.Enabled = false;
        }

        /// <summary> Auswahl-Veränderung in der PlugIn-Tabelle. </summary>
        /// <param name="sender"> Auswahlveränderter Sender. </param>
        /// <param name="args"> Ereignisparameter. </param>
        private void lvPlugins_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs args)
        {
            this.btnDeletePlugin.Enabled = args.IsSelected;
        }

        /// <summary> Auswahl-Veränderung in der Template-Tabelle. </summary>
        /// <param name="sender"> Auswahlveränderter Sender. </param>
        /// <param name="args"> Ereignisparameter. </param>
        private void lvTpl_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs args)
        {
            this.btnDeleteTpl.Enabled = args.IsSelected;
        }

        /// <summary> Menü-Image-Auswahl-Veränderung. </summary>
        /// <param name="sender"> Auswahlveränderter Sender. </param>
        /// <param name="args"> Ereignisparameter. </param>
        private void lvMenuImages_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs args)
        {
            // A menu image package can be deleted only when its InternalID matches PackageIDRegex.
            // A row whose Tag is not a plug-in keeps the button enabled.
            bool del = args.IsSelected;
            if (del)
            {
                CBasePlugIn item = args.Item.Tag as CBasePlugIn;
                if (item != null)
                    del = CPlugInManager.PackageIDRegex.IsMatch(item.InternalID);
            }
            this.btnMenuImgDelete.Enabled = del;
        }

        /// <summary> Löscht die PlugIns. </summary>
        /// <param name="sender"> Sender-Steuerelement, z.B. PlugIn-Liste. </param>
        /// <param name="manager"> PlugIn-Manager, der die PlugIns verwaltet. </param>
        private void RemovePlugin(ListView sender, CPlugInManager manager)
        {
            // Works in two passes. First each selected plug-in is deleted through the manager, and
            // its Tag is cleared on success. Then only rows with a null Tag are removed, so a
            // failed deletion keeps its row. Rows are not removed in the first pass because
            // removing them changes SelectedItems while it is being indexed.
            if (sender.SelectedItems.Count > 0)
            {
                // Cursor ändern
                Cursor old = this.Cursor;
                try
                {
                    Cursor.Current = Cursors.WaitCursor; // Warten-Cursor
                    // Löschen
                    int index = 0;
                    for (index = 0; index < sender.SelectedItems.Count; index++)
                    {
                        ListViewItem li = sender.SelectedItems[index];
                        if (li.Tag != null && li.Tag is CBasePlugIn && manager.Delete(li.Tag as CBasePlugIn))
                            li.Tag = null;
                    }
                    // Tabelle refresh
                    index = 0;
                    List<ListViewItem> temp = new List<ListViewItem>();
                    for (index = 0; index < sender.SelectedItems.Count; index++)
                    {
                        if (sender.SelectedItems[index].Tag == null)
                            temp.Add(sender.SelectedItems[index]);
                    }
                    for (index = 0; index < temp.Count; index++)
                    {
                        sender.Items.Remove(temp[index]);
                    }
                    temp.Clear();
                }
                finally
                {
                    // Cursor
                    Cursor.Current = old;
                }
            }
        }

        /// <summary>
        /// Bundle importieren.
        /// </summary>
        /// <param name="sender">Aktion auslösender Button.</param>
        /// <param name="args">Ereignisparameter.</param>
        private void btnImportContainer_Click(object sender, EventArgs args)
        {
            // The filter has the form "description|pattern", here one entry for bundle files.
            this.ofdPlugin.Filter = CTranslate.Lng.Translate("#system.bundle") +
                "|*.hsb";
            this.ofdPlugin.DefaultExt = "*.hsb";
            this.ofdPlugin.Multiselect = true;
            if (this.ofdPlugin.ShowDialog() == DialogResult.OK)
            {
                // mehrere Bundles möglich
                string fileName = String.Empty;
                string[] files = this.ofdPlugin.FileNames;
                if (files != null && files.Length > 0)
                {
                    // Cursor ändern
                    Cursor old = this.Cursor;
                    try
                    {
                        Cursor.Current = Cursors.WaitCursor; // Warten-Cursor
                        // Container verarbeiten
                        for (int index = 0; index < files.Length; index++)
                        {
                            fileName = files[index];
                            // A bundle can hold plug-ins, templates and menu images, so
                            // UpdateLists routes each entry to the list matching its type.
                            IDictionary<CBasePlugIn, bool[]> result = CPlugInManager.Containers.ImportContainer(fileName);
                            UpdateLists(result);
                        }
                    }
                    finally
                    {
                        // Cursor
                        Cursor.Current = old;
                    }
                }
            }
        }

        /// <summary>
        /// Menü-Image-Package hinzufügen.
        /// </summary>
        /// <param name="sender">Aktion auslösender Button.</param>
        /// <param name="args">Ereignisparameter.</param>
        private void btnImagesAdd_Click(object sender, EventArgs args)
        {
            // Offers single packages and bundles. Every chosen file goes through the menu image
            // manager's ImportPackage, and only lvImages is updated.
            this.ofdPlugin.Filter = String.Concat(CTranslate.Lng.Translate("#system.menuimg"),
                "|*.hsm|",
                CTranslate.Lng.Translate("#system.bundle"),
                "|*.hsb");
            this.ofdPlugin.DefaultExt = "*.hsm";
            this.ofdPlugin.Multiselect = true;
            if (this.ofdPlugin.ShowDialog() == DialogResult.OK)
            {
                // mehrere Pakete möglich
                string fileName = String.Empty;
                string[] files = this.ofdPlugin.FileNames;
                if (files != null && files.Length > 0)
                {
                    // Cursor ändern
                    Cursor old = this.Cursor;
                    try
                    {
                        Cursor.Current = Cursors.WaitCursor; // Warten-Cursor
                        // Pakete verarbeiten
                        for (int index = 0; index < files.Length; index++)
                        {
                            fileName = files[index];
                            bool[] result = null;
                            CBasePlugIn package = CPlugInManager.MenuImages.ImportPackage(fileName, out result);
                            // A null package means nothing was imported, so the list stays
                            // unchanged.
                            if (package != null)
                                this.UpdateList(this.lvImages, package, result);
                        }
                    }
                    finally
                    {
                        // Cursor
                        Cursor.Current = old;
                    }
                }
            }
        }

        /// <summary> Löscht die in der Tabelle ausgewählten Menü-Packages. </summary>
        /// <param name="sender"> Sender, z.B. Delete-Button. </param>
        /// <param name="args"> Ereignisparameter. </param>
        private void btnImagesDelete_Click(object sender, EventArgs args)
        {
            this.RemovePlugin(this.lvImages, CPlugInManager.MenuImages);
        }

        /// <summary>
        /// PlugIn importieren.
        /// </summary>
        /// <param name="sender">Aktion auslösender Button.</param>
        /// <param name="args">Ereignisparameter.</param>
        private void btnImportPlugin_Click(object sender, EventArgs args)
        {
            // Like the menu image import, except that every chosen file goes to the plug-in
            // manager and only lvPlugins is updated.
            this.ofdPlugin.Filter = String.Concat(CTranslate.Lng.Translate("#qplugin.tpl"),
                "|*.hsp|",
                CTranslate.Lng.Translate("#system.bundle"),
                "|*.hsb");
            this.ofdPlugin.DefaultExt = "*.hsp";
            this.ofdPlugin.Multiselect = true;
            if (this.ofdPlugin.ShowDialog() == DialogResult.OK)
            {
                // mehrere Pakete möglich
                string fileName = String.Empty;
                string[] files = this.ofdPlugin.FileNames;
                if (files != null && files.Length > 0)
                {
                    // Cursor ändern
                    Cursor old = this.Cursor;
                    try
                    {
                        Cursor.Current = Cursors.WaitCursor; // Warten-Cursor
                        // Pakete verarbeiten
                        for (int index = 0; index < files.Length; index++)
                        {
                            fileName = files[index];
                            bool[] result = null;
                            CBasePlugIn package = CPlugInManager.PlugIns.ImportPackage(fileName, out result);
                            if (package != null)
                                this.UpdateList(this.lvPlugins, package, result);
                        }
                    }
                    finally
                    {
                        // Cursor
                        Cursor.Current = old;
                    }
                }
            }
        }

        /// <summary> Löscht die in der Tabelle ausgewählten PlugIns. </summary>
        /// <param name="sender"> Sender, z.B. Delete-Button. </param>
        /// <param name="args"> Ereignisparameter. </param>
        private void btnDeletePlugin_Click(object sender, EventArgs args)
        {
            this.RemovePlugin(this.lvPlugins, CPlugInManager.PlugIns);
        }

        /// <summary>
        /// Device-Template importieren.
        /// </summary>
        /// <param name="sender">Aktion auslösender Button.</param>
        /// <param name="args">Ereignisparameter.</param>
        private void btnImportTemplate_Click(object sender, EventArgs args)
        {
            this.ofdPlugin.Filter = String.Concat(CTranslate.Lng.Translate("#qtpl.name"),
                "|*.hst|",
                CTranslate.Lng.Translate("#system.bundle"),
                "|*.hsb");
            this.ofdPlugin.DefaultExt = "*.hst";
            this.ofdPlugin.Multiselect = true;
            if (this.ofdPlugin.ShowDialog() == DialogResult.OK)
            {
                // mehrere Pakete möglich
                string fileName = string.Empty;
                string[] files = this.ofdPlugin.FileNames;
                if (files != null && files.Length > 0)
                {
                    // Cursor ändern
                    Cursor old = this.Cursor;
                    try
                    {
                        Cursor.Current = Cursors.WaitCursor; // Warten-Cursor
                        // Pakete verarbeiten
                        for (int index = 0; index < files.Length; index++)
                        {
                            fileName = files[index];
                            bool[] result = null;
                            // One template file can return several entries of different types, so
                            // every list is updated through UpdateLists.
                            IDictionary<CBasePlugIn, bool[]> templates = CPlugInManager.Templates.ImportTemplate(fileName, out result);
                            this.UpdateLists(templates);
                        }
                    }
                    finally
                    {
                        // Cursor
                        Cursor.Current = old;
                    }
                }
            }
        }

        /// <summary> Device-Templates löschen. </summary>
        /// <param name="sender"> Sender, z.B. Delete-Button. </param>
        /// <param name="args"> Ereignisparameter. </param>
        private void btnDeleteTemplate_Click(object sender, EventArgs args)
        {
            this.RemovePlugin(this.lvTpl, CPlugInManager.Templates);
        }

        /// <summary> Anwendung beenden. </summary>
        /// <param name="sender"> Aktion auslösender Button. </param>
        /// <param name="args"> Ereignisparameter. </param>
        private void btnClose_Click(object sender, EventArgs args)
        {
            this.Close();
        }

        /// <summary> Fenstertermination. </summary>
        /// <param name="sender"> Auslösendes Objekt. </param>
        /// <param name="args"> Ereignistselektor. </param>
        private void FMain_FormClosed(object sender, FormClosedEventArgs args)
        {
            // Removes the quadconfig folder under the user's temp path, with all its contents,
            // when the window closes. If a file in it is still in use, Directory.Delete throws.
            String folderName = Path.Combine(Path.GetTempPath(), "quadconfig");
            if (Directory.Exists(folderName))
                Directory.Delete(folderName, true);
        }
    }
}
