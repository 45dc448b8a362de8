// Stand-in for AndroidX's FileProvider: a content:// address only for an authority that the manifest
// declares and a file under a folder that the provider's paths resource names.
using System.Xml.Linq;
using Stubs;

namespace AndroidX.Core.Content;

public class FileProvider
{
    public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
    {
        var provider = StubDevice.Manifest.Descendants("provider")
            .FirstOrDefault(p => p.Attribute(StubDevice.AndroidNs + "authorities")?.Value == authority)
            ?? throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
        var resource = provider.Element("meta-data")!.Attribute(StubDevice.AndroidNs + "resource")!.Value;
        var paths = XDocument.Load(StubDevice.AppFile($"Platforms/Android/Resources/xml/{resource.Replace("@xml/", "")}.xml"));
        foreach (var root in paths.Root!.Elements())
        {
            // Only cache roots are known here; Android's FileProvider also maps files-path,
            // external-path and others.
            var folder = root.Name.LocalName switch
            {
                "cache-path" => context.CacheDir,
                "external-cache-path" => context.ExternalCacheDir,
                _ => null
            };
            if (folder is null) continue;
            var relative = Path.GetRelativePath(Path.Combine(folder.AbsolutePath, root.Attribute("path")?.Value ?? "."), file.AbsolutePath);
            // The address is built without URL-encoding, unlike AndroidX's FileProvider.
            if (!relative.StartsWith(".."))
                return Android.Net.Uri.Parse($"content://{authority}/{root.Attribute("name")!.Value}/{relative}");
        }
        throw new ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
    }
}
