// Tests of the config plug-in framework (002) and the audio player's config plug-in (001) as the example host runs them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using de.welvavia.config_framework;
using de.welvavia.config_lib;
using ConfigPluginHost;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

/// <summary>
/// Shares the xUnit collection "config system" with ConfigSystemTests, so the two classes never run
/// in parallel. Both change static state: the CPlugInManager managers and the CQConfig.FW
/// delegates.
/// </summary>
[Collection("config system")]
public class ConfigFrameworkTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own empty temp folder, made
    /// once its name is unique.
    /// </summary>
    private readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "qcf-" + Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>
    /// Resets the two delegates that tests assign, so a translator or object lookup set here does
    /// not reach later tests of the same collection. Only then is the folder deleted recursively.
    /// </summary>
    public void Dispose()
    {
        CQConfig.FW.dtTranslate = null;
        CQConfig.FW.dgoGetObject = null;
        Directory.Delete(root, true);
    }

    [Fact]
    public void Host_RunsTheAudioPlayerInstalledByTheConfigSystem()
    {
        // Content of a minimal plug-in package: version.xml gives id, version and name,
        // interface.xml names the config class, and the real plugin_config.dll is copied from the
        // test output folder.
        string content = Path.Combine(root, "hsp");
        Directory.CreateDirectory(content);
        File.WriteAllText(Path.Combine(content, "version.xml"), "<plugin><header><id>audio_player</id><version>1.0</version><name>Audio</name></header></plugin>");
        File.WriteAllText(Path.Combine(content, "interface.xml"), "<plugin><class nsconfig=\"audio_player_config.CAudioPlayer\"/></plugin>");
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugin_config.dll"), Path.Combine(content, "plugin_config.dll"));
        string package = Path.Combine(root, "audio_player.hsp");
        // recurse is false, so only the three top-level files go into the package.
        new FastZip().CreateZip(package, content, false, null);
        // Points the plug-in manager at root/plugins, so the import below installs there and the
        // host run on root can find it.
        CPlugInManager.PlugIns.Init(Path.Combine(root, "plugins"), EPlugInType.PlugIn);
        bool[] state;
        Assert.NotNull(CPlugInManager.PlugIns.ImportPackage(package, out state));

        var output = new StringWriter();
        // The host run on root with language de is expected to return 1. Its output must show the
        // plug-in's id, name, version and config class, then the help path, the validation result
        // and the four list capabilities.
        Assert.Equal(1, CConfigPluginHost.Run(root, "de", output));
        Assert.Contains("plug-in audio_player (Audio 1.0): audio_player_config.CAudioPlayer", output.ToString());
        Assert.Contains("help: /html/index.html", output.ToString());
        Assert.Contains("valid: True, errors: 0, saved: null", output.ToString());
        Assert.Contains("can add: False, delete: False, move: False, drop: False", output.ToString());
    }

    [Fact]
    public void ImageManager_ReadsPngsOfEachCategoryFolder_WithTranslatedNames()
    {
        Directory.CreateDirectory(Path.Combine(root, "10_output"));
        Directory.CreateDirectory(Path.Combine(root, "20_input"));
        File.WriteAllText(Path.Combine(root, "10_output", "speaker.png"), "");
        File.WriteAllText(Path.Combine(root, "10_output", "readme.txt"), "");
        File.WriteAllText(Path.Combine(root, "20_input", "mic.PNG"), "");
        File.WriteAllText(Path.Combine(root, "top.png"), "");
        // Returns "Speaker" only for the key made of "#", the prefix "audio", the folder and the
        // image's base name. Every other key comes back unchanged.
        CQConfig.FW.dtTranslate = key => key == "#audio.10_output.speaker.xaml" ? "Speaker" : key;

        // Expected: only PNG files inside category folders count, and mic.PNG counts too, so the
        // extension test ignores case. readme.txt is skipped. top.png lies beside the folders, so
        // no category "top" exists. Each image is named by its .xaml file and keeps the .png as
        // preview.
        var images = new CPluginImageManager("audio", root);
        Assert.True(images.Contains("10_output", "speaker.xaml"));
        Assert.Equal("Speaker", images.GetName("10_output", "speaker.xaml"));
        Assert.Equal(Path.Combine(root, "10_output", "speaker.png"), images.GetImages("10_output").Single().Preview);
        Assert.Equal("mic.xaml", images.GetImages("20_input").Single().Xaml);
        Assert.Empty(images.GetImages("top"));
        // A name that is not in that category gives null, not an exception.
        Assert.Null(images.GetName("20_input", "speaker.xaml"));

        // Translate renames each image of the folder to "#" + prefix + base name, so "audio.in."
        // and "mic" give "#audio.in.mic".
        images.Translate("20_input", "audio.in.");
        Assert.Equal("#audio.in.mic", images.GetImages("20_input").Single().Name);
    }

    [Fact]
    public void GridFields_GroupInsertsOrAppends_AndStateChangesAreReported()
    {
        var group = new CGridFieldGroup(1, "Output", true);
        var first = new CGridFieldStandard(2, "Name", "", "player", "Name");
        var list = new CGridFieldList(3, "Mode", "", new object[] { "a", "b" }, "a", "Mode");
        group.Add(first);
        // Insert at 0 puts the list first. Insert at 9 is past the end and appends, which gives
        // the order 3, 2, 4. GetItem past the end returns null.
        group.Insert(0, list);
        group.Insert(9, new CGridFieldCheckbox(4, "Loop", "", true, "Loop"));
        Assert.Equal(new[] { 3, 2, 4 }, Enumerable.Range(0, group.Count).Select(i => group.GetItem(i).ID));
        Assert.Null(group.GetItem(3));
        Assert.Equal(GridLineType.Group, group.LineType);
        Assert.Equal(GridLineType.List, list.LineType);

        var changed = new List<CGridFieldBase>();
        // Each change of Enabled and of Visible is expected to raise OnChangeState once, with the
        // changed field as sender.
        first.OnChangeState = (sender, line) => changed.Add(sender);
        first.Enabled = false;
        first.Visible = false;
        Assert.Equal(new[] { first, first }, changed);
    }

    [Fact]
    public void Link_CanDropOnlyItsType_AndResolvesItsCaptionThroughTheHost()
    {
        // A new KO link accepts a host object but not null. After ChangeType to CO_INTERNAL it
        // refuses the host object. ChangeType to SCENE is refused, and an archive link never takes
        // a host object.
        var co = new CPluginLinkCObject();
        Assert.True(co.CanDrop(new CHostObject(1)));
        Assert.False(co.CanDrop(null));
        Assert.True(co.ChangeType(LinkTypes.CO_INTERNAL));
        Assert.False(co.CanDrop(new CHostObject(1)));
        Assert.False(co.ChangeType(LinkTypes.SCENE));
        Assert.False(new CPluginLinkArchive().CanDrop(new CHostObject(1)));

        // Only id 42 resolves to an object. The identity translator leaves keys visible as they
        // are.
        CQConfig.FW.dgoGetObject = id => id == 42 ? new CHostObject(42) : null;
        CQConfig.FW.dtTranslate = key => key;
        co.SetID(42);
        Assert.Equal("KO 42", co.Text);
        // Id 7 does not resolve, so the link falls back to ID 0 and shows the untranslated
        // no-selection key.
        co.SetID(7);
        Assert.Equal(0, co.ID);
        Assert.Equal("#link.no_selection", co.Text);
    }
}
