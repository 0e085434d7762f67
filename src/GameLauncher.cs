using Dordevel;
using UnityEngine;

/// <summary>
/// The first scene's object: brings up the persistent controllers, checks the client's version with the
/// server, takes a newer cloud save before the hangar reads the kept data, then loads the hangar.
/// </summary>
public class GameLauncher : MonoBehaviour
{
    private void Start()
    {
        StaticController.Load();
        DataBaseManager.InitDataBase(() => DataBaseManager.CheckVersion(() => SavePrefs.SaveToCloud(LoadHungar)));
    }

    private static void LoadHungar()
    {
        StaticData.CurrentScene = "Hungar";
        StaticController.LoadLevel.LoadScene();
    }
}
