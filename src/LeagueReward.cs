/*
 * Serializable reward table for one league, holding one Price array per reward slot.
 */
using System;

[Serializable]
public class LeagueReward
{
    public int LeagueID;
    public Reward[] Rewards;

    [Serializable]
    public class Reward
    {
        public Price[] Rewards;
    }
}
