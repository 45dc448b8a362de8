/*
 * Extends the MAUI WebView chrome client in three ways. When the page asks for fullscreen, the
 * supplied view is laid over the activity's decor view and immersive mode is switched on. Page
 * permission requests are granted only for microphone capture, and only after the Android runtime
 * permission is granted. Leave-page prompts are confirmed without asking the user. _customView and
 * _callback hold the single active fullscreen view from show until hide, and ExitFullscreen closes
 * it through the same hide path.
 */
using Android.Graphics;
using Android.Webkit;
using Android.Widget;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using MyChessClub.Mobile.Views;
using System;

namespace MyChessClub.Mobile.Platforms.Android;

/// <summary>
/// Video grid / kendi kendine satranç akışları tam ekran
/// isteyebiliyor. WebView içinde kalma: Android custom view.
/// </summary>
public class FullscreenWebChromeClient : MauiWebChromeClient
{
    /// <summary>
    /// Non-null only while a fullscreen view is attached, which is what IsShowingCustomView
    /// reports.
    /// </summary>
    global::Android.Views.View? _customView;
    ICustomViewCallback? _callback;

    public FullscreenWebChromeClient(IWebViewHandler handler) : base(handler)
    {
    }

    public bool IsShowingCustomView => _customView != null;

    public override void OnShowCustomView(global::Android.Views.View? view, ICustomViewCallback? callback)
    {
        var activity = Platform.CurrentActivity;
        var root = activity?.Window?.DecorView as FrameLayout;
        // Only one fullscreen view is allowed at a time. A second request, a null view or a
        // missing decor root is answered at once with OnCustomViewHidden, so the page drops its
        // fullscreen state.
        if (_customView != null || view == null || root == null)
        {
            callback?.OnCustomViewHidden();
            return;
        }

        _customView = view;
        _callback = callback;
        view.SetBackgroundColor(global::Android.Graphics.Color.Black);
        // Added to the decor view so it covers the whole window, WebView included.
        root.AddView(view, new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.MatchParent));

        SiteWebPage.SetImmersive(true);
    }

    public override void OnHideCustomView()
    {
        // Does nothing when no view is shown, so calling ExitFullscreen again has no effect.
        if (_customView == null)
            return;

        var activity = Platform.CurrentActivity;
        var root = activity?.Window?.DecorView as FrameLayout;
        // The view is removed and the fields are cleared before WebView is told the view is
        // hidden; immersive mode is turned off last.
        root?.RemoveView(_customView);
        _customView = null;
        _callback?.OnCustomViewHidden();
        _callback = null;

        SiteWebPage.SetImmersive(false);
    }

    /// <summary>
    /// Geri tuşu: video tam ekrandayken önce onu kapat, WebView'a geçme.
    /// </summary>
    public void ExitFullscreen() => OnHideCustomView();

    /// <summary>
    /// Sesli yayın mikrofon erişimi ister. Yalnız mikrofon isteği kabul edilir;
    /// Android mikrofon izni yoksa önce istenir, verilmezse istek reddedilir.
    /// </summary>
    public override void OnPermissionRequest(PermissionRequest? request)
    {
        if (request == null)
            return;

        var resources = request.GetResources();
        // Requests without audio capture are denied outright. A request for camera and microphone
        // passes this check, but only audio is granted below.
        var wantsAudio = resources != null
            && Array.IndexOf(resources, global::Android.Webkit.PermissionRequest.ResourceAudioCapture) >= 0;

        if (!wantsAudio)
        {
            request.Deny();
            return;
        }

        // The runtime permission prompt runs on the main thread, and the WebView request stays
        // unanswered until the user chooses.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.Microphone>();
                if (status != PermissionStatus.Granted)
                    status = await Permissions.RequestAsync<Permissions.Microphone>();

                if (status == PermissionStatus.Granted)
                    request.Grant(new[] { global::Android.Webkit.PermissionRequest.ResourceAudioCapture });
                else
                    request.Deny();
            }
            catch
            {
                // Any exception from Deny is swallowed so nothing escapes the async lambda.
                try { request.Deny(); } catch { }
            }
        });
    }

    /// <summary>
    /// Sayfadan ayrılma onayı sorulmadan kabul edilir.
    /// </summary>
    public override bool OnJsBeforeUnload(WebView? view, string? url, string? message, JsResult? result)
    {
        // Returning true marks the dialog as handled, so no prompt appears and Confirm lets the
        // navigation go ahead.
        try { result?.Confirm(); } catch { }
        return true;
    }
}
