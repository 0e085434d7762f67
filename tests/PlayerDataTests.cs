/*
 * Checks player data kept outside battles: lifetime stats, requirement checks with their texts,
 * league rewards and the player snapshot sent to the server. The constructor runs before each test
 * and resets static data. The stats test saves, clears the counter's _initialized flag through
 * SetStatic and calls Init again, so the asserted values are the ones read back from storage.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerDataTests : GameTest
{
    public PlayerDataTests()
    {
        StaticData.Init();
    }

    [Fact]
    public void LifetimeStatsCountDeathsAndKillsAndSurviveARestart()
    {
        var player = new GameObject("player").AddComponent<DestroybleObject>();
        player.faction = DestroybleObject.Faction.Friend;
        player.Type = DestroybleObject.ObjectType.CurrentPlayer;
        var ally = new GameObject("ally").AddComponent<DestroybleObject>();
        ally.faction = DestroybleObject.Faction.Friend;
        ally.Type = DestroybleObject.ObjectType.Vechicle;
        var enemy = new GameObject("enemy").AddComponent<DestroybleObject>();
        enemy.faction = DestroybleObject.Faction.Enemy;

        // The player's own death counts one death, the ally's destruction counts nothing, and the
        // enemy destroyed with the player as killer counts one enemy kill; none is a ram kill.
        PlayerStatsCounter.DestroyObject(player);
        PlayerStatsCounter.DestroyObject(ally);
        PlayerStatsCounter.DestroyObject(enemy, player);
        PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.MoneyGain, 120);
        StaticData.Save();
        SetStatic(typeof(PlayerStatsCounter), "_initialized", false);
        PlayerStatsCounter.Init();

        Assert.Equal(1, PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death));
        Assert.Equal(1, PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.EnemyKill));
        Assert.Equal(120, PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.MoneyGain));
        Assert.Equal(0, PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.RamKill));
    }

    [Fact]
    public void RequirementsByLevelAndLeagueWithTheirTexts()
    {
        // Level 5 meets a level 5 requirement, while league 1 fails a league 2 one, whose text is
        // Gold league.
        StaticData.PlayerParams.Level = 5;
        StaticData.PlayerParams.League = 1;
        var level = new RequirementType { Type = RequirementType.ReqType.Level, Value = 5 };
        var league = new RequirementType { Type = RequirementType.ReqType.League, Value = 2 };

        Assert.True(level.Avaible);
        Assert.False(league.Avaible);
        Assert.Equal("5 level", level.ToString());
        Assert.Equal("Gold league", league.ToString());
    }

    [Fact]
    public void LeagueRewardsByLeagueAndRewardIndex()
    {
        // League 2 at reward index 2 gives 1800 money then 9 premium money.
        Assert.Equal(new[] { (PlayerInfo.Param.Money, 1800f), (PlayerInfo.Param.PremiumMoney, 9f) },
            LeagueList.GetRewards(2, 2).Select(p => (p.Type, p.Value)));
    }

    [Fact]
    public void PlayerSnapshotTurnsTotalExperienceBackIntoTheLevel()
    {
        StaticData.PlayerParams.Level = 4;
        // Experience one short of level 5 must read back as level 4 when the snapshot is rebuilt
        // from exp; the tank value 3 still yields TankID 0.
        PlayerInfo.Add(PlayerInfo.Param.Experience, Constants.ExpToLevel(5) - 1);
        var snapshot = DataBaseManager.GetCurrentPlayerSnapshot();
        var read = new DataBaseManager.PlayerSnapshot(new[] { "exp", "tank" }, new[] { snapshot.Experience.ToString(), "3" });

        Assert.Equal(4, read.PlayerParams.Level);
        Assert.Equal(0, read.PlayerParams.TankID);
    }
}
