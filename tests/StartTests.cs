/*
 * Starts the game from a GameLauncher object against the local server and checks what the player
 * sees. The first test expects the loading screen, then a hangar showing level, name prompt and a
 * green online marker. The second saves progress to the cloud, moves the data path to act as a new
 * device and expects the launcher to take the cloud save.
 */
using Dordevel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : ServerTest
{
    [Fact]
    public void StartShowsTheLoadingScreenThenTheHangarOnline()
    {
        Scenes.Register();
        new GameObject("GameLauncher", typeof(GameLauncher));
        Engine.Run(0.1f);
        Assert.Contains("LOADING", Engine.VisibleTexts());
        Engine.Run(3);

        var texts = Engine.VisibleTexts();
        Assert.DoesNotContain("LOADING", texts);
        Assert.Contains("Lv. 1", texts);
        Assert.Contains("Not active", texts);
        Assert.Contains("Enter your name", texts);
        Assert.True(DataBasePing.IsOnline);
        Assert.Equal(Color.green, HangarTests.Find<HungarTopBarNameField>().transform.Find("Online").GetComponent<Image>().color);
    }

    [Fact]
    public void StartOnANewDeviceTakesTheNewerCloudSave()
    {
        CheckVersion();
        StaticData.PlayerParams.Level = 3;
        PlayerInfo.Add(PlayerInfo.Param.Money, 250);
        PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.MoneyGain, 120);
        StaticData.Save();
        bool synced = false;
        SavePrefs.SaveToCloud(() => synced = true);
        RunUntil(() => synced);

        // A new data path and a cleared _initialized flag make the launcher and stats counter load
        // afresh, so level 3, money 750 and MoneyGain 120 can only come from the cloud.
        Application.persistentDataPath += "-new-device";
        SetStatic(typeof(PlayerStatsCounter), "_initialized", false);
        Scenes.Register();
        new GameObject("GameLauncher", typeof(GameLauncher));
        Engine.Run(3);
        Assert.Contains("Lv. 3", Engine.VisibleTexts());
        Assert.Equal((750f, 120f), (PlayerInfo.Get(PlayerInfo.Param.Money), PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.MoneyGain)));
    }
}
