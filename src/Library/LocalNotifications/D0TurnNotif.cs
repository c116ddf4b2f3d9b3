/*
 * Local notification nudging the player to move in a bot game where it is their turn, for players
 * with 1 to 10 turns taken. Initialize picks and caches the game, and CheckRequirementsForNotif
 * calls it and fails when none fits. GetExtraData reads the game id from that game. When
 * NotificationsOptsV2 equals 1 it also adds the opponent's id, first name, last word, that word's
 * score and a bot picture.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;

namespace Library.LocalNotifications
{
    #region Event Notifications

    public class D0TurnNotif : BaseLocalNotif
    {
        private MultiPlayerGame selectedGame;
        private const string GAMEID_TEXT = "gameId";

        private const int D0_TURN_NOTIF_TURN_COUNT_MIN_CAP = 0;
        private const int D0_TURN_NOTIF_TURN_COUNT_MAX_CAP = 10;

        protected override bool CheckRequirementsForNotif()
        {
            if (Game.GameInstance == null)
            {
                return false;
            }

            // Zero turns fails through the equality with the minimum cap and more than 10 fails
            // through the maximum, so 1 to 10 pass.
            if (Game.GameInstance.TotalTurnCount > D0_TURN_NOTIF_TURN_COUNT_MAX_CAP || 
                Game.GameInstance.TotalTurnCount == D0_TURN_NOTIF_TURN_COUNT_MIN_CAP)
            {
                return false;
            }

            Initialize();

            if (selectedGame == null)
                return false;

            return true;
        }

        public override string GetTitleText()
        {
            return "Don’t be shy! Make a move!";
        }

        public override string GetSubTitleText()
        {
            return "Tap here to play your turn!";
        }

        public override int GetNotifId()
        {
            return -16;
        }

        public override LocalNotifType GetLocalNotifType()
        {
            return LocalNotifType.d0Turn;
        }

        public override LocalNotifChannelID GetChannelId()
        {
            return LocalNotifChannelID.WordBingoChannel4;
        }

        public override JObject GetExtraData()
        {
            JObject jsonObject = new JObject();

            jsonObject.Add("notifType", GetLocalNotifType().ToString()); // Always keep this at first
            jsonObject.Add(GAMEID_TEXT, selectedGame.GameId);

            if (Experiments.NotificationsOptsV2 == 1)
            {
                jsonObject.Add("refId", selectedGame.GetOpponentRefId());
                string opponentName = Util.GetFirstName(selectedGame.GetOpponentName());
                jsonObject.Add("name", opponentName);

                jsonObject.Add("wordPlayed", selectedGame.OpponentPlayer.LastPlayedMove.LastWordPlayed);
                // The score comes from the opponent's playerScores at the row of their last move.
                jsonObject.Add("wordScore", selectedGame.OpponentPlayer.playerScores[selectedGame.OpponentPlayer.LastPlayedMove.LastRowPlayed]);

                Stat botInfo = Stat.GetMultiBotInfo(selectedGame.GetOpponentRefId());
                // Stays empty when no bot info is found, so "botPic" is present in every V2
                // payload.
                string botPhotoBase64 = string.Empty;

                if (botInfo != null)
                {
                    botPhotoBase64 = botInfo.botImageBase64String;
                }

                jsonObject.Add("botPic", botPhotoBase64);
            }

            return jsonObject;
        }

        public override DateTime GetScheduleTime()
        {
            DateTime nowTime = DateTime.Now;

            nowTime = nowTime.AddSeconds(RuntimeWrapper.RetentionNotifsIntervals.secondNotifInterval);

            return nowTime;
        }

        public override void Initialize()
        {
            //Pick the first bot game where it is the player's move
            if (selectedGame == null)
            {
                // Once a game is cached it is kept and not reselected on later calls.
                var games = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();

                foreach (var game in games)
                {
                    if (game.Bot)
                    {
                        // With the V2 payload, bot games whose opponent has no last played word
                        // are skipped, because the payload needs that word and its score.
                        if (Experiments.NotificationsOptsV2 == 1 && (game.OpponentPlayer.LastPlayedMove == null || string.IsNullOrEmpty(game.OpponentPlayer.LastPlayedMove.LastWordPlayed)))
                        {
                            continue;
                        }
                        else
                        {
                            selectedGame = game;
                            break;
                        }
                    }
                }
            }
        }

        //This function is called from debug window. returning true will schedule this notification!
        public override bool ScheduleDebugNotif()
        {
            // Runs the same checks as normal scheduling.
            return CheckRequirementsForNotif();
        }
    }
    #endregion
}
