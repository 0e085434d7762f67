/*
 * Tests for small standalone game pieces: random bot names, country flags and their localisation
 * file, rank and level-up reward lookups, a rewarded-ad callback helper, per-frame visual
 * followers, spawn point grounding, the tutorial arrow and map-border navigation. Most tests build
 * GameObjects directly, then advance time with Engine.Step or Engine.Run so that Update and
 * coroutines execute.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FirstJobsTests : GameTest
{
    [Fact]
    public void BotNameJoinsNamesAndNumberWithoutLineBreaks()
    {
        // Names are random, so 20 draws are checked: a first word, a second word, then either two
        // digits or a number from 1910 to 2019, with no whitespace anywhere.
        for (int i = 0; i < 20; i++)
            Assert.Matches(new Regex("^(Steel|Iron|Red|Silent|Wild|Night)(Wolf|Hawk|Bear|Fox|Tiger|Rider)([0-9]{2}|19[1-9][0-9]|20[01][0-9])$"),
                NameGenerator.GetName());
    }

    [Fact]
    public void CountryFlagsByCodeLanguageAndTranslation()
    {
        // Codes are looked up in lower case; aicontrol maps to a differently named sprite, and an
        // unknown code gives null.
        Assert.Equal("us", CountryFlagsList.GetFlag("us").name);
        Assert.Equal("aiControlFlag", CountryFlagsList.GetFlag("aicontrol").name);
        Assert.Null(CountryFlagsList.GetFlag("zz"));
        var ru = CountryFlagsList.GetFlagInfo("ru");
        Assert.Equal(("Russia", "Россия"), (ru.EnName, ru.RuName));
        // Exactly four flags exist, and an unmapped system language such as Japanese falls back to
        // us.
        Assert.Equal(new[] { "de", "fr", "ru", "us" }, CountryFlagsList.GetAllFlags().Select(f => f.Name).OrderBy(n => n));
        Assert.Equal("de", CountryFlagsList.GetCountryByLang(SystemLanguage.German));
        Assert.Equal("us", CountryFlagsList.GetCountryByLang(SystemLanguage.Japanese));

        string loc = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets/Resources/CountryFlags/countries_loc.txt");
        string text = System.IO.File.ReadAllText(loc);
        try
        {
            // The localisation file is read from the build output, so the test overwrites it with
            // a two-column RU line and a three-column US line; the missing third column leaves
            // RuName null.
            System.IO.File.WriteAllText(loc, "RU\tRussia\nUS\tUnited States\tСША");
            // Resetting _initialized makes the list re-read the file on its next access; the
            // finally block restores both the file and the flag so that later tests see the real
            // data.
            SetStatic(typeof(CountryFlagsList), "_initialized", false);
            Engine.Reset();
            Assert.Equal(("Russia", null, "США"), (CountryFlagsList.GetFlagInfo("ru").EnName, CountryFlagsList.GetFlagInfo("ru").RuName, CountryFlagsList.GetFlagInfo("us").RuName));
        }
        finally
        {
            System.IO.File.WriteAllText(loc, text);
            SetStatic(typeof(CountryFlagsList), "_initialized", false);
        }
    }

    [Fact]
    public void RankForLevelAndOnlyOnThreshold()
    {
        // GetRankInfo returns the rank a level has reached, including the highest rank for any
        // level past the table, while GetRankInfoOnLevel answers only on the exact unlocking
        // level, so 5 gives corporal and 6 or 1 give null.
        Assert.Equal("rank_recruit", RankList.GetRankInfo(2).Name);
        Assert.Equal("rank_private", RankList.GetRankInfo(4).Name);
        Assert.Equal("rank_major", RankList.GetRankInfo(99).Name);
        Assert.Equal("rank_corporal", RankList.GetRankInfoOnLevel(5).Name);
        Assert.Null(RankList.GetRankInfoOnLevel(6));
        Assert.Null(RankList.GetRankInfoOnLevel(1));
    }

    [Fact]
    public void LevelUpRewardGivesMoneyOrCrystalsOnEveryFifth()
    {
        var three = LevelUpRewardsList.GetReward(3);
        var ten = LevelUpRewardsList.GetReward(10);
        // Level 3 pays 350 money and no crystals; level 10 pays 10 crystals and no money.
        Assert.Equal((350, 0), (three.Money, three.Crystals));
        Assert.Equal((0, 10), (ten.Money, ten.Crystals));
    }

    [Fact]
    public void RewardedAdCallbackRunsOnceAndWaitsForFocus()
    {
        int ok = 0, fail = 0;
        var crutch = AdsRewardCrutch.CreateAdsRewardCrutch(() => ok++, () => fail++);
        crutch.SetAdsRewardShowed(true);
        // Reporting twice before a frame still runs the success callback only once, and the helper
        // then destroys itself, which Unity's overloaded == reports as null.
        crutch.SetAdsRewardShowed(true);
        Engine.Step();
        Assert.Equal((1, 0), (ok, fail));
        Assert.True(crutch == null);

        // While the application has no focus a failure report is held; the callback fires only
        // after focus returns and a frame runs.
        Engine.SetFocus(false);
        crutch = AdsRewardCrutch.CreateAdsRewardCrutch(() => ok++, () => fail++);
        crutch.SetAdsRewardShowed(false);
        Assert.Equal(0, fail);
        Engine.SetFocus(true);
        Engine.Step();
        Assert.Equal((1, 1), (ok, fail));
        Assert.True(crutch == null);
    }

    [Fact]
    public void BillboardOffsetWheelAndShadowFollowTheirSources()
    {
        var camera = new GameObject("camera", typeof(Camera)) { tag = "MainCamera" };
        camera.transform.rotation = Quaternion.Euler(10, 30, 0);
        var billboard = new GameObject("billboard", typeof(Billboard));

        var material = (Material)Activator.CreateInstance(typeof(Material), true);
        var track = new GameObject("track");
        // The track is inactive while its fields are set, so its startup code sees the material
        // and the speed; an instance with no material disables itself.
        track.SetActive(false);
        var scroll = track.AddComponent<MaterialOffsetMove>();
        scroll.Material = material;
        scroll.MoveSpeed = new Vector2(0.1f, 0);
        track.SetActive(true);
        var noMaterial = new GameObject("idle").AddComponent<MaterialOffsetMove>();

        var wheel = new GameObject("wheel", typeof(WheelCollider));
        wheel.transform.localEulerAngles = new Vector3(0, 20, 0);
        var wheelModel = new GameObject("wheelModel").AddComponent<WheelColliderRotate>();
        wheelModel.WheelCollider = wheel.GetComponent<WheelCollider>();

        var tank = new GameObject("tank");
        tank.transform.rotation = Quaternion.Euler(20, 45, 10);
        var shadow = new GameObject("shadow", typeof(TankShadowFollower));
        shadow.transform.SetParent(tank.transform);

        // One frame drives every component at once.
        Engine.Step();

        Assert.True(Quaternion.Angle(camera.transform.rotation, billboard.transform.rotation) < 0.01f);
        Assert.Equal(0.1f, material.mainTextureOffset.x, 4);
        Assert.False(noMaterial.enabled);
        // The wheel model moves to (0, -0.3, 0), and its yaw reads 40 while the collider is turned
        // 20.
        Assert.Equal(new Vector3(0, -0.3f, 0), wheelModel.transform.position);
        Assert.Equal(40, wheelModel.transform.eulerAngles.y, 2);
        // The shadow keeps only its parent's 45 degree yaw and drops the 20 and 10 degree tilt.
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 45, 0), shadow.transform.rotation) < 0.01f);
    }

    [Fact]
    public void SpawnPointsDropOntoLayerZeroGround()
    {
        var ground = new GameObject("ground", typeof(BoxCollider));
        ground.GetComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        var roof = new GameObject("roof", typeof(BoxCollider)) { layer = 5 };
        roof.transform.position = new Vector3(0, 20, 0);
        var spawn = new GameObject("spawn").AddComponent<EnemyRespPoint>();
        spawn.Points = new System.Collections.Generic.List<Vector3> { new Vector3(0, 10, 0), new Vector3(1, -20, 1), new Vector3(500, 5, 0) };

        spawn.GroundWayPoints();

        // The 100 by 1 by 100 box at the origin has its top at y 0.5, so points above and below it
        // move to 0.5; the layer 5 roof is ignored, and the point at x 500, off the ground, is
        // left unchanged.
        Assert.Equal(new[] { new Vector3(0, 0.5f, 0), new Vector3(1, 0.5f, 1), new Vector3(500, 5, 0) }, spawn.Points);
    }

    [Fact]
    public void TutorialArrowFadesInFollowsAndHides()
    {
        var arrow = new GameObject("arrow").AddComponent<PolygonTutorialTargetArrow>();
        var image = new GameObject("image", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        image.transform.SetParent(arrow.transform);
        image.transform.localPosition = new Vector3(0, 100, 0);
        arrow.Image = image;
        var target = new GameObject("target");
        target.transform.position = new Vector3(5, 0, 5);

        arrow.Init();
        Assert.False(arrow.gameObject.activeSelf);
        // Init hides the arrow and parks the image 40 units below its 100 rest height, fully
        // transparent.
        Assert.Equal((60f, 0f), (image.transform.localPosition.y, image.color.a));

        arrow.Show(target.transform);
        Engine.Run(0.5f);
        // Half a second into the fade-in alpha is near 0.5; by 1.1 seconds the image is opaque,
        // back at y 100, and the arrow sits on the target.
        Assert.InRange(image.color.a, 0.4f, 0.6f);
        Engine.Run(0.6f);
        Assert.Equal((100f, 1f), (image.transform.localPosition.y, image.color.a));
        Assert.Equal(target.transform.position, arrow.transform.position);

        arrow.Hide();
        // Hiding takes between 0.2 and 0.4 seconds before the object deactivates.
        Engine.Run(0.2f);
        Assert.True(arrow.gameObject.activeSelf);
        Engine.Run(0.2f);
        Assert.False(arrow.gameObject.activeSelf);

        arrow.Show(target.transform);
        Engine.Run(1.1f);
        // Deactivating the target also hides the arrow within 0.4 seconds.
        target.SetActive(false);
        Engine.Run(0.4f);
        Assert.False(arrow.gameObject.activeSelf);
    }

    [Fact]
    public void RandomNavigationBorderAndPointBesideTarget()
    {
        var nav = new GameObject("nav");
        // The component is added while inactive so the corners are assigned before its startup
        // code runs.
        nav.SetActive(false);
        var navigation = nav.AddComponent<RandomNavigation>();
        navigation.LeftTop = Corner(-10, 10);
        navigation.RightTop = Corner(10, 10);
        navigation.LeftBot = Corner(-10, -10);
        navigation.RightBot = Corner(10, -10);
        navigation.Center = Corner(0, 0);
        nav.SetActive(true);

        Assert.True(RandomNavigation.CheckBorder(new Vector3(3, 0, -4)));
        foreach (var outside in new[] { new Vector3(20, 0, 0), new Vector3(-20, 0, 0), new Vector3(0, 0, 20), new Vector3(0, 0, -20) })
            Assert.False(RandomNavigation.CheckBorder(outside));

        // Asked for a point near (10, 0, 0) with arguments 2 and 3, the result lands in x 8 to 12
        // and z -3 to 3.
        var point = RandomNavigation.GetPoint(Vector3.zero, new Vector3(10, 0, 0), 2, 3);
        Assert.InRange(point.x, 8, 12);
        Assert.InRange(point.z, -3, 3);
    }
}
