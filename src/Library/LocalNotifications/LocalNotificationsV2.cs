/*
 * Builds ranked lists of local notification objects, decides which of them to schedule each time
 * the app is paused, and hands the result to an Android Java class as one JSON payload. It cancels
 * all scheduled notifications again on resume and when the engine reads or resets its data. Engine
 * events call CreateLocalNotificationConfig, whose Form methods clear and refill the time-slot
 * lists with fresh notifs tagged with a NotifTimeBoxType. On pause,
 * EvaluateAndScheduleLocalNotifications walks those lists and either takes the first notif whose
 * CheckRequirements passes or takes every passing notif; ScheduleLocalNotif queues each one into
 * NotifsToBeScheduled, and ScheduleSerializedNotifs sends the whole queue in a single call. Every
 * event handler returns early unless Experiments.NotificationsOpts is 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Library.LocalNotifications
{
    /// <summary>
    /// Lazily created singleton that wires itself to app lifecycle and engine events in its
    /// constructor. Nothing is scheduled or cancelled until the first access to Instance (or a
    /// direct construction) creates the object and subscribes those handlers.
    /// </summary>
    public class LocalNotificationsV2
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first read of Instance.
        /// </summary>
        private static LocalNotificationsV2 instance;

        /// <summary>
        /// Creates the object on first read and returns the same one afterwards. Because the
        /// constructor subscribes event handlers, every extra object created with the public
        /// constructor would add a second set of handlers.
        /// </summary>
        public static LocalNotificationsV2 Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LocalNotificationsV2();
                }

                return instance;
            }
        }

        /// <summary>
        /// Callbacks that other code registers to add its own notifications during a pause
        /// evaluation. Being a HashSet, it ignores a delegate that compares equal to one already
        /// added, and its iteration order is not guaranteed.
        /// </summary>
        private static HashSet<Action> localNotifScheduleActions = new HashSet<Action>();

        /// <summary>
        /// Next-day priority lists for the four continuous slots.
        /// EvaluateAndScheduleLocalNotifications picks at most one notif from each list, and slot 2
        /// and slot 4 skip the type that slot 1 and slot 3 picked.
        /// </summary>
        private List<BaseLocalNotif> ContinuousSlot1NextDayLocalNotifs;
        private List<BaseLocalNotif> ContinuousSlot2NextDayLocalNotifs;
        private List<BaseLocalNotif> ContinuousSlot3NextDayLocalNotifs;
        private List<BaseLocalNotif> ContinuousSlot4NextDayLocalNotifs;

        /// <summary>
        /// Same-day priority lists, used only while the current hour is still before the slot hour;
        /// see CanScheduleForContinuousSlot2Today and CanScheduleForContinuousSlot3Today.
        /// </summary>
        private List<BaseLocalNotif> ContinuousSlot2TodayLocalNotifs;
        private List<BaseLocalNotif> ContinuousSlot3TodayLocalNotifs;

        /// <summary>
        /// Single-day lapser lists, scheduled two days ahead. Slot 3 excludes the type chosen for
        /// slot 1.
        /// </summary>
        private List<BaseLocalNotif> LapserSlot1SingleDayLocalNotifs;
        private List<BaseLocalNotif> LapserSlot3SingleDayLocalNotifs;

        /// <summary>
        /// Multi-day lapser lists. Unlike the slot lists, ScheduleNotifsFromList schedules every
        /// entry whose requirements pass, not just the first one.
        /// </summary>
        private List<BaseLocalNotif> LapserSlot1MultipleDaysL2L7LocalNotifsList1;
        /// <summary>
        /// Longer lapser list, used instead of List1 when Experiments.NotificationsOptsV2 is not 0,
        /// and also by ScheduleLapserNotifications.
        /// </summary>
        private List<BaseLocalNotif> LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant;
        /// <summary>
        /// WOTD list at the slot 1 time. It is used only when NotificationsOptsV2 is 0 and no entry
        /// of List1 passed its requirements.
        /// </summary>
        private List<BaseLocalNotif> LapserSlot1MultipleDaysL2L7LocalNotifsList2;
        /// <summary>
        /// Same WOTD values as List2 but tagged for the slot 3 time. It is used only when
        /// NotificationsOptsV2 is 0 and at least one List1 entry passed.
        /// </summary>
        private List<BaseLocalNotif> LapserSlot3MultipleDaysL2L7BackFillLocalNotifs;

        /// <summary>
        /// WOTD entries for the values 8 to 29 except 14 and 21, which sit in the L2L7 WOTD lists
        /// together with 30.
        /// </summary>
        private List<BaseLocalNotif> LapserSlot1MultipleDaysL8L13LocalNotifs;

        /// <summary>
        /// WOTD entries 2 through 27, used instead of the L8L13 list when NotificationsOptsV2 is
        /// not 0.
        /// </summary>
        private List<BaseLocalNotif> LapserSlot3MultipleDaysL2L27LocalNotifsVariant;

        /// <summary>
        /// Built once in the constructor and never rebuilt by CreateLocalNotificationConfig. Its
        /// entries get no NotifTimeBoxType here, so their schedule times come from the notif
        /// classes themselves.
        /// </summary>
        private List<BaseLocalNotif> D0D1LocalNotifsList;

        /// <summary>
        /// Also built once in the constructor and scheduled on every pause evaluation, like
        /// D0D1LocalNotifsList.
        /// </summary>
        private List<BaseLocalNotif> OtherLocalNotifs;

        /// <summary>
        /// Queue of serializable notifications collected during one pause evaluation. It is cleared
        /// at the start of each evaluation and sent as a whole by ScheduleSerializedNotifs, so
        /// anything queued between evaluations by outside callers of ScheduleLocalNotif is
        /// discarded at the next clear.
        /// </summary>
        private List<AndroidNotificationSerializable> NotifsToBeScheduled;

        /// <summary>
        /// Public key names for notification payloads; this class itself reads only NOTIF_DATA_KEY.
        /// </summary>
        public const string KEY_NOTIF_TYPE = "notifType";
        public const string NOTIF_TEXT = "notif";
        public const string SOLO_BOT_ID_TEXT = "soloBotId";
        public const string BOT_PIC_KEY = "botPic";
        /// <summary>
        /// Single top-level key of the JSON object passed to the Java side; its value is the
        /// serialized NotifsToBeScheduled array.
        /// </summary>
        private const string NOTIF_DATA_KEY = "notifData";

        /// <summary>
        /// Creates every list empty except the two fixed lists, so a pause that happens before
        /// CreateLocalNotificationConfig has run schedules only the D0/D1 list, the other list and
        /// any registered actions.
        /// </summary>
        public LocalNotificationsV2()
        {
            ContinuousSlot1NextDayLocalNotifs = new List<BaseLocalNotif>();
            ContinuousSlot2NextDayLocalNotifs = new List<BaseLocalNotif>();
            ContinuousSlot3NextDayLocalNotifs = new List<BaseLocalNotif>();
            ContinuousSlot4NextDayLocalNotifs = new List<BaseLocalNotif>();

            ContinuousSlot2TodayLocalNotifs = new List<BaseLocalNotif>();
            ContinuousSlot3TodayLocalNotifs = new List<BaseLocalNotif>();

            LapserSlot1SingleDayLocalNotifs = new List<BaseLocalNotif>();
            LapserSlot3SingleDayLocalNotifs = new List<BaseLocalNotif>();

            LapserSlot1MultipleDaysL2L7LocalNotifsList1 = new List<BaseLocalNotif>();
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant = new List<BaseLocalNotif>();
            LapserSlot1MultipleDaysL2L7LocalNotifsList2 = new List<BaseLocalNotif>();
            LapserSlot3MultipleDaysL2L7BackFillLocalNotifs = new List<BaseLocalNotif>();

            LapserSlot1MultipleDaysL8L13LocalNotifs = new List<BaseLocalNotif>();

            LapserSlot3MultipleDaysL2L27LocalNotifsVariant = new List<BaseLocalNotif>();

            // These instances are shared across every evaluation, because nothing later replaces
            // them.
            D0D1LocalNotifsList = new List<BaseLocalNotif>
            {
                new D0ComebackNotif(),
                new D0GetReward(),
                new D0ReminderNotif(),
                new D0TurnNotif(),
                new D1RetentionNotif(),
                new GameStartV1Notif(),
                new WordRevealNotif(),
            };

            OtherLocalNotifs = new List<BaseLocalNotif>
            {
                new DLRFeatureNotif(),
            };

            // Must exist before the subscriptions below, since a pause event can arrive at any
            // time after them.
            NotifsToBeScheduled = new List<AndroidNotificationSerializable>();

            // Pause builds and sends the batch, and resume cancels it, so notifications are
            // pending only while the app is in the background.
            PSAppLifecycleEvents.OnApplicationPaused += EvaluateAndScheduleLocalNotifications;
            PSAppLifecycleEvents.OnApplicationResumed += CancelScheduledLocalNotifications;
            PSEngineEvents.onAllEntititesRead += CreateLocalNotificationConfig;
            PSEngineEvents.onLoginFlowComplete += CreateLocalNotificationConfig;
            // Multicast delegates run in subscription order, so on an entity read the lists are
            // rebuilt first and the pending notifications are cancelled after that. A
            // login-complete event only rebuilds the lists, and a reset only cancels.
            PSEngineEvents.onAllEntititesRead += CancelScheduledLocalNotifications;
            PSEngineEvents.onAllEntitiesReset += CancelScheduledLocalNotifications;
        }

        /// <summary>
        /// Removes the six handlers that the constructor added, one for one.
        /// </summary>
        ~LocalNotificationsV2()
        {
            PSAppLifecycleEvents.OnApplicationPaused -= EvaluateAndScheduleLocalNotifications;
            PSAppLifecycleEvents.OnApplicationResumed -= CancelScheduledLocalNotifications;
            PSEngineEvents.onAllEntititesRead -= CreateLocalNotificationConfig;
            PSEngineEvents.onLoginFlowComplete -= CreateLocalNotificationConfig;
            PSEngineEvents.onAllEntititesRead -= CancelScheduledLocalNotifications;
            PSEngineEvents.onAllEntitiesReset -= CancelScheduledLocalNotifications;
        }

        /// <summary>
        /// Static, so callbacks can be registered before the singleton exists. They run only on a
        /// pause evaluation that passes the experiment check.
        /// </summary>
        public static void RegisterToScheduleNotifications(Action action)
        {
            localNotifScheduleActions.Add(action);
        }

        /// <summary>
        /// Runs every registered callback once. An exception thrown by one callback stops the rest
        /// and also the sending of the batch, since this runs before ScheduleSerializedNotifs.
        /// </summary>
        private void InvokeScheduleNotificationActions()
        {
            foreach (var action in localNotifScheduleActions)
            {
                action();
            }
        }

        #region Create Local Notification Configurations

        //Called whenever engine read from server
        private void CreateLocalNotificationConfig(object[] args)
        {
            // Unless the experiment value is 2, the lists keep whatever they held before, which is
            // empty if this never passed.
            if (Experiments.NotificationsOpts != 2)
            {
                return;
            }

            // Each Form method clears its own list before refilling it, so the double trigger
            // (entity read and login complete) does not duplicate entries, and each call creates
            // fresh notif objects. The methods write disjoint lists, so their order does not
            // matter.
            FormContinuousSlot1NextDayLocalNotificationsPriority();
            FormContinuousSlot2NextDayLocalNotificationsPriority();
            FormContinuousSlot3NextDayLocalNotificationsPriority();
            FormContinuousSlot4NextDayLocalNotificationsPriority();

            FormContinuousSlot2TodayLocalNotificationsPriority();
            FormContinuousSlot3TodayLocalNotificationsPriority();

            FormLapserSlot1SingleDayLocalNotificationsPriority();
            FormLapserSlot3SingleDayLocalNotificationsPriority();

            // The backfill list and the L8L13 list are formed before the List1 lists; this has no
            // effect on the result, because EvaluateAndScheduleLocalNotifications decides the use
            // order.
            FormLapserSlot3MultipleDaysL2L7BackFillLocalNotificationsList();

            FormLapserSlot1MultipleDaysL8L13LocalNotificationsList();

            FormLapserSlot1MultipleDaysL2L7LocalNotificationsList1();
            FormLapserSlot1MultipleDaysL2L7LocalNotificationsList1ForVariant();
            FormLapserSlot1MultipleDaysL2L7LocalNotificationsList2();

            FormLapserSlot3MultipleDaysL2L27LocalNotificationsVariant();
        }

        /// <summary>
        /// Sets the slot tag on the given object and returns that same object, so a new notif can
        /// be tagged inside the Add call.
        /// </summary>
        private BaseLocalNotif CreateNotifAndSetTimeBoxtype(BaseLocalNotif notif, NotifTimeBoxType timeBoxType)
        {
            notif.NotifTimeBoxType = timeBoxType;
            return notif;
        }

        /// <summary>
        /// Seven candidates in priority order for slot 1 tomorrow. Slot 2 holds the same seven
        /// types, and because slot 2 is evaluated excluding slot 1's winner, the two slots never
        /// show the same type.
        /// </summary>
        private void FormContinuousSlot1NextDayLocalNotificationsPriority()
        {
            ContinuousSlot1NextDayLocalNotifs.Clear();
            ContinuousSlot1NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DLRMilestoneNotif(),
                    NotifTimeBoxType.ContinuousSlot1NextDay));
            ContinuousSlot1NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DLRPrevMileStoneNotif(),
                    NotifTimeBoxType.ContinuousSlot1NextDay));
            ContinuousSlot1NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DLRContinuousNotif(),
                    NotifTimeBoxType.ContinuousSlot1NextDay));
            ContinuousSlot1NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(),
                    NotifTimeBoxType.ContinuousSlot1NextDay));
            ContinuousSlot1NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new SoloSeriesResetNotif(),
                    NotifTimeBoxType.ContinuousSlot1NextDay));
            ContinuousSlot1NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DBHResetNotif(),
                    NotifTimeBoxType.ContinuousSlot1NextDay));
            ContinuousSlot1NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DailyQuestResetNotif(),
                    NotifTimeBoxType.ContinuousSlot1NextDay));
        }

        /// <summary>
        /// Identical type order to slot 1 but tagged for the 16:00 window. Example: if
        /// DLRMilestoneNotif wins slot 1, slot 2 skips it and tries DLRPrevMileStoneNotif first.
        /// </summary>
        private void FormContinuousSlot2NextDayLocalNotificationsPriority()
        {
            ContinuousSlot2NextDayLocalNotifs.Clear();
            ContinuousSlot2NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DLRMilestoneNotif(),
                    NotifTimeBoxType.ContinuousSlot2NextDay));
            ContinuousSlot2NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DLRPrevMileStoneNotif(),
                    NotifTimeBoxType.ContinuousSlot2NextDay));
            ContinuousSlot2NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DLRContinuousNotif(),
                    NotifTimeBoxType.ContinuousSlot2NextDay));
            ContinuousSlot2NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(),
                    NotifTimeBoxType.ContinuousSlot2NextDay));
            ContinuousSlot2NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new SoloSeriesResetNotif(),
                    NotifTimeBoxType.ContinuousSlot2NextDay));
            ContinuousSlot2NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DBHResetNotif(),
                    NotifTimeBoxType.ContinuousSlot2NextDay));
            ContinuousSlot2NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DailyQuestResetNotif(),
                    NotifTimeBoxType.ContinuousSlot2NextDay));
        }

        /// <summary>
        /// Four reminder types for slot 3 tomorrow. Slot 4 has the same four types and excludes
        /// slot 3's winner.
        /// </summary>
        private void FormContinuousSlot3NextDayLocalNotificationsPriority()
        {
            ContinuousSlot3NextDayLocalNotifs.Clear();
            ContinuousSlot3NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LeaderboardEndReminderNotif(),
                    NotifTimeBoxType.ContinuousSlot3NextDay));
            ContinuousSlot3NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new SoloSeriesEndReminderNotif(),
                    NotifTimeBoxType.ContinuousSlot3NextDay));
            ContinuousSlot3NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DBHEndReminderNotif(),
                    NotifTimeBoxType.ContinuousSlot3NextDay));
            ContinuousSlot3NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DailyQuestEndReminderNotif(),
                    NotifTimeBoxType.ContinuousSlot3NextDay));
        }

        /// <summary>
        /// Mirror of slot 3 tagged for the 20:00 window, so at most two different reminder types
        /// are scheduled for tomorrow evening.
        /// </summary>
        private void FormContinuousSlot4NextDayLocalNotificationsPriority()
        {
            ContinuousSlot4NextDayLocalNotifs.Clear();
            ContinuousSlot4NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LeaderboardEndReminderNotif(),
                    NotifTimeBoxType.ContinuousSlot4NextDay));
            ContinuousSlot4NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new SoloSeriesEndReminderNotif(),
                    NotifTimeBoxType.ContinuousSlot4NextDay));
            ContinuousSlot4NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DBHEndReminderNotif(),
                    NotifTimeBoxType.ContinuousSlot4NextDay));
            ContinuousSlot4NextDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DailyQuestEndReminderNotif(),
                    NotifTimeBoxType.ContinuousSlot4NextDay));
        }

        /// <summary>
        /// Progress notifs for later today; used only if the install is at least a day old and the
        /// hour is still before 16.
        /// </summary>
        private void FormContinuousSlot2TodayLocalNotificationsPriority()
        {
            ContinuousSlot2TodayLocalNotifs.Clear();
            ContinuousSlot2TodayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new SoloSeriesProgressNotif(),
                    NotifTimeBoxType.ContinuousSlot2Today));
            ContinuousSlot2TodayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DailyQuestProgressNotif(),
                    NotifTimeBoxType.ContinuousSlot2Today));
            ContinuousSlot2TodayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LeaderboardProgressNotif(),
                    NotifTimeBoxType.ContinuousSlot2Today));
        }

        /// <summary>
        /// Same four reminder types as the next-day slot 3, tagged for 18:00 today. No exclusion is
        /// passed when this list is evaluated, so today's and tomorrow's slot 3 may hold the same
        /// type.
        /// </summary>
        private void FormContinuousSlot3TodayLocalNotificationsPriority()
        {
            ContinuousSlot3TodayLocalNotifs.Clear();
            ContinuousSlot3TodayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LeaderboardEndReminderNotif(),
                    NotifTimeBoxType.ContinuousSlot3Today));
            ContinuousSlot3TodayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new SoloSeriesEndReminderNotif(),
                    NotifTimeBoxType.ContinuousSlot3Today));
            ContinuousSlot3TodayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DBHEndReminderNotif(),
                    NotifTimeBoxType.ContinuousSlot3Today));
            ContinuousSlot3TodayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DailyQuestEndReminderNotif(),
                    NotifTimeBoxType.ContinuousSlot3Today));
        }

        /// <summary>
        /// Lapser candidates for two days from now at the 14:00 hour; WOTDNotif is built with 1
        /// here, unlike the default construction used in the continuous lists.
        /// </summary>
        private void FormLapserSlot1SingleDayLocalNotificationsPriority()
        {
            LapserSlot1SingleDayLocalNotifs.Clear();
            LapserSlot1SingleDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DLRMilestoneLapserNotif(),
                    NotifTimeBoxType.LapserSlot1SingleDay));
            LapserSlot1SingleDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DLRPreviousMilestoneLapserNotif(),
                    NotifTimeBoxType.LapserSlot1SingleDay));
            LapserSlot1SingleDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DLRLapserNotif(),
                    NotifTimeBoxType.LapserSlot1SingleDay));
            LapserSlot1SingleDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(1),
                    NotifTimeBoxType.LapserSlot1SingleDay));
        }

        /// <summary>
        /// Same four types as the slot 1 single-day list, tagged for 18:00. Slot 3 is evaluated
        /// excluding slot 1's winning type.
        /// </summary>
        private void FormLapserSlot3SingleDayLocalNotificationsPriority()
        {
            LapserSlot3SingleDayLocalNotifs.Clear();
            LapserSlot3SingleDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DLRMilestoneLapserNotif(),
                    NotifTimeBoxType.LapserSlot3SingleDay));
            LapserSlot3SingleDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DLRPreviousMilestoneLapserNotif(),
                    NotifTimeBoxType.LapserSlot3SingleDay));
            LapserSlot3SingleDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new DLRLapserNotif(),
                    NotifTimeBoxType.LapserSlot3SingleDay));
            LapserSlot3SingleDayLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(1),
                    NotifTimeBoxType.LapserSlot3SingleDay));
        }

        /// <summary>
        /// Nine WOTD entries built with 2 through 7, then 14, 21 and 30, tagged for the slot 3
        /// multi-day time. They have the same values as List2, which uses the slot 1 time.
        /// </summary>
        private void FormLapserSlot3MultipleDaysL2L7BackFillLocalNotificationsList()
        {
            LapserSlot3MultipleDaysL2L7BackFillLocalNotifs.Clear();
            LapserSlot3MultipleDaysL2L7BackFillLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(2),
                    NotifTimeBoxType.LapserSlot3MultipleDays));
            LapserSlot3MultipleDaysL2L7BackFillLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(3),
                    NotifTimeBoxType.LapserSlot3MultipleDays));
            LapserSlot3MultipleDaysL2L7BackFillLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(4),
                    NotifTimeBoxType.LapserSlot3MultipleDays));
            LapserSlot3MultipleDaysL2L7BackFillLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(5),
                    NotifTimeBoxType.LapserSlot3MultipleDays));
            LapserSlot3MultipleDaysL2L7BackFillLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(6),
                    NotifTimeBoxType.LapserSlot3MultipleDays));
            LapserSlot3MultipleDaysL2L7BackFillLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(7),
                    NotifTimeBoxType.LapserSlot3MultipleDays));
            LapserSlot3MultipleDaysL2L7BackFillLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(14),
                    NotifTimeBoxType.LapserSlot3MultipleDays));
            LapserSlot3MultipleDaysL2L7BackFillLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(21),
                    NotifTimeBoxType.LapserSlot3MultipleDays));
            LapserSlot3MultipleDaysL2L7BackFillLocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(30),
                    NotifTimeBoxType.LapserSlot3MultipleDays));
        }

        /// <summary>
        /// Twenty WOTD entries: 8 to 13, 15 to 20 and 22 to 29. Used only when NotificationsOptsV2
        /// is 0.
        /// </summary>
        private void FormLapserSlot1MultipleDaysL8L13LocalNotificationsList()
        {
            LapserSlot1MultipleDaysL8L13LocalNotifs.Clear();
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(8),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(9),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(10),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(11),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(12),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(13),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(15),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(16),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(17),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(18),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(19),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(20),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(22),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(23),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(24),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(25),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(26),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(27),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(28),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL8L13LocalNotifs.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(29),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
        }

        /// <summary>
        /// Loop form of a WOTD list: i runs from 2 to 27 inclusive, giving 26 entries, all tagged
        /// for the slot 3 multi-day time.
        /// </summary>
        private void FormLapserSlot3MultipleDaysL2L27LocalNotificationsVariant()
        {
            LapserSlot3MultipleDaysL2L27LocalNotifsVariant.Clear();

            for (int i = 2; i <= 27; i++)
            {
                LapserSlot3MultipleDaysL2L27LocalNotifsVariant.Add(
                    CreateNotifAndSetTimeBoxtype(
                        new WOTDNotif(i),
                        NotifTimeBoxType.LapserSlot3MultipleDays));
            }
        }

        /// <summary>
        /// LapserL2Notif, LapserL3Notif to LapserL7Notif built with 3 to 7, then LapserL14Notif,
        /// LapserL21Notif and LapserL30Notif, nine in all. Whether any of them passes decides
        /// between List2 and the backfill list.
        /// </summary>
        private void FormLapserSlot1MultipleDaysL2L7LocalNotificationsList1()
        {
            LapserSlot1MultipleDaysL2L7LocalNotifsList1.Clear();
            LapserSlot1MultipleDaysL2L7LocalNotifsList1.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL2Notif(),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL3Notif(3),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL4Notif(4),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL5Notif(5),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL6Notif(6),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL7Notif(7),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL14Notif(),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL21Notif(),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL30Notif(),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
        }

        /// <summary>
        /// Twenty-six entries: LapserL2Notif, then LapserL3Notif to LapserL7Notif built with 3 to
        /// 7, then four more rounds of the same five types built with 8 to 12, 13 to 17, 18 to 22
        /// and 23 to 27. ScheduleLapserNotifications also rebuilds it on demand.
        /// </summary>
        private void FormLapserSlot1MultipleDaysL2L7LocalNotificationsList1ForVariant()
        {
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Clear();

            //Initialise the lapser list #1
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL2Notif(),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL3Notif(3),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL4Notif(4),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL5Notif(5),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL6Notif(6),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL7Notif(7),
                    NotifTimeBoxType.LapserSlot1MultipleDays));

            //Week 2
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL3Notif(8),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL4Notif(9),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL5Notif(10),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL6Notif(11),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL7Notif(12),
                    NotifTimeBoxType.LapserSlot1MultipleDays));

            //Week 3
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL3Notif(13),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL4Notif(14),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL5Notif(15),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL6Notif(16),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL7Notif(17),
                    NotifTimeBoxType.LapserSlot1MultipleDays));

            //Week 4
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL3Notif(18),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL4Notif(19),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL5Notif(20),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL6Notif(21),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL7Notif(22),
                    NotifTimeBoxType.LapserSlot1MultipleDays));

            //Week 5
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL3Notif(23),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL4Notif(24),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL5Notif(25),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL6Notif(26),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant.Add(
                CreateNotifAndSetTimeBoxtype(
                    new LapserL7Notif(27),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
        }

        /// <summary>
        /// Nine WOTD entries with the same values as the backfill list but tagged for the 14:00
        /// slot 1 multi-day time.
        /// </summary>
        private void FormLapserSlot1MultipleDaysL2L7LocalNotificationsList2()
        {
            LapserSlot1MultipleDaysL2L7LocalNotifsList2.Clear();
            LapserSlot1MultipleDaysL2L7LocalNotifsList2.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(2),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList2.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(3),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList2.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(4),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList2.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(5),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList2.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(6),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList2.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(7),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList2.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(14),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList2.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(21),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
            LapserSlot1MultipleDaysL2L7LocalNotifsList2.Add(
                CreateNotifAndSetTimeBoxtype(
                    new WOTDNotif(30),
                    NotifTimeBoxType.LapserSlot1MultipleDays));
        }

        #endregion

        /// <summary>
        /// Maps a slot tag to a local date-time: the date is today, tomorrow or two days ahead,
        /// plus a fixed hour and a random minute count from PSUtil.GetRandomIntInRange(0, 60).
        /// addExtraDays applies only to the two MultipleDays tags. Any tag not listed returns the
        /// current time unchanged.
        /// </summary>
        public DateTime GetScheduleTimeForTimeSlots(NotifTimeBoxType timeBoxType, int addExtraDays = 0)
        {
            // DateTime.Now is local time, so every slot hour below is in the device's time zone.
            var scheduleDateTime = DateTime.Now;

            if (timeBoxType == NotifTimeBoxType.ContinuousSlot1NextDay)
            {
                // Date drops the time of day before the hour is added. Example: called at 21:30 on
                // day D, this gives D+1 at 14:00 plus the random minutes.
                scheduleDateTime = scheduleDateTime.AddDays(1).Date;
                scheduleDateTime = scheduleDateTime.AddHours(14);
                scheduleDateTime = scheduleDateTime.AddMinutes(PSUtil.GetRandomIntInRange(0, 60));
            }
            else if (timeBoxType == NotifTimeBoxType.ContinuousSlot2NextDay)
            {
                scheduleDateTime = scheduleDateTime.AddDays(1).Date;
                scheduleDateTime = scheduleDateTime.AddHours(16);
                scheduleDateTime = scheduleDateTime.AddMinutes(PSUtil.GetRandomIntInRange(0, 60));
            }
            else if (timeBoxType == NotifTimeBoxType.ContinuousSlot3NextDay)
            {
                scheduleDateTime = scheduleDateTime.AddDays(1).Date;
                scheduleDateTime = scheduleDateTime.AddHours(18);
                scheduleDateTime = scheduleDateTime.AddMinutes(PSUtil.GetRandomIntInRange(0, 60));
            }
            else if (timeBoxType == NotifTimeBoxType.ContinuousSlot4NextDay)
            {
                scheduleDateTime = scheduleDateTime.AddDays(1).Date;
                scheduleDateTime = scheduleDateTime.AddHours(20);
                scheduleDateTime = scheduleDateTime.AddMinutes(PSUtil.GetRandomIntInRange(0, 60));
            }
            else if (timeBoxType == NotifTimeBoxType.ContinuousSlot2Today)
            {
                // Today slots keep today's date; for a time in the future, the caller must only
                // use them before the slot hour, which the CanScheduleForContinuousSlot checks
                // enforce.
                scheduleDateTime = scheduleDateTime.Date;
                scheduleDateTime = scheduleDateTime.AddHours(16);
                scheduleDateTime = scheduleDateTime.AddMinutes(PSUtil.GetRandomIntInRange(0, 60));
            }
            else if (timeBoxType == NotifTimeBoxType.ContinuousSlot3Today)
            {
                scheduleDateTime = scheduleDateTime.Date;
                scheduleDateTime = scheduleDateTime.AddHours(18);
                scheduleDateTime = scheduleDateTime.AddMinutes(PSUtil.GetRandomIntInRange(0, 60));
            }
            else if (timeBoxType == NotifTimeBoxType.LapserSlot1MultipleDays)
            {
                // Example: with addExtraDays 3, called on day D at any time, the result is day D+4
                // at 14:00 plus the random minutes.
                scheduleDateTime = scheduleDateTime.AddDays(1 + addExtraDays).Date;
                scheduleDateTime = scheduleDateTime.AddHours(14);
                scheduleDateTime = scheduleDateTime.AddMinutes(PSUtil.GetRandomIntInRange(0, 60));
            }
            else if (timeBoxType == NotifTimeBoxType.LapserSlot3MultipleDays)
            {
                scheduleDateTime = scheduleDateTime.AddDays(1 + addExtraDays).Date;
                scheduleDateTime = scheduleDateTime.AddHours(18);
                scheduleDateTime = scheduleDateTime.AddMinutes(PSUtil.GetRandomIntInRange(0, 60));
            }
            else if (timeBoxType == NotifTimeBoxType.LapserSlot1SingleDay)
            {
                // Single-day lapser slots always land two calendar days after today, ignoring
                // addExtraDays.
                scheduleDateTime = scheduleDateTime.AddDays(2).Date;
                scheduleDateTime = scheduleDateTime.AddHours(14);
                scheduleDateTime = scheduleDateTime.AddMinutes(PSUtil.GetRandomIntInRange(0, 60));
            }
            else if (timeBoxType == NotifTimeBoxType.LapserSlot3SingleDay)
            {
                scheduleDateTime = scheduleDateTime.AddDays(2).Date;
                scheduleDateTime = scheduleDateTime.AddHours(18);
                scheduleDateTime = scheduleDateTime.AddMinutes(PSUtil.GetRandomIntInRange(0, 60));
            }

            // The random minutes are drawn on every call, so two calls for the same tag can give
            // different times.
            return scheduleDateTime;
        }

        #region Evaluate and Schedule Notifications By Priority List

        //Evaluate and schedule local notifs whenever application pause event occurs
        private void EvaluateAndScheduleLocalNotifications()
        {
            // The experiment gate matches the other handlers, so pause does nothing unless the
            // value is 2.
            if (Experiments.NotificationsOpts != 2)
            {
                return;
            }

            // Starts a new batch; the batch sent at the end holds only what this evaluation and
            // the registered actions queue.
            NotifsToBeScheduled.Clear();

            // Picks the first passing slot 1 notif and excludes its type from slot 2. A null
            // result (nothing passed) means slot 2 has no exclusion.
            var continuousSlot1Result = EvaluateNotificationRequirementsAndScheduleNotifsWithPriority(ContinuousSlot1NextDayLocalNotifs);
            // The result is ignored because nothing later needs the slot 2 winner.
            EvaluateNotificationRequirementsAndScheduleNotifsWithPriority(ContinuousSlot2NextDayLocalNotifs, continuousSlot1Result);
            var continuousSlot3Result = EvaluateNotificationRequirementsAndScheduleNotifsWithPriority(ContinuousSlot3NextDayLocalNotifs);
            EvaluateNotificationRequirementsAndScheduleNotifsWithPriority(ContinuousSlot4NextDayLocalNotifs, continuousSlot3Result);

            // Only one branch runs. Before 16:00 both today slots are tried, from 16:00 to 17:59
            // only slot 3; from 18:00, or on install day, neither is tried. Example: pausing at
            // 17:10 on day 2 schedules only the 18:00 list.
            if (CanScheduleForContinuousSlot2Today())
            {
                EvaluateNotificationRequirementsAndScheduleNotifsWithPriority(ContinuousSlot2TodayLocalNotifs);
                EvaluateNotificationRequirementsAndScheduleNotifsWithPriority(ContinuousSlot3TodayLocalNotifs);
            }
            else if (CanScheduleForContinuousSlot3Today())
            {
                EvaluateNotificationRequirementsAndScheduleNotifsWithPriority(ContinuousSlot3TodayLocalNotifs);
            }

            // As with the continuous pairs, slot 3 skips the class that slot 1 picked.
            var lapserSlot1SingleDayResults = EvaluateNotificationRequirementsAndScheduleNotifsWithPriority(LapserSlot1SingleDayLocalNotifs);
            EvaluateNotificationRequirementsAndScheduleNotifsWithPriority(LapserSlot3SingleDayLocalNotifs, lapserSlot1SingleDayResults);

            var result = false;
            // When NotificationsOptsV2 is 0 the flag is true, and the code uses List1, then List2
            // or the backfill list, then L8L13. Any other value uses List1Variant and the L2L27
            // WOTD list only.
            var isVariant = Experiments.NotificationsOptsV2 == 0;

            // result records whether any entry of the chosen list passed CheckRequirements, even
            // if ScheduleLocalNotif then skipped it for having a past time.
            if (isVariant)
            {
                result = ScheduleNotifsFromList(LapserSlot1MultipleDaysL2L7LocalNotifsList1);
            }
            else
            {
                result = ScheduleNotifsFromList(LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant);
            }

            // Example with the flag true: if no List1 lapser passes, the WOTD entries go to the
            // 14:00 slot; if one passes, the same WOTD values go to the 18:00 slot.
            if (isVariant)
            {
                if (!result)
                {
                    ScheduleNotifsFromList(LapserSlot1MultipleDaysL2L7LocalNotifsList2);
                }
                else
                {
                    ScheduleNotifsFromList(LapserSlot3MultipleDaysL2L7BackFillLocalNotifs);
                }
            }

            // Both branches schedule every passing entry of their list.
            if (isVariant)
            {
                ScheduleNotifsFromList(LapserSlot1MultipleDaysL8L13LocalNotifs);
            }
            else
            {
                ScheduleNotifsFromList(LapserSlot3MultipleDaysL2L27LocalNotifsVariant);
            }

            // The fixed lists are scheduled every time, independent of the NotificationsOptsV2
            // branch.
            ScheduleNotifsFromList(D0D1LocalNotifsList);
            ScheduleNotifsFromList(OtherLocalNotifs);

            // Runs after all built-in lists so that any ScheduleLocalNotif calls the callbacks
            // make land in the same batch.
            InvokeScheduleNotificationActions();

            // Must come last: the batch is sent only once, and anything queued after this waits
            // until the next evaluation clears it.
            ScheduleSerializedNotifs();
        }

        /// <summary>
        /// Sends the queued notifications to the Java class in one static call. An empty queue
        /// still sends a payload whose array is empty.
        /// </summary>
        private void ScheduleSerializedNotifs()
        {
            // Newtonsoft serializes the list to a JSON array string.
            var serializedNotifsStr = JsonConvert.SerializeObject(NotifsToBeScheduled);

            var jsonObj = new JObject();
            // The array is stored as a string value, not as a nested array, so the Java side
            // receives it double-encoded. Example: {"notifData":"[{...}]"} with the inner quotes
            // escaped.
            jsonObj.Add(NOTIF_DATA_KEY, serializedNotifsStr);

            // The using block disposes the Java class handle after the call.
            using (var androidCls = new UnityEngine.AndroidJavaClass("unityutilities.LocalNotificationService"))
            {
                if (androidCls != null)
                {
                    androidCls.CallStatic("ScheduleNotifications", jsonObj.ToString(Formatting.None));
                }
            }
        }

        /// <summary>
        /// True only on devices past install day (CalculateDaysSinceInstall greater than 0) and
        /// before 16:00 local time. Example: day 3 at 15:59 gives true, day 3 at 16:00 gives false.
        /// </summary>
        private bool CanScheduleForContinuousSlot2Today()
        {
            var currentTime = DateTime.Now;

            if (Game.GameInstance.CalculateDaysSinceInstall() > 0 && currentTime.Hour < 16)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same rule as the slot 2 check with 18:00 as the cut-off. It is consulted only when the
        /// slot 2 check fails.
        /// </summary>
        private bool CanScheduleForContinuousSlot3Today()
        {
            var currentTime = DateTime.Now;

            if (Game.GameInstance.CalculateDaysSinceInstall() > 0 && currentTime.Hour < 18)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks the list in order, schedules the first notif whose CheckRequirements returns true,
        /// and returns it. It returns null if every entry fails or is excluded; an empty list also
        /// gives null.
        /// </summary>
        private BaseLocalNotif EvaluateNotificationRequirementsAndScheduleNotifsWithPriority(
            List<BaseLocalNotif> priorityList,
            BaseLocalNotif excludeNotifType = null)
        {
            for (var i = 0; i < priorityList.Count; i++)
            {
                // Exclusion compares simple class names, so all instances of the winning class are
                // skipped, not just the identical object.
                if (excludeNotifType != null && priorityList[i].GetType().Name.Equals(excludeNotifType.GetType().Name))
                {
                    continue;
                }

                // Entries that fail are passed over, and the search continues with the next one.
                if (priorityList[i].CheckRequirements())
                {
                    ScheduleLocalNotif(priorityList[i]);
                    // Returned as the winner even when ScheduleLocalNotif skipped it for a past
                    // time, so the paired slot still excludes its type.
                    return priorityList[i];
                }
            }

            // A null return means the paired slot is evaluated with no exclusion.
            return null;
        }

        /// <summary>
        /// Unlike the priority walk, every passing entry is scheduled. The return value says
        /// whether at least one passed; an empty list returns false.
        /// </summary>
        private bool ScheduleNotifsFromList(List<BaseLocalNotif> notifList)
        {
            bool result = false;

            for (var i = 0; i < notifList.Count; i++)
            {
                if (notifList[i].CheckRequirements())
                {
                    ScheduleLocalNotif(notifList[i]);
                    // Set from CheckRequirements, not from whether anything was actually queued.
                    result = true;
                }
            }

            // Only the List1 branch in EvaluateAndScheduleLocalNotifications uses this value.
            return result;
        }

        /// <summary>
        /// Drops notifs whose time is not after now, initializes the rest, and then either sends
        /// one straight to LocalNotificationManager or queues it for the batch. The two paths pass
        /// the same seven values.
        /// </summary>
        public void ScheduleLocalNotif(BaseLocalNotif notif, bool immediate = false)
        {
            // CompareTo less than or equal to 0 means the time is now or past, so such a notif is
            // silently skipped.
            if (notif.GetScheduleTime().CompareTo(DateTime.Now) <= 0)
            {
                return;
            }

            // Called only for notifs that will be sent, and before the text and data getters read
            // from the notif.
            notif.Initialize();

            // The immediate path bypasses the batch and the Java class, so a pause evaluation's
            // clear and send do not affect it.
            if (immediate)
            {
                LocalNotificationManager.instance.SendNotification(
                    notif.GetTitleText(),
                    notif.GetSubTitleText(),
                    notif.GetScheduleTime(),
                    notif.GetNotifId(),
                    notif.GetExtraData().ToString(Formatting.None),
                    notif.GetRepeatInterval(),
                    notif.GetChannelId().ToString());
            }
            else
            {
                // Extra data is stored as a compact JSON string and the channel id as its ToString
                // form, so the batch serializes as plain values.
                var notifSerializable = new AndroidNotificationSerializable(
                    notif.GetTitleText(),
                    notif.GetSubTitleText(),
                    notif.GetScheduleTime(),
                    notif.GetNotifId(),
                    notif.GetExtraData().ToString(Formatting.None),
                    notif.GetRepeatInterval(),
                    notif.GetChannelId().ToString());
                // Waits here until ScheduleSerializedNotifs runs at the end of a pause evaluation.
                NotifsToBeScheduled.Add(notifSerializable);
            }
        }

        //whenver the application comes to foreground, cancel the scheduled local notifications to prevent displaying local notifications while the game is in use
        private void CancelScheduledLocalNotifications()
        {
            // Gated on the same experiment value as scheduling.
            if (Experiments.NotificationsOpts != 2)
            {
                return;
            }

            // Uses Unity's Android notification API to cancel all scheduled notifications.
            Unity.Notifications.Android.AndroidNotificationCenter.CancelAllScheduledNotifications();
        }

        //whenver the engine reads data from the server, cancel the scheduled local notifications
        private void CancelScheduledLocalNotifications(object[] args)
        {
            // Matches the object[] signature of the engine events; the arguments are ignored.
            CancelScheduledLocalNotifications();
        }

        /// <summary>
        /// Rebuilds List1Variant with fresh objects and queues each passing entry. The entries go
        /// into NotifsToBeScheduled, so they reach the device only when a batch is sent; this
        /// method does not check the experiment value.
        /// </summary>
        public void ScheduleLapserNotifications()
        {
            FormLapserSlot1MultipleDaysL2L7LocalNotificationsList1ForVariant();
            ScheduleNotifsFromList(LapserSlot1MultipleDaysL2L7LocalNotifsList1Variant);
        }

        #endregion

        #region Functions used for debugging

        /// <summary>
        /// Returns the eight live priority lists, not copies, in the order next-day slots 1 to 4,
        /// today slots 2 and 3, then lapser single-day slots 1 and 3. Changing them changes what
        /// the next evaluation schedules.
        /// </summary>
        public List<List<BaseLocalNotif>> GetNotifsListsForDebugMenu()
        {
            var listOfLists = new List<List<BaseLocalNotif>>();
            listOfLists.Add(ContinuousSlot1NextDayLocalNotifs);
            listOfLists.Add(ContinuousSlot2NextDayLocalNotifs);
            listOfLists.Add(ContinuousSlot3NextDayLocalNotifs);
            listOfLists.Add(ContinuousSlot4NextDayLocalNotifs);
            listOfLists.Add(ContinuousSlot2TodayLocalNotifs);
            listOfLists.Add(ContinuousSlot3TodayLocalNotifs);
            listOfLists.Add(LapserSlot1SingleDayLocalNotifs);
            listOfLists.Add(LapserSlot3SingleDayLocalNotifs);

            return listOfLists;
        }

        /// <summary>
        /// Builds new instances on every call, one of each listed type, without slot tags, for
        /// previewing text in a debug menu; these objects are not part of the scheduling lists.
        /// </summary>
        public List<BaseLocalNotif> GetNotifsListForCheckingUiForDebugMenu()
        {
            var listOfNotifs = new List<BaseLocalNotif>
            {
                new D0ReminderNotif(),
                new LapserL2Notif(),
                new BotGameOverNotif(null, false),
                new BotChatNotif(-123, 1, "", "", "", ""),
                new DailyQuestEndReminderNotif(),
                new SoloSeriesResetNotif(),
                new SoloSeriesProgressNotif(),
                new SoloSeriesEndReminderNotif(),
                new WOTDNotif(),
                new DBHResetNotif(),
                new LeaderboardStartNotif(),
                new LeaderboardProgressNotif(),
                new LeaderboardEndReminderNotif(),
                new LeaderboardEndNotif(),
                new D1RetentionNotif(),
                new DailyQuestProgressNotif(),
                new DailyQuestResetNotif(),
                new DBHEndReminderNotif(),
                new D0ComebackNotif(),
                new D0GetReward(),
                new LapserL3Notif(0),
                new LapserL4Notif(0),
                new LapserL5Notif(0),
                new LapserL6Notif(0),
                new LapserL7Notif(0),
                new ForfeitReminder1Notif(),
                new ForfeitReminder2Notif(),
                new D0TurnNotif(),
                new DLRContinuousNotif(),
                new DLRMilestoneNotif(),
                new DLRMilestoneLapserNotif(),
                new DLRLapserNotif(),
                new WordRevealNotif()
            };

            return listOfNotifs;
        }

        #endregion
    }
}
