/*
 * Warns about pending forfeits when more than one game awaits the player's move. The schedule is
 * measured from the oldest LastPlayed among those games, found by GetMinimumTimeStamp. _game, set
 * by Initialize to the first your-move game, feeds the variant subtitle and the extra data. It
 * shares the Forfeit1 id with ForfeitReminder1Notif, whose one-game condition cannot hold at the
 * same time as this one.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Collections.Generic;

public class ForfeitReminder2Notif : BaseLocalNotif
{
    private MultiPlayerGame _game;

    private const string FORFEIT_2_NOTIF_TEXT = "Last few hours before you forfeit %NO_OF_GAMES% of your games";
    private const string FORFEIT_2_NOTIF_TITLE = "Hurry Up!";
    private const string FORFEIT_2_NOTIF_SUBTITLE_NOTIF_OPTS_VAR = "%NAME% is waiting";

    protected override bool CheckRequirementsForNotif()
    {
        var gamesList = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();
        return gamesList.Count > 1;
    }

    public override string GetTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return FORFEIT_2_NOTIF_TITLE;
        }

        return "Word Bingo";
    }

    public override string GetSubTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return FORFEIT_2_NOTIF_SUBTITLE_NOTIF_OPTS_VAR.Replace("%NAME%", _game.GetOpponentName());
        }

        // The default subtitle shows the count from GetYourMoveListCount rather than an opponent
        // name.
        return FORFEIT_2_NOTIF_TEXT.Replace("%NO_OF_GAMES%", MultiplayerGameDataManager.instance.GetYourMoveListCount().ToString());
    }

    public override int GetNotifId()
    {
        return (int)LocalNotifScheduler.LocalNotifIds.Forfeit1;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.local;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel1;
    }

    public override JObject GetExtraData()
    {
        JObject jsonData = new JObject();
        jsonData.Add("notifType", LocalNotifType.local.ToString());
        // notifType is the generic local type, so the "notif" value forfeit2 is what names this
        // reminder in the extra data.
        jsonData.Add("notif", "forfeit2");
        jsonData.Add("gameId", _game.GameId);
        jsonData.Add("refId", _game.GetOpponentRefId());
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
        // Example: games last played at 1000 and 4000, with a current timestamp of 5000, give 4000
        // elapsed, taken from the older game.
        long lastTimeLong = PSUtil.GetCurrentTimestamp() - GetMinimumTimeStamp(MultiplayerGameDataManager.instance.GetYourMoveMpGamesList());
        long totalGameDurationTimeout = 60 * ( RuntimeWrapper.BotTimeOutInMinutes  - 24*60);
        diff = totalGameDurationTimeout - lastTimeLong;
        DateTime scheduleTime = DateTime.Now;
        scheduleTime = scheduleTime.AddSeconds(diff);
        return scheduleTime;
    }

    private long GetMinimumTimeStamp(List<MultiPlayerGame> games)
    {
        // Starts at long.MaxValue so the first game always replaces it; an empty list returns
        // long.MaxValue.
        long minimumTimeStamp = long.MaxValue;
        foreach (MultiPlayerGame game in games)
        {
            if (game.LastPlayed < minimumTimeStamp)
            {
                minimumTimeStamp = game.LastPlayed;
            }
        }
        return minimumTimeStamp;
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
        // Returns true only when more than one game awaits a move, after Initialize has picked
        // _game.
        Initialize();
        return CheckRequirementsForNotif();
    }
}
