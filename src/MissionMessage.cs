using Dordevel.UI;
using UnityEngine.UI;

/// <summary>
/// A message over the fight screen, with a second line.
/// </summary>
public class MissionMessage : BasePopup
{
    public Text Message;
    public Text SecondText;

    public void Show(string message, string secondText)
    {
        Message.text = message;
        SecondText.text = secondText;
        Show();
    }
}
