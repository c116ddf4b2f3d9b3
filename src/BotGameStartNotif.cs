/*
 * Describes one local notification for a placeholder bot game. The title is the opponent's name,
 * the id and delay come from the notification's index within its batch, and extra data carries the
 * game and bot details. HandleNotifClick runs on tap: it opens an unaccepted bot-started game with
 * the tapped game id, or falls back to the home screen.
 */
using Library;
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

public class BotGameStartNotif : BaseLocalNotif
{
    private MultiPlayerGame _botStartGame;
    private int _notifIndex;

    private const string SUBTITLE_TEXT = "Challenged you to play";

    /// <summary>
    /// notifIndex is the position in the scheduling batch and drives both GetNotifId and
    /// GetScheduleTime.
    /// </summary>
    public BotGameStartNotif(MultiPlayerGame botStartGame, int notifIndex)
    {
        _botStartGame = botStartGame;
        _notifIndex = notifIndex;
    }

    protected override bool CheckRequirementsForNotif()
    {
        return true;
    }

    /// <summary>
    /// Leaves _botStartGame null; HandleNotifClick reads only notifData and never touches it.
    /// </summary>
    public BotGameStartNotif() : base()
    {
    }

    public override string GetTitleText()
    {
        return _botStartGame.GetOpponentName();
    }

    public override string GetSubTitleText()
    {
        return SUBTITLE_TEXT;
    }

    public override int GetNotifId()
    {
        // Index 0 gives -1000 and index 3 gives -1003, so each index in a batch gets its own id.
        return -1000 - _notifIndex;
    }

    public override LocalNotifType GetLocalNotifType()
    {
        return LocalNotifType.botGameStart;
    }

    public override LocalNotifChannelID GetChannelId()
    {
        return LocalNotifChannelID.WordBingoChannel1;
    }

    public override JObject GetExtraData()
    {
        JObject extraData = new JObject();
        extraData.Add("refId", _botStartGame.GetOpponentRefId());
        extraData.Add("name", _botStartGame.GetOpponentName());
        extraData.Add("gameId", _botStartGame.GameId);
        extraData.Add("notifType", GetLocalNotifType().ToString());

        // When no bot stat is found for the opponent ref id, botPic is sent as an empty string.
        Stat stat = Stat.GetMultiBotInfo(_botStartGame.GetOpponentRefId());
        string botPicBase64 = string.Empty;
        if (stat != null)
            botPicBase64 = stat.botImageBase64String;

        extraData.Add("botPic", botPicBase64);
        return extraData;
    }

    public override DateTime GetScheduleTime()
    {
        // Recomputed from DateTime.Now on each call, so two calls return slightly different times.
        DateTime dateTime = DateTime.Now;
        if (_notifIndex == 0)
        {
            //some minimum for the first lapser
            dateTime = dateTime.AddHours(3);
        }
        else
        {
            // Index 1 is due one day from now, index 2 two days from now, and so on.
            dateTime = dateTime.AddDays(_notifIndex);
        }

        return dateTime;
    }

    public override void HandleNotifClick(JObject notifData)
    {
        try
        {
            string gameId = string.Empty;
            if (notifData.ContainsKey("gameId"))
            {
                gameId = notifData.GetValue("gameId").ToString();
            }

            // A missing or empty gameId, or NotifGameAccept set to 0, goes straight to the home
            // screen.
            if(string.IsNullOrEmpty(gameId) || RuntimeWrapper.NotifGameAccept.value == 0)
            {
                UIController.instance.ShowHomeScreen();
                return;
            }

            var nogidBotStartMpgames = MultiplayerGameDataManager.instance.GetNogidBotStartedMpgamesFromYourMoveList(gameId);
            MultiPlayerGame mPGameToOpen = null;

            // Takes the first game with this id whose current player has not yet accepted it.
            foreach (var game in nogidBotStartMpgames)
            {
                if (game.CurrentPlayer.AcceptedGame == false)
                {
                    mPGameToOpen = game;
                    break;
                }
            }

            

            // A game whose current player has timed out is not opened; the home screen is shown
            // instead.
            if(mPGameToOpen != null && !mPGameToOpen.CurrentPlayer.CheckForTimeouts())
            {
                mPGameToOpen.SetCurrentGameAsAccepted(true);
                Track.TrackCounter("game", mPGameToOpen.GetGameIdForTracking(), "auto_accept", mPGameToOpen.GetOpponentRefId());
                GameEvents.RaiseOnMultiplayerGameClicked(mPGameToOpen);
            }
            else
            {
                UIController.instance.ShowHomeScreen();
            }
        }
        catch (Exception err)
        {
            UIController.instance.ShowHomeScreen();
            PSGameUtil.LogException("LocalNotifs", "HandleNotifClick", "Exception in BotGameStartNotif", err);
        }
    }

    public override string GetAndroidClassName()
    {
        return NotificationConstants.GAME_START_NOTIF;
    }

    public override string GetUnityClassName()
    {
        // Yields the runtime type's name, so a subclass reports its own name.
        return "" + GetType();
    }
}
