using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using MyChessClub.Mobile.Services;

namespace MyChessClub.Mobile.Platforms.Android;

[Activity(MainLauncher = true, LaunchMode = LaunchMode.SingleTop)]
public class MainActivity : MauiAppCompatActivity
{
    protected override void OnCreate(Bundle? savedInstanceState)
    {
        // Before the page is made, so its constructor opens a tapped notification's link first.
        DeliverDeepLink(Intent);
        base.OnCreate(savedInstanceState);
    }

    protected override void OnNewIntent(Intent? intent)
    {
        base.OnNewIntent(intent);
        DeliverDeepLink(intent);
    }

    /// <summary>A notification's link comes in its intent's "url" extra.</summary>
    static void DeliverDeepLink(Intent? intent)
    {
        var url = intent?.GetStringExtra("url");
        if (!string.IsNullOrEmpty(url))
            DeepLinkService.Deliver(url);
    }
}
