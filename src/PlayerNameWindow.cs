using Dordevel.UI;

public class PlayerNameWindow : AbstractScreen
{
    /// <summary>
    /// The name typed in the window's field when editing ends; an empty or blank name is not taken.
    /// </summary>
    public void SetName(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return;
        }
        StaticData.PlayerParams.Name = name;
        StaticData.Save();
        DataBaseManager.SendPlayerInfo();
        Hide();
        ScreenController.Show<HungarTopBar>();
    }
}
