/*
 * Getters that take no arguments and return settings as primitives, Newtonsoft JSON values or
 * lists. GetQuestVersion returns a JToken rather than a JObject, so it may hold a bare value as
 * well as an object or array. GetQuestTypeParams and GetMilestones return List instances, so an
 * implementer that returns its own list lets the caller change it.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace common_infra.Unity.Sytezo.Interfaces
{
    /// <summary>
    /// What the game tells the quest module when it starts it.
    /// </summary>
    public interface IQuestsInitParams
    {
        int GetGameId();
        int GetClientId();
        string GetRefId();
        string GetAdvertiserId();
        string GetAdvertiserOrAdjustId();
        bool IsLimitAdTracking();
        bool IsLimitAdTrackingWithoutAdjust();
        bool IsTablet();
        string GetCountry();
        int GetBuildNumber();
        string GetEnvironment();
        int GetMaxCoinLimit();
        int GetMinimumCoinPayout();
        int GetCoinPayoutRoundOff();
        int GetGenericMetric();
        string GetBaseQuestFile();
        JToken GetQuestVersion();
        int GetQuestExperimentVariant();
        int GetCustomizableUIVariant();
        JObject GetUserInfoParams();
        JObject GetSyncedExperiments();
        List<SytezoQuestTypeParams> GetQuestTypeParams();
        List<double> GetMilestones();
        int GetMilestoneMinimumThreshold();
        bool IsCustomToastHandlerEnabled();
        string GetNativeFlutterClass();
        string GetNativeFlutterMethod();
    }
}
