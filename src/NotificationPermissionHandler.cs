/*
 * Tracks the Android notification permission and drives the system permission request, keeping its
 * state in fields that are mirrored to PlayerPrefs. Awake runs Init, which loads the show count,
 * last-shown time and can-show flag from PlayerPrefs, then asks a Java helper class for the
 * current grant and rationale state. Init then sends a permission tracking event, may show the
 * native prompt once, and records OS-version changes. ShowNativePermissionPopup registers
 * callbacks that each end in SetNotifsPermission, which updates the fields, fires tracking and
 * persists the state on the main thread. Other classes read that state through the static Instance
 * and the getter methods.
 */
using UnityEngine;
using UnityEngine.Android;

using static UnityEngine.Android.Permission;
using static UnityEngine.Android.PermissionCallbacks;
using DG.Tweening;
using WellaLor;
using common_infra.Unity;
using System;
using Unity.Notifications.Android;
using StateMachine;

public class NotificationPermissionHandler : MonoBehaviour
{
    /// <summary>
    /// Other classes reach the handler only through this field, so it is null until Init has run in
    /// Awake.
    /// </summary>
    public static NotificationPermissionHandler                Instance;

    private const string                                       PLAYERPREF_PERMISSION_POPUP_SHOW_COUNT       =   "permission_popup_show_count"   ;
    private const string                                       PLAYERPREF_PERMISSION_POPUP_LAST_SHOWN_TS    =   "permission_popup_last_show_ts"    ;
    private const string                                       PLAYERPREF_CAN_SHOW_PERMISSION_POPUP         =   "can_show_permission_popup"        ;
    private const string                                       PLAYERPREF_OS_VERSION                        =   "os_version"                       ;
    private const string                                       PLAYERPREF_NOTIFICATION_PERMISSION_STATUS    =   "notification_permission_status"   ;

    private const string                                       NOTIF_PERMISSION_STRING                      =   "android.permission.POST_NOTIFICATIONS"        ;
    /// <summary>
    /// API level 33 is the Android release where POST_NOTIFICATIONS became a runtime permission.
    /// </summary>
    private const int                                          OS_VERSION_TO_SHOW_NOTIF_PERMISSION          =   33                                             ;
    private const int                                          NOTIFS_PERMISSIONS_GRANTED                   =   0                                              ;
    private const int                                          NOTIFS_PERMISSIONS_DENIED                    =   1                                              ;
    /// <summary>
    /// UNDEFINED is passed only by the don't-ask-again callback and is never written to
    /// PlayerPrefs, which only ever receives GRANTED or DENIED.
    /// </summary>
    private const int                                          NOTIFS_PERMISSIONS_UNDEFINED                 =   2                                              ; 
    public  const int                                          TARGET_SDK_TO_SHOW_PERMISSION_POPUP          =   33                                             ;
    private static AndroidJavaClass                            _permissionHandler                                                                              ;

    int                                                        _popupShownCount                                                                                ;
    bool                                                       _isNotifPermissionGranted                                                                       ;
    long                                                       _lastShownTimeStamp                                                                             ;
    /// <summary>
    /// The stored value is inverted: 0 or a missing key means the prompt may be shown, so a fresh
    /// install starts as true.
    /// </summary>
    bool                                                       _canShowNativePopup                                                                             ;
    bool                                                       _shouldShowPermissionRationale                                                                  ;


    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// The args are not read.
    /// </summary>
    public void SendNotifPermissionTracking(params object[] args)
    {
        string              notifPersmissionTrackF          = _isNotifPermissionGranted ? "permission" : "no_permission";
        AndroidNotificationCenter.Initialize();
        AndroidNotificationChannel[]
                            notificationChannel             = AndroidNotificationCenter.GetNotificationChannels();
        int                 notificationChannelLength       = notificationChannel.Length;
        // With fewer than five channels all four per-channel flags are sent as 0. Otherwise array
        // indexes 1 to 4 supply the Enabled flags of every channel after the first, in the order
        // GetNotificationChannels returns them.
        if(notificationChannelLength < 5)
        {
            Track.TrackCounter("local", notifPersmissionTrackF
                               ,Convert.ToInt32(false).ToString()
                               ,Convert.ToInt32(false).ToString()
                               ,Convert.ToInt32(false).ToString()
                               ,Convert.ToInt32(false).ToString()
                               , PSUtil.GetAndroidOSVersion()
                               ,""
                               ,""
                               );
        }
        else
        {
            Track.TrackCounter("local", notifPersmissionTrackF
                               ,Convert.ToInt32(notificationChannel[1].Enabled).ToString()
                               ,Convert.ToInt32(notificationChannel[2].Enabled).ToString()
                               ,Convert.ToInt32(notificationChannel[3].Enabled).ToString()
                               ,Convert.ToInt32(notificationChannel[4].Enabled).ToString()
                               , PSUtil.GetAndroidOSVersion()
                               ,""
                               ,""
                               );
        }

    }

    private void Init()
    {
        Instance   = this;

        //initial setup
        _popupShownCount                        =   PlayerPrefs.GetInt(   PLAYERPREF_PERMISSION_POPUP_SHOW_COUNT        ,   0       )                    ;
        // The timestamp is stored as a string because PlayerPrefs has no long type; a failed parse
        // leaves it at 0.
        long.TryParse(PlayerPrefs.GetString(   PLAYERPREF_PERMISSION_POPUP_LAST_SHOWN_TS         ,   "0"     ),  out _lastShownTimeStamp);
        _canShowNativePopup                     =   PlayerPrefs.GetInt(   PLAYERPREF_CAN_SHOW_PERMISSION_POPUP      ,   0       )  == 0              ;
        _permissionHandler                      =   new AndroidJavaClass("com.unity.androidnotifications.NotificationPermissionHandler");
        // The grant and rationale state are read once here; only SetNotifsPermission updates the
        // grant afterwards, and the rationale flag is never refreshed.
        _isNotifPermissionGranted               =   _permissionHandler.CallStatic<bool>("IsNotificationPermissionGranted");

        _shouldShowPermissionRationale          =   _permissionHandler.CallStatic<bool>("ShouldShowPermissionRationale");

        // Tracking runs before the possible prompt, so it reports the state at launch.
        SendNotifPermissionTracking();
        CheckAndShowNotificationPermissionPopup(); //used to pop up the dialog once if user opens the app in between experiment cohort flow changes

        //need the following check to send OS updates tracking
        CheckAndFireOSUpdateTracking();
    }

    void CheckAndFireOSUpdateTracking()
    {
        string              currentOSVersion                =   PSUtil.GetAndroidOSVersion();
        string              lastOSVersion                   =   PlayerPrefs.GetString(PLAYERPREF_OS_VERSION, "");
        // -1 means no status has been saved yet.
        int                 lastSavedNotifPermissionValue   =   PlayerPrefs.GetInt(PLAYERPREF_NOTIFICATION_PERMISSION_STATUS, -1);

        bool                lastNotifStatus;
        if(lastSavedNotifPermissionValue == -1)
        {
            //fresh install condition where no permission gets stored
            lastNotifStatus         =   _isNotifPermissionGranted;
        }
        else
        {
            lastNotifStatus         =   lastSavedNotifPermissionValue == NOTIFS_PERMISSIONS_GRANTED;
        }

        // An empty stored version means there is no previous launch to compare, so nothing fires.
        // For example, a stored "13" against a current "14" fires one event carrying both statuses
        // and both versions.
        if(!string.IsNullOrEmpty(lastOSVersion) && !currentOSVersion.Equals(lastOSVersion))
        {
            //os is upgraded and then we need to track it once
            Track.TrackCounter("notif_permission", "os_update"
                               , lastNotifStatus   ?   "permission" :  "no_permission"
                               , _isNotifPermissionGranted ?   "permission" :  "no_permission"
                               , lastOSVersion
                               , currentOSVersion
                               , ""
                               , ""
                               , ""
                               );
        }

        // Saving on every launch makes the next launch compare against this one.
        PlayerPrefs.SetString(PLAYERPREF_OS_VERSION, currentOSVersion);
        PlayerPrefs.SetInt(PLAYERPREF_NOTIFICATION_PERMISSION_STATUS, _isNotifPermissionGranted ? NOTIFS_PERMISSIONS_GRANTED : NOTIFS_PERMISSIONS_DENIED);
        PlayerPrefs.Save();

    }

    void CheckAndShowNotificationPermissionPopup()
    {
        int         sdkVersion                  =   PSUtil.GetAndroidSDKVersion()                                   ;
        if(!_isNotifPermissionGranted && sdkVersion >= OS_VERSION_TO_SHOW_NOTIF_PERMISSION)
        {
            // The Java helper's count is read only when the local count is 0, and the prompt shows
            // only when both sources say it has never been shown.
            if(_popupShownCount == 0)
            {
                _popupShownCount = _permissionHandler.CallStatic<int>("GetNotifPopupShownCount");    //this is live value and checks from the backend, used here as a fallback in case our internal memory is deleted
            }
            
            if(_popupShownCount == 0)
            {
                //Idealy this condition means, player has not opened the app after the update and the experiment got disabled after his first session.
                ShowNativePermissionPopup();
            }
        }
        
    }

    public bool     CheckNotifPermission()
    {
        return _isNotifPermissionGranted;
    }

    public int      GetPopupShownCount()
    {
        return _popupShownCount;
    }

    public void     ShowNativePermissionPopup()
    {
        if(!_canShowNativePopup)
        {
            // this condition basically means, player has chosen "Don't ask again option on the first prompt itself"
            Track.TrackCounter("local","notif_permission_popup","ineligible", "", "", "", "", "", "");
            return;
        }
        
        // The view event reports this show's ordinal, which is the stored count plus one.
        FireNativePopupTracking("view");

        // Each callback forwards its own status code to SetNotifsPermission and ignores the
        // permission name.
        PermissionCallbacks     permissionCallbacks    = new PermissionCallbacks();
        permissionCallbacks.PermissionDenied                          += PermissionDeniedCallback;
        permissionCallbacks.PermissionDeniedAndDontAskAgain           += DontAskAgainCallback;
        permissionCallbacks.PermissionGranted                         += GrantedCallback;
        //to ensure tracking is called before callback
        void PermissionDeniedCallback(string permissionName)
        {
            SetNotifsPermission(NOTIFS_PERMISSIONS_DENIED);
        }

        void DontAskAgainCallback(string permissionName)
        {
            SetNotifsPermission(NOTIFS_PERMISSIONS_UNDEFINED);
        }

        void GrantedCallback(string permissionName)
        {
            SetNotifsPermission(NOTIFS_PERMISSIONS_GRANTED);
        }
        // Shows the system dialog, which later invokes one of the three callbacks.
        RequestUserPermission(NOTIF_PERMISSION_STRING, permissionCallbacks);
    }

    void FireNativePopupTracking(string trackF)
    {
        bool                isDarkMode              = _permissionHandler.CallStatic<bool>("IsDarkMode");
        string              context                 = "splash_screen"       ;
        // The context is splash_screen unless the home screen is on top.
        if(PSScreenManager.GetTopMostTweenedScreen() is HomeScreenV2)
        {
            context = "home_screen";
        }

        Tracking            t   = new Tracking
                                {
                                    K               = "dialog"                              ,
                                    P               = context                               ,
                                    C               = (isDarkMode ? "dark" : "light")       ,
                                    O               = "notif_permission_native"             ,
                                    F               = trackF                                ,
                                    G               = (_popupShownCount + 1).ToString()
                                };
        // This also runs from the permission callbacks, so the event is queued onto the Unity
        // thread.
        ThreadHelper.ScheduleActionOnUnityThread(() =>
        {
            Track.TrackCounter(t);
        });
    }

    public long GetLastShowTimeStamp()
    {
        return _lastShownTimeStamp;
    }

    private void SetNotifsPermission(int notifsPermissionsStatus)
    {
        _canShowNativePopup = _permissionHandler.CallStatic<bool>("ShouldShowPermissionRationale"); //this always gets false if the permission is denied while this might be an ideal check

        // Granted tracks allow. Denied tracks swipe_away only when the rationale was expected at
        // launch and is still expected now, and dont_allow otherwise. Don't-ask-again tracks
        // dont_allow when the rationale was expected at launch, and otherwise re-enables the
        // prompt and tracks swipe_away.
        switch (notifsPermissionsStatus)
        {
            case NOTIFS_PERMISSIONS_GRANTED:                    //notification
                _isNotifPermissionGranted   = true;
                FireNativePopupTracking("allow");
                break;

            case NOTIFS_PERMISSIONS_DENIED:                    //dont allow
                _isNotifPermissionGranted   = false;

                if(_shouldShowPermissionRationale && _canShowNativePopup) //if canShowNativePopup is false then the value shouldShowRationale is nulled out
                {
                    _canShowNativePopup     = true;
                    FireNativePopupTracking("swipe_away");
                }
                else
                {
                    FireNativePopupTracking("dont_allow");
                }

                break;

            case NOTIFS_PERMISSIONS_UNDEFINED:                    //back arrow
                if(_shouldShowPermissionRationale)
                {
                    FireNativePopupTracking("dont_allow");
                }
                else
                {
                    _canShowNativePopup     = true;
                    FireNativePopupTracking("swipe_away");
                }

                break;

            

        }
        // Every outcome counts as one show and stamps the time, so the cap and cooldown checks in
        // NativeNotificationPermissionPopup see it.
        _popupShownCount        =   _popupShownCount + 1;
        _lastShownTimeStamp     =   PSUtil.GetCurrentTimestamp();

        // The values are copied into locals so the main-thread write stores this callback's state
        // even if the fields change before it runs.
        int                 shownCount              = _popupShownCount;
        long                lastShownTs             = _lastShownTimeStamp;
        bool                canShowPopup            = _canShowNativePopup;
        bool                isGranted               = _isNotifPermissionGranted;
        ThreadHelper.InvokeOnMainThread(() =>
        {
            PlayerPrefs.SetInt(PLAYERPREF_PERMISSION_POPUP_SHOW_COUNT, shownCount);
            PlayerPrefs.SetString(PLAYERPREF_PERMISSION_POPUP_LAST_SHOWN_TS, lastShownTs.ToString());

            // The flag is stored inverted so that Init reads 0 as can-show.
            PlayerPrefs.SetInt(PLAYERPREF_CAN_SHOW_PERMISSION_POPUP, canShowPopup ? 0 : 1);  //set this value based on CanShowPermissionDialog
            PlayerPrefs.SetInt(PLAYERPREF_NOTIFICATION_PERMISSION_STATUS, isGranted ? NOTIFS_PERMISSIONS_GRANTED : NOTIFS_PERMISSIONS_DENIED);

            PlayerPrefs.Save();
        });

        
    }

    public bool CanShowNativePopup()
    {
        return _canShowNativePopup;
    }
    
}
