/*
 * Tests the Store history rules, saving and loading of the JSON data files, and Loc translation,
 * all on the static state that FreshStore resets. The files live under the temporary data folder
 * that TestSetup sets before Store first reads LocalApplicationData. DataFile builds the same file
 * paths so tests can damage them directly. The load tests expect one Load call to restore
 * settings, bookmarks, history and the language together.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace LogosBrowser.Tests
{
    public class StoreTests : FreshStore
    {
        static string DataFile(string name) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LogosBrowser", name);

        [Fact]
        public void AddHistoryKeepsNewestFirstAndDropsRepeatsWithinAMinute()
        {
            Store.AddHistory("https://a.example", "A", "");
            Store.AddHistory("https://b.example", null, null);
            Store.AddHistory("https://a.example", "A again", "");
            Store.AddHistory("", "Empty", "");
            Store.AddHistory("logos://history", "History", "");
            Assert.Equal(new[] { "https://a.example", "https://b.example" }, Store.History.Select(h => h.url));
            Assert.Equal("A again", Store.History[0].title);
            Assert.Equal("https://b.example", Store.History[1].title);

            // A visit older than a minute stays as its own entry.
            Store.History[0].time -= 61_000;
            // Moving the earlier visit 61 s back puts it outside the one-minute window.
            Store.AddHistory("https://a.example", "A", "");
            Assert.Equal(3, Store.History.Count);
        }

        [Fact]
        public void HistoryKeepsTheNewestThousand()
        {
            // Times rise with the index and all lie far more than a minute in the past.
            Store.History = Enumerable.Range(0, 1000).Select(i => new HistItem { url = "https://old" + i + ".example", time = Now - 1000 * 60_000 + i }).ToList();
            Store.AddHistory("https://new.example", "New", "");
            Assert.Equal(1000, Store.History.Count);
            Assert.Equal("https://new.example", Store.History[0].url);
            // The new visit goes to the front and old999, at the end of the list, is dropped, so
            // old998 is now last.
            Assert.Equal("https://old998.example", Store.History[999].url);
        }

        [Fact]
        public void SavedDataComesBackOnLoad()
        {
            Store.Load();
            Store.Settings = new Settings { lang = "vi", theme = "dark", engine = "bing", adblock = false };
            Store.Bookmarks.Add(new Bookmark { url = "https://a.example", title = "A" });
            Store.History.Add(new HistItem { url = "https://b.example", title = "B", time = 42 });
            Store.SaveSettings();
            Store.SaveBookmarks();
            Store.SaveHistory();

            // Clearing memory first shows that the values checked below come only from the files.
            Store.Settings = new Settings();
            Store.Bookmarks.Clear();
            Store.History.Clear();
            Store.Load();
            Assert.Equal(("vi", "dark", "bing", false), (Store.Settings.lang, Store.Settings.theme, Store.Settings.engine, Store.Settings.adblock));
            // Load also sets the language from the saved settings.
            Assert.Equal("vi", Loc.Lang);
            Assert.Equal("A", Assert.Single(Store.Bookmarks).title);
            Assert.Equal(42, Assert.Single(Store.History).time);
        }

        [Fact]
        public void MalformedOrNullFilesGiveTheDefaults()
        {
            // File.WriteAllText needs the LogosBrowser folder to exist, so Load runs before the
            // files are written.
            Store.Load();
            // Truncated JSON and a literal null each give the defaults instead of making Load
            // fail.
            File.WriteAllText(DataFile("settings.json"), "{\"theme\":");
            File.WriteAllText(DataFile("bookmarks.json"), "null");
            File.WriteAllText(DataFile("history.json"), "[{\"url\":");
            Store.Load();
            Assert.Equal(("light", "google", "en"), (Store.Settings.theme, Store.Settings.engine, Store.Settings.lang));
            Assert.Empty(Store.Bookmarks);
            Assert.Empty(Store.History);
            Assert.Equal("en", Loc.Lang);
        }

        [Fact]
        public void TranslatesWhileVietnameseIsChosen()
        {
            Assert.Equal("History", Loc.T("History"));
            Loc.Lang = "vi";
            Assert.Equal("Lịch sử", Loc.T("History"));
            // A key with no translation comes back unchanged. Format arguments are filled into the
            // translated text, so 5 gives '5 phút trước'.
            Assert.Equal("Not in the table", Loc.T("Not in the table"));
            Assert.Equal("5 phút trước", Loc.T("{0} min ago", 5));

            Loc.Lang = "fr";
            // A language other than vi, here fr, becomes vi, and vi toggles back to en.
            Loc.Toggle();
            Assert.Equal("vi", Loc.Lang);
            Loc.Toggle();
            Assert.Equal("en", Loc.Lang);
        }
    }
}
