/*
 * Keeps a rolling per-match kills/deaths history in PlayerPrefs and turns it into per-bot
 * difficulty values, and derives bot health and damage multipliers from the player's lifetime and
 * current-game stats. It also serves per-match, per-bot strength ranges. These start from the
 * asset, may be replaced by an encrypted cached copy, and are then refreshed by a coroutine that
 * downloads a tab-separated table. Init loads the asset into the static current and must run
 * before the history or table is used; the public difficulty and history methods call it
 * themselves. The history list and the strength table are static state that every caller shares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Dordevel;
using UnityEngine;
using Random = UnityEngine.Random;
using Button = UnityEngine.UI.Button;


/// <summary>
/// Config asset loaded from Resources as "BotDifficulty"; all gameplay access goes through its
/// static members, which work on the single loaded instance.
/// </summary>
[CreateAssetMenu(fileName = "Assets/Resources/BotDifficulty", menuName = "GameConfigs/Base/BotDifficulty", order = 1)]
public class BotDifficulty : ScriptableObject
{
    /// <summary>
    /// Host object for the download coroutine, because a ScriptableObject cannot start coroutines
    /// itself; LoadFromGD destroys it when it finishes or gives up.
    /// </summary>
    private EmptyBehaviour loadObject;

    /// <summary>
    /// Extra difficulty added to exactly one randomly chosen bot in FinishCalcDifficulty.
    /// </summary>
    public float BestBotBonus = 0.15f;
    /// <summary>
    /// Width of the uniform random spread added on top of each bot's base difficulty.
    /// </summary>
    public float RandomScatter = 0.15f;
    /// <summary>
    /// Strength table indexed by match, then by bot; Init may replace it with the cached copy and
    /// LoadFromGD grows and overwrites it in place.
    /// </summary>
    public List<BotStrenghtMatch> BotStrenght;
    public string HistoryKey = "BotDifficultyMatchesHistory";
    /// <summary>
    /// Init pads or trims the history to exactly this many matches, and UpdateStat keeps that
    /// count.
    /// </summary>
    public int HistoryLenght = 5;


    /// <summary>
    /// Base difficulty every bot starts from before skill and scatter are added.
    /// </summary>
    private const float minDifficulty = 0.25f;
    /// <summary>
    /// Non-null once Init has loaded the asset, which makes later Init calls return at once.
    /// </summary>
    private static BotDifficulty current;



    //отклик на прошедшие матчи
    static List<ValuePair<int, int>> matchesHistory;

    #region Events

    public static void Init()
    {
        // Every public entry point calls Init, so this guard keeps repeat calls to a single null
        // check.
        if (current != null)
            return;

        current = Resources.Load<BotDifficulty>("BotDifficulty");
        // A missing key or any decoding failure leaves an empty history, which the padding below
        // then fills.
        if (PlayerPrefs.HasKey(current.HistoryKey))
            try
            {
                var data = PlayerPrefs.GetString(current.HistoryKey);
                matchesHistory = SavePrefs.DeserializeFromBytes<List<ValuePair<int, int>>>(SavePrefs.ConvertFromHex(data));
            }catch (Exception e)
            {
                matchesHistory = new List<ValuePair<int, int>>();
            }
        else
            matchesHistory = new List<ValuePair<int, int>>();

        // Pads missing matches with synthetic entries built from lifetime stats: with 30 kills and
        // 10 deaths the rating is 3, so each padded match is (3 kills, 1 death). With one death or
        // fewer the raw kill count is used, and the int cast truncates, so 2.9 becomes 2.
        if (matchesHistory.Count < current.HistoryLenght)
        {
            float rating = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill);
            float deaths = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death);
            if (deaths > 1)
                rating /= deaths;

            // Each synthetic match counts as exactly one death, so the padded kills act as a
            // per-death rate.
            deaths = 1;
            for (int i = matchesHistory.Count; i < current.HistoryLenght; i++)
                matchesHistory.Add(new ValuePair<int, int>((int)rating, (int)deaths));
        }
        // Drops the oldest entries when the stored history is longer than HistoryLenght.
        while (matchesHistory.Count > current.HistoryLenght)
            matchesHistory.RemoveAt(0);

        try
        {
            // The cached table sits under a SHA1-hashed key as hex of Rijndael-encrypted bytes;
            // any failure keeps the table serialized in the asset.
            string key = SavePrefs.SHA1("BotDiffculityBotStrenght");
            if (PlayerPrefs.HasKey(key))
                current.BotStrenght = SavePrefs.DeserializeFromBytes<List<BotStrenghtMatch>>(SavePrefs.DecryptByRijndael(SavePrefs.ConvertFromHex(PlayerPrefs.GetString(key))));
        }
        catch (Exception e)
        {
            
        }


        try
        {
            // DontDestroyOnLoad keeps the host alive across scene loads so the download can
            // finish.
            current.loadObject = new GameObject("loadObject").AddComponent<EmptyBehaviour>();
            DontDestroyOnLoad(current.loadObject.gameObject);
            current.loadObject.StartCoroutine(LoadFromGD());
        }
        catch (Exception e)
        {
            
        }
    }

    #endregion


    #region Helpers

    /// <summary>
    /// Drops the oldest match and appends the newest, so the list length stays at HistoryLenght
    /// after Init's padding, then persists it in the same hex format Init reads.
    /// </summary>
    public static void UpdateStat(int kills, int deaths)
    {
        Init();
        matchesHistory.RemoveAt(0);
        matchesHistory.Add(new ValuePair<int, int>(kills, deaths));

        try
        {
            PlayerPrefs.SetString(current.HistoryKey, SavePrefs.ConvertToHex(SavePrefs.SerializeToBytes<List<ValuePair<int, int>>>(matchesHistory)));
        }catch(Exception e)
        {
            
        }
    }

    /// <summary>
    /// Pools kills and deaths over the whole history rather than averaging per-match ratios; deaths
    /// are floored at 1 and the result is clamped to 0..10. For example, four (3,1) entries plus
    /// (5,2) give 17/6 ≈ 2.83.
    /// </summary>
    public static float GetSkill()
    {
        Init();

        int k = 0;
        int d = 0;
        for(int i = 0; i < matchesHistory.Count; i++)
        {
            k += matchesHistory[i].Key;
            d += matchesHistory[i].Value;
        }
        if (d <= 0)
            d = 1;

        float result = (float)k / d;
        if (result < 0)
            result = 0;
        if (result > 10)
            result = 10;

        return result;
    }

    #endregion

    /// <summary>
    /// Returns one difficulty value per requested bot.
    /// </summary>
    public static float[] GetDifficulty(int count)
    {
        Init();
        return current.CalcDifficulty(count);
    }


    /// <summary>
    /// While the saved "HungarTutorial" int is below 13, each bot gets a value in
    /// minDifficulty..minDifficulty+RandomScatter and the history is ignored.
    /// </summary>
    private float[] CalcDifficulty(int count)
    {
        float[] result = new float[count];
        if(SavePrefs.GetInt("HungarTutorial") < 13)
        {
            for (int i = 0; i < result.Length; i++)
                result[i] = Random.Range(minDifficulty, minDifficulty + RandomScatter);
            return FinishCalcDifficulty(result);
        }


        // Same pooled kill/death ratio as GetSkill, but without the 0..10 clamp.
        int k = 0;
        int d = 0;
        for (int i = 0; i < matchesHistory.Count; i++)
        {
            k += matchesHistory[i].Key;
            d += matchesHistory[i].Value;
        }
        if (d <= 0)
            d = 1;


        // Past 2×HistoryLenght wins, skill is 0.25 + 0.075×ratio, so ratio 2 gives 0.40. Otherwise
        // the divisor is 10 + (20 − wins×10/HistoryLenght): with HistoryLenght 5 and 0 wins, ratio
        // 2 gives 0.25 + 1.5/30 = 0.30. The divisor falls to 10 exactly at the threshold, so the
        // two branches meet there.
        float skillPoint = minDifficulty;
        if(PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon) > HistoryLenght * 2)
        {
            skillPoint += 0.75f * ((float)k / d) / 10f;
        }else
        {
            float winCoef = 20 + (-PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon) * (10f / HistoryLenght));
            skillPoint += 0.75f * ((float)k / d) / (10f + winCoef);
        }

        // Each bot shares the same skill point and differs only by its own random scatter.
        for (int i = 0; i < result.Length; i++)
            result[i] = skillPoint + Random.Range(0, RandomScatter);

        return FinishCalcDifficulty(result);
    }

    private float[] FinishCalcDifficulty(float[] diffs)
    {
        // One random bot receives BestBotBonus before clamping, so the bonus can push it into the
        // top band.
        int weakId = Random.Range(0, diffs.Length);
        diffs[weakId] += BestBotBonus;

        //map для диффкульти ии
        for (int i = 0; i < diffs.Length; i++)
        {
            // Values above 0.95 are re-rolled into 0.95..1.0 instead of capped, and values below
            // 0.1 are raised to 0.1, so results stay within 0.1..1.0.
            if (diffs[i] > 0.95f)
                diffs[i] = 0.95f + Random.Range(0, 0.05f);
            else if (diffs[i] < 0.1f)
                diffs[i] = 0.1f;
        }
        return diffs;
    }

    public static float Health
    {
        get
        {
            // Returns 0.35 while the saved "HungarTutorial" int is below 13.
            if (SavePrefs.GetInt("HungarTutorial") < 13)
            {
                return 0.35f;
            }

            // Rating combines lifetime deathmatch kills with the current game's DuelTanksDestroyed
            // when a GameController and its counter exist.
            float myRating = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill);
            if (GameController.instance != null)
                if(GameController.GameStatsCounter != null)
                    myRating += GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.DuelTanksDestroyed);

            // Fewer than 10 combined kills fixes the multiplier at 0.7 regardless of deaths.
            if (myRating < 10)
                return 0.7f;

            float myDeaths = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death);
            if (GameController.instance != null)
                if(GameController.GameStatsCounter != null)
                    myDeaths += GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.Deaths);


            // Zero deaths or a ratio above 10 caps the value at 1.15; otherwise it is 0.7 +
            // 0.045×ratio, so ratio 4 gives 0.88, and the line reaches the cap exactly at ratio
            // 10.
            if (myDeaths <= 0 || myRating / myDeaths > 10)
                return 0.7f + 0.3f * 1.5f;
            return 0.7f + ((0.3f / 10f  *1.5f) * (myRating / myDeaths));
        }
    }

    public static float Damage
    {
        get
        {
            // Returns 0.3 while the saved "HungarTutorial" int is below 13.
            if (SavePrefs.GetInt("HungarTutorial") < 13)
            {
                return 0.3f;
            }

            float myRating = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill);
            if (GameController.instance != null)
                if(GameController.GameStatsCounter != null)
                    myRating += GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.DuelTanksDestroyed);

            // Fewer than 10 combined kills fixes damage at 0.5.
            if (myRating < 10)
                return 0.5f;

            float myDeaths = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death);
            if (GameController.instance != null)
                if(GameController.GameStatsCounter != null)
                    myDeaths += GameController.GameStatsCounter.GetStats(GameStatsCounter.StatType.Deaths);


            // Zero deaths or a ratio above 10 caps damage at 1.35; otherwise it is 0.5 +
            // 0.085×ratio, so ratio 4 gives 0.84.
            if (myDeaths <= 0 || myRating / myDeaths > 10)
                return 0.5f + 0.5f * 1.7f;
            return 0.5f + ((0.5f / 10f*1.7f) * (myRating / myDeaths));
        }
    }


    /// <summary>
    /// что б длаже без интернеа стратегия работала
    /// </summary>
    public static BotStrenght GetBotStrenght(int matchNum, int botNum)
    {
        // Out-of-range indices are clamped to the first or last available match and bot, so later
        // matches reuse the last defined row; any exception while looking them up returns null.
        try
        {
            if (matchNum < 0)
                matchNum = 0;
            if (matchNum >= current.BotStrenght.Count)
                matchNum = current.BotStrenght.Count - 1;

            if (botNum < 0)
                botNum = 0;
            if (botNum >= current.BotStrenght[matchNum].BotStrenghts.Count)
                botNum = current.BotStrenght[matchNum].BotStrenghts.Count - 1;

            return current.BotStrenght[matchNum].BotStrenghts[botNum];
        }catch(System.Exception e)
        {
            return null;
        }
    }

    /// <summary>
    /// Yields 0 when the lookup fails, because calling GetValue on the null result throws and is
    /// caught here.
    /// </summary>
    public static float GetBotStrenghtValue(int matchNum, int botNum, float difficulty)
    {
        try
        {
            return GetBotStrenght(matchNum, botNum).GetValue(difficulty);
        }catch (System.Exception e)
        {
            return 0;
        }
    }

    /// <summary>
    /// Downloads the strength table with a 2-second budget, counted down by frame deltaTime. On
    /// timeout or a request error it disposes the request, destroys the host object and leaves the
    /// current table untouched.
    /// </summary>
    private static IEnumerator LoadFromGD()
    {
        float timeToLoad = 2f;
        bool failed = false;

        // Address comes from the BOT_SHEET environment variable, with a fixed fallback when that
        // variable is unset.
        string url = Environment.GetEnvironmentVariable("BOT_SHEET") ?? "https://docs.google.com/spreadsheets/d/e/YOUR_SHEET_ID/pub?output=tsv";
        WWW www = new WWW(url);
        while(!www.isDone)
        {
            if(timeToLoad <= 0)
            {
                failed = true;
                break;
            }
            timeToLoad -= Time.deltaTime;
            yield return null;
        }

        if(failed || !string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            Destroy(current.loadObject.gameObject);
            yield break;
        }






        BotStrenghtMatch lastStrenghtLoad = null;

        string[] data = www.text.Split('\n');
        for(int i = 0; i < data.Length; i++)
        {
            string[] lineData = data[i].Split('\t');
            if (lineData.Length < 1)
                continue;
            if (string.IsNullOrEmpty(lineData[0]))
                continue;

            switch (lineData[0])
            {
                case "match":
                    {
                        int matchNum = (int)Convert.ToSingle(lineData[1].Replace(',', '.'), CultureInfo.InvariantCulture) - 1;
                        while (current.BotStrenght.Count < matchNum + 1)
                            current.BotStrenght.Add(new BotStrenghtMatch());

                        lastStrenghtLoad = current.BotStrenght[matchNum];
                    }
                    break;
                default:
                    {
                        int strenghtNum = (int)Convert.ToSingle(lineData[0].Replace(',', '.'), CultureInfo.InvariantCulture) - 1;
                        if (lastStrenghtLoad.BotStrenghts == null)
                            lastStrenghtLoad.BotStrenghts = new List<BotStrenght>();
                        while (lastStrenghtLoad.BotStrenghts.Count < strenghtNum + 1)
                            lastStrenghtLoad.BotStrenghts.Add(new BotStrenght());

                        lastStrenghtLoad.BotStrenghts[strenghtNum].Min = Convert.ToSingle(lineData[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                        lastStrenghtLoad.BotStrenghts[strenghtNum].Max = Convert.ToSingle(lineData[2].Replace(',', '.'), CultureInfo.InvariantCulture);
                        lastStrenghtLoad.BotStrenghts[strenghtNum].DifficultyCoef = Convert.ToSingle(lineData[3].Replace(',', '.'), CultureInfo.InvariantCulture);
                        lastStrenghtLoad.BotStrenghts[strenghtNum].AdditionValue = Convert.ToSingle(lineData[4].Replace(',', '.'), CultureInfo.InvariantCulture);

                        // A behavior word other than the three below leaves that bot's previous
                        // BehaviorType unchanged.
                        switch (lineData[5])
                        {
                            case "normal":
                                lastStrenghtLoad.BotStrenghts[strenghtNum].BehaviorType = global::BotStrenght.BotBehaviorType.Normal;
                                break;
                            case "agressive":
                                lastStrenghtLoad.BotStrenghts[strenghtNum].BehaviorType = global::BotStrenght.BotBehaviorType.Agressive;
                                break;
                            case "fearful":
                                lastStrenghtLoad.BotStrenghts[strenghtNum].BehaviorType = global::BotStrenght.BotBehaviorType.Fearful;
                                break;
                        }
                    }
                    break;
            }

        }
        // Host cleanup happens before caching, so a failure while saving cannot keep the host
        // object alive.
        www.Dispose();
        Destroy(current.loadObject.gameObject);

        try
        {
            // Stores the merged table under the same hashed key and encryption that Init reads on
            // the next launch.
            string key = SavePrefs.SHA1("BotDiffculityBotStrenght");
            PlayerPrefs.SetString(key, SavePrefs.ConvertToHex(SavePrefs.EncryptByRijndael(SavePrefs.SerializeToBytes(current.BotStrenght))));
        }
        catch (Exception e)
        {

        }
    }
}

[Serializable]
public class DifficultyPoint
{
    public int Point;
    public float Value;
}

[Serializable]
public class BotStrenght
{
    public float Min;
    public float Max;

    //здесь на сколько коэффициент сложности действует.
    //на этот коэффициент изменения не действуют в любом случае
    public float DifficultyCoef;

    /// <summary>
    /// Flat amount added after the random roll in GetValue.
    /// </summary>
    public float AdditionValue;

    /// <summary>
    /// Rolls between Min and Max×(1 − coef + coef×difficulty), then adds AdditionValue. With Max
    /// 10, coef 0.5 and difficulty 0.4 the upper bound is 7, and difficulty 1 restores the full
    /// Max.
    /// </summary>
    public float GetValue(float difficulty)
    {
        return Random.Range(Min, Max * (1 - DifficultyCoef) + Max * (DifficultyCoef * (difficulty))) + AdditionValue;
    }

    public BotBehaviorType BehaviorType;

    public enum BotBehaviorType
    {
        Normal,
        Agressive,
        Fearful,
    }
}

[Serializable]
public class BotStrenghtMatch
{
    /// <summary>
    /// Bots of one match, at index sheet number minus one.
    /// </summary>
    public List<BotStrenght> BotStrenghts;
}
