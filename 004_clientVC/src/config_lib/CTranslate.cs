using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace de.welvavia.config_lib
{
    /// <summary>
    /// Diese Klasse enthält die Funktionen zum übersetzen eines Strings in einen String der Sprache die
    /// in _LanguageCode eingestellt wurde.
    /// </summary>
    public class CTranslate
    {
        // singleton 
        private static CTranslate _Lng;
        /// <summary>
        /// Lng and Help are separate lazily created instances, each with its own dictionary and
        /// LanguageCode, so loading one never fills the other.
        /// </summary>
        private static CTranslate _Help;

        public static CTranslate Lng
        {
            get
            {
                if (_Lng == null)
                {
                    _Lng = new CTranslate();
                }
                return _Lng;
            }
        }

        public static CTranslate Help 
        { 
            get
            {
                if (_Help == null)
                {
                    _Help = new CTranslate();
                }
                return _Help;
            }
        }
        
        private Dictionary<string, string> _data;

        public string LanguageCode
        {
            get
            {
                return _LanguageCode;
            }
            set
            {
                _LanguageCode = value;
            }
        }
        /// <summary>
        /// The language is compared while files are read, so set LanguageCode before Open or
        /// OpenDir; changing it later does not reload entries already stored.
        /// </summary>
        private string _LanguageCode = string.Empty;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public CTranslate()
        {
            _data = new Dictionary<string, string>();
        }

        /// <summary>
        /// Überprüft ob der String der übergeben wurde
        /// in eine Datei oder Ressource enthalten ist.
        /// Nicht enthaltene Übersetzungen liefern den Key zurück.
        /// </summary>
        /// <param name="_key">der Key</param>
        /// <returns>
        /// der übersetzte String
        /// </returns>
        public string Translate(string _key)
        {
            // The key doubles as the fallback, so a missing entry shows the "#..." key itself on
            // screen.
            return Translate(_key, _key);
        }

        /// <summary>
        /// Überprüft ob der String der übergeben wurde
        /// in eine Datei oder Ressource enthalten ist.
        /// </summary>
        /// <param name="_key">der in die Zielsprache zu übersetzende String</param>
        /// <param name="_default">der String der benutzt werden soll falls der keine Übersetzung
        ///     für _key vorhanden ist.</param>
        /// <returns>
        /// der übersetzte String, 
        /// wenn _key nicht als Zeichen enthalten ist wird _default benutzt.
        /// </returns>
        public string Translate(string _key, string _default)
        {
            // Only keys starting with "#" are looked up; a null, empty or plain key always returns
            // _default unchanged, so untranslated text can be passed through as is.
            if (_key != null && _key.Length > 0 && _key.StartsWith("#") && _data.ContainsKey(_key))
            {
                return _data[_key];
            }
            return _default;
        }

        /// <summary>
        /// öffnet ein Verzeichnis und übersetzt die
        /// entsprechenden Dateien...
        /// </summary>
        /// <param name="_path">das Verzeichnis</param>
        /// <param name="_filter">der Filter</param>
        public void OpenDir(string _path, string _filter)
        {
            string[] files = null;
            try
            {
                // Subdirectories are not searched; files load in the order returned, and a later
                // file overwrites keys already set by an earlier one.
                files = Directory.GetFiles(_path, _filter, SearchOption.TopDirectoryOnly);
            }
            catch (System.Exception e)
            {
                // A bad path or filter is logged and nothing is loaded.
                CLog.Error.Log(e);
                files = null;
            }
            if (files == null) { return; }
            foreach (string f in files)
            {
                this.Open(f);
            }

        }

        /// <summary>
        /// Öffnet die Datei...
        /// </summary>
        /// <param name="_filename">Pfad/Datei</param>
        public void Open(string _filename)
        {
            // A missing file is skipped without logging.
            if (!File.Exists(_filename)) { return; }
            try
            {
                this.readTransData(null, _filename);
            }
            catch (System.Exception ex)
            {
                CLog.Error.Log(_filename);
                CLog.Error.Log(ex);
            }
        }

        /// <summary>
        /// Übersetzt alle Controls des Formulars.
        /// </summary>
        /// <param name="_form">das Fenster</param>
        /// <param name="_key">der Übersetzungsschlüssel</param>
        public void TranslateForm(Form _form, string _key)
        {
            for (int i = 0; i < _form.Controls.Count; i++)
            {
                Control c = _form.Controls[i];
                // All nested controls share the same _key prefix, so translation keys are
                // "#<_key>.<control name>" regardless of nesting depth.
                TranslateControl(c, _key); // key: (wincaption, title...)
            }
            // The window caption uses the fixed suffix ".wincaption", e.g. _key "main" looks up
            // "#main.wincaption".
            _form.Text = Translate("#" + _key + ".wincaption");
        }

        /// <summary>
        /// Ein Unter-Panel (groupBox) spezifisch übersetzen.
        /// </summary>
        /// <param name="_group"></param>
        /// <param name="_key"></param>
        private void TranslateGroupBox(GroupBox _group, string _key)
        {
            _group.Text = Translate("#" + _key + "." + _group.Name);
            for (int i = 0; i < _group.Controls.Count; i++)
            {
                Control c = _group.Controls[i];
                TranslateControl(c, _key);
            }
        }

        /// <summary>
        /// Ein Unter-Panel spezifisch übersetzen.
        /// </summary>
        /// <param name="_group"></param>
        /// <param name="_key"></param>
        private void TranslateSubPanel(Panel _group, string _key)
        {
            for (int i = 0; i < _group.Controls.Count; i++)
            {
                Control c = _group.Controls[i];
                TranslateControl(c, _key);
            }
        }

        /// <summary>
        /// Ein einzelnes Control übersetzen nach Art des Controls
        /// und Name des Controls.
        /// </summary>
        /// <param name="_ctrl"></param>
        /// <param name="_key"></param>
        private void TranslateControl(Control _ctrl, string _key)
        {
            // Controls of types not listed here are left untouched, and their children are not
            // visited.
            if (_ctrl is ListView)
            {
                var lv = _ctrl as ListView;
                foreach (ColumnHeader ch in lv.Columns)
                {
                    // Column headers have no name lookup here; the current header text is the key
                    // suffix, so a second pass would look up the already translated text.
                    ch.Text = Translate("#" + _key + "." + ch.Text);
                }
            }
            else if (_ctrl is Button)
            {
                _ctrl.Text = Translate("#" + _key + "." + _ctrl.Name);
            }
            else if (_ctrl is Label)
            {
                _ctrl.Text = Translate("#" + _key + "." + _ctrl.Name);
            }
            else if (_ctrl is Panel)
            {
                // Panel covers derived panels too; the panel itself gets no text, only its
                // children.
                TranslateSubPanel((Panel)_ctrl, _key);
            }
            else if (_ctrl is GroupBox)
            {
                TranslateGroupBox((GroupBox)_ctrl, _key);
            }
            else if (_ctrl is MenuStrip)
            {
                TranslatePopup(((MenuStrip)_ctrl).Items, _key);
            }
            else if (_ctrl is ToolStrip)
            {
                TranslatePopup(((ToolStrip)_ctrl).Items, _key);
            }
            else if (_ctrl is TabControl)
            {
                TranslateTabPage((TabControl)_ctrl, _key);
            }
        }

        /// <summary>
        /// Übersetzt die Menupunkte im Popup des ContextMenu.
        /// </summary>
        /// <param name="_cms">der Pop-up Menupunkt</param>
        /// <param name="_key">der Übersetzungsschlüssel</param>
        public void TranslatePopup(ToolStripItemCollection _cms, string _key)
        {
            for (int i = 0; i < _cms.Count; i++)
            {
                // Menu items fall back to their key; ToolStripButtons pass null as fallback, so a
                // missing entry clears their text and tooltip. Other item types are skipped.
                if (_cms[i] is ToolStripMenuItem)
                {
                    _cms[i].Text = Translate("#" + _key + "." + _cms[i].Name);
                    if ((_cms[i] as ToolStripMenuItem).DropDownItems.Count > 0)
                    {
                        // Submenus reuse the same prefix, so item names must be distinct across
                        // the whole menu tree.
                        TranslatePopup((_cms[i] as ToolStripMenuItem).DropDownItems, _key);
                    }
                }
                else if (_cms[i] is ToolStripButton)
                {
                    (_cms[i] as ToolStripButton).Text = Translate("#" + _key + "." + _cms[i].Name, null);
                    (_cms[i] as ToolStripButton).ToolTipText = Translate("#" + _key + "." + _cms[i].Name + ".tooltip", null);
                }
            }
        }

        /// <summary>
        /// Übersetzt die Tabs eines Pages...
        /// </summary>
        /// <param name="_tab">das Tab</param>
        /// <param name="_key">der Übersetzungsschlüssel</param>
        public void TranslateTabPage(TabControl _tab, string _key)
        {
            foreach (TabPage p in _tab.TabPages)
            {
                // Each tab page's caption comes from its Name; its controls are then translated
                // like top level controls.
                p.Text = Translate("#" + _key + "." + p.Name);
                for (int i = 0; i < p.Controls.Count; i++)
                {
                    Control c = p.Controls[i];
                    TranslateControl(c, _key);
                }
            }
        }

        /// <summary>
        /// Liest den Übersetzungsstring bzw. die Übersetzungsdaten aus einer
        /// xml-Datei ein.
        /// </summary>
        /// <param name="_xmlstream">der xml-Stream, von diesem wird solange gelesen
        /// bis ein section und in diesem section ein key gefunden wurde.
        /// Es muss ein expliziter section vorhanden sein!</param>
        private void readTransData(Stream _xmlStream, string _filename)
        {
            try
            {
                using (XmlReader reader = XmlReader.Create(_filename))
                {
                    reader.MoveToContent();

                    // An empty root element yields no entries.
                    if (!reader.IsEmptyElement)
                    {
                        string sectkey = string.Empty;

                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                switch (reader.Name)
                                {
                                    case "section":
                                        // A missing key attribute gives null, and the following
                                        // text entries are stored without a prefix.
                                        sectkey = reader.GetAttribute("key");
                                        break;

                                    case "text":
                                        string key = reader.GetAttribute("key");
                                        string val = reader.GetAttribute("default");
                                        // The section key is joined with a dot, e.g. section
                                        // "#main" and text "ok" give "#main.ok"; Translate only
                                        // finds it if the final key starts with "#".
                                        if (sectkey != null && sectkey.Length > 0)
                                        { key = sectkey + "." + key; }
                                        // This consumes the text element up to its end tag, so its
                                        // lang children are not seen by the outer loop.
                                        seekTranslation(key, val, reader);
                                        break;
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // Any closing section clears the prefix, so inner sections do not
                                // restore an outer section's prefix.
                                if ((reader.Name.CompareTo("section") == 0))
                                { sectkey = string.Empty; }
                            }
                        }
                    }
                    reader.Close();
                }
            }
            catch (System.Exception ex)
            {
                // Entries read before a parse error stay in the dictionary.
                CLog.Error.Log(_filename);
                CLog.Error.Log(ex);
            }
        }

        /// <summary>
        /// Sucht erst ein Tag <text> welches anzeigt das es sich um einen Übersetzungstext
        /// handelt, dann einen entsprechenden key.
        /// 
        /// Dann wird nach der Sprache gesucht,
        /// sollte nichts gefunden werden wird der default text eingestellt... 
        /// </summary>
        /// <param name="_xml">der xml-Reader</param>
        private void seekTranslation(string _key, string _text, XmlReader _xml)
        {
            bool found = false;
            if (!_xml.IsEmptyElement)
            {
                // Reading stops at the matching end tag so the outer loop resumes after this text
                // element.
                string end = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == end)
                    {
                        break;
                    }
                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "lang":
                                string id = _xml.GetAttribute("id");
                                string val = _xml.GetAttribute("value");
                                // Case-sensitive exact match; if several lang entries share the
                                // id, the last one wins. A missing value attribute stores null,
                                // which Translate then returns.
                                if (id == _LanguageCode)
                                {
                                    found = true;
                                    _data[_key] = val;
                                }
                                break;
                        }
                    }
                }
            }
            if (!found)
            {
                // Without a matching lang, including an empty text element, the default attribute
                // is stored, possibly null.
                _data[_key] = _text;
            }
        }

        /// <summary>
        /// the data
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> Get()
        {
            // This is the live dictionary; changes made by the caller affect later lookups.
            return _data;
        }
    }
}
