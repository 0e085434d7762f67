/*
 * Holds the fight screen's controls and texts for the player's battle. Awake stores the instance
 * that the static MissionMessage and BattleLog members read. Gas and Steer each write one axis of
 * a stored vector, which GetMove hands to the tank.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The fight screen: the player's stick and fire button, the top panel with the match timer, the battle log, the
/// mission message and the statistics button.
/// </summary>
public class FightUI : MonoBehaviour
{
    [Serializable]
    public class Panel
    {
        public MatchTimer TimerField;
    }

    public MissionMessage Message;
    public Panel TopPanel;
    public ElementAnimator StatisticsButton;
    public Text BattleLogText;

    private static FightUI instance;
    private Vector2 _move;

    public static MissionMessage MissionMessage
    {
        get { return instance.Message; }
    }

    private void Awake()
    {
        // The static members work only after some FightUI has woken, and the last one to wake is
        // the one they use.
        instance = this;
    }

    /// <summary>
    /// This matches GetMoveDirection, so a tank given it reads x from Steer and y from Gas on every
    /// call.
    /// </summary>
    public Vector2 GetMove()
    {
        return _move;
    }

    public void Gas(float value)
    {
        _move.y = value;
    }

    public void Steer(float value)
    {
        _move.x = value;
    }

    public void Fire()
    {
        WorldController.PlayerMachine.GetComponent<WeaponController>().ShotSpecial(1);
    }

    public void ShowStatistics()
    {
        DeathmatchStatistics.ShowInfo();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The last four kills, newest at the bottom.
    /// </summary>
    public static class BattleLog
    {
        public enum IconType
        {
            Kill
        }

        public static void Show(DestroybleObject killer, IconType icon, MapActiveObject victim)
        {
            string line = NameOf(killer) + " [" + icon.ToString().ToLower() + "] " + NameOf(victim);
            // Blank lines are dropped before the new line is added. With four lines already shown,
            // the oldest goes; with empty text, only the new line remains.
            instance.BattleLogText.text = string.Join("\n", instance.BattleLogText.text.Split('\n').Where(l => l.Length > 0)
                .Append(line).TakeLast(4));
        }

        private static string NameOf(DestroybleObject target)
        {
            // A null killer gives an empty name, so the line starts with " [kill] ".
            if (target == null)
                return string.Empty;
            TankController tank = target.GetComponent<TankController>();
            return tank != null ? tank.Name : target.name;
        }
    }
}
