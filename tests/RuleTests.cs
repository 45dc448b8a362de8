/*
 * Drives a simulated phone through the static Phone helpers, checking the text log that Run
 * returns. Every test starts with NewDevice to reset state, then issues text commands and matches
 * the output.
 */
using MyChessClub.Mobile.Services;
using static MyChessClub.Mobile.Tests.Phone;

namespace MyChessClub.Mobile.Tests;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void RememberedUser_NormalisesTheLanguageAndForgetsABlankName()
    {
        NewDevice();
        // The name is trimmed and the upper-case "AR-sa" still selects the Arabic title.
        RememberedUserStore.Remember("  Ali ", "AR-sa");
        Assert.Equal("جاري تسجيل دخولك باسم Ali...", RememberedUserStore.LaunchTitle());
        // "de" has no title of its own here, so the English text is expected.
        RememberedUserStore.Remember("Ali", "de");
        Assert.Equal(("Logging you in as Ali...", "please wait"),
            (RememberedUserStore.LaunchTitle(), RememberedUserStore.LaunchSubtitle()));
        // A whitespace-only name clears Name, and the subtitle switches to the nameless combined
        // text.
        RememberedUserStore.Remember(" ", "tr");
        Assert.Null(RememberedUserStore.Name);
        Assert.Equal("Logging you in... please wait", RememberedUserStore.LaunchSubtitle());
    }

    [Fact]
    public void Tts_KeepsWhatComesBeforeItIsReadyAndFallsBackToEnglishForALanguageItLacks()
    {
        NewDevice();
        // Before Launch the call produces no speech output.
        Assert.DoesNotContain("speech", Run("js NativeTts.speak [\"erken\"]"));
        Launch();
        // setLanguage reports false for "tr", yet the voice list still moves to a Turkish voice.
        Assert.Contains("NativeTts.setLanguage = false", Run("js NativeTts.setLanguage [\"tr\"]"));
        Assert.Contains("[\"tr-tr-x-cfs-local\"]", Run("js NativeTts.getVoices"));
        var other = Run("js NativeTts.setLanguage [\"de\"]", "js NativeTts.getVoices");
        Assert.Contains("NativeTts.setLanguage = false", other);
        Assert.Contains("NativeTts.getVoices = [\"en-us-x-sfg-local\"]", other);
    }

    [Fact]
    public void Links_KeepTheOwnHostWithWwwAndShareOnlyWithAUrl()
    {
        NewDevice();
        Run("screen");
        // Adding www to the site's own host keeps the link in the app, while localhost counts as
        // foreign and opens the browser.
        Assert.DoesNotContain("browser:", Run("open " + Site.Url.Replace("127.0.0.1", "www.127.0.0.1")));
        Assert.Contains("browser: http://localhost", Run("open " + Site.Url.Replace("127.0.0.1", "localhost")));
        // A share link with no url parameter is ignored.
        Assert.DoesNotContain("share sheet", Run("open chessnative://share?text=Oyun"));
        Assert.Contains("share sheet:  |  | https://a.example/?q=1 2", Run("open chessnative://share?url=https://a.example/%3Fq%3D1%202"));
    }

    [Fact]
    public void Update_RefusesABlankUrlAndASecondStartAndReportsAFailedDownload()
    {
        NewDevice();
        Run("screen");
        Assert.Equal("", Run("js AppUpdate.startUpdate [\" \"]", "wait 0.5"));
        // The second start arrives while the slow download is still running, so it is dropped and
        // no error appears. A later lone start of missing.apk reports the 404.
        var busy = Run($"js AppUpdate.startUpdate [\"{Site.Url}slow.apk\"]",
            $"js AppUpdate.startUpdate [\"{Site.Url}missing.apk\"]", "wait 3");
        Assert.Contains("activity started", busy);
        Assert.DoesNotContain("__appUpdateError", busy);
        Assert.Contains("__appUpdateError(\"Response status code does not indicate success: 404",
            Run($"js AppUpdate.startUpdate [\"{Site.Url}missing.apk\"]", "wait 1"));
    }

    [Fact]
    public void Fullscreen_RefusesASecondCustomView()
    {
        NewDevice();
        Run("screen", "video on");
        // A second "video on" is refused: the video leaves fullscreen while the first custom view
        // stays shown.
        Assert.Contains("video left fullscreen", Run("video on"));
        Assert.Contains("custom view: shown", Run("screen"));
    }
}
