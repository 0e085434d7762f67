/*
 * Runs the database client against a local server started by ServerTest, covering the command
 * queue, signed-out behaviour, bot choice, cloud saves, the version lock and the ping. Requests go
 * out through DataBaseManager and answer through callbacks on later frames, so tests step frames
 * with RunUntil until a callback fires. Three of the four ServerJobsTests call CheckVersion first,
 * which initialises the database and waits for the version check. GAME_PLAYER_ID picks the
 * signed-in player, and the constructors with two versions set what the server reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dordevel;
using UnityEngine;
using Xunit;

public class ServerJobsTests : ServerTest
{
    [Fact]
    public void CommandsRunInOrderAndAFailedOneHandsOn()
    {
        var heard = new List<string>();
        // A failing query answers with null connection and data and the next command still runs,
        // so callbacks come back in submission order.
        DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues("select GetVersion();", (c, d) => heard.Add("version " + d?[0][0])));
        DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues("select * from noSuchFunction();", (c, d) => heard.Add("failed " + (c == null && d == null))));
        DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues("select * from GetLockVersion();", (c, d) => heard.Add("lock " + d?[0][0])));

        Assert.True(RunUntil(() => heard.Count == 3));
        Assert.Equal(new[] { "version 1.0", "failed True", "lock 1.0" }, heard);
    }

    [Fact]
    public void NothingIsSentWhenNotSignedIn()
    {
        CheckVersion();
        // An empty player id counts as signed out, so neither request reaches the server within a
        // second.
        Environment.SetEnvironmentVariable("GAME_PLAYER_ID", "");
        bool answered = false;
        DataBaseManager.SendPlayerInfo();
        DataBaseManager.GetTop((c, d) => answered = true);
        Engine.Run(1);
        Assert.False(answered);
        Environment.SetEnvironmentVariable("GAME_PLAYER_ID", "player-1");
        DataBaseManager.GetTop((c, d) => answered = d != null);
        // With an id set again, GetTop still yields no data within the five default seconds.
        Assert.True(RunUntil(() => answered) == false);
    }

    [Fact]
    public void BotsAreOtherPlayersNearTheLevel()
    {
        CheckVersion();
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // German culture writes decimals with a comma; the expected accuracy of 0.5 shows the
        // value survives it.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.BulletShot, 2);
        PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.BulletHit);
        // All three uploads carry 2 shots and 1 hit, so accuracy 0.5; of them only Near comes back
        // as a bot, not Far at level 20 nor Tester, the asking player.
        foreach (var (id, name, level) in new[] { ("p2", "Near", 4), ("p3", "Far", 20), ("player-1", "Tester", 4) })
        {
            Environment.SetEnvironmentVariable("GAME_PLAYER_ID", id);
            StaticData.PlayerParams.Name = name;
            StaticData.PlayerParams.Level = level;
            DataBaseManager.SendPlayerInfo();
        }
        bool gained = false;
        DataBaseManager.GetBotsParams(4, 5, () => gained = true);

        // No answer after 1.9 s of frames, but one arrives within five seconds more.
        Engine.Run(1.9f);
        Assert.False(gained);
        Assert.True(RunUntil(() => gained));
        System.Globalization.CultureInfo.CurrentCulture = culture;
        Assert.Equal(new[] { ("Near", 0.5) }, DataBaseManager.BotsParams.Select(b => (b.PlayerParams.Name, b.Accuracy)));
    }

    [Fact]
    public void CloudSaveGoesUpAndComesBack()
    {
        CheckVersion();
        byte[] none = new byte[0];
        // Before any upload GetSave answers null; the empty array only marks that no answer has
        // come yet.
        DataBaseManager.GetSave(d => none = d);
        Assert.True(RunUntil(() => none == null));
        // After the 250 is added the save read back holds money 750, and its version matches
        // SavePrefs_Version stored locally.
        PlayerInfo.Add(PlayerInfo.Param.Money, 250);
        bool synced = false;
        SavePrefs.SaveToCloud(() => synced = true);
        Assert.True(RunUntil(() => synced));

        long version = 0;
        byte[] save = null;
        DataBaseManager.GetSaveVersion(v => version = v);
        DataBaseManager.GetSave(d => save = d);
        Assert.True(RunUntil(() => save != null));
        Assert.Equal(long.Parse(PlayerPrefs.GetString("SavePrefs_Version")), version);
        Assert.Equal("750", SavePrefs.DeserializeFromBytes<Dictionary<string, string>>(save)["PlayerInfo_Money"]);
    }
}

public class VersionCheckTests : ServerTest
{
    /// <summary>
    /// The server's lock version 1.1 is newer than the app's 1.0.
    /// </summary>
    public VersionCheckTests() : base("1.0", "1.1")
    {
    }

    [Fact]
    public void NewerLockVersionForcesTheUpdateAndKeepsTheServerOff()
    {
        bool over = false;
        DataBaseManager.InitDataBase(() => { });
        // A newer lock version opens an update window without a close button, never finishes the
        // check and blocks later requests.
        DataBaseManager.CheckVersion(() => over = true);
        Engine.Run(1);

        Assert.False(over);
        var window = UnityEngine.Object.FindObjectOfType<UpdateAvaible>();
        Assert.NotNull(window);
        Assert.False(window.CloseButton.activeSelf);
        bool answered = false;
        DataBaseManager.GetTop((c, d) => answered = true);
        Engine.Run(1);
        Assert.False(answered);
    }
}

public class PingTests : ServerTest
{
    /// <summary>
    /// Server version 1.2 is newer than the app's 1.0, while lock version 1.0 lets the game run.
    /// </summary>
    public PingTests() : base("1.2", "1.0")
    {
    }

    [Fact]
    public void PingFollowsTheServerAndTellsItsListeners()
    {
        var heard = new List<bool>();
        Action<bool> listener = heard.Add;
        DataBasePing.OnCheck.AddListener(listener);
        try
        {
            // The ping's first check reports online with a newer version; after the server stops,
            // a second within 12 s reports offline.
            new GameObject("ping", typeof(DataBasePing));
            Assert.True(RunUntil(() => heard.Count == 1));
            Assert.True(DataBasePing.IsOnline);
            Assert.True(DataBasePing.NewVersionAvaible);

            Server.Stop();
            Assert.True(RunUntil(() => heard.Count == 2, 12));
            Assert.False(DataBasePing.IsOnline);
            Assert.Equal(new[] { true, false }, heard);
        }
        finally
        {
            // OnCheck is static, so the listener is removed in finally or it would keep hearing
            // later tests.
            DataBasePing.OnCheck.RemoveListener(listener);
        }
    }
}
