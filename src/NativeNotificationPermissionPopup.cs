/*
 * Decides whether the notification permission prompt may be surfaced, combining an experiment
 * group, the current permission state and the SDK level with the show count and timestamp kept by
 * NotificationPermissionHandler. TriggerAlternateCallback hands off directly to the handler's
 * native prompt.
 */
using UnityEngine;
using static PSScreenManager;
using DG.Tweening;
using WellaLor;

public class NativeNotificationPermissionPopup
{
    public static bool CheckPopupRequirements()
    {
        NotificationPermissionHandler   npHandler = NotificationPermissionHandler.Instance;

        // All three must hold: the player is in the TEST group, permission is not granted, and the
        // SDK is at least 33.
        if(Experiments.AndroidNotifPermission == (int)AllExperimentGroups.AndroidNotifPermissionExperiments.TEST 
        && !npHandler.CheckNotifPermission()
        && PSUtil.GetAndroidSDKVersion() >= NotificationPermissionHandler.TARGET_SDK_TO_SHOW_PERMISSION_POPUP)
        {
            int         popupShownCount         = npHandler.GetPopupShownCount();
            long        timestamp               = npHandler.GetLastShowTimeStamp();
            long        daysGap                 = PSUtil.GetDaysDiffBetweenTimestamps(timestamp, PSUtil.GetCurrentTimestamp(), true);
            // The gap since the last show is also the window for counting days played; for
            // example, a show 12 days ago counts days played in the last 12 days.
            int         daysPlayedInLastMonth   = EngagementMetrics.Instance.GetNumberOfDaysPlayedInLastNDays((int)daysGap, false);

            // The prompt stays eligible while under the surfacing cap, and only when more than 30
            // days have passed or active days exceed the cooldown setting.
            if(popupShownCount < RuntimeWrapper.NotifPermissionSurfacing.surfacingCap
               && (daysGap > 30 
                   || daysPlayedInLastMonth > RuntimeWrapper.NotifPermissionSurfacing.cooldownDauDays))
            {
                if(!npHandler.CanShowNativePopup())
                {
                    // this condition basically means, player has chosen "Don't ask again option on the first prompt itself"
                    Track.TrackCounter("local","notif_permission_popup","ineligible", "", "", "", "", "", "");
                    return false;
                }
                return true;
            }
            return false;
        }
        return false;

    }

    public static void TriggerAlternateCallback()
    {
        NotificationPermissionHandler.Instance.ShowNativePermissionPopup();
    }
}    
