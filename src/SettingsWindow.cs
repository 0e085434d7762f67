/*
 * Opens the settings popup through BasePopup's Open; it takes no content.
 */
using Dordevel.UI;

public class SettingsWindow : BasePopup
{
    public static new void Show()
    {
        Open<SettingsWindow>();
    }
}
