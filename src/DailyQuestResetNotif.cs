/*
 * Announces a new set of daily quests, eligible whenever daily quests are unlocked and the list is
 * non-empty. It keeps no state. The title and subtitle are fixed strings, swapped for the variant
 * pair when Experiments.NotificationsOptsV2 is 1, and the extra data carries only the notification
 * type.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class DailyQuestResetNotif : BaseLocalNotif
{
    private const string DQ_RESET_NOTIF_TITLE = "Your daily quests have arrived!";
    private const string DQ_RESET_NOTIF_SUB_TITLE = "Complete quests to earn rewards";

    // for experiments
    private const string DQ_RESET_NOTIF_OPTS_TITLE = "Daily Quests await!";
    private const string DQ_RESET_NOTIF_OPTS_SUB_TITLE = "Get awesome rewards by completing quests";

    protected override bool CheckRequirementsForNotif()
    {
        // The null test on QuestCenterController.instance guards the two calls after it through
        // short-circuit evaluation.
        return QuestCenterController.instance != null
            && QuestCenterController.instance.IsDailyQuestUnlocked()
            && QuestCenterController.instance.DailyQuestList.Count > 0;
    }

    public override string GetTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return DQ_RESET_NOTIF_OPTS_TITLE;
        }

        return DQ_RESET_NOTIF_TITLE;
    }

    public override string GetSubTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return DQ_RESET_NOTIF_OPTS_SUB_TITLE;
        }

        return DQ_RESET_NOTIF_SUB_TITLE;
    }

    public override int GetNotifId()
    {
        return (int)LocalNotifScheduler.LocalNotifIds.DqReset;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.dqReset;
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
        // The time comes from the assigned NotifTimeBoxType slot with 0 as the second argument.
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType, 0);
    }

    public override void Initialize()
    {
    }

    public override bool ScheduleDebugNotif()
    {
        // Debug scheduling always proceeds, needing no game or quest data.
        return true;
    }
}
