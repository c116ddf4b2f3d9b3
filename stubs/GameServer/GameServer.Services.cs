// Stands in for the game's server: experiments, leaderboard, friends, profiles, search, chat, daily bingo hunt,
// inventory, runtimes, support mail and tracking, kept in memory and in the data folder (GameServer.Store.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
    /// <summary>Each user's experiments as last sent (exp/update userExp), by sync id.</summary>
    public Dictionary<string, string> UserExperiments { get; } = new Dictionary<string, string>();

    /// <summary>The experiments running, in the config form ExperimentWrapper decodes
    /// (name:version:dim:android:ios:{probs};...): those of Data/experiments.txt (one a line) unless a test sets its own.</summary>
    public string ExperimentConfig { get; set; } = string.Concat((ReadData("experiments.txt") ?? "").Split('\n').Select(line => line.Trim()));

    /// <summary>Each user's leaderboard data (lbscore, lbBucketId, ...), by sync id.</summary>
    public Dictionary<string, JObject> LeaderboardData { get; } = new Dictionary<string, JObject>();

    /// <summary>Friends each user added, by sync id.</summary>
    public Dictionary<string, List<string>> Friends { get; } = new Dictionary<string, List<string>>();

    /// <summary>Players each user muted in chat, by sync id.</summary>
    public Dictionary<string, List<string>> MutedPlayers { get; } = new Dictionary<string, List<string>>();

    /// <summary>Chat push notifications sent (oppSyncId, message, senderSyncId).</summary>
    public List<JObject> ChatPushes { get; } = new List<JObject>();

    /// <summary>Daily bingo hunt data (progress) by sync id, and games by game id.</summary>
    public Dictionary<string, JObject> DailyBingoHuntData { get; } = new Dictionary<string, JObject>();
    public Dictionary<string, JObject> DailyBingoHuntGames { get; } = new Dictionary<string, JObject>();

    /// <summary>Inventories by sync id.</summary>
    public Dictionary<string, JObject> Inventories { get; } = new Dictionary<string, JObject>();

    /// <summary>Support mails sent.</summary>
    public List<JObject> SupportMails { get; } = new List<JObject>();

    /// <summary>Tracking records received (one "field:field:...:" record each).</summary>
    public List<string> Tracked { get; } = new List<string>();

    private JObject AnswerExperiments(string a, JObject d)
    {
        string syncId = Str(d, "syncId");
        switch (a)
        {
            case "update":
                UserExperiments[syncId] = Str(d, "userExp");
                return Ok(new JObject());
            case "fetch":
            {
                // The experiments running (any other keeps the game's default); the user's own record comes back in
                // the Json format ExperimentWrapper reads.
                string userExp;
                UserExperiments.TryGetValue(syncId, out userExp);
                string record = string.IsNullOrEmpty(userExp) ? "" : Compact(new JObject { ["Experiment"] = userExp });
                return Ok(new JObject { ["refId"] = syncId, ["lastUpdate"] = "0", ["userExp"] = record, ["exp"] = ExperimentConfig ?? "" }, "sync");
            }
        }
        return null;
    }

    private JObject AnswerLeaderboard(string a, JObject d)
    {
        string syncId = Str(d, "syncId");
        switch (a)
        {
            case "allocate":
            {
                // Bucket ids read lb_<event>_<expiry>_<lb mechanic variant>_<tuning variant>:<bucket>; the mechanic
                // variant is the one the client sent (nlbmev), named as the game names variants (0 control, n varN);
                // every player of an event shares bucket 1 of the control tuning variant.
                string mechanic = Str(d, "nlbmev");
                mechanic = mechanic == "" || mechanic == "0" ? "control" : "var" + mechanic;
                string bucketId = string.Join("_", "lb", Str(d, "lbeid"), Str(d, "expTs"), mechanic, "control:1");
                return Ok(new JObject { ["bucketId"] = bucketId });
            }
            case "multipleAllocate":
                return Ok(new JObject());
            case "syncLeaderboardData":
            {
                JObject data = ParseObject(Str(d, "lbData"));
                if (data == null)
                {
                    return Fail("no leaderboard data");
                }
                LeaderboardData[syncId] = data;
                return Ok(new JObject());
            }
            case "fetchleaderboardData":
            {
                JObject data;
                return Ok(new JObject { ["leaderboard"] = LeaderboardData.TryGetValue(syncId, out data) ? Compact(data) : "" });
            }
            case "fetchAndUpdate":
            {
                string bucketId = Str(d, "lbbid");
                var scores = LeaderboardData.Where(p => p.Key != syncId && Str(p.Value, "lbBucketId") == bucketId)
                    .Select(p => p.Key + ":" + Score(p.Value));
                return Ok(new JObject { ["data"] = string.Join(",", scores) });
            }
            case "fetchAllFriendsData":
            {
                var scores = Str(d, "refIdSet").Split(',').Where(id => LeaderboardData.ContainsKey(id))
                    .Select(id => id + ":" + Score(LeaderboardData[id]));
                return Ok(new JObject { ["data"] = string.Join(",", scores) });
            }
        }
        return null;
    }

    private static string Score(JObject leaderboardData)
    {
        string score = Str(leaderboardData, "lbscore");
        return score == "" ? "0" : score;
    }

    private JObject AnswerFriends(string a, JObject d)
    {
        string player = Str(d, "playerSyncId");
        switch (a)
        {
            case "addFriend":
            {
                List<string> friends = ListOf(Friends, player);
                string friend = Str(d, "oppSyncId");
                if (friend != "" && !friends.Contains(friend))
                {
                    friends.Insert(0, friend);
                }
                return Ok(new JObject());
            }
            case "fetchInGameFriends":
            {
                var friendedBy = Friends.Where(p => p.Key != player && p.Value.Contains(player)).Select(p => p.Key);
                var data = new JObject { ["friends"] = new JArray(ListOf(Friends, player)), ["friendedBy"] = new JArray(friendedBy) };
                return Ok(new JObject { ["data"] = Compact(data) });
            }
        }
        return null;
    }

    /// <summary>The profile's counts and versions, which the server keeps as numbers (a save sends them as text).</summary>
    private static readonly string[] ProfileNumbers = { "nopg", "ls", "c", "pl", "tl", "tw", "ttu", "ags", "aws", "hs", "ttc", "bv", "bw", "bws", "mpgpnv" };

    /// <summary>
    /// profileData: a player's profile is their last game save; only its plain fields are sent, as the client
    /// strips every backslash before reading a profile, its numbers as numbers.
    /// </summary>
    private JObject AnswerProfiles(string a, JObject d)
    {
        var ids = Str(d, "rids").Split(',').Where(id => GameSaves.ContainsKey(id)).ToList();
        switch (a)
        {
            case "getProfilesFromRefIdSet":
            {
                var profiles = ids.Select(id =>
                {
                    JObject profile = PlainFields(GameSaves[id]);
                    foreach (string key in ProfileNumbers)
                    {
                        if (long.TryParse(Str(profile, key), out long number))
                        {
                            profile[key] = number;
                        }
                    }
                    return Compact(profile);
                });
                return Ok(new JObject { ["games"] = string.Join(";", profiles), ["lst"] = Now().ToString() });
            }
            case "getLastSyncFromRefIdSet":
            {
                var lastSyncs = ids.Select(id => id + ":" + (Str(GameSaves[id], "ls") == "" ? "0" : Str(GameSaves[id], "ls")));
                return Ok(new JObject { ["games"] = string.Join(";", lastSyncs) });
            }
        }
        return null;
    }

    private static JObject PlainFields(JObject obj)
    {
        var plain = new JObject();
        foreach (JProperty property in obj.Properties())
        {
            if (property.Value is JValue && !(property.Value.ToString().IndexOfAny(new[] { '"', '\\', ';', '{', '[' }) >= 0))
            {
                plain[property.Name] = property.Value.DeepClone();
            }
        }
        return plain;
    }

    private JObject AnswerSearch(string a, JObject d)
    {
        if (a != "searchUser")
        {
            return null;
        }
        string prefix = Str(d, "prefixToSearch").ToLowerInvariant();
        var found = SearchProfiles.Values.Where(p => prefix != ""
            && (Str(p, "nm").ToLowerInvariant().StartsWith(prefix) || Str(p, "fnm").ToLowerInvariant().StartsWith(prefix)));
        return Ok(new JObject { ["searchData"] = Compact(new JArray(found.Select(PlainFields))) });
    }

    private JObject AnswerChat(string a, JObject d)
    {
        string player = Str(d, "playerSyncId");
        string opponent = Str(d, "oppSyncId");
        switch (a)
        {
            case "addMutedPlayers":
                if (opponent != "" && !ListOf(MutedPlayers, player).Contains(opponent))
                {
                    ListOf(MutedPlayers, player).Add(opponent);
                }
                return Ok(new JObject());
            case "removeMutedPlayers":
                ListOf(MutedPlayers, player).Remove(opponent);
                return Ok(new JObject());
            case "fetchMutedPlayers":
            {
                var mutedBy = MutedPlayers.Where(p => p.Key != player && p.Value.Contains(player)).Select(p => p.Key);
                var data = new JObject { ["mutedPlayers"] = new JArray(ListOf(MutedPlayers, player)), ["mutedBy"] = new JArray(mutedBy) };
                return Ok(new JObject { ["data"] = Compact(data) });
            }
            case "sendChatNotif":
                // The chat push to the opponent: its tap opens the sender's game (showChatSenderGameboard).
                Push(opponent, new Dictionary<string, string> { ["showChatSenderGameboard"] = Str(d, "senderSyncId"), ["message"] = Str(d, "message") });
                return Keep(ChatPushes, d);
        }
        return null;
    }

    private static List<string> ListOf(Dictionary<string, List<string>> lists, string key)
    {
        List<string> list;
        if (!lists.TryGetValue(key, out list))
        {
            list = new List<string>();
            lists[key] = list;
        }
        return list;
    }

    /// <summary>
    /// dailyBingoHunt: a started game gets its id and creation time here; a user with nothing saved gets
    /// empty data ({}), that of a new player.
    /// </summary>
    private JObject AnswerDailyBingoHunt(string a, JObject d)
    {
        string syncId = Str(d, "syncId");
        switch (a)
        {
            case "startDailyBingoHuntGame":
            case "updateDailyBingoHuntGame":
            {
                JObject game = ParseObject(Str(d, "dbh_game"));
                if (game == null)
                {
                    return Fail("no game");
                }
                if (a == "startDailyBingoHuntGame")
                {
                    long now = Now();
                    game["CreatedTs"] = now;
                    game["GameId"] = "dbh_" + syncId + "_" + now;
                }
                DailyBingoHuntGames[Str(game, "GameId")] = game;
                return Ok(new JObject { ["dbh_game"] = Compact(game) });
            }
            case "fetchDailyBingoHuntGame":
            {
                JObject game;
                if (!DailyBingoHuntGames.TryGetValue(Str(d, "gameId"), out game))
                {
                    return Fail("unknown game");
                }
                return Ok(new JObject { ["dbh_game"] = Compact(game) });
            }
            case "saveDailyBingoHuntData":
            {
                JObject data = ParseObject(Str(d, "dbh_data"));
                if (data == null)
                {
                    return Fail("no data");
                }
                DailyBingoHuntData[syncId] = data;
                return Ok(new JObject());
            }
            case "fetchDailyBingoHuntData":
            {
                JObject data;
                return Ok(new JObject { ["dbh_data"] = DailyBingoHuntData.TryGetValue(syncId, out data) ? Compact(data) : "{}" });
            }
        }
        return null;
    }

    private JObject AnswerInventory(string a, JObject d)
    {
        string syncId = Str(d, "syncId");
        switch (a)
        {
            case "saveInventoryData":
            {
                JObject data = ParseObject(Str(d, "inventoryData"));
                if (data == null)
                {
                    return Fail("no inventory");
                }
                Inventories[syncId] = data;
                return Ok(new JObject());
            }
            case "fetchInventoryData":
            {
                JObject data;
                return Ok(new JObject { ["inventoryData"] = Inventories.TryGetValue(syncId, out data) ? Compact(data) : "{}" });
            }
        }
        return null;
    }

    /// <summary>runtime/gur: no user-level runtime values, so the game keeps its defaults.</summary>
    private JObject AnswerUserRuntime()
    {
        return Ok(new JObject { ["r"] = Compact(new JObject { ["lu"] = Now(), ["r"] = "" }) });
    }

    /// <summary>track/sync: keeps the events the game sent in `tr` (records separated by '^') and acknowledges them
    /// by the request's tid and their count.</summary>
    private JObject AnswerTrack(JObject d)
    {
        string[] records = Str(d, "tr").Split(new[] { '^' }, StringSplitOptions.RemoveEmptyEntries);
        Tracked.AddRange(records);
        return Ok(new JObject { ["lastSync"] = Now(), ["trackId"] = Str(d, "tid"), ["savedCount"] = records.Length.ToString() });
    }
}
