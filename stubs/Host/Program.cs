// The stand-in device program: launches the app, then reads one command a line (see the README).
using Stubs.Host;

Console.Write(DeviceHost.Launch(args));
while (!DeviceHost.Finished && Console.ReadLine() is { } line)
    Console.Write(DeviceHost.Run(line));
