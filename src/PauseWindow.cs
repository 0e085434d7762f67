/*
 * Keeps the last shown pause popup so the static Hide and IsActive can reach it.
 */
using Dordevel.UI;
using UnityEngine;

/// <summary>
/// Stops the match while it is open.
/// </summary>
public class PauseWindow : BasePopup
{
    private static PauseWindow instance;

    public static bool IsActive
    {
        get { return instance != null && instance.gameObject.activeSelf; }
    }

    public override void Show()
    {
        instance = this;
        Time.timeScale = 0;
        base.Show();
    }

    public static new void Hide()
    {
        Time.timeScale = 1;
        // Show must have run first, since instance is set only there.
        instance.Hide(null);
    }
}
