/*
 * Local notification for the solo series that names the following day's bot in its title and
 * subtitle and carries that bot id in its extra data. The requirement check first runs Initialize
 * to set botId, then needs the series to be active and its unlock time reached. The text depends
 * on the NotificationsOptsV2 experiment: at 1 it uses the bot-name variants, otherwise the
 * day-name title and the subtitle with the player's name.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Utilities;

public class SoloSeriesResetNotif : BaseLocalNotif
{
    private const string DAILY_CHALLENGE_TEXT = "{DAY}'s Daily Showdown";
    private const string DAILY_CHALLENGE_TEXT_VAR = "Showdown: {BOTNAME}";
    private const string DAILY_CHALLENGE_SUBTEXT = "Hey {NAME} Beat {BOTNAME} to claim your Mystery Box";
    private const string DAILY_CHALLENGE_SUBTEXT_VAR = "Beat {BOTNAME} to claim today’s mystery box";

    private int botId;

    protected override bool CheckRequirementsForNotif()
    {
        Initialize();
        return SoloSeriesManager.instance.IsSoloSeriesActive()
               && SoloSeriesManager.instance.IsTimeConditionSatisfiedForSoloUnlock();
    }

    public override string GetTitleText()
    {
        string title;
        if (Experiments.NotificationsOptsV2 == 1)
        {
            title = DAILY_CHALLENGE_TEXT_VAR.Replace("{BOTNAME}",SoloSeriesManager.instance.GetSoloBotProfile(botId).Name);
        }
        else
        {
            // The day comes from the scheduled time, so a Monday slot gives "Monday's Daily
            // Showdown".
            title = DAILY_CHALLENGE_TEXT.Replace("{DAY}", GetScheduleTime().DayOfWeek.ToString());
        }
        return title;
    }

    public override string GetSubTitleText()
    {
        string subtitle;
        if (Experiments.NotificationsOptsV2 == 1)
        {
            subtitle = DAILY_CHALLENGE_SUBTEXT_VAR.Replace("{BOTNAME}",SoloSeriesManager.instance.GetSoloBotProfile(botId).Name);
        }
        else
        {
            subtitle = DAILY_CHALLENGE_SUBTEXT.Replace("{NAME}",Game.GameInstance.Name)
                .Replace("{BOTNAME}", SoloSeriesManager.instance.GetSoloBotProfile(botId).Name);
        }
        return subtitle;
    }

    public override int GetNotifId()
    {
        return -82;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.soloReset;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel2;
    }

    public override JObject GetExtraData()
    {
        JObject json = new JObject();
        json.Add("notifType",GetLocalNotifType().ToString());
        json.Add("soloBotId", botId.ToString());
        return json;
    }

    public override DateTime GetScheduleTime()
    {
        return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(this.NotifTimeBoxType);  
    }

    public override void Initialize()
    {
        botId = (int)SoloSeriesManager.instance.GetBotOfTheDay();
        // Steps to the following bot and wraps within 0 to 6: bot 2 becomes 3, bot 6 becomes 0.
        botId = (botId + 1) % 7;
    }

    public override bool ScheduleDebugNotif()
    {
        // Uses the current weekday as the bot id, 0 for Sunday through 6 for Saturday.
        botId = (int)DateTime.Now.DayOfWeek;
        return true;
    }
}
