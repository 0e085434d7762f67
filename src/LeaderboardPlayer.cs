/*
 * Fills one row from a snapshot, with the place and experience passed in apart from it, and then
 * activates the row.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the leaderboard; the border, when given, moves onto this row.
/// </summary>
public class LeaderboardPlayer : MonoBehaviour
{
    public Image Background;
    public Image Flag;
    public Text Place;
    public Text Name;
    public Text Experience;

    public void Show(int place, int experience, DataBaseManager.PlayerSnapshotWithPlace player, Color fieldColor, Transform border)
    {
        Place.text = place.ToString();
        Name.text = player.PlayerParams.Name;
        Experience.text = experience.ToString();
        Flag.sprite = CountryFlagsList.GetFlag(player.PlayerParams.Region ?? string.Empty);
        Background.color = fieldColor;
        if (border != null)
        {
            // Passing false keeps the border's local position, rotation and scale, so it sits the
            // same way in every row.
            border.SetParent(transform, false);
            border.gameObject.SetActive(true);
        }
        gameObject.SetActive(true);
    }
}
