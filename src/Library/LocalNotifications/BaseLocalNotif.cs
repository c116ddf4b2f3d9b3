/*
 * Base class for a local Android notification: subclasses supply the title, text, id, type,
 * channel, extra data and schedule time, and CheckRequirements decides whether it should be
 * scheduled. That check runs in a fixed order: debug flag, channel enabled, the Initialize hook,
 * game data loaded, the subclass check, then a future time. Virtual members supply defaults of no
 * repeat, no debug notif, and a debug time seven seconds ahead.
 */
using System;
using Newtonsoft.Json.Linq;
using Unity.Notifications.Android;

namespace Library.LocalNotifications
{
    public abstract class BaseLocalNotif
    {
        /// <summary>
        /// Starts as true, so this step of the check passes unless it is switched off.
        /// </summary>
        private            bool              _globalConditionForDebug = true;
        private            NotifTimeBoxType  _notifTimeBoxType;
        protected abstract bool              CheckRequirementsForNotif();
        public abstract    string            GetTitleText();
        public abstract    string            GetSubTitleText();
        public abstract    int               GetNotifId();
        public abstract    LocalNotifType    GetLocalNotifType();
        public abstract    LocalNotifChannelID GetChannelId();
        public abstract    JObject           GetExtraData();
        public abstract    DateTime          GetScheduleTime();

        public NotifTimeBoxType NotifTimeBoxType
        {
            get => _notifTimeBoxType;
            set => _notifTimeBoxType = value;
        }

        public bool GlobalConditionForDebug
        {
            get => _globalConditionForDebug;
            set => _globalConditionForDebug = value;
        }

        public bool CheckRequirements()
        {
            if (!GlobalConditionForDebug)
                return false;

            // The channel is looked up by the name of the enum member, not by a number.
            var channel = AndroidNotificationCenter.GetNotificationChannel(GetChannelId().ToString());
            if (!channel.Enabled)
            {
                return false;
            }

            // Initialize runs before the game-manager check, so it runs even when the check then
            // fails.
            Initialize();
            if (PSGameManager.gameManager == null || !PSGameManager.gameManager.AllEntitiesRead)
                return false;

            // The schedule time is read only if the subclass check passes; a time at or before now
            // fails, as CompareTo then gives zero or less.
            return CheckRequirementsForNotif() && GetScheduleTime().CompareTo(DateTime.Now) > 0;
        }

        public virtual long GetRepeatInterval()
        {
            // Zero is the default value.
            return 0L;
        }

        public virtual void Initialize()
        {
        }

        public virtual bool ScheduleDebugNotif()
        {
            return false;
        }

        public virtual DateTime GetDebugNotifScheduleTime()
        {
            // Example: called at 10:00:00, this returns 10:00:07.
            return DateTime.Now.AddSeconds(7.0);
        }

        /// <summary>
        /// Runs when the player taps this notification; the tap data is its extra data.
        /// </summary>
        public virtual void HandleNotifClick(JObject notifData)
        {
        }

        /// <summary>
        /// The native class that shows the notification; empty for the plain one.
        /// </summary>
        public virtual string GetAndroidClassName()
        {
            return "";
        }

        /// <summary>
        /// The class that handles the tap, by full type name.
        /// </summary>
        public virtual string GetUnityClassName()
        {
            return GetType().ToString();
        }

        public LocalNotifChannelID GetDebugChannelID()
        {
            // Every subclass gets this same channel, whatever GetChannelId returns.
            return LocalNotifChannelID.WordBingo;
        }
    }
}
