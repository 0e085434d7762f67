/*
 * Tracks per-combatant Score, Damage, Kill and Death totals in a static dictionary and shows them
 * as a ranked grid in one of three modes: end-of-match result, death with a respawn offer, or
 * in-fight info. Init must run before AddValue or GetValue do anything. The static Show methods
 * find or create the window and, when it is already open, animate the ShowHideMoves out before
 * showing the new mode. Hungar leaves the result view for the game-won window, Restore spends one
 * premium currency to respawn the player, and Hide closes the window. OnDestroy resets the shared
 * static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DeathmatchStatistics : MonoBehaviour
{
    /// <summary>
    /// Set in Awake or by GenerateWindow and cleared in OnDestroy; every static entry point goes
    /// through it.
    /// </summary>
    private static DeathmatchStatistics instance;

    public ElementAnimator[] ShowHideMoves;
    public Text HeadText;
    public Color HeadTextDeadColor;
    public Color HeadTextNormalColor;
    public AnimatedButton NextButton;
    public AnimatedButton RestoreButton;
    public AnimatedButton CloseButton;
    public Text RestorePrice;
    public DeathmatchStatisticsElement[] Elements;
    public Text TimerText;
    public Transform PlayerBorder;
    public Sprite PlayerTeam;
    public Sprite EnemyTeam;
    public Transform KilledByImage;
    public Transform RewardImage;

    private bool _initialized;
    /// <summary>
    /// One entry per distinct target passed to Init; AddValue and GetValue index it directly, so a
    /// target outside that set throws KeyNotFoundException.
    /// </summary>
    private static Dictionary<MapActiveObject, StatParams> _stats;
    /// <summary>
    /// True while the window is shown; it gates the Show methods, Hide and Hungar, and decides
    /// whether AddValue refreshes the grid.
    /// </summary>
    private static bool _active;
    private static GameController _gameController;
    /// <summary>
    /// Set in Result mode when the player's machine has the top score, then passed to GameWonWindow
    /// by Hungar.
    /// </summary>
    private bool _won;

    public enum StatParamType
    {
        Score,
        Damage,
        Kill,
        Death
    }

    /// <summary>
    /// Holds one target's totals; it also serves as the comparer that RefreshGrid uses to rank
    /// entries.
    /// </summary>
    public class StatParams : IComparer<StatParams>
    {
        public MapActiveObject Target;

        public Dictionary<StatParamType, float> Stats;

        public StatParams(MapActiveObject target)
        {
            Target = target;
            Stats = new Dictionary<StatParamType, float>();
            // Casting the loop index to the enum works only because the members are numbered 0 to
            // 3 with no gaps.
            for (int i = 0; i < Enum.GetValues(typeof(StatParamType)).Length; i++)
            {
                Stats.Add((StatParamType)i, 0);
            }
        }

        public int Compare(StatParams x, StatParams y)
        {
            // Ascending by Score; RefreshGrid reverses the sorted list so the highest score comes
            // first.
            return (x.Stats[StatParamType.Score].CompareTo(y.Stats[StatParamType.Score]));
        }
    }

    public enum ShowTypeEnum
    {
        None,
        Result,
        Restore,
        Info
    }

    private static ShowTypeEnum _showType;

    /// <summary>
    /// Replaced with a fresh event by each Init call; AddValue raises it only for the player's
    /// machine.
    /// </summary>
    public static Event<StatParamType, float> OnParamChanged = null;

    #region Static

    void Awake()
    {
        instance = this;
        // Keeps a scene-placed window hidden until one of the Show methods activates it.
        gameObject.SetActive(false);
    }

    private static void CheckInstance()
    {
        if (instance == null)
        {
            GenerateWindow();
        }
    }

    /// <summary>
    /// Reuses any window already in the scene and loads the prefab only when none exists.
    /// </summary>
    private static void GenerateWindow()
    {
        instance = FindObjectOfType<DeathmatchStatistics>();
        if (instance != null)
        {
            return;
        }

        instance = Instantiate(Resources.Load("Prefab/Game/Windows/DeathmatchStatistics") as GameObject).GetComponent<DeathmatchStatistics>();
    }

    void OnDestroy()
    {
        instance = null;
        _initialized = false;
        // Clearing the static state here stops the next match from seeing this match's totals or a
        // stale active flag.
        _stats = null;
        _active = false;
        FightMedalsCounter.Clear();
        _showType = ShowTypeEnum.None;
    }

    public static void ShowResult()
    {
        CheckInstance();
        // A repeated result request while the result is already showing is ignored.
        if (_active && _showType == ShowTypeEnum.Result)
        {
            return;
        }

        instance.InitShowHideElements();
        _showType = ShowTypeEnum.Result;
        if (PauseWindow.IsActive)
        {
            PauseWindow.Hide();
        }
        // Ramps timeScale from 1 to 0 over two seconds. SetUpdate(true) runs the tween on unscaled
        // time, so it still finishes as time stops.
        DOVirtual.Float(1f, 0f, 2f, val => Time.timeScale = val).SetUpdate(true).OnComplete(() =>
        {
            _showType = ShowTypeEnum.Result;
            // If Info or Restore is already open, every element hides first, and the result
            // appears once the first element's hide completes.
            if (_active && instance.ShowHideMoves.Length > 0)
            {
                instance.ShowHideMoves[0].OnHide = delegate
                {
                    instance.Show(ShowTypeEnum.Result);
                };

                for (int i = 0; i < instance.ShowHideMoves.Length; i++)
                {
                    instance.ShowHideMoves[i].Hide(null);
                }
            }
            else
            {
                instance.Show(ShowTypeEnum.Result);
            }
            _active = true;
        });
    }

    public static void ShowRestore()
    {
        CheckInstance();
        // Restore can replace an open Info view or open a closed window, but it never interrupts
        // Result or another Restore.
        if (_active && _showType != ShowTypeEnum.Info)
        {
            return;
        }

        instance.InitShowHideElements();
        _showType = ShowTypeEnum.Restore;
        if (_active && instance.ShowHideMoves.Length > 0)
        {
            instance.ShowHideMoves[0].OnHide = delegate
            {
                instance.Show(ShowTypeEnum.Restore);
            };

            for (int i = 0; i < instance.ShowHideMoves.Length; i++)
            {
                instance.ShowHideMoves[i].Hide(null);
            }
        }
        else
        {
            instance.Show(ShowTypeEnum.Restore);
        }

        _active = true;
    }

    public static void ShowInfo()
    {
        CheckInstance();
        // Info opens only on a closed window.
        if (_active)
        {
            return;
        }
        instance.InitShowHideElements();
        _active = true;
        _showType = ShowTypeEnum.Info;
        instance.Show(ShowTypeEnum.Info);
    }

    void Show(ShowTypeEnum showType)
    {
        if (!PolygonTutorial.isActive)
            WorldController.FightUi.StatisticsButton.Hide(null);
        switch (showType)
        {
            case ShowTypeEnum.Restore:
                {
                    RestoreButton.gameObject.SetActive(true);
                    NextButton.gameObject.SetActive(false);
                    CloseButton.gameObject.SetActive(false);
                    // The displayed price is fixed at 1, the same amount that Restore checks and
                    // spends.
                    RestorePrice.text = 1.ToString();
                    RestoreButton.interactable = PlayerInfo.Check(PlayerInfo.Param.PremiumMoney, 1);
                    HeadText.color = HeadTextDeadColor;
                    // Range with int bounds excludes the maximum, so the key ends in a digit from
                    // 0 to 8.
                    HeadText.text = Localizator.s("DeadMessage" + UnityEngine.Random.Range(0, 9)).ToUpper();
                    TimerText.gameObject.SetActive(true);
                    break;
                }
            case ShowTypeEnum.Result:
                {
                    RestoreButton.gameObject.SetActive(false);
                    NextButton.gameObject.SetActive(true);
                    CloseButton.gameObject.SetActive(false);
                    MapActiveObject best = null;
                    float value = 0;
                    // The top score must be strictly greater than 0. On a tie the entry found
                    // first wins, and if every score is 0, best stays null.
                    foreach (var stat in _stats)
                    {
                        if (stat.Value.Stats[StatParamType.Score] > value)
                        {
                            value = stat.Value.Stats[StatParamType.Score];
                            best = stat.Key;
                        }
                    }

                    _won = best == WorldController.PlayerMachine;
                    HeadText.color = HeadTextNormalColor;
                    HeadText.text = Localizator.s("GameOver").ToUpper();
                    TimerText.gameObject.SetActive(false);

                    WorldController.FightUi.Hide();
                    WorldController.FightUi.TopPanel.TimerField.Hide(null);

                    break;
                }
            case ShowTypeEnum.Info:
                {
                    RestoreButton.gameObject.SetActive(false);
                    NextButton.gameObject.SetActive(false);
                    CloseButton.gameObject.SetActive(true);
                    HeadText.color = HeadTextNormalColor;
                    HeadText.text = Localizator.s("Statistics").ToUpper();
                    TimerText.gameObject.SetActive(false);
                    break;
                }
        }

        RefreshGrid();

        gameObject.SetActive(true);

        // If the first element is not active and enabled, HungarController.ShowAd is deferred
        // until its show animation finishes; otherwise it is called at once.
        if (showType == ShowTypeEnum.Result && ShowHideMoves.Length > 0)
        {
            if (!ShowHideMoves[0].isActiveAndEnabled)
            {
                ShowHideMoves[0].OnShow = HungarController.ShowAd;
            }
            else
            {
                HungarController.ShowAd();
            }
        }

        for (int i = 0; i < ShowHideMoves.Length; i++)
        {
            ShowHideMoves[i].Show();
        }
    }

    public static void SetTimerText(float time)
    {
        if (instance == null)
        {
            return;
        }
        // Shows time plus one with no decimals; for example, 2.4 becomes 3.4 and is displayed as
        // "3".
        instance.TimerText.text = (time + 1f).ToString("F0");
    }

    void InitShowHideElements()
    {
        // Elements are reset only when the window is closed, so an open window isn't snapped
        // hidden before its hide animation.
        if (!_active)
        {
            for (int i = 0; i < ShowHideMoves.Length; i++)
            {
                ShowHideMoves[i].Init(false);
                ShowHideMoves[i].InstantHide();
            }
        }
    }

    void RefreshGrid()
    {
        List<StatParams> statParamsList = new List<StatParams>();
        var keys = _stats.Keys.ToArray();

        for (int i = 0; i < keys.Length; i++)
        {
            statParamsList.Add(_stats[keys[i]]);
        }

        // Uses the first entry as the comparer, so there must be at least one stat entry.
        // List.Sort is not stable, so rows with equal scores may appear in any order.
        statParamsList.Sort(statParamsList[0]);
        statParamsList.Reverse();

        int elementsIndex = 0;
        KilledByImage.gameObject.SetActive(false);
        // Elements must hold at least as many rows as there are stat entries.
        for (int i = 0; i < statParamsList.Count; i++, elementsIndex++)
        {
            Elements[elementsIndex].Show(i + 1, statParamsList[i], null);
            if (statParamsList[i].Target == WorldController.PlayerMachine)
            {
                PlayerBorder.localPosition = Elements[elementsIndex].transform.localPosition;
            }
            // The killed-by marker appears only outside Result mode, next to the row of whoever
            // FightMedalsCounter reports killed the player.
            if (_showType != ShowTypeEnum.Result && FightMedalsCounter.KilledBy(WorldController.PlayerMachine) == statParamsList[i].Target)
            {
                KilledByImage.localPosition = Elements[elementsIndex].transform.localPosition;
                KilledByImage.gameObject.SetActive(true);
            }
        }
        if (_showType == ShowTypeEnum.Result)
        {
            // After the descending sort, Elements[0] is the top scorer, so the reward marker goes
            // there.
            RewardImage.localPosition = Elements[0].transform.localPosition;
            RewardImage.gameObject.SetActive(true);
        }
        else
        {
            RewardImage.gameObject.SetActive(false);
        }
        // Hides any rows left over after every entry has been placed.
        for (; elementsIndex < Elements.Length; elementsIndex++)
        {
            Elements[elementsIndex].gameObject.SetActive(false);
        }
    }
    #endregion

    #region Init
    public static void Init(MapActiveObject[] targets, GameController gameController)
    {
        CheckInstance();
        // Initialization runs once per window instance; later calls keep the existing totals.
        if (instance == null || instance._initialized)
        {
            return;
        }

        _stats = new Dictionary<MapActiveObject, StatParams>();
        for (int i = 0; i < targets.Length; i++)
        {
            // Repeated targets are skipped, so each target gets exactly one StatParams.
            if (_stats.ContainsKey(targets[i]))
            {
                continue;
            }
            _stats.Add(targets[i], new StatParams(targets[i]));
        }
        _gameController = gameController;
        FightMedalsCounter.Init(targets);
        _showType = ShowTypeEnum.None;

        OnParamChanged = new Event<StatParamType, float>();

        instance._initialized = true;
    }
    #endregion

    #region MonoBehavior callbacks
    /// <summary>
    /// Closes the result view and opens GameWonWindow with the stored win flag, after the hide
    /// animation when the first element is active and enabled.
    /// </summary>
    public void Hungar()
    {
        if (!_active)
            return;

        _active = false;
        if (ShowHideMoves.Length > 0)
        {
            if (ShowHideMoves[0].isActiveAndEnabled)
            {
                ShowHideMoves[0].OnHide = delegate
                {
                    GameWonWindow.ShowStatic(_won, _gameController);
                };
            }
            else
            {
                GameWonWindow.ShowStatic(_won, _gameController);
            }

            for (int i = 0; i < ShowHideMoves.Length; i++)
            {
                if (ShowHideMoves[i].isActiveAndEnabled)
                {
                    ShowHideMoves[i].Hide(null);
                }
            }
        }
        else
        {
            GameWonWindow.ShowStatic(_won, _gameController);
        }

        WorldController.FightUi.Hide();
    }

    /// <summary>
    /// Does nothing without at least one premium currency. Otherwise it deducts one, respawns the
    /// player's machine through DuelResp, closes the window and logs the spend with the remaining
    /// balance.
    /// </summary>
    public void Restore()
    {
        if (PlayerInfo.Check(PlayerInfo.Param.PremiumMoney, 1))
        {
            PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, -1);

            _gameController.DuelResp.Resp(WorldController.PlayerMachine, 0, null);


            Hide();
            Amplitude.Instance.logEvent("spend_crystals", new Dictionary<string, object>{
                {"type", "respawn"},
                {"value", 1},
                {"remain", PlayerInfo.Get(PlayerInfo.Param.PremiumMoney)}
            });
        }
    }

    public static void HideStatic()
    {
        if (instance == null)
        {
            return;
        }

        instance.Hide();
    }

    /// <summary>
    /// Only Info and Restore bring back the fight UI's statistics button, and only outside the
    /// tutorial; Result leaves it hidden.
    /// </summary>
    public void Hide()
    {
        if (!_active)
            return;

        _active = false;
        if (!PolygonTutorial.isActive)
        {
            if (_showType == ShowTypeEnum.Info || _showType == ShowTypeEnum.Restore)
                WorldController.FightUi.StatisticsButton.Show();
        }

        _showType = ShowTypeEnum.None;
        if (ShowHideMoves.Length > 0)
        {
            // Deactivation waits for the first element's hide animation, so the window doesn't
            // vanish mid-animation.
            ShowHideMoves[0].OnHide = delegate
            {
                gameObject.SetActive(false);
            };
            for (int i = 0; i < ShowHideMoves.Length; i++)
            {
                ShowHideMoves[i].Hide(null);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
    #endregion

    #region Stats Params
    public static void AddValue(MapActiveObject target, StatParamType paramType, float value)
    {
        if (instance == null || !instance._initialized)
        {
            return;
        }

        // Adds to the running total for that target and parameter.
        _stats[target].Stats[paramType] += value;

        switch (paramType)
        {
            // Damage counts one-to-one toward Score through a recursive call, and the return
            // leaves the event and the grid refresh to that call. For example, 25 damage adds 25
            // to Damage, 25 to Score, 25 Experience for the player, and raises the event with
            // Score's new total, never with Damage.
            case StatParamType.Damage:
                {
                    AddValue(target, StatParamType.Score, (value) * 1f);
                    return;
                }
            case StatParamType.Score:
                {
                    if (target == WorldController.PlayerMachine)
                    {
                        PlayerInfo.Add(PlayerInfo.Param.Experience, value);
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }

        // Reports the updated total, not the amount just added.
        if (target == WorldController.PlayerMachine && OnParamChanged != null)
        {
            OnParamChanged.Invoke(paramType, _stats[target].Stats[paramType]);
        }

        if (instance != null && _active)
        {
            instance.RefreshGrid();
        }
    }

    /// <summary>
    /// Returns 0 before Init has run.
    /// </summary>
    public static float GetValue(MapActiveObject target, StatParamType paramType)
    {
        if (instance == null || !instance._initialized)
        {
            return 0;
        }
        return _stats[target].Stats[paramType];
    }
    #endregion

}
