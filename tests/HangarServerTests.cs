/*
 * Server-backed hangar tests: other players are uploaded under their own ids, then the hangar's
 * leaderboard, name prompt and league windows are checked against what the server returns. Waits
 * on server replies go through RunUntil, and GAME_PLAYER_ID decides which player a request speaks
 * for.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HangarServerTests : ServerTest
{
    private void Upload(string id, string name, int level, string region = "us")
    {
        // The id is swapped only for this upload and then set back to player-1, the id of the
        // player under test.
        Environment.SetEnvironmentVariable("GAME_PLAYER_ID", id);
        StaticData.PlayerParams.Name = name;
        StaticData.PlayerParams.Level = level;
        StaticData.PlayerParams.Region = region;
        DataBaseManager.SendPlayerInfo();
        Environment.SetEnvironmentVariable("GAME_PLAYER_ID", "player-1");
    }

    [Fact]
    public void LeaderboardShowsTheTopsWithThePlayerHighlighted()
    {
        CheckVersion();
        Upload("player-2", "Other", 6, "fr");
        HangarTests.StartHangar();
        HangarTests.Find<HungarTopBar>().Leaderboard();
        Engine.Step();
        // Right after opening, the window shows its connecting text until the reply arrives.
        Assert.Contains("CONNECTING", Engine.VisibleTexts());
        var window = HangarTests.Find<LeaderboardWindow>();
        Assert.True(RunUntil(() => window.PlayersRows.Count(r => r.gameObject.activeSelf) == 2));

        var rows = window.PlayersRows;
        // Other, at level 6, ranks above Tester, at level 4, and only the player's row gets the
        // highlight colour and the border.
        Assert.Equal(new[] { ("1", "Other"), ("2", "Tester") }, rows.Select(r => (r.Place.text, r.Name.text)));
        Assert.Equal((window.DefaultFieldColor, window.PlayerFieldColor), (rows[0].Background.color, rows[1].Background.color));
        Assert.Same(rows[1].transform, window.PlayerBorder.parent);

        window.ShowLeaderboardLocal();
        // The local board keeps only players from the player's region: us holds just Tester, while
        // de holds nobody, and no further local request is printed after that.
        Assert.True(RunUntil(() => window.PlayersRows.Count(r => r.gameObject.activeSelf) == 1));
        Assert.Equal("Tester", rows[0].Name.text);
        StaticData.PlayerParams.Region = "de";
        window.ShowLeaderboardLocal();
        Assert.True(RunUntil(() => !window.ConnectingDots.activeSelf));
        Assert.DoesNotContain("get local top", Printed(() => Engine.Run(1)));
        Assert.Equal(0, window.PlayersRows.Count(r => r.gameObject.activeSelf));
        window.Show(LeaderboardWindow.LeaderboardShowType.WeekLeague);
        Assert.Equal("COMING SOON", window.Message.text);
        // Switching to week league also hides the rows.
        Assert.False(rows[0].gameObject.activeSelf);

        Environment.SetEnvironmentVariable("GAME_PLAYER_ID", "");
        window.Show(LeaderboardWindow.LeaderboardShowType.Leaderboard);
        // An empty player id counts as not signed in.
        Assert.Equal("NOT AUTHORISED", window.Message.text);

        DateTime reset = LeaderboardWindow.NextWeekLeagueReset();
        // The next reset is a Monday at 03:00, no more than about a week ahead of UTC now.
        Assert.Equal((DayOfWeek.Monday, 3, 0), (reset.DayOfWeek, reset.Hour, reset.Minute));
        Assert.InRange(reset - DateTime.UtcNow, TimeSpan.Zero, TimeSpan.FromDays(7.05));
    }

    [Fact]
    public void NamePromptTakesANonBlankNameKeepsItAndSendsIt()
    {
        CheckVersion();
        HangarTests.StartHangar(name: "");
        var window = HangarTests.Find<PlayerNameWindow>();
        Assert.Same(window, Dordevel.UI.ScreenController.GetCurrentScreen());
        // A blank name is refused and the window stays open.
        window.SetName(" ");
        Assert.True(window.gameObject.activeSelf);

        window.SetName("Iron Tanker");
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal("Iron Tanker", HangarTests.Find<HungarTopBar>().PlayerName.GetComponentInChildren<NameTextField>().text);
        string[] top = null;
        // The server top then holds only the new name, and reloading StaticData shows the name was
        // saved.
        DataBaseManager.GetTop((c, d) => top = d.Select(r => new DataBaseManager.PlayerSnapshotWithPlace(c, r).PlayerParams.Name).ToArray());
        Assert.True(RunUntil(() => top != null));
        Assert.Equal(new[] { "Iron Tanker" }, top);
        StaticData.Init();
        Assert.Equal("Iron Tanker", StaticData.PlayerParams.Name);
    }

    [Fact]
    public void ServerLeagueOnStartShowsTheUpOrDownWindow()
    {
        CheckVersion();
        Upload("player-2", "Rookie", 1);
        Upload("player-3", "Cadet", 1);
        HangarTests.StartHangar();
        // With two level 1 players below, the server moves the player to league 2, and the unlock
        // window names it.
        Assert.True(RunUntil(() => StaticData.PlayerParams.League == 2));
        Assert.Equal("Gold league", HangarTests.Find<UnlockedNewLeagueWindow>().Name.text);

        // A saved league of 4, above the server's value, is corrected back to 2 on the next hangar
        // load, which shows the down window.
        StaticData.PlayerParams.League = 4;
        StaticData.Save();
        SceneManager.LoadSceneAsync("Hungar");
        Assert.True(RunUntil(() => HangarTests.Find<DownToOldLeagueWindow>() != null && StaticData.PlayerParams.League == 2));
        Assert.Equal("Gold league", HangarTests.Find<DownToOldLeagueWindow>().Name.text);
    }
}
