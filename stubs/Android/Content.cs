// Stand-in for Android's Context and Intent: the package name from the manifest, cache folders under
// the device folder, and started activities printed.
using Stubs;

namespace Android.Content;

public class Context
{
    public string PackageName => StubDevice.Manifest.Root!.Attribute("package")!.Value;

    public PM.PackageManager PackageManager { get; } = new();

    public Java.IO.File CacheDir => Folder("cache");

    /// <summary>
    /// Never null here, unlike Android, where it is null when shared storage is unavailable.
    /// </summary>
    public Java.IO.File? ExternalCacheDir => Folder("external-cache");

    /// <summary>
    /// Only prints the intent; Android would launch the matching activity.
    /// </summary>
    public void StartActivity(Intent intent) => StubDevice.Print("activity started: " + intent);

    static Java.IO.File Folder(string name) =>
        new(Directory.CreateDirectory(Path.Combine(StubDevice.Dir, name)).FullName);
}

public class Intent(string action)
{
    public const string ActionMain = "android.intent.action.MAIN";
    public const string ActionView = "android.intent.action.VIEW";

    readonly Dictionary<string, string> _extras = [];
    Android.Net.Uri? _data;
    string? _type;
    ActivityFlags _flags;

    public Intent SetDataAndType(Android.Net.Uri data, string type)
    {
        (_data, _type) = (data, type);
        return this;
    }

    public Intent AddFlags(ActivityFlags flags)
    {
        _flags |= flags;
        return this;
    }

    public Intent PutExtra(string name, string value)
    {
        _extras[name] = value;
        return this;
    }

    public string? GetStringExtra(string name) => _extras.GetValueOrDefault(name);

    public override string ToString() => $"{action} {_data} {_type} [{_flags}]";
}

[Flags]
public enum ActivityFlags { GrantReadUriPermission = 0x1, NewTask = 0x10000000 }
