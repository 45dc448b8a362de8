// Stand-in for MAUI's core types (MAUI is not served here): layout values, the view handler, and the
// Android application and activity that start the app and give the page's WebView its handler.
using Android.OS;
using Android.Runtime;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui;

public readonly record struct Thickness(double Horizontal, double Vertical);

public enum TextAlignment { Start, Center, End }

public interface IActivationState;

public interface IViewHandler
{
    object? PlatformView { get; }
}

public abstract class MauiApplication : Android.App.Application
{
    protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership) { }

    protected abstract MauiApp CreateMauiApp();

    public override void OnCreate() => Controls.Application.Current = CreateMauiApp().CreateApplication();
}

public class MauiAppCompatActivity : Android.App.Activity
{
    Controls.Window? _window;

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        ApplicationModel.Platform.CurrentActivity = this;
        _window = Controls.Application.Current!.OpenWindow();
        foreach (var web in Layout.Tree((_window.Page as ContentPage)?.Content).OfType<WebView>())
            web.Handler = new WebViewHandler(web);
    }

    public override void OnBackPressed()
    {
        if (_window?.Page.SendBackButtonPressed() != true)
            base.OnBackPressed();
    }
}
