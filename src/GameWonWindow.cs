using Dordevel.UI;
using UnityEngine.UI;

/// <summary>
/// The match's end: won or lost and what it brought; it records the match for the bots' difficulty and goes
/// back to the hangar.
/// </summary>
public class GameWonWindow : BasePopup
{
    public Text Title;
    public Text Money;
    public Text Crystals;
    public Text Experience;

    private GameController _gameController;

    public static void ShowStatic(bool won, GameController gameController)
    {
        GameWonWindow window = Open<GameWonWindow>();
        // Hungar needs this, so the window must be opened through ShowStatic.
        window._gameController = gameController;
        window.Title.text = Localizator.s(won ? "Victory" : "Defeat").ToUpper();
        window.Money.text = "+" + GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain).ToString("F0");
        window.Crystals.text = "+" + GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.PremiunMoneyGain).ToString("F0");
        window.Experience.text = "+" + DeathmatchStatistics.GetValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Score).ToString("F0");

        // Each call counts again, so call ShowStatic once per match.
        if (won)
            PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.DeathMatchWon);
        // Kills and deaths feed the bot difficulty after every match, won or lost.
        BotDifficulty.UpdateStat((int)DeathmatchStatistics.GetValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Kill),
            (int)DeathmatchStatistics.GetValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Death));
        // Runs last, so the stats added above are written.
        StaticData.Save();
    }

    public void Hungar()
    {
        _gameController.Hungar();
    }
}
