/*
 * Fully qualified Android notification class names, one constant per local notification kind.
 * Notifications return these from GetAndroidClassName, as BotGameStartNotif does with
 * GAME_START_NOTIF.
 */
using UnityEngine;

public class NotificationConstants
{
    /// <summary>
    /// Gameplay package names, including the game-start notification used by BotGameStartNotif.
    /// </summary>
    public const string GAME_START_NOTIF = "com.unity.androidnotifications.featurenotifs.gameplay.GameStartNotif";
    /// <summary>
    /// Classes from the d0d1 package, covering the early-day comeback, reward, reminder, turn and
    /// non-returner notifications.
    /// </summary>
    public const string D0_COMEBACK_NOTIF = "com.unity.androidnotifications.featurenotifs.d0d1.D0ComeBack";
    public const string D0_GET_REWARD_NOTIF = "com.unity.androidnotifications.featurenotifs.d0d1.D0GetReward";
    public const string D0_REMINDER_NOTIF = "com.unity.androidnotifications.featurenotifs.d0d1.D0Reminder";
    public const string D0_TURN_NOTIF = "com.unity.androidnotifications.featurenotifs.d0d1.D0TurnNotif";
    public const string D1_NON_RETURNER_NOTIF = "com.unity.androidnotifications.featurenotifs.d0d1.D1NonReturner";
    public const string WORD_REVEAL_NOTIF = "com.unity.androidnotifications.featurenotifs.gameplay.WordRevealNotif";
    /// <summary>
    /// Names under the dbh package for end-reminder and reset notifications.
    /// </summary>
    public const string DBH_END_REMINDER_NOTIF = "com.unity.androidnotifications.featurenotifs.dbh.DBHEndReminder";
    public const string DBH_RESET_NOTIF = "com.unity.androidnotifications.featurenotifs.dbh.DBHReset";
    /// <summary>
    /// Daily login reward package, with continuous, lapser and milestone variants.
    /// </summary>
    public const string DLR_CONTINUOUS_NOTIF = "com.unity.androidnotifications.featurenotifs.dailyLoginReward.dlrContinuousNotif";
    public const string DLR_LAPSER_NOTIF = "com.unity.androidnotifications.featurenotifs.dailyLoginReward.DlrLapserNotif";
    public const string DLR_MILESTONE_LAPSER_NOTIF = "com.unity.androidnotifications.featurenotifs.dailyLoginReward.DLRMilestoneLapser";
    public const string DLR_MILESTONE_NOTIF = "com.unity.androidnotifications.featurenotifs.dailyLoginReward.DLRMilestoneNotif";
    /// <summary>
    /// Daily quest package for end-reminder, progress and reset notifications.
    /// </summary>
    public const string DQ_END_REMINDER_NOTIF = "com.unity.androidnotifications.featurenotifs.dailyquest.DQEndReminder";
    public const string DQ_PROGRESS_NOTIF = "com.unity.androidnotifications.featurenotifs.dailyquest.DQProgress";
    public const string DQ_RESET_NOTIF = "com.unity.androidnotifications.featurenotifs.dailyquest.DQReset";
    /// <summary>
    /// Lives in the chat package, unlike the other bot notifications below, which are in gameplay.
    /// </summary>
    public const string BOT_CHAT_NOTIF = "com.unity.androidnotifications.featurenotifs.chat.ChatLocalNotification";
    public const string BOT_GAME_OVER_NOTIF = "com.unity.androidnotifications.featurenotifs.gameplay.BotGameOverNotif";
    public const string BOT_TURN_NOTIF = "com.unity.androidnotifications.featurenotifs.gameplay.GameTurnNotif";
    public const string FORFEIT_REMINDER_NOTIF = "com.unity.androidnotifications.featurenotifs.gameplay.GameForfeitNotif";
    /// <summary>
    /// Lapser notifications numbered 2 to 7, one class each, all in the lapser package.
    /// </summary>
    public const string LAPSER_2_NOTIF = "com.unity.androidnotifications.featurenotifs.lapser.Lapser2Notif";
    public const string LAPSER_3_NOTIF = "com.unity.androidnotifications.featurenotifs.lapser.Lapser3Notif";
    public const string LAPSER_4_NOTIF = "com.unity.androidnotifications.featurenotifs.lapser.Lapser4Notif";
    public const string LAPSER_5_NOTIF = "com.unity.androidnotifications.featurenotifs.lapser.Lapser5Notif";
    public const string LAPSER_6_NOTIF = "com.unity.androidnotifications.featurenotifs.lapser.Lapser6Notif";
    public const string LAPSER_7_NOTIF = "com.unity.androidnotifications.featurenotifs.lapser.Lapser7Notif";
    public const string LEADERBOARD_NOTIFS = "com.unity.androidnotifications.featurenotifs.leaderboard.LeaderboardNotifs";
    /// <summary>
    /// A bare class name without a package. It matches the LeaderboardNotifCommon type name, whose
    /// GetAndroidClassName returns an empty string.
    /// </summary>
    public const string LEADERBOARD_NOTIF_COMMON = "LeaderboardNotifCommon";
    /// <summary>
    /// Solo series package for end-reminder, progress and reset notifications.
    /// </summary>
    public const string SOLO_END_REMINDER_NOTIF = "com.unity.androidnotifications.featurenotifs.soloseries.SoloSeriesEndReminder";
    public const string SOLO_PROGRESS_NOTIF = "com.unity.androidnotifications.featurenotifs.soloseries.SoloSeriesProgress";
    public const string SOLO_RESET_NOTIF = "com.unity.androidnotifications.featurenotifs.soloseries.SoloSeriesReset";
    /// <summary>
    /// Word of the day notification class.
    /// </summary>
    public const string WOTD_NOTIF = "com.unity.androidnotifications.featurenotifs.wotd.WordOfTheDay";
}
