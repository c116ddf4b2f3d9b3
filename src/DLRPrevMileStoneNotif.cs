/*
 * Reminds the player about a coming milestone. It needs the daily-bonus and monthly-milestone
 * events both active, and the next reward day two steps ahead of current progress.
 * CheckRequirementsForNotif caches both events in fields. Initialize fetches them again and
 * records the daily bonus progress, which GetExtraData then sends as a string.
 */
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;
using System;

public class DLRPrevMileStoneNotif : BaseLocalNotif
{
    private const string DLR_HARD_STREAK = "dlrHardStreak";
    /// <summary>
    /// -1 marks that Initialize found no daily bonus event; GetExtraData then omits the
    /// dlrHardStreak key.
    /// </summary>
    private int dlrHardStreak = -1;

    private DailyBonusEvent dailyBonusEvent;
    private MonthlyMileStoneEvent monthlyMileStoneEvent;

    protected override bool CheckRequirementsForNotif()
    {
        if (DailyBonusEvent.IsFeatureExperimentOn() == false)
        {
            return false;
        }

        // The notification is never eligible while Experiments.NotificationsOptsV2 is 1.
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return false;
        }

        monthlyMileStoneEvent = (MonthlyMileStoneEvent)EventsManager.Instance.GetActiveEvent("MonthlyMileStoneEvent");
        dailyBonusEvent = (DailyBonusEvent)EventsManager.Instance.GetActiveEvent("DailyBonusEvent");

        if (dailyBonusEvent == null || monthlyMileStoneEvent == null)
        {
            return false;
        }

        int monthlyEventHardStreakCount = monthlyMileStoneEvent.GetCurrentProgress();
        // Example: a progress of 5 passes only when GetClosestRewardDay returns 7; a reward day of
        // 6 or 8 returns false.
        if (monthlyMileStoneEvent.GetClosestRewardDay() == monthlyEventHardStreakCount + 2)
        {
            return true;
        }

        return false;
    }

    public override string GetTitleText()
    {
        return "Don't miss out on the upcoming EPIC Gift Box!";
    }

    public override string GetSubTitleText()
    {
        return "Save your Daily Reward Streak";
    }

    public override int GetNotifId()
    {
        return (int)LocalNotifScheduler.LocalNotifIds.DailyRewardsPreviousMilestone;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.dlrPreviousMilestone;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel3;
    }

    public override JObject GetExtraData()
    {
        JObject jsonData = new JObject();
        jsonData.Add("notifType", GetLocalNotifType().ToString());

        if (dlrHardStreak != -1)
        {
            jsonData.Add(DLR_HARD_STREAK, dlrHardStreak.ToString());
        }

        return jsonData;
    }

    public override DateTime GetScheduleTime()
    {
        // The time comes from the slot assigned in NotifTimeBoxType, with 0 as the second
        // argument.
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType, 0);
    }

    public override void Initialize()
    {
        monthlyMileStoneEvent = (MonthlyMileStoneEvent)EventsManager.Instance.GetActiveEvent("MonthlyMileStoneEvent");
        dailyBonusEvent = (DailyBonusEvent)EventsManager.Instance.GetActiveEvent("DailyBonusEvent");

        if (dailyBonusEvent != null)
        {
            dlrHardStreak = dailyBonusEvent.GetCurrentProgress();
        }
    }
}
