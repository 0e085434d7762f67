/*
 * Runs a mission from setup to end. Init takes the mission and respawn controllers from the
 * WorldController, flags mission targets and starts music. Start then calls StartLevel, hides the
 * loading screen and may show a tutorial message. The static ObjectDestroyed is the hub for kills:
 * it updates stats, deathmatch scores, medals, respawns and rewards, but only while isGame is
 * true. The static instance is set in Init and cleared in OnDestroy, so static entry points depend
 * on Init having run. GameStatsCounter tallies per-battle numbers and credits currency gains to
 * PlayerInfo as they arrive.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Dordevel;

public class GameController : MonoBehaviour {

	/// <summary>
	/// Assigned in Init and cleared in OnDestroy; static handlers reach the scene's controllers
	/// through it.
	/// </summary>
	public static GameController instance;      
	/// <summary>
	/// Replaced by a fresh counter in Init and again in StartLevel, so each level starts from
	/// zeros.
	/// </summary>
	public static GameStatsCounter GameStatsCounter = null;

	public WorldController WorldController;
	public WorldMissionController WorldMissionController;
	public DuelRespController DuelResp;

	/// <summary>
	/// True only from the end of StartLevel until GameOver, GameWon or OnDestroy.
	/// </summary>
	public static bool isGame { get; private set; }

	
	/// <summary>
	/// The mission and respawn controllers are looked up on the WorldController's own GameObject;
	/// when the mission controller is absent, target flagging is skipped.
	/// </summary>
	public void Init(WorldController worldController) 
	{

		WorldController = worldController;
		WorldMissionController = WorldController.GetComponent<WorldMissionController>();
		DuelResp = WorldController.GetComponent<DuelRespController>();

		GameStatsCounter = new GameStatsCounter();

		if (WorldMissionController != null)
		{
			WorldMissionController.Init();

			for (int i = 0; i < WorldMissionController.Targets.Length; i++) 
			{
				for (int j = 0; j < WorldMissionController.Targets[i].Target.Length; j++) 
				{
					WorldMissionController.Targets[i].Target[j].isTarget = true;
				}
			}

			for (int i = 0; i < WorldMissionController.SecondaryTargets.Length; i++) 
			{
				for (int j = 0; j < WorldMissionController.SecondaryTargets[i].Target.Length; j++) 
				{
					WorldMissionController.SecondaryTargets[i].Target[j].isTarget = true;
				}
			}
		}

		instance = this;
		isGame = false;
		string missionMusic = MissionData.Missions[StaticData.CurrentMission].MusicName;
		// Uses a default track when the mission names none.
		if (string.IsNullOrEmpty(missionMusic)) missionMusic = "fight_music";
		SoundManager.PlayMusic(missionMusic);
	}

	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine, which lets the loading screen stay up for
	/// half a second of scaled time after the level starts.
	/// </summary>
	private IEnumerator Start() 
	{
		//СТАРТ УРОВНЯ
        StartLevel();
		Time.timeScale = 1f;
		yield return new WaitForSeconds(0.5f);
		StaticController.LoadLevel.SceneLoaded();
		yield return null;

		Debug.Log("HungarTutorial: " + SavePrefs.GetInt("HungarTutorial", 0));
		// Only after the hangar tutorial pref reaches 11 and outside the polygon tutorial; the
		// message pauses the game while shown and resumes it on hide.
		if (!PolygonTutorial.isActive && SavePrefs.GetInt("HungarTutorial", 0) == 11)
		{
			FightUI.MissionMessage.OnShow = () => {Time.timeScale = 0;};
			FightUI.MissionMessage.Show(Localizator.s("PilygonTutorial_message8"), string.Empty);
			FightUI.MissionMessage.OnHide = () => {Time.timeScale = 1;};
			FirstBattleTracker.StartTracker();
		}

		DeviceReproter.GetInstance().RecordFramerate(10f, 5f);
	}

	public void StartLevel() 
	{
		Time.timeScale = 1;

		GameStatsCounter = new GameStatsCounter();

		
		if (MissionData.Missions[StaticData.CurrentMission].Type == Mission.MissionType.Deathmatch)
		{
			if (!PolygonTutorial.isActive)
			{
				// Deathmatch starts are counted only outside the tutorial, and the analytics event
				// below reports that running count.
				PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.DeathMatchStart);
			}
			
			Amplitude.Instance.logEvent("battle_start", 
				new Dictionary<string, object> { 
					{"count", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart)},
					{"level", StaticData.PlayerParams.Level},
					{"coins", PlayerInfo.Get(PlayerInfo.Param.Money)},
					{"crystals", PlayerInfo.Get(PlayerInfo.Param.PremiumMoney)},
					{"name", StaticData.PlayerParams.Name},
					{"mapname", MissionData.Missions[StaticData.CurrentMission].Name},
					{"country", StaticData.PlayerParams.Region}
				});
		}
		
		for (int i = 0; i < WorldController.TankDuelistMapActiveList.Count; i++)
		{
			// Every duelist becomes a target before the world starts the level.
			WorldController.TankDuelistMapActiveList[i].isTarget = true;
		}

		WorldController.StartLevel();
		isGame = true;
		
	}



	/// <summary>
	/// Only deathmatch missions show a result screen; for other types this just stops the game and
	/// the tracker.
	/// </summary>
	public void GameOver(string message = "") 
	{
		isGame = false;
		FirstBattleTracker.StopTracker();
		switch (MissionData.Missions[StaticData.CurrentMission].Type)
		{
			case Mission.MissionType.Deathmatch:
				DeathmatchStatistics.ShowResult();
				break;
		}
	}

	/// <summary>
	/// Ends the game without showing any result.
	/// </summary>
	public void GameWon() 
	{
		isGame = false;
		
	}
	
	

	/// <summary>
	/// Ignored once the game is over. Tutorial kills are forwarded first, and a player death in the
	/// tutorial reloads the current scene. Deathmatch scoring then runs, followed by reward and
	/// kill tallies for any non-friendly object.
	/// </summary>
	public static void ObjectDestroyed(DestroybleObject destroyedObject, DestroybleObject sender = null, Weapon.WeaponType weaponType = Weapon.WeaponType.None, bool sniperShot = false) 
	{
		if (!isGame) return;

		if (PolygonTutorial.isActive)
		{
			PolygonTutorial.instantiate.OnTargetDestroy(destroyedObject);
			
			if (destroyedObject.Type == DestroybleObject.ObjectType.CurrentPlayer)
			{
				StaticController.LoadLevel.LoadScene();
			}
		}
		PlayerStatsCounter.DestroyObject(destroyedObject, sender, weaponType);

		switch (MissionData.Missions[StaticData.CurrentMission].Type)
		{
			case Mission.MissionType.Deathmatch:

				// victim and killer are null when the objects are not MapActiveObject; the battle
				// log and medal counter are still called with them.
				MapActiveObject victim = destroyedObject as MapActiveObject;
				if (victim != null)
				{
					DeathmatchStatistics.AddValue(victim, DeathmatchStatistics.StatParamType.Death, 1);

					if (victim == WorldController.PlayerMachine)
					{
						Timer.StartTimer(2f, DeathmatchStatistics.ShowRestore);
						GameStatsCounter.Add(GameStatsCounter.StatType.Deaths, 1);
					}
				}

				MapActiveObject killer = sender as MapActiveObject;
				if (killer != null)
				{
					DeathmatchStatistics.AddValue(killer, DeathmatchStatistics.StatParamType.Kill, 1);

					if (killer == WorldController.PlayerMachine)
					{
						PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.DeathMatchKill);

						GameStatsCounter.Add(GameStatsCounter.StatType.DuelTanksDestroyed, 1);

						// Ram and sniper bonuses can stack: a ram kill flagged as a sniper shot
						// adds 15 + 5 = 20 score.
						if (weaponType == Weapon.WeaponType.Ram)
						{
							FightMedals.Show(FightMedals.MedalType.RamKill, 15f.ToString("F0"));
							DeathmatchStatistics.AddValue(killer, DeathmatchStatistics.StatParamType.Score, 15);
						}

						if (sniperShot)
						{
							FightMedals.Show(FightMedals.MedalType.SniperKill, 5f.ToString("F0"));
							DeathmatchStatistics.AddValue(killer, DeathmatchStatistics.StatParamType.Score, 5);
						}
					}
				}

				FightUI.BattleLog.Show(sender, FightUI.BattleLog.IconType.Kill, victim);

				FightMedalsCounter.AddKill(killer, victim);

				if (!PolygonTutorial.isActive)
				{
					if (victim == WorldController.PlayerMachine)
					{
						// Everyone respawns after 11 seconds; only the player's respawn hides the
						// statistics and drives the countdown text.
						const float respTimer = 11f;
						instance.DuelResp.Resp(destroyedObject, respTimer, DeathmatchStatistics.HideStatic);
						Timer.StartTimer(respTimer, null, false, DeathmatchStatistics.SetTimerText);
					}
					else
					{
						instance.DuelResp.Resp(destroyedObject, 11f);
					}
				}
				break;
		}

		// Applies in every mission type, deathmatch included: rewards are paid and the object type
		// is counted.
		if (destroyedObject.faction != DestroybleObject.Faction.Friend) 
		{
			if (destroyedObject.Reward != null)	
				for (int i = 0; i < destroyedObject.Reward.Length; i++) 
				{
					GameStatsCounter.Add(destroyedObject.Reward[i]);
				}
			switch (destroyedObject.Type)
			{
				case DestroybleObject.ObjectType.Vechicle:
					GameStatsCounter.Add(GameStatsCounter.StatType.VechiclesDestroyed, 1);
					break;
				case DestroybleObject.ObjectType.Building:
					GameStatsCounter.Add(GameStatsCounter.StatType.BuildingsDestroyed, 1);
					break;
				case DestroybleObject.ObjectType.Tree:
					GameStatsCounter.Add(GameStatsCounter.StatType.TreeDestroyed, 1);
					break;
			}
		}
	}

	/// <summary>
	/// A player death ends the game at once. Otherwise CheckWon runs before the VIP check, so a win
	/// stops isGame and skips that check. Secondary destroy goals are paid once, because Completed
	/// is set before the rewards are added.
	/// </summary>
	private void CheckTargets(DestroybleObject destroyedObject) // проверяем уничтожен ли объект, все ли цели выполнены 
	{
		
		if (destroyedObject.Type == DestroybleObject.ObjectType.CurrentPlayer)
		{
			if (isGame) GameOver(Localizator.s("YouDead"));
			return;
		}

		if (isGame) CheckWon();

		if (isGame)
		{
			var saveTargets = WorldMissionController.Targets.Where(x => x.TargetAction == WorldMissionController.MissionTarget.ActionType.Save);
			
			// Any Save goal with even one inactive member loses the mission.
			var endGame = saveTargets.Any(x => x.Target.Any(t => !t.isActive));
			if (endGame) GameOver(Localizator.s("VIPDead"));
		}

	    for (int i = 0; i < WorldMissionController.SecondaryTargets.Length; i++)
	    {
	        if (!WorldMissionController.SecondaryTargets[i].Completed)
	        {
	            if (WorldMissionController.SecondaryTargets[i].TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy)
	            {
	                var targetCount = WorldMissionController.SecondaryTargets[i].Target.Count(x => x.isActive);
	                if (targetCount == 0)
	                {
	                    WorldMissionController.SecondaryTargets[i].Completed = true;
	                        for (int j = 0; j < WorldMissionController.SecondaryTargets[i].Rewards.Length; j++)
	                        {
	                            GameStatsCounter.Add(WorldMissionController.SecondaryTargets[i].Rewards[j]);   
	                        }
	                }
	            }
	        }
	    }
	}

	public static void ObjectInWaypoint(DestroybleObject destroyedObject, Collider waypoint, bool enter) 
	{
		// The trigger is looked up by the first entry whose Target and zone match.
		if (!isGame || instance == null || instance.WorldMissionController == null) return;

		// Only the first matching trigger is checked, even if several entries share the same
		// target and zone.
		var trigger = instance.WorldMissionController.MissionTriggers.FirstOrDefault(x => x.Target == destroyedObject && x.Trigger == waypoint);
		if (trigger != null)
		{
			instance.CheckTrigger(trigger, destroyedObject, waypoint, enter);
		}
	}

	/// <summary>
	/// Destroy-before triggers lose the mission when the target crosses the zone edge; Save-until
	/// triggers mark themselves complete and re-check victory. Complete is not checked first, so a
	/// repeated crossing fires again.
	/// </summary>
	private void CheckTrigger(WorldMissionController.MissionTriggerEvent trigger, DestroybleObject destroyedObject, Collider waypoint, bool enter) 
	{
		switch (trigger.Type)
		{
			case WorldMissionController.MissionTriggerEvent.TriggerType.DestroyBeforeEnter:
				if (enter)
				{
					trigger.Complete = true;
					GameOver(Localizator.s("TargetEscaped"));
				}
				break;
			case WorldMissionController.MissionTriggerEvent.TriggerType.DestroyBeforeExit:
				if (!enter)
				{
					trigger.Complete = true;
					GameOver(Localizator.s("TargetEscaped"));
				}
				break;
			case WorldMissionController.MissionTriggerEvent.TriggerType.SaveUntillEnter:
				if (enter)
				{
					trigger.Complete = true;
					CheckWon();
				}
				break;
			case WorldMissionController.MissionTriggerEvent.TriggerType.SaveUntilExit:
				if (!enter)
				{
					trigger.Complete = true;
					CheckWon();
				}
				break;
		}
	}

	private void CheckWon() // проверяем выполнены ли все задачи
	{
		// Victory needs no Destroy goal with an active member, and every Save-until trigger
		// complete. For example, two Destroy goals where one still has an active tank return
		// early.
		var targetsCount = WorldMissionController.Targets.Count(x => x.TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy);
		
		if (targetsCount > 0)
		{
			var targetCount = WorldMissionController.Targets.Count(x => x.TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy && x.Target.Any(t=> t.isActive));
			if (targetCount != 0) return;
		}

		for (int i = 0; i < WorldMissionController.MissionTriggers.Length; i++)
		{
			if (WorldMissionController.MissionTriggers[i].Type == WorldMissionController.MissionTriggerEvent.TriggerType.SaveUntilExit ||
			    WorldMissionController.MissionTriggers[i].Type == WorldMissionController.MissionTriggerEvent.TriggerType.SaveUntillEnter)
			{
				if (!WorldMissionController.MissionTriggers[i].Complete)
					return;
			}
		}

		GameWon();
	}

	/// <summary>
	/// Clears the static state so a later scene starts without a stale instance, stops timers and
	/// tweens, and pushes a cloud save.
	/// </summary>
	private void OnDestroy() 
	{
		isGame = false;
		instance = null;
		Timer.StopAll();
		DOTween.KillAll();
		SavePrefs.SaveToCloud(null, false);
	}

	private void OnApplicationQuit()
	{
		StaticData.Save();
	}

	public void Hungar() 
	{
	    // Leaving mission ID 1 resets the WinterLevelDone pref to 0.
	    if (MissionData.Missions[StaticData.CurrentMission].ID == 1)
	        PlayerPrefs.SetInt("WinterLevelDone", 0);
        StaticData.CurrentScene = "Hungar";
		StaticController.LoadLevel.LoadScene();
		Timer.StopAll();
		DOTween.KillAll();
	}
}

/// <summary>
/// Per-battle tally keyed by StatType. The constructor casts indexes 0..n-1 to StatType, which
/// matches every value because the enum has no explicit numbers, so GetStats never misses a key.
/// </summary>
public class GameStatsCounter
{
	public GameStatsCounter()
	{
		_stats = new Dictionary<StatType, float>();
		for (int i = 0; i < System.Enum.GetValues(typeof(StatType)).Length; i++)
		{
			_stats.Add((StatType) i, 0f);
		}
	}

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
	private Dictionary<StatType, float> _stats;

	public float GetStats(StatType type) 
	{
		return _stats[type];
	}
	public Dictionary<StatType, float> GetAllStats() 
	{
		// Returns the live dictionary, not a copy, so changes made by callers alter the tally.
		return _stats;
	}

	/// <summary>
	/// Money and premium money also go to lifetime player stats, and experience and fuel are
	/// credited to PlayerInfo; all other types are only tallied here.
	/// </summary>
	public void Add(StatType type, float value) 
	{
		_stats[type] += value;
		switch (type)
		{
			case StatType.MoneyGain:
				PlayerInfo.Add(PlayerInfo.Param.Money, value);
				PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.MoneyGain, value);
				break;
			case StatType.PremiunMoneyGain:
				PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, value);
				PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.PremiumMoneyGain, value);
				break;
			case StatType.ExperienceGain:
				PlayerInfo.Add(PlayerInfo.Param.Experience, value);
				break;
			case StatType.FuelGain:
				PlayerInfo.Add(PlayerInfo.Param.Fuel, value);
				break;
		}
	}

	/// <summary>
	/// Fuel rewards are ignored here.
	/// </summary>
	public void Add(Price reward)
	{
		// Each reward passes through Add(StatType, float), so it is both tallied and credited.
		switch (reward.Type)
		{
			case PlayerInfo.Param.Money:
				Add(StatType.MoneyGain, reward.Value);
				break;
			case PlayerInfo.Param.PremiumMoney:
				Add(StatType.PremiunMoneyGain, reward.Value);
				break;
			case PlayerInfo.Param.Experience:
				Add(StatType.ExperienceGain, reward.Value);
				break;
		}
	}
}
