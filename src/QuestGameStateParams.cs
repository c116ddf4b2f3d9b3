/*
 * Answers the quest library's questions about the player, the device and the app, mostly by
 * reading the game's singletons on each call. Several answers are fixed values, including -1 for
 * the rated version, false for notification permission, true for quest unlock, empty tracking
 * strings and 1500 for the dollar override.
 */
using common_infra.Unity.Sytezo.Interfaces;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class QuestGameStateParams : IQuestsGameStateParams
{
    public int GetUserLevel()
    {
        // The user level is reported as the total win count, or 0 before the game instance exists.
        return Game.GameInstance != null ? Game.GameInstance.TotalWins : 0;
    }

    public int GetConsecutiveLoginCount()
    {
        return Game.GameInstance != null ? Game.GameInstance.ConsecutiveDaysPlayed : 0;
    }

    public int GetAppVersion()
    {
        return Util.GetVersionCode();
    }

    public int GetRatedVersion()
    {
        return -1;
    }

    public int GetUserCreatedTimestamp()
    {
        // Created is parsed as an int. A null or empty value gives 0, while non-numeric text makes
        // int.Parse throw FormatException.
        return string.IsNullOrEmpty(UserWrapper.Instance.Created) ? 0 : int.Parse(UserWrapper.Instance.Created);
    }

    public bool IsFbConnected()
    {
        return Util.IsFbLoggedIn();
    }

    public bool IsNotificationPermissionGranted()
    {
        return false;
    }

    public bool IsOnline()
    {
        return UIController.instance.CheckForInternet(false);
    }

    public bool IsPayer()
    {
        return Game.GameInstance != null && Game.GameInstance.IsPayer;
    }

    public bool AreQuestsUnlocked() => true;

    public int GetCurrentCoins()
    {
        return Economy.Instance.TotalCoins;
    }

    public string GetTrackingPhylum() => "";
    public string GetTrackingClass() => "";

    public int GetFbConnectCoinReward() => Constants.FB_CONNECT_COINS_COUNT;
    public int GetInviteCoinReward() => 0;
    public int GetDollarOverride() => 1500;
    public int GetSubscriptionStatus() => 0;
    public JObject GetQuestTypeSpecificMetric() => null;
}
