// Stand-in for MAUI's Android WebView clients: they turn the platform view's navigations and finished
// loads into the page's Navigating and Navigated events.
using Android.Webkit;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using WebView = Android.Webkit.WebView;

namespace Microsoft.Maui.Platform;

public class MauiWebViewClient(WebViewHandler handler) : WebViewClient
{
    bool _failed;

    public override bool ShouldOverrideUrlLoading(WebView? view, IWebResourceRequest? request) =>
        request?.Url is { } url && !handler.VirtualView.SendNavigating(url.ToString());

    public override void OnReceivedError(WebView? view, IWebResourceRequest? request, WebResourceError? error) =>
        _failed = true;

    public override void OnPageFinished(WebView? view, string? url)
    {
        var result = _failed ? WebNavigationResult.Failure : WebNavigationResult.Success;
        _failed = false;
        handler.VirtualView.SendNavigated(new(url ?? "", result));
    }
}

public class MauiWebChromeClient : WebChromeClient
{
    public MauiWebChromeClient(IWebViewHandler handler) { }
}
