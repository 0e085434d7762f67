/*
 * Runs the main menu scene. Awake sets the static instance, initializes StaticData, shows the
 * current tank, checks deliveries and starts the menu music. Start first shows the update and news
 * windows, yields one frame, then starts the tutorial, opens the top bar and experience window,
 * asks for a name if none is stored, and requests the player's league from the server. The two
 * StartMission overloads either send the player into the tutorial scene or into a mission; the
 * parameterless one also charges fuel and requests bot parameters first. ShowAd picks the ad type
 * from a static counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;
using Random = UnityEngine.Random;
using Button = UnityEngine.UI.Button;

public class HungarController : MonoBehaviour
{
    /// <summary>
    /// Static, so it keeps its value across menu reloads; Start seeds it with the synchronized time
    /// only while it still holds the default value.
    /// </summary>
    [HideInInspector]
    public static DateTime LastAdShow;

    public ExperienceWindow ExperienceWindow;

    public HungarTutorial HungarTutorial;

    public TankShopWindow TankShopWindow;

    /// <summary>
    /// Set in Awake and cleared both in StartMission, before the mission loads, and in OnDestroy.
    /// </summary>
    private static HungarController instance;
    
    /// <summary>
    /// Counts ShowAd calls that got past the tutorial and premium checks; it is static, so the
    /// count carries across menu visits within one run.
    /// </summary>
    private static int _adCounter = 0;

    private void Awake()
    {
        instance = this;
        StaticData.Init();
        TankShopWindow.ShowCurrentTank();
        TechnoWindow.CheckDelivery();
        SoundManager.PlayMusic("menu_music");
    }

    /// <summary>
    /// Runs as a coroutine, so both windows above the yield are shown on the first frame and the
    /// rest of the setup runs on the next frame.
    /// </summary>
    private IEnumerator Start()
    {
        if (DataBasePing.NewVersionAvaible)
        {
            UpdateAvaible.ShowStatic(false);
        }
        
        NewInUpdateWindow.Show();

        yield return null;

        Time.timeScale = 1;
        HungarTutorial.Init();
        
        if (RootChecker.IsRootedDevice())
        {
            PopupWindow.Show(Localizator.s("root_warning"), Localizator.s("root_warning_message"));
        }

        // The static time is seeded only once, so returning to the menu later does not reset it.
        if (LastAdShow == default)
        {
            LastAdShow = SynchronizedTime.Time;
        }
        
        StaticController.LoadLevel.SceneLoaded();

        DOVirtual.DelayedCall(0.1f, () =>
        {
            PlayerPrefs.SetInt("FirstLaunchGraphic_fail", 0);
        });
        
        ScreenController.Show<HungarTopBar>();
        // The hide callback is attached before Init, so the tutorial level-up check is already in
        // place the first time the window hides.
        ExperienceWindow.OnHide = HungarTutorial.CheckActiveOnLevelUp;
        ExperienceWindow.Init();
        
        if (string.IsNullOrEmpty(StaticData.PlayerParams.Name))
        {
            ScreenController.Show<PlayerNameWindow>();
            Amplitude.Instance.logEvent("name_window_open", new Dictionary<string, object>()
            {
                {"from", "tutor"},
            });
        }
        
        DataBaseManager.SendPlayerInfo();
        DataBaseManager.GetMyLeague(OnLeagueGet);
    }

    /// <summary>
    /// Reads only the first row of data. The two leagues are compared by their LeagueInfo.ID rather
    /// than by the raw level numbers. For example, a server league whose ID is above the local one
    /// opens the unlock window, and a lower ID opens the demotion window. Either way, the server
    /// value then overwrites the local league.
    /// </summary>
    private static void OnLeagueGet(string[] columns, List<string[]> data)
    {
        DataBaseManager.LeagueAndReward receivedLeagueData = new DataBaseManager.LeagueAndReward(columns, data[0]);
        int localLeagueLevel = StaticData.PlayerParams.League;

        if (receivedLeagueData.League != localLeagueLevel)
        {
            LeagueInfo localLeague = LeagueList.GetLeague(localLeagueLevel);
            LeagueInfo receivedLeague = LeagueList.GetLeague(receivedLeagueData.League);

            if (localLeague.ID < receivedLeague.ID)
            {
                UnlockedNewLeagueWindow.Show(receivedLeague);
            }
            else
            {
                DownToOldLeagueWindow.Show(receivedLeague);
            }

            StaticData.PlayerParams.League = receivedLeagueData.League;
        }
    }

    /// <summary>
    /// During the tutorial, steps below 5 and step 5 load the tutorial scene on the first
    /// Deathmatch mission without charging fuel, and step 5 also advances the tutorial to step 6.
    /// Step 10 advances to 11 and then falls through to the normal mission start.
    /// </summary>
    public void StartMission()
    {
        if (HungarTutorial.isActive)
        {
            if (HungarTutorial.Step < 5)
            {
                StaticData.CurrentScene = "Tutorial";
                StaticData.CurrentMission = MissionData.Missions.First(x => x.Type == Mission.MissionType.Deathmatch).ID;
                StaticController.LoadLevel.LoadScene();
                return;
            }
            
            if (HungarTutorial.Step == 5)
            {
                HungarTutorial.Step = 6;
                StaticData.CurrentScene = "Tutorial";
                StaticData.CurrentMission = MissionData.Missions.First(x => x.Type == Mission.MissionType.Deathmatch).ID;
                StaticController.LoadLevel.LoadScene();
                return;
            }

            if (HungarTutorial.Step == 10)
            {
                HungarTutorial.Step = 11;
            }
        }

        if (!StaticData.IsPremium)
        {
            if (PlayerInfo.Check(PlayerInfo.Param.Fuel, MissionData.Missions[StaticData.CurrentMission].FuelCost))
            {
                PlayerInfo.Add(PlayerInfo.Param.Fuel, -MissionData.Missions[StaticData.CurrentMission].FuelCost);
                Amplitude.Instance.logEvent("spend_fuel", new Dictionary<string, object>
                {
                    {"type", MissionData.Missions[StaticData.CurrentMission].Type.ToString()},
                    {"value", MissionData.Missions[StaticData.CurrentMission].FuelCost},
                    {"remain", PlayerInfo.Get(PlayerInfo.Param.Fuel)},
                });
            }
            else
            {
                // While the tutorial is active, a fuel shortfall is ignored and the mission starts
                // without charging fuel.
                if (!HungarTutorial.isActive)
                {
                    ScreenController.Show<FuelInfoWindow>();
                    Amplitude.Instance.logEvent("fuel_not_enough", new Dictionary<string, object>
                    {
                        {"remain", PlayerInfo.Get(PlayerInfo.Param.Fuel)}
                    });
                    return;
                }
            }
        }

        StaticData.CurrentScene = MissionData.Missions[StaticData.CurrentMission].LevelName;
        ConnectingWindow.Show(Localizator.s("connecting").ToUpper());
        DataBaseManager.SendPlayerInfo();
        // The scene load waits for the server callback: LoadScene is passed as the completion
        // handler of GetBotsParams.
        instance = null;
        // The cast truncates Value - 1 before the doubling, so a Value of 3 gives 4 and a Value of
        // 1 gives 0.
        DataBaseManager.GetBotsParams(StaticData.PlayerParams.Level,
            (int) (MissionData.Missions[StaticData.CurrentMission].Value - 1) * 2,
            StaticController.LoadLevel.LoadScene);
    }
    
    /// <summary>
    /// Uses the same tutorial routing as the other overload, but it leaves CurrentMission unchanged
    /// for the tutorial scene. It charges no fuel and fetches no bot parameters, so it loads the
    /// chosen mission straight after logging map_select.
    /// </summary>
    public void StartMission(int mission)
    {
        if (HungarTutorial.isActive)
        {
            if (HungarTutorial.Step < 5)
            {
                StaticData.CurrentScene = "Tutorial";
                StaticController.LoadLevel.LoadScene();
                return;
            }
            
            if (HungarTutorial.Step == 5)
            {
                HungarTutorial.Step = 6;
                StaticData.CurrentScene = "Tutorial";
                StaticController.LoadLevel.LoadScene();
                return;
            }
            
            if (HungarTutorial.Step == 10)
            {
                HungarTutorial.Step = 11;
            }
        }
        
        StaticData.CurrentMission = mission;
        StaticData.CurrentScene = MissionData.Missions[StaticData.CurrentMission].LevelName;
        Amplitude.Instance.logEvent("map_select", new Dictionary<string, object>
        {
            {"id", StaticData.CurrentMission}
        });
        StaticController.LoadLevel.LoadScene();
    }

    public void Settings()
    {
        SettingsWindow.Show();
    }

    private void OnApplicationQuit()
    {
        StaticData.Save();
    }

    public void SendAnalitics(string eventName)
    {
        Amplitude.Instance.logEvent(eventName);
    }

    /// <summary>
    /// Shows nothing until the saved tutorial progress reaches 13, or for premium players. With
    /// counter values 0, 1, 2, 3, 4, 5 at level 3 or higher, the ads go interstitial, interstitial,
    /// rewarded, interstitial, interstitial, rewarded. At level 2 or lower every ad is an
    /// interstitial, yet the counter still advances.
    /// </summary>
    public static void ShowAd()
    {
        if (SavePrefs.GetInt("HungarTutorial", 0) < 13 || StaticData.IsPremium)
        {
            return;
        }
        
        if (StaticData.PlayerParams.Level > 2 && _adCounter % 3 == 2)
        {
            DordevelLocator.getPlugin().ShowRewardedVideoAd();
        }
        else
        {
            DordevelLocator.getPlugin().ShowInterstitial();
        }
        LastAdShow = SynchronizedTime.Time;
        _adCounter++;
    }
    
    /// <summary>
    /// Leaving the scene stops every timer and pushes the saved prefs to the cloud.
    /// </summary>
    private void OnDestroy()
    {
        instance = null;
        Timer.StopAll();
        SavePrefs.SaveToCloud();
    }

    public void DebugSendToServerOne()
    {
    }

    public void DebugSendToServerTwo()
    {
    }

    public void DebugSendToServerThree()
    {
    }
}
