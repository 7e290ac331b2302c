/*
 * Holds the browser's settings, bookmarks and history in static in-memory collections backed by
 * compact JSON files in a per-user local application data folder. Load must run first: it creates
 * the folder, replaces each collection from its file, falls back to defaults when a file is
 * missing or unreadable, and passes the saved language to Loc. Each Save method rewrites one whole
 * file from the current collection and ignores write errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace LogosBrowser
{
    public class Bookmark { public string url { get; set; } public string title { get; set; } public string favicon { get; set; } }
    public class HistItem { public string url { get; set; } public string title { get; set; } public string favicon { get; set; } public long time { get; set; } }
    public class DownloadRec { public string name { get; set; } public string url { get; set; } public string state { get; set; } }

    public class Settings
    {
        public string theme { get; set; } = "light";
        public string engine { get; set; } = "google";
        public bool showBookmarksBar { get; set; } = true;
        public bool adblock { get; set; } = true;
        public bool showFullUrls { get; set; } = true;
        public string lang { get; set; } = "en";
    }

    public static class Store
    {
        static readonly string Dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LogosBrowser");
        static readonly JsonSerializerOptions J = new JsonSerializerOptions { WriteIndented = false };

        public static Settings Settings = new Settings();
        public static List<Bookmark> Bookmarks = new List<Bookmark>();
        public static List<HistItem> History = new List<HistItem>();
        public static List<DownloadRec> Downloads = new List<DownloadRec>();

        static string P(string f) => Path.Combine(Dir, f);

        public static void Load()
        {
            Directory.CreateDirectory(Dir);
            Settings = ReadOr<Settings>(P("settings.json"), new Settings());
            Bookmarks = ReadOr<List<Bookmark>>(P("bookmarks.json"), new List<Bookmark>());
            History = ReadOr<List<HistItem>>(P("history.json"), new List<HistItem>());
            Loc.Lang = Settings.lang;
        }
        static T ReadOr<T>(string path, T def)
        {
            // A missing file, a file containing JSON null, or any read or parse exception all
            // return def, so callers always get a usable object.
            try { if (File.Exists(path)) return JsonSerializer.Deserialize<T>(File.ReadAllText(path)) ?? def; } catch { }
            return def;
        }
        /// <summary>
        /// The folder is created only in Load; without it the write throws and the exception is
        /// swallowed, so nothing is saved.
        /// </summary>
        public static void SaveSettings() { try { File.WriteAllText(P("settings.json"), JsonSerializer.Serialize(Settings, J)); } catch { } }
        public static void SaveBookmarks() { try { File.WriteAllText(P("bookmarks.json"), JsonSerializer.Serialize(Bookmarks, J)); } catch { } }
        public static void SaveHistory() { try { File.WriteAllText(P("history.json"), JsonSerializer.Serialize(History, J)); } catch { } }

        public static bool IsBookmarked(string url) => Bookmarks.Exists(b => b.url == url);

        public static void AddHistory(string url, string title, string favicon)
        {
            if (string.IsNullOrEmpty(url) || url.StartsWith("logos://")) return;
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // This drops earlier entries for the same URL from the last 60 seconds, so a quick
            // reload moves the entry to the top instead of adding another. Visits at 0 and 45000
            // ms leave one entry; visits at 0 and 70000 ms leave two.
            History.RemoveAll(h => h.url == url && now - h.time < 60000);
            History.Insert(0, new HistItem { url = url, title = title ?? url, favicon = favicon ?? "", time = now });
            // The list is newest first, so keeping the first 1000 entries discards the oldest.
            if (History.Count > 1000) History = History.GetRange(0, 1000);
            SaveHistory();
        }
    }
}
