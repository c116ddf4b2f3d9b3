// Stand-in for the native matchmaking module (the Android module the game reaches by static calls on the Java class
// in.obsario.common.flutter.FlutterBridge, method sendDataToFlutterModule, route and controller "matchmaking"): for
// the game's request (action smi, with its matchmakingConfig) it answers with the game server's users who fit that
// config, as the module does: {"matchlists": [{"matches": [{userRefId, BucketName}]}]} sent on a later frame to the
// game's "GameNativeCallbackHandler" object (HandleBridgeCall, handle SaveMatchMakingData).
// A user's bucket is named as the config's keys are (score_activity_country): score by the average game score of
// their last game save (scorelow from 0, scoremed from 150, scorehigh from 250), activity by the time since their
// last login within the config's scoresRange (current, recent, past; older fits none), country by their saved
// country (us; ca, au, gb commonwealth; any other global). A user fits when they have a game save (the profile the
// game then asks the server for) and the config's keys, or its fallback keys, name their bucket; at most maxMatches.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public sealed class MatchmakingModule
{
    static MatchmakingModule s_current;

    // The server's users (by sync id: created, lastUpdate) and their last game saves (ags, co).
    readonly IDictionary<string, JObject> _users, _saves;

    MatchmakingModule(IDictionary<string, JObject> users, IDictionary<string, JObject> saves)
    {
        _users = users;
        _saves = saves;
    }

    // A fresh module answers the Java class from now on, from this server's users (a second install replaces the first).
    public static void Install(IDictionary<string, JObject> users, IDictionary<string, JObject> saves)
    {
        if (s_current != null) AndroidJavaObject.UnregisterStaticHandler(FlutterBridgeCall.JavaClass, s_current.OnStaticCall);
        s_current = new MatchmakingModule(users, saves);
        AndroidJavaObject.RegisterStaticHandler(FlutterBridgeCall.JavaClass, s_current.OnStaticCall);
    }

    void OnStaticCall(string method, object[] args)
    {
        var msg = FlutterBridgeCall.Read(method, args, "matchmaking", "smi");
        if (msg == null) return;
        var config = (JObject)JArray.Parse((string)msg["matchmakingConfig"])[0];
        var keys = config["keys"].Select(k => (string)k).ToList();
        var fallback = config["fallbackKeysSequence"].Select(k => (string)k).ToList();
        var windows = config["scoresRange"].Select(s => (long)s).ToList();
        var matches = new JArray();
        foreach (var user in _users)
        {
            string bucket = Bucket(user.Key, user.Value, windows);
            if (bucket != null && (keys.Contains(bucket) || fallback.Contains(bucket)) && matches.Count < (int)config["maxMatches"])
                matches.Add(new JObject { { "userRefId", user.Key }, { "BucketName", bucket } });
        }
        Debug.Log("MatchmakingModule: " + matches.Count + " matches for " + string.Join(",", keys.Concat(fallback)));
        var answer = new JObject { { "matchlists", new JArray(new JObject { { "matches", matches } }) } }.ToString(Formatting.None);
        Engine.AddPoller(() =>
        {
            FlutterBridgeCall.Answer("MatchmakingModule", "SaveMatchMakingData", answer);
            return true;
        });
    }

    // The user's bucket, or null when they have no game save or their last login is older than the config's windows.
    string Bucket(string syncId, JObject user, List<long> windows)
    {
        if (!_saves.TryGetValue(syncId, out var save)) return null;
        int.TryParse((string)save["ags"], out int score);
        long.TryParse((string)user["lastUpdate"], out long lastLogin);
        int activity = windows.FindIndex(w => DateTimeOffset.UtcNow.ToUnixTimeSeconds() - lastLogin < w);
        if (activity < 0 || activity > 2) return null;
        string country = ((string)save["co"] ?? "").ToLowerInvariant();
        return (score >= 250 ? "scorehigh" : score >= 150 ? "scoremed" : "scorelow")
            + "_" + new[] { "current", "recent", "past" }[activity]
            + "_" + (country == "us" ? "us" : country == "ca" || country == "au" || country == "gb" ? "commonwealth" : "global");
    }
}
