using Dordevel.UI;
using UnityEngine;

/// <summary>
/// Tells what is new, once for each version of the game.
/// </summary>
public class NewInUpdateWindow : BasePopup
{
    public static new void Show()
    {
        if (PlayerPrefs.GetString("NewInUpdate_version") == Application.version)
            return;
        PlayerPrefs.SetString("NewInUpdate_version", Application.version);
        Open<NewInUpdateWindow>();
    }
}
