/*
 * Registers the app's Android notification channels when the component wakes, and wraps
 * AndroidNotificationCenter calls that schedule and cancel local notifications. Awake stores the
 * component in the static instance, then registers the default channel and one more channel per
 * entry of the name map, which the constructor fills before Awake runs. SendNotification posts to
 * a channel by id, so a caller passing a channelId depends on that channel having been registered.
 * Nothing is sent while the privacy helper blocks gameplay.
 */
using UnityEngine;
using Unity.Notifications.Android;
using WellaLor;
using common_infra.Unity;
using System.Linq;
using System.Collections.Generic;

public class LocalNotificationManager : MonoBehaviour {
    private const string DEFAULT_CHANNEL_DESCRIPTION = "Generic Notications";
    public const string NOTIFICATION_CHANNEL_ID_DEFAULT = "WordBingo";
    private const string NOTIFICATION_CHANNEL_NAME_PREFIX = "NOTIFICATION_CHANNEL_NAME_";
    
    public static LocalNotificationManager instance;
    /// <summary>
    /// Keys must be the name prefix followed by 1 through Count with no gaps, because
    /// CreateNewChannels builds each key from its loop index and a missing number throws
    /// KeyNotFoundException.
    /// </summary>
    Dictionary<string, string> NOTIFICATION_CHANNEL_TO_NAME_MAP;
    void Awake() {
        instance = this;
        CreateChannel();
    }

    public LocalNotificationManager()
    {
        NOTIFICATION_CHANNEL_TO_NAME_MAP = new Dictionary<string, string>()
        {
            { "NOTIFICATION_CHANNEL_NAME_1", "Turn and Chat Notifications" },
            { "NOTIFICATION_CHANNEL_NAME_2", "Daily Challenge" },
            { "NOTIFICATION_CHANNEL_NAME_3", "Special Events" },
            { "NOTIFICATION_CHANNEL_NAME_4", "Return Reminders" }
        };

    }
    
    void CreateChannel()
    {
        CreateDefaultChannel();
        CreateNewChannels();
    }

    void CreateDefaultChannel()
    {
        AndroidNotificationChannel defaultChannel = new AndroidNotificationChannel()
        {
            Id = NOTIFICATION_CHANNEL_ID_DEFAULT,
            Name = NOTIFICATION_CHANNEL_ID_DEFAULT,
            Importance = Importance.High,
            Description = DEFAULT_CHANNEL_DESCRIPTION,
        };
        AndroidNotificationCenter.RegisterNotificationChannel(defaultChannel);
    }

    void CreateNewChannels()
    {
        // With the four map entries this registers channel ids ending in 1 to 4, each using its
        // mapped string as both name and description; for example, i = 2 reads the key ending in
        // _2.
        for(int i = 1; i <= NOTIFICATION_CHANNEL_TO_NAME_MAP.Count(); ++i)
        {
            AndroidNotificationChannel      newChannel = new AndroidNotificationChannel()
            {
                Id          = "WordBingoChannel" + i.ToString(),
                Name        = NOTIFICATION_CHANNEL_TO_NAME_MAP[NOTIFICATION_CHANNEL_NAME_PREFIX + i.ToString()],
                Importance  = Importance.High,
                Description = NOTIFICATION_CHANNEL_TO_NAME_MAP[NOTIFICATION_CHANNEL_NAME_PREFIX + i.ToString()],
            };

            AndroidNotificationCenter.RegisterNotificationChannel(newChannel);
        }
    }

    /// <summary>
    /// repeatInterval is in seconds; the long.MinValue default, zero and negative values all leave
    /// the notification non-repeating. The explicit id is the value CancelNotification later takes.
    /// </summary>
    public void SendNotification(string title, string text, System.DateTime firetime, int id, string intentData = "", long repeatInterval = long.MinValue, string channelId = NOTIFICATION_CHANNEL_ID_DEFAULT)
    {
        if(PSPrivacyHelper.Instance.BlockGameplay())
            return;
        var notification = new AndroidNotification();
        // A null or empty title falls back to a fixed app title.
        if (string.IsNullOrEmpty(title))
        {
            title = "Word Bingo";
        }
        notification.Title = title;
        notification.Text = text;
        notification.Style = NotificationStyle.BigTextStyle;
        notification.FireTime = firetime;
        notification.IntentData = intentData;
        notification.Style = NotificationStyle.BigTextStyle;

        if (repeatInterval > 0)
        {
            notification.RepeatInterval = System.TimeSpan.FromSeconds(repeatInterval);
        }

        // Auto-cancel removes the notification from the tray once the user taps it.
        notification.ShouldAutoCancel = true;

        AndroidNotificationCenter.SendNotificationWithExplicitID(notification, channelId, id);
    }
    public void CancelNotification(int id)
    {
        AndroidNotificationCenter.CancelNotification(id);
    }
    /// <summary>
    /// Clears only notifications already shown; scheduled ones are left for CancelAllNotifications.
    /// </summary>
    public void CancelDisplayedNotifications()
    {
        AndroidNotificationCenter.CancelAllDisplayedNotifications();
    }

    public void CancelAllNotifications()
    {
        AndroidNotificationCenter.CancelAllScheduledNotifications();
    }
    
    /// <summary>
    /// The data argument is not read; the call is forwarded only when the multiplayer data manager
    /// singleton exists.
    /// </summary>
    public void TriggerLocalNotifsAndDismiss(string data)
    {
        MultiplayerGameDataManager mpDM = MultiplayerGameDataManager.instance;

        if(mpDM != null)
        {
            mpDM.TriggerLocalNotifsAndDismiss(true, false);
        }
    }

}
