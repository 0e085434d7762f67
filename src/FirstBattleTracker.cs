using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Measures the player's first real battle, from the tutorial hint to the match end.
/// </summary>
public static class FirstBattleTracker
{
    private static float? _startTime;

    public static void StartTracker()
    {
        _startTime = Time.time;
    }

    public static void StopTracker()
    {
        if (_startTime == null)
            return;
        Amplitude.Instance.logEvent("first_battle_over", new Dictionary<string, object> { { "duration", Time.time - _startTime.Value } });
        _startTime = null;
    }
}
