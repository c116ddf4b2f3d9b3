/*
 * Builds the game-over notification for a bot match held in _game, with the opponent's first name,
 * cut to 15 characters with an ellipsis, placed in the %NAME% slot of the text. The game id yields
 * the notification id through NotifIdGenerator. lastBotTurn picks how GetScheduleTime counts down:
 * from the game's Duration or from the bot timeout. ScheduleDebugNotif swaps in the first
 * your-move game.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Collections.Generic;

public class BotGameOverNotif : BaseLocalNotif
{
    private MultiPlayerGame _game;
    /// <summary>
    /// When true, the end time is measured against the game's own Duration instead of the runtime
    /// bot timeout.
    /// </summary>
    private bool lastBotTurn;

    private const string GAME_OVER_NOTIF_TEXT = "Your game just ended with %NAME%. Rematch now";

    //NotifReformat Updates
    private const string GAME_OVER_NOTIF_TEXT_VARIANT = "Your match with %NAME% has ended";
    private const string GAME_OVER_NOTIF_TITLE_VARIANT = "Match Over!";

    public BotGameOverNotif(MultiPlayerGame multiPlayerGame, bool lastBotTurn = false)
    {
        _game = multiPlayerGame;
        this.lastBotTurn = lastBotTurn;
    }

    protected override bool CheckRequirementsForNotif()
    {
        return true;
    }

    public override string GetTitleText()
    {
        if (Experiments.NotificationsOptsV2 == 1)
        {
            return GAME_OVER_NOTIF_TITLE_VARIANT;
        }

        return "Word Bingo";
    }

    public override string GetSubTitleText()
    {
        string subTitle;

        // Experiments.NotificationsOptsV2 equal to 1 selects the variant text; both branches fill
        // %NAME% the same way.
        if (Experiments.NotificationsOptsV2 == 1)
        {
            subTitle = GAME_OVER_NOTIF_TEXT_VARIANT.Replace("%NAME%",
            Util.GetStringWithEllipsisAfterLength(Util.GetFirstName(_game.GetOpponentName()), 15));
        }
        else
        {
            subTitle = GAME_OVER_NOTIF_TEXT.Replace("%NAME%",
            Util.GetStringWithEllipsisAfterLength(Util.GetFirstName(_game.GetOpponentName()), 15));
        }

        return subTitle;
    }

    public override int GetNotifId()
    {
        return NotifIdGenerator.Instance.GetNotifIDForGameID(_game.GameId, NotifIdGenerator.MpGameNotifType.GameOver);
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
        jsonData.Add("notif", "gameOver");
        jsonData.Add("gameId", _game.GameId);
        Stat botImageStat = Stat.GetMultiBotInfo(_game.GetOpponentRefId());
        string botImage = String.Empty;
        if (botImageStat != null)
        {
            botImage = botImageStat.botImageBase64String;
        }
        jsonData.Add("botPic", botImage);
        return jsonData;
    }

    public override DateTime GetScheduleTime()
    {
        long diff = 0;
        // Elapsed time since the last play, treated as seconds because the result goes to
        // AddSeconds.
        long lastTimeLong = PSUtil.GetCurrentTimestamp() - _game.LastPlayed;
        if (lastBotTurn)
        {
            // Example: a Duration of 600 with 200 elapsed leaves 400, so the notification lands
            // 400 seconds from now; an elapsed time past Duration gives a time already behind now.
            diff = _game.Duration - lastTimeLong;
        }
        else
        {
            // Timeout in seconds is BotTimeOutInMinutes scaled by Constants.SECONDS_IN_A_MINUTE;
            // the elapsed time is then subtracted from it.
            long totalGameDurationTimeout = Constants.SECONDS_IN_A_MINUTE * RuntimeWrapper.BotTimeOutInMinutes;
            diff = totalGameDurationTimeout - lastTimeLong;
        }

        DateTime scheduleTime = DateTime.Now;
        scheduleTime = scheduleTime.AddSeconds(diff);
        return scheduleTime;
    }

    public override void Initialize()
    {

    }

    public override bool ScheduleDebugNotif()
    {
        List<MultiPlayerGame> gamesList = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();
        if (gamesList.Count == 0)
        {
            return false;
        }
        _game = gamesList[0];
        return true;
    }
}
