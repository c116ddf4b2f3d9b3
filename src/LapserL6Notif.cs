/*
 * Builds a lapsed-player notification on channel four whose ID and fire time come from the day
 * given at construction. Title and subtitle are chosen by the NotificationsOptsV2 experiment: 1
 * gives the variant copy, and anything else gives the default.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;

public class LapserL6Notif : BaseLocalNotif
{
    private int _lapsedDay = 0;

    public LapserL6Notif(int lapsedDay)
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
            return "Brain-time is game-time";
        }
        return "All work & no play?";
    }

    public override string GetSubTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return "Fire those neurons with a game of Word Bingo";
        }
        return "Take a quick break and play Word Bingo!";
    }

    public override int GetNotifId()
    {
        // Day 6 gives -101, so constructing with a different day yields a different ID.
        return -95 - _lapsedDay;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.lapserL6;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel4;
    }

    public override  JObject GetExtraData()
    {
        JObject data = new JObject();
        // The payload holds only the type name; the day itself is not sent.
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
        // Debug scheduling skips any requirement check and always reports success.
        return true;
    }
}
