// Stand-in for MAUI Essentials' preferences: a key/value file in the device folder, so values last
// across launches.
using System.Text.Json;
using Stubs;

namespace Microsoft.Maui.Storage;

public static class Preferences
{
    static string FilePath => Path.Combine(StubDevice.Dir, "preferences.json");

    static Dictionary<string, string> Load() => File.Exists(FilePath)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))!
        : [];

    /// <summary>
    /// Only string values here; MAUI's Preferences also stores numbers and booleans.
    /// </summary>
    public static string? Get(string key, string? defaultValue) =>
        Load().TryGetValue(key, out var value) ? value : defaultValue;

    public static void Set(string key, string value)
    {
        var values = Load();
        values[key] = value;
        File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
    }

    public static void Remove(string key)
    {
        var values = Load();
        if (values.Remove(key))
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
    }
}
