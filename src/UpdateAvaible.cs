using UnityEngine;

/// <summary>
/// Says a new version is out; a forced one has no close button, so the game cannot go on.
/// </summary>
public class UpdateAvaible : MonoBehaviour
{
    public GameObject CloseButton;

    private static UpdateAvaible instance;

    public static void ShowStatic(bool forced)
    {
        if (instance == null)
            instance = FindObjectOfType<UpdateAvaible>();
        if (instance == null)
            instance = Instantiate(Resources.Load<GameObject>("Prefab/Game/Windows/UpdateAvaible")).GetComponent<UpdateAvaible>();
        instance.CloseButton.SetActive(!forced);
        instance.gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
