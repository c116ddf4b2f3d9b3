/*
 * Builds the lapsed-player notification for the day given to the constructor, with no requirements
 * to check and nothing to initialise. The NotificationsOptsV2 experiment picks the copy: 1 selects
 * the variant title and subtitle, and every other value selects the default pair.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class LapserL5Notif : BaseLocalNotif
{
    private int _lapsedDay = 0;

    public LapserL5Notif(int lapsedDay)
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
            return "Lots of players are online!";
        }
        return "We admit it! It's TRUE!";
    }

    public override string GetSubTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return "Come and play with others. Don’t miss out!";
        }
        return "The game is empty without YOU! ";
    }

    public override int GetNotifId()
    {
        // Day 5 gives -100; within this class, each day value maps to its own ID.
        return -95 - _lapsedDay;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.lapserL5;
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
        // The stored day and the base class's time-box slot are the only inputs this class
        // supplies to the shared scheduler.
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
