// Tests of the ETS4 extractor (003) through Main, on .knxproj files built here.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using HomeServerEts4XmlExtractorApp;
using ICSharpCode.SharpZipLib.Zip;
using Selsatia.HomeServer.Ets4Xml2Hsxml2;
using Xunit;

/// <summary>
/// Builds a .knxproj archive in a fresh temporary folder, drives the extractor's Main with the L, G
/// and C commands, and checks the exit code and the XML or hsxml2 files it writes. The archive
/// holds one open project, P-0001, as a folder, and one protected project, P-0002, as a
/// password-encrypted inner zip. The tests expect the result file's result/state to match Main's
/// return value. xUnit creates a new instance per test, so each test gets its own archive, and
/// Dispose deletes the whole folder.
/// </summary>
public class ExtractorTests : IDisposable
{
    /// <summary>
    /// The GUID in the name keeps test instances from sharing a folder.
    /// </summary>
    private readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ets-" + Guid.NewGuid().ToString("N"))).FullName;
    private readonly string knxproj;

    private const string Ns = "http://knx.org/xml/project/11";

    private static string ProjectXml(string id, string name)
    {
        return "<KNX xmlns=\"" + Ns + "\" CreatedBy=\"ETS4\"><Project Id=\"" + id + "\"><ProjectInformation Name=\"" + name + "\" GroupAddressStyle=\"ThreeLevel\"/></Project></KNX>";
    }

    private static string DataXml(string id)
    {
        // Ranges nest by address: Licht (2048–4095) holds EG (2048–2303) with the single address
        // 2049, and Jalousie (4096–6143) is empty, so a project has two top-level ranges. In
        // three-level form, 2049 = 1×2048 + 0×256 + 1 is expected as 1/0/1.
        return "<KNX xmlns=\"" + Ns + "\"><Project Id=\"" + id + "\"><Installations><Installation Name=\"\"><GroupAddresses><GroupRanges>"
            + "<GroupRange Name=\"Licht\" RangeStart=\"2048\" RangeEnd=\"4095\"><GroupRange Name=\"EG\" RangeStart=\"2048\" RangeEnd=\"2303\">"
            + "<GroupAddress Id=\"" + id + "-0_GA-1\" Address=\"2049\" Name=\"Kueche schalten\" DatapointType=\"DPST-1-1\"/></GroupRange></GroupRange>"
            + "<GroupRange Name=\"Jalousie\" RangeStart=\"4096\" RangeEnd=\"6143\"/></GroupRanges></GroupAddresses></Installation></Installations></Project></KNX>";
    }

    private static void Add(ZipOutputStream zip, string name, byte[] data)
    {
        zip.PutNextEntry(new ZipEntry(name));
        zip.Write(data, 0, data.Length);
        zip.CloseEntry();
    }

    public ExtractorTests()
    {
        var inner = new MemoryStream();
        // Setting Password makes SharpZipLib encrypt both entries. IsStreamOwner false leaves the
        // memory stream open when the zip is disposed. The central directory is written only on
        // that disposal, so ToArray is called after the block.
        using (var zip = new ZipOutputStream(inner) { Password = "geheim", IsStreamOwner = false })
        {
            Add(zip, "Project.xml", Encoding.UTF8.GetBytes(ProjectXml("P-0002", "Geschuetzt")));
            Add(zip, "0.xml", Encoding.UTF8.GetBytes(DataXml("P-0002")));
        }
        // The outer archive is unencrypted. The protected project exists only as the nested
        // P-0002.zip, with Project.xml at its root rather than in a P-0002 folder.
        knxproj = Path.Combine(root, "export.knxproj");
        using (var zip = new ZipOutputStream(File.Create(knxproj)))
        {
            Add(zip, "knx_master.xml", Encoding.UTF8.GetBytes("<KNX xmlns=\"" + Ns + "\"><MasterData/></KNX>"));
            Add(zip, "P-0001/project.xml", Encoding.UTF8.GetBytes(ProjectXml("P-0001", "Offen")));
            Add(zip, "P-0001/0.xml", Encoding.UTF8.GetBytes(DataXml("P-0001")));
            Add(zip, "P-0002.zip", inner.ToArray());
        }
    }

    public void Dispose()
    {
        Directory.Delete(root, true);
    }

    private string File_(string name) { return Path.Combine(root, name); }

    private static XmlDocument Load(string file)
    {
        var doc = new XmlDocument();
        doc.Load(file);
        return doc;
    }

    [Fact]
    public void Help_IsShownWithoutArguments()
    {
        var output = new StringWriter();
        // The finally block puts a standard-output writer back, so later tests do not write into
        // this StringWriter.
        Console.SetOut(output);
        try { Assert.Equal(1, HomeServerEts4XmlExtractor.Main(new[] { "/?" })); }
        finally { Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true }); }
        Assert.Contains("This tool provides 3 funcionalties", output.ToString());
    }

    [Fact]
    public void List_WritesEveryProjectWithTheStructureOfTheOpenOnes()
    {
        Assert.Equal(0, HomeServerEts4XmlExtractor.Main(new[] { "L", knxproj, File_("result.xml") }));
        XmlDocument result = Load(File_("result.xml"));
        Assert.Equal("0", result.SelectSingleNode("result/state").InnerText);
        XmlElement open = (XmlElement)result.SelectSingleNode("result/projects/project[@id='P-0001']");
        Assert.Equal("Offen", open.GetAttribute("name"));
        Assert.Equal("0", open.GetAttribute("protected"));
        // The path follows the range nesting from DataXml.
        XmlElement ga = (XmlElement)open.SelectSingleNode("grouprange[@name='Licht']/grouprange[@name='EG']/groupaddress");
        Assert.Equal("1/0/1", ga.GetAttribute("address"));
        Assert.Equal("Kueche schalten", ga.GetAttribute("name"));
        Assert.Equal(2, open.SelectNodes("grouprange").Count);
        // Without a password, the protected project is still listed, but only with protected=1, an
        // empty name and no group ranges.
        XmlElement locked = (XmlElement)result.SelectSingleNode("result/projects/project[@id='P-0002']");
        Assert.Equal("1", locked.GetAttribute("protected"));
        Assert.Equal("", locked.GetAttribute("name"));
        Assert.False(locked.HasChildNodes);
    }

    [Fact]
    public void GroupAddressStructure_OpensTheProtectedProject_WrongPasswordHasItsOwnCode()
    {
        // The fourth and fifth arguments are the project id and the password. /log is an extra
        // trailing option.
        Assert.Equal(0, HomeServerEts4XmlExtractor.Main(new[] { "G", knxproj, File_("result.xml"), "P-0002", "geheim", "/log" }));
        XmlDocument result = Load(File_("result.xml"));
        XmlElement project = (XmlElement)result.SelectSingleNode("result/projects/project");
        Assert.Equal("Geschuetzt", project.GetAttribute("name"));
        Assert.Equal("1/0/1", ((XmlElement)project.SelectSingleNode(".//groupaddress")).GetAttribute("address"));

        // A wrong password returns 6 and still writes a result file carrying state 6.
        Assert.Equal(6, HomeServerEts4XmlExtractor.Main(new[] { "G", knxproj, File_("wrong.xml"), "P-0002", "falsch" }));
        Assert.Equal("6", Load(File_("wrong.xml")).SelectSingleNode("result/state").InnerText);
        Assert.Equal(6, HomeServerEts4XmlExtractor.Main(new[] { "C", knxproj, File_("p.hsxml2"), File_("r.xml"), "P-0002" }));
    }

    [Fact]
    public void WrongPasswordsThatPassZipCryptosCheckByte_StillGiveTheWrongPasswordCode()
    {
        // about one wrong password in 256 passes the one-byte check and fails later while inflating or parsing
        for (int i = 0; i < 2000; i++)
        {
            // With 2000 passwords at about one in 256, roughly eight get past the check byte. So
            // both G and C are exercised on the late failure path as well as the early one.
            Assert.Equal(6, HomeServerEts4XmlExtractor.Main(new[] { "G", knxproj, File_("g.xml"), "P-0002", "falsch" + i }));
            Assert.Equal("6", Load(File_("g.xml")).SelectSingleNode("result/state").InnerText);
            Assert.Equal(6, HomeServerEts4XmlExtractor.Main(new[] { "C", knxproj, File_("p.hsxml2"), File_("c.xml"), "P-0002", "falsch" + i }));
            Assert.Equal("6", Load(File_("c.xml")).SelectSingleNode("result/state").InnerText);
        }
    }

    [Fact]
    public void Convert_WritesTheHsxml2FileAndTheState()
    {
        Assert.Equal(0, HomeServerEts4XmlExtractor.Main(new[] { "C", knxproj, File_("p.hsxml2"), File_("result.xml"), "P-0001" }));
        XmlDocument hsxml = Load(File_("p.hsxml2"));
        Assert.Equal("2", hsxml.DocumentElement.GetAttribute("version"));
        Assert.Equal("Offen", ((XmlElement)hsxml.SelectSingleNode("hsxml/project")).GetAttribute("name"));
        // raw keeps the plain number 2049 rather than 1/0/1.
        Assert.Equal("2049", ((XmlElement)hsxml.SelectSingleNode("//groupaddress")).GetAttribute("raw"));
        Assert.Equal("0", Load(File_("result.xml")).SelectSingleNode("result/state").InnerText);

        Assert.Equal(0, HomeServerEts4XmlExtractor.Main(new[] { "c", knxproj, File_("q.hsxml2"), File_("result.xml"), "P-0002", "geheim", "/log" }));
        Assert.Equal("Geschuetzt", ((XmlElement)Load(File_("q.hsxml2")).SelectSingleNode("hsxml/project")).GetAttribute("name"));
    }

    [Fact]
    public void ErrorPaths_GiveTheirExitCodes()
    {
        // The expected codes are: 1 for an unknown command; 2 for a wrong argument count (too few
        // for L or G, too many for C); 3 for a missing archive; 4 for a file that is not a zip; 5
        // for an unknown project id; 7 for a result path in a folder that does not exist.
        Assert.Equal(1, HomeServerEts4XmlExtractor.Main(new[] { "X", knxproj }));
        Assert.Equal(2, HomeServerEts4XmlExtractor.Main(new[] { "L", knxproj }));
        Assert.Equal(2, HomeServerEts4XmlExtractor.Main(new[] { "G", knxproj, File_("r.xml"), "P-0002" }));
        Assert.Equal(2, HomeServerEts4XmlExtractor.Main(new[] { "C", knxproj, "a", "b", "c", "d", "e", "f" }));
        Assert.Equal(3, HomeServerEts4XmlExtractor.Main(new[] { "L", File_("missing.knxproj"), File_("r.xml") }));
        // The state is written even when the archive itself is missing.
        Assert.Equal("3", Load(File_("r.xml")).SelectSingleNode("result/state").InnerText);
        File.WriteAllText(File_("plain.knxproj"), "no zip");
        Assert.Equal(4, HomeServerEts4XmlExtractor.Main(new[] { "L", File_("plain.knxproj"), File_("r.xml") }));
        Assert.Equal(5, HomeServerEts4XmlExtractor.Main(new[] { "C", knxproj, File_("p.hsxml2"), File_("r.xml"), "P-0009" }));
        Assert.Equal(7, HomeServerEts4XmlExtractor.Main(new[] { "L", knxproj, Path.Combine(root, "no", "dir", "r.xml") }));
        // NoErrorSet maps to 1, the same number as the usage error.
        Assert.Equal(new[] { 0, 1, 6 }, new[] { ErrorCode.Success, ErrorCode.NoErrorSet, ErrorCode.WrongPassword }.Select(ExtractorBase.GetNumberForErrorCode));
    }
}
