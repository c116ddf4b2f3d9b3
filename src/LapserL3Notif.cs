/*
 * Builds a lapsed-player notification whose ID and fire time both follow the day value given to
 * the constructor. Its texts switch on the NotificationsOptsV2 experiment: a value of 1 picks the
 * variant copy, and any other value picks the default. It has no requirements, and its debug
 * scheduling always succeeds.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class LapserL3Notif : BaseLocalNotif
{
    private int _lapsedDay = 0;

    public LapserL3Notif(int lapsedDay)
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
            return "Help us find this person!";
        }
        return "Players are online!";
    }

    public override string GetSubTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            // The variant subtitle puts the player's name on its own first line. The name is read
            // from Game.GameInstance when the text is built, not when the object is constructed.
            return "{NAME}\nmissing for 3 days from Word Bingo".Replace("{NAME}", Game.GameInstance.Name);
        }
        return "Don’t miss out on all the fun!";
    }

    public override int GetNotifId()
    {
        // Subtracting the day keeps IDs apart across days: day 3 gives -98 and day 5 gives -100.
        return -95 - _lapsedDay;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.lapserL3;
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
        // The stored day and the base class's time-box slot are the only inputs this class passes
        // to the shared scheduler.
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType ,_lapsedDay);
    }

    public override void Initialize()
    {
    }
        
    public override bool ScheduleDebugNotif()
    {
        return true;
    }
}
