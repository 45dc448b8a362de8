// Stand-in for MAUI Controls (not served here): the called members of the application, the page, its
// views and the WebView, whose loads go to the stand-in Android WebView.
using Microsoft.Maui.Handlers;

namespace Microsoft.Maui.Controls;

public abstract class Application
{
    Window? _window;

    public static Application? Current { get; set; }

    public IReadOnlyList<Window> Windows => _window is null ? [] : [_window];

    /// <summary>
    /// Abstract here, where MAUI makes it virtual.
    /// </summary>
    protected abstract Window CreateWindow(IActivationState? activationState);

    internal Window OpenWindow() => _window ??= CreateWindow(null);
}

/// <summary>
/// Page is fixed at construction here; MAUI lets a window's Page be replaced.
/// </summary>
public class Window(Page page)
{
    public Page Page => page;
}

public class VisualElement
{
    public bool IsVisible { get; set; } = true;
    public bool IsEnabled { get; set; } = true;
    public double Opacity { get; set; } = 1;
    public Color? BackgroundColor { get; set; }
    /// <summary>
    /// Defaults to 0 here, where MAUI uses -1 to mean unset.
    /// </summary>
    public double WidthRequest { get; set; }
    public double HeightRequest { get; set; }
}

public class Page : VisualElement
{
    protected virtual bool OnBackButtonPressed() => false;

    public bool SendBackButtonPressed() => OnBackButtonPressed();
}

public class ContentPage : Page
{
    public View? Content { get; set; }
}

public class View : VisualElement
{
    public LayoutOptions HorizontalOptions { get; set; }
    public LayoutOptions VerticalOptions { get; set; }
    public Thickness Margin { get; set; }
}

public class Layout : View
{
    public IList<View> Children { get; } = new List<View>();

    /// <summary>A view and all the views below it.</summary>
    public static IEnumerable<View> Tree(View? view) => view switch
    {
        null => [],
        Layout layout => layout.Children.SelectMany(Tree).Prepend(layout),
        _ => [view]
    };
}

public class Grid : Layout;

public class VerticalStackLayout : Layout
{
    public double Spacing { get; set; }
}

public class Label : View
{
    public string? Text { get; set; }
    public double FontSize { get; set; }
    public FontAttributes FontAttributes { get; set; }
    public Color? TextColor { get; set; }
    public TextAlignment HorizontalTextAlignment { get; set; }
}

public class Button : View
{
    public string? Text { get; set; }
    public Color? TextColor { get; set; }
    public Color? BorderColor { get; set; }
    public double BorderWidth { get; set; }
    public int CornerRadius { get; set; }
    public Thickness Padding { get; set; }
    public FontAttributes FontAttributes { get; set; }

    public event EventHandler? Clicked;

    public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
}

public class ActivityIndicator : View
{
    public bool IsRunning { get; set; }
    public Color? Color { get; set; }
}

public readonly record struct LayoutOptions(string Alignment)
{
    public static LayoutOptions Center { get; } = new("Center");
}

public enum FontAttributes { None, Bold, Italic }

public class WebView : View
{
    string? _source;
    IViewHandler? _handler;

    public event EventHandler? HandlerChanged;
    public event EventHandler<WebNavigatingEventArgs>? Navigating;
    public event EventHandler<WebNavigatedEventArgs>? Navigated;

    /// <summary>Raises Navigating; unless cancelled, the platform view loads it.</summary>
    public string? Source
    {
        get => _source;
        set
        {
            _source = value;
            // Source is a string here; MAUI's WebView takes a WebViewSource, such as
            // UrlWebViewSource.
            if (value is not null && Native is { } native && SendNavigating(value))
                native.LoadUrl(value);
        }
    }

    /// <summary>Raises HandlerChanged, then loads the Source.</summary>
    public IViewHandler? Handler
    {
        get => _handler;
        set
        {
            _handler = value;
            HandlerChanged?.Invoke(this, EventArgs.Empty);
            Source = _source;
        }
    }

    Android.Webkit.WebView? Native => (_handler as WebViewHandler)?.PlatformView;

    public bool CanGoBack => Native?.CanGoBack() == true;

    public void GoBack() => Native?.GoBack();

    public void Reload() => Native?.Reload();

    public Task<string?> EvaluateJavaScriptAsync(string script)
    {
        Native?.EvaluateJavascript(script, null);
        // Always gives null; MAUI returns the script's result.
        return Task.FromResult<string?>(null);
    }

    /// <summary>False when a Navigating handler cancelled the navigation.</summary>
    public bool SendNavigating(string url)
    {
        var args = new WebNavigatingEventArgs(url);
        Navigating?.Invoke(this, args);
        return !args.Cancel;
    }

    public void SendNavigated(WebNavigatedEventArgs args) => Navigated?.Invoke(this, args);
}

public class WebNavigatingEventArgs(string url) : EventArgs
{
    public string Url => url;
    public bool Cancel { get; set; }
}

public class WebNavigatedEventArgs(string url, WebNavigationResult result) : EventArgs
{
    public string Url => url;
    public WebNavigationResult Result => result;
}

public enum WebNavigationResult { Success, Cancel, Timeout, Failure }
