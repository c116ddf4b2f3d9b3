/*
 * Local notification showing the tile rack from one of the player's multiplayer games, for players
 * with 1 to 5 games played. CheckRequirementsForNotif, Initialize or the debug hook picks the game
 * from MultiplayerGameDataManager and caches it in selectedGame. The subtitle and payload read the
 * rack and game id from that cached game, so one of those calls must have found a game first.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;

namespace Library.LocalNotifications
{
    #region Event Notifications

    public class D0ReminderNotif : BaseLocalNotif
    {
        private MultiPlayerGame selectedGame;

        private const int D0_REMINDER_NOTIF_GAMES_PLAYED_MIN_CAP = 1;
        private const int D0_REMINDER_NOTIF_GAMES_PLAYED_MAX_CAP = 5;

        private const string TILE_RACK_KEY = "tileRack";
        private const string GAMEID_TEXT = "gameId";


        protected override bool CheckRequirementsForNotif()
        {
            if (Game.GameInstance == null)
            {
                return false;
            }

            // Refreshes the cached game on every check, even when the games-played test then
            // fails.
            selectedGame = MultiplayerGameDataManager.instance.GetMpGameForD0ReminderAndLapserNotif();
            if (Game.GameInstance.TotalGamesPlayed >= D0_REMINDER_NOTIF_GAMES_PLAYED_MIN_CAP &&
                Game.GameInstance.TotalGamesPlayed <= D0_REMINDER_NOTIF_GAMES_PLAYED_MAX_CAP && selectedGame != null)
            {
                return true;
            }

            return false;
        }

        public override string GetTitleText()
        {
            
            return "Can you make a word with these Tiles?";
        }

        public override string GetSubTitleText()
        {
            // Shows the rack in upper case, while the payload keeps it as stored.
            return selectedGame.CurrentPlayer.Rack.ToUpper();
        }

        public override int GetNotifId()
        {
            return -12;
        }

        public override LocalNotifType GetLocalNotifType()
        {
            return LocalNotifType.d0Reminder;
        }

        public override LocalNotifChannelID GetChannelId()
        {
            return LocalNotifChannelID.WordBingoChannel4;
        }

        public override JObject GetExtraData()
        {
            JObject jsonObject = new JObject();

            jsonObject.Add("notifType", GetLocalNotifType().ToString()); // Always keep this at first
            jsonObject.Add(TILE_RACK_KEY, selectedGame.CurrentPlayer.Rack);
            jsonObject.Add(GAMEID_TEXT, selectedGame.GameId);

            return jsonObject;
        }

        public override DateTime GetScheduleTime()
        {
            DateTime nowTime = DateTime.Now;

            nowTime = nowTime.AddSeconds(RuntimeWrapper.RetentionNotifsIntervals.thirdNotifInterval);

            return nowTime;
        }

        public override void Initialize()
        {
            // Keeps a game picked earlier and fetches only when none is cached.
            if(selectedGame == null)
            {
                selectedGame = MultiplayerGameDataManager.instance.GetMpGameForD0ReminderAndLapserNotif();
            }
        }

        //This function is called from debug window. returning true will schedule this notification!
        public override bool ScheduleDebugNotif()
        {
            // Unlike Initialize, always refetches, and schedules only when a game is found.
            selectedGame = MultiplayerGameDataManager.instance.GetMpGameForD0ReminderAndLapserNotif();
            if (selectedGame != null)
                return true;

            return false;
        }
    }
    #endregion
}
