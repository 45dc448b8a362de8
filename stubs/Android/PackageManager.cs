// Stand-in for Android's package manager: the app's versionCode and versionName from its manifest.
using Stubs;

namespace Android.Content.PM;

public class PackageManager
{
    /// <summary>
    /// The flags argument is ignored.
    /// </summary>
    public PackageInfo GetPackageInfo(string packageName, int flags)
    {
        var manifest = StubDevice.Manifest.Root!;
        // Android throws NameNotFoundException here, not ArgumentException.
        if (manifest.Attribute("package")?.Value != packageName)
            throw new ArgumentException("Package not found: " + packageName);
        var code = int.Parse(manifest.Attribute(StubDevice.AndroidNs + "versionCode")!.Value);
        return new PackageInfo(code, manifest.Attribute(StubDevice.AndroidNs + "versionName")?.Value);
    }
}

public class PackageInfo(int versionCode, string? versionName)
{
    public int VersionCode => versionCode;
    public long LongVersionCode => versionCode;
    public string? VersionName => versionName;
}

public enum LaunchMode { Multiple, SingleTop, SingleTask, SingleInstance }
