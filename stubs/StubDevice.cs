// Stand-in device: the state Android keeps for the app (its main-thread queue, the device folder, the
// app's manifest and assets), and what the device shows, printed as it happens.
using System.Collections.Concurrent;
using System.Text;
using System.Xml.Linq;

namespace Stubs;

public static class StubDevice
{
    static readonly ConcurrentQueue<Action> Queue = new();
    static readonly StringBuilder Output = new();
    static int _mainThread;

    public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

    /// <summary>The device folder, for preferences and caches (STUB_DEVICE_DIR).</summary>
    public static string Dir => Directory.CreateDirectory(Environment.GetEnvironmentVariable("STUB_DEVICE_DIR")
        ?? Path.Combine(Path.GetTempPath(), "stub-device")).FullName;

    /// <summary>A file the build put beside the app: its manifest, resources and assets.</summary>
    public static string AppFile(string path) => Path.Combine(AppContext.BaseDirectory, path);

    public static XDocument Manifest => XDocument.Load(AppFile("Platforms/Android/AndroidManifest.xml"));

    public static bool IsMainThread => Environment.CurrentManagedThreadId == _mainThread;

    public static void Post(Action action) => Queue.Enqueue(action);

    public static void RunQueue()
    {
        while (Queue.TryDequeue(out var action))
            action();
    }

    public static void Print(string line)
    {
        lock (Output) Output.AppendLine(line);
    }

    public static string TakeOutput()
    {
        lock (Output)
        {
            var text = Output.ToString();
            Output.Clear();
            return text;
        }
    }

    /// <summary>A new launch: this thread is the main thread, nothing is queued or printed.</summary>
    public static void Reset()
    {
        _mainThread = Environment.CurrentManagedThreadId;
        Queue.Clear();
        TakeOutput();
    }
}
