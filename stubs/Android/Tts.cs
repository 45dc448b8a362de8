// Stand-in for Android's TextToSpeech: a small engine with Turkish and US English voices, offline and
// network ones. Its OnInit is queued as on a device; speech is printed.
using Android.Content;
using Android.OS;
using Java.Util;
using Stubs;

namespace Android.Speech.Tts;

public class TextToSpeech
{
    static readonly Voice[] Engine =
    [
        new("en-us-x-sfg-local", Locale.Us, false),
        new("en-us-x-sfg-network", Locale.Us, true),
        new("tr-tr-x-cfs-local", new Locale("tr", "TR"), false),
        new("tr-tr-x-cfs-network", new Locale("tr", "TR"), true)
    ];

    Voice _voice = Engine[0];

    public interface IOnInitListener
    {
        void OnInit(OperationResult status);
    }

    /// <summary>
    /// OnInit always reports Success here; on a device it can report Error.
    /// </summary>
    public TextToSpeech(Context context, IOnInitListener listener) =>
        StubDevice.Post(() => listener.OnInit(OperationResult.Success));

    public ICollection<Voice> Voices => Engine;

    public LanguageAvailableResult SetLanguage(Locale locale)
    {
        // Matches by language only and returns Available; Android reports CountryAvailable when
        // the country also matches.
        var voice = Engine.FirstOrDefault(v => v.Locale?.Language == locale.Language);
        if (voice is null) return LanguageAvailableResult.NotSupported;
        _voice = voice;
        return LanguageAvailableResult.Available;
    }

    public OperationResult SetVoice(Voice voice)
    {
        _voice = voice;
        return OperationResult.Success;
    }

    public OperationResult Speak(string text, QueueMode queueMode, Bundle? parameters, string utteranceId)
    {
        StubDevice.Print($"speech ({_voice.Name}): {text}");
        return OperationResult.Success;
    }

    public OperationResult Stop()
    {
        StubDevice.Print("speech stopped");
        return OperationResult.Success;
    }
}

public class Voice(string name, Locale locale, bool network)
{
    public string? Name => name;
    public Locale? Locale => locale;
    public bool IsNetworkConnectionRequired => network;
}

public enum OperationResult { Success = 0, Error = -1, Stopped = -2 }

public enum QueueMode { Flush = 0, Add = 1 }

public enum LanguageAvailableResult { Available = 0, CountryAvailable = 1, MissingData = -1, NotSupported = -2 }
