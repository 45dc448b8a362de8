// Stand-in for MAUI Essentials' connectivity: the device's network state, changed by the host.
namespace Microsoft.Maui.Networking;

public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

public class ConnectivityChangedEventArgs(NetworkAccess access) : EventArgs
{
    public NetworkAccess NetworkAccess => access;
}

public static class Connectivity
{
    public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

    public static event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;

    /// <summary>The device gains or loses internet.</summary>
    public static void Change(NetworkAccess access)
    {
        NetworkAccess = access;
        ConnectivityChanged?.Invoke(null, new(access));
    }

    /// <summary>A new launch: the device's state, and nobody listening yet.</summary>
    public static void Reset(NetworkAccess access)
    {
        NetworkAccess = access;
        ConnectivityChanged = null;
    }
}
