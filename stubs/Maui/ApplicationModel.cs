// Stand-in for MAUI Essentials' app model (its net10.0 build throws): the main thread, the browser, the
// current activity and runtime permissions, whose dialog shows the answer the host gave for the user.
using Stubs;

namespace Microsoft.Maui.ApplicationModel;

public static class MainThread
{
    public static bool IsMainThread => StubDevice.IsMainThread;

    /// <summary>Runs at once on the main thread, else is queued for it.</summary>
    public static void BeginInvokeOnMainThread(Action action)
    {
        if (IsMainThread) action();
        else StubDevice.Post(action);
    }
}

public class Launcher
{
    public static Launcher Default { get; } = new();

    public Task<bool> OpenAsync(Uri uri)
    {
        StubDevice.Print("browser: " + uri);
        return Task.FromResult(true);
    }
}

public static class Platform
{
    public static Android.App.Activity? CurrentActivity { get; set; }
}

public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted, Limited }

public static class Permissions
{
    static readonly Dictionary<Type, PermissionStatus> Statuses = [];

    /// <summary>What the user answers to the next permission dialog.</summary>
    public static PermissionStatus UserAnswer { get; set; }

    public abstract class BasePermission;

    public class Microphone : BasePermission;

    public static Task<PermissionStatus> CheckStatusAsync<T>() where T : BasePermission =>
        Task.FromResult(Statuses.GetValueOrDefault(typeof(T)));

    public static Task<PermissionStatus> RequestAsync<T>() where T : BasePermission
    {
        StubDevice.Print($"permission dialog: {typeof(T).Name}: {UserAnswer}");
        Statuses[typeof(T)] = UserAnswer;
        return Task.FromResult(UserAnswer);
    }

    /// <summary>A new launch: nothing granted, the user denies.</summary>
    public static void Reset()
    {
        Statuses.Clear();
        UserAnswer = PermissionStatus.Denied;
    }
}
