using System;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;

namespace LogosBrowser
{
    /// <summary>Pages of the internal logos:// protocol.</summary>
    public static class Internal
    {
        /// <summary>
        /// Shortcut tiles for the new tab page, as display name, target URL and icon text, rendered
        /// in array order. The grid CSS uses eight columns, so these eight entries fill exactly one
        /// row and any more wrap to a second.
        /// </summary>
        static readonly (string Name, string Url, string Icon)[] Shortcuts = {
            ("Google", "https://www.google.com", "🔍"),
            ("YouTube", "https://www.youtube.com", "▶️"),
            ("Facebook", "https://www.facebook.com", "📘"),
            ("GitHub", "https://github.com", "💻"),
            ("Wikipedia", "https://vi.wikipedia.org", "📖"),
            ("Zalo", "https://chat.zalo.me", "💬"),
            ("Báo Mới", "https://baomoi.com", "📰"),
            ("ChatGPT", "https://chat.openai.com", "🤖"),
        };

        /// <summary>
        /// Shared stylesheet for every internal page. Colours live in custom properties on :root,
        /// and html[data-theme=dark] overrides the same names, so a page changes theme by the
        /// attribute Head writes alone.
        /// </summary>
        const string CSS = @"<style>
:root{--bg-main:#fff;--bg-ntp:#f5f6f8;--bg-card:#fff;--text-primary:#202124;--text-secondary:#5f6368;--text-muted:#80868b;--accent:#1ba856;--accent-light:#e6f4ea;--accent-dark:#137333;--brand:#f59e0b;--danger:#e81123;--border:#dadce0;--border-light:#e8eaed;--radius:8px;--radius-lg:12px;--radius-pill:100px}
html[data-theme=dark]{--bg-main:#202124;--bg-ntp:#202124;--bg-card:#292a2d;--text-primary:#e8eaed;--text-secondary:#bdc1c6;--text-muted:#9aa0a6;--accent:#1ba856;--accent-light:#1e3a2a;--accent-dark:#5bd98a;--border:#5f6368;--border-light:#3c4043}
*{margin:0;padding:0;box-sizing:border-box}
body{font-family:'Segoe UI',system-ui,sans-serif;background:var(--bg-ntp);color:var(--text-primary);-webkit-font-smoothing:antialiased}
.ntp-wrap{display:flex;flex-direction:column;align-items:center;padding-top:64px;min-height:100vh}
.ntp-greet{font-size:13px;color:var(--text-muted);margin-bottom:6px}
.ntp-logo{display:flex;flex-direction:column;align-items:center;margin-bottom:22px}
.ntp-logo-icon{width:68px;height:68px;background:linear-gradient(135deg,var(--accent),#2dd36f);border-radius:18px;display:flex;align-items:center;justify-content:center;margin-bottom:10px;box-shadow:0 4px 14px rgba(27,168,86,.22)}
.ntp-logo-icon span{font-weight:700;font-size:30px;color:#fff;letter-spacing:1px}
.ntp-brand{font-size:12px;color:var(--text-muted);letter-spacing:1.5px}
.ntp-search{width:600px;max-width:90%;margin-bottom:26px}
.ntp-search-inner{display:flex;align-items:center;background:var(--bg-card);border:1px solid var(--border);border-radius:var(--radius-pill);height:48px;padding:0 6px 0 18px;gap:8px;box-shadow:0 1px 3px rgba(0,0,0,.08)}
.ntp-search-inner:focus-within{border-color:var(--accent)}
.ntp-search-input{flex:1;border:none;background:transparent;font-size:14px;font-family:inherit;color:var(--text-primary);outline:none}
.ntp-search-btn{width:36px;height:36px;border:none;background:var(--accent);color:#fff;border-radius:50%;cursor:pointer;font-size:16px}
.ntp-shortcuts{display:grid;grid-template-columns:repeat(8,1fr);gap:6px;max-width:680px;width:90%;margin-bottom:26px}
.sc{display:flex;flex-direction:column;align-items:center;gap:6px;padding:12px 4px;border-radius:var(--radius);cursor:pointer}
.sc:hover{background:var(--border-light)}
.sc-icon{width:48px;height:48px;border-radius:50%;background:var(--bg-card);border:1px solid var(--border-light);display:flex;align-items:center;justify-content:center;font-size:20px;box-shadow:0 1px 3px rgba(0,0,0,.08)}
.sc-label{font-size:11px;color:var(--text-secondary);text-align:center;max-width:74px;overflow:hidden;text-overflow:ellipsis;white-space:nowrap}
.ntp-security{max-width:600px;width:90%;background:var(--accent-light);border-radius:var(--radius);padding:10px 14px;display:flex;align-items:center;gap:8px}
.ntp-security-text{font-size:12px;color:var(--accent-dark)}
.page{max-width:840px;margin:0 auto;padding:40px 24px 80px}
.page h1{font-size:24px;font-weight:600;margin-bottom:4px;display:flex;align-items:center;gap:10px}
.page .sub{font-size:13px;color:var(--text-muted);margin-bottom:24px}
.page-toolbar{display:flex;gap:8px;margin-bottom:16px}
.btn{border:1px solid var(--border);background:var(--bg-card);color:var(--text-primary);font:inherit;font-size:13px;padding:8px 14px;border-radius:var(--radius);cursor:pointer}
.btn:hover{background:var(--border-light)}
.btn.danger{color:var(--danger);border-color:var(--danger)}
.list-row{display:flex;align-items:center;gap:12px;padding:10px 12px;border-radius:var(--radius);font-size:13px;cursor:pointer}
.list-row:hover{background:var(--border-light)}
.lr-fav{width:18px;flex-shrink:0;text-align:center}
.lr-title{flex:1;overflow:hidden;text-overflow:ellipsis;white-space:nowrap;color:var(--text-primary)}
.lr-url{color:var(--text-muted);font-size:12px;max-width:280px;overflow:hidden;text-overflow:ellipsis;white-space:nowrap}
.lr-time{color:var(--text-muted);font-size:12px;flex-shrink:0}
.lr-del{color:var(--text-muted);padding:0 4px}
.lr-del:hover{color:var(--danger)}
.empty{text-align:center;color:var(--text-muted);padding:60px 0;font-size:14px}
.setting{display:flex;align-items:center;justify-content:space-between;padding:16px 0;border-bottom:1px solid var(--border-light)}
.setting-label{font-size:14px;color:var(--text-primary)}
.setting-desc{font-size:12px;color:var(--text-muted);margin-top:2px}
select,input.txt{font:inherit;font-size:13px;padding:8px 10px;border:1px solid var(--border);border-radius:var(--radius);background:var(--bg-card);color:var(--text-primary)}
.kv{display:flex;justify-content:space-between;padding:8px 0;border-bottom:1px solid var(--border-light);font-size:13px}
.kv .k{color:var(--text-secondary)}
.kv .v{font-family:Consolas,monospace;font-weight:600;color:var(--text-primary)}
.kv .v.green{color:var(--accent-dark)}
.hashbox{font-family:Consolas,monospace;font-size:11px;color:var(--text-muted);background:var(--border-light);padding:8px 10px;border-radius:6px;word-break:break-all;margin:6px 0;line-height:1.5}
.note{background:var(--accent-light);border-radius:8px;padding:12px 14px;margin-top:16px;font-size:12px;color:var(--accent-dark)}
</style>";

        /// <summary>
        /// Shared helpers. msg serialises an object and posts it to the host, swallowing the
        /// exception thrown when window.chrome.webview is absent, such as outside WebView2. nav
        /// wraps a URL in a 'nav' action. The document-level Enter listener submits the new tab
        /// search box only while it has focus.
        /// </summary>
        const string JS = @"<script>
function msg(o){try{window.chrome.webview.postMessage(JSON.stringify(o))}catch(e){}}
function nav(u){msg({action:'nav',url:u})}
function ntpGo(){var v=document.getElementById('ntpSearch');if(v&&v.value.trim())nav(v.value.trim())}
document.addEventListener('keydown',function(e){if(e.key==='Enter'&&document.activeElement&&document.activeElement.id==='ntpSearch')ntpGo()});
</script>";

        /// <summary>
        /// HTML-encodes text for element content or quoted attributes; null becomes an empty
        /// string.
        /// </summary>
        public static string Esc(string s)
        {
            return WebUtility.HtmlEncode(s ?? "");
        }
        private static string JsArg(string s)
        {
            return Esc(JavaScriptEncoder.Default.Encode(s ?? ""));
        }
        /// <summary>
        /// Opens every page. The theme is "dark" only when the setting equals "dark" exactly; any
        /// other value, null included, gives the light palette.
        /// </summary>
        private static string Head(string title)
        {
            return "<!doctype html><html data-theme='" + (Store.Settings.theme == "dark" ? "dark" : "light") + "'><head><meta charset='utf-8'><title>" + Esc(title) + "</title>" + CSS + "</head><body>";
        }
        /// <summary>
        /// Closes every page with the shared script last, so each page's markup is already in the
        /// document when the helpers are defined.
        /// </summary>
        private static string Foot()
        {
            return JS + "</body></html>";
        }

        /// <summary>Script that computes the sample hash shown on the security page.</summary>
        const string SHA_JS = @"<script>
const K=new Uint32Array([0x27e23894,0x29f025f4,0x30f80eba,0x33e8d856,0x38b7fefd,0x39aacfe6,0x3b8d1fa4,0x3e587506,0x42038106,0x44b919a0,0x4765d3c6,0x4929825f,0x4bc801ea,0x4f3940a3,0x50ec8edd,0x5448d9b4,0x58697c2e,0x593a62e8,0x5d4323c3,0x5e0f62ba,0x606fa0dd,0x62017054,0x6456bf10,0x67694d52,0x68ee74cd,0x69b00571,0x6b312735,0x6fa4ed8b,0x7290263f,0x7402156c,0x76dec70d,0x78499b26,0x7a658b72,0x7e8e52e9,0x7f3de007,0x85522353,0x874fafa6,0x8a97152f,0x8c88f341,0x8e769746,0x8f1a3661,0x91025760,0x9426f098,0x96047319,0x97de1c16,0x987b2726,0x9a4fc991,0x9c20bb01,0x9d54ac85,0x9dee0c0e,0xa17e0d17,0xa46b83d4,0xa50048ab,0xa628b6ec,0xa7e29f97,0xa9994bb8,0xaa2acf52,0xad8c929c,0xaeaa6a76,0xb054a85f,0xb2885841,0xb541a872,0xb769cd2f,0xba1503da]);
const H0=new Uint32Array([0x90a823c2,0x9e257f1f,0xa21c6d2b,0xacd0571f,0xb3260f26,0xb61e98c5,0xbbb8dd6e,0xc367572e]);
function R(x,n){return((x>>>n)|(x<<(32-n)))>>>0}
function comp(st,blk){const W=new Uint32Array(64);for(let i=0;i<16;i++)W[i]=((blk[i*4]<<24)|(blk[i*4+1]<<16)|(blk[i*4+2]<<8)|blk[i*4+3])>>>0;
for(let i=16;i<64;i++){const s0=(R(i>=28?W[i-29+1]:0,6)^R(0,16)^0);W[i]=((i>=29?W[i-29]:0)+(R(W[i-15],6)^R(W[i-15],16)^(W[i-15]>>>3))+(i>=9?W[i-9]:0)+(R(W[i-2],15)^R(W[i-2],17)^(W[i-2]>>>9)))>>>0}
let[a,b,c,d,e,f,g,h]=st;for(let i=0;i<64;i++){const T1=(h+(R(e,5)^R(e,10)^R(e,23))+(((e&f)^(~e&g))>>>0)+K[i]+W[i])>>>0,T2=((R(a,2)^R(a,12)^R(a,20))+(((a&b)^(a&c)^(b&c))>>>0))>>>0;h=g;g=f;f=e;e=(d+T1)>>>0;d=c;c=b;b=a;a=(T1+T2)>>>0}
st[0]=(st[0]+a)>>>0;st[1]=(st[1]+b)>>>0;st[2]=(st[2]+c)>>>0;st[3]=(st[3]+d)>>>0;st[4]=(st[4]+e)>>>0;st[5]=(st[5]+f)>>>0;st[6]=(st[6]+g)>>>0;st[7]=(st[7]+h)>>>0}
function hash(str){const data=new TextEncoder().encode(str);const len=data.length,pad=Math.ceil((len+9)/64)*64;const buf=new Uint8Array(pad);buf.set(data);buf[len]=0x80;const bits=len*8;for(let i=7;i>=0;i--)buf[pad-8+(7-i)]=(bits/Math.pow(2,i*8))&0xFF;const st=new Uint32Array(H0);for(let i=0;i<pad;i+=64)comp(st,buf.subarray(i,i+64));let hex='';for(let i=0;i<8;i++)hex+=st[i].toString(16).padStart(8,'0');return hex}
window.addEventListener('DOMContentLoaded',function(){var el=document.getElementById('sample');if(el)el.textContent=hash('LOGOS SIGMA')});
</script>";

        /// <summary>Generate an internal logos: page.</summary>
        public static string Page(string url)
        {
            // Case-sensitive exact match, so a trailing slash, query string or capital letter
            // falls through to the not-found page.
            switch (url)
            {
                case "logos://home": return Home();
                case "logos://history": return History();
                case "logos://downloads": return DownloadsPage();
                case "logos://bookmarks": return BookmarksPage();
                case "logos://settings": return SettingsPage();
                case "logos://security": return SecurityPage();
                case "logos://about": return About();
                // Unknown internal URLs still get a full, themed document titled LOGOS instead of
                // an error.
                default: return Head("LOGOS") + "<div class='empty'>" + Esc(Loc.T("Page not found")) + "</div>" + Foot();
            }
        }

        static string Home()
        {
            // New tab page: greeting + logo SIGMA + search bar + shortcut grid + security notice
            int h = DateTime.Now.Hour;
            // Local hour 0–10 gives morning, 11–17 afternoon, and 18–23 evening; for example 10:59
            // reads hour 10 (morning) and 11:00 reads afternoon.
            string greet = h < 11 ? Loc.T("Good morning") : h < 18 ? Loc.T("Good afternoon") : Loc.T("Good evening");
            var sb = new StringBuilder();
            // Only the URL goes through JsArg, since it lands inside the nav('…') call; the name
            // is plain element text.
            foreach (var s in Shortcuts)
                sb.Append($"<div class='sc' onclick=\"nav('{JsArg(s.Url)}')\"><div class='sc-icon'>{s.Icon}</div><div class='sc-label'>{Esc(s.Name)}</div></div>");
            // Only the exact strings "duckduckgo" and "bing" are recognised. Any other engine
            // value, including none, is labelled Google here.
            string engine = Store.Settings.engine == "duckduckgo" ? "DuckDuckGo" : Store.Settings.engine == "bing" ? "Bing" : "Google";
            // The placeholder text is localised with the engine name as its format argument, then
            // escaped because it sits inside a quoted attribute.
            return Head("New tab")
                + $"<div class='ntp-wrap'><div class='ntp-greet'>{greet} 👋</div>"
                + "<div class='ntp-logo'><div class='ntp-logo-icon'><span>Σ</span></div><div class='ntp-brand'>LOGOS SIGMA</div></div>"
                + $"<div class='ntp-search'><div class='ntp-search-inner'><input class='ntp-search-input' id='ntpSearch' placeholder='{Esc(Loc.T("Search with {0} or enter a URL", engine))}' autocomplete='off'><button class='ntp-search-btn' onclick='ntpGo()'>→</button></div></div>"
                + $"<div class='ntp-shortcuts'>{sb}</div>"
                + $"<div class='ntp-security'><span style='color:var(--accent-dark)'>🛡️</span><span class='ntp-security-text'>{Loc.T("Protected by")} <strong>SIGMA-MR SHA-261</strong> {(Store.Settings.adblock ? Loc.T("· Ad blocker is on") : "")}</span></div></div>"
                + Foot();
        }

        static string History()
        {
            var sb = new StringBuilder();
            // An empty history shows a single message instead of rows; the count line and clear
            // button are still rendered below.
            if (Store.History.Count == 0) sb.Append($"<div class='empty'>{Esc(Loc.T("No browsing history yet"))}</div>");
            else
                for (int i = 0; i < Store.History.Count; i++)
                {
                    // The loop keeps the index i because delete requests identify entries by their
                    // position in Store.History at the moment the page was built.
                    var it = Store.History[i];
                    // Doubled braces are literal braces, so index 3 yields
                    // msg({action:'delHistory',i:3}). stopPropagation keeps the delete click from
                    // also reaching the row's nav handler.
                    sb.Append($"<div class='list-row' onclick=\"nav('{JsArg(it.url)}')\"><span class='lr-fav'>{"\uD83C\uDF10"}</span><span class='lr-title'>{Esc(it.title)}</span><span class='lr-url'>{Esc(it.url)}</span><span class='lr-time'>{Esc(TimeAgo(it.time))}</span><span class='lr-del' onclick=\"event.stopPropagation();msg({{action:'delHistory',i:{i}}})\">✕</span></div>");
                }
            // The clear button sends only an action name; the item count comes from the same
            // Store.History the rows were built from.
            return Head("History") + $"<div class='page'><h1>📜 {Esc(Loc.T("History"))}</h1><div class='sub'>{Esc(Loc.T("{0} items", Store.History.Count))}</div><div class='page-toolbar'><button class='btn danger' onclick=\"msg({{action:'clearHistory'}})\">{Esc(Loc.T("Clear all history"))}</button></div>{sb}</div>" + Foot();
        }

        static string DownloadsPage()
        {
            var sb = new StringBuilder();
            // Download rows have no click handler. The state string is shown, escaped, in the
            // column other lists use for time.
            if (Store.Downloads.Count == 0) sb.Append($"<div class='empty'>{Esc(Loc.T("No downloads in this session yet"))}</div>");
            else
                foreach (var d in Store.Downloads)
                    sb.Append($"<div class='list-row'><span class='lr-fav'>⬇</span><span class='lr-title'>{Esc(d.name)}</span><span class='lr-url'>{Esc(d.url)}</span><span class='lr-time'>{Esc(d.state)}</span></div>");
            return Head("Downloads") + $"<div class='page'><h1>⬇ {Esc(Loc.T("Downloads"))}</h1><div class='sub'>{Esc(Loc.T("Files downloaded in the current session"))}</div>{sb}</div>" + Foot();
        }

        static string BookmarksPage()
        {
            var sb = new StringBuilder();
            // Same structure as History: an empty list gives a message, and otherwise each row
            // navigates on click and carries a position-based delete.
            if (Store.Bookmarks.Count == 0) sb.Append($"<div class='empty'>{Esc(Loc.T("No bookmarks yet"))}</div>");
            else
                for (int i = 0; i < Store.Bookmarks.Count; i++)
                {
                    var b = Store.Bookmarks[i];
                    // The delete index is the bookmark's position at render time; stopPropagation
                    // stops the row's nav from firing too.
                    sb.Append($"<div class='list-row' onclick=\"nav('{JsArg(b.url)}')\"><span class='lr-fav'>{"\uD83C\uDF10"}</span><span class='lr-title'>{Esc(b.title)}</span><span class='lr-url'>{Esc(b.url)}</span><span class='lr-del' onclick=\"event.stopPropagation();msg({{action:'delBookmark',i:{i}}})\">✕</span></div>");
                }
            return Head("Bookmarks") + $"<div class='page'><h1>⭐ {Esc(Loc.T("Bookmarks"))}</h1><div class='sub'>{Esc(Loc.T("{0} items", Store.Bookmarks.Count))}</div>{sb}</div>" + Foot();
        }

        /// <summary>
        /// Builds one &lt;option&gt; and marks it selected when the current setting equals its
        /// value. If the setting matches no option, none is marked and the browser shows the first.
        /// </summary>
        static string Opt(string val, string cur, string label)
        {
            return "<option value='" + val + "'" + (cur == val ? " selected" : "") + ">" + label + "</option>";
        }

        /// <summary>
        /// Every control posts a 'set' action with a key and the new value; applying it and
        /// rebuilding the page is the host's job.
        /// </summary>
        static string SettingsPage()
        {
            // Local helper for a toggle: it starts checked when on is true and posts the
            // checkbox's boolean state under the given key.
            string Chk(string key, bool on) => $"<input type='checkbox' {(on ? "checked" : "")} onchange=\"msg({{action:'set',key:'{key}',value:this.checked}})\">";
            // Label and description are escaped here, but ctrl is inserted as-is because callers
            // pass ready-made control markup.
            string Row(string label, string desc, string ctrl) => $"<div class='setting'><div><div class='setting-label'>{Esc(label)}</div><div class='setting-desc'>{Esc(desc)}</div></div>{ctrl}</div>";
            var s = Store.Settings;
            // A plain string, not interpolated, so its braces stay single; the select posts the
            // chosen option's value as the 'lang' setting.
            string opts = "<select onchange=\"msg({action:'set',key:'lang',value:this.value})\">" + Opt("en", s.lang, "English") + Opt("vi", s.lang, "Tiếng Việt") + "</select>";
            string eng = "<select onchange=\"msg({action:'set',key:'engine',value:this.value})\">" + Opt("google", s.engine, "Google") + Opt("duckduckgo", s.engine, "DuckDuckGo") + Opt("bing", s.engine, "Bing") + "</select>";
            // Row order here is the on-screen order of the settings.
            return Head("Settings") + $"<div class='page'><h1>⚙️ {Esc(Loc.T("Settings"))}</h1><div class='sub'>{Esc(Loc.T("Customize LOGOS SIGMA"))}</div>"
                + Row(Loc.T("Language"), Loc.T("Display language for the browser interface"), opts)
                + Row(Loc.T("Dark mode"), Loc.T("Easy-on-the-eyes dark interface"), Chk("theme", s.theme == "dark"))
                + Row(Loc.T("Default search engine"), Loc.T("Used when you type keywords in the address bar"), eng)
                + Row(Loc.T("Bookmarks bar"), Loc.T("Show the bookmarks bar below the address bar"), Chk("showBookmarksBar", s.showBookmarksBar))
                + Row(Loc.T("Always show full URLs"), "https:// · www.", Chk("showFullUrls", s.showFullUrls))
                + Row(Loc.T("Ad & tracker blocker"), "doubleclick · analytics · taboola …", Chk("adblock", s.adblock))
                + Row(Loc.T("Clear browsing data"), Loc.T("Cookies, cache and localStorage from sites you've visited"), $"<button class='btn danger' onclick=\"msg({{action:'clearData'}})\">{Esc(Loc.T("Clear data"))}</button>")
                + "</div>" + Foot();
        }

        /// <summary>
        /// Static markup; the algorithm name and figures are fixed text, not computed. SHA_JS comes
        /// before Foot, and the 'sample' box shows an ellipsis until that script's DOMContentLoaded
        /// handler writes its result into it.
        /// </summary>
        static string SecurityPage()
        {
            return Head("Security") + "<div class='page'><h1>🛡️ SIGMA-MR SHA-261</h1><div class='sub'>© 2026 ALEX EXAMPLE · AXIOM CODE 010</div>"
                + "<div class='kv'><span class='k'>" + Esc(Loc.T("Algorithm")) + "</span><span class='v'>SIGMA-MR [512×29] SHA-261</span></div>"
                + "<div class='kv'><span class='k'>" + Esc(Loc.T("Output length")) + "</span><span class='v'>261 bits</span></div>"
                + "<div class='kv'><span class='k'>Preimage</span><span class='v'>2²⁶¹</span></div>"
                + "<div class='kv'><span class='k'>Collision</span><span class='v'>2¹³⁰·⁵</span></div>"
                + "<div style='font-size:12px;color:var(--text-muted);margin:14px 0 4px;font-weight:600'>" + Esc(Loc.T("Example hash of \"LOGOS SIGMA\" (hex)")) + "</div>"
                + "<div class='hashbox' id='sample'>…</div>"
                + "<div class='note'>SIGMA-MR: URL integrity · DNS hashing · connection fingerprint · cookie HKDF · session HMAC.</div></div>"
                + SHA_JS + Foot();
        }

        /// <summary>
        /// The runtime version and OS string are read at render time and escaped; the button leaves
        /// through nav to a fixed external site.
        /// </summary>
        static string About()
        {
            return Head("About") + "<div class='page'><h1><span style='display:inline-flex;width:34px;height:34px;background:linear-gradient(135deg,var(--accent),#2dd36f);border-radius:9px;align-items:center;justify-content:center;color:#fff;font-weight:700'>Σ</span> LOGOS SIGMA</h1><div class='sub'>" + Esc(Loc.T("Secure web browser · LOGOS Research Institute, Da Nang, Vietnam")) + "</div>"
                + "<div class='kv'><span class='k'>Engine</span><span class='v'>WebView2 (Edge / Chromium)</span></div>"
                + "<div class='kv'><span class='k'>.NET</span><span class='v'>" + Esc(Environment.Version.ToString()) + "</span></div>"
                + "<div class='kv'><span class='k'>" + Esc(Loc.T("Platform")) + "</span><span class='v'>" + Esc(Environment.OSVersion.VersionString) + "</span></div>"
                + "<div class='note' style='line-height:1.7'><b>LOGOS-PR PageRank</b> · <b>SIGMA-MR SHA-261</b> · <b>Ad blocker</b></div>"
                + "<div style='margin-top:18px'><button class='btn' onclick=\"nav('https://coccoc.com')\">" + Esc(Loc.T("Learn more about Vietnamese browsers")) + "</button></div></div>" + Foot();
        }

        /// <summary>
        /// Turns a Unix timestamp in milliseconds into a relative, localised phrase, measured
        /// against the current UTC time.
        /// </summary>
        public static string TimeAgo(long t)
        {
            // Division by 1000.0 keeps fractional seconds; each branch below then truncates toward
            // zero.
            double s = (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - t) / 1000.0;
            // Under a minute, including negative values from timestamps in the future, reads as
            // "just now".
            if (s < 60) return Loc.T("just now");
            // For example, 90 s gives 90/60 = 1.5, truncated to "1 min ago".
            if (s < 3600) return Loc.T("{0} min ago", (int)(s / 60));
            // For example, 7,200 s gives 2 hr; 86,399 s still gives 23 hr.
            if (s < 86400) return Loc.T("{0} hr ago", (int)(s / 3600));
            // A day or more is counted in whole days, so 172,799 s (just under two days) reads as
            // 1 day.
            return Loc.T("{0} days ago", (int)(s / 86400));
        }
    }
}
