/*
 * Local notification inviting a new player to a first game, scheduled
 * RetentionNotifsIntervals.firstNotifInterval seconds ahead. It applies only while
 * NotificationsOptsV2 is not 1 and the FTUE step "FTUE_Action_Sequence_2" is unplayed. Its payload
 * carries just the notification type.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;

namespace Library.LocalNotifications
{
    #region Event Notifications

    public class GameStartV1Notif : BaseLocalNotif
    {
        protected override bool CheckRequirementsForNotif()
        {
            if (Game.GameInstance == null)
            {
                return false;
            }

            if(Experiments.NotificationsOptsV2 == 1)
            {
                return false;
            }

            //This notif should be scheduled as long as the user has not completed first game
            if (FTUEManager.Instance != null && FTUEManager.Instance.isFTUEPlayed("FTUE_Action_Sequence_2") == false)
            {
                return true;
            }

            // Also reached when FTUEManager.Instance is null, so with no FTUE manager there is no
            // notification.
            return false;
        }

        public override string GetTitleText()
        {
            return "There’s a new Challenger in your town!";
        }

        public override string GetSubTitleText()
        {
            return "How about a quick game?";
        }

        public override int GetNotifId()
        {
            return -13;
        }

        public override LocalNotifType GetLocalNotifType()
        {
            return LocalNotifType.gameStartV1;
        }

        public override LocalNotifChannelID GetChannelId()
        {
            return LocalNotifChannelID.WordBingoChannel4;
        }

        public override JObject GetExtraData()
        {
            JObject jsonObject = new JObject();

            jsonObject.Add("notifType", GetLocalNotifType().ToString()); // Always keep this at first

            return jsonObject;
        }

        public override DateTime GetScheduleTime()
        {
            DateTime nowTime = DateTime.Now;

            nowTime = nowTime.AddSeconds(RuntimeWrapper.RetentionNotifsIntervals.firstNotifInterval);

            return nowTime;
        }

        public override void Initialize()
        {
            //Do nothing
        }
    }
    #endregion
}
