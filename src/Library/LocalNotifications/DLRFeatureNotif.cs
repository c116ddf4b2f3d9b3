/*
 * Builds the one-time daily bonus feature announcement. It is eligible only while the daily bonus
 * experiment is on, the NotificationsOptsV2 variant is not 1, both the daily bonus and monthly
 * milestone events are active, and the "FTUE_DLR_Popup_Seen" step has not been played. It is
 * scheduled a fixed delay after the current time rather than in a time slot.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Library.LocalNotifications
{
    public class DLRFeatureNotif : BaseLocalNotif
    {
        private MonthlyMileStoneEvent monthlyMileStoneEvent;
        private DailyBonusEvent dailyBonusEvent;

        protected override bool CheckRequirementsForNotif()
        {
            if (!DailyBonusEvent.IsFeatureExperimentOn())
            {
                return false;
            }
            // Players in the variant-1 group never get this notification.
            if (Experiments.NotificationsOptsV2 == 1)
            {
                return false;
            }
            monthlyMileStoneEvent = (MonthlyMileStoneEvent) EventsManager.Instance.GetActiveEvent("MonthlyMileStoneEvent");
            dailyBonusEvent = (DailyBonusEvent) EventsManager.Instance.GetActiveEvent("DailyBonusEvent");

            if (dailyBonusEvent == null || monthlyMileStoneEvent == null)
            {
                return false;
            }

            // Once the player has seen that popup step, the announcement is dropped.
            if (FTUEManager.Instance.isFTUEPlayed("FTUE_DLR_Popup_Seen"))
            {
                return false;
            }

            return true;
        }

        public override string GetTitleText()
        {
            return "A Special Bonus has your name on it!";
        }

        public override string GetSubTitleText()
        {
            return "Collect your FREE coins right now!";
        }

        public override int GetNotifId()
        {
            return -33;
        }

        public override LocalNotifType GetLocalNotifType()
        {
            return LocalNotifType.dlrFeature;
        }

        public override LocalNotifChannelID GetChannelId()
        {
            return LocalNotifChannelID.WordBingoChannel3;
        }

        public override JObject GetExtraData()
        {
            var data = new JObject();
            data.Add("notifType", GetLocalNotifType().ToString());
            return data;
        }

        public override DateTime GetScheduleTime()
        {
            // Uses local time plus dbUnlockSeconds; a value of 3600 would make the notification
            // due one hour after scheduling.
            var scheduleTime = DateTime.Now;
            scheduleTime = scheduleTime.AddSeconds(RuntimeWrapper.DailyBonusUnlockSeconds.dbUnlockSeconds);
            return scheduleTime;
        }

        public override void Initialize()
        {

        }
    }
}
