/*
 * Shows one reward (a league icon, money and pearls) and then activates itself; a null icon hides
 * the icon image.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardReward : MonoBehaviour
{
    public Image LeagueIcon;
    public Text Money;
    public Text Pearls;

    public void Show(Sprite leagueIcon, int money, int pearls)
    {
        LeagueIcon.sprite = leagueIcon;
        LeagueIcon.gameObject.SetActive(leagueIcon != null);
        Money.text = money.ToString();
        Pearls.text = pearls.ToString();
        gameObject.SetActive(true);
    }
}
