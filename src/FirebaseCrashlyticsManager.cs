/*
 * Sends user identity, log messages, exceptions and custom key/value pairs to Firebase
 * Crashlytics, skipping each Crashlytics call until FirebaseDynamicLinks reports Firebase as
 * initialized. SetUserId also copies the sync id into Unity's crash report metadata and sets the
 * tracking id through SetCustomKey.
 */
using Firebase.Crashlytics;
using System;
using UnityEngine;
using UnityEngine.CrashReportHandler;

public class FirebaseCrashlyticsManager
{
    public const string KEY_CURRENT_SCREEN = "CURRENT_SCREEN";
    public const string KEY_CURRENT_POPUP = "CURRENT_POPUP";
    public const string KEY_USER_REFID = "USER_REFID";
    public const string KEY_TRACKING_ID = "tracking_id";
    public static void SetUserId()
    {
        if (FirebaseDynamicLinks.firebaseInitialized && !string.IsNullOrEmpty(User.UserInstance.SyncId))
        {
            Crashlytics.SetUserId(User.UserInstance.SyncId);
            CrashReportHandler.SetUserMetadata(KEY_USER_REFID, User.UserInstance.SyncId);
            SetCustomKey(KEY_TRACKING_ID, User.UserInstance.TrackingId);
        }
    }

    public static void Log(string message)
    {
        if (FirebaseDynamicLinks.firebaseInitialized)
        {
            Crashlytics.Log(message);
        }
    }

    public static void LogException(System.Exception e)
    {
        if (FirebaseDynamicLinks.firebaseInitialized)
        {
            Crashlytics.LogException(e);
        }
    }

    public static void SetCustomKey(string key, string value)
    {
        if (FirebaseDynamicLinks.firebaseInitialized)
        {
            Crashlytics.SetCustomKey(key, value);
        }
        // Unity crash report metadata is written even when Firebase is not initialized, unlike the
        // Crashlytics call above.
        CrashReportHandler.SetUserMetadata(key, value);

    }
}
