/*
 * Drives whole deathmatch battles in the engine harness and checks scoring, respawn timing, the
 * statistics window, paid restore, game over and the tutorial level. Each test builds its own
 * battle through StartMatch, which resets static game data and seeds Random before loading, so
 * names and ordering repeat between runs. Tests move game time forward with Engine.Run and assert
 * between steps, so each duration passed to it decides where a check falls against timers such as
 * respawn or the window delay. The two fields hold the player and first bot of the battle built
 * last.
 */
using System.Linq;
using Dordevel;
using UnityEngine;
using Xunit;
using UnityEngine.SceneManagement;
using static DeathmatchStatistics;

public class MatchTests : GameTest
{
    private MapActiveObject _player;
    /// <summary>
    /// Cast to TankController because the tests read its Name and MaxHealth; StartMatch takes it
    /// from the first entry of PlayerTargets.
    /// </summary>
    private TankController _bot;

    /// <summary>A deathmatch as the hangar starts it: the player and a bot for each spawn point but one.</summary>
    private void StartMatch(int spawnPoints, int tutorialStep = 13)
    {
        StaticData.Init();
        StaticData.PlayerParams.Name = "Tester";
        // Stored before loading so every match starts from the same tutorial step; the default 13
        // is the step the match tests use.
        SavePrefs.SetInt("HungarTutorial", tutorialStep);
        StaticController.Load();
        Scenes.Register();
        StaticData.CurrentMission = 0;
        // A fixed seed keeps every random choice made while building the battle the same on each
        // run, which the name and ranking assertions depend on.
        Random.InitState(3);
        Scenes.BuildBattle(spawnPoints);
        // 1.2 seconds of game time let the battle finish starting before PlayerMachine and
        // PlayerTargets are read.
        Engine.Run(1.2f);
        _player = WorldController.PlayerMachine;
        _bot = (TankController)WorldController.PlayerTargets[0];
    }

    /// <summary>
    /// includeInactive is true because the window is hidden for most of a match and still has to be
    /// inspected.
    /// </summary>
    private static DeathmatchStatistics Window => Object.FindObjectOfType<DeathmatchStatistics>(true);

    [Fact]
    public void MatchScoresKillsRespawnsAndEndsWithTheResult()
    {
        // The captured output of the start must hold a battle_start event with count=1.
        string log = Printed(() => StartMatch(3));
        Assert.Contains("battle_start count=1", log);
        Assert.Equal(1, PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart));

        _player.GetComponent<WeaponController>().SniperState = true;
        _bot.Damage(100000, _player, Weapon.WeaponType.Ram);
        // Expected score is the bot's maximum health scaled by BotDifficulty.Health plus 20; e.g.
        // 100 max health at a factor of 1.5 gives 170.
        Assert.Equal((_bot.MaxHealth * BotDifficulty.Health + 20, 1f), (GetValue(_player, StatParamType.Score), GetValue(_player, StatParamType.Kill)));
        Assert.Equal((1f, 550f), (PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill), PlayerInfo.Get(PlayerInfo.Param.Money)));
        Assert.Equal(50, PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.MoneyGain));
        Assert.EndsWith("Tester [kill] " + _bot.Name, WorldController.FightUi.BattleLogText.text);
        // 10.8 and then 0.3 seconds bracket the bot's respawn: still down 10.8 s after death, back
        // by 11.1 s.
        Engine.Run(10.8f);
        Assert.False(_bot.isActive);
        Engine.Run(0.3f);
        Assert.True(_bot.isActive);

        // After the player dies the window is still hidden at 1.9 s and shows its restore button
        // by 2.1 s; at 5.1 s the timer reads 7, the player is back by 11.1 s and the window closes
        // within another half second.
        _player.Damage(100000, _bot, Weapon.WeaponType.Cannon);
        Engine.Run(1.9f);
        Assert.False(Window.gameObject.activeSelf);
        Engine.Run(0.2f);
        Assert.True(Window.RestoreButton.gameObject.activeSelf);
        Engine.Run(3);
        Assert.Equal("7", Window.TimerText.text);
        Engine.Run(6);
        Assert.True(_player.isActive);
        Engine.Run(0.5f);
        Assert.False(Window.gameObject.activeSelf);

        // Cutting the match clock to 0.1 s ends the match, so within 3 s the window shows GAME
        // OVER with its next button.
        WorldController.FightUi.TopPanel.TimerField.Seconds = 0.1f;
        Engine.Run(3);
        Assert.Equal(("GAME OVER", true), (Window.HeadText.text, Window.NextButton.gameObject.activeSelf));
        GameController.instance.Hungar();
        // Time.timeScale is put back to 1 so the following half second of frames runs at normal
        // speed while the hangar loads.
        Time.timeScale = 1;
        Engine.Run(0.5f);
        Assert.NotNull(Object.FindObjectOfType<HungarController>());
    }

    [Fact]
    public void OnlyThePlayersShotsAndHitsAreCountedForAccuracy()
    {
        StartMatch(2);
        // Locking the bot in place lets the special shot fired two seconds later hit it.
        _bot.GetComponent<TankDuelist>().LockMind(TankDuelist.DuelistBehavior.Stay, true);
        Engine.Run(2);
        _player.GetComponent<WeaponController>().ShotSpecial(1);
        Engine.Run(0.6f);
        // Shots and hits both read 1, so the bot's own firing during those seconds adds nothing to
        // these lifetime stats.
        Assert.Equal((1f, 1f), (PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletShot), PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletHit)));
    }

    [Fact]
    public void StatisticsViewsRankTheFightersAndRestoreCostsACrystal()
    {
        // Four spawn points give three bots, so with the player four rows of the list are active.
        StartMatch(4);
        var strongest = (MapActiveObject)WorldController.PlayerTargets[1];
        // Scores of 30 and 10.4 put the second target first and the player second; AddKill then
        // sets it as the player's killer.
        AddValue(strongest, StatParamType.Score, 30);
        AddValue(_player, StatParamType.Score, 10.4f);
        FightMedalsCounter.AddKill(strongest, _player);
        WorldController.FightUi.ShowStatistics();
        Engine.Run(0.5f);
        var window = Window;
        Assert.Equal(("STATISTICS", true), (window.HeadText.text, window.CloseButton.gameObject.activeSelf));
        Assert.Equal(4, window.Elements.Count(e => e.gameObject.activeSelf));
        Assert.Equal(((TankController)strongest).Name, window.Elements[0].Name.text);
        // The player's border sits on row 1 and the killed-by marker on row 0, the killer's row.
        Assert.Equal((window.Elements[1].transform.localPosition, window.Elements[0].transform.localPosition, true),
            (window.PlayerBorder.localPosition, window.KilledByImage.localPosition, window.KilledByImage.gameObject.activeSelf));
        window.Hide();
        Engine.Run(0.5f);
        Assert.False(window.gameObject.activeSelf);

        // Premium money is zeroed by adding its negative, so restore stays unavailable until one
        // crystal is added.
        PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, -PlayerInfo.Get(PlayerInfo.Param.PremiumMoney));
        _player.Damage(100000, strongest, Weapon.WeaponType.Cannon);
        Engine.Run(2.5f);
        Assert.False(window.RestoreButton.interactable);
        // With no crystals restore leaves the player dead; after one is added it respawns the
        // player at once and spends it.
        window.Restore();
        Engine.Run(0.5f);
        Assert.False(_player.isActive);
        PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, 1);
        window.Restore();
        Engine.Run(0.1f);
        Assert.Equal((true, 0f), (_player.isActive, PlayerInfo.Get(PlayerInfo.Param.PremiumMoney)));
        _player.Damage(100, strongest, Weapon.WeaponType.Cannon);
        Engine.Run(11);
        Assert.True(_player.health < 1);

        GameController.instance.GameOver();
        Engine.Run(3);
        // After GameOver the reward marker sits on row 0, the top scorer's row.
        Assert.Equal((window.Elements[0].transform.localPosition, true), (window.RewardImage.localPosition, window.RewardImage.gameObject.activeSelf));
        window.Hungar();
        Engine.Run(0.5f);
        var won = Object.FindObjectOfType<GameWonWindow>();
        // Going to the hangar shows DEFEAT, with the player's score text prefixed by a plus sign
        // as experience.
        Assert.Equal(("DEFEAT", "+" + window.Elements.First(e => e.Name.text == "Tester").Score.text), (won.Title.text, won.Experience.text));
        Assert.Equal(0, PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon));
        // A lost match counts no win but still stores a BotDifficultyMatchesHistory entry in
        // PlayerPrefs.
        Assert.True(PlayerPrefs.HasKey("BotDifficultyMatchesHistory"));
    }

    [Fact]
    public void TutorialEndsWhenItsEnemiesAreDestroyedAndReloadsOnThePlayersDeath()
    {
        SceneManager.Register("Hungar", () => { });
        StaticData.Init();
        // Tutorial step 3 with CurrentScene Tutorial loads the tutorial level rather than a
        // deathmatch.
        SavePrefs.SetInt("HungarTutorial", 3);
        StaticController.Load();
        Scenes.Register();
        // This hangar loader creates an object named hangar, which the final assertion looks for.
        SceneManager.Register("Hungar", () => new GameObject("hangar"));
        StaticData.CurrentMission = 0;
        StaticData.CurrentScene = "Tutorial";
        StaticController.LoadLevel.LoadScene();
        Engine.Run(1.2f);
        Assert.True(PolygonTutorial.isActive);

        var first = WorldController.PlayerMachine;
        // Killing the player machine with no attacker brings in a new one while the tutorial stays
        // active.
        first.Damage(100000, null, Weapon.WeaponType.None);
        Engine.Run(1.2f);
        Assert.NotSame(first, WorldController.PlayerMachine);
        Assert.True(PolygonTutorial.isActive);
        var arrow = PolygonTutorial.instantiate.TargetArrow;
        var enemies = WorldController.PlayerTargets.ToList();
        Assert.True(arrow.gameObject.activeSelf);
        // The target arrow must sit within one unit of the first enemy and moves to the second
        // once the first is destroyed.
        Assert.InRange((enemies[0].transform.position - arrow.transform.position).magnitude, 0, 1);

        enemies[0].Damage(100000, WorldController.PlayerMachine, Weapon.WeaponType.Cannon);
        Engine.Run(0.1f);
        Assert.True(arrow.gameObject.activeSelf);
        Assert.InRange((enemies[1].transform.position - arrow.transform.position).magnitude, 0, 1);
        enemies[1].Damage(100000, WorldController.PlayerMachine, Weapon.WeaponType.Cannon);
        // Destroying the last enemy switches the scene to Hungar and stores step 5 before any
        // frame runs.
        Assert.Equal(("Hungar", 5), (StaticData.CurrentScene, SavePrefs.GetInt("HungarTutorial")));
        Engine.Run(0.5f);
        Assert.NotNull(GameObject.Find("hangar"));
    }
}
