/*
 * Warns the player about a pending forfeit when exactly one game awaits their move. Initialize
 * stores the first your-move game in _game. The subtitle, extra data and schedule all read _game,
 * so Initialize has to run before them. ScheduleDebugNotif runs Initialize and then the same
 * one-game test.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ForfeitReminder1Notif : BaseLocalNotif
{
    private MultiPlayerGame _game;

    private const string FORFEIT_1_NOTIF_TEXT = "%NAME% is waiting...Make your move";
    private const string FORFEIT_1_NOTIF_TITLE = "Hurry Up!";
    private const string FORFEIT_1_NOTIF_SUBTITLE_NOTIF_OPTS_VAR = "%NAME% is waiting";

    protected override bool CheckRequirementsForNotif()
    {
        // Exactly one game is required; more than one is the case ForfeitReminder2Notif tests for.
        var gamesList = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();
        return gamesList.Count == 1;
    }

    public override string GetTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return FORFEIT_1_NOTIF_TITLE;
        }

        return "Word Bingo";
    }

    public override string GetSubTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            // The variant shows the full opponent name; the default shows the first name cut to 15
            // characters with an ellipsis.
            return FORFEIT_1_NOTIF_SUBTITLE_NOTIF_OPTS_VAR.Replace("%NAME%", _game.GetOpponentName());
        }

        return FORFEIT_1_NOTIF_TEXT.Replace("%NAME%",
            Util.GetStringWithEllipsisAfterLength(Util.GetFirstName(_game.GetOpponentName()), 15));
    }

    public override int GetNotifId()
    {
        return (int)LocalNotifScheduler.LocalNotifIds.Forfeit1;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.forfeit1;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel1;
    }

    public override JObject GetExtraData()
    {
        JObject jsonData = new JObject();
        jsonData.Add("notifType", "forfeit1");
        jsonData.Add("notif", "forfeit1");
        jsonData.Add("gameId", _game.GameId);
        jsonData.Add("refId", _game.GetOpponentRefId());
        // botPic is added only for bot games, with the picture taken from Stat.GetMultiBotInfo.
        if (_game.Bot)
        {
            Stat botStat = Stat.GetMultiBotInfo(_game.GetOpponentRefId());
            jsonData.Add("botPic", botStat.botImageBase64String);
        }
        return jsonData;
    }

    public override DateTime GetScheduleTime()
    {
        long diff = 0;
        long lastTimeLong = PSUtil.GetCurrentTimestamp() - _game.LastPlayed;
        // Example: a BotTimeOutInMinutes of 2880 gives 60 * 1440 = 86400 seconds. With 3600
        // seconds since LastPlayed, diff is 82800 and the reminder lands 23 hours from now, 24*60
        // minutes before the timeout.
        long totalGameDurationTimeout = 60 * (RuntimeWrapper.BotTimeOutInMinutes - 24*60);
        diff = totalGameDurationTimeout - lastTimeLong;
        DateTime scheduleTime = DateTime.Now;
        scheduleTime = scheduleTime.AddSeconds(diff);
        return scheduleTime;
    }

    public override void Initialize()
    {
        var gamesList = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();
        if (gamesList.Count > 0)
        {
            _game = gamesList[0];
        }
    }

    public override bool ScheduleDebugNotif()
    {
        Initialize();
        return CheckRequirementsForNotif();
    }
}
