// The stand-in for the game's server: runs GameServer until the process is stopped.
using System;
using System.Threading;

internal static class Program
{
    /// <summary>
    /// Arguments: port (default 8080), version (default 1.0), lock version (default 1.0).
    /// </summary>
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        string version = args.Length > 1 ? args[1] : "1.0";
        string lockVersion = args.Length > 2 ? args[2] : "1.0";

        new GameServer(version, lockVersion).Start(port);
        Console.WriteLine("GameServer on http://127.0.0.1:" + port + "/ version " + version + ", lock version " + lockVersion);
        Thread.Sleep(Timeout.Infinite);
    }
}
