// Stands in for the game's server: the plain GETs (pings, runtime.json, wotdConfig.json, dailyBingoHuntConfig.json,
// leaderboardConfig.json, word definitions), served from the JSON files in Data/.
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;

public partial class GameServer
{
    private void AnswerGet(WebExchange exchange, Uri uri)
    {
        if (AnswerUploaded(exchange, uri))
        {
            return;
        }
        string path = uri.AbsolutePath;
        string text = null;
        switch (path.Substring(path.LastIndexOf('/') + 1))
        {
            case "ping": text = ""; break;
            case "runtime.json": text = ReadData("runtime.json"); break;
            case "wotdConfig.json": text = WithDays(ReadData("wotdConfig.json"), "_version", "_wordList", "dailyWords", true); break;
            case "dailyBingoHuntConfig.json": text = WithDays(ReadData("dailyBingoHuntConfig.json"), "version", "rackList", "dailyRacks", false); break;
            case "leaderboardConfig.json": text = WithWeeks(ReadData("leaderboardConfig.json")); break;
        }
        if (path.Contains("/dictionary/"))
        {
            text = Definition(WebUtility.UrlDecode(path.Substring(path.LastIndexOf('/') + 1)));
        }

        if (text == null)
        {
            Reply(exchange, 404, "");
        }
        else
        {
            Reply(exchange, 200, text);
        }
    }

    private static string ReadData(string name)
    {
        string path = Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "Data", name);
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }

    /// <summary>How many days after today the served dated configs (the hunt's racks, the words of the day) hold:
    /// the server publishes them ahead, as the game downloads the hunt's config only while it keeps no racks.</summary>
    const int ConfigDaysAhead = 365;

    /// <summary>
    /// A dated config: the entries of today and of the ConfigDaysAhead days after it (server time, by the UTC and
    /// the local date) are the file's daily list taken in turn by day number, added where the file has none for a
    /// day; the version then grows by today's day number, so each day's config is newer than the last one the game kept.
    /// </summary>
    private string WithDays(string text, string versionKey, string datedKey, string dailyKey, bool dropDayZero)
    {
        JObject config = text == null ? null : ParseObject(text);
        if (config == null)
        {
            return null;
        }
        JObject dated = config[datedKey] as JObject ?? new JObject();
        JArray daily = config[dailyKey] as JArray;
        DateTimeOffset now = DateTimeOffset.FromUnixTimeSeconds(Now());
        bool added = false;
        foreach (DateTime day in new[] { now.UtcDateTime, now.LocalDateTime }.SelectMany(today => Enumerable.Range(0, ConfigDaysAhead + 1).Select(ahead => today.AddDays(ahead))))
        {
            string key = day.ToString("dd-MM-yyyy");
            if (dropDayZero && key[0] == '0')
            {
                key = key.Substring(1);
            }
            if (dated[key] == null && daily != null && daily.Count > 0)
            {
                dated[key] = daily[(int)(day.Date - DateTime.UnixEpoch).TotalDays % daily.Count];
                added = true;
            }
        }
        config[datedKey] = dated;
        if (added)
        {
            config[versionKey] = (int)config[versionKey] + (int)(now.UtcDateTime.Date - DateTime.UnixEpoch).TotalDays;
        }
        return Compact(config);
    }

    /// <summary>
    /// The leaderboard config: this week's and next week's events (Monday 00:00 UTC to the next Monday, event
    /// id = week number) from the file's weekly template, in the file's schema; the version grows by the week.
    /// </summary>
    private static string WithWeeks(string text)
    {
        JObject config = text == null ? null : ParseObject(text);
        JObject weekly = config == null ? null : config["weekly"] as JObject;
        if (weekly == null)
        {
            return null;
        }
        long week = (Now() / 86400 + 3) / 7;
        JArray rows = config["config"] as JArray ?? new JArray();
        for (long w = week; w <= week + 1; w++)
        {
            long start = (w * 7 - 3) * 86400;
            var values = new JObject(weekly) { ["eventId"] = w.ToString(), ["st"] = start.ToString(), ["et"] = (start + 7 * 86400).ToString(), ["pre_start_time"] = start.ToString() };
            rows.Add(new JArray(((JArray)config["schema"]).Select(name => values[(string)name] ?? "")));
        }
        config["config"] = rows;
        config["version"] = (int.Parse((string)config["version"]) + week).ToString();
        config["generatedTs"] = Now().ToString();
        return Compact(config);
    }

    /// <summary>A word's definitions as DictionaryManager reads them: {s, d: {wordData: "{wd, dfn}"}}, for the word
    /// as asked (the file's entries match in any case).</summary>
    private static string Definition(string word)
    {
        JObject definitions = ParseObject(ReadData("definitions.json") ?? "");
        if (definitions == null)
        {
            return null;
        }
        JProperty found = definitions.Properties().FirstOrDefault(p => string.Equals(p.Name, word, StringComparison.OrdinalIgnoreCase));
        var wordData = new JObject { ["wd"] = word, ["dfn"] = found == null ? new JArray() : found.Value };
        return Compact(new JObject { ["s"] = found != null, ["d"] = new JObject { ["wordData"] = Compact(wordData) } });
    }
}
