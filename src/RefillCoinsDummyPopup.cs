/*
 * Holds static checks that decide whether a refill-coins popup may appear, and shows one of two
 * popup variants. On the gameboard the popup needs CanShowPopup to pass, a running game at round 1
 * or later, and a later calendar day than the last time either variant was shown. Which variant
 * opens depends on an experiment value.
 */
using System;
using UnityEngine;

public class RefillCoinsDummyPopup : MonoBehaviour
{
    private const int MOVES_TO_UNLOCK_REFILL_COINS_POPUP = 15;

    public static bool CheckPopupRequirements()
    {
        return CanShowPopupOnGameboard();
    }

    public static bool CanShowPopupOnGameboard()
    {
        if (!CanShowPopup() || StateMachine.StateMachineManager.Instance == null ||
             StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame == null || StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.RoundNo < 1 ||
            LastScreenShownTimes.Instance == null)
        {
            return false;
        }

        // Takes the later of the two variants' last-shown timestamps, so showing either one
        // counts.
        long lastShownTimestamp = LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<RefillCoinsPopupNew>();
        if (LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<RefillCoinsPopup>() > lastShownTimestamp)
        {
            lastShownTimestamp = LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<RefillCoinsPopup>();
        }

        // Only the calendar dates are compared. A popup shown at 23:59 allows another at 00:01 the
        // next day, but not later on the same day.
        DateTime currentDate = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp()).Date;
        DateTime lastShownDate = PSUtil.ConvertTimestampToDateTime(lastShownTimestamp).Date;
        return currentDate > lastShownDate;
    }

    public static bool CanShowPopup()
    {
        bool result = true;
        // Blocked while the top tweened screen is a DbhGameboardScreen, and on the day of install.
        if (PSScreenManager.GetTopMostTweenedScreen() is DbhGameboardScreen || Game.GameInstance.CalculateDaysSinceInstall() == 0 )
        {
            result = false;
        }
        // Also requires the ads manager to exist, a W2E store-screen ad to be available and at
        // least 15 turns played.
        return result && GamesAdsManager.instance != default && GamesAdsManager.instance.CanWatchW2EAdOnStoreScreen() &&
            Game.GameInstance.TotalTurnCount >= MOVES_TO_UNLOCK_REFILL_COINS_POPUP;
    }

    public static void TriggerAlternateCallback()
    {
        // Any experiment value of 1 or more opens the newer popup.
        if (Experiments.RefillCoinsPopup >= 1)
        {
            PSScreenManager.ShowPopup<RefillCoinsPopupNew>();
        }
        else
        {
            PSScreenManager.ShowPopup<RefillCoinsPopup>();
        }
    }
}
