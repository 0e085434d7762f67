/*
 * Shows one mission card in the chooser. Show fills the card from a Mission and locks it when the
 * player's level is below the mission's requirement. Click passes an unlocked card's mission to
 * the window in the static MissionWindow field, which MissionChooseWindow.Show sets before the
 * cards can be tapped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

public class MissionChooseField : MonoBehaviour
{
    /// <summary>
    /// All cards share this one reference, so a click always reports to the window that last showed
    /// its cards.
    /// </summary>
    public static MissionChooseWindow MissionWindow;

    public Image Icon;
    public Text Name;
    public Text PriceText;
    public Image PriceImage;

    public Image BlockImage;
    public Text BlockText;

    public GameObject BonusField;
    public Text BonusText;

    public Mission Mission { get; private set; }
    /// <summary>
    /// Set on every Show call; Click ignores taps while it is false.
    /// </summary>
    private bool _interactable;

    public void Show(Mission mission)
    {
        Mission = mission;
        if (Mission.Icon != null)
        {
            Icon.sprite = Mission.Icon;
            Icon.gameObject.SetActive(true);
        }
        else
        {
            Icon.gameObject.SetActive(false);
        }

        Name.text = Localizator.s(Mission.Name);

        // The requirement is inclusive: a mission with LevelReq 5 is playable at level 5.
        _interactable = mission.LevelReq <= StaticData.PlayerParams.Level;
        if (!_interactable)
        {
            // Requirements above 1000 show a coming-soon label instead of a level number.
            if (mission.LevelReq > 1000)
            {
                BlockText.text = Localizator.s("comming_soon").ToUpper();
            }
            else
            {
                // The localized text is a format string whose first placeholder receives the
                // required level.
                BlockText.text = string.Format(Localizator.s("AvaibleAt"), mission.LevelReq);
            }
            BlockImage.gameObject.SetActive(true);
            BlockText.gameObject.SetActive(true);
            Name.gameObject.SetActive(false);
            PriceImage.gameObject.SetActive(false);
            BonusField.SetActive(false);
        }
        else
        {
            BlockImage.gameObject.SetActive(false);
            BlockText.gameObject.SetActive(false);
            Name.gameObject.SetActive(true);
            PriceImage.gameObject.SetActive(true);
            PriceText.text = mission.FuelCost.ToString("F0");
            if (mission.BonusRewardCoef != 0)
            {
                BonusField.SetActive(true);
                // Shows the total multiplier rather than the bonus part: a coef of 0.5 shows "X
                // 1.5", and "##.##" drops trailing zeros, so a coef of 1 shows "X 2".
                BonusText.text = "X " + (1 + mission.BonusRewardCoef).ToString("##.##");
            }
            else
            {
                BonusField.SetActive(false);
            }           
        }
    }

    public void Click()
    {
        if (!_interactable)
        {
            return;
        }
        SoundManager.PlayClick();
        MissionWindow.SelectMission(Mission);
    }
}
