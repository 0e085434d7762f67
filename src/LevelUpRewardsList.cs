/*
 * Holds a list of rewards loaded once by Init, while GetReward computes rewards from the level
 * number alone.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/LevelUpRewardsList", menuName = "GameConfigs/Base/LevelUpRewardsList", order = 1)]
public class LevelUpRewardsList : ScriptableObject
{
    private static LevelUpRewardsList _current;

    public List<LevelUpReward> items;

    public static void Init()
    {
        if (_current != null)
            return;

        _current = Resources.Load<LevelUpRewardsList>("LevelUpRewardsList");
    }

    public static LevelUpReward GetReward(int level)
    {
        LevelUpReward res = new LevelUpReward();
        // Every fifth level pays crystals, 5 per five levels, so level 10 gives 10. Other levels
        // pay money, 250 + 100×(level − 2), so level 7 gives 750.
        if (level % 5 == 0)
        {
            res.Crystals = 5 * (level / 5);
        }
        else
        {
            res.Money = 250 + 100 * (level - 2);
        }
        return res;
    }
}
