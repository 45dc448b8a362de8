/*
 * Lets a WebView page read the installed app's version and ask the app to download and install a
 * newer APK. The page calls these methods by their exported names. StartUpdate checks the URL,
 * sets _busy and runs the download on a background task. That task reports progress, readiness or
 * failure back to the page through Js, which runs the script on the main thread. _busy is shared
 * between the page-facing call and the background task, and it is reset when the task ends.
 */
using Android.Webkit;
using Android.Content;
using Android.Content.PM;
using Java.Interop;
using Microsoft.Maui.ApplicationModel;
using MyChessClub.Mobile.Services;
using MyChessClub.Mobile.Views;
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace MyChessClub.Mobile.Platforms.Android;

/// <summary>
/// Site "Yeni sürüm mevcut" banner'ının Android (WebView) tarafı.
/// Kurulu sürümü sayfaya bildirir; yeni APK'yı indirir, indirme yüzdesini
/// sayfada gösterir ve ardından Android kurulum ekranını açar.
/// </summary>
public class AppUpdateBridge : Java.Lang.Object
{
    readonly WebView _web;
    /// <summary>
    /// Volatile because StartUpdate reads it on the calling thread while the background task clears
    /// it in its finally block.
    /// </summary>
    volatile bool _busy;

    public AppUpdateBridge(WebView web) => _web = web;

    /// <summary>Şu anki sürüm kodu (versionCode) - karşılaştırma için.</summary>
    [JavascriptInterface]
    [Export("getVersionCode")]
    public long GetVersionCode()
    {
        try
        {
            var ctx = global::Android.App.Application.Context;
            var pi = ctx.PackageManager.GetPackageInfo(
                ctx.PackageName, 0)!;
            // LongVersionCode exists from API 28 onward; on older systems the int VersionCode is
            // widened to long.
            return OperatingSystem.IsAndroidVersionAtLeast(28)
                ? pi.LongVersionCode
                : pi.VersionCode;
        }
        catch
        {
            // If the lookup fails, the page gets 0 and no exception crosses into JavaScript.
            return 0;
        }
    }

    /// <summary>Şu anki sürüm adı (örn. "1.0.1") - ekranda gösterilir.</summary>
    [JavascriptInterface]
    [Export("getVersionName")]
    public string GetVersionName()
    {
        try
        {
            var ctx = global::Android.App.Application.Context;
            var pi = ctx.PackageManager.GetPackageInfo(
                ctx.PackageName, 0)!;
            return pi.VersionName ?? "";
        }
        catch
        {
            return "";
        }
    }

    /// <summary>Arka planda indirir (yalnızca sitenin kendi adresinden);
    /// ilerlemeyi sayfaya bildirir (window.__appUpdateProgress/Ready/Error).</summary>
    [JavascriptInterface]
    [Export("startUpdate")]
    public void StartUpdate(string url)
    {
        // The call is silently dropped if a download is already running, the URL is blank or not
        // absolute, its scheme differs from WebBaseUrl's, or IsOwnHost rejects its host. For
        // example, with an https base URL, an http URL on the same host is ignored and the page
        // gets no callback.
        if (_busy || string.IsNullOrWhiteSpace(url) ||
            !Uri.TryCreate(url, UriKind.Absolute, out var uri) ||
            uri.Scheme != new Uri(AppConfigService.WebBaseUrl).Scheme ||
            !SiteWebPage.IsOwnHost(uri.Host))
            return;

        _busy = true;

        // The task is discarded, so every outcome has to reach the page through the callbacks
        // below.
        _ = Task.Run(async () =>
        {
            try
            {
                var ctx = global::Android.App.Application.Context;
                // Uses internal cache storage when ExternalCacheDir is null.
                var dir = (ctx.ExternalCacheDir ?? ctx.CacheDir)!;
                var path = Path.Combine(dir.AbsolutePath, "app-update.apk");

                // Removes an APK left by an earlier attempt before anything is fetched, so a
                // failed request leaves no stale file behind.
                if (File.Exists(path))
                    File.Delete(path);

                using (var http = new HttpClient { Timeout = TimeSpan.FromMinutes(5) })
                using (var resp = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    resp.EnsureSuccessStatusCode();

                    // This is -1 when the server sends no Content-Length; progress is then skipped
                    // and the page only sees ready or error.
                    long total = resp.Content.Headers.ContentLength ?? -1;

                    using (var input = await resp.Content.ReadAsStreamAsync())
                    using (var output = File.Create(path))
                    {
                        var buffer = new byte[81920];
                        long done = 0;
                        int lastPct = -1;
                        int read;

                        while ((read = await input.ReadAsync(buffer)) > 0)
                        {
                            await output.WriteAsync(buffer.AsMemory(0, read));
                            done += read;

                            if (total > 0)
                            {
                                // Multiplying before dividing keeps the integer percentage
                                // accurate; for example, 40,960 of 2,048,000 bytes gives 4,096,000
                                // / 2,048,000 = 2. The lastPct check sends one call per new
                                // percentage rather than one per buffer.
                                int pct = (int)(done * 100 / total);
                                if (pct != lastPct)
                                {
                                    lastPct = pct;
                                    Js($"window.__appUpdateProgress && __appUpdateProgress({pct})");
                                }
                            }
                        }
                    }
                }

                // The installer is given a content URI rather than a file path, and
                // GrantReadUriPermission lets it read the file. NewTask is required because the
                // activity is started from the application context.
                var file = new Java.IO.File(path);
                var apk = AndroidX.Core.Content.FileProvider.GetUriForFile(
                    ctx, ctx.PackageName + ".fileProvider", file);

                // Android kurulum ekranını aç (Play Store'daki gibi onayla).
                var install = new Intent(Intent.ActionView);
                install.SetDataAndType(apk, "application/vnd.android.package-archive");
                install.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
                // Ready is signalled before StartActivity, so if StartActivity throws, the page
                // receives the ready call and then an error.
                Js("window.__appUpdateReady && __appUpdateReady()");
                ctx.StartActivity(install);
            }
            catch (Exception ex)
            {
                // Serializing the message produces a quoted, escaped JavaScript string literal.
                Js("window.__appUpdateError && __appUpdateError(" + JsonSerializer.Serialize(ex.Message) + ")");
            }
            finally
            {
                // Cleared on success and on failure, so the page can start another update.
                _busy = false;
            }
        });
    }

    void Js(string script)
    {
        // EvaluateJavascript must run on the UI thread, but the download loop runs on a pool
        // thread; BeginInvoke queues the script without making the loop wait.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            try { _web.EvaluateJavascript(script, null); }
            catch { /* sayfa commit edilmemiş olabilir */ }
        });
    }
}
