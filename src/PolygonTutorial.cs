using System.Linq;
using Dordevel;
using UnityEngine;

/// <summary>
/// The tutorial ground, where destroyed tanks do not come back: once every enemy is destroyed the tutorial moves on
/// (to 5 after the first visit, to 10 after the second) and the hangar loads. Until then the arrow points at a live enemy.
/// </summary>
public class PolygonTutorial : MonoBehaviour
{
    public static PolygonTutorial instantiate;

    public PolygonTutorialTargetArrow TargetArrow;

    public static bool isActive
    {
        get { return instantiate != null; }
    }

    private void Awake()
    {
        instantiate = this;
    }

    private void Start()
    {
        TargetArrow.Init();
        TargetArrow.Show(WorldController.PlayerTargets.First(t => t.isActive).transform);
    }

    private void OnDestroy()
    {
        instantiate = null;
    }

    public void OnTargetDestroy(DestroybleObject target)
    {
        MapActiveObject next = WorldController.PlayerTargets.FirstOrDefault(t => t.isActive);
        if (next != null)
        {
            TargetArrow.Show(next.transform);
            return;
        }
        SavePrefs.SetInt("HungarTutorial", SavePrefs.GetInt("HungarTutorial", 0) < 5 ? 5 : 10);
        StaticData.CurrentScene = "Hungar";
        StaticController.LoadLevel.LoadScene();
    }
}
