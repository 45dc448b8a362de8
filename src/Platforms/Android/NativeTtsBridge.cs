/*
 * Gives the page's JavaScript Android's TextToSpeech engine: the page chooses the text, language
 * and voice, and this class speaks. The engine starts asynchronously. Until OnInit reports
 * success, speak and stop do nothing, and setLanguage and setVoice record their arguments and
 * return false. OnInit then applies the recorded language and voice. _lang holds the language
 * actually applied, and GetVoices uses it to filter voices.
 */
using Android.Runtime;
using Android.Speech.Tts;
using Android.Webkit;
using System;
using System.Linq;
using System.Text.Json;

namespace MyChessClub.Mobile.Platforms.Android;

/// <summary>
/// Web tarafının sesli okuyucusu için Android'in kendi TextToSpeech motoru.
/// Web yalnızca ne konuşulacağını belirliyor, kelimeyi sese çevirmeyi
/// bu sınıf Android'in kendi API'siyle yapıyor.
/// </summary>
public class NativeTtsBridge : Java.Lang.Object, TextToSpeech.IOnInitListener
{
    TextToSpeech? _tts;
    volatile bool _ready;
    /// <summary>
    /// The voice requested before the engine was ready; OnInit applies it.
    /// </summary>
    string? _pendingVoice;
    /// <summary>
    /// The language the engine is actually using after fallback, not the one the page asked for.
    /// </summary>
    string _lang = "en";
    /// <summary>
    /// The last requested language, kept even after the engine is ready.
    /// </summary>
    string _pendingLang = "en";

    public NativeTtsBridge()
    {
        // Passing this as the listener means OnInit is called once the engine has started.
        _tts = new TextToSpeech(global::Android.App.Application.Context, this);
    }

    public void OnInit([GeneratedEnum] OperationResult status)
    {
        // If initialization fails, _ready stays false and every bridge method keeps doing nothing.
        if (status != OperationResult.Success || _tts == null)
            return;

        _ready = true;
        ApplyLanguage(_pendingLang);
        if (_pendingVoice != null)
            TrySetVoice(_pendingVoice);
    }

    [JavascriptInterface]
    [Java.Interop.Export("speak")]
    public void Speak(string? text)
    {
        if (!_ready || _tts == null || string.IsNullOrWhiteSpace(text))
            return;

        // QueueMode.Add appends to what is already queued instead of interrupting it, and each
        // utterance gets its own id.
        _tts.Speak(text, QueueMode.Add, null, Guid.NewGuid().ToString("N"));
    }

    [JavascriptInterface]
    [Java.Interop.Export("stop")]
    public void Stop()
    {
        if (_ready)
            _tts?.Stop();
    }

    [JavascriptInterface]
    [Java.Interop.Export("setLanguage")]
    public bool SetLanguage(string? code)
    {
        // Normalizes to a lowercase two-letter code: " TR-tr " becomes "tr-tr" and then "tr",
        // while null or blank becomes "en".
        var lang = string.IsNullOrWhiteSpace(code) ? "en" : code.Trim().ToLowerInvariant();
        if (lang.Length > 2) lang = lang[..2];
        _pendingLang = lang;
        if (!_ready) return false;
        return ApplyLanguage(lang);
    }

    bool ApplyLanguage(string lang)
    {
        try
        {
            if (_tts == null) return false;
            // Only "tr" gets its own locale; any other code maps to US English. For example, "de"
            // sets US English, _lang becomes "en", and the method returns false because "en" is
            // not "de".
            var locale = lang == "tr" ? new Java.Util.Locale("tr", "TR") : Java.Util.Locale.Us;
            var result = _tts.SetLanguage(locale);
            // A negative result means the locale is missing or unsupported. The engine falls back
            // to US English, and the method returns true only when English was requested.
            if ((int)result < 0)
            {
                if (lang != "en")
                {
                    try { _tts.SetLanguage(Java.Util.Locale.Us); } catch { }
                }
                _lang = "en";
                return lang == "en";
            }
            _lang = locale.Language;
            return _lang == lang;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>Cihazdaki konuşma seslerinin adları (önce geçerli dilin
    /// çevrimdışı sesleri, yoksa tüm sesler) - en fazla 12, JSON dizisi olarak.</summary>
    [JavascriptInterface]
    [Java.Interop.Export("getVoices")]
    public string GetVoices()
    {
        try
        {
            if (!_ready || _tts?.Voices == null) return "[]";
            // The first pass keeps distinct, sorted names of offline voices in the current
            // language, up to 12.
            var names = _tts.Voices
                .Where(v => v?.Name != null && v.Locale?.Language == _lang && !v.IsNetworkConnectionRequired)
                .Select(v => v.Name!)
                .Distinct()
                .OrderBy(n => n)
                .Take(12)
                .ToList();
            // If that finds nothing, the fallback takes up to 12 distinct names of any voice, with
            // no language or offline filter and no sorting.
            if (names.Count == 0)
                names = _tts.Voices
                    .Where(v => v?.Name != null)
                    .Select(v => v.Name!)
                    .Distinct()
                    .Take(12)
                    .ToList();
            return JsonSerializer.Serialize(names);
        }
        catch
        {
            return "[]";
        }
    }

    /// <summary>Adıyla bir sese geçiş - cihazda böyle bir ses yoksa başarısız
    /// olur, web kendi işine bakar.</summary>
    [JavascriptInterface]
    [Java.Interop.Export("setVoice")]
    public bool SetVoice(string? name)
    {
        if (!_ready)
        {
            // Before the engine is ready, the name is saved for OnInit and false is returned,
            // although the voice may still be applied later.
            _pendingVoice = name;
            return false;
        }
        return TrySetVoice(name);
    }

    bool TrySetVoice(string? name)
    {
        try
        {
            var voice = _tts?.Voices?.FirstOrDefault(v => v?.Name == name);
            // Fails when no installed voice has exactly this name, and the current voice stays in
            // place.
            if (voice == null) return false;
            _tts!.SetVoice(voice);
            return true;
        }
        catch
        {
            return false;
        }
    }
}
