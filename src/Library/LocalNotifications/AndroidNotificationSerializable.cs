using Newtonsoft.Json;

namespace Library.LocalNotifications
{
    /// <summary>
    /// Serializable structure for Android notification
    /// </summary>
    public class AndroidNotificationSerializable
    {
        /// <summary>
        /// Title of the notification
        /// </summary>
        [JsonProperty("textTitle")] private string notificationTitle;

        /// <summary>
        /// Text associated with notification
        /// </summary>
        [JsonProperty("textContent")] private string notificationSubTitle;

        /// <summary>
        /// Unix-timestamp of the notification's fire time
        /// </summary>
        [JsonProperty("fireTime")] private long notificationFireTime;

        /// <summary>
        /// ID associated with the notification (WILL BE USED FOR HANDLING ONGOING NOTIFICATIONS)
        /// </summary>
        [JsonProperty("id")] private int notificationId;

        /// <summary>
        /// Data passed on to MainActivity
        /// </summary>
        [JsonProperty("data")] private string notificationIntentData;

        /// <summary>
        /// Repeat interval for notifications
        /// </summary>
        [JsonProperty("repeatInterval")] private long notificationRepeatInterval;

        /// <summary>
        /// Generic channel Id
        /// </summary>
        [JsonProperty("channelID")] private string notificationChannelId;

        /// <summary>
        /// Bundles a single scheduled notification for the native side. The private fields are
        /// written out by Newtonsoft.Json because each carries a [JsonProperty] attribute, and the
        /// key names in those attributes form the JSON contract. Renaming a key changes the output
        /// even if the field name stays the same.
        /// </summary>
        public AndroidNotificationSerializable(string title, string text, System.DateTime firetime, int id, string intentData = "",
                                    long repeatInterval = long.MinValue, string channelId = "WordBingo")
        {
            notificationTitle = title;
            notificationSubTitle = text;
            // The fire time is stored as a long rather than a DateTime, so the JSON carries a
            // plain number.
            notificationFireTime = firetime.ToLong();
            notificationId = id;
            notificationIntentData = intentData;
            // long.MinValue is the default when no repeat interval is given, and it is serialized
            // exactly as that value.
            notificationRepeatInterval = repeatInterval;
            // Notifications without an explicit channel go to the "WordBingo" channel.
            notificationChannelId = channelId;
        }
    }
}
