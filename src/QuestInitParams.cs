/*
 * Gathers the start values the quest module needs from platform, user, engagement, runtime and
 * experiment singletons, returning each value or a fixed constant. No state is kept: every getter
 * reads its source again on each call. GetUserInfoParams and GetSyncedExperiments build their JSON
 * from the other getters, so both always match what those getters return.
 */
using System.Collections.Generic;
using common_infra.Unity.Sytezo;
using common_infra.Unity.Sytezo.Interfaces;
using Newtonsoft.Json.Linq;

/// <summary>
/// The game's start data for the quest module: the same values SytezoQuestsInitState collects.
/// </summary>
public class QuestInitParams : IQuestsInitParams
{
    private const int GAME_ID = 20;
    private const int MAX_COIN_LIMIT = 35000;
    private const string BASE_QUEST_FILE = "wordon_quests.json";

    public int GetGameId() => GAME_ID;

    public int GetClientId() => PSUtil.GetPlatform();

    /// <summary>
    /// Returns an empty string rather than null when no user instance exists yet.
    /// </summary>
    public string GetRefId() => User.UserInstance != null ? User.UserInstance.SyncId : "";

    public string GetAdvertiserId() => PSUtil.getAdvertiserId();

    public string GetAdvertiserOrAdjustId() => PSUtil.getAdvertiserOrAdjustId();

    /// <summary>
    /// Limited when no advertiser-or-Adjust id was obtained.
    /// </summary>
    public bool IsLimitAdTracking() => string.IsNullOrEmpty(GetAdvertiserOrAdjustId());

    /// <summary>
    /// Unlike IsLimitAdTracking, this reads the platform flag directly and ignores whether an
    /// advertiser-or-Adjust id was found.
    /// </summary>
    public bool IsLimitAdTrackingWithoutAdjust() => PSUtil.IsLimitTracking();

    public bool IsTablet() => Util.IsTablet();

    public string GetCountry() => Util.getCountry();

    public int GetBuildNumber() => Util.GetVersionCode();

    /// <summary>
    /// Any staging or dev build reports STAGING, and every other build reports PROD.
    /// </summary>
    public string GetEnvironment() => PSUtil.IsStagingOrDevEnvironment() ? PSConstants.STAGING : PSConstants.PROD;

    public int GetMaxCoinLimit() => MAX_COIN_LIMIT;

    /// <summary>
    /// -1: no minimum payout and no rounding of payouts.
    /// </summary>
    public int GetMinimumCoinPayout() => -1;

    public int GetCoinPayoutRoundOff() => -1;

    /// <summary>
    /// Average turns per played day over the last 7 days (0 without data).
    /// </summary>
    public int GetGenericMetric()
    {
        if (EngagementMetrics.Instance == null)
            return 0;
        int turns = EngagementMetrics.Instance.GetTotalTurnsPlayedInLastNDays(7, false);
        int days = EngagementMetrics.Instance.GetNumberOfDaysPlayedInLastNDays(7, false);
        // Integer division truncates, so 20 turns over 3 played days gives 6. A zero day count
        // returns 0 instead of dividing by zero.
        return days > 0 ? turns / days : 0;
    }

    public string GetBaseQuestFile() => BASE_QUEST_FILE;

    public JToken GetQuestVersion()
    {
        JSONObject version = Runtime.SYTEZOQuestVersion;
        // A missing or JSON-null version gives null instead of a parsed token.
        if (version == null || version.IsNull)
            return null;
        // Converts the game's JSONObject into a Newtonsoft JToken by printing it to text and
        // parsing that text.
        return JToken.Parse(version.Print());
    }

    public int GetQuestExperimentVariant() => Experiments.SYTEZOQuestVariant;

    public int GetCustomizableUIVariant() => 0;

    public JObject GetUserInfoParams()
    {
        return new JObject
        {
            { "refId", GetRefId() },
            { "country", GetCountry() },
        };
    }

    public JObject GetSyncedExperiments()
    {
        return new JObject
        {
            { "qc_ab", GetQuestExperimentVariant() },
        };
    }

    /// <summary>
    /// Builds a new empty list on every call.
    /// </summary>
    public List<SytezoQuestTypeParams> GetQuestTypeParams() => new List<SytezoQuestTypeParams>();

    public List<double> GetMilestones() => new List<double>();

    public int GetMilestoneMinimumThreshold() => 0;

    public bool IsCustomToastHandlerEnabled() => false;

    public string GetNativeFlutterClass() => "in.obsario.common.flutter.FlutterBridge";

    public string GetNativeFlutterMethod() => "sendDataToFlutterModule";
}
