/*
 * Getters that take no arguments. The implementer decides whether each value is computed on every
 * call. Timestamps, versions and rewards come back as int. GetQuestTypeSpecificMetric returns a
 * Newtonsoft JObject for metrics that have no fixed getter.
 */
using Newtonsoft.Json.Linq;

namespace common_infra.Unity.Sytezo.Interfaces
{
    /// <summary>
    /// The player's state that quests read (level, coins, payer, connections...).
    /// </summary>
    public interface IQuestsGameStateParams
    {
        int GetUserLevel();
        int GetConsecutiveLoginCount();
        int GetAppVersion();
        int GetRatedVersion();
        int GetUserCreatedTimestamp();
        bool IsFbConnected();
        bool IsNotificationPermissionGranted();
        bool IsOnline();
        bool IsPayer();
        bool AreQuestsUnlocked();
        int GetCurrentCoins();
        string GetTrackingPhylum();
        string GetTrackingClass();
        int GetFbConnectCoinReward();
        int GetInviteCoinReward();
        int GetDollarOverride();
        int GetSubscriptionStatus();
        JObject GetQuestTypeSpecificMetric();
    }
}
