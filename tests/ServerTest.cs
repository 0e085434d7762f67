using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

/// <summary>A test against the server stand-in, started in the test process on a free loopback port.</summary>
public abstract class ServerTest : GameTest, IDisposable
{
    protected readonly GameServer Server;

    protected ServerTest(string version = "1.0", string lockVersion = "1.0")
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server = new GameServer(version, lockVersion);
        Server.Start(port);
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port + "/?");
        Environment.SetEnvironmentVariable("GAME_PLAYER_ID", "player-1");
        Application.version = "1.0";
        StaticData.Init();
        StaticData.PlayerParams.Name = "Tester";
    }

    /// <summary>Runs frames until the condition holds, at most the given game seconds.</summary>
    protected static bool RunUntil(Func<bool> condition, float seconds = 5)
    {
        for (float t = 0; t < seconds && !condition(); t += Engine.FrameTime)
            Engine.Step();
        return condition();
    }

    protected static void CheckVersion()
    {
        bool over = false;
        DataBaseManager.InitDataBase(() => { });
        DataBaseManager.CheckVersion(() => over = true);
        RunUntil(() => over);
    }

    public void Dispose()
    {
        Engine.Run(0.1f);
        Server.Stop();
    }
}
