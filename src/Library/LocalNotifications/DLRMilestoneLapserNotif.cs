/*
 * Builds the reminder that a monthly milestone gift is one day away. It needs the daily bonus
 * experiment and both the daily bonus and monthly milestone events active. It passes only when the
 * closest reward day is exactly one day past milestone progress. Its eligibility test is the same
 * as DLRMilestoneNotif's; the two differ only in text, id and channel.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Library.LocalNotifications
{
    public class DLRMilestoneLapserNotif : BaseLocalNotif
    {
        private DailyBonusEvent dailyBonusEvent;
        private MonthlyMileStoneEvent monthlyMileStoneEvent;

        protected override bool CheckRequirementsForNotif()
        {
            if (!DailyBonusEvent.IsFeatureExperimentOn())
            {
                return false;
            }

            monthlyMileStoneEvent = (MonthlyMileStoneEvent) EventsManager.Instance.GetActiveEvent("MonthlyMileStoneEvent");
            dailyBonusEvent = (DailyBonusEvent) EventsManager.Instance.GetActiveEvent("DailyBonusEvent");

            if (dailyBonusEvent == null || monthlyMileStoneEvent == null)
            {
                return false;
            }

            var mileStoneProgressToday = monthlyMileStoneEvent.GetCurrentProgress();

            //as a part of hourly notif check, this will run at different times and on the very same day
            if (monthlyMileStoneEvent.GetClosestRewardDay() == mileStoneProgressToday + 1) //1 day before milestone completion
            {
                // Example: progress 19 with closest reward day 20 passes; closest day 21 fails
                // here and is instead the case DLRLapserNotif checks.
                return true;
            }

            return false;
        }

        public override string GetTitleText()
        {
            if (Experiments.NotificationsOptsV2 == 1)
            {
                // Variant 1 gets this wording; any other value uses the default text.
                return "Special gift awaits!";
            }
            return "What's better than ONE Reward? ...";
        }

        public override string GetSubTitleText()
        {
            if (Experiments.NotificationsOptsV2 == 1)
            {
                return "Don’t miss out, Grab your special gift now!";
            }

            return "TWO REWARDS! Grab your FREE coins & Gift Box!";
        }

        public override int GetNotifId()
        {
            return -38;
        }

        public override LocalNotifType GetLocalNotifType()
        {
            return LocalNotifType.dlrMilestoneLapser;
        }

        public override LocalNotifChannelID GetChannelId()
        {
            // Uses channel 4, shared with DLRLapserNotif, while DLRMilestoneNotif uses channel 3.
            return LocalNotifChannelID.WordBingoChannel4;
        }

        public override JObject GetExtraData()
        {
            var data = new JObject();
            data.Add("notifType", GetLocalNotifType().ToString());
            return data;
        }

        public override DateTime GetScheduleTime()
        {
            return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType, 0);
        }

        /// <summary>
        /// No setup, because CheckRequirementsForNotif fetches the events itself.
        /// </summary>
        public override void Initialize()
        {

        }

        public override bool ScheduleDebugNotif()
        {
            return true;
        }
    }
}
