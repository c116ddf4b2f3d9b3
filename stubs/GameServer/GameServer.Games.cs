// Stands in for the game's server: users (login, ids, daily ping), the game save and the multiplayer games,
// kept in memory and in the data folder (GameServer.Store.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
    /// <summary>Users by sync id: refId, syncId, created, lastUpdate, name, email, gender, lt, gi, infoHash, xh.</summary>
    public Dictionary<string, JObject> Users { get; } = new Dictionary<string, JObject>();

    /// <summary>Each user's last game save (the game's data object), by sync id; also their profile.</summary>
    public Dictionary<string, JObject> GameSaves { get; } = new Dictionary<string, JObject>();

    /// <summary>Multiplayer games by game id, as last sent (moves, scores, players' metas).</summary>
    public Dictionary<string, JObject> Games { get; } = new Dictionary<string, JObject>();

    /// <summary>Solo series games by game id.</summary>
    public Dictionary<string, JObject> SoloGames { get; } = new Dictionary<string, JObject>();

    /// <summary>Mini profiles put in the open search, by sync id.</summary>
    public Dictionary<string, JObject> SearchProfiles { get; } = new Dictionary<string, JObject>();

    /// <summary>Nudges sent (game/nudge), as sent.</summary>
    public List<JObject> Nudges { get; } = new List<JObject>();

    private readonly Dictionary<string, string> _gameIdsByTempId = new Dictionary<string, string>();

    /// <summary>The device (tracking id) each game save held was last synced from, by sync id.</summary>
    private readonly Dictionary<string, string> _savedFrom = new Dictionary<string, string>();

    private JObject AnswerUser(string a, JObject d)
    {
        switch (a)
        {
            case "login2": return Login(d);
            case "dailyPing2":
            {
                JObject user;
                if (!Users.TryGetValue(Str(d, "syncId"), out user))
                {
                    return Fail("unknown user");
                }
                return Ok(new JObject { ["user"] = UserString(user), ["gi"] = user["gi"], ["xh"] = user["xh"] });
            }
            case "updateSyncId":
            {
                // The multiple-logins choice: the Facebook and Apple ids kept on the user the client leaves (oldSyncId)
                // go to the one it keeps (newSyncId).
                JObject from, to;
                if (Users.TryGetValue(Str(d, "oldSyncId"), out from) && Users.TryGetValue(Str(d, "newSyncId"), out to) && from != to)
                {
                    foreach (string social in new[] { "fbId", "appleid" }.Where(f => Str(from, f) != ""))
                    {
                        to[social] = from[social];
                        from.Remove(social);
                    }
                }
                return Ok(new JObject());
            }
            case "ping":
                return Ok(new JObject());
        }
        return null;
    }

    /// <summary>
    /// user/login2: a new user gets new ids and a sync id; a known one (or one this run has not seen, sending
    /// its ids) keeps them. Answers a=save as UserWrapper.HandleServerResponse reads it.
    /// </summary>
    private JObject Login(JObject d)
    {
        long now = Now();
        string syncId = Str(d, "syncId");
        // A Facebook or Apple login (lt 1 or 3) logs in the user its id (fbId, appleid) is kept on; an id not kept yet
        // is kept on the user that sent it.
        string social = Str(d, "lt") == "1" ? "fbId" : Str(d, "lt") == "3" ? "appleid" : "";
        string socialId = social == "" ? "" : Str(d, social);
        JObject linked = socialId == "" ? null : Users.Values.FirstOrDefault(u => Str(u, social) == socialId);
        if (linked != null)
        {
            syncId = (string)linked["syncId"];
        }
        JObject user;
        if (syncId == "" || !Users.TryGetValue(syncId, out user))
        {
            string refId = Str(d, "refId");
            bool newUser = refId == "" || syncId == "";
            if (newUser)
            {
                refId = NewId();
                syncId = NewId();
            }
            string created = !newUser && Str(d, "created") != "" ? Str(d, "created") : now.ToString();
            user = new JObject
            {
                ["refId"] = refId,
                ["syncId"] = syncId,
                ["created"] = created,
                ["gi"] = Hash("gi:" + refId + ":" + syncId),
                ["infoHash"] = Hash("info:" + refId),
                ["xh"] = Hash("xpromo:" + syncId),
            };
            Users[syncId] = user;
        }
        // A new user's lastUpdate equals created, which tells the client its ids were just allocated.
        user["lastUpdate"] = now.ToString();
        user["name"] = Str(d, "name");
        user["email"] = Str(d, "email");
        user["gender"] = Str(d, "gender");
        user["lt"] = Str(d, "lt") == "" ? "0" : Str(d, "lt");
        if (socialId != "")
        {
            user[social] = socialId;
        }

        string gpsid = Str(d, "gpsid") == "" ? (string)user["refId"] : Str(d, "gpsid");
        return Ok(new JObject
        {
            ["reqId"] = Str(d, "reqId"),
            ["xid"] = user["syncId"],
            ["gpsid"] = gpsid,
            ["user"] = UserString(user),
            ["additionalInfoHash"] = "",
            ["gi"] = user["gi"],
            ["infoHash"] = user["infoHash"],
            ["xh"] = user["xh"],
        }, "save");
    }

    /// <summary>PSID^CREATED^LAST_UPDATED^SYNC_ID^SYNC_ID(XPROMO ID)^SOCIAL_ID^LOGIN_TYPE^EMAIL^GUEST_FLAG^NAME^EMPTY^GENDER</summary>
    private static string UserString(JObject user)
    {
        string lt = (string)user["lt"];
        return string.Join("^", (string)user["refId"], (string)user["created"], (string)user["lastUpdate"],
            (string)user["syncId"], (string)user["syncId"], "", lt, (string)user["email"], lt == "0" ? "1" : "0",
            (string)user["name"], "", (string)user["gender"]);
    }

    private static string NewId()
    {
        return Guid.NewGuid().ToString("N").Substring(0, 16);
    }

    private static string Hash(string text)
    {
        using (SHA256 sha = SHA256.Create())
        {
            byte[] bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
            return BitConverter.ToString(bytes, 0, 16).Replace("-", "").ToLowerInvariant();
        }
    }

    private JObject AnswerGame(string a, JObject d)
    {
        string syncId = Str(d, "syncId");
        switch (a)
        {
            case "save":
            {
                // The client's save is the latest copy, unless the copy held was synced from another device (its
                // tracking id, tr) since this one last synced: that copy is then handed back as ahead, and this device
                // holds the latest from then on. The answer (a=sync) is stringified once more, as
                // Game.HandleServerResponse de-stringifies it twice.
                JObject data = ParseObject(Str(d, "gameData"));
                if (data == null)
                {
                    return Fail("no game data");
                }
                JObject held;
                string heldBy;
                bool ahead = GameSaves.TryGetValue(syncId, out held) && _savedFrom.TryGetValue(syncId, out heldBy) && heldBy != Str(d, "tr");
                _savedFrom[syncId] = Str(d, "tr");
                if (ahead)
                {
                    return Ok(new JObject { ["game"] = Stringify(Compact(held)), ["syncAhead"] = "True" }, "sync");
                }
                // The save carries the account's creation time ("c", from which the game counts days since install);
                // a client that does not know it yet sends 0 and gets the one kept since the user's first login.
                JObject user;
                if ((Str(data, "c") == "" || Str(data, "c") == "0") && Users.TryGetValue(syncId, out user))
                {
                    data["c"] = (string)user["created"];
                }
                GameSaves[syncId] = data;
                return Ok(new JObject { ["game"] = Stringify(Compact(data)), ["syncAhead"] = "False" }, "sync");
            }
            case "searchForLoginData":
            {
                JObject save;
                string id = Str(d, "serverSyncId");
                if (!GameSaves.TryGetValue(id, out save))
                {
                    return Ok(new JObject { ["userData"] = "", ["isEmpty"] = "True" });
                }
                string userData = string.Join(":", id, Str(save, "nm"), Str(save, "fbid"), "", Str(save, "csh"),
                    Str(save, "ags"), Str(save, "ppts"), Str(save, "pname"));
                return Ok(new JObject { ["userData"] = userData, ["isEmpty"] = "False" });
            }
            case "nudge":
            {
                // The nudge's push to the player it names, as the game's push handler reads it (nudgeData).
                Push(Str(ParseObject(Str(d, "nudgeData")), "receiverRefId"), new Dictionary<string, string> { ["nudgeData"] = Str(d, "nudgeData") });
                return Keep(Nudges, d);
            }
            case "addUserOpenSearch":
            {
                JObject profile = ParseObject(Str(d, "miniProfile"));
                if (profile == null)
                {
                    return Fail("no mini profile");
                }
                SearchProfiles[syncId] = profile;
                return Ok(new JObject());
            }
        }
        return null;
    }

    /// <summary>
    /// mpGame: start, update, complete and fetch of games and their moves. The V2 actions carry the game
    /// stringified (MpGameObj) and get it back stringified twice; the older ones carry it as `d` and get it
    /// back once.
    /// </summary>
    private JObject AnswerMpGame(string a, JObject d)
    {
        bool v2 = a.EndsWith("V2");
        switch (a)
        {
            case "start":
            case "startV2":
            case "updateGame":
            case "updateGameV2":
            case "completeGame":
            case "completeGameV2":
            {
                JObject game = v2 ? ParseObject(Str(d, "MpGameObj")) : (JObject)d.DeepClone();
                if (game == null)
                {
                    return Fail("no game");
                }
                StoreGame(Games, game, a.StartsWith("start"));
                // A move asks for a push to the sender's (syncId) opponent (sendPushNotif): the game's id as moveData,
                // the game as it is kept, base64 (MpGame), as the game's push handler reads them.
                if (Str(d, "sendPushNotif") == "True")
                {
                    Push(Str(d, "syncId") == Str(game, "pid") ? Str(game, "oid") : Str(game, "pid"), new Dictionary<string, string>
                    {
                        ["moveData"] = Compact(new JObject { ["id"] = game["id"] }),
                        ["MpGame"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(Compact(game))),
                    });
                }
                return Ok(new JObject { ["mpGame"] = GameText(game, v2) });
            }
            case "fetchGame":
            case "fetchGameV2":
            case "getGame":
            case "getGameV2":
            {
                JObject game;
                if (!Games.TryGetValue(Str(d, a.StartsWith("fetch") ? "gameid" : "id"), out game))
                {
                    return Fail("unknown game");
                }
                return Ok(new JObject { ["mpGame"] = GameText(game, v2) });
            }
            case "openGames":
            case "openGamesV2":
            case "completedGames":
            {
                string player = Str(d, "rid") == "" ? Str(d, "syncId") : Str(d, "rid");
                bool over = a == "completedGames";
                var list = new JArray(Games.Values.Where(g => (Str(g, "pid") == player || Str(g, "oid") == player)
                    && string.Equals(Str(g, "go"), "True", StringComparison.OrdinalIgnoreCase) == over).Select(g => g.DeepClone()));
                return Ok(new JObject { ["mpGames"] = v2 ? Stringify(Compact(list)) : Compact(list) });
            }
            case "startSoloMpGame":
            case "updateSoloMpGame":
            case "completeSoloMpGame":
            {
                JObject game = ParseObject(Str(d, "soloMpGameObj"));
                if (game == null)
                {
                    return Fail("no game");
                }
                StoreGame(SoloGames, game, a == "startSoloMpGame");
                return Ok(new JObject { ["soloMpGame"] = GameText(game, true) });
            }
            case "fetchSoloMpGame":
            {
                JObject game;
                if (!SoloGames.TryGetValue(Str(d, "gameid"), out game))
                {
                    return Fail("unknown game");
                }
                return Ok(new JObject { ["soloMpGame"] = GameText(game, true) });
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps the game as sent. A started game's placeholder id (player_opponent_nogid_time) becomes its id
    /// (player_opponent_time) and is kept as `tempid`, which the client matches its local game by; the start
    /// stamps the game's creation time (`gc`, server seconds), which the client takes from the answer.
    /// </summary>
    private void StoreGame(Dictionary<string, JObject> store, JObject game, bool start)
    {
        string id = Str(game, "id");
        if (start)
        {
            string tempId = id;
            if (!_gameIdsByTempId.TryGetValue(tempId, out id))
            {
                id = tempId.Contains("_nogid_") ? tempId.Replace("_nogid_", "_") : tempId.Replace("nogid", Now().ToString());
                _gameIdsByTempId[tempId] = id;
            }
            game["tempid"] = tempId;
            game["id"] = id;
            game["gc"] = store.ContainsKey(id) ? store[id]["gc"] : Now().ToString();
        }
        else if (store.ContainsKey(id) && store[id]["tempid"] != null && game["tempid"] == null)
        {
            game["tempid"] = store[id]["tempid"];
        }
        store[id] = game;
    }

    private static string GameText(JObject game, bool v2)
    {
        return v2 ? Stringify(Compact(game)) : Compact(game);
    }
}
