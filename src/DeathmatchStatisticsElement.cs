using UnityEngine;
using UnityEngine.UI;

public class DeathmatchStatisticsElement : MonoBehaviour
{
    public Text Place;
    public Text Name;
    public Text Score;
    public Text Kills;
    public Text Deaths;

    public void Show(int place, DeathmatchStatistics.StatParams stats, Sprite team)
    {
        TankController tank = stats.Target.GetComponent<TankController>();
        Place.text = place.ToString();
        // Tanks show their own Name; any other target falls back to its object name.
        Name.text = tank != null ? tank.Name : stats.Target.name;
        // F0 rounds to a whole number: 12.6 shows as 13.
        Score.text = stats.Stats[DeathmatchStatistics.StatParamType.Score].ToString("F0");
        Kills.text = stats.Stats[DeathmatchStatistics.StatParamType.Kill].ToString("F0");
        Deaths.text = stats.Stats[DeathmatchStatistics.StatParamType.Death].ToString("F0");
        gameObject.SetActive(true);
    }
}
