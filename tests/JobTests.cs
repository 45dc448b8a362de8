using System.Text.RegularExpressions;
using static MyChessClub.Mobile.Tests.Phone;

namespace MyChessClub.Mobile.Tests;

/// <summary>One test a job of the app, through the host as a device would drive it.</summary>
public class JobTests
{
    [Fact]
    public void Start_ShowsTheLoadingOverlayThenTheSiteWithItsScripts()
    {
        NewDevice();
        // The first screen prints the overlay before the queue runs, and the page load and its
        // scripts follow in the same output. The second screen, after that work, shows the page
        // and no overlay.
        var first = Run("screen");
        Assert.Contains("overlay: ♞ | Giriş yapılıyor... lütfen bekleyin | Logging you in... please wait", first);
        Assert.Contains("page loaded: " + Site.Url, first);
        Assert.Contains("maximum-scale=5, user-scalable=yes", first);
        Assert.Contains("js: window.ChessNativeApp = true;", first);
        var after = Run("screen");
        Assert.Contains("page: " + Site.Url, after);
        Assert.DoesNotContain("overlay:", after);
    }

    [Fact]
    public void RememberMe_GreetsTheMemberAtTheNextLaunchUntilForgotten()
    {
        NewDevice();
        Run("js NativeSession.remember [\"Ayşe\", \"tr-TR\"]");
        // Launch keeps the device folder, so the remembered name must survive the restart; forget
        // brings back the generic greeting.
        Launch();
        Assert.Contains("overlay: ♞ | Ayşe olarak giriş yapılıyor... | lütfen bekleyin", Run("screen"));
        Run("js NativeSession.forget");
        Launch();
        Assert.Contains("Giriş yapılıyor... lütfen bekleyin | Logging you in... please wait", Run("screen"));
    }

    [Fact]
    public void Offline_ShowsTheOverlayThenReloadsOnceTheSiteAnswers()
    {
        NewDevice("--offline");
        Assert.Contains("İnternet bağlantısı yok | No internet connection | [Tekrar dene]", Run("screen"));
        // The wait sleeps two seconds before the queue is drained, so work posted meanwhile runs
        // in this output. The trailing newline pins the match to the root URL, not a longer path.
        Assert.Contains("page loaded: " + Site.Url + "\n", Run("net on", "wait 2"));

        // With the site down, the app's own unreachable page shows instead of the site; once the
        // site is back, the same URL loads.
        Site.Down();
        Run("open " + Site.Url + "news");
        Assert.Contains("page: ♞ Siteye şu anda ulaşılamıyor", Run("screen"));
        Site.Up();
        Assert.Contains("page loaded: " + Site.Url + "news\n", Run("open " + Site.Url + "news"));

        NewDevice("--offline");
        // Offline, one tap on retry is expected to report exactly two failed loads of the root
        // URL.
        Assert.Equal(2, Regex.Matches(Run("tap Tekrar dene"), "page failed: " + Site.Url + " ").Count);
    }

    [Fact]
    public void ChessClock_OpensFromTheOverlayAndTheBridgeLink()
    {
        const string clock = "page loaded: file:///android_asset/chessclock.html?club=turk";
        NewDevice("--offline");
        Assert.Contains(clock, Run("tap Satranç Saati"));
        Run("open " + Site.Url);
        Assert.Contains(clock, Run("open chessnative://clock"));
    }

    [Fact]
    public void BridgeLinks_ShareGoFullscreenAndOpenOtherHostsInTheBrowser()
    {
        NewDevice();
        Run("screen");
        // The link's url parameter is percent-encoded, and the sheet must show it decoded, with
        // the text as both title and text.
        Assert.Contains("share sheet: Oyun | Oyun | https://club.example/game/1",
            Run("open chessnative://share?url=https%3A%2F%2Fclub.example%2Fgame%2F1&text=Oyun"));
        Assert.Contains("system bars: hidden", Run("open chessnative://fullscreen/on"));
        Assert.Contains("system bars: shown", Run("open chessnative://fullscreen/off"));
        // A foreign host goes to the browser, while a page of the site's own host loads inside the
        // app.
        Assert.Contains("browser: https://lichess.org/", Run("open https://lichess.org/"));
        Assert.Contains("page loaded: " + Site.Url + "team\n", Run("open " + Site.Url + "team"));
        Assert.Contains("page: " + Site.Url + "team", Run("screen"));
    }

    [Fact]
    public void PushToken_IsStoredAndHandedToThePageAfterEachLoad()
    {
        NewDevice();
        // Run joins both outputs, so the script may come from the token command or the screen.
        // After Launch, the stored token is handed over again.
        Assert.Contains("window.SyteLorPush={token:'tok-1',platform:'android'}", Run("token tok-1", "screen"));
        Launch();
        Assert.Contains("window.SyteLorPush={token:'tok-1'", Run("screen"));
    }

    [Fact]
    public void NotificationLink_OpensFirstAtLaunchAndMovesTheRunningPage()
    {
        NewDevice("--link", Site.Url + "news/7");
        var loaded = Regex.Matches(Run("screen"), "page loaded: (.*)").Select(m => m.Groups[1].Value);
        // Exactly one load, of the linked page, shows the link opened first instead of after the
        // site's root.
        Assert.Equal([Site.Url + "news/7"], loaded);
        Assert.Contains("page loaded: " + Site.Url + "games", Run("notify " + Site.Url + "games"));
    }

    [Fact]
    public void TextToSpeech_SetsLanguageListsAndChoosesVoicesSpeaksAndStops()
    {
        NewDevice();
        Run("screen");
        Assert.Contains("NativeTts.setLanguage = true", Run("js NativeTts.setLanguage [\"tr-TR\"]"));
        Assert.Contains("NativeTts.getVoices = [\"tr-tr-x-cfs-local\"]", Run("js NativeTts.getVoices"));
        Assert.Contains("NativeTts.setVoice = true", Run("js NativeTts.setVoice [\"tr-tr-x-cfs-network\"]"));
        Assert.Contains("speech (tr-tr-x-cfs-network): Merhaba", Run("js NativeTts.speak [\"Merhaba\"]"));
        Assert.Contains("speech stopped", Run("js NativeTts.stop"));
    }

    [Fact]
    public void Update_ReportsTheVersionDownloadsFromTheSiteWithProgressAndOpensTheInstaller()
    {
        NewDevice();
        Run("screen");
        Assert.Contains("AppUpdate.getVersionCode = 1", Run("js AppUpdate.getVersionCode"));
        Assert.Contains("AppUpdate.getVersionName = 1.0", Run("js AppUpdate.getVersionName"));
        Assert.Equal("", Run($"js AppUpdate.startUpdate [\"{Site.Url.Replace("127.0.0.1", "localhost")}app.apk\"]", "wait 1"));
        var update = Run($"js AppUpdate.startUpdate [\"{Site.Url}app.apk\"]", "wait 2");
        Assert.Contains("__appUpdateProgress(100)", update);
        Assert.Contains("__appUpdateReady()", update);
        Assert.Contains("activity started: android.intent.action.VIEW content://com.mychessclub.mobile.fileProvider/" +
            "external_cache/app-update.apk application/vnd.android.package-archive", update);
    }

    [Fact]
    public void VideoAndBackKey_LeaveFullscreenThenGoBackThenClose()
    {
        NewDevice();
        Run("screen");
        // The back key first closes fullscreen video, calling the view's callback and restoring
        // the system bars.
        Assert.Contains("custom view: shown; system bars: hidden", Run("video on", "screen"));
        var back = Run("back", "screen");
        Assert.Contains("video left fullscreen", back);
        Assert.Contains("custom view: none; system bars: shown", back);

        // The guard page sets onbeforeunload, so back must run the page's guard, accept the leave
        // prompt and return to the root page. A further back finishes the activity.
        Run("open " + Site.Url + "guard");
        back = Run("back");
        Assert.Contains("window.__appBackGuard", back);
        Assert.Contains("leave prompt accepted", back);
        Assert.Contains("page loaded: " + Site.Url + "\n", back);
        Assert.Contains("activity finished", Run("back"));
    }

    [Fact]
    public void WebAudio_GrantsTheMicrophoneOnlyWhenTheUserAllows()
    {
        NewDevice();
        Run("screen");
        // The host's allow or deny is the user's answer to the microphone dialog. Video capture is
        // denied without any dialog, even with allow.
        Assert.Contains("page denied: android.webkit.resource.AUDIO_CAPTURE", Run("media audio_capture deny"));
        Assert.Contains("page granted: android.webkit.resource.AUDIO_CAPTURE", Run("media audio_capture allow"));
        var video = Run("media video_capture allow");
        Assert.Contains("page denied: android.webkit.resource.VIDEO_CAPTURE", video);
        Assert.DoesNotContain("permission dialog", video);
    }
}
