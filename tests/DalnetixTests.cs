// Tests of the parts of dalnetix (005) that run without WPF: the client translation and the calendar week of the charts.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Selsatia.Utils;
using Xunit;

public class DalnetixTests
{
    [Fact]
    public void Translate_ReadsTheClientLanguageFileOfTheTransfer()
    {
        Assert.Equal("#back", dalnetix.CTranslate.translate("#back"));
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><language>"
            + "<text key=\"#back\" default=\"Back\"><lang id=\"de\" value=\"Zurück\"/></text>"
            + "<text key=\"#mo\" default=\"Mo\"/></language>");
        dalnetix.CTranslate.load(file, "de");
        File.Delete(file);
        Assert.Equal("Zurück", dalnetix.CTranslate.translate("#back"));
        Assert.Equal("Mo", dalnetix.CTranslate.translate("#mo"));
        Assert.Equal("#unknown", dalnetix.CTranslate.translate("#unknown"));
        Assert.Equal("back", dalnetix.CTranslate.translate("back"));
        Assert.Null(dalnetix.CTranslate.translate(null));
    }

    [Fact]
    public void CalendarWeek_CountsTheWeeksAroundTheTurnOfTheYear()
    {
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
        DateUtils.CalendarWeek german = DateUtils.GetGermanCalendarWeek(new DateTime(2021, 1, 3));
        Assert.Equal(new[] { 2020, 53 }, new[] { german.Year, german.Week });
    }
}
