/*
 * Builds SQL text for the game server's stored functions, runs it one command at a time through a
 * first-in, first-out queue, and turns the tab-separated rows that come back into player
 * snapshots. Each request builder except CheckVersion first needs versionChecked to be true and a
 * player ID to exist, so CheckVersion must succeed before saves, stats, bots or tops are
 * exchanged. ExecuteSQLCommand starts a command only when none is in flight, and SQLCommand calls
 * SQLCommandOver when it ends, which starts the next queued one. Results reach callers as string
 * columns and rows, and IDs, names and regions pass through EscapeSqlString before they are
 * spliced into quoted literals.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class DataBaseManager
{
    /// <summary>
    /// One player's row from the server, or the local player's state from GetCurrentPlayerSnapshot;
    /// fields a row lacks keep their defaults, and PlayerParams stays unset after the parameterless
    /// constructor.
    /// </summary>
    public class PlayerSnapshot
    {
        public string ID;
        public PlayerParams PlayerParams;
        public int Experience;
        public int[] Technologies;
        public int GameWon;
        public int GameStart;
        public int Deaths;
        public int Kills;
        public double Accuracy;
        public int MoneyGain;

        /// <summary>
        /// Walks columns and data in step, so data needs at least as many entries as columns or the
        /// index throws. Empty names or cells are skipped, unknown names are ignored, and a
        /// repeated column name lets the later cell win. Bad numeric text makes Convert throw;
        /// GetBotsParams catches that for each row.
        /// </summary>
        public PlayerSnapshot(string[] columns, string[] data)
        {
            PlayerParams = new PlayerParams();

            for (int i = 0; i < columns.Length; i++)
            {
                if (string.IsNullOrEmpty(columns[i]) || string.IsNullOrEmpty(data[i]))
                {
                    continue;
                }

                switch (columns[i])
                {
                    case "id":
                        ID = data[i];
                        break;
                    case "name":
                        PlayerParams.Name = data[i];
                        break;
                    case "exp":
                        Experience = Convert.ToInt32(data[i]);
                        // Finds the highest level whose cumulative threshold the experience
                        // reaches: the loop stops at the first level not yet reached, then steps
                        // back one. With thresholds 0, 100, 300 and 150 exp, the loop ends at 2
                        // and the level is 1; exp below the level-0 threshold gives -1.
                        int level = 0;
                        while (Experience >= Constants.AllExpToLevel(level))
                        {
                            level++;
                        }
                        level--;
                        PlayerParams.Level = level;
                        break;
                    case "region":
                        PlayerParams.Region = data[i];
                        break;
                    case "equip":
                        PlayerParams.EquipedCards = StringToMass(data[i]).ToList();
                        break;
                    case "tank":
                        PlayerParams.TankID = Convert.ToInt32(data[i]);
                        // A tank ID past the end of the tank list, or a tank whose level
                        // requirement value is negative, falls back to tank 0.
                        if (TankParamsList.Instant.TankParams.Length <= PlayerParams.TankID ||
                            TankParamsList.GetTank(PlayerParams.TankID).Requirements.Type == RequirementType.ReqType.Level && TankParamsList.GetTank(PlayerParams.TankID).Requirements.Value < 0)
                        {
                            PlayerParams.TankID = 0;
                        }
                        break;
                    case "tech":
                        Technologies = StringToMass(data[i]);
                        break;
                    case "gamestart":
                        GameStart = Convert.ToInt32(data[i]);
                        break;
                    case "gamewon":
                        GameWon = Convert.ToInt32(data[i]);
                        break;
                    case "death":
                        Deaths = Convert.ToInt32(data[i]);
                        break;
                    case "kill":
                        Kills = Convert.ToInt32(data[i]);
                        break;
                    case "accu":
                        // The invariant culture makes a '.' decimal point read the same on any
                        // device locale.
                        Accuracy = Convert.ToSingle(data[i], CultureInfo.InvariantCulture);
                        break;
                    case "moneygain":
                        MoneyGain = Convert.ToInt32(data[i]);
                        break;
                    case "league":
                        PlayerParams.League = Convert.ToInt32(data[i]);
                        break;
                }
            }
        }

        public PlayerSnapshot() { }
    }
    /// <summary>
    /// The base constructor parses the row first; this scan then runs from the last column backward
    /// and stops at the first place cell, so with repeated place columns the last one wins.
    /// </summary>
    public class PlayerSnapshotWithPlace : PlayerSnapshot
    {
        public int Place;

        public PlayerSnapshotWithPlace(string[] columns, string[] data) : base(columns, data)
        {
            for (int i = columns.Length - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(columns[i]) || string.IsNullOrEmpty(data[i]))
                {
                    continue;
                }

                if (columns[i] == "place")
                {
                    Place = Convert.ToInt32(data[i]);
                    break;
                }
            }
        }
    }

    public class PlayerSnapshotWithPlaceAndDelta : PlayerSnapshot
    {
        public int Place;
        public int DeltaExp;
        public int DeltaKill;
        public int DeltaWon;

        /// <summary>
        /// Scans backward without stopping, so with a repeated column the earliest cell is assigned
        /// last and wins, the reverse of the base constructor.
        /// </summary>
        public PlayerSnapshotWithPlaceAndDelta(string[] columns, string[] data) : base(columns, data)
        {
            for (int i = columns.Length - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(columns[i]) || string.IsNullOrEmpty(data[i]))
                {
                    continue;
                }

                switch (columns[i])
                {
                    case "place":
                        Place = Convert.ToInt32(data[i]);
                        break;
                    case "deltaexp":
                        DeltaExp = Convert.ToInt32(data[i]);
                        break;
                    case "deltakill":
                        DeltaKill = Convert.ToInt32(data[i]);
                        break;
                    case "deltawon":
                        DeltaWon = Convert.ToInt32(data[i]);
                        break;
                }
            }
        }
    }

    public class LeagueAndReward
    {
        public int League;
        public bool RewardGain;
        public int RewardIndex;

        public LeagueAndReward()
        {
            League = 0;
            RewardGain = false;
            RewardIndex = 0;
        }

        /// <summary>
        /// RewardGain turns true only when the row has a non-empty reward cell, which also sets
        /// RewardIndex; otherwise both keep their default values. Repeated columns resolve to the
        /// earliest cell, as the scan runs backward.
        /// </summary>
        public LeagueAndReward(string[] columns, string[] data)
        {
            for (int i = columns.Length - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(columns[i]) || string.IsNullOrEmpty(data[i]))
                {
                    continue;
                }

                switch (columns[i])
                {
                    case "league":
                        League = Convert.ToInt32(data[i]);
                        break;
                    case "reward":
                        RewardIndex = Convert.ToInt32(data[i]);
                        RewardGain = true;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Ends in '?', so SQLCommand appends the query straight after it for GET requests.
    /// </summary>
    public const string ServerAdress = "http://game-server.example/v3.php?";
    /// <summary>
    /// Name of the query parameter that carries the URL-escaped command text.
    /// </summary>
    public const string HttpRequestPrefix = "req=";
    /// <summary>
    /// Filled by GetBotsParams; replaced only when a bot query returns rows.
    /// </summary>
    public static List<PlayerSnapshot> BotsParams = new List<PlayerSnapshot>();
    public static List<PlayerSnapshot> Users = new List<PlayerSnapshot>();

    /// <summary>
    /// Command now in flight, or null when idle; together with commandsQueue it keeps at most one
    /// request running, in submission order.
    /// </summary>
    private static SQLCommand currentCommand;
    private static List<SQLCommand> commandsQueue = new List<SQLCommand>();

    #region Init

    /// <summary>
    /// Set only by CheckVersionHandler once the server's lock version is no newer than the app's;
    /// InitDataBase clears it. While false, the request methods skip the server and answer with
    /// defaults or nothing.
    /// </summary>
    private static bool versionChecked = false;

    /// <summary>
    /// Resets the version gate and calls onInitOver before returning. onInitOver must not be null,
    /// since it is called without a check.
    /// </summary>
    public static void InitDataBase(Action onInitOver)
    {
        versionChecked = false;
        onInitOver();
    }

    #endregion Init
    #region Execution

    /// <summary>
    /// currentCommand is set before Execute, so any command submitted while this one is in flight
    /// goes to the queue instead of starting a second request.
    /// </summary>
    public static void ExecuteSQLCommand(SQLCommand command)
    {
        if (currentCommand == null)
        {
            Debug.Log("SQL command send");
            currentCommand = command;
            currentCommand.Execute();
            Debug.Log("SQL command send over");
        }
        else
        {
            Debug.Log("SQL command added to queue");
            commandsQueue.Add(command);
        }
    }

    /// <summary>
    /// SQLCommand.Send calls this when a command ends, failed or not; the argument is not compared
    /// with currentCommand. Clearing first means an empty queue leaves the manager idle, so the
    /// next ExecuteSQLCommand starts at once.
    /// </summary>
    public static void SQLCommandOver(SQLCommand command)
    {
        currentCommand = null;
        if (commandsQueue.Count > 0)
        {
            currentCommand = commandsQueue[0];
            commandsQueue.RemoveAt(0);
            currentCommand.Execute();
        }
    }

    #endregion Execution
    #region SQL Request_Responce
    #region Save

    /// <summary>
    /// Gives onGet the stored version from the first cell of the first row, or 0 when the gate is
    /// closed, the request fails, no row comes back, the cell does not parse, or building the
    /// command throws.
    /// </summary>
    public static void GetSaveVersion(Action<long> onGet)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            onGet?.Invoke(0);
            return;
        }
        try
        {
            StringBuilder command = new StringBuilder();
            command.Append("select * from GetSaveVersion('");
            command.Append(EscapeSqlString(GameCenterManager.PlayerID));
            command.Append("');");

            ExecuteSQLCommand(new SQLCommandGetValues(command.ToString(), (columns, data) =>
            {
                long value = 0;
                if (columns != null && data != null && data.Count > 0)
                {
                    try
                    {
                        value = Convert.ToInt64(data[0][0]);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e);
                    }
                }
                onGet?.Invoke(value);
            }, false));
            Debug.Log("get save version from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.GetSaveVersion sql fail");
            Debug.Log(e);
            onGet?.Invoke(0);
        }
    }

    public static void GetSave(Action<byte[]> onGet)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            onGet?.Invoke(null);
            return;
        }
        try
        {
            StringBuilder command = new StringBuilder();
            command.Append("select * from GetSave('");
            command.Append(EscapeSqlString(GameCenterManager.PlayerID));
            command.Append("');");

            ExecuteSQLCommand(new SQLCommandGetValues(command.ToString(), (columns, data) =>
            {
                // No rows (no save kept) or a failed request hands on null.
                string jsonString = data != null && data.Count > 0 ? data[0][0] : null;
                // The cell is read as Base64, the form SendSave writes. Text that is not valid
                // Base64 makes FromBase64String throw inside this callback, so onGet is not
                // called, while SQLCommand.Send still moves the queue on.
                byte[] saveData = jsonString == null ? null : Convert.FromBase64String(jsonString);
                onGet?.Invoke(saveData);
            }, false));
            Debug.Log("get save from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.GetSave sql fail");
            Debug.Log(e);
            onGet?.Invoke(null);
        }
    }

    /// <summary>
    /// Stores saveData as Base64 together with its version through SetSave, sent by POST, which
    /// puts the query in the request body instead of the URL. Nothing reports back; a null saveData
    /// or other failure is only logged.
    /// </summary>
    public static void SendSave(byte[] saveData, long version)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            return;
        }
        try
        {
            StringBuilder command = new StringBuilder();
            command.Append("select * from SetSave('");
            command.Append(EscapeSqlString(GameCenterManager.PlayerID));
            command.Append("','");
            command.Append(version);
            command.Append("','");
            command.Append(Convert.ToBase64String(saveData));
            command.Append("');");

            ExecuteSQLCommand(new SQLCommandSendOnly(command.ToString(), null, true));
            Debug.Log("send save to sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.SendSave sql fail");
            Debug.Log(e);
        }
    }
    /// <summary>
    /// Maps a hex digit character to its value by character code: '0'..'9' (48..57) minus 48 give
    /// 0..9, and any other character has 87 subtracted, so 'a' (97) gives 10 and 'f' gives 15.
    /// </summary>
    public static int GetHexVal(char hex)
    {
        int val = hex;
        return val - (val < 58 ? 48 : 87);
    }


    #endregion Save
    #region Common

    /// <summary>
    /// Returns at once once the gate is open; otherwise it asks GetLockVersion and leaves the
    /// outcome to CheckVersionHandler.
    /// </summary>
    public static void CheckVersion(Action onCheckOver = null)
    {
        if (versionChecked)
        {
            onCheckOver?.Invoke();
            return;
        }
        ExecuteSQLCommand(new SQLCommandGetValues("select * from GetLockVersion();", (columns, data) =>
        {
            CheckVersionHandler(columns, data, onCheckOver);
        }, false));
    }

    /// <summary>
    /// Takes the highest version in the first column over all rows and compares it with
    /// Application.version through VersionToInt. The callback runs when the app is new enough,
    /// which also opens the gate, and on an empty reply or a parse error, where the gate stays
    /// closed. When the server's version is newer, the update prompt shows and the callback never
    /// runs.
    /// </summary>
    private static void CheckVersionHandler(string[] columns, List<string[]> data, Action onCheckOver)
    {
        if (columns != null && data != null && data.Count > 0)
        {
            int currentVersion = 0;
            try
            {
                for (int i = 0; i < data.Count; i++)
                {
                    int serverVersion = VersionToInt(data[i][0]);
                    if (currentVersion < serverVersion)
                    {
                        currentVersion = serverVersion;
                    }
                }
                int gameVersion = VersionToInt(Application.version);

                if (currentVersion <= gameVersion)
                {
                    versionChecked = true;
                    onCheckOver?.Invoke();
                }
                else
                {
                    UpdateAvaible.ShowStatic(true);
                }
            }
            catch (Exception e)
            {
                onCheckOver?.Invoke();
                Debug.Log("SQL Check Version error");
                Debug.Log(e);
            }
        }
        else
        {
            onCheckOver?.Invoke();
        }
    }

    /// <summary>
    /// Weights each dot-separated part by a power of 100 counted from the right: "(1.2.3)" loses
    /// its parentheses and gives 3 + 2*100 + 1*10000 = 10203. The result depends on the number of
    /// parts, so "1.2" gives 102 while "1.2.0" gives 10200, and a part of 100 or more spills into
    /// the next place. A part that is not a number throws FormatException.
    /// </summary>
    public static int VersionToInt(string version)
    {
        version = version.Trim('(', ')');
        var splitedVersion = version.Split('.');
        int result = 0;
        for (int i = splitedVersion.Length - 1, j = 0; i >= 0; i--, j++)
        {
            result += Convert.ToInt32(splitedVersion[i]) * (int)Mathf.Pow(100, j);
        }
        return result;
    }
    #endregion Common
    #region Multiplayer

    /// <summary>
    /// Pushes the local profile and lifetime stats to updateUser in this order: ID, name, total
    /// exp, region, equipped cards, tank, that tank's technologies, matches started, won, deaths,
    /// kills, accuracy and money gained. Nothing reports back; errors are only logged.
    /// </summary>
    public static void SendPlayerInfo()
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            return;
        }
        try
        {
            // Tanks past the fourth are reported, with their technologies, as tank 0.
            int tankID = (StaticData.PlayerParams.TankID > 3) ? 0 : StaticData.PlayerParams.TankID;
            StringBuilder command = new StringBuilder();
            command.Append("select * from updateUser('");
            command.Append(EscapeSqlString(GameCenterManager.PlayerID));
            command.Append("','");
            command.Append(EscapeSqlString(StaticData.PlayerParams.Name));
            command.Append("',");
            // Total experience is the cumulative threshold of the current level plus the
            // experience gained inside it, the same figure PlayerSnapshot's exp column turns back
            // into a level.
            command.Append((int)(Constants.AllExpToLevel(StaticData.PlayerParams.Level) + PlayerInfo.Get(PlayerInfo.Param.Experience)));
            command.Append(",'");
            command.Append(EscapeSqlString(StaticData.PlayerParams.Region));
            command.Append("','");
            command.Append(MassToString(StaticData.PlayerParams.EquipedCards.ToArray()));
            command.Append("',");
            command.Append(tankID);
            command.Append(",'");
            command.Append(MassToString(StaticData.Technologies[tankID]));
            command.Append("',");
            command.Append((int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart));
            command.Append(',');
            command.Append((int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon));
            command.Append(',');
            command.Append((int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death));
            command.Append(',');
            command.Append((int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill));
            command.Append(',');
            // Hits divided by shots, left at 0 when no shot was fired so there is no division by
            // zero.
            double accuracy = 0;
            if (PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletShot) > 0)
            {
                accuracy = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletHit) / PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletShot);
            }
            // The format gives one to three decimals with '.' as the point, so 0 becomes "0.0" and
            // 0.12345 becomes "0.123".
            command.Append(accuracy.ToString("##0.0##", CultureInfo.InvariantCulture));
            command.Append(',');
            command.Append((int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.MoneyGain));
            command.Append(");");

            ExecuteSQLCommand(new SQLCommandSendOnly(command.ToString()));
            Debug.Log("sql stats sended");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.SendPlayerInfo sql fail");
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Fills BotsParams with real players whose total experience lies near the given level.
    /// onBotsGain does not wait for the reply: it runs at once when the gate is closed or count is
    /// not positive, and otherwise from a two-second timer started before the request, so the list
    /// may still hold the previous bots when it runs.
    /// </summary>
    public static void GetBotsParams(int level, int count, Action onBotsGain)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID) || count <= 0)
        {
            onBotsGain?.Invoke();
            return;
        }
        Timer.StartTimer(2f, () =>
        {
            onBotsGain?.Invoke();
        }, true);
        try
        {
            StringBuilder command = new StringBuilder();
            command.Append("select * from getBots(");
            // from level - 1 to level + 1 exp sum
            float from = Constants.AllExpToLevel(level - 1);
            // The lower bound reaches below the level-1 threshold by a share of this level's
            // threshold that is quadratic in level: about 0.034 at level 1 and 0.138 at level 10
            // (-0.0000557705*100 + 0.0122211*10 + 0.0216634).
            from -= Constants.AllExpToLevel(level) * (-0.0000557705f * level * level + 0.0122211f * level + 0.0216634f);
            float to = Constants.AllExpToLevel(level + 1);
            command.Append(from.ToString("F0"));
            command.Append(',');
            command.Append(to.ToString("F0"));
            command.Append(',');
            command.Append(count);
            command.Append(");");
            ExecuteSQLCommand(new SQLCommandGetValues(command.ToString(), (columns, data) =>
            {
                // An empty or failed reply leaves the previous BotsParams untouched; the list is
                // cleared only when rows arrive.
                if (columns == null || data == null || data.Count == 0)
                {
                    return;
                }
                if (BotsParams == null)
                {
                    BotsParams = new List<PlayerSnapshot>();
                }
                else
                {
                    BotsParams.Clear();
                }

                for (int i = 0; i < data.Count; i++)
                {
                    bool add = false;
                    PlayerSnapshot player = null;
                    try
                    {
                        player = new PlayerSnapshot(columns, data[i]);
                    }
                    catch (Exception) { }
                    // Rows that fail to parse, have no name, or carry the local player's own name
                    // are dropped; the loop below then drops names already taken, so each name
                    // appears once.
                    if (player == null || string.IsNullOrEmpty(player.PlayerParams.Name) || player.PlayerParams.Name == StaticData.PlayerParams.Name)
                    {
                        continue;
                    }

                    for (int j = 0; j < BotsParams.Count; j++)
                    {
                        if (player.PlayerParams.Name == BotsParams[j].PlayerParams.Name)
                        {
                            add = true;
                            break;
                        }
                    }
                    if (add)
                    {
                        continue;
                    }

                    BotsParams.Add(player);
                }
            }, false));
            Debug.Log("get bots from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.GetBotsParams sql fail");
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Hands the raw getTop rows to onTopGain unparsed. With the gate closed onTopGain is never
    /// called, and on a failed request it gets null columns and rows.
    /// </summary>
    public static void GetTop(Action<string[], List<string[]>> onTopGain)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            return;
        }
        try
        {
            StringBuilder command = new StringBuilder();
            command.Append("select * from getTop('");
            command.Append(EscapeSqlString(GameCenterManager.PlayerID));
            command.Append("');");

            ExecuteSQLCommand(new SQLCommandGetValues(command.ToString(), onTopGain, false));
            Debug.Log("get top from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.GetTop sql fail");
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Same as GetTop, narrowed to the local player's region.
    /// </summary>
    public static void GetTopLocal(Action<string[], List<string[]>> onTopGain)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            return;
        }
        try
        {
            StringBuilder command = new StringBuilder();
            command.Append("select * from getTopLocal('");
            command.Append(EscapeSqlString(GameCenterManager.PlayerID));
            command.Append("','");
            command.Append(EscapeSqlString(StaticData.PlayerParams.Region));
            command.Append("');");

            ExecuteSQLCommand(new SQLCommandGetValues(command.ToString(), onTopGain, false));
            Debug.Log("get local top from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.GetTopLocal sql fail");
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Passes the getWeekLeagueRewardsTest rows to onGain as they come; the gate and failure cases
    /// match GetTop.
    /// </summary>
    public static void GetMyLeague(Action<string[], List<string[]>> onGain)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            return;
        }
        try
        {
            StringBuilder command = new StringBuilder();
            command.Append("select * from getWeekLeagueRewardsTest('");
            command.Append(EscapeSqlString(GameCenterManager.PlayerID));
            command.Append("');");

            ExecuteSQLCommand(new SQLCommandGetValues(command.ToString(), onGain, false));
            Debug.Log("get local top from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.GetTopLocal sql fail");
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Like GetMyLeague, for getWeekLeagueExp.
    /// </summary>
    public static void GetWeekLeague(Action<string[], List<string[]>> onGain)
    {
        if (!versionChecked || string.IsNullOrEmpty(GameCenterManager.PlayerID))
        {
            return;
        }
        try
        {
            StringBuilder command = new StringBuilder();
            command.Append("select * from getWeekLeagueExp('");
            command.Append(EscapeSqlString(GameCenterManager.PlayerID));
            command.Append("');");

            ExecuteSQLCommand(new SQLCommandGetValues(command.ToString(), onGain, false));
            Debug.Log("get local top from sql done");
        }
        catch (Exception e)
        {
            Debug.Log("Exception: DataBaseManager.GetWeekLeague sql fail");
            Debug.Log(e);
        }
    }

    #endregion Multiplayer
    #endregion SQL Request_Responce

    public static void GetPlayersByParams(string name = "", string region = "", int level = -1, int league = -1)
    {
    }

    /// <summary>
    /// Builds the local player's snapshot from in-memory state with no server call, using the same
    /// figures as SendPlayerInfo. Unlike SendPlayerInfo, Technologies come from the current TankID
    /// without folding high tank IDs to 0.
    /// </summary>
    public static PlayerSnapshot GetCurrentPlayerSnapshot()
    {
        PlayerSnapshot snapshot = new PlayerSnapshot();

        double accuracy = 0;
        if (PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletShot) > 0)
        {
            accuracy = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletHit) / PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.BulletShot);
        }

        snapshot.ID = GameCenterManager.PlayerID;
        snapshot.PlayerParams = StaticData.PlayerParams;
        snapshot.Experience = (int)(Constants.AllExpToLevel(StaticData.PlayerParams.Level) + PlayerInfo.Get(PlayerInfo.Param.Experience));
        snapshot.Technologies = StaticData.Technologies[StaticData.PlayerParams.TankID];
        snapshot.GameWon = (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon);
        snapshot.GameStart = (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart);
        snapshot.Deaths = (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death);
        snapshot.Kills = (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill);
        snapshot.Accuracy = accuracy;
        snapshot.MoneyGain = (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.MoneyGain);

        return snapshot;
    }

    #region Helpers
    private static char seporator = '|';
    /// <summary>
    /// Joins elements with '|' and no trailing separator: [3, 1, 4] gives "3|1|4", and an empty
    /// array gives an empty string. StringToMass reads this form back.
    /// </summary>
    private static string MassToString<T>(T[] list)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < list.Length; i++)
        {
            sb.Append(list[i]);
            if (i < list.Length - 1)
            {
                sb.Append(seporator);
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Splits on '|' and parses each piece. An empty piece throws, so an empty string cannot be
    /// read; PlayerSnapshot avoids that by skipping empty cells.
    /// </summary>
    private static int[] StringToMass(string data)
    {
        string[] stringArray = data.Split(seporator);
        int[] intArray = new int[stringArray.Length];
        for (int i = 0; i < stringArray.Length; i++)
        {
            intArray[i] = Convert.ToInt32(stringArray[i]);
        }
        return intArray;
    }

    /// <summary>
    /// Doubles each single quote so the value stays inside its quoted SQL literal: it's becomes
    /// it''s. Null comes back as null, which StringBuilder.Append adds as nothing.
    /// </summary>
    private static string EscapeSqlString(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    #endregion Helpers

    #region SecurityHelpers

    /// <summary>
    /// Builds the &amp;time=...&amp;hash=... tail of a request. The time is SynchronizedTime when
    /// initialized, else device UTC, in the "u" format. The hash is SHA-1 over a fixed prefix, the
    /// SecurityKey resource's key, the CertificateSHA1Fingerprint value, the raw command text and
    /// that time string, written as 40 lowercase hex digits. The command is hashed before
    /// SQLCommand URL-escapes it.
    /// </summary>
    public static string GetSecurityPrefix(string data)
    {
        StringBuilder post = new StringBuilder();
        string ustime = (SynchronizedTime.Initialized ? SynchronizedTime.Time : DateTime.UtcNow).ToString("u");
        post.Append("&time=");
        post.Append(ustime);
        byte[] hashData = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes("YOUR_SECRET_KEY" + Resources.Load<SecurityKey>("SecurityKey").Key + CertificateSHA1Fingerprint.getCertificateSHA1Fingerprint() + data + ustime));
        post.Append("&hash=");
        StringBuilder hash = new StringBuilder();
        for (int i = 0; i < hashData.Length; i++)
        {
            hash.Append(hashData[i].ToString("x2"));
        }
        post.Append(hash);
        return post.ToString();
    }
    #endregion
}
