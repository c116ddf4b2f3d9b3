/*
 * Stores ad-pacing state for one player and restores it later: rewarded-video cooldown and
 * rolling-window values, an interstitial cooldown pair of turn and time, and how many
 * interstitials were shown today. All of it lives in one GamesAdsManagerLocalData object, reached
 * through a singleton that is built on first use. SaveContent writes that whole object out as JSON
 * text, and RestoreContent replaces it from JSON text. RestoreOldContent instead fills single
 * fields from short legacy keys.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

public class GamesAdsDataManager : BaseGameDataManager
{
    private static GamesAdsDataManager _instance;
    private GamesAdsManagerLocalData _gamesAdsManagerLocalData;
    
    public GamesAdsDataManager(long syncDuration) : base(syncDuration)
    {
    }

    public static GamesAdsDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // The singleton is built here on first access, with a sync duration of 0.
                _instance = new GamesAdsDataManager(0L);
            }
            
            return _instance;
        }
    }
    
    public GamesAdsManagerLocalData LocalData
    {
        get
        {
            // Callers always get an object back, because a null value, even one set on purpose, is
            // replaced with empty data on the next read.
            if (_gamesAdsManagerLocalData == null)
            {
                _gamesAdsManagerLocalData = new GamesAdsManagerLocalData();
            }

            return _gamesAdsManagerLocalData;
        }
        set => _gamesAdsManagerLocalData = value;
    }

    public override void Initialize()
    {
        // Drops any earlier state before base initialization runs.
        LocalData = new GamesAdsManagerLocalData();
        
        base.Initialize();
    }
    
    /// <summary>
    /// These short keys are read only by RestoreOldContent.
    /// </summary>
    private const string REWARDED_VIDEO_COOLDOWN_START_TIME = "rvcst";
    private const string REWARDED_VIDEOS_WATCHED_BEFORE_COOLDOWN_RESET_COUNT = "rvwbcrc";
    private const string REWARDED_VIDEO_ROLLING_WINDOW_START_TIME = "rvrwst";  
    private const string LAST_INTERSITIIAL_SHOWN_COOLDOWN_TURNTIME = "lisctt";
    private const string INTERSTITIAL_SHOWN_TODAY_COUNT = "istc";

    public void RestoreOldContent(JSONObject gameData)
    {
        // All three rewarded-video fields are read only when the cooldown start key is present.
        // TryParse writes 0 into a field when its text fails to parse.
        if (gameData.HasField(REWARDED_VIDEO_COOLDOWN_START_TIME))
        {
            long.TryParse(gameData.GetField(REWARDED_VIDEO_COOLDOWN_START_TIME).str, out LocalData.RewardedVideoCooldownStartTimeControl);
            int.TryParse(gameData.GetField(REWARDED_VIDEOS_WATCHED_BEFORE_COOLDOWN_RESET_COUNT).str, out LocalData.RewardedVideosShownBeforeCooldownResetCountControl);
            long.TryParse(gameData.GetField(REWARDED_VIDEO_ROLLING_WINDOW_START_TIME).str, out LocalData.RewardedVideoRollingWindowStartTimeControl);
        }
        
        if (gameData.HasField(LAST_INTERSITIIAL_SHOWN_COOLDOWN_TURNTIME))
        {
            // The stored value is JSON wrapped inside a string, so it is unwrapped first and then
            // read as a pair of an int and a long.
            string destringifiedField = PSUtil.DestringifyInnerJsonString(gameData.GetField(LAST_INTERSITIIAL_SHOWN_COOLDOWN_TURNTIME).str);
            LocalData.LastInterstitialShownCooldownTurnTimeKvp = JsonConvert.DeserializeObject<System.Collections.Generic.KeyValuePair<int, long>>(destringifiedField);
        }

        if (gameData.HasField(INTERSTITIAL_SHOWN_TODAY_COUNT))
        {
            gameData.GetField(INTERSTITIAL_SHOWN_TODAY_COUNT).str.TryParseToInt(out LocalData.InterstitialShownToday, NumberStyles.Any);
        }
    }
    
    public override void RestoreContent(JSONObject obj, int index)
    {
        // The whole data object is replaced, and index is not used.
        LocalData = JsonConvert.DeserializeObject<GamesAdsManagerLocalData>(obj.Print(false));        
    }

    public override JSONObject SaveContent(int index)
    {
        string serializedObject = JsonConvert.SerializeObject(LocalData);
        
        return new JSONObject(serializedObject, -2, false, false);
    }
    
    public override void FetchProgress()
    {
        // Nothing is fetched; an empty response is passed on instead.
        HandleServerResponse(String.Empty);
    }

    public override JSONObject ResetContent()
    {
        // Writes the backing field directly, so the LocalData setter is skipped.
        _gamesAdsManagerLocalData = new GamesAdsManagerLocalData();
        return new JSONObject();
    }

    /// <summary>
    /// How many rewarded videos the player may watch in one reset window (payers and non-payers
    /// have their own caps).
    /// </summary>
    public int GetW2EMaxCap()
    {
        var w2eCaps = RuntimeWrapper.W2EOptsRuntime[Experiments.W2EOpts];
        // A payer gets payerW2eCap from the current experiment's options, and anyone else gets
        // nonPayerW2eCap.
        return Game.GameInstance.IsPayer ? w2eCaps.payerW2eCap : w2eCaps.nonPayerW2eCap;
    }
}
