/*
 * Local notification reminding a new player of the welcome bonus. It is scheduled one minute after
 * it is requested, and only while the FTUE step "FTUE_Action_Sequence_2" is unplayed. The title
 * and subtitle switch wording when NotificationsOptsV2 equals 1, and the payload carries only the
 * notification type.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;

namespace Library.LocalNotifications
{
    #region Event Notifications

    public class D0ComebackNotif : BaseLocalNotif
    {
        private const int D0_COME_BACK_NOTIF_SCHEDULE_MINUTES = 1;

        protected override bool CheckRequirementsForNotif()
        {
            // Returns false when there is no game instance or once that FTUE step has been played.
            if (Game.GameInstance == null || FTUEManager.Instance.isFTUEPlayed("FTUE_Action_Sequence_2"))
            {
                return false;
            }

            return true;
        }

        public override string GetTitleText()
        {
            if (Experiments.NotificationsOptsV2 == 1)
                return "Welcome Bonus awaits";

            return "You forgot your Welcome Bonus!";
        }

        public override string GetSubTitleText()
        {
            if (Experiments.NotificationsOptsV2 == 1)
                return "Hurry up and collect your reward";

            return "Tap to claim now";
        }

        public override int GetNotifId()
        {
            // Each notification in this set returns its own negative id.
            return -15;
        }

        public override LocalNotifType GetLocalNotifType()
        {
            return LocalNotifType.comeBack;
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
            // Local clock plus D0_COME_BACK_NOTIF_SCHEDULE_MINUTES, so one minute ahead.
            DateTime nowTime = DateTime.Now;

            nowTime = nowTime.AddMinutes(D0_COME_BACK_NOTIF_SCHEDULE_MINUTES);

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
