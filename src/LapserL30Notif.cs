/*
 * Builds a fixed-text notification for long-lapsed players on channel four. Nothing is checked or
 * stored. The fire time is taken from the shared time-slot scheduler, called with the value 30 and
 * the current time-box slot.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;

public class LapserL30Notif : BaseLocalNotif
{
    protected override bool CheckRequirementsForNotif()
    {
        return true;
    }

    public override string GetTitleText()
    {
        return "We haven't seen you in 30 days!";
    }

    public override string GetSubTitleText()
    {
        return "(Not that we're counting)...how about a game?";
    }

    public override int GetNotifId()
    {
        return -25;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.lapserL30;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel4;
    }

    public override  JObject GetExtraData()
    {
        JObject data = new JObject();
        // The payload holds just the type name, so every scheduling of this notification carries
        // identical extra data.
        data.Add("notifType", GetLocalNotifType().ToString());
        return data;
    }

    public override DateTime GetScheduleTime()
    {
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType, 30);
    }

    public override void Initialize()
    {
    }
}
