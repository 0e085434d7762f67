/*
 * Opens the league-unlocked popup through BasePopup's Open and fills its icon and localized league
 * name from the given LeagueInfo.
 */
using Dordevel.UI;
using UnityEngine.UI;

public class UnlockedNewLeagueWindow : BasePopup
{
    public Image Icon;
    public Text Name;

    public static void Show(LeagueInfo league)
    {
        Fill(Open<UnlockedNewLeagueWindow>(), league);
    }

    protected static void Fill(UnlockedNewLeagueWindow popup, LeagueInfo league)
    {
        popup.Icon.sprite = league.Icon;
        popup.Name.text = Localizator.s(league.Name);
    }
}
