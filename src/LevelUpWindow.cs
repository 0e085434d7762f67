/*
 * Fills and opens the level-up popup for the player's current level and applies that level's
 * rewards. Show reads StaticData.PlayerParams.Level, shows the rank row only when a rank exists
 * for that level, and builds the reward rows. Each granted reward is added to PlayerInfo and
 * logged to Amplitude while its row is filled, so the grants happen whenever Show runs, not when
 * the popup closes. After that it sets the OnShow callback, calls the base Show, saves and logs a
 * level_up event.
 */
using System.Collections.Generic;
using Dordevel;
using Dordevel.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelUpWindow : BasePopup
{
    public Animation LightAnimation;
    public Text LevelText;

    public GameObject RankObject;
    public Image RankIcon;
    public Text RankText;

    public GameObject RewardsObject;
    public GameObject MoneyObject;
    public Text MoneyCount;
    public GameObject CrystalObject;
    public Text CrystalCount;
    public GameObject FuelObject;
    public Text FuelText;

    public void Show(System.Action onHide)
    {
        // The callback is stored before the popup opens, so it is already in place when the popup
        // later hides.
        OnHide = onHide;
        Show();
    }

    public override void Show()
    {
        LevelText.text = StaticData.PlayerParams.Level.ToString();

        // Not every level has a rank, so a null result hides the whole rank row instead of leaving
        // an old icon and name visible.
        RankInfo currentRank = RankList.GetRankInfoOnLevel(StaticData.PlayerParams.Level);
        if (currentRank != null)
        {
            RankObject.SetActive(true);
            RankIcon.sprite = currentRank.Icon;
            RankText.text = Localizator.s(currentRank.Name);
        }
        else
        {
            RankObject.SetActive(false);
        }

        LevelUpReward reward = LevelUpRewardsList.GetReward(StaticData.PlayerParams.Level);
        // The reward panel appears only when at least one reward kind is present, and each of the
        // three rows is then switched on or off separately.
        if (reward.Fuel || reward.Money > 0 || reward.Crystals > 0)
        {
            RewardsObject.SetActive(true);
            if (reward.Fuel)
            {
                FuelObject.SetActive(true);
                FuelText.text = Localizator.s("full_tank");
                // The fuel reward is a flag, not an amount, so a fixed 12 is added and the same 12
                // is logged as the value.
                FuelController.AddFuel(12);
                Amplitude.Instance.logEvent("spawn_fuel",
                    new Dictionary<string, object>()
                    {
                            {"type", "level"},
                            {"value", 12f},
                            {"remain", PlayerInfo.Get(PlayerInfo.Param.Fuel) }
                    });
            }
            else
            {
                FuelObject.SetActive(false);
            }

            if (reward.Money > 0)
            {
                MoneyObject.SetActive(true);
                MoneyCount.text = "+" + reward.Money;
                // The money is added before the event is built, so the logged "remain" is the
                // balance including this reward.
                PlayerInfo.Add(PlayerInfo.Param.Money, reward.Money);
                Amplitude.Instance.logEvent("spawn_money",
                    new Dictionary<string, object>()
                    {
                            {"type", "level"},
                            {"value", reward.Money},
                            {"remain", PlayerInfo.Get(PlayerInfo.Param.Money) }
                    });
            }
            else
            {
                MoneyObject.SetActive(false);
            }

            if (reward.Crystals > 0)
            {
                CrystalObject.SetActive(true);
                CrystalCount.text = "+" + reward.Crystals;
                // Crystals are stored under the PremiumMoney parameter, and that balance is the
                // one logged as "remain".
                PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, reward.Crystals);
                Amplitude.Instance.logEvent("spawn_crystal",
                    new Dictionary<string, object>()
                    {
                            {"type", "level"},
                            {"value", reward.Crystals},
                            {"remain", PlayerInfo.Get(PlayerInfo.Param.PremiumMoney) }
                    });
            }
            else
            {
                CrystalObject.SetActive(false);
            }
        }
        else
        {
            RewardsObject.SetActive(false);
        }

        ScreenController.Show<HungarTopBar>();

        // The callback is assigned before base.Show is called, and it plays the light animation.
        OnShow = () =>
        {
            LightAnimation.Play();
        };
        base.Show();

        // StaticData.Save runs only after all rewards have been added to PlayerInfo.
        StaticData.Save();
        SoundManager.Play("level_up_window");

        Amplitude.Instance.logEvent("level_up",
            new Dictionary<string, object>()
                {
                    {"level", StaticData.PlayerParams.Level},
                    {"name", StaticData.PlayerParams.Name},
                    {"country", StaticData.PlayerParams.Region},
                    {"rank", RankList.GetRankInfo(StaticData.PlayerParams.Level).Name}
                });
    }

    public void Hide()
    {
        // Calls the base Hide with a null argument.
        Hide(null);
    }
}
