using Dordevel;
using UnityEngine;

/// <summary>
/// The new player's way through the game, kept under SavePrefs "HungarTutorial": below 5 the
/// tutorial scene is played, 5 and 10 lead on to the next part, 11 is the first real battle, and
/// the return from it ends the tutorial at 13.
/// </summary>
public class HungarTutorial : MonoBehaviour
{
    private const int Finished = 13;

    public static HungarTutorial instantiate;

    public static bool isActive
    {
        get { return SavePrefs.GetInt("HungarTutorial", 0) < Finished; }
    }

    public int Step
    {
        get { return SavePrefs.GetInt("HungarTutorial", 0); }
        set { SavePrefs.SetInt("HungarTutorial", value); }
    }

    public void Init()
    {
        instantiate = this;
    }

    public void CheckActiveOnLevelUp()
    {
        if (Step >= 11 && Step < Finished)
            Step = Finished;
    }
}
