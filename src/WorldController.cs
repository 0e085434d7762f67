using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle's world: who is aimed at by which side, the player's machine and the duelists. The scene's start
/// fills the lists after the world wakes, which empties them.
/// </summary>
public class WorldController : MonoBehaviour
{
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
        PlayerMachine = null;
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
