using UnityEngine;

// Build stage: the part of GameController.cs that BotDifficulty.cs reads, the match and its counters, so that
// BotDifficulty and TankDuelist compile before GameController.cs can. No match runs yet, so instance stays null and
// the counters are never read. This file goes when GameController.cs leaves the Compile Remove list.
public class GameController : MonoBehaviour
{
    public static GameController instance;
    public static GameStatsCounter GameStatsCounter = null;
}

public class GameStatsCounter
{
    public enum StatType
    {
        VechiclesDestroyed,
        BuildingsDestroyed,
        TreeDestroyed,
        MoneyGain,
        PremiunMoneyGain,
        ExperienceGain,
        FuelGain,
        DuelTanksDestroyed,
        Deaths,
        ShootCount,
        HitCount,
        SniperDamage
    }

    public float GetStats(StatType type)
    {
        return 0;
    }
}
