/*
 * Builds a reminder that a solo-series challenge is about to expire, naming the bot to beat.
 * CheckRequirementsForNotif runs Initialize first, so the bot is chosen even when the check then
 * fails. The notification is allowed only while the series is active, its time condition holds and
 * it is not complete. The time-box slot picks the ID and the fire time, and decides whether the
 * bot is today's or the next one.
 */
using Newtonsoft.Json.Linq;
using System;
using Library.LocalNotifications;

public class SoloSeriesEndReminderNotif : BaseLocalNotif
{
    private int botId;
    private const string HEADING = "{DAY}'s Showdown ending soon";
    private const string SUBHEADING = "Beat {BOTNAME} before the challenge expires";

    private const string TITLE_NOTIF_OPTS_VAR = "Showdown ending soon!";   
    private const string SUBTITLE_NOTIF_OPTS_VAR = "Beat {BOTNAME} before the time runs out";



    protected override bool CheckRequirementsForNotif()
    {
        Initialize();
        return SoloSeriesManager.instance.IsSoloSeriesActive() && SoloSeriesManager.instance.IsTimeConditionSatisfiedForSoloUnlock() && !SoloSeriesManager.instance.IsSoloSeriesComplete();
    }

    public override string GetTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return TITLE_NOTIF_OPTS_VAR;
        }

        // The default title names the weekday of the fire time, as in "Monday's Showdown ending
        // soon", so the scheduler is called again each time the title is built.
        return HEADING.Replace("{DAY}", GetScheduleTime().DayOfWeek.ToString());
    }

    public override string GetSubTitleText()
    {
        string description;
        if (Experiments.NotificationsOptsV2 == 1)
        {
            description = SUBTITLE_NOTIF_OPTS_VAR.Replace("{BOTNAME}",
                SoloSeriesManager.instance.GetSoloBotProfile(botId)
                    .Name);
        }
        else
        {
            description = SUBHEADING.Replace("{BOTNAME}",
                SoloSeriesManager.instance.GetSoloBotProfile(botId)
                    .Name);
        }

        return description;
    }
    

    public override int GetNotifId()
    {
        if(NotifTimeBoxType == NotifTimeBoxType.ContinuousSlot3Today)
        {
            return -86;
        }
        return -87;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.soloEndReminder;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel2;
    }

    public override JObject GetExtraData()
    {
        JObject data = new JObject();
        data.Add("notifType", GetLocalNotifType().ToString());
        // The bot id is sent as a string, not a number.
        data.Add("soloBotId", botId.ToString());
        return data;
    }

    public override DateTime GetScheduleTime()
    {
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType);
    }

    public override void Initialize()
    {
        botId = (int)SoloSeriesManager.instance.GetBotOfTheDay();
        if (NotifTimeBoxType != NotifTimeBoxType.ContinuousSlot3Today)
        {
            // Other slots take the following bot, wrapping within 0 to 6: bot 6 becomes 0, and bot
            // 2 becomes 3.
            botId = (botId + 1) % 7;
        }
    }

    public override bool ScheduleDebugNotif()
    {
        // Debug scheduling uses today's weekday number (Sunday 0 to Saturday 6) as the bot and
        // skips the requirement check.
        botId = (int)DateTime.Now.DayOfWeek;
        return true;
    }
}
