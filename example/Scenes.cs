// The host's part of the scenes: what each scene the game loads holds, created and wired as the editor would.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    private const float MapHalfSize = 150;

    public static void Register()
    {
        SceneManager.Register("Hungar", BuildHungar);
        SceneManager.Register("Tutorial", BuildTutorial);
        foreach (Mission mission in MissionData.Missions)
            SceneManager.Register(mission.LevelName, () => BuildBattle(6));
    }

    private static T Create<T>(string prefab) where T : Component =>
        Object.Instantiate(Resources.Load<GameObject>(prefab)).GetComponent<T>();

    private static Transform Point(string name, float x, float z, Transform parent = null)
    {
        var point = new GameObject(name).transform;
        point.SetParent(parent);
        point.position = new Vector3(x, 0, z);
        point.LookAt(Vector3.zero);
        return point;
    }

    /// <summary>The hangar: its controller with the experience and level-up windows, the bars and the mission choice.</summary>
    public static void BuildHungar()
    {
        var controller = Create<HungarController>("Prefab/Hungar/HungarController");
        var bottomBar = Create<HungarBottomBar>("Prefab/UI/HungarBottomBar");
        var topBar = Create<HungarTopBar>("Prefab/UI/HungarTopBar");
        topBar.HungarBottomBar = bottomBar;
        Create<MissionChooseWindow>("Prefab/UI/MissionChooseWindow").HungarController = controller;
        controller.gameObject.SetActive(true);
    }

    /// <summary>A battle ground: open ground inside a square border, spawn points on a circle, the match controller, the
    /// fight screen and the world that places the duelists.</summary>
    public static WorldController BuildBattle(int spawnPoints)
    {
        var ground = new GameObject("Ground", typeof(BoxCollider));
        ground.GetComponent<BoxCollider>().size = new Vector3(2 * MapHalfSize, 1, 2 * MapHalfSize);
        ground.transform.position = new Vector3(0, -0.5f, 0);

        var navigationObject = new GameObject("Navigation");
        navigationObject.SetActive(false);
        var border = navigationObject.AddComponent<RandomNavigation>();
        border.LeftTop = Point("LeftTop", -MapHalfSize, MapHalfSize, navigationObject.transform);
        border.RightTop = Point("RightTop", MapHalfSize, MapHalfSize, navigationObject.transform);
        border.LeftBot = Point("LeftBot", -MapHalfSize, -MapHalfSize, navigationObject.transform);
        border.RightBot = Point("RightBot", MapHalfSize, -MapHalfSize, navigationObject.transform);
        border.Center = navigationObject.transform;
        var navigation = navigationObject.AddComponent<StaticNavigation>();
        navigation.Center = navigationObject.transform;
        navigationObject.SetActive(true);

        var points = new Transform[spawnPoints];
        for (int i = 0; i < spawnPoints; i++)
        {
            float angle = i * 2 * Mathf.PI / spawnPoints;
            points[i] = Point("Spawn" + i, 60 * Mathf.Sin(angle), 60 * Mathf.Cos(angle));
        }

        var world = new GameObject("World");
        world.SetActive(false);
        var controller = world.AddComponent<WorldController>();
        controller.GameController = new GameObject("GameController").AddComponent<GameController>();
        controller.FightUI = Create<FightUI>("Prefab/Game/FightUI");
        controller.Navigation = navigation;
        controller.SpawnPoints = points;
        world.AddComponent<WorldMissionController>();
        world.AddComponent<DuelRespController>().RespPoints = points;
        world.SetActive(true);
        return controller;
    }

    /// <summary>The tutorial ground: a small battle against two bots, with the arrow over the enemy to destroy, facing the
    /// camera.</summary>
    public static void BuildTutorial()
    {
        var arrow = new GameObject("TargetArrow", typeof(Billboard)).AddComponent<PolygonTutorialTargetArrow>();
        arrow.transform.localScale = Vector3.one * 0.05f;
        arrow.Image = new GameObject("Image", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        arrow.Image.transform.SetParent(arrow.transform, false);
        arrow.Image.transform.localPosition = new Vector3(0, 100, 0);
        new GameObject("PolygonTutorial").AddComponent<PolygonTutorial>().TargetArrow = arrow;
        BuildBattle(3);
    }
}
