/*
 * Links Firebase Analytics to the current user. One helper sets the analytics user id from the
 * tracking id. The other fetches the app instance id asynchronously, stores it on UserWrapper and
 * reports it to Track.
 */
using Firebase.Analytics;
using Firebase.Extensions;
using System.Threading.Tasks;
using UnityEngine;

public class FirebaseAnalyticsManager : MonoBehaviour
{
    public static void SetFirebaseAnalyticsUserId()
    {
        // Skipped until Firebase is initialized, and while the tracking id is empty.
        if (FirebaseDynamicLinks.firebaseInitialized && !string.IsNullOrEmpty(UserWrapper.Instance.TrackingId))
        {
            FirebaseAnalytics.SetUserId(UserWrapper.Instance.TrackingId);
        }
    }

    public static void FetchFirebaseAppInstanceId()
    {
        System.Threading.Tasks.Task<string> firebaseAppInstanceIdFetchTask = FirebaseAnalytics.GetAnalyticsInstanceIdAsync();
        // The handler runs on Unity's main thread. Cancellation and faults are only logged; only a
        // successful fetch stores the id and sends the DAU mapping update.
        firebaseAppInstanceIdFetchTask.ContinueWithOnMainThread(task => {
            if (task.IsCanceled)
            {
                PSGameUtil.LoggerUtil("FirebaseAnalyticsManager", "App instance ID fetch was canceled.");
            }
            else if (task.IsFaulted)
            {
                PSGameUtil.LoggerError("FirebaseAnalyticsManager", "FetchFirebaseAppInstanceId", "Encountered an error fetching app instance ID " + task.Exception?.ToString());
            }
            else if (task.IsCompleted)
            {
                UserWrapper.Instance.FirebaseAppInstanceId = task.Result;
                Track.instance.SendUpdateToDauMapping();
                PSGameUtil.LoggerUtil("FirebaseAnalyticsManager", "Firebase App instance ID: " + UserWrapper.Instance.FirebaseAppInstanceId);
            }
            return task;
        }).Unwrap();
    }
}
