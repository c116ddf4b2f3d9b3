/*
 * Holds remotely delivered game settings in one JSON map of key-to-string pairs and turns them
 * into typed values, each with a hardcoded fallback. The map is filled from the saved cache in
 * RestoreContent and merged from server responses in ParseRuntimes. ParseRuntimes then saves it
 * and fires PostRuntimeSync, which Initialize wires to LoadRuntimes, followed by the refresh
 * listeners. LoadRuntimes runs every Create* parser, and each parser writes one static struct or
 * dictionary that callers read through a property. Other properties re-read and parse their key on
 * every access, and a few build a cohort map once behind a -1 sentinel.
 */
using UnityEngine;
using Match3;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Playsimple.Engine;
using Playsimple.Engine.Util;

/// <summary>
/// Overrides the save, restore, reset and sync hooks of BaseGameDataManager near the end of the
/// class. Nearly every member is static and reads the shared runtimeJson, which starts as an empty
/// object. A getter therefore returns its fallback before any cache or server data arrives. Only
/// _syncInterval, PostRuntimeSync and _onRuntimeRefresh belong to the instance.
/// </summary>
public class RuntimeWrapper : BaseGameDataManager
{
    /// <summary>
    /// These cohort labels are keys of the two interstitial cooldown maps.
    /// GetUserCohortForInterstitialAds produces the same label that
    /// FillInterstitialCohortCooldownMap assigns by position. If one text changes and the other
    /// does not, the getter's lookup finds no entry.
    /// </summary>
    private static string INTERSTITIAL_COHORT_1 = "D0D1";
    private static string INTERSTITIAL_COHORT_2 = "D2_D7";
    private static string INTERSTITIAL_COHORT_3 = "D8_D30";
    private static string INTERSTITIAL_COHORT_4 = "D31_D120";
    private static string INTERSTITIAL_COHORT_5 = "D120+";

    /// <summary>
    /// This fallback is returned until special_iap_cooldown has text. Once it has, the parsed value
    /// replaces this field and later reads return it.
    /// </summary>
    private static int specialIapCooldownInDays = 7;

    /// <summary>
    /// These are the fallbacks for the getters below. Each getter writes its parsed value back into
    /// its own field, so after a read that found text, the field holds the value produced from that
    /// text rather than this initial number.
    /// </summary>
    private static int motdRewardValue = 20;
    private static int bannerAdsUnlock = 15;
    private static int interstitialAdsUnlock = 15;
    private static int videoInterstitialFrequency = 2;
    private static int staticInterstitialFrequency = 1;

    /// <summary>
    /// The config is re-read on each access. The last successfully parsed value persists in the
    /// static field.
    /// </summary>
    public static int SpecailIapCooldownInDays
    {
        get
        {
            string runtimeString = GetRuntimeString("special_iap_cooldown");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                // The return-value form of TryParseToInt is used here, so whatever it returns is
                // stored. The out form used by the other getters also always assigns its field,
                // because C# requires an out argument to be written before the call returns.
                specialIapCooldownInDays = runtimeString.TryParseToInt();
            }
            return specialIapCooldownInDays;
        }
    }

    public static int MotdRewardValue
    {
        get
        {
            // Reads motd as one integer. For example, "25" gives 25, and an absent key returns the
            // fallback 20.
            string runtimeString = GetRuntimeString("motd");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                runtimeString.TryParseToInt(out motdRewardValue);
            }
            return motdRewardValue;
        }
    }

    public static int BannerAdsUnlock
    {
        get
        {
            // Both unlock getters split the same ads_unlock value. For example, "10:20" gives 10
            // here and 20 in InterstitialAdsUnlock.
            string runtimeString = GetRuntimeString("ads_unlock");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                // The form is "banner:interstitial". The interstitial getter reads index 1, so a
                // string with a single value makes that getter throw.
                string[] adsUnlock = runtimeString.Split(new string[] { ":" },
                StringSplitOptions.RemoveEmptyEntries);
                // RemoveEmptyEntries drops a leading empty part, so ":20" makes "20" the banner
                // value.
                adsUnlock[0].TryParseToInt(out bannerAdsUnlock);
            }
            return bannerAdsUnlock;
        }
    }

    public static int InterstitialAdsUnlock
    {
        get
        {
            string runtimeString = GetRuntimeString("ads_unlock");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                string[] adsUnlock = runtimeString.Split(new string[] { ":" },
                StringSplitOptions.RemoveEmptyEntries);
                // RemoveEmptyEntries also means ":20" yields a single segment. Index 1 then
                // throws, just as it does for a value with no ':' at all.
                adsUnlock[1].TryParseToInt(out interstitialAdsUnlock);
            }
            return interstitialAdsUnlock;
        }
    }

    public static int VideoInterstitialFrequency
    {
        get
        {
            // Reads the vsf key. For example, "3:1" gives 3 here and 1 in
            // StaticInterstitialFrequency.
            string runtimeString = GetRuntimeString("vsf");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                // The form is "video:static" frequencies, with the same rule that both parts must
                // exist for the static getter.
                string[] frequencies = runtimeString.Split(new string[] { ":" },
                StringSplitOptions.RemoveEmptyEntries);
                // A leading ':' is dropped by the split, so ":1" makes 1 the video frequency while
                // the static getter throws on index 1.
                frequencies[0].TryParseToInt(out videoInterstitialFrequency);
            }
            return videoInterstitialFrequency;
        }
    }

    public static int StaticInterstitialFrequency
    {
        get
        {
            string runtimeString = GetRuntimeString("vsf");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                string[] frequencies = runtimeString.Split(new string[] { ":" },
                StringSplitOptions.RemoveEmptyEntries);
                frequencies[1].TryParseToInt(out staticInterstitialFrequency);
            }
            return staticInterstitialFrequency;
        }
    }


    #region Video Interstitial Vars
    //interstitial time cooldown optimization
    private static string interstitialCooldownVar1 = "1#1#1#1#1:120#120#120#120#120";
    /// <summary>
    /// This is the second variant's fallback, in the same "levels:times" form as the first. It maps
    /// every cohort to the pair (3, 210).
    /// </summary>
    private static string interstitialCooldownVar2 = "3#3#3#3#3:210#210#210#210#210";
    /// <summary>
    /// Maps each cohort label to a (level, time) pair, one map per variant.
    /// FillInterstitialCohortCooldownMap replaces the whole dictionary instead of editing it, and
    /// the getters only read from it.
    /// </summary>
    private static Dictionary<string, KeyValuePair<int, int>>
        cohortLevelInterstitialCooldownMapVar1 = new Dictionary<string, KeyValuePair<int, int>>();
    private static Dictionary<string, KeyValuePair<int, int>>
        cohortLevelInterstitialCooldownMapVar2 = new Dictionary<string, KeyValuePair<int, int>>();
    #endregion

    /// <summary>
    /// Caches the result of the last Var1 read. A Key of -1 tells the getter that the map has not
    /// been filled yet.
    /// </summary>
    private static KeyValuePair<int, int>
        interstitialCooldownTurnTimeKvpVar1 = new KeyValuePair<int, int>(-1, -1);
    private static KeyValuePair<int, int>
        interstitialCooldownTurnTimeKvpVar2 = new KeyValuePair<int, int>(-1, -1);
    public static KeyValuePair<int, int> InterstitialCooldownTurnTimeKvpVar1
    {
        get
        {
            // -1 is the "not yet filled" sentinel. After the first read the sentinel is replaced
            // by a real pair. A configured level of -1 would make the map refill on every access.
            if (interstitialCooldownTurnTimeKvpVar1.Key == -1)
            {
                // Builds the Var1 map from inter_cooldown_var1 or the fallback string. The getter
                // then stores a real pair, so a later sync that changes inter_cooldown_var1 does
                // not rebuild this map within the same process.
                FillInterstitialCohortCooldownMap(1);
            }

            // The cohort is recomputed on every access, so a user who crosses a day boundary moves
            // to the next cohort without a refill.
            string userCohort = GetUserCohortForInterstitialAds();
            // With the fallback map and a user on day 10, the label is D8_D30. The getter returns
            // the pair (1, 120) and caches it.
            interstitialCooldownTurnTimeKvpVar1 =
                cohortLevelInterstitialCooldownMapVar1[userCohort];
            return interstitialCooldownTurnTimeKvpVar1;
        }
    }

    /// <summary>
    /// Follows the same flow as the Var1 getter, but uses the Var2 map, the key inter_cooldown_var2
    /// and the (3, 210) fallback.
    /// </summary>
    public static KeyValuePair<int, int> InterstitialCooldownTurnTimeKvpVar2
    {
        get
        {
            if (interstitialCooldownTurnTimeKvpVar2.Key == -1)
            {
                FillInterstitialCohortCooldownMap(2);
            }

            string userCohort = GetUserCohortForInterstitialAds();
            interstitialCooldownTurnTimeKvpVar2 =
                cohortLevelInterstitialCooldownMapVar2[userCohort];
            return interstitialCooldownTurnTimeKvpVar2;
        }
    }

    /// <summary>
    /// Maps days since install to one of five labels. For example, day 0 or 1 gives D0D1, day 5
    /// gives D2_D7, day 30 gives D8_D30 and day 31 gives D31_D120.
    /// </summary>
    private static string GetUserCohortForInterstitialAds()
    {
        string cohort = INTERSTITIAL_COHORT_1;
        // The day count is read on every call, so the label, and with it the pair the getters
        // return, can change between two reads in the same session.
        int daysSinceInstallation = Game.GameInstance.CalculateDaysSinceInstall();

        // Negative day counts match no branch and keep the D0D1 default. Day 120 falls in
        // D31_D120, and day 121 onward falls in D120+.
        if (daysSinceInstallation >= 0 && daysSinceInstallation <= 1)
        {
            cohort = INTERSTITIAL_COHORT_1;
        }
        else if (daysSinceInstallation >= 2 && daysSinceInstallation <= 7)
        {
            cohort = INTERSTITIAL_COHORT_2;
        }
        else if (daysSinceInstallation >= 8 && daysSinceInstallation <= 30)
        {
            cohort = INTERSTITIAL_COHORT_3;
        }
        else if (daysSinceInstallation >= 31 && daysSinceInstallation <= 120)
        {
            cohort = INTERSTITIAL_COHORT_4;
        }
        else if (daysSinceInstallation >= 121)
        {
            cohort = INTERSTITIAL_COHORT_5;
        }

        return cohort;
    }

    /// <summary>
    /// Parses one variant's "levels:times" string into a local dictionary and publishes it at the
    /// end. The getters pass only 1 or 2. For any other expVar, the final step assigns neither map.
    /// </summary>
    private static void FillInterstitialCohortCooldownMap(int expVar)
    {
        Dictionary<string, KeyValuePair<int, int>> cohortLevelInterstitialCooldownMap =
            new Dictionary<string, KeyValuePair<int, int>>();

        string runtimeKey = "";
        if (expVar == 1)
        {
            runtimeKey = "inter_cooldown_var1";
        }
        else if (expVar == 2)
        {
            runtimeKey = "inter_cooldown_var2";
        }

        // An absent key returns an empty string, which selects the matching fallback string below.
        string levelTimeVarString = GetRuntimeString(runtimeKey);

        if (string.IsNullOrEmpty(levelTimeVarString))
        {
            if (expVar == 1)
            {
                levelTimeVarString = interstitialCooldownVar1;
            }
            else
            {
                levelTimeVarString = interstitialCooldownVar2;
            }
        }

        // The expected format is "levels:times", with five '#'-separated entries in each half in
        // cohort order. For example, the default "1#1#1#1#1:120#120#120#120#120" maps every cohort
        // to (1, 120).
        string[] timesStrArr = levelTimeVarString.Split(new string[] { ":" },
        StringSplitOptions.RemoveEmptyEntries);

        string[] levelsArr = timesStrArr[0].Split(new string[] { "#" },
            StringSplitOptions.RemoveEmptyEntries);
        // A string with no ':' gives timesStrArr a single element, so this index throws
        // IndexOutOfRangeException out of the getter.
        string[] timeArr = timesStrArr[1].Split(new string[] { "#" },
            StringSplitOptions.RemoveEmptyEntries);

        // The loop is driven by the times list. A levels list shorter than the times list throws
        // here, and nothing catches it.
        for (int counter = 0; counter < timeArr.Length; counter++)
        {
            int index = counter;
            int level;
            // Level and time at the same position belong together. For example,
            // "1#2#3#4#5:60#70#80#90#100" pairs level 3 with time 80 at position 2, which is
            // D8_D30.
            levelsArr[counter].TryParseToInt(out level);

            int time;
            timeArr[counter].TryParseToInt(out time);

            string cohort = "";

            // Positions past 4 leave the cohort as "", so extra entries land under an empty key.
            // Cohorts with no entry are absent, and the getter's dictionary lookup then throws
            // KeyNotFoundException.
            switch (index)
            {
                case 0:
                    cohort = INTERSTITIAL_COHORT_1;
                    break;
                case 1:
                    cohort = INTERSTITIAL_COHORT_2;
                    break;
                case 2:
                    cohort = INTERSTITIAL_COHORT_3;
                    break;
                case 3:
                    cohort = INTERSTITIAL_COHORT_4;
                    break;
                case 4:
                    cohort = INTERSTITIAL_COHORT_5;
                    break;
            }

            // The indexer overwrites existing keys. If several positions map to the same label, as
            // extra entries all do under the empty label, only the last one is kept.
            cohortLevelInterstitialCooldownMap[cohort] =
                new KeyValuePair<int, int>(level, time);
        }

        // A copy replaces the shared map, so readers never see a partly filled dictionary.
        if (expVar == 1)
        {
            cohortLevelInterstitialCooldownMapVar1 = new Dictionary<string, KeyValuePair<int, int>>(cohortLevelInterstitialCooldownMap);
        }
        else if (expVar == 2)
        {
            cohortLevelInterstitialCooldownMapVar2 = new Dictionary<string, KeyValuePair<int, int>>(cohortLevelInterstitialCooldownMap);
        }
    }

    /// <summary>
    /// Payer and non-payer fallbacks for the store-screen values parsed from w2e_cooldown. Each
    /// getter below overwrites its own field when that key has text.
    /// </summary>
    private static int w2eStoreScreenCooldownForPayerInHours = 1;
    private static int w2eStoreScreenCooldownForNonPayerInHours = 1;

    private static int w2eStoreScreenCountResetTimeForPayerInHours = 1;
    private static int w2eStoreScreenCountResetTimeForNonPayerInHours = 1;

    private static int w2eStoreScreenVideosCountForPayer = 1;
    private static int w2eStoreScreenVideosCountForNonPayer = 2;

    //w2e runtimes
    private static int w2eRewardForPayer = 10;
    private static int w2eRewardForNonPayer = 5;
    /// <summary>
    /// Reads the first part of w2e_reward. For example, "10:5" gives 10 here and 5 in
    /// W2ERewardForNonPayer. A value with no second part still works here but throws in the
    /// non-payer getter.
    /// </summary>
    public static int W2ERewardForPayer
    {
        get
        {
            // The form is "payer:nonPayer" reward amounts.
            string runtimeString = GetRuntimeString("w2e_reward");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                string[] w2eRewards = runtimeString.Split(new string[] { ":" },
                StringSplitOptions.RemoveEmptyEntries);
                w2eRewards[0].TryParseToInt(out w2eRewardForPayer);
            }
            return w2eRewardForPayer;
        }
    }

    public static int W2ERewardForNonPayer
    {
        get
        {
            string runtimeString = GetRuntimeString("w2e_reward");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                string[] w2eRewards = runtimeString.Split(new string[] { ":" },
                StringSplitOptions.RemoveEmptyEntries);
                // Index 1 is the non-payer amount. A value without ':' splits into one part and
                // this index throws out of the getter.
                w2eRewards[1].TryParseToInt(out w2eRewardForNonPayer);
            }
            return w2eRewardForNonPayer;
        }
    }

    public static int W2EStoreScreenVideosCountForPayer
    {
        get
        {
            // All six store-screen getters split the same w2e_cooldown value and each picks one
            // cell. For "1#1#1:2#1#1", this getter returns 1 and the non-payer count getter
            // returns 2.
            string runtimeString = GetRuntimeString("w2e_cooldown");

            if (!string.IsNullOrEmpty(runtimeString))
            {
                // The format is "count#reset#cooldown:count#reset#cooldown", with payer first and
                // non-payer second.
                string[] w2eCooldownArr = runtimeString.Split(new string[] { ":" },
                StringSplitOptions.RemoveEmptyEntries);
                string[] payerNonPayerArr = w2eCooldownArr[0].Split(new string[] { "#" },
                StringSplitOptions.RemoveEmptyEntries);

                payerNonPayerArr[0].TryParseToInt(out w2eStoreScreenVideosCountForPayer);
            }
            return w2eStoreScreenVideosCountForPayer;
        }
    }

    public static int W2EStoreScreenVideosCountForNonPayer
    {
        get
        {
            string runtimeString = GetRuntimeString("w2e_cooldown");

            if (!string.IsNullOrEmpty(runtimeString))
            {
                string[] w2eCooldownArr = runtimeString.Split(new string[] { ":" },
                StringSplitOptions.RemoveEmptyEntries);
                // Index 1 selects the non-payer half. A value without ':' throws here, while the
                // payer getters, which read index 0, still work.
                string[] payerNonPayerArr = w2eCooldownArr[1].Split(new string[] { "#" },
                StringSplitOptions.RemoveEmptyEntries);

                payerNonPayerArr[0].TryParseToInt(out w2eStoreScreenVideosCountForNonPayer);
            }
            return w2eStoreScreenVideosCountForNonPayer;
        }
    }

    public static int W2EStoreScreenCountResetTimeForPayerInHours
    {
        get
        {
            string runtimeString = GetRuntimeString("w2e_cooldown");

            if (!string.IsNullOrEmpty(runtimeString))
            {
                string[] w2eCooldownArr = runtimeString.Split(new string[] { ":" },
                StringSplitOptions.RemoveEmptyEntries);
                string[] payerNonPayerArr = w2eCooldownArr[0].Split(new string[] { "#" },
                StringSplitOptions.RemoveEmptyEntries);

                // Position 1 within each half is the reset time. For "1#6#1:2#12#1", this returns
                // 6 and the non-payer reset getter returns 12.
                payerNonPayerArr[1].TryParseToInt(out w2eStoreScreenCountResetTimeForPayerInHours);
            }
            return w2eStoreScreenCountResetTimeForPayerInHours;
        }
    }

    public static int W2EStoreScreenCountResetTimeForNonPayerInHours
    {
        get
        {
            string runtimeString = GetRuntimeString("w2e_cooldown");

            if (!string.IsNullOrEmpty(runtimeString))
            {
                string[] w2eCooldownArr = runtimeString.Split(new string[] { ":" },
                StringSplitOptions.RemoveEmptyEntries);
                string[] payerNonPayerArr = w2eCooldownArr[1].Split(new string[] { "#" },
                StringSplitOptions.RemoveEmptyEntries);

                payerNonPayerArr[1].TryParseToInt(out w2eStoreScreenCountResetTimeForNonPayerInHours);
            }
            return w2eStoreScreenCountResetTimeForNonPayerInHours;
        }
    }

    public static int W2EStoreScreenCooldownForPayerInHours
    {
        get
        {
            string runtimeString = GetRuntimeString("w2e_cooldown");

            if (!string.IsNullOrEmpty(runtimeString))
            {
                string[] w2eCooldownArr = runtimeString.Split(new string[] { ":" },
                StringSplitOptions.RemoveEmptyEntries);
                string[] payerNonPayerArr = w2eCooldownArr[0].Split(new string[] { "#" },
                StringSplitOptions.RemoveEmptyEntries);

                // Position 2 within each half is the cooldown. A half with only two '#' parts
                // makes this index throw out of the getter.
                payerNonPayerArr[2].TryParseToInt(out w2eStoreScreenCooldownForPayerInHours);
            }
            return w2eStoreScreenCooldownForPayerInHours;
        }
    }

    public static int W2EStoreScreenCooldownForNonPayerInHours
    {
        get
        {
            string runtimeString = GetRuntimeString("w2e_cooldown");

            if (!string.IsNullOrEmpty(runtimeString))
            {
                string[] w2eCooldownArr = runtimeString.Split(new string[] { ":" },
                StringSplitOptions.RemoveEmptyEntries);
                string[] payerNonPayerArr = w2eCooldownArr[1].Split(new string[] { "#" },
                StringSplitOptions.RemoveEmptyEntries);

                payerNonPayerArr[2].TryParseToInt(out w2eStoreScreenCooldownForPayerInHours);
            }
            return w2eStoreScreenCooldownForPayerInHours;
        }
    }

    //ALL EXP VARIANT DEFAULT VALUES
    private static int interstitialResetCooldown = 30;
    private static int maxGamesStartedInDay = 5;
    private static int maxGamesStartedInSession = 2;
    private static int movesPlayeLimitForEngagementOpt = 30;
    private static int maxRealGamesStartedForEngagementOpt = 1;

    //Gameover New Start#Bot games
    public static int GameOverScreenInstantBotStartCount
    {
        // Returns the instant bot start count for the user's cohort. After the first read the
        // field holds that count, so the map is built once and later sync changes to ibsc are not
        // picked up. The cohort label is still recomputed on every read.
        get
        {
            // The same -1 sentinel as the interstitial map applies. The map is cleared and
            // refilled only while the cached count is -1, so a configured -1 refills it every
            // time.
            if (gameOverScreenInstantBotStartCount == -1)
            {
                FillGameOverInstantBotStartCountMap();
            }

            string userCohort = GetUserCohortForGameOverScreenInstantBotStartGames();
            gameOverScreenInstantBotStartCount =
                gameOverScreenInstantBotStartCountMap[userCohort];
            return gameOverScreenInstantBotStartCount;
        }
    }
    /// <summary>
    /// These label texts match the interstitial cohorts but live in separate fields.
    /// GetUserCohortForGameOverScreenInstantBotStartGames and FillGameOverInstantBotStartCountMap
    /// must agree on them for the lookup to succeed.
    /// </summary>
    private static string GAMEOVER_NEW_GAME_START_COHORT_1 = "D0D1";
    private static string GAMEOVER_NEW_GAME_START_COHORT_2 = "D2_D7";
    private static string GAMEOVER_NEW_GAME_START_COHORT_3 = "D8_D30";
    private static string GAMEOVER_NEW_GAME_START_COHORT_4 = "D31_D120";
    private static string GAMEOVER_NEW_GAME_START_COHORT_5 = "D120+";
    /// <summary>
    /// This is the fallback for ibsc, and it gives every cohort a count of 1.
    /// </summary>
    private static string gameOverScreenInstantBotStartCountStr = "1$1$1$1$1";
    /// <summary>
    /// -1 marks the map as not built. The getter replaces it with the looked-up count.
    /// </summary>
    private static int gameOverScreenInstantBotStartCount = -1;
    private static Dictionary<string, int> gameOverScreenInstantBotStartCountMap =
        new Dictionary<string, int>();
    /// <summary>
    /// Uses the same day ranges as GetUserCohortForInterstitialAds, including the D0D1 result for a
    /// negative day count. For example, day 45 gives D31_D120 and day 200 gives D120+.
    /// </summary>
    private static string GetUserCohortForGameOverScreenInstantBotStartGames()
    {
        string cohort = GAMEOVER_NEW_GAME_START_COHORT_1;
        int daysSinceInstallation = Game.GameInstance.CalculateDaysSinceInstall();

        if (daysSinceInstallation >= 0 && daysSinceInstallation <= 1)
        {
            cohort = GAMEOVER_NEW_GAME_START_COHORT_1;
        }
        else if (daysSinceInstallation >= 2 && daysSinceInstallation <= 7)
        {
            cohort = GAMEOVER_NEW_GAME_START_COHORT_2;
        }
        else if (daysSinceInstallation >= 8 && daysSinceInstallation <= 30)
        {
            cohort = GAMEOVER_NEW_GAME_START_COHORT_3;
        }
        else if (daysSinceInstallation >= 31 && daysSinceInstallation <= 120)
        {
            cohort = GAMEOVER_NEW_GAME_START_COHORT_4;
        }
        else if (daysSinceInstallation >= 121)
        {
            cohort = GAMEOVER_NEW_GAME_START_COHORT_5;
        }

        return cohort;
    }

    private static void FillGameOverInstantBotStartCountMap()
    {
        // Entries from an earlier fill are dropped before parsing, so cohorts the new string omits
        // end up absent rather than stale.
        gameOverScreenInstantBotStartCountMap.Clear();

        string nStartString = GetRuntimeString("ibsc");
        if (string.IsNullOrEmpty(nStartString))
        {
            nStartString = gameOverScreenInstantBotStartCountStr;
        }

        // The format is five '$'-separated counts in cohort order D0D1..D120+. For example,
        // "1$2$2$3$3" gives D8_D30 a count of 2.
        string[] nStartArr = nStartString.Split(new string[] { "$" },
           StringSplitOptions.RemoveEmptyEntries);

        // Entries past the fifth get an empty label. A string with fewer than five entries leaves
        // the later cohorts absent, so the getter's dictionary lookup throws for users in those
        // cohorts.
        for (int counter = 0; counter < nStartArr.Length; counter++)
        {
            int index = counter;
            int nStart;
            nStartArr[counter].TryParseToInt(out nStart);

            string cohort = "";

            switch (index)
            {
                case 0:
                    cohort = GAMEOVER_NEW_GAME_START_COHORT_1;
                    break;
                case 1:
                    cohort = GAMEOVER_NEW_GAME_START_COHORT_2;
                    break;
                case 2:
                    cohort = GAMEOVER_NEW_GAME_START_COHORT_3;
                    break;
                case 3:
                    cohort = GAMEOVER_NEW_GAME_START_COHORT_4;
                    break;
                case 4:
                    cohort = GAMEOVER_NEW_GAME_START_COHORT_5;
                    break;
            }

            gameOverScreenInstantBotStartCountMap[cohort] = nStart;
        }
    }

    private static int leaderBoardConfigVersion = 1;
    private static string leaderboardRewardsTop3Ranks = "150#100#75";
    private static string leaderboardRewardsRemainingRanks = "50#30#20#0";
    private static int dailyQuestUnlockDay = 2;
    private static int leaderboardUnlockGamesCount = 5;
    private static int leaderboardUnlockDays = 1;

    public static int LeaderBoardConfigVersion
    {
        get
        {
            string runtimeString = GetRuntimeString("leaderboard_config_version");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                string rString = runtimeString;
                // Only the part before any ':' is used as the version.
                string[] idValueString = rString.Split(new char[] { ':' });
                // For example, "3:extra" gives version 3. Splitting on a char keeps empty parts,
                // so ":3" hands an empty first part to TryParseToInt.
                leaderBoardConfigVersion = idValueString[0].TryParseToInt();
            }
            return leaderBoardConfigVersion;
        }
    }

    public static int DailyQuestUnlockDay
    {
        get
        {
            string runtimeString = GetRuntimeString("dqud");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                // Takes the whole dqud value as one integer through the return-value form of
                // TryParseToInt, and stores the result.
                dailyQuestUnlockDay = runtimeString.TryParseToInt();
            }
            return dailyQuestUnlockDay;
        }
    }

    public static int LeaderboardUnlockGamesCount
    {
        get
        {
            string runtimeString = GetRuntimeString("lb_unlockgc");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                // The form is "games#days". Both getters read the same key.
                string[] temp = runtimeString.Split(
                 new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

                // For "5#1" this returns 5 and LeaderboardUnlockDays returns 1. A value without
                // '#' works here but throws on index 1 in the days getter.
                temp[0].TryParseToInt(out leaderboardUnlockGamesCount);
            }
            return leaderboardUnlockGamesCount;
        }
    }

    public static int LeaderboardUnlockDays
    {
        get
        {
            string runtimeString = GetRuntimeString("lb_unlockgc");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                string[] temp = runtimeString.Split(
                 new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

                temp[1].TryParseToInt(out leaderboardUnlockDays);
            }
            return leaderboardUnlockDays;
        }
    }

    public static int[] BmAssignBuckets
    {
        get
        {
            string runtimeString = GetRuntimeString("bm_assign_buckets");
            // The index restarts at 0 on every read, so each access rewrites the array from slot 0
            // using the current config.
            int index = 0;

            if (!(string.IsNullOrEmpty(runtimeString)))
            {
                // The format is "from#upto:from#upto..." and the pairs are written into the
                // default array in place. With the default eight slots, a fifth pair overflows the
                // array. Segments without both numbers are skipped and do not advance the index.
                string[] bucketRuntimeBV = runtimeString.Split(
                    new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                // For "0#20:21#40", slots 0 to 3 become 0, 20, 21 and 40, while slots 4 to 7 keep
                // 31, 60, 60 and -1. A segment such as "5" has one part and is skipped.
                foreach (string runtimeBV in bucketRuntimeBV)
                {
                    string[] runtime = runtimeBV.Split(
                        new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

                    int from = 0;
                    int upto = 0;

                    if (runtime.Length > 1)
                    {
                        runtime[0].TryParseToInt(out from);
                        runtime[1].TryParseToInt(out upto);
                        // Because the static array is overwritten, values the config does not
                        // supply keep either their defaults or earlier values.
                        bmAssignBuckets[index] = from;
                        bmAssignBuckets[index + 1] = upto;
                        index += 2;
                    }
                }
            }

            // The static array itself is returned, not a copy. A caller that writes into it
            // changes what every later read returns.
            return bmAssignBuckets;
        }
    }

    public static int[] BmAssignPercentage
    {
        get
        {
            string runtimeString = GetRuntimeString("bm_assign_perc");
            // Reads bm_assign_perc. For "60#40", only slots 0 and 1 change, to 60 and 40, and the
            // other pairs keep their previous values.
            int index = 0;

            if (!(string.IsNullOrEmpty(runtimeString)))
            {
                // This is parsed the same way as BmAssignBuckets, into the same pair layout,
                // overwriting bmAssignPerc in place.
                string[] bucketRuntimeBV = runtimeString.Split(
                    new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string runtimeBV in bucketRuntimeBV)
                {
                    string[] runtime = runtimeBV.Split(
                        new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

                    int word = 0;
                    int showAtScore = 0;

                    if (runtime.Length > 1)
                    {
                        runtime[0].TryParseToInt(out word);
                        runtime[1].TryParseToInt(out showAtScore);
                        bmAssignPerc[index] = word;
                        bmAssignPerc[index + 1] = showAtScore;
                        index += 2;
                    }
                }
            }

            return bmAssignPerc;
        }
    }

    /// <summary>
    /// Holds four from/upto pairs in slot order: (0,10), (11,30), (31,60) and (60,-1).
    /// BmAssignBuckets writes into this array in place.
    /// </summary>
    private static int[] bmAssignBuckets = new int[] { 0, 10, 11, 30, 31, 60, 60, -1 };

    /// <summary>
    /// The values are stored as pairs per bucket. For example, the first bucket (0..10) holds 70
    /// and 30.
    /// </summary>
    private static int[] bmAssignPerc = new int[] { 70, 30, 50, 50, 30, 70, 10, 90 };

    /// <summary>
    /// Fallback multiplier. BotBingoMultiplier overwrites it from botBingoMultiplier whenever that
    /// key has text.
    /// </summary>
    private static float botBingoMultiplier = 1.5f;
    public static float BotBingoMultiplier
    {
        get
        {
            string runtimeString = GetRuntimeString("botBingoMultiplier");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                // Only the part before any '#' is used as the multiplier.
                string[] temp = runtimeString.Split(
                 new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

                // For "2.5#x", only "2.5" reaches the parser. A value made only of '#' characters
                // splits into no parts, so indexing part 0 throws.
                temp[0].TryParseToFloat(out botBingoMultiplier);
            }
            return botBingoMultiplier;
        }
    }

    public static int InterstitialResetCooldown
    {
        get
        {
            string runtimeString = GetRuntimeString("timegap_inter");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                // Reads timegap_inter as one integer. The fallback is 30.
                runtimeString.TryParseToInt(out interstitialResetCooldown);
            }
            return interstitialResetCooldown;
        }
    }

    private static string iapOptV1 = "2#7#7:24#24#24:7#7#7:3:1#2#3";
    /// <summary>
    /// Maps each package tier to its details. FillIAPSpecialPackageRuntimes only adds to it and
    /// runs only while it is empty, so once it holds packages, a later change to iap_opt_1 is not
    /// applied.
    /// </summary>
    private static Dictionary<SpecialIAPPackageTiers, SpecialIAPPackageDetails> specialIAPPackRuntimesMap =
        new Dictionary<SpecialIAPPackageTiers, SpecialIAPPackageDetails>();
    private static int overallSpecialIAPPackageCooldownDays = 3; //Overall video and iap cooldown days
    public static Dictionary<SpecialIAPPackageTiers, SpecialIAPPackageDetails> SpecialIAPPackageDetails
    {
        get
        {
            // An empty map triggers a parse on this read. The shared dictionary itself is
            // returned, so callers see any entries added later.
            if (specialIAPPackRuntimesMap.Count == 0)
            {
                FillIAPSpecialPackageRuntimes();
            }

            return specialIAPPackRuntimesMap;
        }
    }

    private static int bestMatchLifetimeMoves = 100;
    public static int BestMatchLifetimeMoves
    {
        get
        {
            string runtimeString = GetRuntimeString("bm_lifetime_moves");
            if (runtimeString != "")
            {
                // Reads bm_lifetime_moves as one integer through the return-value form. The
                // fallback is 100.
                bestMatchLifetimeMoves = runtimeString.TryParseToInt();
            }
            return bestMatchLifetimeMoves;
        }
    }

    public static int SpecialIAPPackageOverallCooldownDays
    {
        get
        {
            // Parses here too, because only FillIAPSpecialPackageRuntimes sets
            // overallSpecialIAPPackageCooldownDays. While no packages are parsed, every read
            // parses iap_opt_1 again and rewrites the overall days.
            if (specialIAPPackRuntimesMap.Count == 0)
            {
                FillIAPSpecialPackageRuntimes();
            }
            return overallSpecialIAPPackageCooldownDays;
        }
    }

    /// <summary>
    /// Parses iap_opt_1 or iapOptV1. For "100#200:24#24:7#7:3:1#2:5", the overall cooldown is 3.
    /// Tier 1 gets cost 100, coordinated 24, default 7, stobeOne 1 and stobeTwo 5. Tier 2 gets cost
    /// 200 and stobeOne 2, with the same other values.
    /// </summary>
    private static void FillIAPSpecialPackageRuntimes()
    {
        string runtimeString = GetRuntimeString("iap_opt_1");
        if (string.IsNullOrEmpty(runtimeString))
        {
            runtimeString = iapOptV1;
        }

        // The format is
        // "costs:coordinatedCooldowns:defaultCooldowns:overallDays:stobeOne:stobeTwo". Field 3 is
        // read before the length check, so a string with fewer than four fields throws here.
        string[] iapRuntimeValues = runtimeString.Split(
                new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

        iapRuntimeValues[3].TryParseToInt(out overallSpecialIAPPackageCooldownDays);

        // The default iapOptV1 has five fields, so it sets only the overall cooldown of 3 days and
        // adds no packages.
        if (iapRuntimeValues.Length >= 6
            && !String.IsNullOrEmpty(iapRuntimeValues[0])
            && !String.IsNullOrEmpty(iapRuntimeValues[1])
            && !String.IsNullOrEmpty(iapRuntimeValues[2])
            && !String.IsNullOrEmpty(iapRuntimeValues[4])
            && !String.IsNullOrEmpty(iapRuntimeValues[5]))
        {
            string[] IAPPackCostStrArr = iapRuntimeValues[0].Split(
                new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
            string[] CordiniatedTimeAdCooldowns = iapRuntimeValues[1].Split(
                new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
            string[] DefaultTimeAdCooldown = iapRuntimeValues[2].Split(
                new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
            string[] StobeOneCooldown = iapRuntimeValues[4].Split(
                new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

            string stobeTwoCooldown = iapRuntimeValues[5];

            // The number of values in the enum caps how many packages are accepted. The cap is
            // checked at the top of each loop pass.
            Array allstobePackTiers = Enum.GetValues(typeof(SpecialIAPPackageTiers));
            int packagesCount = allstobePackTiers.Length;

            // The costs list sets the package count. The other '#' lists must be at least that
            // long, or the indexing below throws.
            for (int i = 0; i < IAPPackCostStrArr.Length; i++)
            {
                // Costs beyond the enum count are logged once and the rest are ignored. Packages
                // already built in earlier passes stay in the map.
                if (i >= packagesCount)
                {
                    PSGameUtil.LoggerError("Runtime", "FillIAPSpecialPackageRuntimes", "More runtimes provided for special IAP packages than the number of defined special IAP packages!");
                    break;
                }

                int iapPackCost = 0;
                int coordinatedAdCooldown = 0;
                int defaultAdCooldown = 0;
                int stobeOnCooldown = 0;
                int stobeTwoCooldnVal = 0;

                // Every list is indexed by the same i, so a package's cost, cooldowns and stobeOne
                // value all come from the same position in their lists.
                IAPPackCostStrArr[i].TryParseToInt(out iapPackCost);
                CordiniatedTimeAdCooldowns[i].TryParseToInt(out coordinatedAdCooldown);
                DefaultTimeAdCooldown[i].TryParseToInt(out defaultAdCooldown);
                StobeOneCooldown[i].TryParseToInt(out stobeOnCooldown);
                // The same single stobeTwo value is applied to every package tier.
                stobeTwoCooldown.TryParseToInt(out stobeTwoCooldnVal);

                // Tiers are numbered from 1, so list position 0 becomes tier value 1.
                SpecialIAPPackageTiers packageTier = (SpecialIAPPackageTiers)(i + 1);
                SpecialIAPPackageDetails spIAPDetails =
                    new SpecialIAPPackageDetails(packageTier, iapPackCost,
                     coordinatedAdCooldown, defaultAdCooldown, stobeOnCooldown, stobeTwoCooldnVal);

                // Add is safe only because the map is filled while empty. If no package is parsed,
                // the map stays empty and is re-parsed on every access.
                specialIAPPackRuntimesMap.Add(packageTier, spIAPDetails);
            }
        }
    }

    private static int opponentWordFormedAnimationCooldownInMinutes = 30;
    public static int OpponentWordPlayedAnimationCooldownInMinutes
    {
        get
        {
            // Reads Opp_turn_anim_cd as one integer. The fallback is 30.
            string runtimeString = GetRuntimeString("Opp_turn_anim_cd");
            if (!string.IsNullOrEmpty(runtimeString))
            {
                runtimeString.TryParseToInt(out opponentWordFormedAnimationCooldownInMinutes);
            }
            return opponentWordFormedAnimationCooldownInMinutes;
        }
    }

    private static int gamesToPlayBeforeW2EShown = 2;
    public static int GamesToPlayBeforeW2EShown
    {
        get
        {
            string runtimeString = GetRuntimeString("gamesToPlayBeforeW2EShown");
            if (runtimeString != "")
            {
                // Reads gamesToPlayBeforeW2EShown through the return-value form. The fallback is
                // 2.
                gamesToPlayBeforeW2EShown = runtimeString.TryParseToInt();
            }
            return gamesToPlayBeforeW2EShown;
        }
    }

    private static int gameDataSyncTracking = 1;
    public static int GameDataSyncTracking
    {
        get
        {
            string runtimeString = GetRuntimeString("game_data_sync_tracking");
            if (runtimeString != "")
            {
                // Reads game_data_sync_tracking through the return-value form. The fallback is 1.
                gameDataSyncTracking = runtimeString.TryParseToInt();
            }

            return gameDataSyncTracking;
        }
    }


    private int _syncInterval;
    /// <summary>
    /// Instance passes this value as syncDuration to the base constructor when it creates the
    /// singleton.
    /// </summary>
    private const int _RUNTIME_SYNC_INTERVAL = 60;

    /// <summary>
    /// Set from the response's lu field in ParseRuntimes, written by SaveContent, read back in
    /// RestoreContent and cleared to 0 by ResetContent.
    /// </summary>
    private static long lastUpdate = 0;
    /// <summary>
    /// Holds the highest version RespHandler has accepted. It stays -1 until a versioned response
    /// is parsed, and ResetContent sets it back to -1.
    /// </summary>
    private static int runtimeVersion = -1;
    /// <summary>
    /// This is the single store that every getter and Create* parser reads through
    /// GetRuntimeString. ParseRuntimes merges into it key by key, and RestoreContent replaces it
    /// with the cached object.
    /// </summary>
    private static JSONObject runtimeJson = new JSONObject();
    /// <summary>
    /// The singleton, created on first use of Instance.
    /// </summary>
    private static RuntimeWrapper _instance;
    
    public delegate void RuntimeAction(params System.Object[] args);
	/// <summary>
	/// ParseRuntimes invokes this with lastUpdate as its only argument. Initialize subscribes
	/// OnPostRuntimeSync to it.
	/// </summary>
	private RuntimeAction PostRuntimeSync;
	/// <summary>
	/// Holds the listeners added through RegisterForRuntimeRefresh. They run after PostRuntimeSync,
	/// so they see the runtimes that LoadRuntimes has just rebuilt.
	/// </summary>
	private System.Action _onRuntimeRefresh;


	/// <summary>
	/// Fallbacks for OnlineInterval and BotOnlinePercentage.
	/// </summary>
	private static int onlineInterval = 10;
	private static int botOnlinePercentage = 50;
	/// <summary>
	/// Holds position-keyed pairs that Bot_level_change overwrites in place. Keys 0 and 1 start as
	/// {2, 2}.
	/// </summary>
	private static Dictionary<int,int[]> bot_level_change = new Dictionary<int, int[]> ()
	{
		{0,  new int[]{2,2}},
		{1,  new int[]{2,2}}
	};

	/// <summary>
	/// Holds three values per level. BotDifficultyTuningControl writes into this same public
	/// dictionary, so its contents follow the last read of bot_difficulty_control.
	/// </summary>
	public static Dictionary<Game.LEVEL,int[]> bot_difficulty_tuning_control = new Dictionary<Game.LEVEL, int[]> ()
	{
		{Game.LEVEL.LEVEL1, new int[] {60, 100, 10}},
		{Game.LEVEL.LEVEL2, new int[] {70, 120, 20}},
		{Game.LEVEL.LEVEL3, new int[] {70, 150, 40}},
		{Game.LEVEL.LEVEL4, new int[] {80, 170, 60}},
		{Game.LEVEL.LEVEL5, new int[] {80, 250, 80}}
	};
	/// <summary>
	/// Starts with the same values as bot_difficulty_tuning_control but is a separate dictionary,
	/// filled by BotDifficultyTuning from bot_difficulty_var1.
	/// </summary>
	public static Dictionary<Game.LEVEL,int[]> bot_difficulty_tuning = new Dictionary<Game.LEVEL, int[]> ()
	{
		{Game.LEVEL.LEVEL1, new int[] {60, 100, 10}},
		{Game.LEVEL.LEVEL2, new int[] {70, 120, 20}},
		{Game.LEVEL.LEVEL3, new int[] {70, 150, 40}},
		{Game.LEVEL.LEVEL4, new int[] {80, 170, 60}},
		{Game.LEVEL.LEVEL5, new int[] {80, 250, 80}}
	};
	/// <summary>
	/// Holds two values per bot type. The long entry works out to 2*60 = 120 and 24*60 = 1440.
	/// BotResponseRate replaces each array when bot_resp_rate_var1 has text.
	/// </summary>
	public static Dictionary<MultiPlayerGame.BotGameType,double[]> botResponseRate = new Dictionary<MultiPlayerGame.BotGameType, double[]> ()
	{
		{MultiPlayerGame.BotGameType.BOT_INSTANT,  new double[]{0,0}},
		{MultiPlayerGame.BotGameType.BOT_SHORT,  new double[]{2,5.5}},
		{MultiPlayerGame.BotGameType.BOT_LONG,  new double[]{2*60,24*60}}
	};
	/// <summary>
	/// The default weights 50, 40 and 10 sum to 100. BotProbability overwrites or adds weights
	/// without rescaling the others.
	/// </summary>
	public static Dictionary<MultiPlayerGame.BotGameType,int> botProbability = new Dictionary<MultiPlayerGame.BotGameType, int> (){
		{MultiPlayerGame.BotGameType.BOT_INSTANT,  50},
		{MultiPlayerGame.BotGameType.BOT_SHORT,  40},
		{MultiPlayerGame.BotGameType.BOT_LONG,  10},
	};

    private static ATTFrameworkRuntime _attFrameworkRuntime;
	public static ATTFrameworkRuntime AttFrameworkRuntime => _attFrameworkRuntime;

	private static FacebookAudienceNetworkATERuntime _facebookAudienceNetworkAteRuntime;
	public static FacebookAudienceNetworkATERuntime FacebookAudienceNetworkAteRuntime => _facebookAudienceNetworkAteRuntime;

	private static MotdRealPlayerFetchRuntime _motdRealPlayerFetchRuntime;
	public static MotdRealPlayerFetchRuntime MotdRealPlayerFetchRuntime => _motdRealPlayerFetchRuntime;

	private static SoloSeriesLevelByMovesBucketRuntime _soloSeriesLevelByMovesBucketRuntime;
	public static SoloSeriesLevelByMovesBucketRuntime SoloSeriesLevelByMovesBucketRuntime => _soloSeriesLevelByMovesBucketRuntime;

	private static SoloSeriesRuntime _soloSeriesRuntimeNewEconomy;
	public static SoloSeriesRuntime SoloSeriesRuntime => _soloSeriesRuntimeNewEconomy;

	/// <summary>
	/// Fallbacks for BotTimeOutInMinutes, NewBotGameRepeatCount, NewBotGameRepeatInterval and
	/// EasyRackCount.
	/// </summary>
	private static int botTimeOutInMinutes = 4320;
	private static int newBotGameRepeatCount = 4;
	private static int newBotGameRepeatInterval = 48;
	private static int easyRackCount = 12;

	public static int OnlineInterval
	{
		get
		{
			string value = GetRuntimeString("onlineInterval");
			if(value != "")
			{
				// Reads onlineInterval through the return-value form of TryParseToInt, which
				// stores whatever it returns.
				onlineInterval = value.TryParseToInt();
			}
			return onlineInterval;
		}
	}

	public static int BotOnlinePercentage
	{
		get
		{
			string value = GetRuntimeString("online_bots");
			if(value != "")
			{
				// Reads online_bots. The fallback is 50.
				botOnlinePercentage = value.TryParseToInt();
			}
			return botOnlinePercentage;
		}
	}

	public static int EasyRackCount
	{
		get
		{
			string value = GetRuntimeString("easy_rack_count");
			if(!string.IsNullOrEmpty(value))
			{
				// Reads easy_rack_count. The fallback is 12.
				value.TryParseToInt(out easyRackCount);
			}
			return easyRackCount;
		}
	}

	public static Dictionary<int,int[]> Bot_level_change
	{
		get
		{
			string value = GetRuntimeString("bot_level_change");
			if(value != "")
			{
				// The form is "a#b:a#b..." and each entry is keyed by its position, so extra
				// entries add keys beyond the two defaults.
				string[] splits = value.Split(':');
				// For "3#1:4#2", keys 0 and 1 become [3, 1] and [4, 2]. Splitting on ':' keeps
				// empty parts, so a trailing ':' yields an empty segment whose datas[1] throws
				// IndexOutOfRangeException out of the getter.
				int count = 0;
				foreach(string split in splits)
				{
					string[] datas = split.Split('#');
					bot_level_change[count] = new int[]{datas[0].TryParseToInt(), datas[1].TryParseToInt()};
					count++;
				}
			}
			return bot_level_change;
		}
	}

	public static Dictionary<Game.LEVEL,int[]> BotDifficultyTuningControl
	{
		get
		{
			string value = GetRuntimeString("bot_difficulty_control");
			if(value != "")
			{
				// Each ':' entry needs three '#' parts. An entry with fewer throws out of the
				// getter after the earlier entries were already written. Levels beyond the
				// string's entry count keep their previous values.
				string[] splits = value.Split(':');
				int count = 0;
				foreach(string split in splits)
				{
					string[] datas = split.Split('#');
					// Positions are cast directly to Game.LEVEL, so the first entry maps to the
					// level whose value is 0.
					Game.LEVEL level = (Game.LEVEL)(count);
					bot_difficulty_tuning_control[level] = new int[]{datas[0].TryParseToInt(), datas[1].TryParseToInt(), datas[2].TryParseToInt()};
					count++;
				}
			}
			return bot_difficulty_tuning_control;
		}
	}

	public static Dictionary<Game.LEVEL,int[]> BotDifficultyTuning
	{
		get
		{
			string value = GetRuntimeString("bot_difficulty_var1");
			if(value != "")
			{
				// Uses the same parse as BotDifficultyTuningControl but writes into
				// bot_difficulty_tuning.
				string[] splits = value.Split(':');
				int count = 0;
				foreach(string split in splits)
				{
					string[] datas = split.Split('#');
					Game.LEVEL level = (Game.LEVEL)(count);
					bot_difficulty_tuning[level] = new int[]{datas[0].TryParseToInt(), datas[1].TryParseToInt(), datas[2].TryParseToInt()};
					count++;
				}
			}
			return bot_difficulty_tuning;
		}
	}

	public static Dictionary<MultiPlayerGame.BotGameType,double[]> BotResponseRate
	{
		get
		{
			string value = GetRuntimeString("bot_resp_rate_var1");
			if(value != "")
			{
				// Exactly three "min#max" groups are read, for instant, short and long in that
				// order.
				string[] splits = value.Split(':');
				// For "0#0:2#5.5:120#1440", the three arrays equal the defaults. Fewer than three
				// groups, or a group without '#', throws out of the getter after the earlier
				// groups were written.
				string [] datas = splits[0].Split('#');
				botResponseRate[MultiPlayerGame.BotGameType.BOT_INSTANT] = new double[]{datas[0].TryParseToDouble(), datas[1].TryParseToDouble()};
				datas = splits[1].Split('#');
				botResponseRate[MultiPlayerGame.BotGameType.BOT_SHORT] = new double[]{datas[0].TryParseToDouble(), datas[1].TryParseToDouble()};
				datas = splits[2].Split('#');
				botResponseRate[MultiPlayerGame.BotGameType.BOT_LONG] = new double[]{datas[0].TryParseToDouble(), datas[1].TryParseToDouble()};
			}
			return botResponseRate;
		}
	}

	public static Dictionary<MultiPlayerGame.BotGameType,int> BotProbability
    {
		get
		{
			string value = GetRuntimeString("Bot_category_prob");
			if( value != "" )
			{
				// For "BOT_SHORT#30", only the short entry changes, to 30, and the weights then
				// sum to 90. Enum.TryParse is case-sensitive in this form, so "bot_short" does not
				// match the name.
				string[] splits = value.Split(':');
				foreach (var split in splits)
				{
					string[] elements = split.Split('#');
					MultiPlayerGame.BotGameType botGameType;
					// An unknown type name leaves botGameType at its default enum value, so that
					// value's probability is overwritten.
					Enum.TryParse(elements[0], out botGameType);
					int probability = elements[1].TryParseToInt();
					if (botProbability.ContainsKey(botGameType))
					{
						botProbability[botGameType] = probability;
					}
					else
					{
						botProbability.Add(botGameType, probability);
					}
				}
			}
			return botProbability;
		}
	}

    public static int BotTimeOutInMinutes
    {
        get
        {
            string runtimeString = GetRuntimeString("bot_timeout_in_minutes");
            if (runtimeString != "")
            {
                // Reads bot_timeout_in_minutes through the return-value form. The fallback is
                // 4320.
                botTimeOutInMinutes = runtimeString.TryParseToInt();
            }
            return botTimeOutInMinutes;
        }
    }

	public static JSONObject SYTEZOQuestVersion
	{
		get
		{
			JSONObject quests;
			// A new object is built on every read, so a caller can change it without affecting
			// other readers.
			quests = new JSONObject();

			// All three fields, sytezo_qc_ab_0 through sytezo_qc_ab_2, are always present. Missing
			// keys become 0.
			for (int i = 0; i <= 2; i++)
			{
				// For example, sytezo_qc_ab_1 = "2" with the other two keys absent gives the
				// fields 0, 2 and 0, in the order 0, 1, 2.
				string runtimeStr = GetRuntimeString("sytezo_qc_ab_" + i);
				if(runtimeStr != "")
				{
					quests.AddField("sytezo_qc_ab_" + i, runtimeStr.TryParseToInt());
				}
				else 
				{
					quests.AddField("sytezo_qc_ab_" + i, 0);
				}
			}

			return quests;
		}
	}

    public static int NewBotGameRepeatCount
    {
        get
        {
            string runtimeString = GetRuntimeString("Bot_game_count_limit");
            if (runtimeString != "")
            {
                // Reads Bot_game_count_limit. The fallback is 4.
                newBotGameRepeatCount = runtimeString.TryParseToInt();
            }
            return newBotGameRepeatCount;
        }
    }

    public static int NewBotGameRepeatInterval
    {
        get
        {
            string runtimeString = GetRuntimeString("Bot_game_repeat");
            if (runtimeString != "")
            {
                // Reads Bot_game_repeat. The fallback is 48.
                newBotGameRepeatInterval = runtimeString.TryParseToInt();
            }
            return newBotGameRepeatInterval;
        }
    }

    /// <summary>
    /// Holds the old- and new-economy daily bonus values, keyed 1 and 2. CreateDailyBonusRuntimes
    /// rebuilds both as new dictionaries on every LoadRuntimes.
    /// </summary>
    private static Dictionary<int, DailyBonusOverrideValues> _dailyBonusRuntimeValuesOldEconomy = new Dictionary<int, DailyBonusOverrideValues>();
    private static Dictionary<int, DailyBonusOverrideValues> _dailyBonusRuntimeValuesNewEconomy = new Dictionary<int, DailyBonusOverrideValues>();
    /// <summary>
    /// Splits one daily bonus string into rewards, milestones, a multiplier and a bonus. An empty
    /// string returns a freshly constructed DailyBonusOverrideValues without any parsing.
    /// </summary>
    private static DailyBonusOverrideValues FetchDailyBonusOverrideValues(string runtimeStr, bool newEconomy = false)
    {
        DailyBonusOverrideValues values = new DailyBonusOverrideValues();
        if (!string.IsNullOrEmpty(runtimeStr))
        {
            // Splitting on a char keeps empty fields, so the field positions stay fixed even when
            // a field is blank.
            string[] initUpdateStxArrs = runtimeStr.Split(new char[] { ':' });

            // The new-economy fields 4..6 are used only when the string has more than four fields.
            // Otherwise the first-economy fields 0, 1 and 3 are reused. The multiplier always
            // comes from field 2.
            string dailyBonusString = (newEconomy && initUpdateStxArrs.Length > 4) ? initUpdateStxArrs[4] : initUpdateStxArrs[0];
            // For example, "10#20:100#200:2:50" gives rewards [10,20], milestones [100,200],
            // multiplier 2 and bonus 50.
            values.dailyBonusRewards = Array.ConvertAll(dailyBonusString.Split(new char[] { '#' }), s => s.TryParseToInt());

            // With newEconomy and "10#20:100#200:2:50:30#40:300#400:60", rewards come from field 4
            // as [30, 40], milestones from field 5 as [300, 400], multiplier 2 from field 2 and
            // bonus 60 from field 6. Five or six fields pass the length test but make index 5 or 6
            // throw.
            string monthlyMileStoneString = (newEconomy && initUpdateStxArrs.Length > 4) ? initUpdateStxArrs[5] : initUpdateStxArrs[1];
            values.monthlyMileStoneRewards = Array.ConvertAll(monthlyMileStoneString.Split(new char[] { '#' }), s => s.TryParseToInt());

            values.multiplier = initUpdateStxArrs[2].TryParseToInt();

            string bonusAwardString = (newEconomy && initUpdateStxArrs.Length > 4) ? initUpdateStxArrs[6] : initUpdateStxArrs[3];
            values.bonusAward = bonusAwardString.TryParseToInt();
        }

        return values;
    }

    private static void CreateDailyBonusRuntimes()
    {
        _dailyBonusRuntimeValuesOldEconomy = new Dictionary<int, DailyBonusOverrideValues>();
        _dailyBonusRuntimeValuesNewEconomy = new Dictionary<int, DailyBonusOverrideValues>();
        // A parse failure stops further Adds, so keys not yet added are missing from the
        // dictionaries.
        try
        {
            // Key 1 always comes from dailyBonus_default_coins and key 2 from dailyBonus_coins.
            // The old-economy Adds run first, so a throw there leaves the new-economy dictionary
            // empty, and that is the one DailyBonusRuntimeValues returns.
            _dailyBonusRuntimeValuesOldEconomy.Add(1, FetchDailyBonusOverrideValues(GetRuntimeString("dailyBonus_default_coins")));
            _dailyBonusRuntimeValuesOldEconomy.Add(2, FetchDailyBonusOverrideValues(GetRuntimeString("dailyBonus_coins")));

            _dailyBonusRuntimeValuesNewEconomy.Add(1, FetchDailyBonusOverrideValues(GetRuntimeString("dailyBonus_default_coins"), true));
            _dailyBonusRuntimeValuesNewEconomy.Add(2, FetchDailyBonusOverrideValues(GetRuntimeString("dailyBonus_coins"), true));
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("Runtime", "CreateDailyBonusRuntimes", "Exception while parsing daily bonus runtime : ", e);
        }
    }

    /// <summary>
    /// Callers see only the new-economy values.
    /// </summary>
    public static Dictionary<int, DailyBonusOverrideValues> DailyBonusRuntimeValues => _dailyBonusRuntimeValuesNewEconomy;

	public static int LastPlayedTimeStampTracking
	{
		// The setter lets callers change the value, but the next LoadRuntimes replaces it from
		// lpts_tracking.
		get => _lastPlayedTimeStampTracking;
		set => _lastPlayedTimeStampTracking = value;
	}

	private static PopupManagerRuntimes _popupManagerRuntimes;
	public static PopupManagerRuntimes PopupManagerRuntimes => _popupManagerRuntimes;

    private static int _lastPlayedTimeStampTracking = 0;
    /// <summary>
    /// Reads popup_manager_runtime_values. For "30:3", globalCooldown becomes 30 and maxPopupCount
    /// becomes 3, while globalMoveCooldown keeps its earlier value. An absent key sets 0, 2 and 5.
    /// </summary>
    private static void CreatePopupManagerRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;

        string popupManagerRuntimeValuesString = GetRuntimeString("popup_manager_runtime_values");
        if (string.IsNullOrEmpty(popupManagerRuntimeValuesString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
               

                // The format is "globalCooldown:maxPopupCount[:globalMoveCooldown]". A missing
                // third field keeps its previous value.
                string[] trackingValues = popupManagerRuntimeValuesString.Split(':');
                // A value with no ':' has one field, so index 1 throws into the catch, which sends
                // all three fields to the defaults.
                trackingValues[0].TryParseToInt(out _popupManagerRuntimes.globalCooldown);
                trackingValues[1].TryParseToInt(out _popupManagerRuntimes.maxPopupCount);
                   
                if (trackingValues.Length >= 3)
                {
                    trackingValues[2].TryParseToInt(out _popupManagerRuntimes.globalMoveCooldown);
                }
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateLastPlayedTimeStampTrackingRuntime", "Exception while parsing last played timestamp tracking: " + popupManagerRuntimeValuesString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        // The defaults replace all three fields, including any that were set before the exception.
        if (isExceptionCaughtWhileParsingRuntime)
        {
            _popupManagerRuntimes.globalCooldown = 0;
            _popupManagerRuntimes.maxPopupCount = 2;
            _popupManagerRuntimes.globalMoveCooldown = 5;
        }
    }

    /// <summary>
    /// Reads lpts_tracking as one integer, or sets 0 when the key is absent.
    /// </summary>
    private static void CreateLastPlayedTimeStampTrackingRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;

        string lastPlayedTimeStampRunTimeString = GetRuntimeString("lpts_tracking");
        if (string.IsNullOrEmpty(lastPlayedTimeStampRunTimeString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                lastPlayedTimeStampRunTimeString.TryParseToInt(out _lastPlayedTimeStampTracking);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateLastPlayedTimeStampTrackingRuntime", "Exception while parsing last played timestamp tracking: " + lastPlayedTimeStampRunTimeString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _lastPlayedTimeStampTracking = 0;
        }
    }

    private static Dictionary<int, SoloUnlockConditions>
       _soloUnlockCondition = new Dictionary<int, SoloUnlockConditions>();
    /// <summary>
    /// Returns the dictionary itself. CreateSoloUnlockConditions edits it in place on success and
    /// replaces it on fallback, so a reference held across a reload can point to a dictionary no
    /// longer in use.
    /// </summary>
    public static Dictionary<int, SoloUnlockConditions> SoloUnlockCondition => _soloUnlockCondition;

    /// <summary>
    /// For "50#12#0:10#3#0", keys 0 and 1 match the fallback. An entry with fewer than three '#'
    /// parts throws while indexing subCondition, and the catch replaces everything with the two
    /// defaults.
    /// </summary>
    private static void CreateSoloUnlockConditions()
    {
        string soloUnlockCondition = GetRuntimeString("solo_unlock_conditions");

        bool isExceptionCaughtWhileParsingRuntime = false;

        if (string.IsNullOrEmpty(soloUnlockCondition))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                // The format is "a#b#c:a#b#c..." and each entry is keyed by its position. A
                // shorter string leaves entries from an earlier load at the higher indexes.
                string[] conditions = soloUnlockCondition.Split(':');
                int counter = 0;
                foreach (string condition in conditions)
                {
                    string[] subCondition = condition.Split('#');
                    _soloUnlockCondition[counter] = new SoloUnlockConditions(subCondition[0].TryParseToInt(),
                        subCondition[1].TryParseToInt(),
                        subCondition[2].TryParseToInt());

                    counter++;
                }

            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateSoloUnlockConditions", "Exception while parsing Solo unlock conditions : "
                    + soloUnlockCondition, e);

                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            // The fallback replaces the whole dictionary, so stale entries from an earlier load
            // are dropped.
            _soloUnlockCondition = new Dictionary<int, SoloUnlockConditions>()
            {
                {  0, new SoloUnlockConditions(50, 12, 0)},
                {  1, new SoloUnlockConditions(10, 3, 0)}
            };
        }
    }

	private static Dictionary<Game.LEVEL, SoloSeriesDifficulty>
        _soloSeriesDifficultyTuning = new Dictionary<Game.LEVEL, SoloSeriesDifficulty>();
	 /// <summary>
	 /// Returns the shared dictionary. CreateSoloSeriesBotDifficultyTuningRuntime either edits it
	 /// in place or replaces it with the defaults.
	 /// </summary>
	 public static Dictionary<Game.LEVEL, SoloSeriesDifficulty> SoloSeriesDifficultyTuning => _soloSeriesDifficultyTuning;

	/// <summary>
	/// Returns the position-keyed duration lists that CreateGhostTilesNewRuntime fills.
	/// </summary>
	public static Dictionary<int, List<float>> GhostLetterDurationNew => _ghostLetterDurationsNew;

	private static Dictionary<int, List<float>>
        _ghostLetterDurationsNew = new Dictionary<int, List<float>>();
    private static void CreateGhostTilesNewRuntime()
    {
        string _ghostLetterDurations = GetRuntimeString("ghost_letter_prompt_new");

        // If the key is absent nothing changes, and the dictionary keeps whatever an earlier load
        // stored; on first load that is nothing.
        if (!string.IsNullOrEmpty(_ghostLetterDurations))
        {
            bool isExceptionCaughtWhileParsingRuntime = false;
            try
            {
                string[] ghostLetterDurationArrs = _ghostLetterDurations.Split(new string[] { ":" },
                    StringSplitOptions.RemoveEmptyEntries);

                if (ghostLetterDurationArrs.Length > 0)
                {
                    // Lists are keyed by position in the ':'-separated string. For example,
                    // "2#4:3#5" gives 0→[2,4] and 1→[3,5].
                    for (int counter = 0; counter < ghostLetterDurationArrs.Length; counter++)
                    {
                        string[] letterDurations = ghostLetterDurationArrs[counter].Split(new string[] { "#" },
                            StringSplitOptions.RemoveEmptyEntries);

                        // A fresh list replaces any earlier one at the same key, so durations do
                        // not accumulate across reloads.
                        _ghostLetterDurationsNew[counter] = new List<float>();

                        foreach (string letterDuration in letterDurations)
                        {
                            _ghostLetterDurationsNew[counter].Add(letterDuration.TryParseToFloat());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                isExceptionCaughtWhileParsingRuntime = true;
                PSGameUtil.LogException("Runtime", "CreateGhostTilesNewRuntime", "Exception while parsing ghost tile runtime : "
                   + _ghostLetterDurations, e);
            }

            if (isExceptionCaughtWhileParsingRuntime)
            {
                // The fallback rewrites only keys 0 to 2. Keys above 2 keep whatever an earlier or
                // partial parse put there.
                _ghostLetterDurationsNew[0] = new List<float>() { 2, 4, 6, 6 };
                _ghostLetterDurationsNew[1] = new List<float>() { 2, 4, 6, 6 };
                _ghostLetterDurationsNew[2] = new List<float>() { 2, 4, 6, 6 };
            }
        }
    }

    private static ForceUpgrade _forceUpgrade;
	public static ForceUpgrade ForceUpgrade => _forceUpgrade;

    /// <summary>
    /// Reads idfa_att. For "0:14:1:14.5:1", the fields equal the defaults. Because empty entries
    /// are removed, "0::14:1:14.5:1" still counts as five fields.
    /// </summary>
    private static void CreateATTFrameworkRuntime()
    {
        string attFrameworkString = GetRuntimeString("idfa_att");

        bool isExceptionCaughtWhileParsingRuntime = false;

        if (string.IsNullOrEmpty(attFrameworkString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            string[] attFrameworkStrs = attFrameworkString.Split(new string[] { ":" },
                   StringSplitOptions.RemoveEmptyEntries);
            // Exactly five fields are needed: min cohort, max cohort, game count, OS version as a
            // float, and popup cap. Any other count uses the defaults.
            if (attFrameworkStrs.Length > 0 && attFrameworkStrs.Length == 5)
            {
                attFrameworkStrs[0].TryParseToInt(out _attFrameworkRuntime.minCohortEligibility);
                attFrameworkStrs[1].TryParseToInt(out _attFrameworkRuntime.maxCohortEligibility);
                attFrameworkStrs[2].TryParseToInt(out _attFrameworkRuntime.gameCompleteCount);
                // Field 3 is parsed as a float, so "14.5" keeps its fraction.
                attFrameworkStrs[3].TryParseToFloat(out _attFrameworkRuntime.minOsVersion);
                attFrameworkStrs[4].TryParseToInt(out _attFrameworkRuntime.maxPopupCount);
            }
            else
            {
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _attFrameworkRuntime.minCohortEligibility = 0;
            _attFrameworkRuntime.maxCohortEligibility = 14;
            _attFrameworkRuntime.gameCompleteCount = 1;
            _attFrameworkRuntime.minOsVersion = 14.5f;
            _attFrameworkRuntime.maxPopupCount = 1;
        }
    }

	/// <summary>
	/// Reads fan_advertiser_tracking_map as five booleans in the order undefined, notDetermined,
	/// restricted, authorized, denied. For example, "true:true:false:true:false" equals the
	/// defaults.
	/// </summary>
	private static void CreateFacebookAudienceNetworkATERuntime()
	{
		string fanAdvertiserTrackingMapString = GetRuntimeString("fan_advertiser_tracking_map");

		bool isExceptionCaughtWhileParsingRuntime = false;
		if (string.IsNullOrEmpty(fanAdvertiserTrackingMapString))
		{
			isExceptionCaughtWhileParsingRuntime = true;
		}
		else
		{
			string[] fanArrs = fanAdvertiserTrackingMapString.Split(new string[]
					{":"}, StringSplitOptions.RemoveEmptyEntries);

			if(fanArrs.Length > 0 && fanArrs.Length == 5)
			{
				// bool.TryParse accepts "true" and "false" in any case. Other text sets the flag
				// to false.
				bool.TryParse(fanArrs[0], out _facebookAudienceNetworkAteRuntime.undefined);
				bool.TryParse(fanArrs[1], out _facebookAudienceNetworkAteRuntime.notDetermined);
				bool.TryParse(fanArrs[2], out _facebookAudienceNetworkAteRuntime.restricted);
				bool.TryParse(fanArrs[3], out _facebookAudienceNetworkAteRuntime.authorized);
				bool.TryParse(fanArrs[4], out _facebookAudienceNetworkAteRuntime.denied);
			}
			else
			{
				isExceptionCaughtWhileParsingRuntime = true;
			} 
		}

		if (isExceptionCaughtWhileParsingRuntime)
		{
			_facebookAudienceNetworkAteRuntime.undefined 		= true;
			_facebookAudienceNetworkAteRuntime.notDetermined 	= true;
			_facebookAudienceNetworkAteRuntime.restricted 		= false;
			_facebookAudienceNetworkAteRuntime.authorized 		= true;
			_facebookAudienceNetworkAteRuntime.denied 			= false;
		}
	}

	/// <summary>
	/// Reads motd_profile_fetch_trial as one integer. An absent key gives 2.
	/// </summary>
	private static void CreateMotdRealPlayerFetchRuntime()
	{
		string retryAttemptString = GetRuntimeString("motd_profile_fetch_trial");

		bool isExceptionCaughtWhileParsingRuntime = false;
		if (string.IsNullOrEmpty(retryAttemptString))
		{
			isExceptionCaughtWhileParsingRuntime = true;
		}
		else
		{
			retryAttemptString.TryParseToInt(out _motdRealPlayerFetchRuntime.retryAttempt);
		}

		if (isExceptionCaughtWhileParsingRuntime)
		{
			_motdRealPlayerFetchRuntime.retryAttempt = 2;
		}
	}

    /// <summary>
    /// Reads level_by_moves_bucket. For example, "0$16$31:3$4$5" gives the same values as the
    /// fallback: move counts 0, 16 and 31, and level counts 3, 4 and 5.
    /// </summary>
    private static void CreateSoloSeriesLevelByMovesBucket()
    {
        string level_by_moves_bucket = GetRuntimeString("level_by_moves_bucket");

        bool isExceptionCaughtWhileParsingRuntime = false;
        if (string.IsNullOrEmpty(level_by_moves_bucket))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] buckets = level_by_moves_bucket.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                // The expected form is "min$median$max:c1$c2$c3". Any other shape leaves earlier
                // values untouched, because only an exception triggers the defaults.
                if (buckets.Length > 0 && buckets.Length == 2)
                {
                    string[] levelByMoveBucket = buckets[0].Split(new string[] { "$" }, StringSplitOptions.RemoveEmptyEntries);
                    string[] levelsCountByMoveBucket = buckets[1].Split(new string[] { "$" }, StringSplitOptions.RemoveEmptyEntries);

                    if (levelByMoveBucket.Length > 0 && levelByMoveBucket.Length == 3 &&
                        levelsCountByMoveBucket.Length > 0 && levelsCountByMoveBucket.Length == 3)
                    {
                        levelByMoveBucket[0].TryParseToInt(out _soloSeriesLevelByMovesBucketRuntime.minMoveCount);
                        levelByMoveBucket[1].TryParseToInt(out _soloSeriesLevelByMovesBucketRuntime.medianMoveCount);
                        levelByMoveBucket[2].TryParseToInt(out _soloSeriesLevelByMovesBucketRuntime.maxMoveCount);

                        // A new list is created before filling, so level counts from an earlier
                        // load are not kept.
                        _soloSeriesLevelByMovesBucketRuntime.gameLevelsCount = new List<int>();

                        for (int i = 0; i < levelsCountByMoveBucket.Length; i++)
                        {
                            levelsCountByMoveBucket[i].TryParseToInt(out int levelCount);
                            // Inserting at i into a list that already holds i items appends, so
                            // the order matches the string.
                            _soloSeriesLevelByMovesBucketRuntime.gameLevelsCount.Insert(i, levelCount);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateSoloSeriesLevelByMovesBucket",
                    "Exception while parsing solo series runtime : " + level_by_moves_bucket, e);

                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _soloSeriesLevelByMovesBucketRuntime.minMoveCount = 0;
            _soloSeriesLevelByMovesBucketRuntime.medianMoveCount = 16;
            _soloSeriesLevelByMovesBucketRuntime.maxMoveCount = 31;
            _soloSeriesLevelByMovesBucketRuntime.gameLevelsCount = new List<int>() { 3, 4, 5 };
        }
    }

    /// <summary>
    /// Reads solo_series_new. For "2:75:2:1000:2000:3:10", the seven fields get the same numbers as
    /// the fallback, in field order.
    /// </summary>
    private static void CreateSoloSeriesRuntime()
    {
        string soloSeriesNewString = GetRuntimeString("solo_series_new");

        bool isExceptionCaughtWhileParsingRuntime = false;
        if (string.IsNullOrEmpty(soloSeriesNewString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            string[] strArrs = soloSeriesNewString.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

            // Exactly seven fields are needed. Another count keeps the previous values, since only
            // an empty string triggers the defaults.
            if (strArrs.Length == 7)
            {
                strArrs[0].TryParseToInt(out _soloSeriesRuntimeNewEconomy.difficultyChangeLoss);
                strArrs[1].TryParseToInt(out _soloSeriesRuntimeNewEconomy.unlockMoves);
                strArrs[2].TryParseToInt(out _soloSeriesRuntimeNewEconomy.unlockDays);
                strArrs[3].TryParseToInt(out _soloSeriesRuntimeNewEconomy.completionRewardCoins);
                strArrs[4].TryParseToInt(out _soloSeriesRuntimeNewEconomy.rematchCoinCount);
                strArrs[5].TryParseToInt(out _soloSeriesRuntimeNewEconomy.mainScreenViewCount);
                strArrs[6].TryParseToInt(out _soloSeriesRuntimeNewEconomy.paidMatchCoinsCount);
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _soloSeriesRuntimeNewEconomy.difficultyChangeLoss = 2;
            _soloSeriesRuntimeNewEconomy.unlockMoves = 75;
            _soloSeriesRuntimeNewEconomy.unlockDays = 2;
            _soloSeriesRuntimeNewEconomy.completionRewardCoins = 1000;
            _soloSeriesRuntimeNewEconomy.rematchCoinCount = 2000;
            _soloSeriesRuntimeNewEconomy.mainScreenViewCount = 3;
            _soloSeriesRuntimeNewEconomy.paidMatchCoinsCount = 10;
        }
    }

    /// <summary>
    /// Reads Solo_series_difficulty. An accepted parse writes into the existing dictionary, so
    /// levels beyond the string's entry count keep their earlier values.
    /// </summary>
    private static void CreateSoloSeriesBotDifficultyTuningRuntime()
    {
        string soloSeriesDifficultyRuntimeStr = GetRuntimeString("Solo_series_difficulty");

        bool isExceptionCaughtWhileParsingRuntime = false;
        if (string.IsNullOrEmpty(soloSeriesDifficultyRuntimeStr))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            // Each "a#b#c" entry is stored under (Game.LEVEL)position. Entries with fewer than
            // three parts send the whole table to the defaults.
            string[] soloSeriesLevelRuntimeStrArrs = soloSeriesDifficultyRuntimeStr.Split(new char[] { ':' });

            int count = 0;
            foreach (string soloSeriesLevelRuntimeStr in soloSeriesLevelRuntimeStrArrs)
            {
                // Splitting on a char keeps empty parts. "50#100" has two parts and fails the
                // check, while "50##5" has three parts and is parsed, with an empty middle part
                // handed to TryParseToInt.
                string[] runtimeArr = soloSeriesLevelRuntimeStr.Split(new char[] { '#' });
                if (runtimeArr.Length < 3)
                {
                    isExceptionCaughtWhileParsingRuntime = true;
                    break;
                }
                Game.LEVEL level = (Game.LEVEL)count;
                // For "50#100#5:70#110#15", positions 0 and 1 receive (50, 100, 5) and (70, 110,
                // 15).
                _soloSeriesDifficultyTuning[level] =
                    new SoloSeriesDifficulty(
                            runtimeArr[0].TryParseToInt(),
                            runtimeArr[1].TryParseToInt(),
                            runtimeArr[2].TryParseToInt()
                        );
                count++;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _soloSeriesDifficultyTuning = new Dictionary<Game.LEVEL, SoloSeriesDifficulty>()
            {
                {
                    Game.LEVEL.LEVEL1, new SoloSeriesDifficulty(50, 100, 5)
                },
                {
                    Game.LEVEL.LEVEL2, new SoloSeriesDifficulty(70, 110, 15)
                },
                 {
                    Game.LEVEL.LEVEL3, new SoloSeriesDifficulty(80, 120, 25)
                },
                 {
                    Game.LEVEL.LEVEL4, new SoloSeriesDifficulty(90, 120, 35)
                },
                 {
                    Game.LEVEL.LEVEL5, new SoloSeriesDifficulty(90, 130, 50)
                }
            };
        }
    }

	private static RetentionNotifsIntervals _retentionNotifsIntervals;
	public static RetentionNotifsIntervals RetentionNotifsIntervals => _retentionNotifsIntervals;

    /// <summary>
    /// This method is public, so it can also be called outside LoadRuntimes, and each call re-reads
    /// notif_interval_in_secs. For example, "1800:7200:21600" sets the three intervals to those
    /// numbers in order.
    /// </summary>
    public static void CreateRetentionNotifRuntime()
    {
        string retentionNotifIntervalString = GetRuntimeString("notif_interval_in_secs");
        bool isExceptionCaughtWhileParsingRuntime = false;

        if (string.IsNullOrEmpty(retentionNotifIntervalString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            string[] retentionNotif = retentionNotifIntervalString.Split(new string[] { ":" },
                StringSplitOptions.RemoveEmptyEntries);

            // Exactly three intervals are needed, otherwise the defaults apply. The defaults are
            // 3600, 14400 and 43200, which are one, four and twelve hours when read as seconds, as
            // the key name says.
            if (retentionNotif.Length > 0 && retentionNotif.Length == 3)
            {
                retentionNotif[0].TryParseToInt(out _retentionNotifsIntervals.firstNotifInterval);
                retentionNotif[1].TryParseToInt(out _retentionNotifsIntervals.secondNotifInterval);
                retentionNotif[2].TryParseToInt(out _retentionNotifsIntervals.thirdNotifInterval);
            }
            else
            {
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _retentionNotifsIntervals.firstNotifInterval = 3600;
            _retentionNotifsIntervals.secondNotifInterval = 14400;
            _retentionNotifsIntervals.thirdNotifInterval = 43200;
        }
    }

	private static MiniStoreScreenRuntime _miniStoreScreenRuntime;
	public static MiniStoreScreenRuntime MiniStoreScreenRuntime => _miniStoreScreenRuntime;

    /// <summary>
    /// Reads w2e_mini_store. For example, "0#30:1#30:1" gives the fallback values: payer toggle 0
    /// and cohort 30, non-payer toggle 1 and cohort 30, and button 1.
    /// </summary>
    private static void CreateMiniStoreScreenRuntime()
    {
        string miniStoreScreenRuntimeString = GetRuntimeString("w2e_mini_store");
        bool isExceptionCaughtWhileParsingRuntime = false;

        if (string.IsNullOrEmpty(miniStoreScreenRuntimeString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] miniStoreScreenRuntime = miniStoreScreenRuntimeString.Split(new char[] { ':' });

                // The format is
                // "payerToggle#payerCohort:nonPayerToggle#nonPayerCohort:showButton". Other field
                // counts keep the earlier values.
                if (miniStoreScreenRuntime.Length == 3)
                {
                    miniStoreScreenRuntime[2].TryParseToInt(out _miniStoreScreenRuntime.canShowW2eButton);

                    // A half without '#' has one part, so index 1 throws into the catch. All five
                    // fields then take the defaults, including the button value already set from
                    // field 2.
                    string[] toggleXPayerCohort = miniStoreScreenRuntime[0].Split(new char[] { '#' });
                    toggleXPayerCohort[0].TryParseToInt(out _miniStoreScreenRuntime.canShowW2eToPayer);
                    toggleXPayerCohort[1].TryParseToInt(out _miniStoreScreenRuntime.payerCohort);

                    toggleXPayerCohort = miniStoreScreenRuntime[1].Split(new char[] { '#' });
                    toggleXPayerCohort[0].TryParseToInt(out _miniStoreScreenRuntime.canShowW2eToNonPayer);
                    toggleXPayerCohort[1].TryParseToInt(out _miniStoreScreenRuntime.nonPayerCohort);
                }
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateMiniStoreScreenRuntime",
                      "Exception while parsing MiniStoreScreen runtime : " + miniStoreScreenRuntimeString, e);

                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _miniStoreScreenRuntime.canShowW2eButton = 1;

            _miniStoreScreenRuntime.canShowW2eToPayer = 0;
            _miniStoreScreenRuntime.payerCohort = 30;

            _miniStoreScreenRuntime.canShowW2eToNonPayer = 1;
            _miniStoreScreenRuntime.nonPayerCohort = 30;
        }
    }

	private static ScorePromptsTimingsNew _scorePromptsTimingsNew;
	public static ScorePromptsTimingsNew ScorePromptsTimingsNew => _scorePromptsTimingsOC;

    /// <summary>
    /// Reads score_prompt_new. For example, "2#1.5:3#2:10#2" matches the fallback. The groups hold
    /// button and hand delays until move 10, above move 10 and above move 20. Extra values in the
    /// third group are ignored.
    /// </summary>
    public static void CreateScorePromptsTiminigsNewRuntime()
    {
        string scorePromptTimings = GetRuntimeString("score_prompt_new");
        bool isExceptionCaughtWhileParsingRuntime = false;

        if (string.IsNullOrEmpty(scorePromptTimings))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            string[] timingConfigSplit = scorePromptTimings.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

            if (timingConfigSplit.Length > 0 && timingConfigSplit.Length == 3)
            {
                string[] mt10 = timingConfigSplit[0].Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
                string[] m10 = timingConfigSplit[1].Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
                string[] m20 = timingConfigSplit[2].Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

                // The first two groups need exactly two values and the third at least two.
                if (mt10.Length == 2 && m10.Length == 2 && m20.Length >= 2)
                {
                    mt10[0].TryParseToFloat(out _scorePromptsTimingsNew.buttonDelayTillMove10);
                    mt10[1].TryParseToFloat(out _scorePromptsTimingsNew.handIconDelayTillMove10);
                    m10[0].TryParseToFloat(out _scorePromptsTimingsNew.buttonDelayMove10Above);
                    m10[1].TryParseToFloat(out _scorePromptsTimingsNew.handIconDelayMove10Above);
                    m20[0].TryParseToFloat(out _scorePromptsTimingsNew.buttonDelayMove20Above);
                    m20[1].TryParseToFloat(out _scorePromptsTimingsNew.handIconDelayMove20Above);
                }
                else
                {
                    isExceptionCaughtWhileParsingRuntime = true;
                }
            }
            else
            {
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _scorePromptsTimingsNew.buttonDelayTillMove10 = 2;
            _scorePromptsTimingsNew.buttonDelayMove10Above = 3;

            _scorePromptsTimingsNew.handIconDelayTillMove10 = 1.5f;
            _scorePromptsTimingsNew.handIconDelayMove10Above = 2;

            _scorePromptsTimingsNew.buttonDelayMove20Above = 10;
            _scorePromptsTimingsNew.handIconDelayMove20Above = 2;
        }
    }

	private static ScorePromptsTimingsNew _scorePromptsTimingsOC ; 
	/// <summary>
	/// Uses the same format and fallback as CreateScorePromptsTiminigsNewRuntime, but reads
	/// score_prompt_oc into _scorePromptsTimingsOC.
	/// </summary>
	public static void CreateScorePromptsTiminigsOCRuntime()
	{
		string scorePromptTimings = GetRuntimeString("score_prompt_oc");
		bool isExceptionCaughtWhileParsingRuntime = false;

		if (string.IsNullOrEmpty(scorePromptTimings))
		{
			isExceptionCaughtWhileParsingRuntime = true;
		}
		else
		{
			string[] timingConfigSplit = scorePromptTimings.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

			if (timingConfigSplit.Length > 0 && timingConfigSplit.Length == 3)
			{
				string[] mt10  = timingConfigSplit[0].Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
				string[] m10   = timingConfigSplit[1].Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
				string[] m20   = timingConfigSplit[2].Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

				if (mt10.Length == 2 && m10.Length == 2 && m20.Length >= 2)
				{
					mt10[0].TryParseToFloat(out _scorePromptsTimingsOC.buttonDelayTillMove10);
					mt10[1].TryParseToFloat(out _scorePromptsTimingsOC.handIconDelayTillMove10);
					m10[0].TryParseToFloat(out _scorePromptsTimingsOC.buttonDelayMove10Above);
					m10[1].TryParseToFloat(out _scorePromptsTimingsOC.handIconDelayMove10Above);
					m20[0].TryParseToFloat(out _scorePromptsTimingsOC.buttonDelayMove20Above);
					m20[1].TryParseToFloat(out _scorePromptsTimingsOC.handIconDelayMove20Above);
				}
				else
				{
					isExceptionCaughtWhileParsingRuntime = true ;
				}
			}
			else 
			{
				isExceptionCaughtWhileParsingRuntime = true ;
			}
		}

		if (isExceptionCaughtWhileParsingRuntime)
		{
			_scorePromptsTimingsOC.buttonDelayTillMove10 = 2;
			_scorePromptsTimingsOC.buttonDelayMove10Above = 3;

			_scorePromptsTimingsOC.handIconDelayTillMove10 = 1.5f;
			_scorePromptsTimingsOC.handIconDelayMove10Above = 2;

			_scorePromptsTimingsOC.buttonDelayMove20Above = 10;
			_scorePromptsTimingsOC.handIconDelayMove20Above = 2;
		}
	}

	/// <summary>
	/// Each call adds another subscription to both events. Calling this twice makes every trigger
	/// run LoadRuntimes twice.
	/// </summary>
	public override void Initialize()
	{
		// LoadRuntimes runs both after a server parse and when the engine reports that all
		// entities have been read.
		PostRuntimeSync += OnPostRuntimeSync;
		PSEngineEvents.onAllEntititesRead += OnPostRuntimeSync;
		base.Initialize();
	}

	/// <summary>
	/// The arguments are ignored, including lastUpdate when ParseRuntimes raises the event.
	/// </summary>
	void OnPostRuntimeSync(params System.Object[] args)
	{
		LoadRuntimes();
	}

	/// <summary>
	/// Each Create* method reads its own key and falls back to its own defaults. Their order here
	/// has no data dependency between them.
	/// </summary>
	public static void LoadRuntimes()
	{
		// Only the struct and dictionary runtimes are rebuilt here. The parse-on-read properties
		// above read runtimeJson whenever they are accessed and need no reload.
		CreateATTFrameworkRuntime();
		CreateFacebookAudienceNetworkATERuntime();
		CreateMotdRealPlayerFetchRuntime();
		CreateSoloSeriesLevelByMovesBucket();
		CreateSoloSeriesRuntime();
		CreateSoloSeriesBotDifficultyTuningRuntime();
		CreateRetentionNotifRuntime();
		CreateMiniStoreScreenRuntime();
		CreateScorePromptsTiminigsNewRuntime();
		CreateGhostTilesNewRuntime();
		CreateSoloUnlockConditions();
		CreateForceUpgradeRuntime();
		CreateMotdBucketCountRuntime();
        CreateYourMoveGameAutoStartRuntime();
        CreateDailyBonusRuntimes();
        CreateDBUnlockNotifRutime();
        CreateDlrW2EToggleV1Runtime();
        CreateDlrW2EToggleV2Runtime();
        CreateIronSourceSegmentNamesRuntime();
        CreatePlayYourMoveTrackingRuntime();
        CreateFriendsTrackingRuntime();
        CreateTurnNotifRuntime();
        CreateChatPushNotifIntervalRuntime();
        CreateChatPresetPromptAutoDismissRuntime();
        CreateLastPlayedTimeStampTrackingRuntime();
        CreatePopupManagerRuntime();
        CreateMatchMakingScoreBucketsRuntime();
        CreateProfilePopupPromptsRuntime();
        CreateDailyBingoHuntRuntimes();
        CreateAutoPromptDismissRuntimes();
        CreateGameCompleteRewardRuntime();
        CreateSwapPricingRuntime();
        CreateLeaderboardTopTierRewardsRuntimes();
        CreateLeaderboardBottomTierRewardsRuntimes();
        CreateScoreRangeAverageWordRuntime();
        CreateScoreRangeBestWordRuntime();
        CreateMasterPackClaimPercRuntime();
        CreateScorePromptsTiminigsOCRuntime();
        CreateIdleAnimationGameboardRuntime();
        CreateThinkingStateRuntime();
        CreateFtueSwapPromptRuntime();
        CreateSpecialTileAnimRuntime();
        CreateNotifPermissionSurfacingRuntime();
        CreateLeaderboardTuningRuntime();
        CreateBestMatchCardOrderRuntime();
        CreateW2SwapCohortRuntime();
        CreateW2SwapCapRuntime();
        CreateDbhStreakReclaimRuntime();
        CreateNoAdsPackageRuntime();
        CreateNewLeaderboardTicketRuntime();
        CreateNewLeaderboardBoosterRuntime();
        CreateFtuePromptRuntime();
        CreateMotdSurfacingRuntime();
        CreateMoreGamesCtaPulseRuntime();
        CreateW2EOptsRuntime();
        CreateIapPricingRuntime();
    }

	public override void PostLoad()
	{
		// RestoreContent calls this after reading the cache, so the parsed runtimes reflect the
		// saved values.
		LoadRuntimes();
	}

    /// <summary>
    /// Holds two entries, keys 0 and 1, which CreateYourMoveGameAutoStartRuntime rebuilds as a new
    /// dictionary on every load.
    /// </summary>
    private static Dictionary<int, YourMoveAutoStartGameOptimisation> _yourMoveAutoStart =
        new Dictionary<int, YourMoveAutoStartGameOptimisation>();
	public static Dictionary<int, YourMoveAutoStartGameOptimisation> YourMoveAutoStartGameOptimisationsRuntimes => _yourMoveAutoStart;

    /// <summary>
    /// Reads afun as a single build number. An absent key gives -1.
    /// </summary>
    private static void CreateForceUpgradeRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;

        string runtimeStr = "";
        runtimeStr = GetRuntimeString("afun");

        if (string.IsNullOrEmpty(runtimeStr))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                runtimeStr.TryParseToInt(out _forceUpgrade.minBuildVersion);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateForceUpgradeRuntime", "Exception while parsing force update runtime : " + runtimeStr, e);

                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _forceUpgrade.minBuildVersion = -1;
        }
    }
	private static MotdBucketCountRuntime _motdBucketCountRuntime;
	public static MotdBucketCountRuntime MotdBucketCountRuntime => _motdBucketCountRuntime;

    /// <summary>
    /// Reads motd_bucket_count. An absent key gives 5.
    /// </summary>
    private static void CreateMotdBucketCountRuntime()
    {
        string motdBucketCount = GetRuntimeString("motd_bucket_count");

        bool isExceptionCaughtWhileParsingRuntime = false;
        if (string.IsNullOrEmpty(motdBucketCount))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            motdBucketCount.TryParseToInt(out _motdBucketCountRuntime.motdBucketCount);
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _motdBucketCountRuntime.motdBucketCount = 5;
        }
    }

    /// <summary>
    /// Reads play_your_move_tracking. Only a value that parses to 1 turns tracking on, and any
    /// other number leaves it off.
    /// </summary>
    private static void CreatePlayYourMoveTrackingRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string playYourMoveTrackingString = GetRuntimeString("play_your_move_tracking");

        if (string.IsNullOrEmpty(playYourMoveTrackingString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                int boolCheck;
                playYourMoveTrackingString.TryParseToInt(out boolCheck);
                _playYourMoveTracking.sendTracking = (boolCheck == 1);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreatePlayYourMoveTrackingRuntime", "Exception while parsing play your move runtime : "
                    + playYourMoveTrackingString, e);

                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _playYourMoveTracking.sendTracking = false;
        }
    }

    private static PlayYourMoveTracking _playYourMoveTracking;
    public static PlayYourMoveTracking PlayYourMoveTracking => _playYourMoveTracking;

    /// <summary>
    /// Applies the same on/off rule as CreatePlayYourMoveTrackingRuntime, but reads fb_tracking.
    /// </summary>
    private static void CreateFriendsTrackingRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string fbTrackingString = GetRuntimeString("fb_tracking");

        if (string.IsNullOrEmpty(fbTrackingString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                int boolCheck;
                fbTrackingString.TryParseToInt(out boolCheck);
                _friendsTracking.sendTracking = (boolCheck == 1);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateFriendsTrackingRuntime", "Exception while parsing friends tracking : "
                    + fbTrackingString, e);

                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _friendsTracking.sendTracking = false;
        }
    }

    private static FriendsTracking _friendsTracking;
    public static FriendsTracking FriendsTracking => _friendsTracking;

    /// <summary>
    /// Reads turn_notif_cd as one integer. An absent key gives 180.
    /// </summary>
    private static void CreateTurnNotifRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string turnNotifString = GetRuntimeString("turn_notif_cd");

        if (string.IsNullOrEmpty(turnNotifString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                turnNotifString.TryParseToInt(out _turnNotifCooldown.cooldown);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateTurnNotifRuntime", "Exception while parsing turn notif runtime : "
                    + turnNotifString, e);

                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _turnNotifCooldown.cooldown = 180;
        }
    }

    private static TurnNotifCooldown _turnNotifCooldown;
    public static TurnNotifCooldown TurnNotifCooldown => _turnNotifCooldown;

    private static DailyBonusUnlockSeconds _dailyBonusUnlockSeconds;
    public static DailyBonusUnlockSeconds DailyBonusUnlockSeconds => _dailyBonusUnlockSeconds;

    /// <summary>
    /// Reads db_unlock_notif into a local and then copies it to dbUnlockSeconds. An absent key
    /// gives 3600.
    /// </summary>
    private static void CreateDBUnlockNotifRutime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string turnNotifString = GetRuntimeString("db_unlock_notif");

        if (string.IsNullOrEmpty(turnNotifString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                turnNotifString.TryParseToInt(out int val);
                _dailyBonusUnlockSeconds.dbUnlockSeconds = val;
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateFriendsTrackingRuntime", "Exception while parsing friends tracking : "
                    + turnNotifString, e);

                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _dailyBonusUnlockSeconds.dbUnlockSeconds = 3600;
        }
    }

    /// <summary>
    /// Reads ym_auto. For "2#4#50#1:2#4#50#1", entries 0 and 1 equal the fallback. A half with
    /// fewer than four '#' parts throws into the catch. The fallback builds a new dictionary, so
    /// entry 0, if already added, is discarded.
    /// </summary>
    private static void CreateYourMoveGameAutoStartRuntime()
    {
        bool isExceptionCaughtWhileCreatingRuntime = false;

        string extraBotGamesOptimisationRuntimeString = GetRuntimeString("ym_auto");
        if (string.IsNullOrEmpty(extraBotGamesOptimisationRuntimeString))
        {
            isExceptionCaughtWhileCreatingRuntime = true;
        }
        else
        {
            try
            {
                // A fresh dictionary is created here, so the Adds below cannot clash with keys
                // from an earlier load.
                _yourMoveAutoStart = new Dictionary<int, YourMoveAutoStartGameOptimisation>();

                string[] c0_c1 = extraBotGamesOptimisationRuntimeString.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                // The expected form is "session#day#moves#realGames:" followed by the same four
                // values again. Entry 0 and entry 1 are built from each half in order.
                if (c0_c1.Length == 2)
                {
                    string[] session_day_moveplayed_realGamesCount = c0_c1[0].Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

                    YourMoveAutoStartGameOptimisation c0 = new YourMoveAutoStartGameOptimisation();
                    c0.session = session_day_moveplayed_realGamesCount[0].TryParseToInt();
                    c0.day = session_day_moveplayed_realGamesCount[1].TryParseToInt();
                    c0.movesPlayed = session_day_moveplayed_realGamesCount[2].TryParseToInt();
                    c0.realGamesCount = session_day_moveplayed_realGamesCount[3].TryParseToInt();

                    _yourMoveAutoStart.Add(0, c0);

                    session_day_moveplayed_realGamesCount = c0_c1[1].Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

                    YourMoveAutoStartGameOptimisation c1 = new YourMoveAutoStartGameOptimisation();
                    c1.session = session_day_moveplayed_realGamesCount[0].TryParseToInt();
                    c1.day = session_day_moveplayed_realGamesCount[1].TryParseToInt();
                    c1.movesPlayed = session_day_moveplayed_realGamesCount[2].TryParseToInt();
                    c1.realGamesCount = session_day_moveplayed_realGamesCount[3].TryParseToInt();

                    _yourMoveAutoStart.Add(1, c1);
                }
                else
                {
                    isExceptionCaughtWhileCreatingRuntime = true;
                }
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateYourMoveGameAutoStartRuntime", "Exception while parsing your move game auto start runtime : "
                    + extraBotGamesOptimisationRuntimeString, e);

                isExceptionCaughtWhileCreatingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileCreatingRuntime)
        {
            _yourMoveAutoStart = new Dictionary<int, YourMoveAutoStartGameOptimisation>();
            YourMoveAutoStartGameOptimisation c0 = new YourMoveAutoStartGameOptimisation();
            c0.session = 2;
            c0.day = 4;
            c0.movesPlayed = 50;
            c0.realGamesCount = 1;

            YourMoveAutoStartGameOptimisation c1 = new YourMoveAutoStartGameOptimisation();
            c1.session = 2;
            c1.day = 4;
            c1.movesPlayed = 50;
            c1.realGamesCount = 1;

            _yourMoveAutoStart.Add(0, c0);
            _yourMoveAutoStart.Add(1, c1);
        }
    }

    private static DlrW2EToggleV1 _dlrW2EToggleV1;
    public static DlrW2EToggleV1 DlrW2EToggleV1 => _dlrW2EToggleV1;

    private static DlrW2EToggleV2 _dlrW2EToggleV2;
    public static DlrW2EToggleV2 DlrW2EToggleV2 => _dlrW2EToggleV2;

    /// <summary>
    /// Reads DLR_w2e_toggle_v1. Only a value that parses to 1 turns the toggle on.
    /// </summary>
    private static void CreateDlrW2EToggleV1Runtime()
    {
        bool isExceptionCaughtWhileCreatingRuntime = false;
        string dlrW2EToggleV1String = GetRuntimeString("DLR_w2e_toggle_v1");

        if (string.IsNullOrEmpty(dlrW2EToggleV1String))
        {
            isExceptionCaughtWhileCreatingRuntime = true;
        }
        else
        {
            try
            {
                int boolCheck;
                dlrW2EToggleV1String.TryParseToInt(out boolCheck);
                _dlrW2EToggleV1.toggleW2E = (boolCheck == 1);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateDlrW2EToggleV1Runtime", "Exception while parsing DlrW2EToggleV1 : "
                    + dlrW2EToggleV1String, e);

                isExceptionCaughtWhileCreatingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileCreatingRuntime)
        {
            _dlrW2EToggleV1.toggleW2E = false;
        }
    }

    /// <summary>
    /// Reads DLR_w2e_toggle_v2 with the same rule, where only a parsed 1 turns the toggle on.
    /// </summary>
    private static void CreateDlrW2EToggleV2Runtime()
    {
        bool isExceptionCaughtWhileCreatingRuntime = false;
        string dlrW2EToggleV2String = GetRuntimeString("DLR_w2e_toggle_v2");

        if (string.IsNullOrEmpty(dlrW2EToggleV2String))
        {
            isExceptionCaughtWhileCreatingRuntime = true;
        }
        else
        {
            try
            {
                int boolCheck;
                dlrW2EToggleV2String.TryParseToInt(out boolCheck);
                _dlrW2EToggleV2.toggleW2E = (boolCheck == 1);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateDlrW2EToggleV2Runtime", "Exception while parsing DlrW2EToggleV2 : "
                    + dlrW2EToggleV2String, e);

                isExceptionCaughtWhileCreatingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileCreatingRuntime)
        {
            _dlrW2EToggleV2.toggleW2E = false;
        }
    }

    /// <summary>
    /// Reads admon_is_android into segment lists for experiment variants 0 to 9.
    /// </summary>
    private static void CreateIronSourceSegmentNamesRuntime()
    {
        bool isExceptionCaughtWhileCreatingRuntime = false;
        string runtimeStr = "";

        runtimeStr = "admon_is_android";

        string ironSourceSegmentsString = GetRuntimeString(runtimeStr);

        if (string.IsNullOrEmpty(ironSourceSegmentsString))
        {
            isExceptionCaughtWhileCreatingRuntime = true;
        }
        else
        {
            try
            {
                // Hardcoding 'expVarLimit' is OK as AB TEST identifies experiment variables by number and not by name
                int expVarLimit = 10;

                // Ten empty slots are pre-created so that lookups for variants 0..9 never miss.
                // Segment lists are '$'-separated within each ':'-separated variant.
                _ironSourceSegmentNames.expVarToSegmentNamesMap = new Dictionary<int, List<string>>(expVarLimit);
                for (int index = 0; index < expVarLimit; index++)
                {
                    _ironSourceSegmentNames.expVarToSegmentNamesMap[index] = new List<string>();
                }

                // RemoveEmptyEntries drops empty variants, so in "a$b::c" the segment c lands at
                // variant 1, not variant 2.
                string[] ss = ironSourceSegmentsString.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < ss.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(ss[i]))
                    {
                        // A string with more than ten variants adds slots past 9 through the
                        // indexer.
                        _ironSourceSegmentNames.expVarToSegmentNamesMap[i] = PSUtil.ConvertStringToStringList(ss[i], "$").ToList();
                    }
                }
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateIronSourceSegmentNamesRuntime", "Exception while parsing ironsource segments : "
                    + ironSourceSegmentsString, e);
                isExceptionCaughtWhileCreatingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileCreatingRuntime)
        {
            // Hardcoding 'expVarLimit' is OK as AB TEST identifies experiment variables by number and not by name
            int expVarLimit = 10;
            // The fallback builds the same ten empty lists that the success path starts with.
            _ironSourceSegmentNames.expVarToSegmentNamesMap = new Dictionary<int, List<string>>(expVarLimit);

            for (int index = 0; index < expVarLimit; index++)
            {
                _ironSourceSegmentNames.expVarToSegmentNamesMap[index] = new List<string>();
            }
        }
    }

    private static IronSourceSegmentNames _ironSourceSegmentNames;
    public static IronSourceSegmentNames IronSourceSegmentNames => _ironSourceSegmentNames;

    private static ChatPushNotifInterval _chatPushNotifInterval;
    public static ChatPushNotifInterval ChatPushNotifInterval => _chatPushNotifInterval;

    private static ChatPresetPromptAutoDismissInterval _chatPresetPromptAutoDismissInterval;
    public static ChatPresetPromptAutoDismissInterval ChatPresetPromptAutoDismissInterval => _chatPresetPromptAutoDismissInterval;

    /// <summary>
    /// Reads chat_push_notif_interval. An absent key gives 10.
    /// </summary>
    private static void CreateChatPushNotifIntervalRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string chatPushNotifIntervalString = GetRuntimeString("chat_push_notif_interval");

        if (string.IsNullOrEmpty(chatPushNotifIntervalString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                chatPushNotifIntervalString.TryParseToInt(out _chatPushNotifInterval.notifInterval);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateChatPushNotifIntervalRuntime", "Exception while parsing chat push notif interval runtime : "
                    + chatPushNotifIntervalString, e);

                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _chatPushNotifInterval.notifInterval = 10;
        }
    }

    /// <summary>
    /// Reads chat_preset_prompt_message_dismiss_time. An absent key gives 7.
    /// </summary>
    private static void CreateChatPresetPromptAutoDismissRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string chatPresetPromptAutoDismissRuntime = GetRuntimeString("chat_preset_prompt_message_dismiss_time");

        if (string.IsNullOrEmpty(chatPresetPromptAutoDismissRuntime))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                chatPresetPromptAutoDismissRuntime.TryParseToInt(out _chatPresetPromptAutoDismissInterval.dismissInterval);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateChatPresetPromptAutoDismissRuntime", "Exception while parsing chat preset prompt message dismiss time: "
                    + chatPresetPromptAutoDismissRuntime, e);

                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _chatPresetPromptAutoDismissInterval.dismissInterval = 7;
        }
    }

    private static MatchMakingScoreBuckets _matchMakingScoreBuckets;
    public static MatchMakingScoreBuckets MatchMakingScoreBuckets => _matchMakingScoreBuckets;

    private static void CreateMatchMakingScoreBucketsRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string bmBucketsString = GetRuntimeString("bm_buckets");

        if (string.IsNullOrEmpty(bmBucketsString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                // Exactly three '#' limits are needed. For example, the default gives buckets
                // starting at 0, 150 and 250.
                string[] bucket = bmBucketsString.Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

                // Empty parts are removed first, so "0##100#200" still counts as three limits and
                // sets 0, 100 and 200.
                if (bucket.Length == 3)
                {
                    bucket[0].TryParseToInt(out _matchMakingScoreBuckets.limit1);
                    bucket[1].TryParseToInt(out _matchMakingScoreBuckets.limit2);
                    bucket[2].TryParseToInt(out _matchMakingScoreBuckets.limit3);
                }
                else
                {
                    isExceptionCaughtWhileParsingRuntime = true;
                }
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateMatchMakingBucketsRuntime", "Exception while parsing match making buckets runtime: " + bmBucketsString, e);

                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _matchMakingScoreBuckets.limit1 = 0;
            _matchMakingScoreBuckets.limit2 = 150;
            _matchMakingScoreBuckets.limit3 = 250;
        }
    }

    private static ProfilePopupPrompts _profilePopupPrompts;
    public static ProfilePopupPrompts ProfilePopupPrompts => _profilePopupPrompts;

    /// <summary>
    /// Reads profile_popup as "home:leaderboard" cooldowns. A value without ':' throws at index 1,
    /// and both cooldowns fall back to 24.
    /// </summary>
    private static void CreateProfilePopupPromptsRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string profilePopupPromptsString = GetRuntimeString("profile_popup");

        if (string.IsNullOrEmpty(profilePopupPromptsString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] timingSplit = profilePopupPromptsString.Split(new char[] { ':' });
                timingSplit[0].TryParseToInt(out _profilePopupPrompts.homeScreenPromptCooldown);
                timingSplit[1].TryParseToInt(out _profilePopupPrompts.leaderboardScreenPromptCooldown);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateProfilePopupPromptsRuntime", "Exception while creating profile popup runtime: " + profilePopupPromptsString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _profilePopupPrompts.homeScreenPromptCooldown = 24;
            _profilePopupPrompts.leaderboardScreenPromptCooldown = 24;
        }
    }

    private static DailyBingoHuntRuntimes _dailyBingoHuntRuntimesNewEconomy;
    public static DailyBingoHuntRuntimes DailyBingoHuntRuntimes => _dailyBingoHuntRuntimesNewEconomy;

    /// <summary>
    /// Reads dbh_new. For example, "1#5#10#25#90#180#365:5:12:350:0:0:0" reproduces the fallback,
    /// with the frame day list in field 0 followed by six single numbers.
    /// </summary>
    private static void CreateDailyBingoHuntRuntimes()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string dbhRuntimeString = GetRuntimeString("dbh_new");

        if (string.IsNullOrEmpty(dbhRuntimeString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] timingSplit = dbhRuntimeString.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                // Exactly seven fields are needed. Another count keeps the earlier values and does
                // not apply the defaults.
                if (timingSplit.Length == 7)
                {
                    isExceptionCaughtWhileParsingRuntime = false;
                    _dailyBingoHuntRuntimesNewEconomy.frameDayList = PSUtil.ConvertStringToIntList(timingSplit[0], "#");
                    timingSplit[1].TryParseToFloat(out _dailyBingoHuntRuntimesNewEconomy.wrongLengthPromptDuration);
                    timingSplit[2].TryParseToFloat(out _dailyBingoHuntRuntimesNewEconomy.dbhHintPromptDuration);
                    timingSplit[3].TryParseToInt(out _dailyBingoHuntRuntimesNewEconomy.hintCoins);
                    timingSplit[4].TryParseToInt(out _dailyBingoHuntRuntimesNewEconomy.dbhUnlock);
                    timingSplit[5].TryParseToInt(out _dailyBingoHuntRuntimesNewEconomy.dbhHomeScreen);
                    timingSplit[6].TryParseToInt(out _dailyBingoHuntRuntimesNewEconomy.dbhFrameClaim);
                }
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateDailyBingoHuntRuntimes", "Exception while parsing daily bingo hunt runtimes string: " + dbhRuntimeString, e);

                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _dailyBingoHuntRuntimesNewEconomy.frameDayList = new List<int>() { 1, 5, 10, 25, 90, 180, 365 };
            _dailyBingoHuntRuntimesNewEconomy.wrongLengthPromptDuration = 5;
            _dailyBingoHuntRuntimesNewEconomy.dbhHintPromptDuration = 12;
            _dailyBingoHuntRuntimesNewEconomy.hintCoins = 350;
            _dailyBingoHuntRuntimesNewEconomy.dbhUnlock = 0;
            _dailyBingoHuntRuntimesNewEconomy.dbhHomeScreen = 0;
            _dailyBingoHuntRuntimesNewEconomy.dbhFrameClaim = 0;
        }
    }

    private static AutoPromptDismiss _autoPromptDismiss;
    public static AutoPromptDismiss AutoPromptDismiss => _autoPromptDismiss;

    /// <summary>
    /// Reads auto_prompt_dismiss as a float. An absent key gives 5.
    /// </summary>
    private static void CreateAutoPromptDismissRuntimes()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string autoPromptDismissString = GetRuntimeString("auto_prompt_dismiss");

        if (string.IsNullOrEmpty(autoPromptDismissString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                autoPromptDismissString.TryParseToFloat(out _autoPromptDismiss.autoPromptDismissDuration);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateAutoPromptDismissRuntimes", "Exception while parsing auto prompt dismiss runtimes : " + autoPromptDismissString, e);

                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _autoPromptDismiss.autoPromptDismissDuration = 5;
        }
    }

    private static GameCompleteReward _gameCompleteReward;
    public static GameCompleteReward GameCompleteReward => _gameCompleteReward;

    /// <summary>
    /// Reads gc_reward as "won:loss:draw", and "5:3:1" matches the fallback. A field count other
    /// than three is neither parsed nor replaced by the fallback, so the earlier values stay.
    /// </summary>
    private static void CreateGameCompleteRewardRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string gameCompleteRewardString = GetRuntimeString("gc_reward");

        if (string.IsNullOrEmpty(gameCompleteRewardString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] timingSplit = gameCompleteRewardString.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                if (timingSplit.Length == 3)
                {
                    timingSplit[0].TryParseToInt(out _gameCompleteReward.won);
                    timingSplit[1].TryParseToInt(out _gameCompleteReward.loss);
                    timingSplit[2].TryParseToInt(out _gameCompleteReward.draw);
                }
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateGameCompleteRewardRuntime", "Exception while parsing game complete reward runtimes : " + gameCompleteRewardString, e);

                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _gameCompleteReward.won = 5;
            _gameCompleteReward.loss = 3;
            _gameCompleteReward.draw = 1;
        }
    }

    private static SwapPricing _swapPricing;
    public static SwapPricing SwapPricing => _swapPricing;

    private static BoosterPricing _boosterPricingNewEconomy;

    /// <summary>
    /// Reads swap_pricing_new as "old:new", and "35:350" matches the fallback. A value without ':'
    /// throws into the catch.
    /// </summary>
    private static void CreateSwapPricingRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string swapPricingString = GetRuntimeString("swap_pricing_new");

        if (string.IsNullOrEmpty(swapPricingString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] timingSplit = swapPricingString.Split(new char[] { ':' });
                timingSplit[0].TryParseToInt(out _swapPricing.swapPriceOldEconomy);
                timingSplit[1].TryParseToInt(out _swapPricing.swapPriceNewEconomy);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateSwapPricingRuntime", "Exception while creating swap pricing runtime: " + swapPricingString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _swapPricing.swapPriceOldEconomy = 35;
            _swapPricing.swapPriceNewEconomy = 350;
        }
    }

    private static LeaderboardRewardsTopTier _leaderboardRewardsTopTierNewEconomy;
    public static LeaderboardRewardsTopTier LeaderboardRewardsTopTier => _leaderboardRewardsTopTierNewEconomy;

    /// <summary>
    /// Reads bingolb_rewardtop3_new as three '#' values for tiers 1 to 3. Fewer than three values
    /// throws, and all three tiers take 1500, 1000 and 750.
    /// </summary>
    private static void CreateLeaderboardTopTierRewardsRuntimes()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string lbRewardsString = GetRuntimeString("bingolb_rewardtop3_new");

        if (string.IsNullOrEmpty(lbRewardsString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] timingSplit = lbRewardsString.Split(new char[] { '#' });
                timingSplit[0].TryParseToInt(out _leaderboardRewardsTopTierNewEconomy.tier1);
                timingSplit[1].TryParseToInt(out _leaderboardRewardsTopTierNewEconomy.tier2);
                timingSplit[2].TryParseToInt(out _leaderboardRewardsTopTierNewEconomy.tier3);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateLeaderboardTopTierRewardsRuntimes", "Exception while creating Leaderboard rewards runtime: " + lbRewardsString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _leaderboardRewardsTopTierNewEconomy.tier1 = 1500;
            _leaderboardRewardsTopTierNewEconomy.tier2 = 1000;
            _leaderboardRewardsTopTierNewEconomy.tier3 = 750;
        }
    }

    private static LeaderboardRewardsBottomTier _leaderboardRewardsBottomTierNewEconomy;
    public static LeaderboardRewardsBottomTier LeaderboardRewardsBottomTier => _leaderboardRewardsBottomTierNewEconomy;

    /// <summary>
    /// Reads bingolb_reward_new as four '#' values for tiers 4 to 7. Fewer values throws, and all
    /// four tiers take 350, 150, 50 and 0.
    /// </summary>
    private static void CreateLeaderboardBottomTierRewardsRuntimes()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string lbRewardsString = GetRuntimeString("bingolb_reward_new");

        if (string.IsNullOrEmpty(lbRewardsString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] timingSplit = lbRewardsString.Split(new char[] { '#' });
                timingSplit[0].TryParseToInt(out _leaderboardRewardsBottomTierNewEconomy.tier4);
                timingSplit[1].TryParseToInt(out _leaderboardRewardsBottomTierNewEconomy.tier5);
                timingSplit[2].TryParseToInt(out _leaderboardRewardsBottomTierNewEconomy.tier6);
                timingSplit[3].TryParseToInt(out _leaderboardRewardsBottomTierNewEconomy.tier7);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateLeaderboardBottomTierRewardsRuntimes", "Exception while creating Leaderboard rewards runtime: " + lbRewardsString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _leaderboardRewardsBottomTierNewEconomy.tier4 = 350;
            _leaderboardRewardsBottomTierNewEconomy.tier5 = 150;
            _leaderboardRewardsBottomTierNewEconomy.tier6 = 50;
            _leaderboardRewardsBottomTierNewEconomy.tier7 = 0;
        }
    }

    private static ScoreRangeBestWord _scoreRangeBestWord;
    public static ScoreRangeBestWord ScoreRangeBestWord => _scoreRangeBestWord;

    /// <summary>
    /// Reads score_range_best_word. An absent key gives 8.
    /// </summary>
    private static void CreateScoreRangeBestWordRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string brwString = GetRuntimeString("score_range_best_word");

        if (string.IsNullOrEmpty(brwString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                brwString.TryParseToInt(out _scoreRangeBestWord.range);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateScoreRangeBestWordRuntime", "Exception while parsing runtime: " + brwString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _scoreRangeBestWord.range = 8;
        }
    }

    private static ScoreRangeAverageWord _scoreRangeAverageWord;
    public static ScoreRangeAverageWord ScoreRangeAverageWord => _scoreRangeAverageWord;

    /// <summary>
    /// Reads score_range_average_word. An absent key gives 11.
    /// </summary>
    private static void CreateScoreRangeAverageWordRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string brwString = GetRuntimeString("score_range_average_word");

        if (string.IsNullOrEmpty(brwString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                brwString.TryParseToInt(out _scoreRangeAverageWord.range);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateScoreRangeAverageWordRuntime", "Exception while parsing runtime: " + brwString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _scoreRangeAverageWord.range = 11;
        }
    }

    private static IdleAnimationGameboard _idleAnimationGameboard;
    public static IdleAnimationGameboard IdleAnimationGameboard => _idleAnimationGameboard;

    /// <summary>
    /// Reads idle_anim as a float. An absent key gives 10.
    /// </summary>
    private static void CreateIdleAnimationGameboardRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string iagString = GetRuntimeString("idle_anim");

        if (string.IsNullOrEmpty(iagString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                iagString.TryParseToFloat(out _idleAnimationGameboard.delay);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateScoreRangeBestWordRuntime", "Exception while parsing runtime: " + iagString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _idleAnimationGameboard.delay = 10;
        }
    }

    private static ThinkingState _thinkingState;
    public static ThinkingState ThinkingState => _thinkingState;

    /// <summary>
    /// Reads thinking_state as a float. An absent key gives 1.
    /// </summary>
    private static void CreateThinkingStateRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string tsString = GetRuntimeString("thinking_state");

        if (string.IsNullOrEmpty(tsString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                tsString.TryParseToFloat(out _thinkingState.duration);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateThinkingStateRuntime", "Exception while parsing runtime: " + tsString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _thinkingState.duration = 1;
        }
    }

    private static FtueSwapPrompt _ftueSwapPrompt;
    public static FtueSwapPrompt FtueSwapPrompt => _ftueSwapPrompt;

    /// <summary>
    /// Reads ftue_swap_prompt. An absent key gives 0.
    /// </summary>
    private static void CreateFtueSwapPromptRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string fspString = GetRuntimeString("ftue_swap_prompt");

        if (string.IsNullOrEmpty(fspString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                fspString.TryParseToInt(out _ftueSwapPrompt.value);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateFtueSwapPromptRuntime", "Exception while parsing runtime: " + fspString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _ftueSwapPrompt.value = 0;
        }
    }

    private static SpecialTileAnim _specialTileAnim;
    public static SpecialTileAnim SpecialTileAnim => _specialTileAnim;

    /// <summary>
    /// Reads special_tile_anim. An absent key gives 0.
    /// </summary>
    private static void CreateSpecialTileAnimRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string stsString = GetRuntimeString("special_tile_anim");

        if (string.IsNullOrEmpty(stsString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                stsString.TryParseToInt(out _specialTileAnim.value);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateSpecialTileAnimRuntime", "Exception while parsing runtime: " + stsString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _specialTileAnim.value = 0;
        }
    }

    /// <summary>
    /// Returns the duration stored by the last LoadRuntimes instead of reading thinking_state
    /// again.
    /// </summary>
    public static float ThinkingStateDuration()
    {
        return ThinkingState.duration;
    }

    private static MasterPackClaimPerc _masterPackClaimPerc;
    public static MasterPackClaimPerc MasterPackClaimPerc => _masterPackClaimPerc;

    /// <summary>
    /// Reads masterpack_claim_perc. An absent key gives 0.
    /// </summary>
    private static void CreateMasterPackClaimPercRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string mpString = GetRuntimeString("masterpack_claim_perc");

        if (string.IsNullOrEmpty(mpString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                mpString.TryParseToInt(out _masterPackClaimPerc.perc);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateMasterPackClaimPercRuntime", "Exception while parsing runtime: " + mpString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _masterPackClaimPerc.perc = 0;
        }
    }

    private static NotifPermissionSurfacing _notifPermissionSurfacing;
    public static NotifPermissionSurfacing NotifPermissionSurfacing => _notifPermissionSurfacing;

    /// <summary>
    /// Reads notif_perm_surfacing as "cooldownDauDays:surfacingCap", and "1:5" matches the
    /// fallback. A single value throws at index 1 and takes the fallback.
    /// </summary>
    private static void CreateNotifPermissionSurfacingRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string npsString = GetRuntimeString("notif_perm_surfacing");

        if (string.IsNullOrEmpty(npsString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] vals = npsString.Split(new char[] { ':' });
                vals[0].TryParseToInt(out _notifPermissionSurfacing.cooldownDauDays);
                vals[1].TryParseToInt(out _notifPermissionSurfacing.surfacingCap);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateNotifPermissionSurfacingRuntime", "Exception while parsing runtime: " + npsString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _notifPermissionSurfacing.cooldownDauDays = 1;
            _notifPermissionSurfacing.surfacingCap = 5;
        }
    }

    private static LeaderboardTuning _leaderboardTuning;
    public static LeaderboardTuning LeaderboardTuning => _leaderboardTuning;

    /// <summary>
    /// Reads lb_avg_games_buckets. The raw string is stored next to the parsed array, and on
    /// failure the fallback sets both.
    /// </summary>
    private static void CreateLeaderboardTuningRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string gbString = GetRuntimeString("lb_avg_games_buckets");

        if (string.IsNullOrEmpty(gbString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                _leaderboardTuning.avgGameBucketsString = gbString;
                // int.Parse throws on any bad entry, and the catch then uses the defaults. An
                // empty element, as in "1##2", counts as bad.
                _leaderboardTuning.avgGameBuckets = Array.ConvertAll(gbString.Split(new char[] { '#' }), int.Parse);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateLeaderboardTuningRuntime", "Exception while parsing runtime: " + gbString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _leaderboardTuning.avgGameBucketsString = "0#1#10#33";
            _leaderboardTuning.avgGameBuckets = new int[] { 0, 1, 10, 33 };
        }
    }

    private static BestMatchCardOrder _bestMatchCardOrder;
    public static BestMatchCardOrder BestMatchCardOrder => _bestMatchCardOrder;

    /// <summary>
    /// Reads bm_card_order. An absent key gives 1.
    /// </summary>
    private static void CreateBestMatchCardOrderRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string bmcoString = GetRuntimeString("bm_card_order");

        if (string.IsNullOrEmpty(bmcoString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                bmcoString.TryParseToInt(out _bestMatchCardOrder.order);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateBestMatchCardOrderRuntime", "Exception while parsing runtime: " + bmcoString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _bestMatchCardOrder.order = 1;
        }
    }

    private static W2ESwapCohort _w2ESwapCohort;
    public static W2ESwapCohort W2ESwapCohort => _w2ESwapCohort;

    /// <summary>
    /// Reads w2e_swap_diff as "variant1:variant2", and "7:7" matches the fallback.
    /// </summary>
    private static void CreateW2SwapCohortRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string w2eswString = GetRuntimeString("w2e_swap_diff");

        if (string.IsNullOrEmpty(w2eswString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] vals = w2eswString.Split(new char[] { ':' });
                vals[0].TryParseToInt(out _w2ESwapCohort.cohortVariant1);
                vals[1].TryParseToInt(out _w2ESwapCohort.cohortVariant2);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateW2SwapCohortRuntime", "Exception while parsing runtime: " + w2eswString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _w2ESwapCohort.cohortVariant1 = 7;
            _w2ESwapCohort.cohortVariant2 = 7;
        }
    }

    private static Dictionary<int, W2ESwapCap> _w2ESwapCap;
    public static Dictionary<int, W2ESwapCap> W2ESwapCapRuntime => _w2ESwapCap;

    /// <summary>
    /// Reads w2e_swap_cap into entries 1 and 2, each in the form "nonPayer#payer". "5#5:5#2"
    /// matches the fallback, and a missing part throws into the catch.
    /// </summary>
    private static void CreateW2SwapCapRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string w2eswString = GetRuntimeString("w2e_swap_cap");
        _w2ESwapCap = new Dictionary<int, W2ESwapCap>();
        W2ESwapCap noSwap = new W2ESwapCap();
        W2ESwapCap hasSwap = new W2ESwapCap();

        if (string.IsNullOrEmpty(w2eswString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] val = w2eswString.Split(new char[] { ':' });
                string[] noSwapStr = val[0].Split(new char[] { '#' });
                string[] hasSwapStr = val[1].Split(new char[] { '#' });

                noSwapStr[0].TryParseToInt(out noSwap.maxCapNonPayer);
                noSwapStr[1].TryParseToInt(out noSwap.maxCapPayer);
                hasSwapStr[0].TryParseToInt(out hasSwap.maxCapNonPayer);
                hasSwapStr[1].TryParseToInt(out hasSwap.maxCapPayer);

                // The keys 1 and 2 are fixed here rather than taken from the string. Entry 1 holds
                // the first group and entry 2 holds the second.
                _w2ESwapCap.Add(1, noSwap);
                _w2ESwapCap.Add(2, hasSwap);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateW2SwapCohortRuntime", "Exception while parsing runtime: " + w2eswString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            // The dictionary is recreated before the defaults are added, so a failure after the
            // first Add above cannot cause a duplicate key.
            _w2ESwapCap = new Dictionary<int, W2ESwapCap>();

            noSwap.maxCapNonPayer = 5;
            noSwap.maxCapPayer = 5;
            hasSwap.maxCapNonPayer = 5;
            hasSwap.maxCapPayer = 2;

            _w2ESwapCap.Add(1, noSwap);
            _w2ESwapCap.Add(2, hasSwap);
        }
    }

    private static DbhStreakReclaim _dbhStreakReclaim;
    public static DbhStreakReclaim DbhStreakReclaim => _dbhStreakReclaim;

    /// <summary>
    /// Reads dbh_reclaim. An absent key gives 1000.
    /// </summary>
    private static void CreateDbhStreakReclaimRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string dbhString = GetRuntimeString("dbh_reclaim");

        if (string.IsNullOrEmpty(dbhString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                dbhString.TryParseToInt(out _dbhStreakReclaim.reclaimPrice);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateDbhStreakReclaimRuntime", "Exception while parsing runtime: " + dbhString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _dbhStreakReclaim.reclaimPrice = 1000;
        }
    }

    private static NoAdsPack _noAdsPack;
    public static NoAdsPack NoAdsPackageRuntime => _noAdsPack;

    /// <summary>
    /// Reads no_ads_cap as "payerList:nonPayerList", with '#' inside each list. "3#5:3#5#5" matches
    /// the fallback, and the two lists may differ in length.
    /// </summary>
    private static void CreateNoAdsPackageRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string nsString = GetRuntimeString("no_ads_cap");

        if (string.IsNullOrEmpty(nsString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] val = nsString.Split(new char[] { ':' });
                // int.Parse makes one bad number send both lists to their defaults.
                _noAdsPack.Payer = Array.ConvertAll(val[0].Split(new char[] { '#' }), int.Parse);
                _noAdsPack.NonPayer = Array.ConvertAll(val[1].Split(new char[] { '#' }), int.Parse);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateNoAdsPackageRuntime", "Exception while parsing runtime: " + nsString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _noAdsPack.Payer = new int[] { 3, 5 };
            _noAdsPack.NonPayer = new int[] { 3, 5, 5 };
        }
    }

    private static NewLeaderboardTicket _newLeaderboardTicket;
    public static NewLeaderboardTicket NewLeaderboardTicket => _newLeaderboardTicket;

    /// <summary>
    /// Reads lb_ticket. The mapping is rebuilt as a new dictionary first, and positions are
    /// distinct, so Add never meets a key twice. The fallback maps tickets 0 to 3 to row 1 and
    /// ticket 4 to row 2.
    /// </summary>
    private static void CreateNewLeaderboardTicketRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string lbString = GetRuntimeString("lb_ticket");

        if (string.IsNullOrEmpty(lbString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                _newLeaderboardTicket.ticketToRowMapping = new Dictionary<int, int>();
                // Ticket index maps to a row by position. For example, "1:1:2" gives 0→1, 1→1 and
                // 2→2.
                string[] val = lbString.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                for (int index = 0; index < val.Length; index++)
                {
                    int rowToShowFor = 0;
                    val[index].TryParseToInt(out rowToShowFor);
                    _newLeaderboardTicket.ticketToRowMapping.Add(index, rowToShowFor);
                }
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateNewLeaderboardTicketRuntime", "Exception while parsing runtime: " + lbString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _newLeaderboardTicket.ticketToRowMapping = new Dictionary<int, int>
            {
                { 0, 1 },
                { 1, 1 },
                { 2, 1 },
                { 3, 1 },
                { 4, 2 },
            };
        }
    }

    private static NewLeaderboardBoosterPricing _newLeaderboardBoosterPricing;
    public static NewLeaderboardBoosterPricing NewLeaderboardBoosterPricing => _newLeaderboardBoosterPricing;

    /// <summary>
    /// The first leaderboard booster's pricing, with the same fallback as the parse below.
    /// </summary>
    public static BoosterPricing BoosterPricing =>
        _newLeaderboardBoosterPricing.boosterPricingMap != null && _newLeaderboardBoosterPricing.boosterPricingMap.ContainsKey(0)
            ? _newLeaderboardBoosterPricing.boosterPricingMap[0]
            : new BoosterPricing { price = 1000, boostedGames = 3 };

    /// <summary>
    /// Remote-config values stored as JSON under their runtime key (field names as in RemoteConfig.cs).
    /// A missing or unreadable value gives the fallback.
    /// </summary>
    private static T GetRuntimeJson<T>(string key, T fallback)
    {
        string runtimeString = GetRuntimeString(key);
        if (string.IsNullOrEmpty(runtimeString))
            return fallback;
        try
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(runtimeString);
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("RuntimeWrapper", "GetRuntimeJson", "Exception while parsing runtime: " + key, e);
            return fallback;
        }
    }

    /// <summary>
    /// Each of these properties reads and deserializes its key on every access. Repeated reads
    /// return new objects and reflect the latest merged config.
    /// </summary>
    public static FtueGamePrompt FtueGamePrompt => GetRuntimeJson("ftue_game_prompt", new FtueGamePrompt());
    public static NotifGameAccept NotifGameAccept => GetRuntimeJson("notif_game_accept", new NotifGameAccept { value = 1 });
    public static FTUESkipStruct FTUESkipStruct => GetRuntimeJson("ftue_skip", new FTUESkipStruct());
    public static GameboardW2eUnlockStruct GameboardW2eUnlock => GetRuntimeJson("gameboard_w2e_unlock", new GameboardW2eUnlockStruct { moves = 15 });
    public static InAppUpdate InAppUpdate => GetRuntimeJson("in_app_update", new InAppUpdate { minBuild = new int[2], maxBuild = new int[2] });

    /// <summary>
    /// Reads lb_booster, and "1000#3:1000#3" matches the fallback. A missing second group throws
    /// after booster 0 was added, and the fallback then replaces the whole map.
    /// </summary>
    private static void CreateNewLeaderboardBoosterRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string boosterString = GetRuntimeString("lb_booster");
        BoosterPricing boosterOne = new BoosterPricing(), boosterTwo = new BoosterPricing();

        if (string.IsNullOrEmpty(boosterString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] val = boosterString.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                _newLeaderboardBoosterPricing.boosterPricingMap = new Dictionary<int, BoosterPricing>();

                // The form is "price#games:price#games" for boosters 0 and 1.
                string[] one = val[0].Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
                one[0].TryParseToInt(out boosterOne.price);
                one[1].TryParseToInt(out boosterOne.boostedGames);
                _newLeaderboardBoosterPricing.boosterPricingMap.Add(0, boosterOne);

                string[] two = val[1].Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
                two[0].TryParseToInt(out boosterTwo.price);
                two[1].TryParseToInt(out boosterTwo.boostedGames);
                _newLeaderboardBoosterPricing.boosterPricingMap.Add(1, boosterTwo);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateNewLeaderboardTicketRuntime", "Exception while parsing runtime: " + boosterString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            boosterOne.price = 1000;
            boosterOne.boostedGames = 3;

            boosterTwo.price = 1000;
            boosterTwo.boostedGames = 3;

            _newLeaderboardBoosterPricing.boosterPricingMap = new Dictionary<int, BoosterPricing>
            {
                { 0, boosterOne },
                { 1, boosterTwo }
            };
        }
    }

    private static Dictionary<int, FtuePrompt> _ftuePrompt;
    public static Dictionary<int, FtuePrompt> FtuePrompt => _ftuePrompt;

    /// <summary>
    /// Reads ftue_prompt into cohorts 1 and 2, each in the form "intro#swap#play". For example,
    /// "1#1#1:1#1#1" gives the same values as the fallback.
    /// </summary>
    private static void CreateFtuePromptRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string w2eswString = GetRuntimeString("ftue_prompt");
        _ftuePrompt = new Dictionary<int, FtuePrompt>();
        FtuePrompt cohortOne = new FtuePrompt();
        FtuePrompt cohortTwo = new FtuePrompt();

        if (string.IsNullOrEmpty(w2eswString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] val = w2eswString.Split(new char[] { ':' });
                string[] var1Val = val[0].Split(new char[] { '#' });
                string[] var2Val = val[1].Split(new char[] { '#' });

                var1Val[0].TryParseToInt(out cohortOne.ftueIntro);
                var1Val[1].TryParseToInt(out cohortOne.ftueSwap);
                var1Val[2].TryParseToInt(out cohortOne.ftuePlay);
                var2Val[0].TryParseToInt(out cohortTwo.ftueIntro);
                var2Val[1].TryParseToInt(out cohortTwo.ftueSwap);
                var2Val[2].TryParseToInt(out cohortTwo.ftuePlay);

                _ftuePrompt.Add(1, cohortOne);
                _ftuePrompt.Add(2, cohortTwo);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateFtuePromptRuntime", "Exception while parsing runtime: " + w2eswString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            cohortOne.ftueIntro = 1;
            cohortOne.ftueSwap = 1;
            cohortOne.ftuePlay = 1;
            cohortTwo.ftueIntro = 1;
            cohortTwo.ftueSwap = 1;
            cohortTwo.ftuePlay = 1;

            _ftuePrompt.Add(1, cohortOne);
            _ftuePrompt.Add(2, cohortTwo);
        }
    }

    private static MoreGamesPanelMotdSurfacing _moreGamesPanelMotdSurfacing;
    public static MoreGamesPanelMotdSurfacing MoreGamesPanelMotdSurfacing => _moreGamesPanelMotdSurfacing;

    /// <summary>
    /// Reads motd_mg_surf. An absent key gives 6.
    /// </summary>
    private static void CreateMotdSurfacingRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string msString = GetRuntimeString("motd_mg_surf");

        if (string.IsNullOrEmpty(msString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                msString.TryParseToInt(out _moreGamesPanelMotdSurfacing.motdSurfacingCap);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateMOTDSurfacingRuntime", "Exception while parsing runtime: " + msString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _moreGamesPanelMotdSurfacing.motdSurfacingCap = 6;
        }
    }

    private static MoreGamesCtaPulse _moreGamesCtaPulse;
    public static MoreGamesCtaPulse MoreGamesCtaPulse => _moreGamesCtaPulse;

    /// <summary>
    /// Reads mg_cta_pulse. An absent key gives 5.
    /// </summary>
    private static void CreateMoreGamesCtaPulseRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string msString = GetRuntimeString("mg_cta_pulse");

        if (string.IsNullOrEmpty(msString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                msString.TryParseToInt(out _moreGamesCtaPulse.ctaPulseTime);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateMoreGamesCtaPulseRuntime", "Exception while parsing runtime: " + msString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            _moreGamesCtaPulse.ctaPulseTime = 5;
        }
    }

    private static Dictionary<int, W2EOptsValues> _w2EOptsRuntime;
    public static Dictionary<int, W2EOptsValues> W2EOptsRuntime => _w2EOptsRuntime;

    /// <summary>
    /// Reads w2e_store_cd into cohorts 1 and 2, each in the form "resetTime#nonPayerCap#payerCap".
    /// For example, "120#7#4:120#7#4" gives the same values as the fallback.
    /// </summary>
    private static void CreateW2EOptsRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string w2eString = GetRuntimeString("w2e_store_cd");
        _w2EOptsRuntime = new Dictionary<int, W2EOptsValues>();
        W2EOptsValues cohortOne = new W2EOptsValues();
        W2EOptsValues cohortTwo = new W2EOptsValues();

        if (string.IsNullOrEmpty(w2eString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                string[] val = w2eString.Split(new char[] { ':' });
                string[] var1Val = val[0].Split(new char[] { '#' });
                string[] var2Val = val[1].Split(new char[] { '#' });

                var1Val[0].TryParseToInt(out cohortOne.resetTime);
                var1Val[1].TryParseToInt(out cohortOne.nonPayerW2eCap);
                var1Val[2].TryParseToInt(out cohortOne.payerW2eCap);
                var2Val[0].TryParseToInt(out cohortTwo.resetTime);
                var2Val[1].TryParseToInt(out cohortTwo.nonPayerW2eCap);
                var2Val[2].TryParseToInt(out cohortTwo.payerW2eCap);

                _w2EOptsRuntime.Add(1, cohortOne);
                _w2EOptsRuntime.Add(2, cohortTwo);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateW2EOptsRuntime", "Exception while parsing runtime: " + w2eString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            cohortOne.resetTime = 120;
            cohortOne.nonPayerW2eCap =7;
            cohortOne.payerW2eCap = 4;
            cohortTwo.resetTime = 120;
            cohortTwo.nonPayerW2eCap = 7;
            cohortTwo.payerW2eCap = 4;

            _w2EOptsRuntime.Add(1, cohortOne);
            _w2EOptsRuntime.Add(2, cohortTwo);
        }
    }

    private static Dictionary<int, FreeCoins> _freeCoins;
    public static Dictionary<int, FreeCoins> FreeCoins => _freeCoins;

    /// <summary>
    /// Reads free_coins, and "2000:1500:2000" gives the same values as the fallback.
    /// </summary>
    private static void CreateIapPricingRuntime()
    {
        bool isExceptionCaughtWhileParsingRuntime = false;
        string fcString = GetRuntimeString("free_coins");
        _freeCoins = new Dictionary<int, FreeCoins>();
        FreeCoins cohortZero = new FreeCoins();
        FreeCoins cohortOne = new FreeCoins();
        FreeCoins cohortTwo = new FreeCoins();

        if (string.IsNullOrEmpty(fcString))
        {
            isExceptionCaughtWhileParsingRuntime = true;
        }
        else
        {
            try
            {
                // The three coin values map to cohorts 0, 1 and 2 in that order.
                string[] val = fcString.Split(new char[] { ':' });
                val[0].TryParseToInt(out cohortZero.coins);
                val[1].TryParseToInt(out cohortOne.coins);
                val[2].TryParseToInt(out cohortTwo.coins);

                _freeCoins.Add(0, cohortZero);
                _freeCoins.Add(1, cohortOne);
                _freeCoins.Add(2, cohortTwo);
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("Runtime", "CreateIapPricingRuntime", "Exception while parsing runtime: " + fcString, e);
                isExceptionCaughtWhileParsingRuntime = true;
            }
        }

        if (isExceptionCaughtWhileParsingRuntime)
        {
            cohortZero.coins = 2000;
            cohortOne.coins = 1500;
            cohortTwo.coins = 2000;

            _freeCoins.Add(0, cohortZero);
            _freeCoins.Add(1, cohortOne);
            _freeCoins.Add(2, cohortTwo);
        }
    }

    /// <summary>
    /// The callback fires after every successful ParseRuntimes, after the save.
    /// </summary>
    public static void RegisterForRuntimeRefresh(System.Action action)
    {
        // Going through Instance creates the singleton if needed. Each call adds the action again,
        // so registering it twice makes it run twice per refresh.
        Instance._onRuntimeRefresh += action;
    }

	public static RuntimeWrapper Instance {
		get
        {
			if (_instance == null)
			{
				// The instance is created lazily on first use with the fixed 60 sync interval.
				// RegisterForRuntimeRefresh also goes through this path.
				_instance = new RuntimeWrapper(_RUNTIME_SYNC_INTERVAL);
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// The constructor is protected, so outside code reaches the object through Instance.
	/// syncDuration is passed on to the base class.
	/// </summary>
	protected RuntimeWrapper(long syncDuration = 0) : base(syncDuration)
	{
	
	}
	
	~RuntimeWrapper()
	{
	
	}
	
	/// <summary>
	/// Adds the runtime map, lastUpdate and runtimeVersion to the base class's cache object.
	/// RestoreContent reads the same three field names back.
	/// </summary>
	public override JSONObject SaveContent(int index)
	{
		JSONObject dataCache = base.SaveContent(index);
		
		dataCache.AddField("runtime",runtimeJson);
		dataCache.AddField("lastUpdate",lastUpdate);
		dataCache.AddField("runtimeVersion",runtimeVersion);
		
		return dataCache;
	}
	
	public override void RestoreContent(JSONObject obj, int index)
	{
		base.RestoreContent(obj, index);
	
		// On a null cache this returns before PostLoad, so the runtime structs stay as they were.
		if(PSUtil.IsJsonObjectNull(obj))
		{
			return;
		}
		// The cached object replaces the in-memory map outright, so any keys merged earlier in
		// this process but absent from the cache are dropped.
		runtimeJson = obj.GetField("runtime");
		// lastUpdate is read from the field's string form. If it does not parse, long.TryParse
		// leaves it at 0.
		long.TryParse(obj.GetField("lastUpdate").str,out lastUpdate);
		// When the cache has no runtimeVersion field, the current in-memory version is kept.
		if(obj.HasField("runtimeVersion"))
		{
			runtimeVersion = (int)obj.GetField("runtimeVersion").i;
		}
		
		// Runtimes are rebuilt from the restored cache, so values from the last session apply
		// before any server sync.
		PostLoad();
	}

	public override JSONObject ResetContent()
	{
		// Only lastUpdate and runtimeVersion are reset. runtimeJson keeps its cached keys, and the
		// -1 version lets the next versioned response through.
		base.ResetContent();
		
		// An empty object is returned instead of the base class's result.
		JSONObject resetCache = new JSONObject();		
		lastUpdate = 0;
		runtimeVersion = -1;
			
		return resetCache;
	}
	
	/// <summary>
	/// HandleServerResponse is passed as the callback for the download, so parsing happens in that
	/// callback rather than within this method.
	/// </summary>
	public override void SyncToServer(string actionController = "none", bool forceSync = false)
	{
		// The download starts only when the base class reports that a sync is due, or when the
		// caller forces one.
		if(CheckForSync() || forceSync)
		{
			base.SyncToServer(actionController,forceSync);
			ConnectionWrapper.Conn.DownloadSmallFile(Constants.RUNTIME_DOWNLOAD_URL,HandleServerResponse);
		}
	}
	
	/// <summary>
	/// A true "s" with "a" equal to "gur" parses the nested payload, a true "s" with any other "a"
	/// parses nothing, and everything else goes to RespHandler with the whole object. The
	/// sync-complete event is raised afterwards on every path that does not throw.
	/// </summary>
	public override void HandleServerResponse(string data)
	{
		base.HandleServerResponse(data);
		
		JSONObject jObj = new JSONObject(data);

		if(jObj.HasField("s") && jObj.GetField("s").b)
		{	
			if(jObj.GetField("a").str.Equals("gur"))
			{
				// The "d"."r" field carries the runtime payload as an escaped JSON string. It is
				// unescaped and parsed a second time so ParseRuntimes can read its "lu" and "r"
				// fields.
				JSONObject retVal = new JSONObject(Regex.Unescape(new JSONObject(data)["d"]["r"].str));
				ParseRuntimes(retVal);
			}
		}
		else
		{
			RespHandler(jObj);
		}
		
		PSJobManager.RaiseManagerSyncComplete(this);
	}
	
	/// <summary>
	/// For example, with runtimeVersion 5, a response with version 5 is dropped and one with
	/// version 6 is parsed. The version is stored before ParseRuntimes runs, and ParseRuntimes
	/// catches its own errors, so a failed parse still marks that version as seen.
	/// </summary>
	private void RespHandler(JSONObject jObj)
	{
		try
		{
			if(jObj.HasField("version"))
			{
				int version = (int)jObj.GetField("version").i;
				// A version equal to the stored one is also ignored, so the same payload is parsed
				// only once. When the response has no "version" field it is always parsed.
				if(version <= runtimeVersion)
				{
					return;
				}
				else
				{
					runtimeVersion = version;
				}
			}
			ParseRuntimes(jObj);
		}
		catch(Exception e)
		{
			PSGameUtil.LogException("Runtime","RespHandler","Exception in respHandler : ",e);
		}
	}

	/// <summary>
	/// A missing key yields string.Empty, never null. The getters that test `!= ""` depend on that.
	/// </summary>
	public static string GetRuntimeString(string key)
	{
		if(runtimeJson.HasField(key))
		{
			return runtimeJson.GetField(key).str;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Merges a payload into runtimeJson, saves it, then notifies. For "motd,25;vsf,3:1", the keys
	/// motd and vsf become "25" and "3:1". A pair with no comma throws at index 1, which leaves
	/// earlier pairs merged in memory but skips the save and both notifications.
	/// </summary>
	private void ParseRuntimes(JSONObject jObj)
	{
		try
		{
			lastUpdate = jObj.GetField("lu").i;
			//iterate through each attribute and add to runtime json
			string response = jObj.GetField("r").str;
			// The "r" payload has the form "key,value;key,value". Each pair is written into
			// runtimeJson with SetField, so keys missing from this response keep their cached
			// values.
			string[] runtimes = response.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
			// Splitting with StringSplitOptions.None keeps every comma part, and only parts 0 and
			// 1 are used, so "k,a,b" stores "a" under k.
			for(int i=0;i<runtimes.Length;i++)
			{
				if (string.IsNullOrEmpty(runtimes[i]))
				{
					continue;
				}
				//each runtime will have a key value pair with comma as the delimiter
				string[] runtimeKeyValuePair = runtimes[i].Split(new string[] { "," }, StringSplitOptions.None);
				//add key val to runtime json
				runtimeJson.SetField(runtimeKeyValuePair[0],runtimeKeyValuePair[1]);
			}
			// The merged values are persisted before listeners run. Listeners then rebuild the
			// cached runtime structs from the same runtimeJson that was just saved.
			PSGameUtil.RequestSaveContent(this,false);
			// PostRuntimeSync is wired to OnPostRuntimeSync in Initialize, so every successful
			// parse rebuilds all Create* runtimes through LoadRuntimes.
			PostRuntimeSync?.Invoke(lastUpdate);
			_onRuntimeRefresh?.Invoke();
		}
		catch(Exception e)
		{
			PSGameUtil.LogException("Runtime","ParseRuntimes","Exception in ParseRuntimes : ",e);
		}
	}
	
	/// <summary>
	/// For GetRuntimeValue&lt;int&gt;("motd", 20), the text "25" returns 25. The text "abc" makes
	/// Convert.ChangeType throw, which is logged, and 20 is returned.
	/// </summary>
	public static T GetRuntimeValue<T>(string key,T defaultValue = default(T))
	{
		T retVal;
		string runtimeStr = GetRuntimeString(key);
		if(string.IsNullOrEmpty(runtimeStr))
		{
			retVal = defaultValue;
		}
		else
		{
			try
			{
				// Convert.ChangeType failures are logged and return the default rather than
				// throwing.
				retVal = (T) Convert.ChangeType(runtimeStr, typeof(T));
			}
			catch(Exception e)
			{
				PSGameUtil.LogException("Runtime","GetRuntimeValue"," key: " + key,e);
				retVal = defaultValue;
			}
		}
		return retVal;
	}
	
	/// <summary>
	/// For GetRuntimeAsList&lt;int&gt;, "1:2:3" gives [1, 2, 3]. "1:x:3" clears the list at x and
	/// returns it empty, not [1].
	/// </summary>
	public static List<T> GetRuntimeAsList<T>(string key)
	{
		List<T> retVal = new List<T>();
		string runtimeStr = GetRuntimeString(key);
		//valid runtime string
		if (!string.IsNullOrEmpty(runtimeStr))
		{
			//split by colon
			string[] data = runtimeStr.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
			//iterate through each item
			for (int i=0;i<data.Length;i++)
			{
				//check if valid data
				if (string.IsNullOrEmpty(data[i]))
				{
					continue;
				}
				try
				{
					//convert element to desired type
					T val = (T) Convert.ChangeType(data[i], typeof(T));
					//add to the return val
					retVal.Add(val);
				}
				catch (Exception e) 
				{
					//wrong value in the runtime string, clear everything 
					PSGameUtil.LogException("Runtime","GetRuntimeAsList","Error parsing runtime " + key + " as List",e);
					retVal.Clear();
					break;
				}
			}
		}
		return retVal;
	}
	
	/// <summary>
	/// Later entries with the same key overwrite earlier ones through the indexer, so "1-5:1-7"
	/// gives {1: 7}.
	/// </summary>
	public static Dictionary<TKey,TValue> GetRuntimeAsKeyValue<TKey,TValue>(string key)
	{
		Dictionary<TKey,TValue> retVal = new Dictionary<TKey, TValue>();
		string runtimeStr = GetRuntimeString(key);

		if (!string.IsNullOrEmpty(runtimeStr))
		{
			string[] data = runtimeStr.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
			for (int i=0;i<data.Length;i++)
			{
				if (string.IsNullOrEmpty(data[i]))
				{
					continue;
				}
				// Only entries with exactly one '-' are used. For example, "1-5:2-7" gives {1:5,
				// 2:7}, while a negative number such as "1--5" is silently skipped.
				string[] keyVal = data[i].Split(new string[] { "-" }, StringSplitOptions.None);
				if (keyVal.Length == 2)
				{
					try
					{
						TKey finKey = (TKey)Convert.ChangeType(keyVal[0], typeof (TKey));
						TValue finVal = (TValue)Convert.ChangeType(keyVal[1], typeof (TValue));
						retVal [finKey] = finVal;
					}
					catch (Exception e)
					{
						PSGameUtil.LogException("Runtime","GetRuntimeAsKeyValue","Error parsing runtime " + key + " as Dictionary",e);
						// Any conversion failure empties the whole dictionary.
						retVal.Clear();
						break;	
					}
				}
			}
		}
		return retVal;
	}
}
