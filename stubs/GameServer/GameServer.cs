// The stand-in for the game's server: answers the statements SQLCommand sends, from its own memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

// Takes req=<statement> from a GET query or a form POST body; answers a line of column names, then
// one tab-separated line per row. An unknown function or a malformed statement gets HTTP 400.
public class GameServer
{
    // The updateUser arguments, in the order DataBaseManager.SendPlayerInfo sends them.
    private static readonly string[] PlayerColumns = { "id", "name", "exp", "region", "equip", "tank", "tech", "gamestart", "gamewon", "death", "kill", "accu", "moneygain" };
    private static readonly int[] IntArguments = { 2, 5, 7, 8, 9, 10, 12 };

    private readonly string _version;
    private readonly string _lockVersion;
    private readonly object _lock = new object();
    private readonly List<string[]> _players = new List<string[]>();
    private readonly Dictionary<string, int> _toldLeagues = new Dictionary<string, int>();
    private readonly Dictionary<string, string[]> _saves = new Dictionary<string, string[]>();
    private HttpListener _listener;
    private Thread _thread;

    public GameServer(string version, string lockVersion)
    {
        _version = version;
        _lockVersion = lockVersion;
    }

    public void Start(int port)
    {
        _listener = new HttpListener();
        _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        _listener.Start();
        _thread = new Thread(Listen) { IsBackground = true };
        _thread.Start();
    }

    public void Stop()
    {
        if (_listener == null)
        {
            return;
        }
        _listener.Close();
        _thread.Join();
        _listener = null;
    }

    private void Listen()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            Serve(context);
        }
    }

    private void Serve(HttpListenerContext context)
    {
        int status = 400;
        string text = "bad request";
        try
        {
            string body = string.Empty;
            if (context.Request.HttpMethod == "POST")
            {
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
            }
            string raw = context.Request.RawUrl;
            string statement = Statement(body) ?? Statement(raw.Substring(raw.IndexOf('?') + 1));
            List<string> args = new List<string>();
            string name = statement == null ? null : Parse(statement, args);
            string answer = name == null ? null : Answer(name, args);
            if (answer != null)
            {
                status = 200;
                text = answer;
            }
        }
        catch (Exception e)
        {
            status = 500;
            text = e.Message;
        }
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (Exception)
        {
            // The client went away or the server stopped: nothing left to answer.
        }
    }

    // The value of req=, without the &time=..&hash=.. that GetSecurityPrefix appends.
    private static string Statement(string query)
    {
        int at = ("&" + query).IndexOf("&req=");
        if (at < 0)
        {
            return null;
        }
        string value = query.Substring(at + 4);
        foreach (string marker in new[] { "&time=", "&hash=" })
        {
            int cut = value.LastIndexOf(marker);
            value = cut >= 0 ? value.Substring(0, cut) : value;
        }
        return WebUtility.UrlDecode(value);
    }

    // "select * from f('a''b',1,-2.5);" gives "f" and [a'b, 1, -2.5]; null when malformed.
    private static string Parse(string statement, List<string> args)
    {
        int open = statement.IndexOf('(');
        int start = open;
        while (start > 0 && (char.IsLetterOrDigit(statement[start - 1]) || statement[start - 1] == '_'))
        {
            start--;
        }
        if (open < 0 || start == open)
        {
            return null;
        }
        int i = open + 1;
        while (true)
        {
            while (i < statement.Length && char.IsWhiteSpace(statement[i]))
            {
                i++;
            }
            if (i >= statement.Length)
            {
                return null;
            }
            if (statement[i] == ')' && args.Count == 0)
            {
                break;
            }
            StringBuilder arg = new StringBuilder();
            bool quoted = statement[i] == '\'';
            if (quoted)
            {
                for (i++; ; i++)
                {
                    if (i >= statement.Length)
                    {
                        return null;
                    }
                    if (statement[i] == '\'' && !(i + 1 < statement.Length && statement[i + 1] == '\''))
                    {
                        i++;
                        break;
                    }
                    arg.Append(statement[i]);
                    i += statement[i] == '\'' ? 1 : 0;
                }
            }
            for (; i < statement.Length && statement[i] != ',' && statement[i] != ')'; i++)
            {
                if (quoted && !char.IsWhiteSpace(statement[i]))
                {
                    return null;
                }
                arg.Append(quoted ? string.Empty : statement[i].ToString());
            }
            args.Add(quoted ? arg.ToString() : arg.ToString().Trim());
            if (i >= statement.Length)
            {
                return null;
            }
            if (statement[i++] == ')')
            {
                break;
            }
        }
        return statement.Substring(start, open - start);
    }

    private string Answer(string name, List<string> args)
    {
        lock (_lock)
        {
            switch (name.ToLowerInvariant())
            {
                case "getversion":
                    return Table(new[] { "version" }, new[] { new[] { _version } });
                case "getlockversion":
                    return Table(new[] { "version" }, new[] { new[] { _lockVersion } });
                case "updateuser":
                    return UpdateUser(args);
                case "gettop":
                    return args.Count < 1 ? null : Top(null);
                case "gettoplocal":
                    return args.Count < 2 ? null : Top(args[1]);
                case "getbots":
                    return Bots(args);
                case "getweekleaguerewardstest":
                    return args.Count < 1 ? null : League(args[0], true);
                case "getweekleagueexp":
                    return args.Count < 1 ? null : League(args[0], false);
                case "getsaveversion":
                    return args.Count < 1 ? null : Save(args[0], 0, "version");
                case "getsave":
                    return args.Count < 1 ? null : Save(args[0], 1, "save");
                case "setsave":
                    return SetSave(args);
                default:
                    return null;
            }
        }
    }

    private string UpdateUser(List<string> args)
    {
        if (args.Count != PlayerColumns.Length || IntArguments.Any(i => !long.TryParse(args[i], out _)) || !IsNumber(args[11]))
        {
            return null;
        }
        int kept = _players.FindIndex(p => p[0] == args[0]);
        if (kept >= 0)
        {
            _players[kept] = args.ToArray();
        }
        else
        {
            _players.Add(args.ToArray());
        }
        return Table(new[] { "id" }, new[] { new[] { args[0] } });
    }

    // Kept players by total exp, highest first; within a region when one is given.
    private List<string[]> Ranked(string region)
    {
        return _players.Where(p => region == null || p[3] == region).OrderByDescending(Exp).ToList();
    }

    private static long Exp(string[] player)
    {
        return long.Parse(player[2]);
    }

    private static bool IsNumber(string value)
    {
        return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
    }

    // The league a player is in: world places split in thirds, 2 the top third, 0 the bottom.
    private Dictionary<string, int> Leagues()
    {
        List<string[]> ranked = Ranked(null);
        int n = ranked.Count;
        Dictionary<string, int> leagues = new Dictionary<string, int>();
        for (int i = 0; i < n; i++)
        {
            leagues[ranked[i][0]] = i + 1 <= n / 3 ? 2 : i + 1 <= 2 * n / 3 ? 1 : 0;
        }
        return leagues;
    }

    private string Top(string region)
    {
        Dictionary<string, int> leagues = Leagues();
        List<string[]> ranked = Ranked(region);
        string[] columns = PlayerColumns.Concat(new[] { "league", "place" }).ToArray();
        return Table(columns, ranked.Select((p, i) => p.Concat(new[] { leagues[p[0]].ToString(), (i + 1).ToString() }).ToArray()));
    }

    // getBots(fromExp, toExp, count[, 'id']): kept players in the exp range, at most count.
    private string Bots(List<string> args)
    {
        if (args.Count < 3 || !IsNumber(args[0]) || !IsNumber(args[1]) || !IsNumber(args[2]))
        {
            return null;
        }
        double from = double.Parse(args[0], CultureInfo.InvariantCulture);
        double to = double.Parse(args[1], CultureInfo.InvariantCulture);
        int count = (int)double.Parse(args[2], CultureInfo.InvariantCulture);
        string asking = args.Count > 3 ? args[3] : null;
        Dictionary<string, int> leagues = Leagues();
        IEnumerable<string[]> rows = Ranked(null).Where(p => Exp(p) >= from && Exp(p) <= to && p[0] != asking).Take(Math.Max(count, 0))
            .Select(p => p.Concat(new[] { leagues[p[0]].ToString() }).ToArray());
        return Table(PlayerColumns.Concat(new[] { "league" }).ToArray(), rows);
    }

    // reward: 2 when the league went up since the league last told by getWeekLeagueRewardsTest
    // (0 at first), 0 when it went down, empty (no reward due) when unchanged.
    private string League(string id, bool tell)
    {
        string[] columns = { "league", "reward" };
        int league;
        if (!Leagues().TryGetValue(id, out league))
        {
            return Table(columns, new string[0][]);
        }
        int told;
        _toldLeagues.TryGetValue(id, out told);
        string reward = league > told ? "2" : league < told ? "0" : string.Empty;
        if (tell)
        {
            _toldLeagues[id] = league;
        }
        return Table(columns, new[] { new[] { league.ToString(), reward } });
    }

    private string Save(string id, int field, string column)
    {
        string[] save;
        bool kept = _saves.TryGetValue(id, out save);
        return Table(new[] { column }, kept ? new[] { new[] { save[field] } } : new string[0][]);
    }

    // SetSave('id','version','base64'): a '+' decoded to ' ' from an unescaped body is put back.
    private string SetSave(List<string> args)
    {
        if (args.Count != 3 || !long.TryParse(args[1], out _))
        {
            return null;
        }
        _saves[args[0]] = new[] { args[1], args[2].Replace(' ', '+') };
        return Table(new[] { "version" }, new[] { new[] { args[1] } });
    }

    private static string Table(string[] columns, IEnumerable<string[]> rows)
    {
        StringBuilder text = new StringBuilder(string.Join("\t", columns));
        foreach (string[] row in rows)
        {
            text.Append('\n').Append(string.Join("\t", row.Select(v => v.Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' '))));
        }
        return text.ToString();
    }
}
