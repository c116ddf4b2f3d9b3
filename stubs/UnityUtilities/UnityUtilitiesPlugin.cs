// Stand-in for the game's own Android plugin (the Java classes unityutilities.Util and
// unityutilities.LocalNotificationService, reached by static calls): answers what the installed package says about
// itself (GetVersionCode is the package's versionCode from its manifest: the build installed, 1 for the first build
// of Application.version; other calls keep the device's default), and schedules a batch of local notifications
// (ScheduleNotifications, {"notifData": "[...]"} as LocalNotificationsV2 sends it) on the device's notification
// center, each item under its id and channel.
using System;
using Newtonsoft.Json.Linq;
using Unity.Notifications.Android;
using UnityEngine;

public static class UnityUtilitiesPlugin
{
    public const string JavaClass = "unityutilities.Util";
    public const string NotificationsClass = "unityutilities.LocalNotificationService";

    // The installed package's versionCode (a test may install another build).
    public static int VersionCode = 1;

    // The plugin answers the Java classes from now on.
    public static void Install()
    {
        AndroidJavaObject.RegisterStaticValueHandler(JavaClass, (method, args) => method == "GetVersionCode" ? (object)VersionCode : null);
        AndroidJavaObject.UnregisterStaticHandler(NotificationsClass, OnNotificationsCall);
        AndroidJavaObject.RegisterStaticHandler(NotificationsClass, OnNotificationsCall);
    }

    // Each item: textTitle, textContent, fireTime (ms since the epoch), id, data, repeatInterval (seconds; none
    // when not above 0), channelID.
    static void OnNotificationsCall(string method, object[] args)
    {
        if (method != "ScheduleNotifications" || args == null || args.Length == 0 || !(args[0] is string text)) return;
        foreach (JObject item in JArray.Parse((string)JObject.Parse(text)["notifData"]))
        {
            long repeat = (long)item["repeatInterval"];
            var notification = new AndroidNotification
            {
                Title = (string)item["textTitle"],
                Text = (string)item["textContent"],
                FireTime = DateTimeOffset.FromUnixTimeMilliseconds((long)item["fireTime"]).LocalDateTime,
                IntentData = (string)item["data"],
                RepeatInterval = repeat > 0 ? TimeSpan.FromSeconds(repeat) : (TimeSpan?)null,
            };
            AndroidNotificationCenter.SendNotificationWithExplicitID(notification, (string)item["channelID"], (int)item["id"]);
        }
    }
}
