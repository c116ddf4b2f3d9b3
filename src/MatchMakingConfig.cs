using System;
using System.Collections.Generic;
using DevilCore;
using Newtonsoft.Json;
#if BACKEND_PLAYFAB
#if BRAINGAMES_LIVEOPS
using LiveopsSystem;
using LiveopsSystem.Scripts.Util;
#endif
#endif
using UnityEngine;

public class MatchMakingConfig
{
    public static string FLUTTER_MATCH_MAKING_CONFIG = "matchmakingConfig";
    public static string FLUTTER_NUM_MATCH_MAKING = "numMatchmaking";
    public static string FLUTTER_UPDATE_REQUIREMENTS_MET = "updateRequirementsMet";

    public List<string> keys = new List<string> () ;
    public List<string> fallbackKeysSequence = new List<string> () ;
    public Dictionary<string, double> keysDist = new Dictionary<string,double> () ;
    public List<int> scoresRange = new List<int> ();
    public List<double> scoresMultiplier = new List<double> ();

    public int maxMatches;
    public int minMatches;
    public int refreshInterval;
    public int keyExpireFromActive;
    public string addMatchFunc;
    public string matchDetailsFunc;

    private static List<string> ScoreBuckets = new List<string> () { "scorelow", "scoremed", "scorehigh" };
    private static List<string> CountryBuckets = new List<string> () { "us", "commonwealth", "global" };
    private static List<string> ActivityBuckets = new List<string> () { "current", "recent", "past" };
    private static string BUCKET_SEPERATOR = "_";
    private static int BUCKET1_LIMIT = 150;
    private static int BUCKET2_LIMIT = 250;

    private static List<string> GetPrimaryKey (Game game) {
        List<string> keys = new List<string> ();
        string key = "";

        int avgScore = game.AvgGameScore;

        if (avgScore >= RuntimeWrapper.MatchMakingScoreBuckets.limit1 &&avgScore < RuntimeWrapper.MatchMakingScoreBuckets.limit2) {
            key += ScoreBuckets[0];
        } else if (avgScore >= RuntimeWrapper.MatchMakingScoreBuckets.limit2 && avgScore < RuntimeWrapper.MatchMakingScoreBuckets.limit3) {
            key += ScoreBuckets[1];
        } else if (avgScore >= RuntimeWrapper.MatchMakingScoreBuckets.limit3) {
            key += ScoreBuckets[2];
        }

        foreach (string activity in ActivityBuckets) {
            keys.Add (key + BUCKET_SEPERATOR + activity);
        }

        return keys;
    }
    
    public static List<string> GetMainBucketKeys (Game game) {
        List<string> keys = new List<string> ();

        List<string> primaryKeys = GetPrimaryKey (game);

        foreach (string key in primaryKeys) {
            
            string userCountry = PSUtil.GetCountry ().ToLower ();
            if (PSUtil.IsStagingOrDevEnvironment())
            {
                userCountry = Util.GetDemoCountry().ToLower();
            }

            if (userCountry == "us") {
                keys.Add (key + BUCKET_SEPERATOR + CountryBuckets[0]);
            } else if(userCountry == "ca" || userCountry == "au" || userCountry == "gb") {
                keys.Add (key + BUCKET_SEPERATOR + CountryBuckets[1]);
            } else {
                keys.Add (key + BUCKET_SEPERATOR + CountryBuckets[2]);
            }
        }

        return keys;
    }

    public static List<string> GetFallbackBucketKeys (Game game) {
        List<string> keys = new List<string> ();
        string userCountry = PSUtil.GetCountry ().ToLower ();
        if (PSUtil.IsStagingOrDevEnvironment())
        {
            userCountry = Util.GetDemoCountry().ToLower();
        }

        if (userCountry == "us" || userCountry == "ca" || userCountry == "au" || userCountry == "gb") {
            List<string> primaryKeys = GetPrimaryKey (game);

            foreach (string key in primaryKeys) {
                keys.Add (key + BUCKET_SEPERATOR + CountryBuckets[2]);
            }
        }

        return keys;
    }

    public static MatchMakingConfig CreateMatchMakingConfig (Game game) {
        MatchMakingConfig config = new MatchMakingConfig ();

        if (game == null) {
            PSGameUtil.LoggerError ("MatchMakingConfig", "CreateMatchMakingConfig", 
                "Error in creating match making config");
            return null;
        }

        config.keys = GetMainBucketKeys (game);
        config.fallbackKeysSequence = GetFallbackBucketKeys (game);
        config.keysDist = new Dictionary <string, double>();

        foreach (string key in config.keys) {
            config.keysDist.Add (key, 1);
        }

        config.scoresRange = new List<int> () {
            600,
            12 * 60 * 60,
            36 * 60 * 60
        };

        config.minMatches = 0;
        config.maxMatches = 300;
        config.refreshInterval = 900; // 15mins
        config.keyExpireFromActive = 900; // 900 seconds
        config.scoresMultiplier = new List<double> () { };
        config.addMatchFunc = "ADD_TEAM_IN_MATCH_FOR_GAME";
        config.matchDetailsFunc = "GET_TEAM_MATCH_DETAILS_FOR_GAME";
        return config;
    }

}
