using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// Store and Loc hold static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LogosBrowser.Tests
{
    static class TestSetup
    {
        // Store reads LocalApplicationData once, when it is first used. On Linux that folder
        // follows XDG_DATA_HOME, so pointing it at a new temporary folder before any test runs
        // keeps the tests away from the real user data. The folder must exist, or GetFolderPath
        // answers an empty path.
        [ModuleInitializer]
        internal static void UseTemporaryDataFolder()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "logos-tests-" + Guid.NewGuid().ToString("N")));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir.FullName);
        }
    }

    /// <summary>Each test starts from the defaults, in English, with no stored data.</summary>
    public abstract class FreshStore
    {
        protected FreshStore()
        {
            Store.Settings = new Settings();
            Store.Bookmarks = new List<Bookmark>();
            Store.History = new List<HistItem>();
            Store.Downloads = new List<DownloadRec>();
            Loc.Lang = "en";
        }

        protected static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
