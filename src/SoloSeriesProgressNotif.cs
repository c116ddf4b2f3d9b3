/*
 * Builds a nudge to finish the solo-series challenge in progress, naming the bot of the day.
 * CheckRequirementsForNotif first runs Initialize to store that bot, then allows the notification
 * only while the series is active, a game is in progress and the series is incomplete. Title,
 * subtitle and payload all read the stored bot, so the check or Initialize must come first;
 * otherwise botId is still 0.
 */
using Newtonsoft.Json.Linq;
using System;
using Library.LocalNotifications;

public class SoloSeriesProgressNotif : BaseLocalNotif
{
    private int botId;
    private const string HEADING = "{BOT} is waiting for you!";
    private const string SUBHEADING = "You're on track! Complete the challenge to unlock your mystery box";

    private const string TITLE_NOTIF_OPTS_VAR = "{BOT} is waiting";
    private const string SUBTITLE_NOTIF_OPTS_VAR = "Only {LEVEL} more levels to beat {BOT}. Let’s go!";


    protected override bool CheckRequirementsForNotif()
    {
        Initialize();
        return SoloSeriesManager.instance.IsSoloSeriesActive() && SoloSeriesManager.instance.IsSoloSeriesGameInProgress() && !SoloSeriesManager.instance.IsSoloSeriesComplete();
    }

    public override string GetTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return TITLE_NOTIF_OPTS_VAR.Replace("{BOT}", SoloSeriesManager.instance.GetSoloBotProfile(botId).Name);
        }
        return HEADING.Replace("{BOT}", SoloSeriesManager.instance.GetSoloBotProfile(botId).Name);
    }

    public override string GetSubTitleText()
    {
        int noOfGames = SoloSeriesManager.instance.GetNoOfGamesToPlay();
        int levelCompleted = SoloSeriesManager.instance.GetActiveGameLevel();
        // The active level counts as still to play. For example, 5 games with level 3 active gives
        // 5 - 3 + 1 = 3.
        int gamesLeft = noOfGames - levelCompleted + 1;

        string description;

        if (Experiments.NotificationsOptsV2 == 1)
        {

            // Only the variant subtitle shows the count and the bot name; the default text is
            // fixed.
            description = SUBTITLE_NOTIF_OPTS_VAR.Replace("{LEVEL}",gamesLeft.ToString()).Replace("{BOT}", SoloSeriesManager.instance.GetSoloBotProfile(botId).Name);
        }
        else
        {
            description = SUBHEADING;
        }

        return description;
    }


    public override int GetNotifId()
    {
        return -83;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.soloProgress;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel2;
    }

    public override JObject GetExtraData()
    {
        JObject data = new JObject();
        data.Add("notifType", GetLocalNotifType().ToString());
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
    }

    public override bool ScheduleDebugNotif()
    {
        // Debug scheduling uses today's weekday number as the bot id instead of the bot of the
        // day, and runs no check.
        botId = (int)DateTime.Now.DayOfWeek;
        return true;
    }
}
