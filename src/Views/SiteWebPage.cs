using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Networking;
using MyChessClub.Mobile.Platforms.Android;
using System.Net.Http;
using MyChessClub.Mobile.Services;

namespace MyChessClub.Mobile.Views;

/// <summary>
/// `_lastLoadFailed` starts true when the device has no internet at construction, and is then
/// recomputed on every `Navigated`. `_probing` allows only one probe loop at a time. The
/// `*Attached` flags and the two client fields make `EnableNativeZoom` install each bridge and
/// client at most once over the page's lifetime.
/// </summary>
public class SiteWebPage : ContentPage
{
    private readonly WebView _web;
    private readonly Grid _offlineOverlay;
    private readonly Grid _loadingOverlay;
    private Label? _offlineTitle;
    private Label? _offlineSub;
    private Button? _retryButton;
    private bool _lastLoadFailed;
    private bool _ttsAttached;
    private bool _sessionAttached;
    private bool _updateAttached;
    private FullscreenWebChromeClient? _chromeClient;
    private AppWebViewClient? _errorClient;
    private bool _probing;

    public SiteWebPage()
    {
        // The base URL is set first and then replaced below if a cold-start deep link is waiting.
        _web = new WebView { Source = AppConfigService.WebBaseUrl };
        // Deep link: cold-start tap (pending URL) or notification arriving
        // while the app is open.
        DeepLinkService.Received += OnDeepLink;
        // Subscribing to `Received` before consuming means a link delivered from now on goes
        // through `OnDeepLink`. Consuming clears `Pending`, so the same link is not replayed
        // later.
        var pending = DeepLinkService.Consume();
        if (!string.IsNullOrEmpty(pending))
            _web.Source = pending;
        _offlineOverlay = BuildOfflineOverlay();
        _loadingOverlay = BuildLoadingOverlay();

        // Grid children stack in insertion order, so the offline overlay draws above the loading
        // overlay, which draws above the WebView.
        var layout = new Grid();
        layout.Children.Add(_web);
        layout.Children.Add(_loadingOverlay);
        layout.Children.Add(_offlineOverlay);
        Content = layout;
        BackgroundColor = Color.FromArgb("#1a1a2e");

        // The native Android WebView exists only after the platform handler
        // is created, which can happen after this constructor returns. Toggle
        // Android's built-in zoom controls on every time the WebView is
        // (re)created so pinch-zoom always works.
        _web.HandlerChanged += (_, __) => EnableNativeZoom();
        // Called once directly in case the handler already exists; if not, it does nothing and the
        // `HandlerChanged` hook covers it.
        EnableNativeZoom();

        _web.Navigated  += OnNavigated;

        // Intercept the native share bridge: chessnative://share?url=&text=
        _web.Navigating += (_, e) =>
        {
            if (e.Url != null && e.Url.StartsWith("chessnative://", StringComparison.OrdinalIgnoreCase))
            {
                e.Cancel = true;
                if (e.Url.StartsWith("chessnative://share", StringComparison.OrdinalIgnoreCase))
                    _ = HandleNativeShareAsync(e.Url);
                else if (e.Url.StartsWith("chessnative://clock", StringComparison.OrdinalIgnoreCase))
                    _web.Source = AppConfigService.OfflineClockUrl;
                else
                    SetImmersive(e.Url.Contains("fullscreen/on"));
                return;
            }
            // External links → OS browser / app; keep our own host in-app.
            if (Uri.TryCreate(e.Url, UriKind.Absolute, out var uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) &&
                !IsOwnHost(uri.Host))
            {
                e.Cancel = true;
                _ = Launcher.Default.OpenAsync(uri);
            }
        };

        // Initial state: if no network, go straight to offline overlay.
        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            // Marking the load as failed here lets `OnConnectivityChanged` start a probe once the
            // network comes back.
            _lastLoadFailed = true;
            ShowOfflineOverlay();
        }

        Connectivity.ConnectivityChanged += OnConnectivityChanged;
    }

    /// <summary>Localize the offline screen by whether the device has
    /// network access or only the site can't be reached.</summary>
    private void ShowOfflineOverlay()
    {
        // Without internet the no-internet texts are used; with internet, the site itself is taken
        // to be unreachable and the server-down texts are shown.
        var noNet = Connectivity.NetworkAccess != NetworkAccess.Internet;
        // The labels are assigned through `Also` in `BuildOfflineOverlay`, which the constructor
        // runs before anything can call this method.
        _offlineTitle!.Text = noNet ? AppConfigService.OfflineNoInternetTitle : AppConfigService.OfflineServerDownTitle;
        _offlineSub!.Text = noNet
            ? AppConfigService.OfflineNoInternetSub
            : AppConfigService.OfflineServerDownSub;
        _offlineOverlay.IsVisible = true;
    }

    private void OnConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
    {
        // Only a regained internet connection after a failed load triggers a probe; a successful
        // page is left untouched.
        if (e.NetworkAccess == NetworkAccess.Internet && _lastLoadFailed)
            _ = ProbeAndReloadAsync();
    }

    /// <summary>Load the site only when it actually answers - avoids the
    /// zoomed Android error page, with one visible retry spinner.</summary>
    private async Task ProbeAndReloadAsync()
    {
        // Repeated connectivity events while a probe runs are dropped.
        if (_probing) return;
        _probing = true;
        try
        {
            // Worst case: 6 attempts, each up to a 4 s timeout plus a 1.5 s pause, so roughly 33 s
            // before giving up silently.
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(4) };
            for (var attempt = 0; attempt < 6; attempt++)
            {
                // Checked on every attempt because a manual retry or another navigation may
                // already have loaded the page.
                if (!_lastLoadFailed) return; // already recovered
                try
                {
                    var resp = await http.GetAsync(AppConfigService.WebBaseUrl);
                    // Any non-success status counts like a network error, and the loop waits and
                    // tries again.
                    if (resp.IsSuccessStatusCode)
                    {
                        // The loop resumes off the UI thread after `await`, so UI and WebView
                        // changes are marshalled back. The button stays disabled until
                        // `OnNavigated` re-enables it.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            SetRetryBusy(true);
                            _web.Source = AppConfigService.WebBaseUrl;
                        });
                        return;
                    }
                }
                catch { /* still offline - keep waiting */ }
                await Task.Delay(1500);
            }
        }
        finally { _probing = false; }
    }

    private void SetRetryBusy(bool busy)
    {
        _retryButton!.IsEnabled = !busy;
        _retryButton.Opacity = busy ? 0.5 : 1.0;
    }

    private void OnNavigated(object? sender, WebNavigatedEventArgs e)
    {
        // The loading overlay is hidden on the first navigation whatever its result; nothing in
        // this page makes it visible again.
        _loadingOverlay.IsVisible = false;
        // Decide success against the navigation's url, not the webview's
        // current url.
        var isErrorPage = e.Url?.Contains(AppWebViewClient.ErrorMarker) == true;
        _lastLoadFailed =
            isErrorPage ||
            e.Result == WebNavigationResult.Failure ||
            e.Result == WebNavigationResult.Timeout;
        SetRetryBusy(false);
        if (_lastLoadFailed && !isErrorPage)
            ShowOfflineOverlay();
        else
            _offlineOverlay.IsVisible = false;
        // Fullscreen is reset on every navigation, even a failed one.
        SetImmersive(false); // never leak fullscreen across page navigations
        if (!_lastLoadFailed)
        {
            // These run only after a good load because page JavaScript globals and meta tags are
            // rebuilt on each page load.
            _ = ForceZoomableViewportAsync();
            _ = InjectAppMarkerAsync();
            _ = InjectPushTokenAsync();
        }
    }

    private void OnDeepLink(string url)
    {
        // `Received` may fire from the native side off the UI thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Take it before navigating so the page's own pull doesn't
            // re-trigger this navigation.
            DeepLinkService.Consume();
            _web.Source = url;
        });
    }

    /// <summary>Opens the native share sheet for a chessnative://share
    /// link.</summary>
    private static async Task HandleNativeShareAsync(string rawUrl)
    {
        try
        {
            string url = "", text = "";
            var qi = rawUrl.IndexOf('?');
            if (qi >= 0)
                foreach (var kv in rawUrl[(qi + 1)..].Split('&'))
                {
                    var pair = kv.Split('=', 2);
                    if (pair.Length != 2) continue;
                    var v = Uri.UnescapeDataString(pair[1]);
                    if (pair[0] == "url") url = v;
                    else if (pair[0] == "text") text = v;
                }
            // With no url parameter the share sheet is not opened.
            if (string.IsNullOrEmpty(url)) return;
            await Share.Default.RequestAsync(new ShareTextRequest
            {
                Uri = url,
                Text = text,
                Title = text
            });
        }
        catch (Exception) { /* user cancelled the sheet - fine */ }
    }

    internal static bool IsOwnHost(string host)
    {
        var own = new Uri(AppConfigService.WebBaseUrl).Host;
        return host.Equals(own, StringComparison.OrdinalIgnoreCase) ||
               host.Equals("www." + own, StringComparison.OrdinalIgnoreCase) ||
               own.Equals("www." + host, StringComparison.OrdinalIgnoreCase);
    }

    private async Task InjectAppMarkerAsync()
    {
        try
        {
            // The page can test this global to tell it is running inside the app.
            await _web.EvaluateJavaScriptAsync(
                "window.ChessNativeApp = true;");
        }
        catch { }
    }

    /// <summary>Android full-screen for the public live board: hides the
    /// system bars. Called by the page through the
    /// chessnative://fullscreen/on|off bridge navigation, so no JS interface
    /// object has to live on the background WebView thread.</summary>
    internal static void SetImmersive(bool on)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // The lambda runs later on the UI thread, so there may be no current activity or
            // window by then; it quietly does nothing in that case.
            var window = Platform.CurrentActivity?.Window;
            if (window is null) return;
            // Android 11 (API 30) and later use the window insets controller. Older versions use
            // the deprecated system UI visibility flags below.
            if (OperatingSystem.IsAndroidVersionAtLeast(30))
            {
                var controller = window.InsetsController;
                if (controller is null) return; // not attached yet
                if (on)
                {
                    controller.Hide(Android.Views.WindowInsets.Type.SystemBars());
                    // Swiping reveals the bars briefly and they hide again, instead of fullscreen
                    // being exited.
                    controller.SystemBarsBehavior =
                        (int)Android.Views.WindowInsetsControllerBehavior.ShowTransientBarsBySwipe;
                }
                else
                {
                    controller.Show(Android.Views.WindowInsets.Type.SystemBars());
                }
            }
            else
            {
                const Android.Views.SystemUiFlags flags =
                    Android.Views.SystemUiFlags.HideNavigation |
                    Android.Views.SystemUiFlags.Fullscreen |
                    Android.Views.SystemUiFlags.LayoutStable |
                    Android.Views.SystemUiFlags.ImmersiveSticky;
                // Turning off clears all flags back to `Visible`, not just the ones set above.
                window.DecorView.SystemUiFlags = on
                    ? flags
                    : Android.Views.SystemUiFlags.Visible;
            }
        });
    }

    /// <summary>Hand the FCM token to the page without racing it: the page
    /// polls for the injected push object when asked to register.</summary>
    private async Task InjectPushTokenAsync()
    {
        try
        {
            var tok = PushTokenStore.Token;
            // Without a stored token nothing is injected. A token arriving later is picked up on
            // the next successful navigation, because `PushTokenStore` persists it.
            if (string.IsNullOrEmpty(tok)) return;
            // Single quotes are removed so the token cannot end the JavaScript string literal it
            // is placed in. The event lets a page that is already listening react without polling.
            var js = "(function(){window.SyteLorPush={token:'" + tok.Replace("'", "") +
                     "',platform:'android'};document.dispatchEvent(new Event('sytelor-push-token'));})()";
            await _web.EvaluateJavaScriptAsync(js);
        }
        catch { }
    }

    /// <summary>Branded "logging you in" overlay shown over the WebView while
    /// the first page loads, so the user never sees the raw login screen
    /// flash by on cold start.</summary>
    private Grid BuildLoadingOverlay()
    {
        // Starts visible so it covers the WebView from the first frame until `OnNavigated` hides
        // it.
        var overlay = new Grid
        {
            IsVisible = true,
            BackgroundColor = Color.FromArgb("#1a1a2e")
        };

        overlay.Children.Add(new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            Spacing = 16,
            Children =
            {
                new Label
                {
                    // The title and subtitle below are read once at construction: a remembered
                    // name gives a personal greeting, otherwise the generic loading text is used.
                    Text = "♞",
                    FontSize = 64,
                    TextColor = Color.FromArgb("#d4af37"),
                    HorizontalOptions = LayoutOptions.Center
                },
                new ActivityIndicator
                {
                    IsRunning = true,
                    Color = Color.FromArgb("#d4af37"),
                    WidthRequest = 36,
                    HeightRequest = 36,
                    HorizontalOptions = LayoutOptions.Center
                },
                new Label
                {
                    Text = RememberedUserStore.LaunchTitle(),
                    FontSize = 17,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Colors.White,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(24, 0)
                },
                new Label
                {
                    Text = RememberedUserStore.LaunchSubtitle(),
                    FontSize = 14,
                    TextColor = Color.FromArgb("#9ca3af"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(24, 0)
                }
            }
        });

        return overlay;
    }

    private Grid BuildOfflineOverlay()
    {
        var retryButton = new Button
        {
            Text = AppConfigService.OfflineRetryLabel,
            BackgroundColor = Color.FromArgb("#d4af37"),
            TextColor = Color.FromArgb("#1a1a2e"),
            CornerRadius = 22,
            Padding = new Thickness(28, 10),
            FontAttributes = FontAttributes.Bold,
            HorizontalOptions = LayoutOptions.Center
        };
        // Stored so `SetRetryBusy` can disable it during probes and retries.
        _retryButton = retryButton;
        retryButton.Clicked += (_, _) =>
        {
            SetRetryBusy(true);
            // After a failure the WebView may be showing an error page, so the base URL is loaded
            // fresh; otherwise the current page is reloaded.
            if (_lastLoadFailed)
                _web.Source = AppConfigService.WebBaseUrl;
            else
                _web.Reload();
        };

        var clockButton = new Button
        {
            Text = AppConfigService.OfflineClockLabel,
            BackgroundColor = Colors.Transparent,
            TextColor = Color.FromArgb("#d4af37"),
            BorderColor = Color.FromArgb("#d4af37"),
            BorderWidth = 2,
            CornerRadius = 22,
            Padding = new Thickness(28, 10),
            FontAttributes = FontAttributes.Bold,
            HorizontalOptions = LayoutOptions.Center
        };
        clockButton.Clicked += (_, _) =>
            _web.Source = AppConfigService.OfflineClockUrl;

        var overlay = new Grid
        {
            IsVisible = false,
            BackgroundColor = Color.FromArgb("#1a1a2e")
        };

        overlay.Children.Add(new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            Spacing = 14,
            Children =
            {
                new Label
                {
                    // The texts below are only initial values; `ShowOfflineOverlay` rewrites them
                    // each time the overlay is shown.
                    Text = "♞",
                    FontSize = 64,
                    TextColor = Color.FromArgb("#d4af37"),
                    HorizontalOptions = LayoutOptions.Center
                },
                new Label
                {
                    Text = AppConfigService.OfflineNoInternetTitle,
                    FontSize = 20,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Colors.White,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(24, 0)
                }.Also(l => _offlineTitle = l),
                new Label
                {
                    Text = AppConfigService.OfflineNoInternetSub,
                    FontSize = 16,
                    TextColor = Color.FromArgb("#9ca3af"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(24, 0)
                }.Also(l => _offlineSub = l),
                retryButton,
                clockButton
            }
        });

        return overlay;
    }

    private void EnableNativeZoom()
    {
        // Only works once the Android handler exists; before that the `PlatformView` check fails
        // and nothing happens.
        if (_web.Handler?.PlatformView is global::Android.Webkit.WebView nativeWebView)
        {
            nativeWebView.Settings.SetSupportZoom(true);
            nativeWebView.Settings.BuiltInZoomControls = true;
            nativeWebView.Settings.DisplayZoomControls = false;
            // Holds page text at 100 percent so the system font size does not scale it up.
            nativeWebView.Settings.TextZoom = 100;

            if (!_ttsAttached)
            {
                // Each bridge is registered under a fixed JavaScript name. Because the flags stay
                // true, a recreated native WebView does not get them again.
                nativeWebView.AddJavascriptInterface(new NativeTtsBridge(), "NativeTts");
                _ttsAttached = true;
            }
            if (!_sessionAttached)
            {
                nativeWebView.AddJavascriptInterface(new NativeSessionBridge(), "NativeSession");
                _sessionAttached = true;
            }
            if (!_updateAttached)
            {
                nativeWebView.AddJavascriptInterface(new AppUpdateBridge(nativeWebView), "AppUpdate");
                _updateAttached = true;
            }

            // A custom chrome client is needed for HTML5 fullscreen video; it is also what
            // `OnBackButtonPressed` queries.
            if (_chromeClient is null && _web.Handler is IWebViewHandler webHandler)
            {
                _chromeClient = new FullscreenWebChromeClient(webHandler);
                nativeWebView.SetWebChromeClient(_chromeClient);
            }
            if (_errorClient is null && _web.Handler is WebViewHandler wvHandler)
            {
                _errorClient = new AppWebViewClient(wvHandler);
                // Replaces the WebView client so failed loads produce the marked error page that
                // `OnNavigated` detects.
                nativeWebView.SetWebViewClient(_errorClient);
            }
        }
    }

    private async Task ForceZoomableViewportAsync()
    {
        try
        {
            // Rewrites or creates the viewport meta tag to allow zooming up to 5x, whatever the
            // site declares.
            await _web.EvaluateJavaScriptAsync(
                "(function(){var c='width=device-width, initial-scale=1, minimum-scale=1, maximum-scale=5, user-scalable=yes, viewport-fit=cover';" +
                "var m=document.querySelector('meta[name=viewport]');" +
                "if(!m){m=document.createElement('meta');m.name='viewport';document.head.appendChild(m);}" +
                "m.setAttribute('content',c);})()");
        }
        catch { /* ignore */ }
    }

    protected override bool OnBackButtonPressed()
    {
        // Back is handled in order of priority: first leave fullscreen video, then go back in web
        // history, and only then use the default page behaviour.
        if (_chromeClient?.IsShowingCustomView == true)
        {
            _chromeClient.ExitFullscreen();
            return true;
        }
        if (_web.CanGoBack)
        {
            // `true` is returned at once while the guard check runs asynchronously, so the press
            // is always swallowed here.
            GoBackRespectingPageGuard();
            return true;
        }
        return base.OnBackButtonPressed();
    }

    /// <summary>Ask the loaded page whether it wants back-press captured (e.g.
    /// an open plan/editor form that has unsaved input). Falls through to a
    /// normal WebView.GoBack() when the page reports false.</summary>
    private async void GoBackRespectingPageGuard()
    {
        try
        {
            var result = await _web.EvaluateJavaScriptAsync(
                "(function(){ try { return (typeof window.__appBackGuard === 'function' && window.__appBackGuard() === true) ? '1' : '0'; } catch (e) { return '0'; } })()");
            // The result is searched for '1' rather than compared exactly, so surrounding quotes
            // in the returned text do not matter.
            if (result is not null && result.Contains('1'))
                return; // page handled the press itself
        }
        catch { /* ignore - fall back to default back behaviour */ }
        _web.GoBack();
    }
}

internal static class ObjectExtensions
{
    /// <summary>
    /// Runs an action on a value and returns the same value. It is used inside object initializers
    /// to capture labels into fields.
    /// </summary>
    public static T Also<T>(this T item, Action<T> action)
    {
        action(item);
        return item;
    }
}
