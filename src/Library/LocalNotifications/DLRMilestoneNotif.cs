/*
 * Builds the notification telling the player their milestone gift box is ready. Its eligibility
 * matches DLRMilestoneLapserNotif's: the daily bonus experiment on, both events active, and the
 * closest reward day exactly one day past milestone progress. Initialize records the current daily
 * bonus streak in dlrHardStreak, and GetExtraData sends it only once it has been set.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using System;

namespace Library.LocalNotifications
{
    public class DLRMilestoneNotif : BaseLocalNotif
    {

        private DailyBonusEvent dailyBonusEvent;
        private MonthlyMileStoneEvent monthlyMileStoneEvent;
        /// <summary>
        /// -1 means no streak has been recorded, and GetExtraData leaves the key out in that case.
        /// </summary>
        private int dlrHardStreak = -1;

        /// <summary>
        /// Extra-data key under which the streak value is sent.
        /// </summary>
        private const string DLR_HARD_STREAK = "dlrHardStreak";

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
            if (monthlyMileStoneEvent.GetClosestRewardDay() == mileStoneProgressToday + 1)
            {
                // Example: progress 6 with closest reward day 7 passes; any other gap fails.
                return true;
            }

            return false;
        }

        public override string GetTitleText()
        {
            if (Experiments.NotificationsOptsV2 == 1)
            {
                return "Here’s a special gift!";
            }
            return "COIN you believe it? Your Gift Box is HERE!";
        }

        public override string GetSubTitleText()
        {
            if (Experiments.NotificationsOptsV2 == 1)
            {
                return "Your wait is over! Claim your special gift today";
            }
            return "Congratulations!";
        }

        public override int GetNotifId()
        {
            return -35;
        }

        public override LocalNotifType GetLocalNotifType()
        {
            return LocalNotifType.dlrMilestone;
        }

        public override  LocalNotifChannelID GetChannelId()
        {
            return LocalNotifChannelID.WordBingoChannel3;
        }

        public override JObject GetExtraData()
        {
            var data = new JObject();
            data.Add("notifType", GetLocalNotifType().ToString());
            // A streak of 0 is still sent, because only -1 is skipped.
            if (dlrHardStreak != -1)
            {
                data.Add(DLR_HARD_STREAK, dlrHardStreak.ToString());
            }
            return data;
        }

        public override DateTime GetScheduleTime()
        {
            return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType, 0);
        }

        public override void Initialize()
        {
            // The events are fetched again here instead of reusing the ones
            // CheckRequirementsForNotif stored, so Initialize does not depend on that check having
            // run.
            monthlyMileStoneEvent = (MonthlyMileStoneEvent) EventsManager.Instance.GetActiveEvent("MonthlyMileStoneEvent");
            dailyBonusEvent = (DailyBonusEvent) EventsManager.Instance.GetActiveEvent("DailyBonusEvent");

            // When no daily bonus event is active, dlrHardStreak keeps its previous value.
            if (dailyBonusEvent != null)
            {
                dlrHardStreak = dailyBonusEvent.GetCurrentProgress();
            }
        }
        
        public override bool ScheduleDebugNotif()
        {
            // The debug path uses a fixed streak of 3, so its extra data always carries the key.
            dlrHardStreak = 3;
            return true;
        }
    }
}
