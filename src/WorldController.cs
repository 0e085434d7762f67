using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle's world: who is aimed at by which side, the player's machine and the duelists. On waking it places
/// the player's tank and the bots at the spawn points, as many bots as the mission asks and the points allow,
/// then starts the match.
/// </summary>
public class WorldController : MonoBehaviour
{
    public GameController GameController;
    public FightUI FightUI;
    public StaticNavigation Navigation;
    public Transform[] SpawnPoints;

    public static FightUI FightUi;

    /// <summary>
    /// What the player's side aims at.
    /// </summary>
    public static List<MapActiveObject> PlayerTargets = new List<MapActiveObject>();

    /// <summary>
    /// What the enemy side aims at.
    /// </summary>
    public static List<MapActiveObject> EnemyTargets = new List<MapActiveObject>();

    public static List<MapActiveObject> TankDuelistMapActiveList = new List<MapActiveObject>();
    public static MapActiveObject PlayerMachine;

    private void Awake()
    {
        PlayerTargets = new List<MapActiveObject>();
        EnemyTargets = new List<MapActiveObject>();
        TankDuelistMapActiveList = new List<MapActiveObject>();
        FightUi = FightUI;

        PlayerParams player = StaticData.PlayerParams;
        PlayerMachine = Place(player.TankID, 0);
        PlayerMachine.Type = DestroybleObject.ObjectType.CurrentPlayer;
        PlayerMachine.faction = DestroybleObject.Faction.Friend;
        ((TankController)PlayerMachine).Name = player.Name;
        ((TankController)PlayerMachine).Init(player, StaticData.Technologies[player.TankID], FightUI.GetMove, false, 1, 1);
        EnemyTargets.Add(PlayerMachine);

        int count = Mathf.Min((int)(MissionData.Missions[StaticData.CurrentMission].Value - 1) * 2, SpawnPoints.Length - 1);
        float[] difficulty = BotDifficulty.GetDifficulty(count);
        int match = (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart);
        for (int i = 0; i < count; i++)
        {
            DataBaseManager.PlayerSnapshot known = i < DataBaseManager.BotsParams.Count ? DataBaseManager.BotsParams[i] : null;
            PlayerParams bot = known != null ? known.PlayerParams
                : new PlayerParams { Name = NameGenerator.GetName(), Level = player.Level, Region = "aicontrol", TankID = Random.Range(0, 3) };
            TankController tank = Place(bot.TankID, i + 1);
            tank.faction = DestroybleObject.Faction.Enemy;
            TankDuelist duelist = tank.gameObject.AddComponent<TankDuelist>();
            BotStrenght strenght = BotDifficulty.GetBotStrenght(match, i);
            duelist.BotBehaviorType = strenght != null ? strenght.BehaviorType : BotStrenght.BotBehaviorType.Normal;
            duelist.Init(bot, known != null && known.Technologies != null ? known.Technologies : new int[4], difficulty[i], Navigation, known != null);
            PlayerTargets.Add(tank);
            EnemyTargets.Add(tank);
        }

        GameController.Init(this);
        DeathmatchStatistics.Init(TankDuelistMapActiveList.ToArray(), GameController);
    }

    private TankController Place(int tankID, int point)
    {
        TankController tank = Instantiate(TankParamsList.GetTank(tankID).Prefab, SpawnPoints[point].position, SpawnPoints[point].rotation)
            .GetComponent<TankController>();
        TankDuelistMapActiveList.Add(tank);
        return tank;
    }

    /// <summary>
    /// Every bot among the duelists starts its round.
    /// </summary>
    public void StartLevel()
    {
        foreach (MapActiveObject duelist in TankDuelistMapActiveList)
        {
            TankDuelist bot = duelist.GetComponent<TankDuelist>();
            if (bot != null)
                bot.ReInit();
        }
    }
}
