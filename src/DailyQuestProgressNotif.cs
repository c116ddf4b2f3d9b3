/*
 * Tells the player how many daily quests are left, once some progress exists and not every quest
 * is completed or claimed. Initialize reads the day's total and completed counts into fields that
 * GetTitleText subtracts, so Initialize must run before the title is built. The experiment flag
 * only swaps wording; the count is inserted into either title the same way.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class DailyQuestProgressNotif : BaseLocalNotif
{
    private const string DQ_PROGRESS_TITLE = "You're {INCOMPLETE} quests away";
    private const string DQ_PROGRESS_SUB_TITLE = "Complete quests to earn rewards";

    /// <summary>
    /// Placeholder replaced in both title formats.
    /// </summary>
    private const string INCOMPLETE = "{INCOMPLETE}";

    private const string DQ_PROGRESS_NOTIF_OPTS_TITLE = "Only {INCOMPLETE} quests to go!";
    private const string DQ_PROGRESS_NOTIF_OPTS_SUBTITLE = "Complete today’s quests to earn amazing rewards";

    protected override bool CheckRequirementsForNotif()
    {
        // GetDailyQuestTotalCurrentProgress above 0 keeps this from firing before any quest
        // progress, and the last term stops it once everything is done.
        return QuestCenterController.instance != null
            && QuestCenterController.instance.IsDailyQuestUnlocked()
            && QuestCenterController.instance.DailyQuestList.Count > 0
            && QuestCenterController.instance.GetDailyQuestTotalCurrentProgress() > 0
            && !QuestCenterController.instance.AreAllDailyQuestsForTodayCompletedOrClaimed();
    }

    public override string GetTitleText()
    {
        // Example: 5 total and 3 completed give "2". If Initialize never ran, both fields are -1
        // and the text shows 0.
        var incompleteDQ = (totalDailyQuests - completedDailyQuests).ToString();

        if (Experiments.NotificationsOptsV2 == 1)
        {
            return DQ_PROGRESS_NOTIF_OPTS_TITLE.Replace(INCOMPLETE, incompleteDQ);
        }

        return DQ_PROGRESS_TITLE.Replace(INCOMPLETE, incompleteDQ);
    }

    public override string GetSubTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return DQ_PROGRESS_NOTIF_OPTS_SUBTITLE;
        }

        return DQ_PROGRESS_SUB_TITLE;
    }

    public override int GetNotifId()
    {
        return (int)LocalNotifScheduler.LocalNotifIds.DqProgress;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.dqProgress;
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
        totalDailyQuests = QuestCenterController.instance.GetTotalDailyQuestsToday();
        completedDailyQuests = QuestCenterController.instance.GetTotalDailyQuestsCompletedToday();
    }

    public override bool ScheduleDebugNotif()
    {
        return true;
    }

    /// <summary>
    /// These stay -1 until Initialize fills them from QuestCenterController.
    /// </summary>
    private int totalDailyQuests = -1;
    private int completedDailyQuests = -1;
}
