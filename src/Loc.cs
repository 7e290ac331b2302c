/*
 * Translates interface strings between English and Vietnamese, using the English text itself as
 * the lookup key. T picks the Vietnamese entry from the VI table only while Lang is "vi" and
 * otherwise returns the key unchanged. It then fills positional placeholders such as {0} with the
 * supplied arguments. Lang is shared static state, so calling Toggle changes the result of every
 * later T call.
 */
using System.Collections.Generic;

namespace LogosBrowser;

/// <summary>Tiny VI/EN localization. Keys are the English source text.</summary>
public static class Loc
{
    /// <summary>
    /// Only the exact value "vi" turns translation on, and any other value gives English. A string
    /// already produced by T does not change after Lang changes, so callers have to ask again.
    /// </summary>
    public static string Lang = "en";
    public static string T(string key, params object[] args)
    {
        // The lookup is an exact, case-sensitive match, so the caller's key must equal the table's
        // key character for character, including the single "…" glyph. A missing key falls back to
        // the English key, which means an untranslated string still shows in English rather than
        // failing.
        string s = Lang == "vi" && VI.TryGetValue(key, out var v) ? v : key;
        // Placeholders are filled by plain text replacement in index order, not by string.Format,
        // so braces need no escaping. A null argument becomes empty text. A {n} with no matching
        // argument stays in the output as written, and extra arguments are ignored. For example,
        // T("{0} pages", 12) with Lang "vi" finds "{0} trang" and returns "12 trang".
        for (int i = 0; i < args.Length; i++) s = s.Replace("{" + i + "}", args[i]?.ToString() ?? "");
        return s;
    }
    /// <summary>
    /// Toggle sets any value other than "vi" to "vi", so an unexpected Lang value also switches to
    /// Vietnamese.
    /// </summary>
    public static void Toggle() => Lang = Lang == "vi" ? "en" : "vi";

    /// <summary>
    /// Each value must keep the same {n} tokens as its key, or the argument is dropped or shows up
    /// in the wrong place. The initializer writes entries through the indexer, so a repeated key
    /// does not throw; the later entry replaces the earlier one.
    /// </summary>
    private static readonly Dictionary<string, string> VI = new()
    {
        // shell / tabs
        ["Minimize"]="Thu nhỏ",["Maximize"]="Phóng to",["Close"]="Đóng",
        ["New tab (Ctrl+T)"]="Tab mới (Ctrl+T)",["Back (Alt+←)"]="Quay lại (Alt+←)",
        ["Forward (Alt+→)"]="Tiến tới (Alt+→)",["Reload (Ctrl+R)"]="Tải lại (Ctrl+R)",
        ["Home"]="Trang chủ",["Bookmark this page (Ctrl+D)"]="Lưu trang (Ctrl+D)",
        ["SIGMA-MR SHA-261 Security"]="Bảo mật SIGMA-MR SHA-261",["Ad blocker"]="Trình chặn quảng cáo",
        ["Downloads (Ctrl+J)"]="Tải xuống (Ctrl+J)",["Menu"]="Tùy chọn",["Close (Ctrl+W)"]="Đóng (Ctrl+W)",
        // menus
        ["Search or enter web address"]="Tìm kiếm hoặc nhập địa chỉ web",["Find in page"]="Tìm trong trang",
        ["New tab"]="Tab mới",["History"]="Lịch sử",["Downloads"]="Tải xuống",
        ["Bookmarks"]="Dấu trang",["Sign in to Google"]="Đăng nhập Google",["Zoom"]="Thu phóng",
        ["Print"]="In",["Dark mode"]="Chế độ tối",["Settings"]="Cài đặt",
        ["SIGMA-MR Security"]="Bảo mật SIGMA-MR",["About LOGOS SIGMA"]="Giới thiệu LOGOS SIGMA",
        ["On"]="Bật",["Off"]="Tắt",["Status"]="Trạng thái",["Algorithm"]="Thuật toán",
        ["Checking…"]="Đang kiểm tra…",["All OK"]="Tất cả OK",["ERROR"]="LỖI",
        ["Ready"]="Sẵn sàng",["Loading…"]="Đang tải…",["{0} pages"]="{0} trang",
        // home
        ["Good morning"]="Chào buổi sáng",["Good afternoon"]="Chào buổi chiều",["Good evening"]="Chào buổi tối",
        ["Search with {0} or enter a URL"]="Tìm với {0} hoặc nhập URL",
        ["Popular pages (ranked by PageRank)"]="Trang phổ biến (xếp hạng PageRank)",
        ["Protected by"]="Bảo vệ bởi",["· Ad blocker is on"]="· Trình chặn quảng cáo đang bật",
        ["No bookmarks yet — click ☆ in the address bar to save one"]="Chưa có dấu trang — nhấn ☆ trên thanh địa chỉ để lưu",
        // bookmarks / history / downloads pages
        ["No bookmarks yet"]="Chưa có dấu trang nào",
        ["Clear all browsing history?"]="Xóa toàn bộ lịch sử duyệt web?",
        ["No browsing history yet"]="Chưa có lịch sử duyệt web",
        ["{0} items"]="{0} mục",["Clear all history"]="Xóa toàn bộ lịch sử",
        ["Done"]="Hoàn tất",["Cancelled"]="Đã hủy",
        ["No downloads in this session yet"]="Chưa có tải xuống nào trong phiên này",
        ["Files downloaded in the current session"]="Các tệp tải trong phiên hiện tại",
        ["Open"]="Mở",["Folder"]="Thư mục",
        ["Customize LOGOS SIGMA"]="Tùy chỉnh LOGOS SIGMA",
        // settings
        ["Language"]="Ngôn ngữ",["Display language for the browser interface"]="Ngôn ngữ hiển thị của giao diện trình duyệt",
        ["Easy-on-the-eyes dark interface"]="Giao diện nền tối dịu mắt",
        ["Default search engine"]="Công cụ tìm kiếm mặc định",["Used when you type keywords in the address bar"]="Dùng khi gõ từ khóa vào thanh địa chỉ",
        ["Bookmarks bar"]="Thanh dấu trang",["Show the bookmarks bar below the address bar"]="Hiện thanh dấu trang dưới thanh địa chỉ",
        ["Always show full URLs"]="Luôn hiện URL đầy đủ",
        ["Ad & tracker blocker"]="Trình chặn quảng cáo & theo dõi",
        ["Clear browsing data"]="Xóa dữ liệu duyệt web",
        ["Cookies, cache and localStorage from sites you've visited"]="Cookie, cache, localStorage của các trang đã xem",
        ["Clear data"]="Xóa dữ liệu",["Clear all cookies, cache and site data?"]="Xóa toàn bộ cookie, cache và dữ liệu trang?",
        ["Browsing data cleared."]="Đã xóa dữ liệu duyệt web.",
        // security page
        ["Output length"]="Độ dài đầu ra",
        ["Example hash of \"LOGOS SIGMA\" (hex)"]="Ví dụ hash \"LOGOS SIGMA\" (hex)",
        ["261-bit SIGMA-MR code"]="Mã SIGMA-MR 261-bit",
        // about & footer
        ["Secure web browser · LOGOS Research Institute, Da Nang, Vietnam"]="Trình duyệt web bảo mật · Northwind Labs, Đà Nẵng, Việt Nam",
        ["Version"]="Phiên bản",["Platform"]="Nền tảng",["About"]="Giới thiệu",
        ["Security"]="Bảo mật",["Learn more about Vietnamese browsers"]="Xem thêm về trình duyệt Việt",
        // relative time
        ["just now"]="vừa xong",["{0} min ago"]="{0} phút trước",
        ["{0} hr ago"]="{0} giờ trước",["{0} days ago"]="{0} ngày trước",
        // error page
        ["Page not found"]="Trang không tồn tại",["query"]="truy vấn",
        ["No results for"]="Không có kết quả cho",
        // placeholders
        ["LOGOS-Search · history & bookmarks (ternary trie)"]="LOGOS-Search · lịch sử & dấu trang (cây ternary)",
    };
}
