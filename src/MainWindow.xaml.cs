using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace LogosBrowser
{
    public partial class MainWindow : Window
    {
        // ============== tabs ==============
        private class Tab
        {
            /// <summary>
            /// Hosted in ContentGrid; Activate makes the active tab's control Visible and collapses
            /// the others.
            /// </summary>
            public WebView2 Wv;
            /// <summary>
            /// Background is set from a FindResource snapshot, so Activate and ApplyTheme must
            /// reassign it whenever the tab or theme changes.
            /// </summary>
            public Border Chip;
            public TextBlock Title;
            public string Url = "logos://home";
            /// <summary>
            /// True while the tab shows a locally rendered page. It decides title updates, whether
            /// web messages are accepted, whether bookmarking is allowed and how reload works.
            /// </summary>
            public bool Internal = true;
        }
        /// <summary>
        /// Kept in strip order; CloseTab and CycleTab rely on these indices to pick a neighbour.
        /// </summary>
        private readonly List<Tab> _tabs = new List<Tab>();
        /// <summary>
        /// Null only until the first tab is created at Loaded; many handlers guard against that
        /// null.
        /// </summary>
        private Tab _active;
        /// <summary>
        /// One folder shared by every tab's WebView2, so cookies and cache are common to all tabs
        /// and kept between runs.
        /// </summary>
        private readonly string _userData = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "LogosBrowser", "WebView2");

        private Popup _omniPopup;
        private ListBox _omniList;
        /// <summary>
        /// Raised while UpdateAddr writes the address box, so a programmatic change does not open
        /// suggestions.
        /// </summary>
        private bool _suppressOmni;
        /// <summary>
        /// Makes sure the first tab is created once even if Loaded is raised again.
        /// </summary>
        private bool _started;

        public MainWindow()
        {
            // Settings must be loaded first, because the language, theme, bookmarks bar and later
            // handlers all read Store.Settings.
            Store.Load();
            Loc.Lang = Store.Settings.lang;
            InitializeComponent();
            // Does nothing if the folder already exists; it must exist before any WebView2 is
            // created with it.
            Directory.CreateDirectory(_userData);
            TryLoadIcon();

            // swallow mouse-ups that arrive within 120 ms of the previous one
            PreviewMouseLeftButtonUp += (s, e) =>
            {
                int dt = e.Timestamp - _lastUpStamp;
                // A swallowed mouse-up does not update the stamp. With ups at 1000, 1080 and 1150
                // ms, the second (dt 80) is dropped and the third (dt 150 from 1000) passes. A
                // negative dt, as from a wrapped timestamp, is let through.
                if (_haveUp && dt >= 0 && dt < 120) { e.Handled = true; return; }
                _haveUp = true; _lastUpStamp = e.Timestamp;
            };

            NewTabBtn.Click += (s, e) => RequestNewTab();
            // History is only used once the core exists; before initialization the click does
            // nothing.
            BackBtn.Click    += (s, e) => { var w = _active?.Wv; if (w?.CoreWebView2 != null && w.CanGoBack) w.GoBack(); };
            FwdBtn.Click     += (s, e) => { var w = _active?.Wv; if (w?.CoreWebView2 != null && w.CanGoForward) w.GoForward(); };
            // Local pages came from NavigateToString, so reloading means rendering Internal.Page
            // again rather than calling Reload.
            RelBtn.Click     += (s, e) => { var t = _active; if (t == null) return; if (t.Internal) ShowInternal(t, t.Url); else t.Wv?.Reload(); };
            HomeBtn.Click    += (s, e) => Navigate(_active, "logos://home");
            DlBtn.Click      += (s, e) => Navigate(_active, "logos://downloads");
            MenuBtn.Click    += (s, e) => Navigate(_active, "logos://settings");
            ShieldBtn.Click  += (s, e) => Navigate(_active, "logos://security");
            StarBtn.Click    += (s, e) => ToggleBookmark();
            // Each toggle saves at once and re-renders the active local page, so a settings page
            // shows the new value.
            AdblockBtn.Click += (s, e) => { Store.Settings.adblock = !Store.Settings.adblock; Store.SaveSettings(); RerenderInternal(); };
            ThemeBtn.Click   += (s, e) => { Store.Settings.theme = Store.Settings.theme == "dark" ? "light" : "dark"; Store.SaveSettings(); ApplyTheme(); RerenderInternal(); };
            LangBtn.Click    += (s, e) => { Loc.Toggle(); Store.Settings.lang = Loc.Lang; Store.SaveSettings(); ApplyChrome(); RerenderInternal(); };

            // Must run before UpdateAddr or the key and focus handlers touch _omniPopup or
            // _omniList.
            SetupOmni();
            AddrBox.TextChanged += (s, e) => { if (!_suppressOmni) UpdateOmni(); };
            AddrBox.PreviewKeyDown += OnAddrKey;
            // Closing on focus loss also makes FetchSuggest's late results skip reopening, since
            // it rechecks IsKeyboardFocused. A suggestion row takes focus on mouse down, so the
            // popup stays open until the click's mouse up commits it.
            AddrBox.LostKeyboardFocus += (s, e) => { if (!(e.NewFocus is ListBoxItem li && _omniList.Items.Contains(li))) _omniPopup.IsOpen = false; };

            // A window-level preview handler sees keys before the focused control, so shortcuts
            // also work while the address box has focus.
            PreviewKeyDown += OnShortcut;

            // No tab exists yet, so ApplyTheme's chip loop does nothing here; the first tab's chip
            // gets its colour in Activate.
            ApplyTheme();
            ApplyChrome();
            RenderBookmarksBar();

            // The first tab is created on Loaded rather than in the constructor.
            Loaded += (s, e) =>
            {
                if (_started) return;
                _started = true;
                NewTab(null);
            };
        }

        private void RequestNewTab() => NewTab(null);
        private void RequestCloseTab(Tab tab) => CloseTab(tab);

        // ============== tab / webview lifecycle ==============
        private void NewTab(string url)
        {
            // CreationProperties must be set before the core is created by
            // EnsureCoreWebView2Async. The control starts collapsed until Activate shows it.
            var wv = new WebView2 { CreationProperties = new CoreWebView2CreationProperties { UserDataFolder = _userData }, Visibility = Visibility.Collapsed };
            ContentGrid.Children.Add(wv);

            var title = new TextBlock { Text = Loc.T("New tab"), MaxWidth = 150, TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center, FontSize = 12 };
            var close = new Button { Content = "✕", Margin = new Thickness(8, 0, 0, 0), Padding = new Thickness(4, 0, 4, 0), Background = Brushes.Transparent, BorderThickness = new Thickness(0), Cursor = Cursors.Hand, FontSize = 11 };
            // Resource references stay live, so the brushes ApplyTheme puts in Resources recolour
            // these texts without rebuilding them.
            title.SetResourceReference(TextBlock.ForegroundProperty, "Txt"); close.SetResourceReference(Control.ForegroundProperty, "Muted");
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(title); header.Children.Add(close);
            var chip = new Border { Padding = new Thickness(10, 5, 6, 5), Margin = new Thickness(1, 0, 1, 0), CornerRadius = new CornerRadius(8, 8, 0, 0), Background = (Brush)FindResource("BgTab"), Cursor = Cursors.Hand, Child = header };
            var tab = new Tab { Wv = wv, Chip = chip, Title = title, Url = url ?? "logos://home", Internal = (url == null || url.StartsWith("logos://")) };

            chip.MouseLeftButtonUp += (s, e) => Activate(tab);
            close.Click += (s, e) => { e.Handled = true; RequestCloseTab(tab); };

            // Runs once the core is ready. It wires the core's events and then performs the tab's
            // first navigation. On failure the tab stays blank.
            wv.CoreWebView2InitializationCompleted += (s, e) =>
            {
                if (!e.IsSuccess) return;
                var core = wv.CoreWebView2;
                // Turns off the browser's own accelerator keys; if the setting cannot be applied,
                // the failure is ignored.
                try { core.Settings.AreBrowserAcceleratorKeysEnabled = false; } catch { }
                // Local tabs keep the title ShowInternal set, and an empty document title falls
                // back to the localized "New tab".
                core.DocumentTitleChanged += (a, b) => { if (tab.Internal) return; var t = core.DocumentTitle; title.Text = string.IsNullOrEmpty(t) ? Loc.T("New tab") : t; chip.ToolTip = t; };
                core.WebMessageReceived += (a, b) => OnWebMessage(tab, b);
                // Pages asking for a new window get a new tab in this window; Handled keeps
                // WebView2 from opening its own window.
                core.NewWindowRequested += (a, b) => { b.Handled = true; NewTab(b.Uri); };
                core.DownloadStarting += (a, b) => OnDownloadStarting(b);
                // Ad & tracker blocker: the setting is read at request time, so switching it
                // applies at once to every tab. Blocked requests get an empty 403.
                core.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All, CoreWebView2WebResourceRequestSourceKinds.Document);
                core.WebResourceRequested += (a, b) =>
                {
                    // The host is matched by substring, so "stats.doubleclick.net" matches
                    // "doubleclick". Requests are checked only while the setting is on.
                    if (Store.Settings.adblock && Uri.TryCreate(b.Request.Uri, UriKind.Absolute, out var u) && new[] { "doubleclick", "analytics", "taboola" }.Any(h => u.Host.Contains(h)))
                        b.Response = core.Environment.CreateWebResourceResponse(null, 403, "Blocked", "");
                };
                // If Navigate or ShowInternal changed the tab before the core was ready, this
                // renders that latest state.
                if (tab.Internal) core.NavigateToString(Internal.Page(tab.Url));
                else wv.Source = new Uri(tab.Url);
            };
            // Also raised for NavigateToString pages. The Internal check keeps their data URL out
            // of tab.Url and out of history.
            wv.NavigationCompleted += (s, e) =>
            {
                var core = wv.CoreWebView2;
                if (!tab.Internal && wv.Source != null)
                {
                    tab.Url = wv.Source.ToString();
                    // History records the title the document has at completion, with an empty
                    // third value.
                    Store.AddHistory(tab.Url, core?.DocumentTitle, "");
                }
                // Toolbar state follows only the active tab; background tabs are picked up by
                // Activate later.
                if (_active == tab)
                {
                    UpdateAddr();
                    BackBtn.IsEnabled = wv.CanGoBack;
                    FwdBtn.IsEnabled = wv.CanGoForward;
                }
            };

            TabStrip.Children.Add(chip);
            _tabs.Add(tab);
            // Initialization is started but not awaited, so the tab is activated at once and its
            // content appears when the completed handler runs.
            wv.EnsureCoreWebView2Async();
            Activate(tab);
        }

        /// <summary>
        /// Shows one tab's WebView2, recolours every chip and refreshes the buttons and address box
        /// from that tab.
        /// </summary>
        private void Activate(Tab tab)
        {
            _active = tab;
            foreach (var t in _tabs)
            {
                t.Wv.Visibility = (t == tab) ? Visibility.Visible : Visibility.Collapsed;
                t.Chip.Background = (Brush)FindResource(t == tab ? "BgTabActive" : "BgTab");
            }
            var wv = tab.Wv;
            // Back and Forward stay disabled until the tab's core exists.
            BackBtn.IsEnabled = wv.CoreWebView2 != null && wv.CanGoBack;
            FwdBtn.IsEnabled = wv.CoreWebView2 != null && wv.CanGoForward;
            UpdateAddr();
        }

        /// <summary>
        /// Removes the tab's chip and view and picks a neighbour. With A, B and C, closing active B
        /// (idx 1) activates _tabs[1], which is C. Closing active C (idx 2) gives Math.Min(2, 1),
        /// so B is activated.
        /// </summary>
        private void CloseTab(Tab tab)
        {
            int idx = _tabs.IndexOf(tab);
            if (idx < 0) return;
            TabStrip.Children.Remove(tab.Chip);
            ContentGrid.Children.Remove(tab.Wv);
            // Errors while disposing the control are ignored so the tab is still removed.
            try { tab.Wv.Dispose(); } catch { }
            _tabs.Remove(tab);
            // Closing the last tab opens a fresh home tab, so the strip is never left empty.
            if (_tabs.Count == 0) { NewTab(null); return; }
            if (_active == tab) Activate(_tabs[Math.Min(idx, _tabs.Count - 1)]);
        }

        private WebView2 ActiveWv() => _active?.Wv;

        // ============== navigation ==============
        private void Omni(string text)
        {
            Navigate(_active, text);
        }

        private void Navigate(Tab tab, string input)
        {
            if (tab == null) return;
            var s = (input ?? "").Trim();
            if (s.Length == 0) return;
            if (s.StartsWith("logos://"))
            {
                ShowInternal(tab, s);
                return;
            }
            if (!Regex.IsMatch(s, @"^[a-z]+://", RegexOptions.IgnoreCase))
            {
                if (Regex.IsMatch(s, @"^[\w.-]+\.[a-z]{2,}(/|$|:|\?)", RegexOptions.IgnoreCase) && !s.Contains(' '))
                    s = "https://" + s;
                else
                    s = SearchUrl(s);
            }
            // A scheme with a malformed or empty host, such as "https://", is not a URI; the input
            // is ignored.
            if (!Uri.TryCreate(s, UriKind.Absolute, out var uri)) return;
            // The tab becomes external before Source is set, so NavigationCompleted stores the
            // real URL and adds it to history.
            tab.Internal = false;
            tab.Url = s;
            // Setting Source before initialization is allowed; WebView2 navigates once the core is
            // ready.
            tab.Wv.Source = uri;
            if (_active == tab) UpdateAddr();
        }

        /// <summary>
        /// Sets the state of a local page and renders it. If the core is not ready yet, only the
        /// state changes, and the initialization handler renders Internal.Page(tab.Url) later.
        /// </summary>
        private void ShowInternal(Tab tab, string url)
        {
            tab.Internal = true;
            tab.Url = url;
            tab.Title.Text = InternalTitle(url);
            tab.Chip.ToolTip = InternalTitle(url);
            if (tab.Wv.CoreWebView2 != null) tab.Wv.CoreWebView2.NavigateToString(Internal.Page(url));
            if (_active == tab) UpdateAddr();
        }

        /// <summary>
        /// An unknown or missing engine falls back to the Google prefix. The query is escaped, so
        /// "a b&amp;c" becomes "a%20b%26c".
        /// </summary>
        private string SearchUrl(string q)
        {
            var engine = Store.Settings.engine;
            var prefix = engine == "duckduckgo" ? "https://duckduckgo.com/?q="
                      : engine == "bing"       ? "https://www.bing.com/search?q="
                                               : "https://www.google.com/search?q=";
            return prefix + Uri.EscapeDataString(q);
        }

        // ============== WebView2 messages from internal pages ==============
        private void OnWebMessage(Tab tab, CoreWebView2WebMessageReceivedEventArgs args)
        {
            // Only pages rendered locally (NavigateToString gives them about:blank or a data URL)
            // may send commands; messages from external sites are dropped, also after Back has
            // returned to one while the Internal flag is still set.
            if (!tab.Internal || (args.Source != "about:blank" && !args.Source.StartsWith("data:"))) return;
            // Messages that are not strings make TryGetWebMessageAsString throw; they are dropped.
            string json;
            try { json = args.TryGetWebMessageAsString(); } catch { return; }
            if (string.IsNullOrEmpty(json)) return;
            // Expects an object such as {"action":"nav","url":"..."}. A missing property or wrong
            // value kind throws and is caught, so a malformed message changes nothing.
            try
            {
                using var doc = JsonDocument.Parse(json);
                var root = doc.RootElement;
                // A missing action or an unknown name matches no case and is ignored.
                string action = root.TryGetProperty("action", out var a) ? a.GetString() : null;
                switch (action)
                {
                    case "nav":
                        Navigate(tab, root.GetProperty("url").GetString());
                        break;
                    case "set":
                        ApplySetting(root.GetProperty("key").GetString(), root.GetProperty("value"));
                        break;
                    case "clearData":
                        // Only clears data when the tab's core exists; the page is not rendered
                        // again afterwards.
                        ClearData(tab);
                        break;
                    case "clearHistory":
                        Store.History.Clear(); Store.SaveHistory(); ShowInternal(tab, "logos://history");
                        break;
                    case "delHistory":
                    {
                        int i = root.GetProperty("i").GetInt32();
                        // An out-of-range index removes nothing, but the history page is still
                        // rendered again.
                        if (i >= 0 && i < Store.History.Count) { Store.History.RemoveAt(i); Store.SaveHistory(); }
                        ShowInternal(tab, "logos://history");
                        break;
                    }
                    case "delBookmark":
                    {
                        int i = root.GetProperty("i").GetInt32();
                        if (i >= 0 && i < Store.Bookmarks.Count) { Store.Bookmarks.RemoveAt(i); Store.SaveBookmarks(); }
                        // The bar is rebuilt before the page so both show the shortened list.
                        RenderBookmarksBar();
                        ShowInternal(tab, "logos://bookmarks");
                        break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Applies one setting from a settings page, then saves and re-renders. An unknown key
        /// still saves and re-renders. A non-boolean value for a boolean key makes GetBoolean throw
        /// before saving, and the caller's catch drops it.
        /// </summary>
        private void ApplySetting(string key, JsonElement v)
        {
            switch (key)
            {
                case "lang": Store.Settings.lang = v.GetString(); Loc.Lang = Store.Settings.lang; ApplyChrome(); break;
                // Theme accepts JSON true or the string "dark"; any other value selects light.
                case "theme": bool d = v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.String && v.GetString() == "dark"); Store.Settings.theme = d ? "dark" : "light"; ApplyTheme(); break;
                case "engine": Store.Settings.engine = v.GetString(); break;
                case "showBookmarksBar": Store.Settings.showBookmarksBar = v.GetBoolean(); RenderBookmarksBar(); break;
                case "showFullUrls": Store.Settings.showFullUrls = v.GetBoolean(); break;
                case "adblock": Store.Settings.adblock = v.GetBoolean(); break;
            }
            Store.SaveSettings();
            RerenderInternal();
        }

        /// <summary>
        /// Does nothing before the core exists, and any failure while clearing is ignored.
        /// </summary>
        private async Task ClearData(Tab tab)
        {
            try { if (tab.Wv.CoreWebView2 != null) await tab.Wv.CoreWebView2.Profile.ClearBrowsingDataAsync(); } catch { }
        }

        // ============== downloads ==============
        private void OnDownloadStarting(CoreWebView2DownloadStartingEventArgs e)
        {
            try
            {
                var op = e.DownloadOperation;
                // The name is the file part of the target path; a null path gives an empty name.
                var rec = new DownloadRec { name = Path.GetFileName(op.ResultFilePath ?? ""), url = op.Uri, state = "in progress" };
                Store.Downloads.Insert(0, rec);
                // The state becomes the enum name, such as "Completed". Later changes show only
                // when the downloads page is rendered again.
                op.StateChanged += (s, a) => { try { rec.state = op.State.ToString(); } catch { } };
                // Re-renders at once only if the active tab is showing the downloads page.
                if (_active != null && _active.Internal && _active.Url == "logos://downloads") RerenderInternal();
            }
            catch { }
        }

        /// <summary>
        /// Only the active tab is refreshed, and only when it is local and ready. Other local tabs
        /// keep their old content until shown again.
        /// </summary>
        private void RerenderInternal()
        {
            if (_active != null && _active.Internal && _active.Wv.CoreWebView2 != null)
                _active.Wv.CoreWebView2.NavigateToString(Internal.Page(_active.Url));
        }

        // ============== bookmarks ==============
        private void ToggleBookmark()
        {
            // Local pages cannot be bookmarked. RemoveAll drops every entry with this URL, so
            // duplicates go together.
            var t = _active; if (t == null || t.Internal) return;
            if (Store.IsBookmarked(t.Url))
                Store.Bookmarks.RemoveAll(b => b.url == t.Url);
            else
                Store.Bookmarks.Add(new Bookmark { url = t.Url, title = t.Title.Text, favicon = "" });
            Store.SaveBookmarks();
            RenderBookmarksBar();
            UpdateStar();
        }

        /// <summary>
        /// Rebuilds every bookmark button from Store.Bookmarks. Visibility follows the setting, but
        /// the buttons are built either way.
        /// </summary>
        private void RenderBookmarksBar()
        {
            BookmarksBar.Visibility = Store.Settings.showBookmarksBar ? Visibility.Visible : Visibility.Collapsed;
            BookmarksPanel.Children.Clear();
            foreach (var b in Store.Bookmarks)
            {
                var btn = new Button
                {
                    Content = "🌐 " + (string.IsNullOrEmpty(b.title) ? b.url : b.title),
                    Background = Brushes.Transparent, BorderThickness = new Thickness(0),
                    Cursor = Cursors.Hand, FontSize = 12,
                    Margin = new Thickness(2, 0, 2, 0), Padding = new Thickness(6, 2, 6, 2)
                };
                btn.SetResourceReference(Control.ForegroundProperty, "Muted");
                // _active is read at click time, so a bookmark opens in whichever tab is active
                // then.
                btn.Click += (s, e) => Navigate(_active, b.url);
                BookmarksPanel.Children.Add(btn);
            }
        }

        private void UpdateStar()
        {
            var t = _active;
            StarBtn.Content = (t != null && !t.Internal && Store.IsBookmarked(t.Url)) ? "★" : "☆";
        }

        private void UpdateAddr()
        {
            var t = _active; if (t == null) return;
            _suppressOmni = true;
            if (t.Internal)
                AddrBox.Text = t.Url == "logos://home" ? "" : t.Url;
            // With "Always show full URLs" off, an https address is shown without "https://" and
            // then without "www."; Enter still opens it, since Navigate puts https:// back.
            else if (!Store.Settings.showFullUrls && t.Url.StartsWith("https://"))
                AddrBox.Text = t.Url.StartsWith("https://www.") ? t.Url.Substring(12) : t.Url.Substring(8);
            else
                AddrBox.Text = t.Url;
            _suppressOmni = false;
            // Any open suggestion list refers to text just replaced, so it is closed.
            _omniPopup.IsOpen = false;
            // The lock appears only for external pages loaded over https.
            LockIcon.Visibility = (!t.Internal && t.Url.StartsWith("https://")) ? Visibility.Visible : Visibility.Collapsed;
            UpdateStar();
        }

        /// <summary>
        /// Sets localized tooltips and texts from Loc. LangBtn shows the language it switches to,
        /// not the current one.
        /// </summary>
        private void ApplyChrome()
        {
            BackBtn.ToolTip = Loc.T("Back (Alt+←)");
            FwdBtn.ToolTip = Loc.T("Forward (Alt+→)");
            RelBtn.ToolTip = Loc.T("Reload (Ctrl+R)");
            HomeBtn.ToolTip = Loc.T("Home");
            NewTabBtn.ToolTip = Loc.T("New tab");
            DlBtn.ToolTip = Loc.T("Downloads");
            MenuBtn.ToolTip = Loc.T("Settings");
            ShieldBtn.ToolTip = Loc.T("SIGMA-MR SHA-261 Security");
            AdblockBtn.ToolTip = Loc.T("Ad blocker");
            LangBtn.Content = Loc.Lang == "vi" ? "EN" : "VI";
            LangBtn.ToolTip = Loc.T("Language");
            StatusText.Text = Loc.T("Ready");
        }

        /// <summary>
        /// Replaces the named brushes in the window's Resources. Elements bound with
        /// SetResourceReference update themselves, but chips used FindResource, so the loop
        /// reassigns them.
        /// </summary>
        private void ApplyTheme()
        {
            void B(string k, string c) => Resources[k] = new SolidColorBrush((Color)ColorConverter.ConvertFromString(c));
            bool dark = Store.Settings.theme == "dark";
            if (dark)
            {
                B("BgMain", "#202124"); B("BgBar", "#292A2D"); B("BgTabbar", "#202124"); B("BgTab", "#292A2D");
                B("BgTabActive", "#35363A"); B("Txt", "#E8EAED"); B("Muted", "#9AA0A6"); B("Bord", "#5F6368"); B("Hover", "#3C4043");
            }
            else
            {
                B("BgMain", "#FFFFFF"); B("BgBar", "#F0F2F5"); B("BgTabbar", "#DEE1E6"); B("BgTab", "#E8EAED");
                B("BgTabActive", "#FFFFFF"); B("Txt", "#202124"); B("Muted", "#5F6368"); B("Bord", "#DADCE0"); B("Hover", "#E8EAED");
            }
            ThemeBtn.Content = dark ? "☀" : "🌙";
            foreach (var t in _tabs) if (t.Chip != null) t.Chip.Background = (Brush)FindResource(t == _active ? "BgTabActive" : "BgTab");
        }

        private string InternalTitle(string url) => url switch
        {
            "logos://home" => Loc.T("New tab"),
            "logos://history" => Loc.T("History"),
            "logos://downloads" => Loc.T("Downloads"),
            "logos://bookmarks" => Loc.T("Bookmarks"),
            "logos://settings" => Loc.T("Settings"),
            "logos://security" => Loc.T("Security"),
            "logos://about" => Loc.T("About"),
            _ => "LOGOS SIGMA"
        };

        // ---------------- omnibox suggestions ----------------
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(4) };
        private void SetBrush(string k, string c) => Resources[k] = new SolidColorBrush((Color)ColorConverter.ConvertFromString(c));
        /// <summary>
        /// StaysOpen false closes the popup on a click outside it. Focusable false keeps keyboard
        /// focus in the address box while the popup is open.
        /// </summary>
        private void SetupOmni()
        {
            _omniList = new ListBox { BorderThickness = new Thickness(0), MaxHeight = 360 };
            _omniList.SetResourceReference(Control.BackgroundProperty, "BgMain");
            // A row is selected on mouse down, so on mouse up CommitOmni can read the selection.
            _omniList.PreviewMouseLeftButtonUp += (s, e) => CommitOmni();
            var panel = new Border { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8), Padding = new Thickness(4), Child = _omniList };
            panel.SetResourceReference(Border.BackgroundProperty, "BgMain");
            panel.SetResourceReference(Border.BorderBrushProperty, "Bord");
            _omniPopup = new Popup { PlacementTarget = AddrBox, Placement = PlacementMode.Bottom, StaysOpen = false, AllowsTransparency = true, Focusable = false, Child = panel };
        }

        /// <summary>
        /// For search rows, Url holds the typed or suggested text; Navigate turns it into a site or
        /// a search.
        /// </summary>
        private class OmniItem { public string Url, Title; public bool IsSearch; }

        private IEnumerable<OmniItem> Suggest(string q)
        {
            q = q.Trim().ToLowerInvariant();
            var seen = new HashSet<string>();
            var list = new List<OmniItem>();
            foreach (var b in Store.Bookmarks)
            {
                if (Matches(b.url, b.title, q)) Add(b.url, b.title);
            }
            foreach (var h in Store.History)
            {
                if (Matches(h.url, h.title, q)) Add(h.url, h.title);
            }
            return list.Take(8);

            void Add(string url, string title) { if (string.IsNullOrEmpty(url) || url.StartsWith("logos://") || !seen.Add(url)) return; list.Add(new OmniItem { Url = url, Title = string.IsNullOrEmpty(title) ? url : title }); }
            static bool Matches(string u, string t, string q)
                => (u ?? "").ToLowerInvariant().Contains(q) || (t ?? "").ToLowerInvariant().Contains(q);
        }

        /// <summary>
        /// Rebuilds the list for the current text: up to 8 local matches plus one search row for
        /// the raw text. So whenever the box is focused with non-blank text, the popup opens with
        /// at least one row.
        /// </summary>
        private void UpdateOmni()
        {
            var q = AddrBox.Text;
            if (!AddrBox.IsKeyboardFocused || string.IsNullOrWhiteSpace(q)) { _omniPopup.IsOpen = false; return; }
            // Recording the query lets FetchSuggest drop responses that arrive after the text has
            // changed.
            _omniQuery = q;
            _omniList.Items.Clear();
            foreach (var it in Suggest(q)) _omniList.Items.Add(MakeOmniRow(it, "🌐"));
            _omniList.Items.Add(MakeOmniRow(new OmniItem { Url = q, Title = q, IsSearch = true }, "🔍"));
            ((Border)_omniPopup.Child).Width = AddrBox.ActualWidth;
            // No row is selected at first, so Enter navigates the typed text unless an arrow key
            // picked a row.
            _omniList.SelectedIndex = -1;
            _omniPopup.IsOpen = _omniList.Items.Count > 0;
            // enrich with web (Google) suggestions asynchronously
            FetchSuggest(q);
        }

        /// <summary>
        /// Expects a JSON array whose second element is an array of suggestion strings. A network
        /// error, timeout, bad JSON or non-string entry abandons the whole fetch without a trace.
        /// </summary>
        private async void FetchSuggest(string q)
        {
            var sugs = new List<string>();
            try
            {
                var url = "https://suggestqueries.google.com/complete/search?client=firefox&q=" + Uri.EscapeDataString(q);
                using var doc = JsonDocument.Parse(await Http.GetStringAsync(url));
                var root = doc.RootElement;
                if (root.ValueKind == JsonValueKind.Array && root.GetArrayLength() > 1)
                    foreach (var sug in root[1].EnumerateArray())
                    {
                        var s = sug.GetString();
                        if (!string.IsNullOrEmpty(s)) sugs.Add(s);
                    }
            }
            catch { return; }
            // Stale results are dropped: a newer keystroke changed _omniQuery, Enter set it to
            // null, or focus left the box.
            if (_omniQuery != q || !AddrBox.IsKeyboardFocused) return;
            // Up to 7 remote rows are appended after the local ones, skipping a suggestion equal
            // to the query ignoring case, since the query already has its own row.
            int k = 0;
            foreach (var s in sugs)
            {
                if (k >= 7) break;
                if (string.Equals(s, q, StringComparison.OrdinalIgnoreCase)) continue;
                _omniList.Items.Add(MakeOmniRow(new OmniItem { Url = s, Title = s, IsSearch = true }, "🔍"));
                k++;
            }
            if (_omniList.Items.Count > 0 && AddrBox.IsKeyboardFocused)
            {
                ((Border)_omniPopup.Child).Width = AddrBox.ActualWidth;
                _omniPopup.IsOpen = true;
            }
        }

        private string _omniQuery;

        /// <summary>
        /// The OmniItem is kept in Tag for CommitOmni. Search rows show the text plus a hint naming
        /// the engine; other rows add the URL as a second, muted line.
        /// </summary>
        private ListBoxItem MakeOmniRow(OmniItem it, string icon)
        {
            var title = new TextBlock { Text = it.IsSearch ? it.Title + "  —  " + Loc.T("Search with {0} or enter a URL", EngineName()) : it.Title, FontSize = 13 };
            title.SetResourceReference(TextBlock.ForegroundProperty, "Txt");
            var url = new TextBlock { Text = it.IsSearch ? "" : it.Url, FontSize = 11 };
            url.SetResourceReference(TextBlock.ForegroundProperty, "Muted");
            var text = new StackPanel { Children = { title } };
            if (!it.IsSearch) text.Children.Add(url);
            var panel = new StackPanel { Orientation = Orientation.Horizontal, Children = { new TextBlock { Text = icon, Margin = new Thickness(4, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center }, text } };
            return new ListBoxItem { Content = panel, Tag = it, Padding = new Thickness(6, 6, 6, 6) };
        }

        private string EngineName() => Store.Settings.engine == "duckduckgo" ? "DuckDuckGo" : Store.Settings.engine == "bing" ? "Bing" : "Google";

        /// <summary>
        /// A click that leaves no row selected does nothing and keeps the popup open.
        /// </summary>
        private void CommitOmni()
        {
            if (_omniList.SelectedItem is ListBoxItem li && li.Tag is OmniItem it)
            {
                _omniPopup.IsOpen = false;
                Navigate(_active, it.Url);
            }
        }

        private void OnAddrKey(object sender, KeyEventArgs e)
        {
            bool open = _omniPopup.IsOpen && _omniList.Items.Count > 0;
            // The selection moves within -1 and the last index. With 3 rows, Down goes -1, 0, 1, 2
            // and stays at 2. Up back to -1 means no row, so Enter uses the typed text.
            if (e.Key == Key.Down && open) { _omniList.SelectedIndex = Math.Min(_omniList.SelectedIndex + 1, _omniList.Items.Count - 1); e.Handled = true; }
            else if (e.Key == Key.Up && open) { _omniList.SelectedIndex = Math.Max(_omniList.SelectedIndex - 1, -1); e.Handled = true; }
            else if (e.Key == Key.Escape) { _omniPopup.IsOpen = false; }
            else if (e.Key == Key.Enter)
            {
                // Forgets the query so a suggestion response still in flight does not reopen the
                // popup.
                _omniQuery = null;
                // Enter opens a selected row; otherwise the popup closes and the box text is
                // navigated.
                if (open && _omniList.SelectedIndex >= 0) CommitOmni();
                else { _omniPopup.IsOpen = false; Omni(AddrBox.Text); }
                e.Handled = true;
            }
        }

        private void OnShortcut(object sender, KeyEventArgs e)
        {
            // Modifiers are read from the keyboard state, not the event.
            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            bool alt = (Keyboard.Modifiers & ModifierKeys.Alt) != 0;
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so
            // Alt+Left is seen as Left.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            // Checks run in order, and F5 reloads whatever modifiers are held. Ctrl+Shift+Tab
            // cycles backwards.
            if (ctrl && key == Key.T) { RequestNewTab(); e.Handled = true; }
            else if (ctrl && key == Key.W) { if (_active != null) RequestCloseTab(_active); e.Handled = true; }
            else if (ctrl && key == Key.H) { Navigate(_active, "logos://history"); e.Handled = true; }
            else if (ctrl && key == Key.J) { Navigate(_active, "logos://downloads"); e.Handled = true; }
            else if (ctrl && key == Key.L) { AddrBox.Focus(); AddrBox.SelectAll(); e.Handled = true; }
            else if (ctrl && key == Key.D) { ToggleBookmark(); e.Handled = true; }
            else if (ctrl && key == Key.R) { ReloadActive(); e.Handled = true; }
            else if (key == Key.F5) { ReloadActive(); e.Handled = true; }
            else if (ctrl && key == Key.Tab) { CycleTab(shift ? -1 : 1); e.Handled = true; }
            else if (alt && key == Key.Left) { var w = _active?.Wv; if (w?.CoreWebView2 != null && w.CanGoBack) w.GoBack(); e.Handled = true; }
            else if (alt && key == Key.Right) { var w = _active?.Wv; if (w?.CoreWebView2 != null && w.CanGoForward) w.GoForward(); e.Handled = true; }
        }

        /// <summary>
        /// Behaves like the reload button: local pages are rendered again, web pages reloaded.
        /// </summary>
        private void ReloadActive()
        {
            var t = _active; if (t == null) return;
            if (t.Internal) ShowInternal(t, t.Url);
            else t.Wv?.Reload();
        }

        /// <summary>
        /// Wraps around both ends. With 3 tabs, moving -1 from index 0 gives (0 - 1 + 3) % 3 = 2.
        /// </summary>
        private void CycleTab(int dir)
        {
            if (_tabs.Count == 0) return;
            int idx = _tabs.IndexOf(_active);
            idx = (idx + dir + _tabs.Count) % _tabs.Count;
            Activate(_tabs[idx]);
        }

        /// <summary>
        /// Stamp of the last accepted mouse-up; _haveUp stays false until the first one, so the
        /// first click is never swallowed.
        /// </summary>
        private int _lastUpStamp;
        private bool _haveUp;

        /// <summary>
        /// Looks for icon.png in an assets folder, then next to the executable. OnLoad caching
        /// reads the file at once, and any failure keeps the default icon.
        /// </summary>
        private void TryLoadIcon()
        {
            try
            {
                var dir = AppDomain.CurrentDomain.BaseDirectory;
                var path = Path.Combine(dir, "assets", "icon.png");
                if (!File.Exists(path)) path = Path.Combine(dir, "icon.png");
                if (File.Exists(path))
                {
                    var bi = new BitmapImage();
                    bi.BeginInit();
                    bi.UriSource = new Uri(path);
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.EndInit();
                    Icon = bi;
                }
            }
            catch { }
        }
    }
}
