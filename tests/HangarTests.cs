/*
 * Hangar tests that drive the real hangar scene. StartHangar seeds saved data for a returning
 * player past the tutorial, loads the shared controllers, builds the scene and runs half a second;
 * the tests then press UI actions and advance the engine. They cover the top bar, back navigation,
 * premium status, mission choice and start, level-up rewards, ads, the shop, the loading screen,
 * the shared camera and the currency fly animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dordevel;
using Dordevel.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HangarTests : GameTest
{
    /// <summary>A returning player, past the tutorial, in the hangar as the start leaves it.</summary>
    internal static void StartHangar(int level = 4, string name = "Tester")
    {
        StaticData.Init();
        StaticData.PlayerParams.Name = name;
        StaticData.PlayerParams.Level = level;
        StaticData.Save();
        SavePrefs.SetInt("HungarTutorial", 13);
        StaticController.Load();
        Scenes.Register();
        Scenes.BuildHungar();
        // Half a second of run time lets the hangar's startup finish before a test reads it.
        Engine.Run(0.5f);
    }

    /// <summary>
    /// Inactive objects are included, so hidden windows can be found.
    /// </summary>
    internal static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>(true);

    private static void SetPremium(TimeSpan left)
    {
        // Premium is stored as an end time in UTC ticks and only takes effect once StaticData is
        // reinitialised.
        SavePrefs.Set("StaticData_PremiumEnd", (DateTime.UtcNow + left).Ticks);
        StaticData.Init();
    }

    [Fact]
    public void TopBarShowsThePlayerAndOpensTheScreens()
    {
        PlayerInfo.Add(PlayerInfo.Param.Experience, 90);
        StartHangar();
        var bar = Find<HungarTopBar>();

        Assert.Equal("Tester", bar.PlayerName.GetComponentInChildren<NameTextField>().text);
        Assert.Equal("Lv. 4", bar.LevelText.text);
        // 90 experience at level 4 fills the bar to 0.3.
        Assert.Equal(0.3f, bar.ExpFill.fillAmount, 3);
        Assert.Equal(("private", "league_bronze"), (bar.PlayerRankIcon.sprite.name, bar.PlayerLeagueIcon.sprite.name));
        var dot = bar.PlayerName.transform.Find("Online").GetComponent<Image>();
        // The online dot stays red until a ping reports success.
        Assert.Equal(Color.red, dot.color);
        DataBasePing.OnCheck.Invoke(true);
        Assert.Equal(Color.green, dot.color);

        Assert.False(bar.BackButton.gameObject.activeSelf);
        Assert.True(bar.LeaderboardButton.gameObject.activeSelf);
        // Each screen opened from the bar shows the back button and hides the leaderboard button.
        foreach (var (open, screen) in new (Action, Type)[] { (bar.Leaderboard, typeof(LeaderboardWindow)), (bar.Shop, typeof(ShopWindow)),
                     (bar.PremiumShop, typeof(PremiumShopWindow)), (bar.PlayerInfo, typeof(PlayerInfoWindow)) })
        {
            open();
            Engine.Step();
            Assert.IsType(screen, ScreenController.GetCurrentScreen());
            Assert.True(bar.BackButton.gameObject.activeSelf && !bar.LeaderboardButton.gameObject.activeSelf);
        }
        bar.Settings();
        Assert.True(Find<SettingsWindow>().gameObject.activeSelf);
        // Four Back calls unwind to the bottom bar, and the buttons return to their hangar state.
        for (int i = 0; i < 4; i++)
            bar.Back();
        Assert.IsType<HungarBottomBar>(ScreenController.GetCurrentScreen());
        Assert.True(bar.LeaderboardButton.gameObject.activeSelf && !bar.BackButton.gameObject.activeSelf);
    }

    [Fact]
    public void EscapeRaisesBackClickAndTheTopBarGoesBack()
    {
        int raised = 0;
        Action handler = () => raised++;
        // OnBackClick is static, so the handler is removed in finally to keep it from counting in
        // later tests.
        BackTracker.OnBackClick += handler;
        try
        {
            StartHangar();
            Find<HungarTopBar>().Leaderboard();
            Engine.Step();
            Input.Press(KeyCode.Escape);
            // Two frames pass after the key press before both the raised event and the return to
            // the bottom bar are checked.
            Engine.Step();
            Engine.Step();
            Assert.Equal(1, raised);
            Assert.IsType<HungarBottomBar>(ScreenController.GetCurrentScreen());
        }
        finally
        {
            BackTracker.OnBackClick -= handler;
        }
    }

    [Fact]
    public void PremiumCountdownAndCrown()
    {
        StartHangar();
        var field = Find<HungarTopBarNameField>();
        var status = field.transform.Find("Status").GetComponent<Text>();
        // 2.2 days reads as 3 days; 0.9 hours is 54 minutes, and the time that passes before
        // Refresh leaves the text starting at 53 minutes; 3.1 hours shows hours and minutes; zero
        // shows Not active with no crown.
        foreach (var (left, text, crown) in new[] { (TimeSpan.FromDays(2.2), "Premium 3 days", true), (TimeSpan.FromHours(0.9), "Premium 53:", true),
                     (TimeSpan.FromHours(3.1), "Premium 3:0", true), (TimeSpan.Zero, "Not active", false) })
        {
            SetPremium(left);
            field.Refresh();
            Assert.StartsWith(text, status.text);
            Assert.Equal(crown, field.transform.Find("Crown").gameObject.activeSelf);
        }
    }

    [Fact]
    public void MissionCardsShowLocksPricesAndBonusesAndStartOnlyUnlocked()
    {
        SavePrefs.SetInt("LastMission", 7);
        StartHangar(level: 5);
        // Winter is registered with an empty builder so a mission can load without a real scene.
        SceneManager.Register("Winter", () => { });
        StaticData.CurrentScene = null;
        var window = Find<MissionChooseWindow>();
        window.ShowDM();
        Assert.Same(window, ScreenController.GetCurrentScreen());
        var cards = window.MissionCards.GetComponentsInChildren<MissionChooseField>();

        // Card 0 costs 5 with no bonus, card 1 shows a 1.5 bonus, card 2 is locked until level 8,
        // and card 3 is not available yet.
        Assert.Equal(("5", false), (cards[0].PriceText.text, cards[0].BonusField.activeSelf));
        Assert.Equal("X 1.5", cards[1].BonusText.text);
        Assert.Equal("Available at level 8", cards[2].BlockText.text);
        Assert.Equal("COMING SOON", cards[3].BlockText.text);
        Assert.Equal(3, StaticData.CurrentMission);
        // The selection frame starts on card 1.
        Assert.True(window.QuadWaveSelect.activeSelf);
        Assert.Same(cards[1].transform, window.QuadWaveSelect.transform.parent);

        window.ShowTeamDM();
        // Team deathmatch is not available and opens a notice instead.
        Assert.True(Find<NotAwaibleWindow>().gameObject.activeSelf);
        // Clicking a locked card loads nothing; clicking card 1 loads Winter, saves 1 as the last
        // mission and leaves fuel at 22.
        cards[2].Click();
        Assert.Null(StaticData.CurrentScene);
        cards[1].Click();
        Assert.Equal(("Winter", 1), (StaticData.CurrentScene, SavePrefs.GetInt("LastMission")));
        Assert.Equal(22, PlayerInfo.Get(PlayerInfo.Param.Fuel));

        StaticData.PlayerParams.Level = 2;
        // At level 2 the selection moves back to card 0.
        window.ShowDM();
        Assert.Same(cards[0].transform, window.QuadWaveSelect.transform.parent);
    }

    [Fact]
    public void StartMissionFollowsTheTutorialFuelAndPremium()
    {
        int loaded = 0;
        StartHangar();
        SceneManager.Register("Tutorial", () => loaded++);
        SceneManager.Register("Desert", () => loaded += 10);
        var hangar = Find<HungarController>();
        StaticData.CurrentMission = 0;

        // Mid-tutorial the Tutorial scene loads instead of the mission, and fuel stays at 30.
        SavePrefs.SetInt("HungarTutorial", 3);
        hangar.StartMission();
        Engine.Run(0.2f);
        Assert.Equal(("Tutorial", 1, 30f), (StaticData.CurrentScene, loaded, PlayerInfo.Get(PlayerInfo.Param.Fuel)));

        SavePrefs.SetInt("HungarTutorial", 13);
        // With fuel cut to 3, the fuel window opens instead of a mission.
        PlayerInfo.Add(PlayerInfo.Param.Fuel, -27);
        hangar.StartMission();
        Assert.IsType<FuelInfoWindow>(ScreenController.GetCurrentScreen());

        // With premium the mission starts behind a connecting window and costs no fuel, so fuel
        // stays at 3 and loaded reaches 11, the earlier 1 plus Desert's 10.
        SetPremium(TimeSpan.FromDays(1));
        hangar.StartMission();
        Assert.True(Find<ConnectingWindow>().gameObject.activeSelf);
        Engine.Run(0.2f);
        Assert.Equal(("Desert", 11, 3f), (StaticData.CurrentScene, loaded, PlayerInfo.Get(PlayerInfo.Param.Fuel)));
    }

    [Fact]
    public void LevelUpsGrantTheirRewardsOneWindowEach()
    {
        StaticData.Init();
        // Enough experience for two levels queues two windows, and each Hide moves to the next
        // one.
        PlayerInfo.Add(PlayerInfo.Param.Experience, Constants.ExpToLevel(5) + Constants.ExpToLevel(6));
        string printed = Printed(() => StartHangar());
        var window = Find<LevelUpWindow>();

        Assert.True(window.gameObject.activeSelf);
        // Level 5 brings the Corporal rank and 5 crystals but no money; level 6 brings 650 money
        // and no rank.
        Assert.Equal(("5", true, "Corporal", "+5"), (window.LevelText.text, window.RankObject.activeSelf, window.RankText.text, window.CrystalCount.text));
        Assert.False(window.MoneyObject.activeSelf);
        window.Hide();
        Assert.Equal(("6", false, "+650"), (window.LevelText.text, window.RankObject.activeSelf, window.MoneyCount.text));
        window.Hide();

        Assert.False(window.gameObject.activeSelf);
        // Afterwards money is 1150, crystals 10 and fuel 54, the saved level is 6, and the
        // analytics lines were printed while the hangar started.
        Assert.Equal((1150f, 10f, 54f), (PlayerInfo.Get(PlayerInfo.Param.Money), PlayerInfo.Get(PlayerInfo.Param.PremiumMoney), PlayerInfo.Get(PlayerInfo.Param.Fuel)));
        Assert.Equal(6, SavePrefs.Get("StaticData_PlayerParams", new PlayerParams()).Level);
        Assert.Contains("level_up level=5", printed);
        Assert.Contains("spawn_crystal type=level, value=5", printed);
    }

    [Fact]
    public void AdsSkipTheTutorialAndPremiumThenEveryThirdIsRewarded()
    {
        // The ad counter is static, so it is reset first and the every-third rule starts from
        // zero.
        SetStatic(typeof(HungarController), "_adCounter", 0);
        StaticData.Init();
        StaticData.PlayerParams.Level = 3;
        // No ad is shown mid-tutorial, and none is shown while premium is active.
        Assert.Equal("", Printed(HungarController.ShowAd));
        SavePrefs.SetInt("HungarTutorial", 13);
        SetPremium(TimeSpan.FromHours(1));
        Assert.Equal("", Printed(HungarController.ShowAd));
        SetPremium(TimeSpan.Zero);
        // Level is set to 3 again after SetPremium's StaticData.Init.
        StaticData.PlayerParams.Level = 3;
        string shown = Printed(() => { HungarController.ShowAd(); HungarController.ShowAd(); HungarController.ShowAd(); });
        // Without premium, three calls print two interstitials and then a rewarded video.
        Assert.Equal(new[] { "interstitial", "interstitial", "rewarded video" },
            shown.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Replace("Ads: ", "").Replace(" shown", "")));
    }

    [Fact]
    public void ShopListsThePacksOnceTheStoreIsAvailable()
    {
        StartHangar();
        Find<HungarTopBar>().Shop();
        Engine.Step();
        // The shop shows a loading text until the store becomes available after about a second.
        Assert.Contains("Loading the store...", Engine.VisibleTexts());
        Engine.Run(1.2f);
        Assert.DoesNotContain("Loading the store...", Engine.VisibleTexts());
        // The logger then lists one line per pack, with its name, price and content.
        Assert.Equal(new[] { "Purchases loaded:", "Pile of coins / $0.99 / 5000Money", "Bag of crystals / $1.99 / 50PremiumMoney",
            "Premium for a week / $4.99 / 7PremiumDays" }, Find<ShopWindowController>().Logger.text.Split(Environment.NewLine));
    }

    [Fact]
    public void LoadingScreenFollowsTheLoadAndHides()
    {
        bool built = false;
        SceneManager.Register("Test", () => built = true);
        StaticController.Load();
        StaticData.CurrentScene = "Test";
        var loading = StaticController.LoadLevel;
        loading.LoadScene();

        // The first tutor text is shown as soon as the load begins.
        Assert.Equal("Premium skips the fuel cost of every mission.", loading.TutorInfoTexts[0].text);
        Engine.Step();
        Engine.Step();
        float early = loading.loadingBar.fillAmount;
        Engine.Run(0.1f);
        // Two frames in, the bar is partly filled; after 0.1 seconds it is full and the scene
        // builder has run, but the screen stays up until SceneLoaded.
        Assert.InRange(early, 0.01f, 0.99f);
        Assert.Equal(1, loading.loadingBar.fillAmount);
        Assert.True(built && loading.gameObject.activeSelf);
        loading.SceneLoaded();
        Assert.False(loading.gameObject.activeSelf);
    }

    [Fact]
    public void StaticControllersLoadOnceAndPlaceTheCamera()
    {
        StaticController.Load();
        var loading = StaticController.LoadLevel;
        StaticController.Load();
        // A second Load keeps the existing instance.
        Assert.Same(loading, StaticController.LoadLevel);

        var anchor = new GameObject("anchor").transform;
        anchor.position = new Vector3(1, 2, 3);
        // The desert texture is used when the resource loads; otherwise a blank texture takes its
        // place.
        var lut = (Texture2D)Resources.Load("Missions/desert", typeof(Texture2D)) ?? (Texture2D)Activator.CreateInstance(typeof(Texture2D), true);
        StaticController.CameraBlur.enabled = true;
        StaticController.PlaceCamera(anchor, lut);
        // Placing the camera parents it to the anchor at the anchor's position, turns off blur and
        // applies the LUT; placing it again without a LUT clears it.
        Assert.Equal((anchor, new Vector3(1, 2, 3), false), (StaticController.Camera.transform.parent, StaticController.Camera.transform.position, StaticController.CameraBlur.enabled));
        Assert.Same(lut, StaticController.CameraColorCorrection.LutTexture);
        StaticController.PlaceCamera(anchor);
        Assert.Null(StaticController.CameraColorCorrection.LutTexture);

        StaticController.Camera.fieldOfView = 40;
        StaticController.ReturnCamera();
        // ReturnCamera puts the camera back under the controller and restores a field of view of
        // 75.
        Assert.Equal(("StaticController(Clone)", 75f), (StaticController.Camera.transform.parent.name, StaticController.Camera.fieldOfView));
    }

    [Fact]
    public void CurrencyIconsFlyToTheCounterAndHide()
    {
        bool arrived = false;
        MoneyMoveToAnimation.MoveToStatic(PlayerInfo.Param.Money, new Vector3(0, 0, 0), new Vector3(100, 50, 0), () => arrived = true);
        var icons = Find<MoneyMoveToAnimation>().Images;
        Assert.Equal("money", icons[0].sprite.name);
        Engine.Run(0.3f);
        // Midway through the 0.6 second flight the icon is between x 20 and 80; on arrival the
        // callback runs and the icon hides.
        Assert.InRange(icons[0].transform.position.x, 20, 80);
        Engine.Run(0.3f);
        Assert.True(arrived && !icons[0].gameObject.activeSelf);

        // Seeding Random fixes the explosion layout; three icons burst out, and all are hidden
        // within 10 seconds.
        UnityEngine.Random.InitState(1);
        bool exploded = false;
        MoneyMoveToAnimation.ExplosionToStatic(PlayerInfo.Param.PremiumMoney, 3, Vector3.zero, new Vector3(300, 0, 0), () => exploded = true);
        Assert.Equal(3, icons.Count(i => i.gameObject.activeSelf));
        Engine.Run(10);
        Assert.True(exploded && icons.All(i => !i.gameObject.activeSelf));

        // The auto-created animation is destroyed, and after a frame a placed instance with its
        // own icon list is used instead.
        UnityEngine.Object.Destroy(Find<MoneyMoveToAnimation>().transform.root.gameObject);
        Engine.Step();
        var placed = new GameObject("placed");
        placed.SetActive(false);
        var icon = new GameObject("icon").AddComponent<Image>();
        placed.AddComponent<MoneyMoveToAnimation>().Images = new List<Image> { icon };
        placed.SetActive(true);
        MoneyMoveToAnimation.MoveToStatic(PlayerInfo.Param.Money, Vector3.zero, Vector3.one);
        Assert.True(icon.gameObject.activeSelf);
    }
}
