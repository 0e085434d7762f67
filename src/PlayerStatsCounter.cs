/*
 * Keeps a static float total per StatType, loaded from SavePrefs by Init and written back by Save
 * as tab/newline text. Init must run before GetStat, AddStat or DestroyObject, because it creates
 * the dictionary and the event. It also adds a zero entry for every enum value so indexer lookups
 * never miss. AddStat reports each new total through OnStatChange.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dordevel;

public static class PlayerStatsCounter
{
    /// <summary>
    /// Among friends, only the current player's object counts a Death; any enemy counts an
    /// EnemyKill. Both are incremented directly, without raising OnStatChange.
    /// </summary>
    public static void DestroyObject(DestroybleObject target, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None)
    {
        switch (target.faction)
        {
            case DestroybleObject.Faction.Friend:
                if (target.Type == DestroybleObject.ObjectType.CurrentPlayer)
                    _statCounter[StatType.Death]++;
                break;

            case DestroybleObject.Faction.Enemy:
                _statCounter[StatType.EnemyKill]++;
                break;
        }
    }

    /// <summary>
    /// Saved text stores each stat as its integer value, so existing numbers must not be changed or
    /// reused.
    /// </summary>
    public enum StatType
    {
        MoneyGain,
        PremiumMoneyGain,
        ExpGain,
        LevelGained,
        EnemyKill,
        Death = 6,

        CollectHealth = 12,
        CollectCoin = 13,
        CollectDiamond = 14,
        CollectFuel = 15,

        DeathMatchKill = 17,
        DeathMatchStart = 18,
        DeathMatchWon = 19,
        BulletShot = 20,
        BulletHit = 21,
        DoubleKill = 22,
        TripleKill = 23,
        SniperKill = 24,
        Revenge = 25,
        RamKill = 26,
        Rampage = 27,
    }

    public enum EnemyType
    {
        Other,
        Tower,
        Jeep,
        Tank,
        Duelist
    }

    #region Events

    /// <summary>
    /// Null until Init creates it, so AddStat relies on Init having run.
    /// </summary>
    public static Event<StatType, float> OnStatChange = null;

    #endregion

    private static Dictionary<StatType, float> _statCounter;
    private static bool _initialized;

    #region Getters

    public static float GetStat(StatType type)
    {
        return _statCounter[type];
    }

    public static void AddStat(StatType type, float count = 1)
    {
        _statCounter[type] += count;
        OnStatChange.Invoke(type, _statCounter[type]);
    }

    #endregion

    #region Helpers

    public static void Init()
    {
        if (_initialized)
            return;
        // Prefers the text format written by Save and falls back to the older dictionary entry.
        if (SavePrefs.HasKey("PlayerStatsCounter_StatCounter_str"))
        {
            _statCounter = FromString(SavePrefs.GetString("PlayerStatsCounter_StatCounter_str"));
        }
        else
        {
            _statCounter = SavePrefs.Get("PlayerStatsCounter_StatCounter", new Dictionary<StatType, float>());
        }

        var values = Enum.GetValues(typeof(StatType));
        for (int i = 0; i < values.Length; i++)
        {
            if (!_statCounter.ContainsKey((StatType)(values.GetValue(i))))
                _statCounter.Add((StatType)(values.GetValue(i)), 0);
        }
        OnStatChange = new Event<StatType, float>();
        _initialized = true;
    }

    public static string ToString(Dictionary<StatType, float> statsDictionary)
    {
        char itemDevider = '\t';
        char lineDevider = '\n';
        StringBuilder stb = new StringBuilder();
        foreach (var t in statsDictionary)
        {
            // Zero totals are not written; Init restores them as zero on load.
            if (t.Value == 0)
                continue;
            stb.Append((int)t.Key);
            stb.Append(itemDevider);
            stb.Append(t.Value.ToString(string.Empty));
            stb.Append(lineDevider);
        }
        return stb.ToString();
    }

    public static Dictionary<StatType, float> FromString(string str)
    {
        char itemDevider = '\t';
        char lineDevider = '\n';
        var result = new Dictionary<StatType, float>();
        if (string.IsNullOrEmpty(str))
            return result;
        var strings = str.Split(lineDevider);
        for (int i = 0; i < strings.Length; i++)
        {
            var s = strings[i].Split(itemDevider);
            if (s.Length < 2)
                continue;
            result.Add((StatType)Convert.ToInt32(s[0]), Convert.ToSingle(s[1]));
        }
        return result;
    }


    /// <summary>
    /// Writes only the text key, which Init then prefers on the next load.
    /// </summary>
    public static void Save()
    {
        SavePrefs.SetString("PlayerStatsCounter_StatCounter_str", ToString(_statCounter));
    }

    #endregion
}
