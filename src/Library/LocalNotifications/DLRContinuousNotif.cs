/*
 * Builds the daily reward streak notification, whose wording and id follow the player's current
 * streak day. CheckRequirementsForNotif reads the active DailyBonusEvent and MonthlyMileStoneEvent
 * and rejects days close to a milestone reward. It then maps the streak count to a dlrContinuousN
 * value stored in _notifType. Every later getter looks up that value in parallel tables keyed by
 * notification type, choosing the NotificationsOptsV2 table when the variant is 1 and the default
 * table otherwise. CheckRequirementsForNotif or ScheduleDebugNotif must therefore run before the
 * getters, because Initialize sets nothing here.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Library.LocalNotifications
{
    public class DLRContinuousNotif : BaseLocalNotif
    {
        private MonthlyMileStoneEvent monthlyMileStoneEvent;
        private DailyBonusEvent dailyBonusEvent;
        /// <summary>
        /// Stays NONE until a streak is parsed; no table has a NONE key, so in that state the
        /// getters return empty text and id 0.
        /// </summary>
        private LocalNotifType _notifType = LocalNotifType.NONE;

        /// <summary>
        /// All five tables share the same seven keys, dlrContinuous1 to dlrContinuous7, one per
        /// streak day.
        /// </summary>
        private static readonly Dictionary<LocalNotifType, string> CONTINUOUS_NOTIF_TITLE =
            new Dictionary<LocalNotifType, string>
            {
                    {
                        LocalNotifType.dlrContinuous1, "You've done it once, can you do it again?"
                    },
                    {
                        LocalNotifType.dlrContinuous2, "YESSS!!! A HATTRICK!!!"
                    },
                    {
                        LocalNotifType.dlrContinuous3, "Coins Incoming!"
                    },
                    {
                        LocalNotifType.dlrContinuous4, "Keep your 5 Day Streak Alive!"
                    },
                    {
                        LocalNotifType.dlrContinuous5, "Take a moment to see how far you've come."
                    },
                    {
                        LocalNotifType.dlrContinuous6, "Woo-hoot! You're on a HOT Streak!"
                    },
                    {
                        LocalNotifType.dlrContinuous7, "New Week [✓] 7 Days [✓] BIGGER Rewards [✓]"
                    }
           };

        private static readonly Dictionary<LocalNotifType, string> CONTINUOUS_TITLE_NOTIF_OPTS_V2 = new Dictionary
           <LocalNotifType, string>
            {
                    {
                        LocalNotifType.dlrContinuous1, "2x your rewards"
                    },
                    {
                        LocalNotifType.dlrContinuous2, "On a hattrick!"
                    },
                    {
                        LocalNotifType.dlrContinuous3, "4x sweeter reward!"
                    },
                    {
                        LocalNotifType.dlrContinuous4, "On a 5 day streak!"
                    },
                    {
                        LocalNotifType.dlrContinuous5, "6 days streak!"
                    },
                    {
                        LocalNotifType.dlrContinuous6, "7x better rewards"
                    },
                    {
                        LocalNotifType.dlrContinuous7, "Coins Incoming!"
                    }
           };

        private static readonly Dictionary<LocalNotifType, string> CONTINUOUS_NOTIF_SUB_TITLE =
            new Dictionary<LocalNotifType, string>
            {
                    {
                        LocalNotifType.dlrContinuous1, "Continue your Daily Reward Streak!"
                    },
                    {
                        LocalNotifType.dlrContinuous2, "YESSS!!! A HATTRICK!!!"
                    },
                    {
                        LocalNotifType.dlrContinuous3, "Don't miss out on your FREE coins!"
                    },
                    {
                        LocalNotifType.dlrContinuous4, "Don't let your efforts go in vain"
                    },
                    {
                        LocalNotifType.dlrContinuous5, "P.S Your FREE coins are here!"
                    },
                    {
                        LocalNotifType.dlrContinuous6, "Here is a Special Delivery for YOU!"
                    },
                    {
                        LocalNotifType.dlrContinuous7, "Collect your FREE coins right now!"
                    }
            };

        private static readonly Dictionary<LocalNotifType, string> CONTINUOUS_SUB_TITLE_NOTIF_OPTS_V2 = new Dictionary<LocalNotifType, string>
        {
                {
                    LocalNotifType.dlrContinuous1, "Continue your Daily Reward streak!"
                },
                {
                    LocalNotifType.dlrContinuous2, "Continue your streak and claim rewards!"
                },
                {
                    LocalNotifType.dlrContinuous3, "Claim rewards and maintain your sweet streak!"
                },
                {
                    LocalNotifType.dlrContinuous4, "Keep your 5 day streak alive!"
                },
                {
                    LocalNotifType.dlrContinuous5, "Don’t miss out on your awesome streak and reward"
                },
                {
                    LocalNotifType.dlrContinuous6, "Your 7 day streak brings you better rewards"
                },
                {
                    LocalNotifType.dlrContinuous7, "New Week comes with newer rewards"
                }
        };

        /// <summary>
        /// Each streak day has its own id, so no two days share a notification id.
        /// </summary>
        private static readonly Dictionary<LocalNotifType, int> CONTINUOUS_NOTIF_ID = new Dictionary<LocalNotifType, int>
        {
                { LocalNotifType.dlrContinuous1, -26},
                { LocalNotifType.dlrContinuous2, -27},
                { LocalNotifType.dlrContinuous3, -28},
                { LocalNotifType.dlrContinuous4, -29},
                { LocalNotifType.dlrContinuous5, -30},
                { LocalNotifType.dlrContinuous6, -31},
                { LocalNotifType.dlrContinuous7, -32}
        };

        protected override bool CheckRequirementsForNotif()
        {
            // The whole daily bonus feature must be switched on by its experiment.
            if (!DailyBonusEvent.IsFeatureExperimentOn())
            {
                return false;
            }

            // A null result for either event is rejected just below.
            monthlyMileStoneEvent = (MonthlyMileStoneEvent) EventsManager.Instance.GetActiveEvent("MonthlyMileStoneEvent");
            dailyBonusEvent = (DailyBonusEvent) EventsManager.Instance.GetActiveEvent("DailyBonusEvent");

            if (dailyBonusEvent == null || monthlyMileStoneEvent == null)
            {
                return false;
            }

            // Milestone progress is compared with the closest reward day, and the streak picks
            // which text to show.
            var mileStoneProgressToday = monthlyMileStoneEvent.GetCurrentProgress();
            var dailyBonusStreak = dailyBonusEvent.GetCurrentProgress();

            //double sending the notifs, one for 48 hrs and other on the day of expiry
            //hence, needed to check if milestone reset is not occurring today or tomorrow
            if (monthlyMileStoneEvent.GetClosestRewardDay() == mileStoneProgressToday + 1 || (monthlyMileStoneEvent.GetClosestRewardDay() == mileStoneProgressToday + 2 && Experiments.NotificationsOptsV2 != 1)
                || dailyBonusStreak < 1)
            {
                // Skipped when the closest reward day is tomorrow (the case DLRMilestoneNotif and
                // DLRMilestoneLapserNotif accept), when it is the day after and the variant is not
                // 1 (the case DLRLapserNotif accepts), or when there is no streak yet. Example:
                // progress 12 with closest reward day 14 is skipped when the variant is off but
                // passes when it is on.
                return false;
            }

            // The streak number becomes the enum name. For example, streak 3 gives
            // "dlrContinuous3", which maps to id -28 and the default title "Coins Incoming!".
            Enum.TryParse("dlrContinuous" + dailyBonusStreak, out _notifType);
            return true;
        }

        public override string GetTitleText()
        {
            // The variant table is used only when the variant is 1 and the table has the key.
            // Otherwise the default table is used, and the result is empty text if neither table
            // has the key.
            if (Experiments.NotificationsOptsV2 == 1 && CONTINUOUS_TITLE_NOTIF_OPTS_V2.ContainsKey(_notifType))
            {
                return CONTINUOUS_TITLE_NOTIF_OPTS_V2[_notifType];
            }
            else if (CONTINUOUS_NOTIF_TITLE.ContainsKey(_notifType))
            {
                return CONTINUOUS_NOTIF_TITLE[_notifType];
            }
            return string.Empty;
        }

        public override string GetSubTitleText()
        {
            // Uses the same fallback order as GetTitleText.
            if (Experiments.NotificationsOptsV2 == 1 && CONTINUOUS_SUB_TITLE_NOTIF_OPTS_V2.ContainsKey(_notifType))
            {
                return CONTINUOUS_SUB_TITLE_NOTIF_OPTS_V2[_notifType];
            }
            else if (CONTINUOUS_NOTIF_SUB_TITLE.ContainsKey(_notifType))
            {
                return CONTINUOUS_NOTIF_SUB_TITLE[_notifType];
            }

            return string.Empty;
        }

        public override int GetNotifId()
        {
            if (CONTINUOUS_NOTIF_ID.ContainsKey(_notifType))
            {
                return CONTINUOUS_NOTIF_ID[_notifType];
            }
            // Returns 0 when _notifType has no id entry, for example while it is still NONE.
            return 0;
        }

        public override LocalNotifType GetLocalNotifType()
        {
            return _notifType;
        }

        public override  LocalNotifChannelID GetChannelId()
        {
            return LocalNotifChannelID.WordBingoChannel3;
        }

        public override JObject GetExtraData()
        {
            var data = new JObject();
            // Unlike the other notifications, the type written here is the parsed per-day value,
            // not a fixed one.
            data.Add("notifType", _notifType.ToString());
            return data;
        }

        public override DateTime GetScheduleTime()
        {
            return LocalNotificationsV2.Instance.GetScheduleTimeForTimeSlots(NotifTimeBoxType, 0);
        }

        /// <summary>
        /// Nothing to prepare, because all state comes from CheckRequirementsForNotif.
        /// </summary>
        public override void Initialize()
        {

        }

        public override bool ScheduleDebugNotif()
        {
            // DayOfWeek runs from Sunday 0 to Saturday 6, so adding 1 gives 1 to 7. A Wednesday
            // gives 4 and selects dlrContinuous4.
            var dayOfTheWeekIndex = (int) System.DateTime.Now.DayOfWeek + 1; //(0-6) = + 1
            Enum.TryParse("dlrContinuous" + dayOfTheWeekIndex, out _notifType);
            return true;
        }
    }
}
