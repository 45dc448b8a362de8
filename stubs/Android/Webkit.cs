// Stand-in for Android's WebView (not served here): real http(s) GETs, the app's assets and HTML strings,
// a back history and the page's JavaScript interfaces. It has no JavaScript engine: scripts are printed.
using Microsoft.Maui.Networking;
using Stubs;

namespace Android.Webkit;

public class WebView : Android.Views.View
{
    static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };
    readonly List<LoadedPage> _history = [];
    WebViewClient _client = new();
    int _loads;

    public record LoadedPage(string Url, string Html, bool IsData);

    public WebSettings Settings { get; } = new();

    public WebChromeClient Chrome { get; private set; } = new();

    public Dictionary<string, Java.Lang.Object> Interfaces { get; } = [];

    public LoadedPage? Current => _history.LastOrDefault();

    public void AddJavascriptInterface(Java.Lang.Object obj, string name) => Interfaces[name] = obj;

    public void SetWebViewClient(WebViewClient client) => _client = client;

    public void SetWebChromeClient(WebChromeClient client) => Chrome = client;

    /// <summary>
    /// Only prints the script; Android runs it and passes its result to the callback.
    /// </summary>
    public void EvaluateJavascript(string script, object? resultCallback) => StubDevice.Print("js: " + script);

    public void LoadUrl(string url) => Queue(() => Load(url, false));

    /// <summary>
    /// The mimeType, encoding and historyUrl arguments are ignored here.
    /// </summary>
    public void LoadDataWithBaseURL(string? baseUrl, string data, string? mimeType, string? encoding, string? historyUrl) =>
        Queue(() => Show(new(baseUrl ?? "about:blank", data, true), false));

    public void Reload()
    {
        if (Current is { } page)
            Queue(() => Load(page.Url, true));
    }

    public bool CanGoBack() => _history.Count > 1;

    public void GoBack()
    {
        if (CanGoBack())
            Queue(() =>
            {
                if (!MayLeave()) return;
                _history.RemoveAt(_history.Count - 1);
                Finished(Current!.Url);
            });
    }

    /// <summary>The page navigates by itself: a tapped link, or a location its script sets.</summary>
    public void Navigate(string url)
    {
        if (!_client.ShouldOverrideUrlLoading(this, new Request(url)))
            LoadUrl(url);
    }

    void Queue(Action load)
    {
        _loads++;
        StubDevice.Post(load);
    }

    void Load(string url, bool reload)
    {
        var loads = _loads;
        try
        {
            Show(new(url, Fetch(url), false), reload);
        }
        catch (Exception e) when (e is HttpRequestException or IOException or TaskCanceledException)
        {
            StubDevice.Print($"page failed: {url} ({e.Message})");
            _client.OnReceivedError(this, new Request(url), new WebResourceError());
            if (_loads == loads)
                _client.OnPageFinished(this, url);
        }
    }

    static string Fetch(string url)
    {
        const string assets = "file:///android_asset/";
        if (url.StartsWith(assets))
            return File.ReadAllText(StubDevice.AppFile("android_asset/" + url[assets.Length..].Split('?', '#')[0]));
        // Schemes other than http, https and the asset folder fail here; Android also loads others
        // such as data:.
        if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            throw new IOException("unknown url scheme");
        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            throw new HttpRequestException("no internet");
        using var answer = Http.GetAsync(url).GetAwaiter().GetResult();
        return answer.Content.ReadAsStringAsync().GetAwaiter().GetResult();
    }

    void Show(LoadedPage page, bool reload)
    {
        if (!MayLeave()) return;
        if (reload) _history.RemoveAt(_history.Count - 1);
        _history.Add(page);
        Finished(page.Url);
    }

    void Finished(string url)
    {
        StubDevice.Print("page loaded: " + url);
        _client.OnPageFinished(this, url);
    }

    /// <summary>A page with a beforeunload handler asks the chrome client before it is left.</summary>
    bool MayLeave()
    {
        // Any HTML mentioning beforeunload counts as having a handler; Android checks only a
        // registered handler.
        if (Current?.Html.Contains("beforeunload") != true) return true;
        var result = new JsResult();
        Chrome.OnJsBeforeUnload(this, Current.Url, "", result);
        // The client's return value is ignored; Android shows its own dialog when the client
        // returns false.
        return result.Confirmed;
    }

    record Request(string Address) : IWebResourceRequest
    {
        public Android.Net.Uri Url => Android.Net.Uri.Parse(Address);
        /// <summary>
        /// Every request counts as main-frame, since this stub loads no frames or subresources.
        /// </summary>
        public bool IsForMainFrame => true;
    }
}

public class WebSettings
{
    public bool SupportZoom { get; private set; }
    public bool BuiltInZoomControls { get; set; }
    public bool DisplayZoomControls { get; set; }
    public int TextZoom { get; set; }

    public void SetSupportZoom(bool support) => SupportZoom = support;
}

public class WebViewClient
{
    public virtual bool ShouldOverrideUrlLoading(WebView? view, IWebResourceRequest? request) => false;

    public virtual void OnPageFinished(WebView? view, string? url) { }

    public virtual void OnReceivedError(WebView? view, IWebResourceRequest? request, WebResourceError? error) { }
}

public interface IWebResourceRequest
{
    Android.Net.Uri? Url { get; }
    bool IsForMainFrame { get; }
}

public class WebResourceError;

public class WebChromeClient
{
    public interface ICustomViewCallback
    {
        void OnCustomViewHidden();
    }

    public virtual void OnShowCustomView(Android.Views.View? view, ICustomViewCallback? callback) { }

    public virtual void OnHideCustomView() { }

    public virtual void OnPermissionRequest(PermissionRequest? request) => request?.Deny();

    public virtual bool OnJsBeforeUnload(WebView? view, string? url, string? message, JsResult? result) => false;
}

public class PermissionRequest(string[] resources)
{
    public const string ResourceAudioCapture = "android.webkit.resource.AUDIO_CAPTURE";

    public string[] GetResources() => resources;

    public void Grant(string[] granted) => StubDevice.Print("page granted: " + string.Join(", ", granted));

    public void Deny() => StubDevice.Print("page denied: " + string.Join(", ", resources));
}

public class JsResult
{
    public bool Confirmed { get; private set; }

    public void Confirm()
    {
        Confirmed = true;
        StubDevice.Print("leave prompt accepted");
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class JavascriptInterfaceAttribute : Attribute;
