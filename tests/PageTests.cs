using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace LogosBrowser.Tests
{
    public class PageTests : FreshStore
    {
        /// <summary>
        /// Every internal page plus one unknown address, so the theme checks also cover the
        /// not-found page.
        /// </summary>
        static readonly string[] Pages = { "logos://home", "logos://history", "logos://downloads", "logos://bookmarks", "logos://settings", "logos://security", "logos://about", "logos://nowhere" };

        // The list rows of a page, in order.
        static string[] Rows(string html) => html.Split("class='list-row'").Skip(1).ToArray();

        [Fact]
        public void HomeShowsGreetingShortcutsAndTheEngineInTheSearchBox()
        {
            // The hour is read before the page is built. Before 11 is morning, before 18 is
            // afternoon, and anything later is evening, so hour 10 gives 'Good morning' and hour
            // 18 gives 'Good evening'.
            int h = DateTime.Now.Hour;
            var html = Internal.Page("logos://home");
            Assert.Contains(h < 11 ? "Good morning" : h < 18 ? "Good afternoon" : "Good evening", html);
            // Exactly eight shortcut tiles, each matched below by its full opening tag with its
            // nav call.
            Assert.Equal(8, Regex.Matches(html, "<div class='sc' ").Count);
            foreach (var url in new[] { "https://www.google.com", "https://www.youtube.com", "https://www.facebook.com", "https://github.com", "https://vi.wikipedia.org", "https://chat.zalo.me", "https://baomoi.com", "https://chat.openai.com" })
                Assert.Contains($"<div class='sc' onclick=\"nav('{url}')\">", html);
            // The search box names the chosen engine. The last pair expects an engine value
            // outside the first three to be named like the default.
            foreach (var (engine, name) in new[] { ("google", "Google"), ("duckduckgo", "DuckDuckGo"), ("bing", "Bing"), ("yahoo", "Google") })
            {
                Store.Settings.engine = engine;
                Assert.Contains($"placeholder='Search with {name} or enter a URL'", Internal.Page("logos://home"));
            }
        }

        [Fact]
        public void HomeSaysTheAdBlockerIsOnOnlyWhileItIs()
        {
            // The ad blocker is on in the default settings.
            Assert.Contains("· Ad blocker is on", Internal.Page("logos://home"));
            Store.Settings.adblock = false;
            Assert.DoesNotContain("Ad blocker is on", Internal.Page("logos://home"));
        }

        [Fact]
        public void HistoryPageListsEntriesInStoreOrderWithTheirDeleteIndex()
        {
            // With no entries the page shows the empty message and a count of zero.
            var empty = Internal.Page("logos://history");
            Assert.Contains("No browsing history yet", empty);
            Assert.Contains("0 items", empty);

            // The newer entry is added first, so store order and newest-first order agree here.
            // The index in each delete message is the entry's list position.
            Store.History.Add(new HistItem { url = "https://new.example", title = "New", time = Now });
            Store.History.Add(new HistItem { url = "https://old.example", title = "Old", time = Now - 7_200_000 });
            var html = Internal.Page("logos://history");
            Assert.DoesNotContain("No browsing history yet", html);
            Assert.Contains("2 items", html);
            var rows = Rows(html);
            Assert.Equal(2, rows.Length);
            Assert.Contains("nav('https://new.example')", rows[0]);
            Assert.Contains("<span class='lr-time'>just now</span>", rows[0]);
            Assert.Contains("msg({action:'delHistory',i:0})", rows[0]);
            Assert.Contains("nav('https://old.example')", rows[1]);
            // 7,200,000 ms is exactly two hours, which TimeAgo writes as '2 hr ago'.
            Assert.Contains("<span class='lr-time'>2 hr ago</span>", rows[1]);
            Assert.Contains("msg({action:'delHistory',i:1})", rows[1]);
        }

        [Fact]
        public void BookmarksPageListsBookmarksWithTheirDeleteIndex()
        {
            Assert.Contains("No bookmarks yet", Internal.Page("logos://bookmarks"));
            Assert.False(Store.IsBookmarked("https://a.example"));

            Store.Bookmarks.Add(new Bookmark { url = "https://a.example", title = "A" });
            Store.Bookmarks.Add(new Bookmark { url = "https://b.example", title = "B" });
            var html = Internal.Page("logos://bookmarks");
            Assert.DoesNotContain("No bookmarks yet", html);
            var rows = Rows(html);
            Assert.Equal(2, rows.Length);
            Assert.Contains("<span class='lr-title'>A</span>", rows[0]);
            Assert.Contains("msg({action:'delBookmark',i:0})", rows[0]);
            Assert.Contains("nav('https://b.example')", rows[1]);
            Assert.Contains("msg({action:'delBookmark',i:1})", rows[1]);
            Assert.True(Store.IsBookmarked("https://a.example"));
            // IsBookmarked matches the address exactly, so the same address with a trailing slash
            // counts as not bookmarked.
            Assert.False(Store.IsBookmarked("https://a.example/"));
        }

        [Fact]
        public void DownloadsPageListsNameAddressAndState()
        {
            Assert.Contains("No downloads in this session yet", Internal.Page("logos://downloads"));

            Store.Downloads.Add(new DownloadRec { name = "file.zip", url = "https://d.example/file.zip", state = "Completed" });
            var rows = Rows(Internal.Page("logos://downloads"));
            Assert.Single(rows);
            // Title, address and state sit in adjacent spans of one row, in that order.
            Assert.Contains("<span class='lr-title'>file.zip</span><span class='lr-url'>https://d.example/file.zip</span><span class='lr-time'>Completed</span>", rows[0]);
        }

        [Fact]
        public void SettingsPageShowsTheStoredChoices()
        {
            // Doubled braces give literal braces in the interpolated string. This matches a
            // checkbox that is checked and sends a set message for the given key.
            static bool Checked(string html, string key) => html.Contains($"<input type='checkbox' checked onchange=\"msg({{action:'set',key:'{key}'");
            Store.Settings = new Settings { lang = "vi", engine = "bing", theme = "dark", showBookmarksBar = false, showFullUrls = true, adblock = false };
            var html = Internal.Page("logos://settings");
            Assert.Contains("<option value='vi' selected>", html);
            Assert.Contains("<option value='en'>", html);
            Assert.Contains("<option value='bing' selected>", html);
            Assert.Contains("<option value='google'>", html);
            // The theme checkbox is checked while the theme is dark.
            Assert.True(Checked(html, "theme"));
            Assert.True(Checked(html, "showFullUrls"));
            Assert.False(Checked(html, "showBookmarksBar"));
            Assert.False(Checked(html, "adblock"));
        }

        [Fact]
        public void OnlyTheDarkThemeMakesPagesDark()
        {
            Store.Settings.theme = "dark";
            foreach (var url in Pages) Assert.Contains("<html data-theme='dark'>", Internal.Page(url));
            // The theme comparison is case-sensitive: 'Dark' gives the light theme on every page.
            Store.Settings.theme = "Dark";
            foreach (var url in Pages) Assert.Contains("<html data-theme='light'>", Internal.Page(url));
        }

        [Fact]
        public void SecurityAboutAndUnknownPages()
        {
            var sec = Internal.Page("logos://security");
            // The sample element must be present and must come before the script that defines
            // hash.
            Assert.True(sec.IndexOf("id='sample'") >= 0 && sec.IndexOf("id='sample'") < sec.IndexOf("function hash("));
            // The about page shows the running .NET version.
            Assert.Contains(Environment.Version.ToString(), Internal.Page("logos://about"));
            // Addresses must match exactly: different case or a trailing slash gives the not-found
            // page.
            foreach (var url in new[] { "logos://nowhere", "logos://Home", "logos://home/" })
                Assert.Contains("Page not found", Internal.Page(url));
        }

        [Fact]
        public void PagesFollowTheLanguage()
        {
            Loc.Lang = "vi";
            // Decoding first lets the checks pass whether the Vietnamese text is written directly
            // or as HTML entities.
            var html = WebUtility.HtmlDecode(Internal.Page("logos://history"));
            Assert.Contains("Lịch sử", html);
            Assert.Contains("Chưa có lịch sử duyệt web", html);
            Assert.DoesNotContain("No browsing history yet", html);
        }

        [Fact]
        public void AddressesAndTitlesAreEscapedInTextAndInTheNavCall()
        {
            // The address holds a double quote, an apostrophe, a closing parenthesis and a tag.
            // Any of these could end the nav string or the attribute if left as is.
            const string url = "https://x.example/?q=\"');<b>";
            Store.History.Add(new HistItem { url = url, title = "<i>t", time = Now });
            Store.Bookmarks.Add(new Bookmark { url = url, title = "<i>t" });
            foreach (var page in new[] { "logos://history", "logos://bookmarks" })
            {
                var row = Rows(Internal.Page(page))[0];
                Assert.Contains("onclick=\"nav('https://x.example/?q=\\u0022\\u0027);\\u003Cb\\u003E')\"", row);
                Assert.Contains("<span class='lr-url'>https://x.example/?q=&quot;&#39;);&lt;b&gt;</span>", row);
                Assert.Contains("<span class='lr-title'>&lt;i&gt;t</span>", row);
                Assert.DoesNotContain("<b>", row);
            }
        }

        [Fact]
        public void TimeAgoBuckets()
        {
            // 59 s is under a minute, 119 s rounds down to 1 min, and a time in the future also
            // reads 'just now'.
            Assert.Equal("just now", Internal.TimeAgo(Now - 59_000));
            Assert.Equal("1 min ago", Internal.TimeAgo(Now - 119_000));
            Assert.Equal("2 hr ago", Internal.TimeAgo(Now - 7_200_000));
            Assert.Equal("40 days ago", Internal.TimeAgo(Now - 40L * 86_400_000));
            Assert.Equal("just now", Internal.TimeAgo(Now + 3_600_000));
        }
    }
}
