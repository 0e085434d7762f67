// The stand-in for the game's server: runs GameServer until stdin closes or the process is killed.
using System;

internal static class Program
{
    /// <summary>
    /// Arguments: port (default 8080), version (default 0.0), lock version (default 0.0).
    /// </summary>
    public static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        string version = args.Length > 1 ? args[1] : "0.0";
        string lockVersion = args.Length > 2 ? args[2] : "0.0";

        GameServer server = new GameServer(version, lockVersion);
        server.Start(port);
        Console.WriteLine("GameServer on http://127.0.0.1:" + port + "/ version " + version + ", lock version " + lockVersion);
        while (Console.In.ReadLine() != null)
        {
        }
        server.Stop();
        return 0;
    }
}
