/*
 * Local notification at 7 PM on the day after install, for players with at most 5 games played.
 * Initialize fixes both the time and the variant. The variant is the non-returner message by
 * default, or the leaderboard-unlocked message when NotificationsOptsV2 is not 1, the scheduled
 * time falls on a leaderboard day and the leaderboard is unlocked. The title, subtitle, id and
 * payload all branch on that variant, so Initialize, which CheckRequirementsForNotif calls, must
 * run before them.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;

namespace Library.LocalNotifications
{
    #region Event Notifications

    public class D1RetentionNotif : BaseLocalNotif
    {
        private readonly string BEST_WORD = "best_word";
        private readonly string BEST_SCORE = "best_score";

        private LocalNotifType _type;
        private DateTime notifTime;

        private const int D1_RETENTION_NOTIF_SCHEDULE_DAY = 1;          //Notif should be sent day after
        private const int D1_RETENTION_NOTIF_SCHEDULE_HOUR = 19;        //Set to 7PM since installed.
        private const int D1_RETENTION_NOTIF_GAMES_PLAYED_MAX_CAP = 5;

            #region BaseLocalNotif
        protected override bool CheckRequirementsForNotif()
        {
            if (Game.GameInstance == null)
            {
                return false;
            }

            if (Game.GameInstance.TotalGamesPlayed > D1_RETENTION_NOTIF_GAMES_PLAYED_MAX_CAP)
            {
                return false;
            }

            // Under V2, a player with no turns taken is excluded.
            if (Experiments.NotificationsOptsV2 == 1)
            {
                if(Game.GameInstance.TotalTurnCount == 0)
                    return false;
            }

            Initialize();

            // Skips scheduling when 7 PM on the day after install has already passed.
            if (DateTime.Now > notifTime)
            {
                return false;
            }

            return true;
        }

        public override string GetTitleText()
        {
            if (_type == LocalNotifType.d1NonReturner)
                return "Come on, give me a break will you?";

            return "Yay! You’ve made it on our leaderboard!";
        }

        public override string GetSubTitleText()
        {
            if (_type == LocalNotifType.d1NonReturner)
                return "Take a chance on me!";

            return "Check to see where you & your friends are at!";
        }

        public override int GetNotifId()
        {
            if (_type == LocalNotifType.d1NonReturner)
                return -18;

            return -19;
        }

        public override LocalNotifType GetLocalNotifType()
        {
            return _type;
        }

        public override LocalNotifChannelID GetChannelId()
        {
            return LocalNotifChannelID.WordBingoChannel4;
        }

        public override JObject GetExtraData()
        {
            JObject jsonObject = new JObject();

            jsonObject.Add("notifType", GetLocalNotifType().ToString()); // Always keep this at first

            // The best word and score are added only for the non-returner variant and only when a
            // best score exists; the word is looked up by BestWordId.
            if (_type == LocalNotifType.d1NonReturner && Game.GameInstance.BestWordScore != 0)
            {
                string bestWord = WordListManager.GetWordForIndex(Game.GameInstance.BestWordId);
                string bestScore = Game.GameInstance.BestWordScore.ToString();
                jsonObject.Add(BEST_WORD, bestWord);
                jsonObject.Add(BEST_SCORE, bestScore);
            }

            return jsonObject;
        }

        public override DateTime GetScheduleTime()
        {
            return notifTime;
        }

        public override void Initialize()
        {
            bool isLbDay = false;
            _type = LocalNotifType.d1NonReturner;

            DateTime installTime = PSUtil.ConvertTimestampToDateTime(Game.GameInstance.Created);
            // Adds a day to the install time, drops to midnight with .Date, then adds 19 hours, so
            // an install at 10:30 gives 19:00 the next day.
            notifTime = installTime.AddDays(D1_RETENTION_NOTIF_SCHEDULE_DAY).Date;
            notifTime = notifTime.AddHours(D1_RETENTION_NOTIF_SCHEDULE_HOUR);

            // Under V2 the variant stays non-returner.
            if (Experiments.NotificationsOptsV2 == 1)
                return;

            if (LeaderBoardDataManager.Instance != null) {
                isLbDay = LeaderBoardDataManager.Instance.IsLeaderboardDay(PSUtil.ConvertToTimestamp(notifTime));
            }
            if (isLbDay && LeaderBoardDataManager.Instance != null && LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked()) {
                _type = LocalNotifType.d1LbUnlocked;
            }
        }

        //This function is called from debug window. returning true will schedule this notification!
        public override bool ScheduleDebugNotif()
        {
            // Forces the non-returner variant and schedules only when a best word score exists.
            _type = LocalNotifType.d1NonReturner;
            return Game.GameInstance.BestWordScore != 0;
        }
        #endregion
    }
    #endregion
}
