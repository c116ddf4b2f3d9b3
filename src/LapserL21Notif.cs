/*
 * Builds a fixed-text notification for lapsed players on channel four. It has no requirements and
 * no state. Its fire time comes entirely from the shared time-slot scheduler, called with the
 * value 21 and the current time-box slot.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;

public class LapserL21Notif : BaseLocalNotif
{
    protected override bool CheckRequirementsForNotif()
    {
        return true;
    }

    public override string GetTitleText()
    {
        return "We miss you, you’re our favourite";
    }

    public override string GetSubTitleText()
    {
        return "Come back to Word Bingo";
    }

    public override int GetNotifId()
    {
        return -42;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.lapserL21;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel4;
    }

    public override  JObject GetExtraData()
    {
        JObject data = new JObject();
        // Only the type name goes into the payload, so the extra data is the same on every
        // scheduling.
        data.Add("notifType", GetLocalNotifType().ToString());
        return data;
    }

    public override DateTime GetScheduleTime()
    {
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType, 21);
    }

    public override void Initialize()
    {
    }
}
