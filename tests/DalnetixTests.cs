// Tests of the parts of dalnetix (005) that run without WPF: the client translation, the calendar week of the charts, wind speeds, colour pad settings.
using System;
using System.Globalization;
using System.Linq;
using dalnetix.Core.Extension;
using System.IO;
using System.Threading;
using Selsatia.Utils;
using Xunit;

public class DalnetixTests
{
    [Fact]
    public void Translate_ReadsTheClientLanguageFileOfTheTransfer()
    {
        // Before any file is loaded, keys come back unchanged.
        Assert.Equal("#back", dalnetix.CTranslate.translate("#back"));
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><language>"
            + "<text key=\"#back\" default=\"Back\"><lang id=\"de\" value=\"Zurück\"/></text>"
            + "<text key=\"#mo\" default=\"Mo\"/></language>");
        // The file is deleted right after loading, so the texts must be kept in memory.
        dalnetix.CTranslate.load(file, "de");
        File.Delete(file);
        Assert.Equal("Zurück", dalnetix.CTranslate.translate("#back"));
        Assert.Equal("Mo", dalnetix.CTranslate.translate("#mo"));
        // An unknown "#" key, a key without "#" and null all come back as given.
        Assert.Equal("#unknown", dalnetix.CTranslate.translate("#unknown"));
        Assert.Equal("back", dalnetix.CTranslate.translate("back"));
        Assert.Null(dalnetix.CTranslate.translate(null));
    }

    [Fact]
    public void CalendarWeek_CountsTheWeeksAroundTheTurnOfTheYear()
    {
        // GetCalendarWeek follows the current culture, so de-DE is set and then restored in
        // finally for later tests. The Monday at the end of December is then week 1 of the next
        // year.
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            DateUtils.CalendarWeek week = DateUtils.GetCalendarWeek(new DateTime(2024, 12, 30));
            Assert.Equal(new[] { 2025, 1 }, new[] { week.Year, week.Week });
            week = DateUtils.GetCalendarWeek(new DateTime(2024, 6, 12));
            Assert.Equal(new[] { 2024, 24 }, new[] { week.Year, week.Week });
        }
        finally { Thread.CurrentThread.CurrentCulture = culture; }
        // The German variant needs no culture. A Sunday early in January still belongs to week 53
        // of the year before.
        DateUtils.CalendarWeek german = DateUtils.GetGermanCalendarWeek(new DateTime(2021, 1, 3));
        Assert.Equal(new[] { 2020, 53 }, new[] { german.Year, german.Week });
    }

    [Fact]
    public void Beaufort_ConvertsEveryUnitToMetresPerSecondFirst()
    {
        // Every value is about 10 m/s: 36 km/h ÷ 3.6 = 10, 22.37 mph × 0.44704 ≈ 10.0 and 19.44 kn
        // × 0.51444 ≈ 10.0. Each gives Beaufort 5, whose range is about 8.0 to 10.7 m/s.
        Assert.Equal(5, 10.0.ToBeaufort(dalnetix.Core.SpeedUnit.MeterPerSecond));
        Assert.Equal(5, 36.0.ToBeaufort(dalnetix.Core.SpeedUnit.KilometerPerHour));
        Assert.Equal(5, 22.37.ToBeaufort(dalnetix.Core.SpeedUnit.MilesPerHour));
        Assert.Equal(5, 19.44.ToBeaufort(dalnetix.Core.SpeedUnit.Knots));
    }

    [Fact]
    public void ColorPadSettings_EachSetReadsOnlyItsOwnPresets()
    {
        // as CColorPadPopup.onLoadUserSettings reads the user's colorpad element
        var xml = System.Xml.XmlReader.Create(new StringReader("<colorpad><set id=\"1\"><rgb_preset id=\"1\" red=\"255\"/></set>"
            + "<set id=\"2\"/><set id=\"3\"><rgb_preset id=\"1\" green=\"9\"/><rgb_preset id=\"2\" blue=\"7\"/></set></colorpad>"));
        // Each ColorSet is built from the reader while it stands on a set element. The counts 1,
        // 0, 2 show that the empty set 2 takes none of set 3's presets. Attributes that are given,
        // such as red 255 and blue 7, are read per preset.
        var sets = new System.Collections.Generic.List<dalnetix.UI.Popup.ColorSet>();
        while (xml.Read())
            if (xml.NodeType == System.Xml.XmlNodeType.Element && xml.Name == "set")
                sets.Add(new dalnetix.UI.Popup.ColorSet(xml));
        Assert.Equal(new[] { 1, 2, 3 }, sets.Select(set => set.ID));
        Assert.Equal(new[] { 1, 0, 2 }, sets.Select(set => set.ColorPresets.Count));
        Assert.Equal(255, sets[0].ColorPresets[0].RGB.ColorRed);
        Assert.Equal(7, sets[2].ColorPresets[1].RGB.ColorBlue);
    }
}
