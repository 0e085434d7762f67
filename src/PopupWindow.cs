/*
 * Opens the popup and then sets its title and message; callers use the static Show.
 */
using Dordevel.UI;
using UnityEngine.UI;

public class PopupWindow : BasePopup
{
    public Text Title;
    public Text Message;

    public static void Show(string title, string message)
    {
        PopupWindow popup = Open<PopupWindow>();
        popup.Title.text = title;
        popup.Message.text = message;
    }
}
