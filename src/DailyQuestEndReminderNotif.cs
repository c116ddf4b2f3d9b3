/*
 * Reminds the player before daily quests end, with its behaviour split on the assigned
 * NotifTimeBoxType. For ContinuousSlot3Today it also requires some daily quest to be still open,
 * and it uses the DqReminder id. Every other slot only needs unlocked, non-empty daily quests and
 * uses DqReminderV2. Texts are fixed when Experiments.NotificationsOptsV2 is 1; otherwise they are
 * drawn at random from a two-entry list.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class DailyQuestEndReminderNotif : BaseLocalNotif
{
    protected override bool CheckRequirementsForNotif()
    {
        if (NotifTimeBoxType == NotifTimeBoxType.ContinuousSlot3Today)
        {
            // The null test on QuestCenterController.instance comes first, so short-circuit
            // evaluation skips the later calls when there is no controller.
            return QuestCenterController.instance != null
                && QuestCenterController.instance.IsDailyQuestUnlocked()
                && QuestCenterController.instance.DailyQuestList.Count > 0
                && !QuestCenterController.instance.AreAllDailyQuestsForTodayCompletedOrClaimed();
        }

        return QuestCenterController.instance != null
            && QuestCenterController.instance.IsDailyQuestUnlocked()
            && QuestCenterController.instance.DailyQuestList.Count > 0;
    }

    /// <summary>
    /// Variant title shown when Experiments.NotificationsOptsV2 is 1.
    /// </summary>
    public readonly string NOITF_TITLE_VARIANT = "Quests expiring soon!";

    private readonly string NOTIF_TEXT_VARIANT = "Complete quests and collect the reward before they time out!";

    /// <summary>
    /// Default subtitles, one picked on each call of GetSubTitleText, so two calls can give
    /// different texts.
    /// </summary>
    public static readonly string[] DQ_REMINDER_NOTIF_TEXTS_NO_STREAK = {
        "Here to remind you! A few hours left to grab all the rewards from today’s goals. Play now!",
        "Yet to complete your daily goals! Play for rewards before the day ends.",
    };

    public override string GetTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return NOITF_TITLE_VARIANT;
        }

        return "Word Bingo";
    }

    public override string GetSubTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return NOTIF_TEXT_VARIANT;
        }

        int randomNo = PSUtil.GetRandomIntInRange(0, DQ_REMINDER_NOTIF_TEXTS_NO_STREAK.Length);
        return DQ_REMINDER_NOTIF_TEXTS_NO_STREAK[randomNo];
    }

    public override int GetNotifId()
    {
        // Distinct ids keep the slot-3 reminder apart from the reminder built for other slots.
        if (NotifTimeBoxType == NotifTimeBoxType.ContinuousSlot3Today)
        {
            return (int)LocalNotifScheduler.LocalNotifIds.DqReminder;
        }

        return (int)LocalNotifScheduler.LocalNotifIds.DqReminderV2;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.dqEndReminder;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel2;
    }

    public override JObject GetExtraData()
    {
        var jsonData = new JObject();
        jsonData.Add("notifType", GetLocalNotifType().ToString());

        return jsonData;
    }

    public override DateTime GetScheduleTime()
    {
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType, 0);
    }

    public override void Initialize()
    {
    }

    public override bool ScheduleDebugNotif()
    {
        return true;
    }
}
