/*
 * Local notification sent when the player has taken between 11 and 25 turns in total, saying
 * rewards are a few moves away. It fires RetentionNotifsIntervals.secondNotifInterval seconds
 * after scheduling, needs no per-game data, and changes its wording when NotificationsOptsV2
 * equals 1.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;

namespace Library.LocalNotifications
{
    #region Event Notifications

    public class D0GetReward : BaseLocalNotif
    {
        private const int D0_GET_REWARD_NOTIF_TURN_COUNT_MIN_CAP = 11;
        private const int D0_GET_REWARD_NOTIF_TURN_COUNT_MAX_CAP = 25;

        protected override bool CheckRequirementsForNotif()
        {
            if (Game.GameInstance == null)
            {
                return false;
            }

            // Both caps are inclusive: 11 and 25 turns pass, while 10 or 26 fail.
            if (Game.GameInstance.TotalTurnCount < D0_GET_REWARD_NOTIF_TURN_COUNT_MIN_CAP ||
                Game.GameInstance.TotalTurnCount > D0_GET_REWARD_NOTIF_TURN_COUNT_MAX_CAP)
            {
                return false;
            }

            return true;
        }

        public override string GetTitleText()
        {
            if(Experiments.NotificationsOptsV2 == 1)
                return "Few moves away...🎁";

            return "Ka-ching! Keep your eyes on the prize!";
        }

        public override string GetSubTitleText()
        {
            if (Experiments.NotificationsOptsV2 == 1)
                return "Play a few more moves and earn exciting rewards";

            return "Just a few moves away to claim rewards!";
        }

        public override int GetNotifId()
        {
            return -17;
        }

        public override LocalNotifType GetLocalNotifType()
        {
            return LocalNotifType.d0GetReward;
        }

        public override LocalNotifChannelID GetChannelId()
        {
            return LocalNotifChannelID.WordBingoChannel4;
        }

        public override JObject GetExtraData()
        {
            JObject jsonObject = new JObject();

            jsonObject.Add("notifType", GetLocalNotifType().ToString()); // Always keep this at first

            //No extra context data required

            return jsonObject;
        }

        public override DateTime GetScheduleTime()
        {
            DateTime nowTime = DateTime.Now;

            // The interval is read as seconds; D0TurnNotif uses the same interval.
            nowTime = nowTime.AddSeconds(RuntimeWrapper.RetentionNotifsIntervals.secondNotifInterval);

            return nowTime;
        }

        public override void Initialize()
        {
            //Do nothing
        }

        //This function is called from debug window. returning true will schedule this notification!
        public override bool ScheduleDebugNotif()
        {
            return true;
        }
    }
    #endregion
}
