namespace MyChessClub.Mobile.Services;

/// <summary>Persists the FCM token so it can be handed to the site's JS
/// even if the WebView loads after it arrives.</summary>
public static class PushTokenStore
{
    private const string Key = "fcm_token";

    public static string? Token
    {
        get => Preferences.Get(Key, null);
        set
        {
            if (string.IsNullOrEmpty(value)) Preferences.Remove(Key);
            else Preferences.Set(Key, value);
        }
    }
}
