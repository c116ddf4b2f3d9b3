/*
 * Builds the Daily Bingo Hunt end-of-day reminder notification. Initialize draws one random text
 * index that is kept for the object's life. The text getters use that index to pick a matching
 * title and subtitle pair unless the NotificationsOptsV2 variant is 1, and GetExtraData stores the
 * same index under "index". Eligibility depends on the time slot: the ContinuousSlot3Today slot
 * also requires that today's hunt is not yet completed.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Library.LocalNotifications
{
    public class DBHEndReminderNotif : BaseLocalNotif
    {
        /// <summary>
        /// -1 means no text has been picked yet; Initialize replaces it once and later calls keep
        /// the same choice.
        /// </summary>
        private int notifTextIndex = -1;
        /// <summary>
        /// Entries line up by position with DBH_END_REMINDER_SUBTITLE, so both arrays must keep the
        /// same length and order.
        /// </summary>
        private static readonly string[] DBH_END_REMINDER_TITLE =
        {
            "Daily Bingo Hunt is about to end!",
            "Daily Bingo hunt is ending soon!",
        };

        private static readonly string[] DBH_END_REMINDER_SUBTITLE =
        {
            "Complete the challenge and save your streak!",
            "Complete the challenge before it expires",
        };

        private static readonly string DBH_END_REMINDER_NOTIF_OPTS_VARIANT_TITLE = "Bingo Hunt ending soon!";
        private static readonly string DBH_END_REMINDER_NOTIF_OPTS_VARIANT_SUBTITLE = "Complete today’s puzzle and avoid losing your streak";

        private const string NOTIF_INDEX_KEY = "index";

        protected override bool CheckRequirementsForNotif()
        {
            var result = false;
            // Without a data manager the notification is never eligible.
            if (DbhDataManager.instance == null)
            {
                return result;
            }

            //special timebox handling needed for this
            if (NotifTimeBoxType == NotifTimeBoxType.ContinuousSlot3Today)
            {
                // Only the ContinuousSlot3Today reminder skips players who already finished
                // today's hunt; every other slot needs just the unlock.
                result = DbhDataManager.instance.IsDailyBingoHuntUnlocked() && !DbhDataManager.instance.IsDailyBingoHuntCompletedForTheDay();
            }
            else
            {
                result = DbhDataManager.instance.IsDailyBingoHuntUnlocked();
            }

            return result;
        }

        public override string GetTitleText()
        {
            if (Experiments.NotificationsOptsV2 == 1)
            {
                return DBH_END_REMINDER_NOTIF_OPTS_VARIANT_TITLE;
            }
            // When the variant is not 1, Initialize must have run first, because -1 is not a valid
            // array index.
            return DBH_END_REMINDER_TITLE[notifTextIndex];
        }

        public override string GetSubTitleText()
        {
            if (Experiments.NotificationsOptsV2 == 1)
            {
                return DBH_END_REMINDER_NOTIF_OPTS_VARIANT_SUBTITLE;
            }
            return DBH_END_REMINDER_SUBTITLE[notifTextIndex];
        }

        public override int GetNotifId()
        {
            if (NotifTimeBoxType == NotifTimeBoxType.ContinuousSlot3Today)
            {
                // ContinuousSlot3Today gets its own id, while every other slot shares -85.
                return -84;
            }

            return -85;
        }

        public override LocalNotifType GetLocalNotifType()
        {
            return LocalNotifType.dbhEndReminder;
        }

        public override LocalNotifChannelID GetChannelId()
        {
            return LocalNotifChannelID.WordBingoChannel2;
        }

        public override JObject GetExtraData()
        {
            var data = new JObject();
            data.Add("notifType", GetLocalNotifType().ToString());
            // The index is stored as a string so the chosen title pair can be identified from the
            // extra data.
            data.Add(NOTIF_INDEX_KEY, notifTextIndex.ToString());
            return data;
        }

        public override DateTime GetScheduleTime()
        {
            return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType, 0);
        }

        public override void Initialize()
        {
            // The guard keeps a single random pick, and GetRandomIntInRange(0, 2) must return a
            // valid index into the two-entry arrays.
            if (notifTextIndex == -1)
                notifTextIndex = PSUtil.GetRandomIntInRange(0, 2);
        }

        public override bool ScheduleDebugNotif()
        {
            // Debug scheduling only needs the text index set.
            Initialize();
            return true;
        }
    }
}
