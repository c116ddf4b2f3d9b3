/*
 * Sends a fixed comeback message to lapsed players. It has no eligibility test and no state, and
 * its extra data holds only the notification type.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class LapserL14Notif : BaseLocalNotif
{
    protected override bool CheckRequirementsForNotif()
    {
        return true;
    }

    public override string GetTitleText()
    {
        return "Hey you, it’s been a while… ";
    }

    public override string GetSubTitleText()
    {
        return "Drop by, win some games, collect coins & learn new words!";
    }

    public override int GetNotifId()
    {
        return (int) LocalNotifScheduler.LocalNotifIds.LapserL14;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.lapserL14;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel4;
    }

    public override JObject GetExtraData()
    {
        JObject jsonData = new JObject();
        jsonData.Add("notifType", GetLocalNotifType().ToString());

        return jsonData;
    }

    public override DateTime GetScheduleTime()
    {
        // Passes 14 as the second argument to GetScheduleTimeForTimeSlots, where every other
        // slot-based notification in these files passes 0.
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType, 14);
    }

    public override void Initialize()
    {
        // Nothing to prepare, since every value here is a constant.
        return;
    }
}
