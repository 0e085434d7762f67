public class DownToOldLeagueWindow : UnlockedNewLeagueWindow
{
    /// <summary>
    /// new hides the base Show; this opens its own popup type with the same fill.
    /// </summary>
    public static new void Show(LeagueInfo league)
    {
        Fill(Open<DownToOldLeagueWindow>(), league);
    }
}
