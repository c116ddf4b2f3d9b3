/*
 * Routes diagnostics to Firebase Crashlytics, Unity's CrashReportHandler and Bugsnag. Crashlytics
 * calls are made only once FirebaseDynamicLinks.firebaseInitialized is true, while
 * CrashReportHandler and Bugsnag are called regardless. Constructing an instance subscribes to
 * engine events, so the Bugsnag user is set after entities are read (old users) or synced (new
 * users), and again after login.
 */
using BugsnagUnity;
using CrashReportHandler = UnityEngine.CrashReportHandler.CrashReportHandler;
using Crashlytics = Firebase.Crashlytics.Crashlytics;

public class CrashlyticsManager
{
    public const string KEY_CURRENT_SCREEN = "CURRENT_SCREEN";
    public const string KEY_CURRENT_POPUP = "CURRENT_POPUP";
    public const string KEY_USER_REFID = "USER_REFID";
    public const string KEY_TRACKING_ID = "tracking_id";

    public CrashlyticsManager()
    {
        if (UIController.isOldUser)
        {
            PSEngineEvents.onAllEntititesRead += SetupBugSnagUser;
        }
        else
        {
            PSEngineEvents.onAllEntitiesSynced += SetupBugSnagUser;
        }
        PSEngineEvents.onLoginFlowComplete += SetupBugSnagUser;
    }

    ~CrashlyticsManager()
    {
        PSEngineEvents.onAllEntitiesSynced -= SetupBugSnagUser;
        PSEngineEvents.onAllEntititesRead -= SetupBugSnagUser;
        PSEngineEvents.onLoginFlowComplete -= SetupBugSnagUser;
    }

    public static void SetUserId()
    {
        // Does nothing before Firebase is initialised or while SyncId is empty, so it must be
        // called again once both are ready.
        if (FirebaseDynamicLinks.firebaseInitialized && !string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
        {
            Crashlytics.SetUserId(UserWrapper.Instance.SyncId);
            CrashReportHandler.SetUserMetadata(KEY_USER_REFID, UserWrapper.Instance.SyncId);
            SetCustomKey(KEY_TRACKING_ID, UserWrapper.Instance.TrackingId);
        }
    }

    public static void Log(string tag, string message, bool printLog = true)
    {
        // Console output is skipped only when printLog is true and the tag is "Track"; any other
        // tag, or printLog false, prints.
        if (!printLog || !tag.Equals("Track"))
        {
            UnityEngine.Debug.Log(tag + " : " + message);
        }

        if (FirebaseDynamicLinks.firebaseInitialized)
        {
            Crashlytics.Log(tag + " " + message);
        }
    }

    public static void LogException(System.Exception e)
    {
        if (FirebaseDynamicLinks.firebaseInitialized)
        {
            Crashlytics.LogException(e);
        }

        // Bugsnag is notified even when Firebase is not yet initialised.
        Bugsnag.Notify(e);
    }

    public static void SetCustomKey(string key, string value)
    {
        if (FirebaseDynamicLinks.firebaseInitialized)
        {
            Crashlytics.SetCustomKey(key, value);
        }

        CrashReportHandler.SetUserMetadata(key, value);
    }

    private void SetupBugSnagUser(params object[] args)
    {
        var id = UserWrapper.Instance.SyncId;
        // Name and email fall back to the Game instance's values when the user wrapper's values
        // are empty.
        var name = !string.IsNullOrEmpty(UserWrapper.Instance.Name)
            ? UserWrapper.Instance.Name
            : Game.GameInstance.Name;
        var email = !string.IsNullOrEmpty(UserWrapper.Instance.Email)
            ? UserWrapper.Instance.Email
            : Game.GameInstance.Email;
        Bugsnag.SetUser(id, email, name);
    }
}
