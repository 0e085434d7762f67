using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A medal flashed on the fight screen for two seconds.
/// </summary>
public class FightMedals : MonoBehaviour
{
    public enum MedalType
    {
        RamKill,
        SniperKill
    }

    public Text Text;

    public static void Show(MedalType type, string text)
    {
        FightMedals medals = FindObjectOfType<FightMedals>(true);
        if (medals == null)
            return;
        // The key is "medal_" plus the enum name, e.g. "medal_RamKill".
        medals.Text.text = Localizator.s("medal_" + type) + " +" + text;
        medals.gameObject.SetActive(true);
        // Kills the earlier hide, so a new medal stays its full two seconds.
        DOTween.Kill(medals);
        DOVirtual.DelayedCall(2, () => medals.gameObject.SetActive(false)).SetTarget(medals);
    }
}
