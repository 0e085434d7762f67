/*
 * Shows a three-tab leaderboard screen and logs an analytics event each time a tab is shown.
 * Show(type) records the type, sets the tab states and hides every row. It then shows either a
 * coming-soon message or the leaderboard. The world and regional tops are cached in static lists
 * shared by all instances; when a cache is stale, a request is sent, and its callback fills the
 * list and sets the static needRefresh flag. Update polls that flag and calls Show again, which
 * then renders the cached rows and clones the first row when more are needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dordevel.UI;

public class LeaderboardWindow : AbstractScreen
{
	public AnimatedButton[] Tabs;
	public Text Message;
	public GameObject ConnectingDots;

	public GameObject TopLeaderboard;

	public LeaderboardLeagueTop LeaderboardLeagueTop;
	public List<LeaderboardPlayer> PlayersRows;
	public List<LeaderboardReward> RewardsRows;

	public AnimatedButton LeaderboardWorldTab;
	public AnimatedButton LeaderboardLocalTab;

	public Text WeekLeagueButtonText;

	public Color DefaultFieldColor;
	public Color PlayerFieldColor;
	public Transform PlayerBorder;


	/// <summary>
	/// Set by Reset and by the fetch callbacks, and cleared when a tab is rendered. Being static,
	/// it is cleared by whichever instance's Update sees it first.
	/// </summary>
	private static bool needRefresh = false;
	private static bool worldTopLoaded = false;
	private static List<DataBaseManager.PlayerSnapshotWithPlace> worldTop = new List<DataBaseManager.PlayerSnapshotWithPlace>();
	private static List<DataBaseManager.PlayerSnapshotWithPlace> localTop = new List<DataBaseManager.PlayerSnapshotWithPlace>();
	/// <summary>
	/// Region the cached local top belongs to; a value unlike the player's region makes
	/// ShowLeaderboard send a new request.
	/// </summary>
	private static string localTopRegion = string.Empty;
	private static List<DataBaseManager.PlayerSnapshotWithPlaceAndDelta> weekLeague = new List<DataBaseManager.PlayerSnapshotWithPlaceAndDelta>();

	/// <summary>
	/// Values double as indexes into Tabs: WeekLeague is 0, ShortLeague is 1 and Leaderboard is 2.
	/// </summary>
	public enum LeaderboardShowType
	{
		WeekLeague,
		ShortLeague,
		Leaderboard
	};

	private LeaderboardShowType currentType = LeaderboardShowType.Leaderboard;
	private bool leaderboardLocal = false;

	public override void Init()
	{
		base.Init();

		for (int i = 0; i < Tabs.Length; ++i)
		{
			Tabs[i].Init();
		}

		Reset();
		// Reset sets needRefresh, so clearing it here keeps Update from calling Show right after
		// Init.
		needRefresh = false;
	}

	/// <summary>
	/// Drops all cached tops and sets needRefresh, so the next Update re-shows the current tab from
	/// empty caches.
	/// </summary>
	public static void Reset()
	{
		worldTop.Clear();
		worldTopLoaded = false;
		localTop.Clear();
		localTopRegion = string.Empty;
		weekLeague.Clear();

		needRefresh = true;
	}

	private void RefreshTabs()
	{
		// The caption is looked up by the league's name plus "_short" and upper-cased.
		WeekLeagueButtonText.text = Localizator.s(LeagueList.GetLeague(StaticData.PlayerParams.League).Name + "_short").ToUpper();

		for (int i = 0; i < Tabs.Length; ++i)
		{
			// A tab is pressed only when its index equals the current type's enum value.
			if (i != (int)currentType)
			{
				Tabs[i].SetRelease();
			}
			else
			{
				Tabs[i].SetPress();
			}
		}
	}

	public override void Show(object[] args = null)
	{
		// Renders the last shown type, Leaderboard at first, before the base screen is shown.
		Show(currentType);

		base.Show(args);
	}

	public void Show(int type)
	{
		// The cast is unchecked: a number outside 0–2 matches no case below, so the rows are only
		// hidden.
		Show((LeaderboardShowType)type);
	}

	public void Show(LeaderboardShowType type)
	{
		currentType = type;
		RefreshTabs();
		HideRows();

		// Runs after currentType is set, because the event type is read from it.
		SendAmplitude();

		switch (type)
		{
			case LeaderboardShowType.WeekLeague:
				ShowWeekLeague();
				break;
			case LeaderboardShowType.ShortLeague:
				ShowShortLeague();
				break;
			case LeaderboardShowType.Leaderboard:
				ShowLeaderboard();
				break;
		}

	}

	public void HideRows()
	{
		TopLeaderboard.SetActive(false);
		LeaderboardLeagueTop.gameObject.SetActive(false);
		Message.gameObject.SetActive(false);

		PlayerBorder.gameObject.SetActive(false);

		for (int i = 0; i < PlayersRows.Count; ++i)
		{
			PlayersRows[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < RewardsRows.Count; ++i)
		{
			RewardsRows[i].gameObject.SetActive(false);
		}
	}

	private void ShowWeekLeague()
	{
		// Both league tabs only show a coming-soon message and clear needRefresh, so no request is
		// made.
		Message.text = Localizator.s("commingsoon").ToUpper();
		Message.gameObject.SetActive(true);

		ConnectingDots.SetActive(false);

		needRefresh = false;
	}

	private void ShowShortLeague()
	{
		Message.text = Localizator.s("commingsoon").ToUpper();
		Message.gameObject.SetActive(true);

		ConnectingDots.SetActive(false);

		needRefresh = false;
	}

	private void ShowLeaderboard()
	{
		RefreshLeaderboardTabs();

		TopLeaderboard.SetActive(true);

		// Without a player ID nothing is requested, and only the not-authorized message shows.
		if (string.IsNullOrEmpty(GameCenterManager.PlayerID))
		{
			Message.text = Localizator.s("notAutorized").ToUpper();
			Message.gameObject.SetActive(true);

			ConnectingDots.SetActive(false);
		}
		else if (leaderboardLocal && localTopRegion != StaticData.PlayerParams.Region ||
				 !leaderboardLocal && !worldTopLoaded)
		{
			// Reached when the chosen cache is stale: the local top belongs to a region other than
			// the player's, or the world top is not loaded; && binds before || in that test.
			Message.text = Localizator.s("connecting").ToUpper();
			Message.gameObject.SetActive(true);

			ConnectingDots.SetActive(true);


			if (leaderboardLocal)
			{
				// Captured now, before the answer arrives, for the case where the answer has no
				// rows.
				string region = StaticData.PlayerParams.Region;
				DataBaseManager.GetTopLocal((string[] columns, List<string[]> rows) =>
				{
					// On a failed request the cache and flag stay untouched, so the connecting
					// message remains. An answer with no rows comes with no row list: an empty top.
					if (columns == null)
					{
						return;
					}

					localTop.Clear();

					if (rows != null && rows.Count > 0)
					{
						for (int i = 0; i < rows.Count; ++i)
						{
							localTop.Add(new DataBaseManager.PlayerSnapshotWithPlace(columns, rows[i]));
						}

						// Row order on screen follows list order, so the cache is sorted by Place.
						localTop = localTop.OrderBy(x => x.Place).ToList();

						// The region is taken from the first sorted row.
						localTopRegion = localTop[0].PlayerParams.Region;
					}
					else
					{
						// With no rows, the region asked for marks the empty top as fetched.
						localTopRegion = region;
					}

					// Update then re-runs Show, which renders the rows if the cached region now
					// matches the player's.
					needRefresh = true;
				});
			}
			else
			{
				DataBaseManager.GetTop((string[] columns, List<string[]> rows) =>
				{
					if (columns == null)
					{
						return;
					}

					worldTop.Clear();

					// A null row list yields an empty top that still counts as loaded.
					for (int i = 0; rows != null && i < rows.Count; ++i)
					{
						worldTop.Add(new DataBaseManager.PlayerSnapshotWithPlace(columns, rows[i]));
					}

					worldTop = worldTop.OrderBy(x => x.Place).ToList();

					worldTopLoaded = true;
					needRefresh = true;
				});
			}
		}
		else
		{
			// Rows are filled in list order, so row i shows the i-th entry of the sorted top.
			needRefresh = false;
			ConnectingDots.SetActive(false);

			List<DataBaseManager.PlayerSnapshotWithPlace> top = leaderboardLocal ? localTop : worldTop;
			for (int i = 0; i < top.Count; ++i)
			{
				LeaderboardPlayer PlayerField = GetLeaderboardPlayerField(i);

				// Only the player's own entry gets the highlight color and the PlayerBorder
				// transform; the others get null.
				if (top[i].ID == GameCenterManager.PlayerID)
				{
					PlayerField.Show(top[i].Place, top[i].Experience, top[i], PlayerFieldColor, PlayerBorder);
				}
				else
				{
					PlayerField.Show(top[i].Place, top[i].Experience, top[i], DefaultFieldColor, null);
				}
			}
		}
	}

	private LeaderboardPlayer GetLeaderboardPlayerField(int index)
	{
		// Indexes must come in order from 0: an index equal to Count clones the first row under
		// the same parent and keeps it for reuse. PlayersRows needs at least one row.
		if (PlayersRows.Count == index)
		{
			LeaderboardPlayer Field = Instantiate(PlayersRows[0], PlayersRows[0].transform.parent);
			PlayersRows.Add(Field);
			return Field;
		}
		else
		{
			return PlayersRows[index];
		}
	}

	private LeaderboardReward GetLeaderboardRewardField(int index)
	{
		// Same growth rule as GetLeaderboardPlayerField, applied to the reward rows.
		if (RewardsRows.Count == index)
		{
			LeaderboardReward Field = Instantiate(RewardsRows[0], RewardsRows[0].transform.parent);
			RewardsRows.Add(Field);
			return Field;
		}
		else
		{
			return RewardsRows[index];
		}
	}

	private void ShowLeagueReward(int index, int siblingIndex)
	{
		Sprite LeagueIcon = null;
		// Index 0 takes the next league's icon if one exists, and index 2 takes the previous
		// league's icon above league 0. Rewards come from slot 2 - index, so index 0 reads reward
		// set 2.
		if ((index == 0) && ((StaticData.PlayerParams.League + 1) < LeagueList.GetLeagueCount()))
		{
			LeagueIcon = LeagueList.GetLeague(StaticData.PlayerParams.League + 1).Icon;
		}
		else if ((index == 2) && (StaticData.PlayerParams.League > 0))
		{
			LeagueIcon = LeagueList.GetLeague(StaticData.PlayerParams.League - 1).Icon;
		}

		int MoneyReward = 0;
		int PearlReward = 0;
		Price[] Prices = LeagueList.GetRewards(StaticData.PlayerParams.League, 2 - index);
		// Only Money and PremiumMoney prices are summed, each value cast to int; other types are
		// ignored.
		for (int j = 0; j < Prices.Length; ++j)
		{
			if (Prices[j].Type == PlayerInfo.Param.Money)
			{
				MoneyReward += (int)Prices[j].Value;
			}
			else if (Prices[j].Type == PlayerInfo.Param.PremiumMoney)
			{
				PearlReward += (int)Prices[j].Value;
			}
		}

		// A row is taken and moved to siblingIndex only when it has an icon or a positive reward.
		if (LeagueIcon != null || MoneyReward > 0 || PearlReward > 0)
		{
			LeaderboardReward RewardField = GetLeaderboardRewardField(index);
			RewardField.Show(LeagueIcon, MoneyReward, PearlReward);
			RewardField.transform.SetSiblingIndex(siblingIndex);
		}
	}

	private void RefreshLeaderboardTabs()
	{
		// Both sub-tabs are re-initialized on each render before their pressed state is set.
		LeaderboardWorldTab.Init();
		LeaderboardLocalTab.Init();

		if (leaderboardLocal)
		{
			LeaderboardWorldTab.SetRelease();
			LeaderboardLocalTab.SetPress();
		}
		else
		{
			LeaderboardWorldTab.SetPress();
			LeaderboardLocalTab.SetRelease();
		}
	}

	public static DateTime NextWeekLeagueReset()
	{
		DateTime Time = SynchronizedTime.Time;
		// Rounds up to the next whole hour with the millisecond set to 100. For example, Monday
		// 01:20:30.250 gives 02:00:00.100, and a time already on the hour still moves a full hour
		// ahead.
		Time = Time.AddMilliseconds(100 - Time.Millisecond);
		Time = Time.AddSeconds(60 - Time.Second);
		Time = Time.AddMinutes(60 - Time.Minute);

		// On Monday before 03:00, rounded up to 03:00 at most, the reset is the same day. From
		// Monday 03:00 on, it is seven days ahead.
		if (Time.DayOfWeek == DayOfWeek.Monday && Time.Hour <= 3)
		{
			Time = Time.AddHours(3 - Time.Hour);
		}
		else
		{
			// Days to the next Monday are (7 - day) % 7 + 1, with Sunday as 0. Wednesday 14:00
			// gives 5 * 24 + 3 - 14 = 109 hours, reaching Monday 03:00; Sunday 22:00 gives 24 + 3
			// - 22 = 5 hours.
			Time = Time.AddHours(((7 - (int)Time.DayOfWeek) % 7 + 1) * 24 + 3 - Time.Hour);
		}

		return Time;
	}

	public void ShowLeaderboardWorld()
	{
		// Only the Leaderboard tab reads this flag; the current type is re-rendered either way.
		leaderboardLocal = false;

		Show(currentType);
	}

	public void ShowLeaderboardLocal()
	{
		leaderboardLocal = true;

		Show(currentType);
	}

	private void Update()
	{
		if (needRefresh)
		{
			// Cleared before Show so that the connecting branch, which leaves the flag alone, does
			// not send a request every frame.
			needRefresh = false;
			Show(currentType);
		}
	}

	private void SendAmplitude()
	{
		// Event type is the tab name, or local/global for the leaderboard; battle count, level,
		// name and region go with it.
		string Type;

		switch (currentType)
		{
			case LeaderboardShowType.WeekLeague: Type = "week_league"; break;
			case LeaderboardShowType.ShortLeague: Type = "short_league"; break;
			case LeaderboardShowType.Leaderboard: Type = leaderboardLocal ? "local" : "global"; break;
			default: Type = string.Empty;  break;
		}

		Amplitude.Instance.logEvent("leaderboards_open",
			new Dictionary<string, object> {
				{ "type", Type },
				{ "battle_count",  PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart) },
				{ "level", StaticData.PlayerParams.Level },
				{ "name", StaticData.PlayerParams.Name },
				{ "country", StaticData.PlayerParams.Region }
			}
		);
	}
}
