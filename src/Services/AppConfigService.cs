/*
 * Holds app-wide settings: the site address and fixed Turkish and English texts for the launch
 * screen and offline pages.
 */
namespace MyChessClub.Mobile.Services;

public static class AppConfigService
{
    /// <summary>
    /// Read once when the class is first used. The MYCHESSCLUB_WEB_URL environment variable, if
    /// set, takes precedence over the built-in default address.
    /// </summary>
    public static readonly string WebBaseUrl =
        Environment.GetEnvironmentVariable("MYCHESSCLUB_WEB_URL") ?? "https://club-site.example";

    public const string OfflineClockUrl = "file:///android_asset/chessclock.html?club=turk";

    public const string OfflineClockLabel = "♟  Satranç Saati";
    public const string LaunchLoadingTitle = "Giriş yapılıyor... lütfen bekleyin";
    public const string LaunchLoadingSub = "Logging you in... please wait";

    // Native offline sayfası (AppWebViewClient) - ağ/sunucu düştüğünde gösterilir.
    public const string OfflineNoInternetTitle = "İnternet bağlantısı yok";
    public const string OfflineNoInternetSub = "No internet connection";
    /// <summary>
    /// Shown, HTML-encoded, on the web view's error page.
    /// </summary>
    public const string OfflineServerDownTitle = "Siteye şu anda ulaşılamıyor";
    public const string OfflineServerDownSub = "Bu genellikle geçicidir - lütfen birazdan tekrar deneyin.";
    public const string OfflineRetryLabel = "Tekrar dene";
}
