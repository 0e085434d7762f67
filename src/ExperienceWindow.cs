using Dordevel.UI;

/// <summary>
/// Turns the experience gained into levels, showing the level-up window for each one.
/// </summary>
public class ExperienceWindow : BasePopup
{
    public LevelUpWindow LevelUpWindow;

    public void Init()
    {
        float toNextLevel = Constants.ExpToLevel(StaticData.PlayerParams.Level + 1);
        if (PlayerInfo.Get(PlayerInfo.Param.Experience) >= toNextLevel)
        {
            PlayerInfo.Add(PlayerInfo.Param.Experience, -toNextLevel);
            StaticData.PlayerParams.Level++;
            LevelUpWindow.Show(Init);
            return;
        }
        Hide(null);
    }
}
