/*
 * Builds a lapsed-player nudge on channel four for the day passed to the constructor. That day
 * sets both the ID and the day value sent to the shared time-slot scheduler. Title and subtitle
 * each read the NotificationsOptsV2 experiment separately, and each chooses the variant copy only
 * when the value equals 1.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class LapserL4Notif : BaseLocalNotif
{
    private int _lapsedDay = 0;

    public LapserL4Notif(int lapsedDay)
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
            return "It’s time for Word Bingo";
    }
        return "Hey you, it’s been a while… ";
    }

    public override string GetSubTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return "Drop by and enjoy a brain jam session";
        }
        return "Drop by, win some games, collect coins & learn new words!";
    }

    public override int GetNotifId()
    {
        // The ID depends only on the day, not on this class. A day of 4 gives -99, which is the
        // same result as any other class that computes -95 minus its day.
        return -95 - _lapsedDay;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.lapserL4;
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
        // This always succeeds, because the class has no requirements to check.
        return true;
    }
}
