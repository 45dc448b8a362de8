/*
 * Gives the tests a device and a club site. NewDevice brings the site up, gives the device a new
 * empty folder and launches the app. Run sends commands in turn and joins their output. Site is a
 * small HTTP server on the loopback address. Tests run one at a time because the host and the site
 * keep static state.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Stubs.Host;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyChessClub.Mobile.Tests;

/// <summary>A fresh stand-in device with the app launched on it, driven through the host's commands.</summary>
static class Phone
{
    public static string NewDevice(params string[] args)
    {
        Site.Up();
        // Each device gets a new temporary folder, so stored preferences never leak from one test
        // to the next.
        Environment.SetEnvironmentVariable("STUB_DEVICE_DIR", Directory.CreateTempSubdirectory("device").FullName);
        return DeviceHost.Launch(args);
    }

    public static string Launch(params string[] args) => DeviceHost.Launch(args);

    public static string Run(params string[] commands) => string.Concat(commands.Select(DeviceHost.Run));
}

/// <summary>The club's site, served on this machine; it can be taken down and brought back.</summary>
static class Site
{
    static readonly byte[] Apk = new byte[200_000];
    static TcpListener? _listener;
    /// <summary>
    /// Zero on the first Up lets the system pick a free port, and later Ups bind that same port
    /// again, so Url is unchanged after Down.
    /// </summary>
    static int _port;

    public static string Url => $"http://127.0.0.1:{_port}/";

    public static void Up()
    {
        if (_listener is not null) return;
        _listener = new TcpListener(IPAddress.Loopback, _port);
        _listener.Start();
        _port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        Environment.SetEnvironmentVariable("MYCHESSCLUB_WEB_URL", Url);
        _ = Serve(_listener);
    }

    public static void Down()
    {
        // Stopping the listener makes the pending accept throw, which ends Serve's loop.
        _listener?.Stop();
        _listener = null;
    }

    static async Task Serve(TcpListener listener)
    {
        try
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Answer(client));
            }
        }
        catch (Exception e) when (e is SocketException or ObjectDisposedException) { /* taken down */ }
    }

    static void Answer(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream);
            // A request line such as GET /news HTTP/1.1 gives the path as its second word; the
            // headers are then skipped up to the blank line.
            var path = reader.ReadLine()!.Split(' ')[1];
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            if (path == "/slow.apk") Thread.Sleep(1500);
            var (status, body) = path switch
            {
                "/app.apk" or "/slow.apk" => ("200 OK", Apk),
                "/missing.apk" => ("404 Not Found", "missing"u8.ToArray()),
                "/guard" => ("200 OK", "<script>onbeforeunload = () => 'unsaved';</script>Editor"u8.ToArray()),
                _ => ("200 OK", Encoding.UTF8.GetBytes("<h1>Club " + path + "</h1>"))
            };
            // Content-Length with Connection: close lets the client read exactly the body and then
            // finish.
            stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
            stream.Write(body);
        }
    }
}
