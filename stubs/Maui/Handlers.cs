// Stand-in for MAUI's WebView handler: joins the page's WebView to a stand-in Android WebView.
namespace Microsoft.Maui.Handlers;

public interface IWebViewHandler : IViewHandler;

public class WebViewHandler : IWebViewHandler
{
    public WebViewHandler(Controls.WebView virtualView)
    {
        VirtualView = virtualView;
        PlatformView.SetWebViewClient(new Platform.MauiWebViewClient(this));
        PlatformView.SetWebChromeClient(new Platform.MauiWebChromeClient(this));
    }

    public Controls.WebView VirtualView { get; }

    public Android.Webkit.WebView PlatformView { get; } = new();

    object? IViewHandler.PlatformView => PlatformView;
}
