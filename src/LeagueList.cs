/*
 * Loads the LeagueList asset once and indexes leagues by ID and reward sets by LeagueID. Each
 * getter calls Init first, so callers need no setup.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/LeagueList", menuName = "GameConfigs/Base/LeagueList", order = 1)]
public class LeagueList : ScriptableObject
{
    public LeagueInfo[] Leagues;

    public LeagueReward[] LeaguesRewards;

    private static LeagueList _instance;

    private static Dictionary<int, LeagueInfo> leaguesDictionary;
    private static Dictionary<int, LeagueReward> rewardsDictionary;
    public static void Init()
    {
        if (_instance != null) return;
        _instance = Resources.Load<LeagueList>("LeagueList");
        leaguesDictionary = new Dictionary<int, LeagueInfo>();
        for (int i = 0; i < _instance.Leagues.Length; i++)
            leaguesDictionary.Add(_instance.Leagues[i].ID, _instance.Leagues[i]);
        rewardsDictionary = new Dictionary<int, LeagueReward>();
        for (int i = 0; i < _instance.LeaguesRewards.Length; i++)
            rewardsDictionary.Add(_instance.LeaguesRewards[i].LeagueID, _instance.LeaguesRewards[i]);
    }

    public static int GetLeagueCount()
    {
        Init();
        return leaguesDictionary.Count;
    }

    public static LeagueInfo GetLeague(int id)
    {
        Init();
        // An unknown id throws KeyNotFoundException rather than returning null.
        return leaguesDictionary[id];
    }

    public static Price[] GetRewards(int league, int rewardId)
    {
        Init();
        // Looks up the league's reward set, then the entry at position rewardId, and returns that
        // entry's Price array.
        return rewardsDictionary[league].Rewards[rewardId].Rewards;
    }
}
