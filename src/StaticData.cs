/*
 * Init loads the player params, per-tank technology levels and premium end time from SavePrefs,
 * and must run before they are read; Save writes them back. Premium lasts while its UTC end lies
 * after SynchronizedTime.Time.
 */
using System;
using Dordevel;

/// <summary>
/// The player's kept state and the scene and mission being entered.
/// </summary>
public static class StaticData
{
    private const int TechnologiesPerTank = 4;

    public static PlayerParams PlayerParams;
    public static int[][] Technologies;
    public static string CurrentScene;
    public static int CurrentMission;

    private static DateTime _premiumEnd;

    public static TimeSpan PremiumTime
    {
        get
        {
            TimeSpan left = _premiumEnd - SynchronizedTime.Time;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }
    }

    public static bool IsPremium
    {
        get { return PremiumTime > TimeSpan.Zero; }
    }

    public static void Init()
    {
        PlayerParams = SavePrefs.Get("StaticData_PlayerParams", new PlayerParams());
        Technologies = SavePrefs.Get("StaticData_Technologies", new int[0][]);
        int tanks = TankParamsList.Instant.TankParams.Length;
        // Saved data for fewer tanks grows to the current count: 2 saved rows with 3 tanks gives a
        // third row of four zeroes.
        if (Technologies.Length < tanks)
        {
            Array.Resize(ref Technologies, tanks);
        }
        for (int i = 0; i < Technologies.Length; i++)
        {
            if (Technologies[i] == null)
                Technologies[i] = new int[TechnologiesPerTank];
        }
        // Stored as UTC ticks; a missing value gives 0 ticks, an end long past, so there is no
        // premium.
        _premiumEnd = new DateTime(SavePrefs.Get("StaticData_PremiumEnd", 0L), DateTimeKind.Utc);
        PlayerStatsCounter.Init();
    }

    public static void Save()
    {
        SavePrefs.Set("StaticData_PlayerParams", PlayerParams);
        SavePrefs.Set("StaticData_Technologies", Technologies);
        SavePrefs.Set("StaticData_PremiumEnd", _premiumEnd.Ticks);
        PlayerStatsCounter.Save();
    }
}
