using Dordevel.UI;
using UnityEngine.UI;

public class ConnectingWindow : BasePopup
{
    public Text Message;

    public static void Show(string message)
    {
        // The message is set on the popup Open returns, each time it is shown.
        Open<ConnectingWindow>().Message.text = message;
    }
}
