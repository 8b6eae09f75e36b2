// Tests of config_lib (004): translation, on which the config system's start rests.
using System.IO;
using de.welvavia.config_lib;
using Xunit;

public class ConfigLibTests
{
    [Fact]
    public void Translate_TakesLanguageEntryThenDefaultThenKey()
    {
        // One section "#system" with two texts. Only wincaption has a German entry, while root has
        // just a default.
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "<language><section key=\"#system\">"
            + "<text key=\"wincaption\" default=\"Config system\"><lang id=\"de\" value=\"Systemverwaltung\"/></text>"
            + "<text key=\"root\" default=\"Quad\"/></section></language>");
        // Lookup order: the lang entry for LanguageCode, then the default attribute, then the full
        // key returned unchanged. A key is the section key, a dot and the text key.
        var lng = new CTranslate { LanguageCode = "de" };
        lng.Open(file);
        Assert.Equal("Systemverwaltung", lng.Translate("#system.wincaption"));
        Assert.Equal("Quad", lng.Translate("#system.root"));
        Assert.Equal("#system.unknown", lng.Translate("#system.unknown"));
        File.Delete(file);
    }

    [Fact]
    public void Mutex_OfARunningCopyIsFoundByItsKey()
    {
        // Different names must give different keys, so the two programs' mutexes never collide.
        string key = CMutex.CreateKey(string.Empty, "QCSYSTEM-TEST");
        Assert.False(CMutex.Exist(key));
        Assert.True(CMutex.Create(key));
        Assert.True(CMutex.Exist(key));
        Assert.NotEqual(key, CMutex.CreateKey(string.Empty, "QCONFIG"));
        // Free must release the mutex that Create took. A fresh thread checks this, because the
        // owning thread would get the mutex back anyway.
        CMutex.Free();
        Assert.True(OtherThreadTakes(key));   // released whole

        using (var held = new System.Threading.ManualResetEvent(false))
        using (var done = new System.Threading.ManualResetEvent(false))
        {
            // This thread owns the named mutex until done is set, so Create in the test thread
            // must fail while it is held elsewhere.
            var holder = new System.Threading.Thread(() => { var m = new System.Threading.Mutex(true, key); held.Set(); done.WaitOne(); m.ReleaseMutex(); });
            holder.Start();
            held.WaitOne();
            Assert.False(CMutex.Create(key));
            CMutex.Free();   // nothing of its own to release
            done.Set();
            holder.Join();
        }
    }

    private static bool OtherThreadTakes(string key)
    {
        bool taken = false;
        // A Mutex is owned per thread and can be taken again by its owner. Only another thread
        // trying with a zero timeout shows whether it was really released.
        var t = new System.Threading.Thread(() => { using (var m = new System.Threading.Mutex(false, key)) { taken = m.WaitOne(0); if (taken) m.ReleaseMutex(); } });
        t.Start();
        t.Join();
        return taken;
    }
}
