/*
 * Applies the same eligibility test as DLRPrevMileStoneNotif, but with its own texts, id, type and
 * channel. That test needs the feature active, NotificationsOptsV2 not 1, both events active and
 * the closest reward day at progress plus two. Its extra data holds only the notification type,
 * and Initialize does nothing.
 */
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;
using System;

public class DLRPreviousMilestoneLapserNotif : BaseLocalNotif
{
    private DailyBonusEvent dailyBonusEvent;
    private MonthlyMileStoneEvent monthlyMileStoneEvent;

    protected override bool CheckRequirementsForNotif()
    {
        if (DailyBonusEvent.IsFeatureExperimentOn() == false)
        {
            return false;
        }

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
        // Example: with a progress of 3, the test holds only for a closest reward day of 5.
        if (monthlyMileStoneEvent.GetClosestRewardDay() == monthlyEventHardStreakCount + 2)
        {
            return true;
        }

        return false;
    }

    public override string GetTitleText()
    {
        return "Now Showing: Daily FREE Coins!";
    }

    public override string GetSubTitleText()
    {
        return "Up Next: GIFT BOX!";
    }

    public override int GetNotifId()
    {
        return (int)LocalNotifScheduler.LocalNotifIds.DailyRewardsPreviousMilestoneLapser;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.dlrPreviousMilestoneLapser;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel4;
    }

    public override JObject GetExtraData()
    {
        var jsonData = new JObject();
        jsonData.Add("notifType", GetLocalNotifType().ToString());

        return jsonData;
    }

    public override DateTime GetScheduleTime()
    {
        // Scheduled at the NotifTimeBoxType slot with 0 passed as the second argument, like the
        // other slot-based notifications here.
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType, 0);
    }

    public override void Initialize()
    {
    }
}
