// The stand-in for the game's server: starts it on a port and data folder from the command line
// and runs until it is stopped (Ctrl+C or SIGTERM).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

internal static class Program
{
    private static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        string dataDir = args.Length > 1 ? args[1] : Path.Combine(Directory.GetCurrentDirectory(), "server-data");
        var server = new GameServer(port, dataDir);
        server.Start();
        Console.WriteLine("GameServer listening on " + server.BaseUrl);

        var stop = new ManualResetEventSlim();
        using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
        using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
        stop.Wait();
        server.Stop();
        return 0;
    }
}
