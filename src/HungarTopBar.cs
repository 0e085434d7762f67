/*
 * Top bar of the menu. It shows the player's name, experience fill, level, rank and league icons.
 * It subscribes to ScreenController.CurrentScreenChanged, so each screen change re-runs
 * RefreshBackButton, which swaps the back button for the leaderboard button when the bottom bar is
 * the current screen. While the tutorial is active, the back button is shown but disabled and the
 * premium button stays hidden. The other public methods forward to ScreenController or
 * SettingsWindow.
 */
using Dordevel;
using Dordevel.UI;

public class HungarTopBar : AbstractPanel
{
    public HungarBottomBar HungarBottomBar;
    public HungarTopBarNameField PlayerName;
    public UnityEngine.UI.Image ExpFill;
    public UnityEngine.UI.Text LevelText;
    public UnityEngine.UI.Image PlayerRankIcon;
    public UnityEngine.UI.Image PlayerLeagueIcon;
    public AnimatedButton BackButton;
    public AnimatedButton LeaderboardButton;
    public ElementAnimator PremButton;

    /// <summary>
    /// Holds the bottom bar as an IScreen, so it can be compared by reference with the screen
    /// ScreenController reports.
    /// </summary>
    private IScreen _hungarBottomBar;

    private void Start()
    {
        ScreenController.CurrentScreenChanged.AddListener(RefreshBackButton);
        _hungarBottomBar = HungarBottomBar;
        // The premium button starts hidden; only RefreshBackButton shows it, on the bottom bar
        // screen.
        PremButton.Init(false);
        PremButton.InstantHide();
        RefreshBackButton(ScreenController.GetCurrentScreen());
    }

    private void RefreshBackButton(IScreen screen)
    {
        if (HungarTutorial.isActive)
        {
            BackButton.interactable = false;
            BackButton.gameObject.SetActive(true);
            LeaderboardButton.gameObject.SetActive(false);
            PremButton.InstantHide();
            return;
        }

        if (screen != _hungarBottomBar)
        {
            BackButton.interactable = true;
            BackButton.gameObject.SetActive(true);
            LeaderboardButton.gameObject.SetActive(false);
            // Hide is called only while the button is active and enabled, so an already hidden
            // button is left alone.
            if (PremButton.isActiveAndEnabled)
            {
                PremButton.Hide();
            }
        }
        else
        {
            BackButton.gameObject.SetActive(false);
            LeaderboardButton.gameObject.SetActive(true);
            // The premium button appears only once the PremiumTutorial_complete key exists in the
            // saved prefs.
            if (SavePrefs.HasKey("PremiumTutorial_complete"))
            {
                PremButton.Show();
            }
        }
    }

    public void Back()
    {
        ScreenController.GoBack();
    }

    /// <summary>
    /// The device's back key, sent by the BackTracker beside this bar, does what Back does.
    /// </summary>
    private void OnBackClick()
    {
        // The device back key is ignored while the back button is hidden, such as on the bottom
        // bar, or disabled, such as during the tutorial.
        if (BackButton.isActiveAndEnabled && BackButton.interactable)
        {
            Back();
        }
    }

    public void Leaderboard()
    {
        ScreenController.Show<LeaderboardWindow>();
    }

    public void Settings()
    {
        SettingsWindow.Show();
    }

    public void Shop()
    {
        ScreenController.Show<ShopWindow>();
    }

    public void PremiumShop()
    {
        ScreenController.Show<PremiumShopWindow>();
    }

    public void PlayerInfo()
    {
        ScreenController.Show<PlayerInfoWindow>();
    }

    public override void Show(object[] args = null)
    {
        PlayerName.Refresh();
        // The fill is the current experience divided by what ExpToLevel returns for the next
        // level.
        ExpFill.fillAmount = global::PlayerInfo.Get(global::PlayerInfo.Param.Experience) /
                             Constants.ExpToLevel(StaticData.PlayerParams.Level + 1);
        LevelText.text = Localizator.s("Lv") + ". " + StaticData.PlayerParams.Level;
        PlayerRankIcon.sprite = RankList.GetRankInfo(StaticData.PlayerParams.Level).Icon;
        PlayerLeagueIcon.sprite = LeagueList.GetLeague(StaticData.PlayerParams.League).Icon;
        // The buttons are refreshed before base.Show, so the panel appears with the right buttons.
        RefreshBackButton(ScreenController.GetCurrentScreen());
        base.Show(args);
    }
}
