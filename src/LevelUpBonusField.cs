/*
 * Holds the icon, name label and count label for one bonus entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpBonusField : MonoBehaviour
{
    public Image Icon;
    public Text Name;
    public Text Count;
}
