/*
 * Static helpers for the streak-break popup. CheckPopupRequirements returns true only when the
 * streak is broken, the home screen was shown at least three times that day, and neither streak
 * popup was shown that day. The show methods pick the first-time popup while the free reclaim is
 * unused, otherwise the regular one.
 */
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

    public class DbhStreakDummyPopup
    {
        private const int MIN_SCREEN_VIEWS_REQUIRED_TO_TRIGGER_STREAK_BREAK_POPUP = 3;

        public static bool CheckPopupRequirements()
        {
            if (DbhDataManager.instance != null && (DbhDataManager.instance.DbhData.IsStreakBroken))
            {
                long previousDayHomeScreenCount = GetHomeScreenViewCount();
                if (previousDayHomeScreenCount >= MIN_SCREEN_VIEWS_REQUIRED_TO_TRIGGER_STREAK_BREAK_POPUP &&
                    !IsDbhPopupViewedForThatDay())
                    return true;
            }

            return false;
        }
        
        private static bool IsDbhPopupViewedForThatDay()
        {
            return
                LastScreenShownTimes.Instance.GetTotalShownCountForScreenInDay<DbhStreakFirstTimePopup>() > 0 ||
                LastScreenShownTimes.Instance.GetTotalShownCountForScreenInDay<DbhStreakPopup>() > 0;
        }
        
        public static void CheckAndShowPopup()
        {
            // When the data manager instance is null, this falls through to DbhStreakPopup.
            if (DbhDataManager.instance != null && !DbhDataManager.instance.DbhData.IsFreeStreakReclaimUsed)
                PSScreenManager.ShowPopup<DbhStreakFirstTimePopup>();
            else
                PSScreenManager.ShowPopup<DbhStreakPopup>();
        }

        public static void TriggerAlternateCallback()
        {
            // Same choice as CheckAndShowPopup, but passes true as the single popup argument.
            if (DbhDataManager.instance != null && !DbhDataManager.instance.DbhData.IsFreeStreakReclaimUsed)
                PSScreenManager.ShowPopup<DbhStreakFirstTimePopup>(new object[] { true });
            else
                PSScreenManager.ShowPopup<DbhStreakPopup>(new object[] { true });
        }

        private static long GetHomeScreenViewCount()
        {
            long count = 0;
            count = LastScreenShownTimes.Instance.GetTotalShownCountForScreenInDay<HomeScreenV2>();

            return count;
        }

        public static bool IsDbhStreakPopupVisible()
        {
            // Checks only the topmost base screen, so a streak popup lower in the stack counts as
            // not visible.
            return PSScreenManager.GetTopMostBaseScreen() is DbhStreakFirstTimePopup || PSScreenManager.GetTopMostBaseScreen() is DbhStreakPopup;
        }
    }
