/*
 * Plain data holder for ad counters and timestamps. Newtonsoft JSON serializes it through the
 * JsonProperty fields. The constructor zeroes the interstitial-region fields, and the
 * rewarded-region fields use their field defaults.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class GamesAdsManagerLocalData
{
    #region Interstitial

    [JsonProperty] public int RewardedVideosShownBeforeCooldownResetCountControl;
    [JsonProperty] public long RewardedVideoRollingWindowStartTimeControl;
    [JsonProperty] public long RewardedVideoCooldownStartTimeControl;
    [JsonProperty] public KeyValuePair<int, long> LastInterstitialShownCooldownTurnTimeKvp;
    [JsonProperty] public int InterstitialShownToday;

    public GamesAdsManagerLocalData()
    {
        RewardedVideosShownBeforeCooldownResetCountControl = 0;
        RewardedVideoRollingWindowStartTimeControl = 0;
        RewardedVideoCooldownStartTimeControl = 0;
        // A default KeyValuePair has key 0 and value 0.
        LastInterstitialShownCooldownTurnTimeKvp = default;
        InterstitialShownToday = 0;
    }

    #endregion

    #region Rewarded

    [JsonProperty] public long RewardedVideoShownTsVariant;
    [JsonProperty] public int RewardedVideoWatchedCountVariant = 0;

    #endregion
}
