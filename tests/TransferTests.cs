// Tests of the transfer program (009): whole runs of Quadtransfer.exe on a small project built here.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

/// <summary>
/// Builds a small Quad installation and a project called demo in a temporary folder, then runs
/// Quadtransfer.exe on them under mono as a separate process. It judges each run by transfer.log,
/// whose state and msg keys show success or failure, and by the files in the project's hsupload and
/// quadconfig/transfer trees. The constructor lays out the default fixture. Each test rewrites some
/// of these files before calling Transfer, because every run reads them from disk.
/// </summary>
public class TransferTests : IDisposable
{
    private readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "qtr-" + Guid.NewGuid().ToString("N"))).FullName;
    private string Quad { get { return Path.Combine(root, "quad"); } }
    /// <summary>
    /// Transfer hands over projects/demo.hs4, yet every result is read from this folder beside it.
    /// </summary>
    private string Project { get { return Path.Combine(root, "projects", "demo"); } }

    public TransferTests()
    {
        Write(Quad, "client/language.xml", "<language><text key=\"app.title\" default=\"Quad\"/></language>");
        Write(Quad, "client/design_1/client_design.xml", "<design/>");
        // Both icons are three bytes long. That size tells them apart from the one-byte icon a
        // later test puts into the template's own icons.zip.
        using (ZipOutputStream zip = new ZipOutputStream(File.Create(Path.Combine(Quad, "client/design_1/icons.zip"))))
            foreach (string icon in new[] { "mnu_rooms.xaml", "btn_light.xaml" })
            {
                zip.PutNextEntry(new ZipEntry(icon));
                zip.Write(new byte[] { 60, 47, 62 }, 0, 3);
            }
        // Template T1 declares a timer, a constant slot sw and a ko_read slot st. Device 100 fills
        // these slots with 1003 and 1004.
        Write(Quad, "templates/data/T1/version.xml", "<template><header><id>T1</id><version>1</version><name>#tpl.t1</name></header></template>");
        Write(Quad, "templates/data/T1/config_lang.xml", "<language><text key=\"#tpl.on\" default=\"On\"><lang id=\"de\" value=\"Ein\"/></text></language>");
        Write(Quad, "templates/data/T1/interface.xml", "<template has_timer=\"true\"><slot id=\"sw\" type=\"constant\"/><slot id=\"st\" type=\"ko_read\"/>"
            + "<parameter id=\"ico\" type=\"icon\"/><action text=\"#tpl.on\"><cmd slot=\"sw\" op=\"1\" value=\"1\"/></action></template>");
        Write(Quad, "templates/data/T1/template.xml", "<template><Grid/></template>");
        // Plugin P1's client dll is expected under plugins/assembly. Its instance 1 gives the file
        // name P1_1.xml.
        Write(Quad, "plugins/data/P1/interface.xml", "<plugin><class nsclient=\"hs_client_quad_audio.CQuadAudioPlayer\" master=\"\"/></plugin>");
        Write(Quad, "plugins/data/P1/P1_client.dll", "dll");
        Write(Quad, "plugins/data/P1/P1_lang.xml", "<language/>");
        Write(Quad, "plugins/data/P1/design_1/P1_design.xml", "<design/>");
        // There are two users: admin, a superuser in group 1, and gast, in group 3. Device 100
        // uses T1 with timer 7. The mytouch button switches 1003, and the plugin instance calls
        // 1005.
        Write(Project, "quadconfig/project.xml", "<project>"
            + "<header qcheader_co1=\"1001\" qcheader_co2=\"1002\" browserTimeout=\"5\" useDesign1=\"1\"/>"
            + "<users><user id=\"1\" caption=\"Admin\" name=\"admin\" pw=\"pw\" usergrp=\"1\" su=\"1\"/><user id=\"2\" caption=\"Gast\" name=\"gast\" pw=\"g\" usergrp=\"3\"/></users>"
            + "<floors><floor id=\"1\" text=\"Haus\" usergroup=\"5\"><floor id=\"2\" text=\"EG\" usergroup=\"5\"/></floor></floors>"
            + "<rooms><room id=\"10\" floorID=\"2\" text=\"Wohnen\" usergroup=\"5\"><device id=\"100\" usergroup=\"5\" caption=\"Licht\" visibleInIPhone=\"1\"/></room></rooms>"
            + "<devices><device id=\"100\" caption=\"Licht\" tpl=\"T1\" has_timer=\"1\" timer_id=\"7\"><slot id=\"sw\" value=\"1003\"/><slot id=\"st\" value=\"1004\"/><param id=\"ico\" value=\"light.xaml\"/></device></devices>"
            + "<functions><function id=\"F1\" caption=\"Alle\"><functiondevice id=\"1\" deviceid=\"100\" caption=\"Licht Wohnen\" usergrps=\"1\"/></function></functions>"
            + "<menues><menu id=\"M1\" line1=\"Raeume\" img=\"mnu_rooms.xaml\" usergrps=\"5\" list=\"1\"/></menues>"
            + "<mytouches><mytouch id=\"1\" mode=\"1\" usergrps=\"1\"><button id=\"B1\" caption=\"Licht\" img=\"btn_light.xaml\" op=\"2\" ko=\"1003\"/></mytouch></mytouches>"
            + "<browsers><browser id=\"1\" caption=\"Web\" usergrps=\"5\" urlmode=\"1\" url0=\"http://localhost/\"/></browsers>"
            + "<plugininstances><instance id=\"1\" parent=\"P1\" caption=\"Audio\" usergrps=\"1\" coCallPlugIn=\"1005\"/></plugininstances></project>");
        // Each line pairs a number with a project address. The transfer is expected to write the
        // pairs reversed, so 5003|1003 shows up as 1003|5003 in trans_ko.txt. An address missing
        // from this list is fatal, as a later test shows.
        Write(Project, "quadconfig/transfer/co.lst", "5001|1001\n5002|1002\n5003|1003\n5004|1004\n5005|1005\n");
        Write(Project, "quadconfig/plugins/links.xml", "<links><link plugin_id=\"1\" id=\"1004\" type=\"11001\"/></links>");
        Write(Project, "quadconfig/plugins/P1_1.xml", "<audio/>");
        // The logs folder is passed to the exe, so it has to exist beforehand.
        Directory.CreateDirectory(Path.Combine(root, "logs"));
    }

    public void Dispose()
    {
        Directory.Delete(root, true);
    }

    private static void Write(string dir, string name, string text)
    {
        string file = Path.Combine(dir, name);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
    }

    private string Read(string name)
    {
        return File.ReadAllText(Path.Combine(Project, name));
    }

    // Runs the transfer as the Experte starts it; returns transfer.log.
    private XmlDocument Transfer()
    {
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Quadtransfer.exe");
        string args = string.Format("\"{0}\" 230 submit \"{1}\" \"{2}\" \"{3}\"", exe, Path.Combine(root, "projects", "demo.hs4"), Quad, Path.Combine(root, "logs"));
        Process p = Process.Start(new ProcessStartInfo("mono", args) { UseShellExecute = false });
        // The run must end within 60 seconds. The exit code is not checked; the outcome is read
        // from transfer.log.
        Assert.True(p.WaitForExit(60000));
        var log = new XmlDocument();
        log.Load(Path.Combine(Project, "quadconfig", "transfer", "transfer.log"));
        return log;
    }

    private static string[] Keys(XmlDocument log)
    {
        // Returns the key of every message in log order, for presence checks.
        return log.SelectNodes("transfer/msgs/msg/@key").Cast<XmlNode>().Select(n => n.Value).ToArray();
    }

    [Fact]
    public void Transfer_WritesTheUploadTreeTimersAndState()
    {
        XmlDocument log = Transfer();
        Assert.Equal("0", log.SelectSingleNode("transfer/state").InnerText);
        XmlDocument client = new XmlDocument();
        client.LoadXml(Read("hsupload/quad/client/client_project.xml"));
        Assert.Equal("T1", ((XmlElement)client.SelectSingleNode("project/devices/device[@id='100']")).GetAttribute("template"));
        Assert.NotNull(client.SelectSingleNode("project/devices/device/connect[@slot='st' and @tag='1004']"));
        Assert.NotNull(client.SelectSingleNode("project/device_groups/device_group[@id='F1']/device[@text='Licht Wohnen']"));
        Assert.NotNull(client.SelectSingleNode("project/rooms/floor[@txt='Haus']/floor[@txt='EG']/room[@id='10']"));
        Assert.NotNull(client.SelectSingleNode("project/mytouches/mytouch/btn/cmd[@type='5' and @op='toggle']"));
        // The header's browserTimeout of 5 is expected as 300 here.
        Assert.Equal("300", ((XmlElement)client.SelectSingleNode("project/browsers")).GetAttribute("timeout"));
        Assert.Contains("project=\"P1_1.xml\"", Read("hsupload/quad/client/quad_plugin.xml"));
        Assert.Contains("<Grid />", Read("hsupload/quad/client/design_1/client_templates.xml"));
        Assert.True(File.Exists(Path.Combine(Project, "hsupload/quad/plugins/assembly/P1_client.dll")));
        Assert.Contains("1003|5003", Read("hsupload/quad/system/trans_ko.txt"));
        Assert.Contains("1005|1|1", Read("hsupload/quad/system/user_ko.txt"));
        Assert.Contains("\"admin\"|\"pw\"|1|1|0|0|0", Read("hsupload/quad/system/user_stamm.txt"));
        // The exact content for timer 7 is three lines, the last naming 5003, which is the co.lst
        // partner of slot sw's 1003. Carriage returns are stripped so the check holds with either
        // line ending.
        Assert.Equal("8115|7|7|0\n8116|7|1|\"Ein\"\n8117|7|1|1|1|5003|1\n", Read("quadconfig/transfer/timer.txt").Replace("\r", ""));

        // rights masks: user group N is bit 2^(N-1); the fixed files go to every group of a user
        Assert.Contains("\"favorites/usergroup_3.xml\"|4|4", Read("hsupload/quad/system/index_var.txt"));
        // Admin is in group 1 (bit 1) and gast in group 3 (bit 4), so the files for every user
        // carry 1 + 4 = 5.
        Assert.Contains("\"quad/client/client_project.xml\"|5", Read("hsupload/quad/system/index_fix.txt"));
        // Timer 7 is expected with mask 5, the same groups as above.
        Assert.Contains("7|5|5", Read("hsupload/quad/system/user_uhr.txt"));
    }

    [Fact]
    public void Transfer_KoMissingFromTheListIsFatal()
    {
        // This is the same list without 5003|1003, so the address on device 100's sw slot has no
        // partner.
        Write(Project, "quadconfig/transfer/co.lst", "5001|1001\n5002|1002\n5004|1004\n5005|1005\n");
        XmlDocument log = Transfer();
        // State 2 marks a fatal run. The message identifies the device by itemtype 3 and id 100.
        Assert.Equal("2", log.SelectSingleNode("transfer/state").InnerText);
        Assert.NotNull(log.SelectSingleNode("transfer/msgs/msg[@key='kfkotrans' and @itemtype='3' and @id='100']"));
    }

    [Fact]
    public void Transfer_TemplateTextsAfterACommentAndTheFirstOfTwoSameNamedIconsAreKept()
    {
        // The comment node before the first text must not stop the following entries from being
        // read.
        Write(Quad, "templates/data/T1/language.xml", "<language><!-- T1 --><text key=\"#tpl.off\" default=\"Off\"/></language>");
        Write(Quad, "templates/data/T1/design_1/template.xml", "<template/>");
        using (ZipOutputStream zip = new ZipOutputStream(File.Create(Path.Combine(Quad, "templates/data/T1/design_1/icons.zip"))))
        {
            zip.PutNextEntry(new ZipEntry("btn_light.xaml"));
            zip.Write(new byte[] { 1 }, 0, 1);
        }
        XmlDocument log = Transfer();
        Assert.Equal("0", log.SelectSingleNode("transfer/state").InnerText);
        Assert.Contains("#tpl.off", Read("hsupload/quad/client/client_language.xml"));
        using (ZipFile zip = new ZipFile(Path.Combine(Project, "hsupload/quad/client/design_1/client_icons.zip")))
        {
            // There are two entries, not three, and btn_light.xaml keeps size 3, so the first copy
            // added wins.
            Assert.Equal(2, zip.Count);
            Assert.Equal(3, zip.GetEntry("btn_light.xaml").Size);
        }
    }

    [Fact]
    public void Transfer_AllowsExactlyTheMaximumOfTimers()
    {
        // 199 timer devices (ids 301–499, timer ids 11–209) plus device 100 make 200 timers.
        // Device 600 has no timer.
        string timers = string.Concat(Enumerable.Range(1, 199).Select(i => "<device id=\"" + (300 + i) + "\" caption=\"T\" tpl=\"T1\" has_timer=\"1\" timer_id=\"" + (10 + i)
            + "\"><slot id=\"sw\" value=\"1003\"/><slot id=\"st\" value=\"1004\"/></device>"));
        Write(Project, "quadconfig/project.xml", Read("quadconfig/project.xml").Replace("</devices>", timers + "<device id=\"600\" caption=\"Ohne\" tpl=\"T1\"/></devices>"));
        XmlDocument log = Transfer();
        Assert.DoesNotContain("kfmaxtimers", Keys(log));
        Assert.Equal(200, Read("quadconfig/transfer/timer.txt").Split('\n').Count(l => l.StartsWith("8115|")));
        // Giving device 600 a timer makes 201, one over the limit, which adds kfmaxtimers.
        Write(Project, "quadconfig/project.xml", Read("quadconfig/project.xml").Replace("<device id=\"600\" caption=\"Ohne\" tpl=\"T1\"/>", "<device id=\"600\" caption=\"Mit\" tpl=\"T1\" has_timer=\"1\" timer_id=\"600\"/>"));
        Assert.Contains("kfmaxtimers", Keys(Transfer()));
    }

    [Fact]
    public void Transfer_DropsADeviceWithoutTemplate_AndSkipsABrokenTemplateXml()
    {
        string project = Read("quadconfig/project.xml").Replace("</devices>", "<device id=\"200\" caption=\"Rollo\" tpl=\"T9\"/></devices>");
        Write(Project, "quadconfig/project.xml", project);
        // The closing tags are missing, so this file is not well-formed XML.
        Write(Quad, "templates/data/T1/template.xml", "<template><Grid>");
        XmlDocument log = Transfer();
        // The missing template T9 is fatal (state 2, kftplnf for device 200). The broken
        // template.xml only adds kwxmlinv, not an exception message.
        Assert.Equal("2", log.SelectSingleNode("transfer/state").InnerText);
        Assert.NotNull(log.SelectSingleNode("transfer/msgs/msg[@key='kftplnf' and @id='200']"));
        Assert.Contains("kwxmlinv", Keys(log));
        Assert.DoesNotContain("kfexc", Keys(log));
        // The device without a template is left out of the client project, and the unparsable
        // template adds no template element.
        Assert.DoesNotContain("id=\"200\"", Read("hsupload/quad/client/client_project.xml"));
        Assert.DoesNotContain("<template id", Read("hsupload/quad/client/design_1/client_templates.xml"));
    }
}
