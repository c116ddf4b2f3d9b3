/*
 * Builds the notification for a bot opponent's move in _game, keyed by a per-game id from
 * NotifIdGenerator. GetExtraData carries the selected word and its score when a move is set. It
 * always carries the game id, opponent ref id, first name and bot picture under the GamePlayNotifs
 * keys. _scheduleInstant decides whether the full Duration or only its remainder is waited.
 */
using System;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class BotTurnNotif : BaseLocalNotif
{
    private MultiPlayerGame _game;
    /// <summary>
    /// True, the default, waits the whole Duration from now; false subtracts the time already spent
    /// since LastPlayed.
    /// </summary>
    private bool _scheduleInstant;

    private const string TURN_NOTIF_TEXT = "Your move with %NAME%";

    public BotTurnNotif(MultiPlayerGame multiPlayerGame, bool scheduleInstant = true)
    {
        _game = multiPlayerGame;
        _scheduleInstant = scheduleInstant;
    }

    protected override bool CheckRequirementsForNotif()
    {
        return true;
    }

    public override string GetTitleText()
    {
        return "Word Bingo";
    }

    public override string GetSubTitleText()
    {
        return TURN_NOTIF_TEXT.Replace("%NAME%", Util.GetFirstName(_game.GetOpponentName()));
    }

    public override int GetNotifId()
    {
        return NotifIdGenerator.Instance.GetNotifIDForGameID(_game.GameId, NotifIdGenerator.MpGameNotifType.Move);
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.laggingTurnBotNotif;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel1;
    }

    public override JObject GetExtraData()
    {
        JObject jsonData = new JObject();
        // Without a SelectedMove, the notifType, word and score keys are all left out rather than
        // written empty.
        if (_game.SelectedMove != null)
        {
            jsonData.Add("notifType", GetLocalNotifType().ToString());
            jsonData.Add(GamePlayNotifs.WORD_PLAYED_KEY, _game.SelectedMove.WordSelected);
            jsonData.Add(GamePlayNotifs.WORD_SCORE_KEY, _game.SelectedMove.CalculatedScore.ToString());
        }
        jsonData.Add(GamePlayNotifs.GAMEID_TEXT, _game.GameId);
        jsonData.Add(GamePlayNotifs.REFID_KEY, _game.GetOpponentRefId());
        var name = Util.GetFirstName(_game.GetOpponentName());
        jsonData.Add(GamePlayNotifs.NAME_KEY, name);
        Stat botImageStat = Stat.GetMultiBotInfo(_game.GetOpponentRefId());
        string botImage = String.Empty;
        if (botImageStat != null)
        {
            botImage = botImageStat.botImageBase64String;
        }
        jsonData.Add(GamePlayNotifs.BOT_PIC_KEY, botImage);
        return jsonData;
    }

    public override DateTime GetScheduleTime()
    {
        DateTime scheduleTime = DateTime.Now;
        if (_scheduleInstant)
        {
            //computer turn, NO need for calculations
            scheduleTime = scheduleTime.AddSeconds(_game.Duration);
        }
        else
        {
            //lagging behind, Need to calculate duration
            var lastTimeLong = PSUtil.GetCurrentTimestamp() - _game.LastPlayed;
            // With a Duration of 30 and 10 seconds since LastPlayed, diff is 20 and the
            // notification lands 20 seconds from now; a negative diff yields a time before now.
            var diff = _game.Duration - lastTimeLong;
            scheduleTime = scheduleTime.AddSeconds(diff);
        }

        return scheduleTime;
    }

    public override void Initialize()
    {

    }
}
