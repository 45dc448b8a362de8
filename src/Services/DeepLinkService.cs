namespace MyChessClub.Mobile.Services;

/// <summary>
/// Holds a notification tap's deep link between Android's activity launch
/// (FcmService on the native side) and the MAUI page that navigates to it.
///
/// The native side stores the URI before launching MainActivity and fires
/// <see cref="Received"/> when the activity is already running; the page reads
/// <see cref="Pending"/> in its constructor for the cold-start tap case.
/// </summary>
public static class DeepLinkService
{
    public static string? Pending { get; private set; }

    public static event Action<string>? Received;

    public static void Deliver(string url)
    {
        Pending = url;
        Received?.Invoke(url);
    }

    public static string? Consume()
    {
        var url = Pending;
        Pending = null;
        return url;
    }
}
