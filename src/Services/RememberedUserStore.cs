namespace MyChessClub.Mobile.Services;

/// <summary>
/// Persists the signed-in member's name (and UI language) so the native
/// launch overlay can greet them at cold start, before the WebView has even
/// loaded site.js. The web app stays the source of truth for the session;
/// this is only a name snapshot for login/logout.
/// </summary>
public static class RememberedUserStore
{
    private const string NameKey = "remembered_user_name";
    private const string LangKey = "remembered_user_lang";

    public static string? Name
    {
        get => Preferences.Get(NameKey, null);
        private set
        {
            if (string.IsNullOrWhiteSpace(value)) Preferences.Remove(NameKey);
            else Preferences.Set(NameKey, value);
        }
    }

    public static string Lang => Preferences.Get(LangKey, "en") ?? "en";

    public static void Remember(string? name, string? lang)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            Forget();
            return;
        }
        Name = name.Trim();
        Preferences.Set(LangKey, NormalizeLang(lang));
    }

    public static void Forget()
    {
        Preferences.Remove(NameKey);
        Preferences.Remove(LangKey);
    }

    private static string NormalizeLang(string? lang)
    {
        if (string.IsNullOrWhiteSpace(lang)) return "en";
        lang = lang.Trim().ToLowerInvariant();
        if (lang.StartsWith("tr")) return "tr";
        if (lang.StartsWith("ar")) return "ar";
        if (lang.StartsWith("ku")) return "ku";
        if (lang.StartsWith("fa")) return "fa";
        return "en";
    }

    public static string LaunchTitle()
    {
        var name = Name;
        if (string.IsNullOrWhiteSpace(name)) return AppConfigService.LaunchLoadingTitle;
        return Lang switch
        {
            "tr" => name + " olarak giriş yapılıyor...",
            "ar" => "جاري تسجيل دخولك باسم " + name + "...",
            "ku" => "چوونەژوورەوە وەک " + name + "...",
            "fa" => "در حال ورود به عنوان " + name + "...",
            _ => "Logging you in as " + name + "...",
        };
    }

    public static string LaunchSubtitle() => string.IsNullOrWhiteSpace(Name)
        ? AppConfigService.LaunchLoadingSub
        : Lang switch
        {
            "tr" => "lütfen bekleyin",
            "ar" => "يرجى الانتظار",
            "ku" => "تکایە چاوەڕێ بکە",
            "fa" => "لطفاً صبر کنید",
            _ => "please wait",
        };
}
