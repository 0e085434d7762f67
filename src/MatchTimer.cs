using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the match down while it runs and ends it at zero.
/// </summary>
public class MatchTimer : ElementAnimator
{
    public Text Text;
    public float Seconds = 180;

    private void Update()
    {
        if (!GameController.isGame || GameController.instance == null)
            return;
        Seconds = Mathf.Max(0, Seconds - Time.deltaTime);
        Text.text = ((int)Seconds / 60) + ":" + ((int)Seconds % 60).ToString("00");
        if (Seconds <= 0)
            GameController.instance.GameOver();
    }
}
