/*
 * Returns rank entries from the RankList asset by level, assuming items are sorted by ascending
 * Level.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/RankList", menuName = "GameConfigs/Base/RankList", order = 1)]
public class RankList : ScriptableObject
{
    private static RankList _current;

    public List<RankInfo> items;

    public static void Init()
    {
        if (_current != null)
            return;

        _current = Resources.Load<RankList>("RankList");
    }

    public static RankInfo GetRankInfo(int level)
    {
        Init();
        // Returns the last rank whose Level is at most level: with levels 1, 5 and 10, level 7
        // gives the rank at 5. Any level below items[1].Level gives items[0].
        for (int i = 1; i < _current.items.Count; i++)
        {
            if (level < _current.items[i].Level)
                return _current.items[i - 1];
        }
        return _current.items[_current.items.Count - 1];
    }

    public static RankInfo GetRankInfoOnLevel(int level)
    {
        Init();
        // Returns a rank only when level equals a threshold exactly; items[0] is never returned
        // because the loop starts at 1.
        for (int i = 1; i < _current.items.Count; i++)
        {
            if (level < _current.items[i].Level)
                return null;
            if (level == _current.items[i].Level)
                return _current.items[i];
        }
        return null;
    }
}
