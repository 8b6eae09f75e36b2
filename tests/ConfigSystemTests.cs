// Tests of the config system's jobs (006 on config_lib 004) through the calls FMain makes, on packages built here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using de.welvavia.config_lib;
using de.welvavia.config_system;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

/// <summary>
/// Same collection as ConfigFrameworkTests, because CConfig's paths and the CPlugInManager managers
/// are static and both classes change them.
/// </summary>
[Collection("config system")]
public class ConfigSystemTests : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), "qcs-" + Guid.NewGuid().ToString("N"));
    private readonly string basePath;

    public ConfigSystemTests()
    {
        basePath = Path.Combine(root, "base");
        // Six client design folders, each with an empty but valid icons.zip: BeginUpdate and
        // CommitUpdate write an archive with no entries. The menu image import adds entries to
        // these archives.
        for (int i = 1; i <= 6; i++)
        {
            Directory.CreateDirectory(Path.Combine(basePath, "client", "design_" + i));
            using (ZipFile zip = ZipFile.Create(Path.Combine(basePath, "client", "design_" + i, "icons.zip"))) { zip.BeginUpdate(); zip.CommitUpdate(); }
        }
        Directory.CreateDirectory(Path.Combine(basePath, "client", "preview"));
        // templates/transform must exist, because a template import copies its conversions file
        // there.
        Directory.CreateDirectory(Path.Combine(basePath, "templates", "transform"));
        // All static paths and all three managers are pointed into this test's base folder, so
        // imports and deletes touch nothing outside root.
        CConfig.BasePath = basePath;
        CConfig.ClientPath = Path.Combine(basePath, "client");
        CConfig.PluginPath = Path.Combine(basePath, "plugins");
        CConfig.TemplatePath = Path.Combine(basePath, "templates");
        CPlugInManager.PlugIns.Init(CConfig.PluginPath, EPlugInType.PlugIn);
        CPlugInManager.Templates.Init(CConfig.TemplatePath, EPlugInType.Template);
        CPlugInManager.MenuImages.Init(CConfig.ClientPath, EPlugInType.MenuImage);
    }

    public void Dispose()
    {
        Directory.Delete(root, true);
    }

    // Builds a zip package from name/content pairs (string or byte[]).
    private string Package(string name, params object[] files)
    {
        // A unique source folder for each call keeps the files of two packages apart even when
        // they share a package name. files holds pairs: a relative path, then a byte[] written raw
        // or a string written as text.
        string dir = Path.Combine(root, "src-" + Guid.NewGuid().ToString("N"));
        for (int i = 0; i < files.Length; i += 2)
        {
            string file = Path.Combine(dir, (string)files[i]);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (files[i + 1] is byte[]) File.WriteAllBytes(file, (byte[])files[i + 1]);
            else File.WriteAllText(file, (string)files[i + 1]);
        }
        string package = Path.Combine(root, name);
        // recurse is true, so subfolders such as common/ or menu/ keep their paths inside the zip.
        new FastZip().CreateZip(package, dir, true, null);
        return package;
    }

    /// <summary>
    /// The packages name themselves "#t.name", which this language file turns into "Test package".
    /// </summary>
    private const string Lang = "<language><section key=\"#t\"><text key=\"name\" default=\"Test package\"/></section></language>";

    /// <summary>
    /// A plug-in package with manufacturer and contact, a remanent config class, the language file
    /// and a one-byte DLL. A different name lets a copy of the package go into a bundle without
    /// clashing with the default file.
    /// </summary>
    private string Plugin(string id, string version, string name = "audio_player.hsp")
    {
        return Package(name,
            "version.xml", "<plugin><header><id>" + id + "</id><version>" + version + "</version><name>#t.name</name><manufacturer>W</manufacturer><contact>c</contact></header></plugin>",
            "interface.xml", "<plugin><class nsconfig=\"audio_player_config.CAudioPlayer\" remanent=\"true\"/></plugin>",
            "config_lang.xml", Lang, "plugin_config.dll", new byte[] { 1 });
    }

    /// <summary>
    /// A real 4×4 PNG, so any conversion step that decodes the images gets valid data.
    /// </summary>
    private static byte[] Png()
    {
        using (var bmp = new System.Drawing.Bitmap(4, 4))
        using (var ms = new MemoryStream()) { bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png); return ms.ToArray(); }
    }

    /// <summary>
    /// A menu image package with the conversion mode in its header. It holds a lamp .xaml and .png
    /// in common/, a .png in design_0/ and an English preview, all prefixed with the id. The
    /// default file name is the id plus ".hsm".
    /// </summary>
    private string MenuImages(string id, string conversion, string name = null)
    {
        return Package(name ?? id + ".hsm",
            "version.xml", "<qcm><header><id>" + id + "</id><version>1.0</version><name>#t.name</name><conversion>" + conversion + "</conversion><imageType>menu</imageType></header></qcm>",
            "config_lang.xml", Lang, "common/" + id + "_lamp.xaml", "<Canvas/>", "common/" + id + "_lamp.png", Png(),
            "design_0/" + id + "_lamp.png", Png(), "preview_en/" + id + "_lamp.png", Png());
    }

    /// <summary>
    /// The interface has a timer, one slot, one parameter that depends on the slot and has no
    /// visible_on, and one subtemplate. It also nests a menu image package "1000-2000" under menu/,
    /// so importing the template imports that package as well.
    /// </summary>
    private string Template()
    {
        return Package("tpl_blind.hst",
            "version.xml", "<template><header><id>tpl_blind</id><version>1.0</version><name>#t.name</name></header></template>",
            "interface.xml", "<template has_timer=\"true\"><slot id=\"pos\" type=\"percent\"/><parameter id=\"speed\" type=\"integer\" min=\"0\" max=\"10\"><dependency id=\"pos\"/></parameter><subtemplate text=\"#t.name\"/></template>",
            "config_lang.xml", Lang, "conversions.xml", "<conversions/>", "menu/1000-2000.hsm", File.ReadAllBytes(MenuImages("1000-2000", "None")));
    }

    // Answers the next message box of this thread with the given result.
    private static void Answer(DialogResult result)
    {
        // A Windows Forms timer ticks on this thread's message loop, which keeps running while a
        // modal box is shown. Every 100 ms it looks for a modal form and sets its DialogResult,
        // which closes it. It must be started before the call that opens the box, because that
        // call blocks until the box closes.
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
            if (box == null) return;
            timer.Stop();
            box.DialogResult = result;
        };
        timer.Start();
    }

    private static string[] Entries(string zip)
    {
        // Entry names in the order the archive stores them.
        using (ZipFile zf = new ZipFile(zip)) return zf.Cast<ZipEntry>().Select(e => e.Name).ToArray();
    }

    private static string ConfigSystemExe
    {
        // The program is expected beside the test assemblies in the output folder.
        get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config_system.exe"); }
    }

    [Fact]
    public void Start_WithoutArgumentsEndsQuietly_WithArgumentsOpensTheWindow()
    {
        // Standard error is read to the end before waiting, so a full pipe cannot block the child.
        // An exit code other than 0 reports what was written there.
        Process quiet = Process.Start(new ProcessStartInfo("mono", "\"" + ConfigSystemExe + "\"") { UseShellExecute = false, RedirectStandardError = true });
        string error = quiet.StandardError.ReadToEnd();
        Assert.True(quiet.WaitForExit(30000));
        Assert.True(quiet.ExitCode == 0, error);

        string other = Path.Combine(root, "other"), expert = Path.Combine(root, "expert");
        Directory.CreateDirectory(expert);
        Directory.CreateDirectory(Path.Combine(other, "plugins", "data", "broken"));   // no version.xml: logged
        // This config.xml selects English, so the log text below is English.
        File.WriteAllText(Path.Combine(expert, "config.xml"), "<quadconfig><language key=\"en\" default=\"de\"/></quadconfig>");
        // Arguments: a number, the base path, the type HSP and the expert folder. The loop below
        // waits up to 300 × 100 ms = 30 s for the log.
        Process window = Process.Start(new ProcessStartInfo("mono", "\"" + ConfigSystemExe + "\" 4711 \"" + other + "\" HSP \"" + expert + "\"") { UseShellExecute = false });
        try
        {
            for (int i = 0; i < 300 && !File.Exists(Path.Combine(expert, "error_qcsys.log")); i++)
                System.Threading.Thread.Sleep(100);
            // The process must still run, with its window open, after it has logged the broken
            // folder.
            Assert.False(window.HasExited);
            Assert.Contains("broken is no valid package.", File.ReadAllText(Path.Combine(expert, "error_qcsys.log")));
        }
        finally { window.Kill(); }

        // without expertPath the Experte's folder is the base path's last segment: the logs go to its ApplicationData folder
        string experte = Path.Combine(root, "HS+FS Experte 4.10"), appData = Path.Combine(root, "appdata");
        Directory.CreateDirectory(Path.Combine(experte, "plugins", "data", "broken"));
        Directory.CreateDirectory(Path.Combine(appData, "HS+FS Experte 4.10"));
        var start = new ProcessStartInfo("mono", "\"" + ConfigSystemExe + "\" 4711 \"" + experte + "\"") { UseShellExecute = false };
        // Under Mono, the ApplicationData folder follows XDG_CONFIG_HOME, so the logs land below
        // appData.
        start.EnvironmentVariables["XDG_CONFIG_HOME"] = appData;
        window = Process.Start(start);
        try
        {
            string log = Path.Combine(appData, "HS+FS Experte 4.10", "error_qcsys.log");
            // The loop also stops when the process exits, so a crash fails at once instead of
            // after 30 s.
            for (int i = 0; i < 300 && !File.Exists(log) && !window.HasExited; i++)
                System.Threading.Thread.Sleep(100);
            Assert.False(window.HasExited);
            Assert.Contains("broken ist kein gültiges Paket.", File.ReadAllText(log));   // no config.xml there: German
        }
        finally { if (!window.HasExited) window.Kill(); }
    }

    [Fact]
    public void PlugIn_ImportListUpdateDelete()
    {
        bool[] state;
        // On a first install both state flags are false. The name is translated from "#t.name" and
        // the DLL is copied to plugins/data/<id>.
        CBasePlugIn v1 = CPlugInManager.PlugIns.ImportPackage(Plugin("audio_player", "1.0"), out state);
        Assert.Equal(new[] { false, false }, state);
        Assert.Equal("Test package", v1.Name);
        Assert.Equal("audio_player_config.CAudioPlayer", ((CPluginTemplate)v1).ClassName);
        Assert.True(File.Exists(Path.Combine(CConfig.PluginPath, "data", "audio_player", "plugin_config.dll")));

        // A newer version asks a question, answered Yes here. Both flags then become true, the
        // single item is replaced by v2, and version.xml is overwritten.
        Answer(DialogResult.Yes);
        CBasePlugIn v2 = CPlugInManager.PlugIns.ImportPackage(Plugin("audio_player", "2.0"), out state);
        Assert.Equal(new[] { true, true }, state);
        Assert.Same(v2, CPlugInManager.PlugIns.Items.Single());
        Assert.Contains("2.0", File.ReadAllText(Path.Combine(CConfig.PluginPath, "data", "audio_player", "version.xml")));

        // Delete asks for confirmation. After OK, the item and its data folder are both gone.
        Answer(DialogResult.OK);
        Assert.True(CPlugInManager.PlugIns.Delete(v2));
        Assert.Empty(CPlugInManager.PlugIns.Items);
        Assert.False(Directory.Exists(Path.Combine(CConfig.PluginPath, "data", "audio_player")));
    }

    [Fact]
    public void Window_RowTakesTheNewPlugInOnOverwrite_AndCloseCleansTheExtractionFolder()
    {
        bool[] state;
        CPlugInManager.PlugIns.ImportPackage(Plugin("audio_player", "1.0"), out state);
        var form = new FMain();
        // The private list field is read by reflection. Its first row shows the translated name.
        ListView list = (ListView)typeof(FMain).GetField("lvPlugins", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        Assert.Equal("Test package", list.Items[0].Text);

        Answer(DialogResult.Yes);
        CBasePlugIn v2 = CPlugInManager.PlugIns.ImportPackage(Plugin("audio_player", "2.0"), out state);
        // The private UpdateList is called with the import state and must update the existing row
        // in place: version column 2.0, with Tag set to the new object.
        typeof(FMain).GetMethod("UpdateList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { list, v2, state });
        Assert.Equal("2.0", list.Items[0].SubItems[1].Text);
        Assert.Same(v2, list.Items[0].Tag);

        // A leftover folder below the temp extraction base. Closing the window is expected to
        // delete the whole base folder.
        Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), CPlugInManager.TempBasePath, "x"));
        form.Show();
        form.Close();
        Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), CPlugInManager.TempBasePath)));
    }

    [Fact]
    public void Template_ImportsNestedMenuImagesFirst_ThenDeletes()
    {
        bool[] state;
        // The result maps each imported item to its state and includes the nested menu image
        // package.
        IDictionary<CBasePlugIn, bool[]> result = CPlugInManager.Templates.ImportTemplate(Template(), out state);
        CDeviceTemplate tpl = result.Keys.OfType<CDeviceTemplate>().Single();
        Assert.Equal("1000-2000", result.Keys.OfType<CMenuImagePackage>().Single().InternalID);
        Assert.True(tpl.HasTimer);
        Assert.Equal("pos", tpl.Slots.Single().ID);
        Assert.True(tpl.Parameters.Single().dependencyList.Single().by);   // visible_on missing: shown
        Assert.Single(tpl.SubTemplates);
        // The template's conversions.xml is stored in transform/ under the name
        // <id>_conversions.xml.
        Assert.True(File.Exists(Path.Combine(CConfig.TemplatePath, "transform", "tpl_blind_conversions.xml")));

        // Deleting the template must remove both its data folder and its conversions file.
        Answer(DialogResult.OK);
        Assert.True(CPlugInManager.Templates.Delete(tpl));
        Assert.Empty(CPlugInManager.Templates.Items);
        Assert.False(Directory.Exists(Path.Combine(CConfig.TemplatePath, "data", "tpl_blind")));
        Assert.False(File.Exists(Path.Combine(CConfig.TemplatePath, "transform", "tpl_blind_conversions.xml")));
    }

    [Fact]
    public void MenuImages_AutomaticConversionFillsTheIconArchives_AndDeleteRemovesThem()
    {
        // Automatic conversion runs the image converter, which is found through the current
        // directory. The directory is restored in finally, even if the import throws.
        string package = MenuImages("1234-5678", "Automatic");
        string cwd = Environment.CurrentDirectory;
        Environment.CurrentDirectory = Path.GetDirectoryName(ConfigSystemExe);   // SELSATIAImager.exe and converter.config.xml
        bool[] state;
        CBasePlugIn mip;
        try { mip = CPlugInManager.MenuImages.ImportPackage(package, out state); }
        finally { Environment.CurrentDirectory = cwd; }
        string client = CConfig.ClientPath;
        // The .xaml goes to the design archives and the png to design_5. The design_0 image also
        // appears in size archives such as icons.48.zip and icons.96.zip; the first entry of the
        // 96 archive must be 96 px wide.
        Assert.Contains("1234-5678_lamp.xaml", Entries(Path.Combine(client, "design_1", "icons.zip")));
        Assert.Contains("1234-5678_lamp.png", Entries(Path.Combine(client, "design_5", "icons.zip")));
        Assert.Contains("1234-5678_lamp.png", Entries(Path.Combine(client, "design_0", "icons.48.zip")));
        using (var img = System.Drawing.Image.FromStream(new ZipFile(Path.Combine(client, "design_0", "icons.96.zip")).GetInputStream(0)))
            Assert.Equal(96, img.Width);

        // Delete must take the package's entries out of every archive and remove its data folder.
        Answer(DialogResult.OK);
        Assert.True(CPlugInManager.MenuImages.Delete(mip));
        Assert.Empty(Entries(Path.Combine(client, "design_1", "icons.zip")));
        Assert.Empty(Entries(Path.Combine(client, "design_0", "icons.48.zip")));
        Assert.False(Directory.Exists(Path.Combine(client, "data", "1234-5678")));
    }

    [Fact]
    public void MenuImages_AMissingIconArchiveIsCreated_DeleteKeepsTheImagesOfALongerId()
    {
        // The missing design_2 archive is expected to be recreated by the import, with entries in
        // import order.
        File.Delete(Path.Combine(CConfig.ClientPath, "design_2", "icons.zip"));
        bool[] state;
        CBasePlugIn mip = CPlugInManager.MenuImages.ImportPackage(MenuImages("1234-5678", "None"), out state);
        // "1234-56789" begins with "1234-5678". Deleting the shorter id must still keep
        // "1234-56789_lamp.xaml", whose text after the shorter id goes on with "9" and not with
        // "_".
        CPlugInManager.MenuImages.ImportPackage(MenuImages("1234-56789", "None"), out state);
        Assert.Equal(new[] { "1234-5678_lamp.xaml", "1234-56789_lamp.xaml" }, Entries(Path.Combine(CConfig.ClientPath, "design_2", "icons.zip")));

        Answer(DialogResult.OK);
        Assert.True(CPlugInManager.MenuImages.Delete(mip));
        Assert.Equal(new[] { "1234-56789_lamp.xaml" }, Entries(Path.Combine(CConfig.ClientPath, "design_1", "icons.zip")));
        // Previews from preview_en/ are stored in client/preview/en/menu.
        Assert.Equal(new[] { "1234-56789_lamp.png" }, Directory.GetFiles(Path.Combine(CConfig.ClientPath, "preview", "en", "menu")).Select(Path.GetFileName));
    }

    [Fact]
    public void MenuImages_OnlyUserPackagesAreDeleted()
    {
        bool[] state;
        // A package with the id "lamps" is expected not to count as a user package. Delete returns
        // false and leaves its folder and archive entries in place.
        CBasePlugIn mip = CPlugInManager.MenuImages.ImportPackage(MenuImages("lamps", "None"), out state);
        Assert.False(CPlugInManager.MenuImages.Delete(mip));
        Assert.True(Directory.Exists(Path.Combine(CConfig.ClientPath, "data", "lamps")));
        Assert.Contains("lamps_lamp.xaml", Entries(Path.Combine(CConfig.ClientPath, "design_1", "icons.zip")));
    }

    [Fact]
    public void Bundle_ImportsEveryKind()
    {
        // The bundle holds one package of each kind. There are 4 results because the template's
        // nested package "1000-2000" is counted too, which is why two menu image ids appear.
        string bundle = Package("all.hsb", "audio_player.hsp", File.ReadAllBytes(Plugin("audio_player", "1.0", "p.hsp")),
            "1234-5678.hsm", File.ReadAllBytes(MenuImages("1234-5678", "None")), "tpl_blind.hst", File.ReadAllBytes(Template()));
        IDictionary<CBasePlugIn, bool[]> result = CPlugInManager.Containers.ImportContainer(bundle);
        Assert.Equal(4, result.Count);
        Assert.Single(CPlugInManager.PlugIns.Items);
        Assert.Single(CPlugInManager.Templates.Items);
        Assert.Equal(new[] { "1000-2000", "1234-5678" }, CPlugInManager.MenuImages.Items.Select(i => i.InternalID).OrderBy(i => i));
    }

    [Fact]
    public void Import_SameVersionIsIgnored_BadIdAndMissingVersionFileAreRefused()
    {
        bool[] state;
        // With the DLL deleted, importing the same version again gives state true, false and
        // copies nothing, so the DLL stays missing.
        CPlugInManager.PlugIns.ImportPackage(Plugin("audio_player", "1.0"), out state);
        File.Delete(Path.Combine(CConfig.PluginPath, "data", "audio_player", "plugin_config.dll"));
        CPlugInManager.PlugIns.ImportPackage(Plugin("audio_player", "1.0"), out state);
        Assert.Equal(new[] { true, false }, state);
        Assert.False(File.Exists(Path.Combine(CConfig.PluginPath, "data", "audio_player", "plugin_config.dll")));

        // An id with "../" is refused with null, and no folder is made outside data.
        Assert.Null(CPlugInManager.PlugIns.ImportPackage(Plugin("../escape", "1.0"), out state));
        Assert.False(Directory.Exists(Path.Combine(CConfig.PluginPath, "escape")));
        // A package without version.xml is refused. Both flags stay false and the list still holds
        // one plug-in.
        Assert.Null(CPlugInManager.PlugIns.ImportPackage(Package("empty.hsp", "interface.xml", "<plugin/>"), out state));
        Assert.Equal(new[] { false, false }, state);
        Assert.Single(CPlugInManager.PlugIns.Items);
        // The same lack in a template gives an empty result instead of null.
        Assert.Empty(CPlugInManager.Templates.ImportTemplate(Package("bad.hst", "interface.xml", "<template/>"), out state));
    }
}
