/*
 * Builds the daily reward reminder for players whose next milestone reward is two days away. It
 * requires the daily bonus experiment, both the daily bonus and monthly milestone events, and a
 * streak of at least 1. The closest reward day must be exactly two days past today's milestone
 * progress. The text differs depending on whether NotificationsOptsV2 is 0 or any other value.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Library.LocalNotifications
{
    public class DLRLapserNotif : BaseLocalNotif
    {
        private MonthlyMileStoneEvent monthlyMileStoneEvent;
        private DailyBonusEvent dailyBonusEvent;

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
            var dailyBonusStreak = dailyBonusEvent.GetCurrentProgress();

            if (monthlyMileStoneEvent.GetClosestRewardDay() == mileStoneProgressToday + 1
                || monthlyMileStoneEvent.GetClosestRewardDay() != mileStoneProgressToday + 2
                || dailyBonusStreak < 1)
            {
                // Passes only when the closest reward day equals progress + 2 and the streak is at
                // least 1. Progress 10 with closest day 12 and streak 2 passes, while closest day
                // 11 or 13 fails. DLRContinuousNotif skips this same case unless the variant is 1.
                return false;
            }

            return true;
        }

        public override string GetTitleText()
        {
            // Only a value of exactly 0 picks the default text; any other value, not just 1, picks
            // the alternate.
            return Experiments.NotificationsOptsV2 == 0 ? "New Day [✓] Morning Coffee[✓] Daily Coins[?]" : "Reward is waiting";
        }

        public override string GetSubTitleText()
        {
            // Uses the same 0-versus-other split as the title, so the title and subtitle always
            // come from the same group.
            return Experiments.NotificationsOptsV2 == 0 ? "Grab your FREE reward now!" : "Your rewards are waiting to be collected!";
        }

        public override int GetNotifId()
        {
            return -34;
        }

        public override LocalNotifType GetLocalNotifType()
        {
            return LocalNotifType.dlrLapser;
        }

        public override LocalNotifChannelID GetChannelId()
        {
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

        public override void Initialize()
        {

        }

        public override bool ScheduleDebugNotif()
        {
            return true;
        }
    }
}
