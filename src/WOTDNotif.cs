/*
 * WOTD local notification, offset by a number of lapsed days given to the constructor. It is
 * scheduled only when WOTD data exists for its target date, and the same offset also shifts its id
 * and its schedule slot.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class WOTDNotif : BaseLocalNotif
{

    private int lapsedDay = 0;
    private const string WOTD_TITLE = "Word Bingo" ; 
    
    public WOTDNotif(int lapsedDay)
    {
        this.lapsedDay = lapsedDay;
    }

    public WOTDNotif()
    {
        
    }

    protected override bool CheckRequirementsForNotif()
    {

        DateTime today = DateTime.Now;
        // The target is one day ahead plus the lapsed days: with lapsedDay 2 it checks three days
        // from now.
        today = today.AddDays(1+lapsedDay);
       
        string wotdString = WotdDataManager.instance.GetWOTDStringForADate(today);
        if (!string.IsNullOrEmpty(wotdString))
        {
            return true;
        }

        return false;
    }

    public override string GetTitleText()
    {
        return WOTD_TITLE;
    }

    public override string GetSubTitleText()
    {
        return String.Empty;
    }

    public override int GetNotifId()
    {
        // Each lapsed day gets its own id: 0 gives -47, 2 gives -49.
        return -47-lapsedDay;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.wotd;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        // The two next-day continuous slots use channel 3; every other slot uses channel 4.
        if (NotifTimeBoxType == NotifTimeBoxType.ContinuousSlot1NextDay || NotifTimeBoxType == NotifTimeBoxType.ContinuousSlot2NextDay)
        {
            return  LocalNotifChannelID.WordBingoChannel3;
        }

        return LocalNotifChannelID.WordBingoChannel4;
    }

    public override JObject GetExtraData()
    {
        JObject json = new JObject();
        json.Add("notifType","wotd");
        return json;
    }

    public override DateTime GetScheduleTime()
    {
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(this.NotifTimeBoxType, lapsedDay);
    }

    public override void Initialize()
    {
        //Nothing to do here
    }

    public override bool ScheduleDebugNotif()
    {
        return CheckRequirementsForNotif();
    }
}
