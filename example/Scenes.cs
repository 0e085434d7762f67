// The host's part of the scenes: what each scene the game loads holds, created and wired as the editor would.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    public static void Register()
    {
        SceneManager.Register("Hungar", BuildHungar);
    }

    private static T Create<T>(string prefab) where T : Component =>
        Object.Instantiate(Resources.Load<GameObject>(prefab)).GetComponent<T>();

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
}
