/*
 * Tests for BotDifficulty: a skill value built from kill and death stats, per-bot difficulty
 * arrays, health and damage multipliers, and a strength table that can load from a tab-separated
 * sheet named by BOT_SHEET. Reflection clears the private static current between steps so that
 * values are rebuilt rather than read from memory.
 */
using System;
using System.IO;
using System.Linq;
using Dordevel;
using UnityEngine;
using Xunit;
using Stat = PlayerStatsCounter.StatType;

public class BotDifficultyTests : GameTest
{
    public BotDifficultyTests()
    {
        StaticData.Init();
        // A tutorial counter of 13 is the value the tests treat as finished; setting 12 gives the
        // in-tutorial values checked below.
        SavePrefs.SetInt("HungarTutorial", 13);
    }

    [Fact]
    public void HistoryIsPaddedFromLifetimeStatsKeptAndGivesTheSkill()
    {
        PlayerStatsCounter.AddStat(Stat.DeathMatchKill, 40);
        PlayerStatsCounter.AddStat(Stat.Death, 20);
        // 40 kills over 20 deaths gives a skill of exactly 2.
        Assert.Equal(2, BotDifficulty.GetSkill());
        BotDifficulty.UpdateStat(6, 1);
        // Clearing current forces the next read to rebuild from stored data, so 2.8 after a
        // 6-kill, 1-death match shows that the match was kept.
        SetStatic(typeof(BotDifficulty), "current", null);
        Assert.Equal(2.8f, BotDifficulty.GetSkill(), 4);
        BotDifficulty.UpdateStat(500, 0);
        // A 500-kill match drives the skill to 10.
        Assert.Equal(10, BotDifficulty.GetSkill());
    }

    [Fact]
    public void DifficultiesGetTheBestBotBonusAndClampsAndStayLowInTheTutorial()
    {
        SavePrefs.SetInt("HungarTutorial", 12);
        float[] tutorial = BotDifficulty.GetDifficulty(6);
        Assert.All(tutorial, d => Assert.InRange(d, 0.25f, 0.55f));
        // In the tutorial all six values stay between 0.25 and 0.55, and exactly one reaches 0.4.
        Assert.Single(tutorial, d => d >= 0.4f);

        SavePrefs.SetInt("HungarTutorial", 13);
        PlayerStatsCounter.AddStat(Stat.DeathMatchWon, 11);
        BotDifficulty.UpdateStat(500, 1);
        float[] strong = BotDifficulty.GetDifficulty(4);
        // After 11 deathmatch wins and a 500-kill match, all four values fall between 0.95 and 1.
        Assert.All(strong, d => Assert.InRange(d, 0.95f, 1));
    }

    [Fact]
    public void HealthAndDamageFollowKillsPerDeath()
    {
        SavePrefs.SetInt("HungarTutorial", 12);
        Assert.Equal((0.35f, 0.3f), (BotDifficulty.Health, BotDifficulty.Damage));
        SavePrefs.SetInt("HungarTutorial", 13);
        Assert.Equal((0.7f, 0.5f), (BotDifficulty.Health, BotDifficulty.Damage));
        PlayerStatsCounter.AddStat(Stat.DeathMatchKill, 40);
        PlayerStatsCounter.AddStat(Stat.Death, 10);
        // With 40 kills and 10 deaths the multipliers rise to 0.88 and 0.84; taking deaths back to
        // 0 gives 1.15 and 1.35.
        Assert.Equal(0.88f, BotDifficulty.Health, 4);
        Assert.Equal(0.84f, BotDifficulty.Damage, 4);
        PlayerStatsCounter.AddStat(Stat.Death, -10);
        Assert.Equal((1.15f, 1.35f), (BotDifficulty.Health, BotDifficulty.Damage));
    }

    [Fact]
    public void StrengthTableIsClampedLoadsFromTheSheetAndIsKeptForOfflineStarts()
    {
        BotDifficulty.Init();
        // Indices past the table return its last row, and negative indices return the same object
        // as row 0, 0.
        var last = BotDifficulty.GetBotStrenght(99, 99);
        Assert.Equal((0.5f, 1f, BotStrenght.BotBehaviorType.Agressive), (last.Min, last.Max, last.BehaviorType));
        Assert.Same(BotDifficulty.GetBotStrenght(0, 0), BotDifficulty.GetBotStrenght(-3, -1));
        // Before any frame runs, the value comes from the built-in table; after half a second the
        // row minimum reads 0.3.
        Assert.InRange(BotDifficulty.GetBotStrenghtValue(0, 1, 0), 0.3f, 0.45f);
        Engine.Run(0.5f);
        Assert.Equal(0.3f, BotDifficulty.GetBotStrenght(0, 1).Min);

        string sheet = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tsv");
        // The sheet row uses a comma decimal and a lowercase behaviour name, and both parse: 7,5
        // becomes 7.5 and fearful becomes Fearful.
        File.WriteAllText(sheet, "\tbots\nmatch\t1\n2\t7,5\t8\t0.5\t0\tfearful\n");
        Environment.SetEnvironmentVariable("BOT_SHEET", new Uri(sheet).AbsoluteUri);
        SetStatic(typeof(BotDifficulty), "current", null);
        BotDifficulty.Init();
        Engine.Run(0.5f);
        var loaded = BotDifficulty.GetBotStrenght(0, 1);
        Assert.Equal((7.5f, 8f, BotStrenght.BotBehaviorType.Fearful), (loaded.Min, loaded.Max, loaded.BehaviorType));

        Environment.SetEnvironmentVariable("BOT_SHEET", null);
        Engine.Reset();
        SetStatic(typeof(BotDifficulty), "current", null);
        BotDifficulty.Init();
        Engine.Run(0.5f);
        // With BOT_SHEET unset and the engine reset, the row still reads 7.5, so the loaded table
        // survives to the next start.
        Assert.Equal(7.5f, BotDifficulty.GetBotStrenght(0, 1).Min);
    }
}
