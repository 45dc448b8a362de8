/*
 * Replaces a failed top-level page load in the Android web view with an inline error page built
 * from the shared text constants. The page is loaded under the failed address plus a marker
 * fragment, and its retry button reloads that same address.
 */
using Android.Webkit;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using MyChessClub.Mobile.Services;
using System;
using System.Net;
using System.Text.Json;

namespace MyChessClub.Mobile.Platforms.Android;

public class AppWebViewClient : MauiWebViewClient
{
    public AppWebViewClient(WebViewHandler handler) : base(handler)
    {
    }

    public override void OnReceivedError(WebView? view, IWebResourceRequest? request,
        WebResourceError? error)
    {
        // The base handler is called only on API 23 or later, where this request-based overload
        // was introduced.
        if (OperatingSystem.IsAndroidVersionAtLeast(23))
            base.OnReceivedError(view, request, error);

        // Failures of images, scripts or other sub-resources are ignored, and only a main-frame
        // failure replaces the page.
        if (view == null || request == null || !request.IsForMainFrame)
            return;

        // If the request has no URL, the retry button points at the site's base address.
        var failedUrl = request.Url?.ToString() ?? AppConfigService.WebBaseUrl;
        view.LoadDataWithBaseURL(failedUrl + ErrorMarker,
            BuildErrorHtml(failedUrl), "text/html", "utf-8", null);
    }

    public const string ErrorMarker = "#chessapp-error";

    static string BuildErrorHtml(string failedUrl)
    {
        // Serializing gives a quoted JavaScript string literal, and the default encoder also
        // escapes apostrophes, so the URL cannot end the single-quoted onclick attribute.
        // location.replace then leaves the error page out of history.
        var js = JsonSerializer.Serialize(failedUrl);
        var title = WebUtility.HtmlEncode(AppConfigService.OfflineServerDownTitle);
        var sub = WebUtility.HtmlEncode(AppConfigService.OfflineServerDownSub);
        var retry = WebUtility.HtmlEncode(AppConfigService.OfflineRetryLabel);
        var clock = WebUtility.HtmlEncode(AppConfigService.OfflineClockLabel);

        return "<!DOCTYPE html><html><head><meta charset='utf-8'>"
            + "<meta name='viewport' content='width=device-width, initial-scale=1'>"
            + "<style>"
            + "html,body{margin:0;height:100%;background:#1a1a2e;font-family:sans-serif;}"
            + "body{display:flex;align-items:center;justify-content:center;}"
            + ".box{text-align:center;padding:0 28px;max-width:340px;}"
            + ".knight{font-size:64px;color:#d4af37;line-height:1;}"
            + ".title{color:#fff;font-size:20px;font-weight:bold;margin:18px 0 10px;}"
            + ".sub{color:#9ca3af;font-size:16px;margin-bottom:26px;}"
            + ".btn{display:block;width:100%;box-sizing:border-box;border-radius:22px;"
            + "padding:12px 28px;font-size:16px;font-weight:bold;margin-bottom:12px;cursor:pointer;}"
            + ".btn-retry{background:#d4af37;color:#1a1a2e;border:none;}"
            + ".btn-clock{background:transparent;color:#d4af37;border:2px solid #d4af37;}"
            + "</style></head><body><div class='box'>"
            + "<div class='knight'>&#9822;</div>"
            + "<div class='title'>" + title + "</div>"
            + "<div class='sub'>" + sub + "</div>"
            + "<button class='btn btn-retry' onclick='location.replace(" + js + ")'>" + retry + "</button>"
            + "<button class='btn btn-clock' onclick=\"location.href='chessnative://clock'\">" + clock + "</button>"
            + "</div></body></html>";
    }
}
