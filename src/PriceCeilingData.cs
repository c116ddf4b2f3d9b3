/*
 * Holds the price ceiling runtime settings and the per-user progress as JSON-mapped classes. Each
 * key maps to the field under it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

internal class PriceCeilingRuntimeData
{
    /// <summary>
    /// Newtonsoft fills only the keys present in the JSON, so the initializer values here remain
    /// for any missing key.
    /// </summary>
    [JsonProperty("eligibleDayNum")]
    public int EligibleDayNum = 2;

    [JsonProperty("minBannerImpsFromEligibleDay")]
    public int MinBannerImpsFromEligibleDay = 100;

    [JsonProperty("lastNumBannerImpsForCPMCalculation")]
    public int LastNumBannerImpsForCpmCalculation = 100;
}

public class PriceCeilingUserData
{
    [JsonProperty("userDayNum")]
    public int UserDayNum = 0;

    [JsonProperty("isUserEligible")]
    public bool IsUserEligible = false;

    [JsonProperty("hasFeatureStarted")]
    public bool HasFeatureStarted = false;

    [JsonProperty("userBannerImpsFromEligibleDay")]
    public int UserBannerImpsFromEligibleDay = 0;

    /// <summary>
    /// Starts as an empty list, so code that reads it does not need a null check unless the JSON
    /// sets it to null.
    /// </summary>
    [JsonProperty("bannerCpmPerImpression")]
    public List<double> BannerCpmPerImpression = new List<double>();

    [JsonProperty("currentCpmBucket")]
    public string CurrentCpmBucket = "";
}
