/*
 * Builds the lapsed-player notification for a day chosen at construction. The day drives both the
 * ID (-95 minus the day) and the day value handed to the shared time-slot scheduler. The copy
 * switches on the NotificationsOptsV2 experiment, and a value of 1 selects the variant text.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;

public class LapserL7Notif : BaseLocalNotif
{
    private int _lapsedDay = 0;

    public LapserL7Notif(int lapsedDay)
    {
        _lapsedDay = lapsedDay;
    }

    protected override bool CheckRequirementsForNotif()
    {
        return true;
    }

    public override string GetTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return "Are you game?";
        }
        // The default pair repeats LapserL21Notif's title and subtitle word for word; only the
        // variant copy differs.
        return "We miss you, you’re our favourite";
    }

    public override string GetSubTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return "Come in for a quick game of Word Bingo and have fun";
        }
        return "Come back to Word Bingo";
    }

    public override int GetNotifId()
    {
        // Day 7 gives -102.
        return -95 - _lapsedDay;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.lapserL7;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel4;
    }

    public override  JObject GetExtraData()
    {
        JObject data = new JObject();
        data.Add("notifType", GetLocalNotifType().ToString());
        return data;
    }

    public override DateTime GetScheduleTime()
    {
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType ,_lapsedDay);
    }

    public override void Initialize()
    {
    }

    public override bool ScheduleDebugNotif()
    {
        // This always succeeds, since the class has no requirements to check.
        return true;
    }
}
