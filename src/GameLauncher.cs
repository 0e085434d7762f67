using UnityEngine;

/// <summary>
/// The first scene's object: brings up the persistent controllers, checks the client's version with the
/// server, then loads the hangar.
/// </summary>
public class GameLauncher : MonoBehaviour
{
    private void Start()
    {
        StaticController.Load();
        DataBaseManager.InitDataBase(() => DataBaseManager.CheckVersion(LoadHungar));
    }

    private static void LoadHungar()
    {
        StaticData.CurrentScene = "Hungar";
        StaticController.LoadLevel.LoadScene();
    }
}
