/*
 * Builds the notification announcing a new Daily Bingo Hunt. Initialize picks text index 1 when
 * the next hunt progress falls on a frame day and 0 otherwise. Both the default and the
 * NotificationsOptsV2 arrays use that index, and entry 1 in each is the frame wording. The index
 * is also written to the extra data under "index", and the notification is eligible whenever the
 * hunt is unlocked.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Library.LocalNotifications
{
    public class DBHResetNotif : BaseLocalNotif
    {
        private int notifIndex = -1;

        private const string NOTIF_INDEX_KEY = "index";

        /// <summary>
        /// Position 0 holds the regular-day text and position 1 the frame-day text; the other three
        /// arrays follow the same order.
        /// </summary>
        private static readonly string[] DBH_RESET_NOTIF_TITLE =
        {
            "Your new Daily hunt is here!",
            "An exciting Frame is up for grabs!"
        };

        private static readonly string[] DBH_RESET_NOTIF_SUBTITLE =
        {
            "Solve the puzzle before it goes away",
            "Complete Daily Bingo Hunt to get it"
        };


        private static readonly string[] DBH_RESET_NOTIF_TITLE_NOTIF_OPTS_VARIANT =
        {
            "Daily Bingo Hunt is here!",
            "Bingo Hunt : Frame Day"
        };

        private static readonly string[] DBH_RESET_NOTIF_SUBTITLE_NOTIF_OPTS_VARIANT =
        {
            "Solve today’s puzzle and be a cut above the rest",
            "Solve today’s Bingo Hunt to win an exciting frame"
        };

        protected override bool CheckRequirementsForNotif()
        {
            if (DbhDataManager.instance == null)
            {
                return false;
            }

            return DbhDataManager.instance.IsDailyBingoHuntUnlocked();
        }

        public override string GetTitleText()
        {
            if (Experiments.NotificationsOptsV2 == 1)
            {
                // Like the default branch, this needs Initialize to have set notifIndex to 0 or 1.
                return DBH_RESET_NOTIF_TITLE_NOTIF_OPTS_VARIANT[notifIndex];
            }

            return DBH_RESET_NOTIF_TITLE[notifIndex];
        }

        public override string GetSubTitleText()
        {
            if (Experiments.NotificationsOptsV2 == 1)
            {
                return DBH_RESET_NOTIF_SUBTITLE_NOTIF_OPTS_VARIANT[notifIndex];
            }

            return DBH_RESET_NOTIF_SUBTITLE[notifIndex];
        }

        public override int GetNotifId()
        {
            return -88;
        }

        public override LocalNotifType GetLocalNotifType()
        {
            return LocalNotifType.dbhReset;
        }

        public override LocalNotifChannelID GetChannelId()
        {
            return LocalNotifChannelID.WordBingoChannel2;
        }

        public override JObject GetExtraData()
        {
            var data = new JObject();
            data.Add("notifType", GetLocalNotifType().ToString());
            data.Add(NOTIF_INDEX_KEY, notifIndex.ToString());
            return data;
        }

        public override DateTime GetScheduleTime()
        {
            return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType, 0);
        }

        public override void Initialize()
        {
            // The index is set only once, so later calls keep the first choice even if the next
            // progress changes.
            if (notifIndex == -1)
            {
                // Assumes DbhDataManager.instance is present. Example: if GetNextProgress() is a
                // frame day, index 1 gives "An exciting Frame is up for grabs!" with "Complete
                // Daily Bingo Hunt to get it".
                if (DbhDataManager.instance.IsFrameDay(DbhDataManager.instance.GetNextProgress()))
                {
                    notifIndex = 1;
                }
                else
                {
                    notifIndex = 0;
                }
            }
        }

        public override bool ScheduleDebugNotif()
        {
            // Debug scheduling only needs the index chosen.
            Initialize();
            return true;
        }
    }
}
