using Android.Webkit;
using MyChessClub.Mobile.Services;
using System;

namespace MyChessClub.Mobile.Platforms.Android;

/// <summary>
/// "Beni hatırla" işaretliyken site girişten sonra kullanıcının adını ve dilini
/// buraya bildirir; uygulama bunları saklar.
/// </summary>
public class NativeSessionBridge : Java.Lang.Object
{
    [JavascriptInterface]
    [Java.Interop.Export("remember")]
    public void Remember(string? name, string? lang)
    {
        try { RememberedUserStore.Remember(name, lang); } catch { }
    }

    // Çıkışta site hatırlanan adın silinmesini ister.
    [JavascriptInterface]
    [Java.Interop.Export("forget")]
    public void Forget()
    {
        try { RememberedUserStore.Forget(); } catch { }
    }
}
