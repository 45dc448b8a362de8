// Stand-in device: starts the app as Android would and delivers Android's, the page's and the user's
// events, one command at a time; each call answers what the device printed meanwhile.
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Firebase.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Networking;
using MyChessClub.Mobile.Services;
using MauiWebView = Microsoft.Maui.Controls.WebView;
using WebView = Android.Webkit.WebView;

namespace Stubs.Host;

public static class DeviceHost
{
    static readonly Type[] AppTypes = typeof(DeepLinkService).Assembly.GetTypes();
    static Activity _activity = null!;

    public static bool Finished => _activity.IsFinishing;

    /// <summary>Starts the app in a new process: --offline, no internet; --link URL, from a tapped notification.</summary>
    public static string Launch(params string[] args)
    {
        StubDevice.Reset();
        Connectivity.Reset(args.Contains("--offline") ? NetworkAccess.None : NetworkAccess.Internet);
        Permissions.Reset();
        // A new process: the app's static deep link has no link and no listener yet.
        DeepLinkService.Consume();
        typeof(DeepLinkService).GetField(nameof(DeepLinkService.Received), BindingFlags.NonPublic | BindingFlags.Static)!
            .SetValue(null, null);
        var app = AppTypes.Single(t => t.IsDefined(typeof(ApplicationAttribute)));
        ((Android.App.Application)Activator.CreateInstance(app, IntPtr.Zero, JniHandleOwnership.DoNotTransfer)!).OnCreate();
        var launcher = AppTypes.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        _activity = (Activity)Activator.CreateInstance(launcher)!;
        _activity.Create(LinkIntent(args.SkipWhile(a => a != "--link").Skip(1).FirstOrDefault()));
        return StubDevice.TakeOutput();
    }

    /// <summary>One command (see the README), then the main thread's queue.</summary>
    public static string Run(string line)
    {
        var words = line.Trim().Split(' ', 2);
        var arg = words.Length > 1 ? words[1].Trim() : "";
        var web = ((WebViewHandler)Layout.Tree(Content).OfType<MauiWebView>().Single().Handler!).PlatformView;
        switch (words[0])
        {
            case "": break;
            case "open": web.Navigate(arg); break;
            case "js": CallInterface(web, arg); break;
            case "tap": Tap(arg); break;
            case "back": _activity.OnBackPressed(); break;
            case "net": Connectivity.Change(arg == "on" ? NetworkAccess.Internet : NetworkAccess.None); break;
            case "token":
                var service = AppTypes.Single(t => t.IsSubclassOf(typeof(FirebaseMessagingService)));
                ((FirebaseMessagingService)Activator.CreateInstance(service)!).OnNewToken(arg);
                break;
            case "notify": _activity.NewIntent(LinkIntent(arg)); break;
            case "video" when arg == "on": web.Chrome.OnShowCustomView(new FrameLayout(), new VideoCallback()); break;
            case "video": web.Chrome.OnHideCustomView(); break;
            case "media": Media(web, arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
            case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg, CultureInfo.InvariantCulture))); break;
            case "screen": Screen(web); break;
            default: StubDevice.Print("unknown command: " + line); break;
        }
        StubDevice.RunQueue();
        return StubDevice.TakeOutput();
    }

    static Layout Content =>
        (Layout)((ContentPage)Microsoft.Maui.Controls.Application.Current!.Windows[0].Page).Content!;

    static IEnumerable<Microsoft.Maui.Controls.View> Overlays =>
        Content.Children.Where(v => v.IsVisible && v is not MauiWebView);

    static Intent LinkIntent(string? url)
    {
        var intent = new Intent(Intent.ActionMain);
        return url is null ? intent : intent.PutExtra("url", url);
    }

    static void CallInterface(WebView web, string arg)
    {
        var call = arg.Split(' ', 2);
        var name = call[0].Split('.');
        var target = web.Interfaces[name[0]];
        var method = target.GetType().GetMethods()
            .Single(m => m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == name[1]);
        var given = JsonSerializer.Deserialize<JsonElement[]>(call.Length > 1 ? call[1] : "[]")!;
        var values = method.GetParameters()
            .Select((p, i) => i < given.Length ? given[i].Deserialize(p.ParameterType) : null).ToArray();
        var answer = method.Invoke(target, values);
        if (method.ReturnType != typeof(void))
            StubDevice.Print($"{call[0]} = {(answer as string ?? JsonSerializer.Serialize(answer))}");
    }

    static void Tap(string text)
    {
        var button = Overlays.SelectMany(Layout.Tree).OfType<Microsoft.Maui.Controls.Button>()
            .FirstOrDefault(b => b.IsEnabled && b.Text?.Contains(text) == true);
        if (button is null) StubDevice.Print("no button: " + text);
        else button.SendClicked();
    }

    static void Media(WebView web, string[] words)
    {
        if (words[^1] is "allow" or "deny")
        {
            Permissions.UserAnswer = words[^1] == "allow" ? PermissionStatus.Granted : PermissionStatus.Denied;
            words = words[..^1];
        }
        var resources = words.Select(r => r.Contains('.') ? r : "android.webkit.resource." + r.ToUpperInvariant());
        web.Chrome.OnPermissionRequest(new PermissionRequest(resources.ToArray()));
    }

    static void Screen(WebView web)
    {
        var page = web.Current;
        StubDevice.Print("page: " + (page is null ? "none" : page.IsData ? Text(page.Html) : page.Url));
        foreach (var overlay in Overlays)
            StubDevice.Print("overlay: " + string.Join(" | ", Layout.Tree(overlay).Select(v => v switch
            {
                Label label => label.Text,
                Microsoft.Maui.Controls.Button button => $"[{button.Text}]" + (button.IsEnabled ? "" : " (busy)"),
                _ => null
            }).OfType<string>()));
        var decor = (FrameLayout)_activity.Window.DecorView;
        StubDevice.Print($"custom view: {(decor.Children.Count > 0 ? "shown" : "none")}; system bars: " +
            (decor.SystemUiFlags.HasFlag(SystemUiFlags.Fullscreen) ? "hidden" : "shown"));
    }

    static string Text(string html) =>
        WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<style.*?</style>|<[^>]*>", " "), @"\s+", " ")).Trim();

    class VideoCallback : WebChromeClient.ICustomViewCallback
    {
        public void OnCustomViewHidden() => StubDevice.Print("video left fullscreen");
    }
}
