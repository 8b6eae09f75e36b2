// Example host of config plug-ins (002): runs each plug-in the config system installed under <basePath>/plugins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using de.welvavia.config_framework;
using de.welvavia.config_lib;

namespace ConfigPluginHost
{
    /// <summary> A communication object of the host, as plug-ins get it through CQConfig.FW.GetObject. </summary>
    public class CHostObject : CHsBase
    {
        /// <summary>
        /// Every requested id becomes an EIB communication object with that id.
        /// </summary>
        public CHostObject(int _id)
        {
            this._ID = _id;
            this._ItemType = (int)LinkTypes.CO_EIB;
        }

        /// <summary>
        /// Caption "KO " plus the id, for example "KO 1".
        /// </summary>
        public override string GetCaption()
        {
            return "KO " + this._ID;
        }
    }

    /// <summary>
    /// Runs every installed plug-in through one fixed sequence of framework calls and prints what
    /// it answers.
    /// </summary>
    public static class CConfigPluginHost
    {
        /// <summary> mono ConfigPluginHost.exe &lt;basePath&gt; [language] </summary>
        public static int Main(string[] args)
        {
            // Without a base path, the program prints the usage line and exits with 1.
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ConfigPluginHost.exe <basePath> [language]");
                return 1;
            }
            // The language defaults to CConfig.LanguageCode. The exit code is 0 however many
            // plug-ins ran.
            Run(args[0], args.Length > 1 ? args[1] : CConfig.LanguageCode, Console.Out);
            return 0;
        }

        /// <summary> Loads every installed plug-in and prints its answers; returns the number of plug-ins run. </summary>
        public static int Run(string basePath, string language, TextWriter output)
        {
            // The framework hooks are set before any plug-in is created: translation in the chosen
            // language, both log channels to output, and object lookup answering any id with a
            // fresh CHostObject.
            CTranslate.Lng.LanguageCode = language;
            CQConfig.FW.dtTranslate = CTranslate.Lng.Translate;
            CQConfig.FW.EventLogError = msg => output.WriteLine("error: " + msg);
            CQConfig.FW.EventLogMsg = msg => output.WriteLine("msg: " + msg);
            CQConfig.FW.dgoGetObject = id => new CHostObject(id);

            // Registers the plug-ins found under basePath/plugins as type PlugIn. Items then lists
            // one template per plug-in.
            CPlugInManager.PlugIns.Init(Path.Combine(basePath, "plugins"), EPlugInType.PlugIn);
            foreach (CPluginTemplate template in CPlugInManager.PlugIns.Items)
            {
                // Each plug-in's code is plugin_config.dll in its own folder. GetType with true
                // throws when the class is missing, which ends the whole run.
                Assembly assembly = Assembly.LoadFrom(Path.Combine(template.FilePath, "plugin_config.dll"));
                IPlugin plugin = (IPlugin)Activator.CreateInstance(assembly.GetType(template.ClassName, true));
                output.WriteLine("plug-in {0} ({1} {2}): {3}", template.InternalID, template.Name, template.Version, template.ClassName);

                // The reader over the plug-in's interface.xml is disposed right after Init.
                using (XmlReader config = XmlReader.Create(Path.Combine(template.FilePath, "interface.xml")))
                {
                    plugin.Init(language, config, new CPluginImageManager(template.InternalID, Path.Combine(template.FilePath, "icons")));
                }
                // An empty array stands for a plug-in with no saved state.
                plugin.LoadFromArray(new byte[0]);
                output.WriteLine("childs: {0}", plugin.GetChilds().Items.Count);

                CGridFields fields = new CGridFields();
                plugin.OnSelectNode(fields);
                output.WriteLine("title: {0}, help: {1}, fields: {2}", fields.Title, fields.HelpTopic, fields.Fields.Count);
                foreach (CGridFieldBase field in fields.Fields)
                    output.WriteLine("  {0} {1} {2} = {3}", field.LineType, field.Text, field.Member, field.Object);

                List<CPluginLink> links = new List<CPluginLink>();
                plugin.GetLinks(ref links);
                List<CPluginErrorItem> errors = new List<CPluginErrorItem>();
                bool valid = plugin.Validate(ref errors);
                byte[] data;
                plugin.SaveToArray(out data);
                output.WriteLine("links: {0}, valid: {1}, errors: {2}, saved: {3}", links.Count, valid, errors.Count, data == null ? "null" : data.Length + " bytes");
                // CanDrop is asked about dropping communication object 1 on the grid.
                output.WriteLine("can add: {0}, delete: {1}, move: {2}, drop: {3}", plugin.CanAddChilds(), plugin.CanDeleteChilds(), plugin.CanMoveChilds(),
                    plugin.CanDrop(DragDropDestination.Grid, CQConfig.FW.GetObject(1), 0));
                // Each plug-in is freed before the next one is loaded.
                plugin.Free();
            }
            return CPlugInManager.PlugIns.Items.Count;
        }
    }
}
