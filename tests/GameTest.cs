using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts as a fresh run of the game: an empty scene, fresh time, a fresh data folder and no request in flight.</summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Engine.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:9/?");
        Environment.SetEnvironmentVariable("GAME_PLAYER_ID", "");
        Environment.SetEnvironmentVariable("BOT_SHEET", null);
        SetStatic(typeof(DataBaseManager), "currentCommand", null);
        ((List<SQLCommand>)typeof(DataBaseManager).GetField("commandsQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        SetStatic(typeof(PlayerStatsCounter), "_initialized", false);
        SetStatic(typeof(BotDifficulty), "current", null);
        DataBaseManager.BotsParams.Clear();
    }

    protected static void SetStatic(Type type, string field, object value) =>
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);

    /// <summary>A map corner for RandomNavigation's border.</summary>
    protected static Transform Corner(float x, float z)
    {
        var t = new GameObject("corner").transform;
        t.position = new Vector3(x, 0, z);
        return t;
    }

    /// <summary>What the game printed (analytics, ads) while the action ran.</summary>
    protected static string Printed(Action action)
    {
        var old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return writer.ToString();
    }
}
