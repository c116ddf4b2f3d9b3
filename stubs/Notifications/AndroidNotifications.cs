// Stand-in for Unity Mobile Notifications (Unity.Notifications.Android): channels, and notifications kept as the
// device would keep them (scheduled until their fire time, then delivered) so they can be read back and cancelled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unity.Notifications.Android
{
    public enum Importance
    {
        None = 0,
        High = 4,
    }

    public enum NotificationStyle
    {
        BigTextStyle = 2,
    }

    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Importance Importance { get; set; }

        /// <summary>A channel is enabled unless its importance is None (as for a channel that was never registered).</summary>
        public bool Enabled
        {
            get { return Importance != Importance.None; }
        }
    }

    public struct AndroidNotification
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public DateTime FireTime { get; set; }

        public TimeSpan? RepeatInterval { get; set; }

        public NotificationStyle Style { get; set; }

        public string IntentData { get; set; }

        public bool ShouldAutoCancel { get; set; }
    }

    /// <summary>A notification handed to the notification center, with its id and channel.</summary>
    public sealed class ScheduledAndroidNotification
    {
        internal ScheduledAndroidNotification(int id, string channelId, AndroidNotification notification)
        {
            Id = id;
            ChannelId = channelId;
            Notification = notification;
        }

        public int Id { get; }

        public string ChannelId { get; }

        public AndroidNotification Notification { get; }

        /// <summary>Delivered once its fire time has passed; a repeating one stays scheduled.</summary>
        public bool Delivered
        {
            get { return Notification.RepeatInterval == null && Notification.FireTime <= DateTime.Now; }
        }
    }

    public static class AndroidNotificationCenter
    {
        private static readonly List<AndroidNotificationChannel> channels = new List<AndroidNotificationChannel>();
        private static readonly Dictionary<int, ScheduledAndroidNotification> notifications = new Dictionary<int, ScheduledAndroidNotification>();

        public static bool Initialize()
        {
            return true;
        }

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            channels.RemoveAll(c => c.Id == channel.Id);
            channels.Add(channel);
        }

        /// <summary>The channel with this id; a channel that was never registered comes back empty and not enabled.</summary>
        public static AndroidNotificationChannel GetNotificationChannel(string channelId)
        {
            return channels.FirstOrDefault(c => c.Id == channelId);
        }

        public static AndroidNotificationChannel[] GetNotificationChannels()
        {
            return channels.ToArray();
        }

        /// <summary>Schedules the notification under this id, replacing any notification that had it.</summary>
        public static void SendNotificationWithExplicitID(AndroidNotification notification, string channelId, int id)
        {
            notifications[id] = new ScheduledAndroidNotification(id, channelId, notification);
        }

        /// <summary>The notifications handed over and not cancelled (the stand-in's view of the device's schedule and tray).</summary>
        public static IReadOnlyList<ScheduledAndroidNotification> GetNotifications()
        {
            return notifications.Values.OrderBy(n => n.Id).ToList();
        }

        public static void CancelNotification(int id)
        {
            notifications.Remove(id);
        }

        public static void CancelAllScheduledNotifications()
        {
            foreach (int id in notifications.Values.Where(n => !n.Delivered).Select(n => n.Id).ToList())
            {
                notifications.Remove(id);
            }
        }

        public static void CancelAllDisplayedNotifications()
        {
            foreach (int id in notifications.Values.Where(n => n.Delivered).Select(n => n.Id).ToList())
            {
                notifications.Remove(id);
            }
        }
    }
}
