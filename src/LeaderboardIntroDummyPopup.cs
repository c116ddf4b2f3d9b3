/*
 * Decides whether the leaderboard intro popup may show, and opens V2 or V3 depending on whether
 * the new leaderboard is enabled.
 */
using WellaLor;

public class LeaderboardIntroDummyPopup
{
    /// <summary>
    /// Set by a leaderboard notification tap: the next check passes once.
    /// </summary>
    public static bool ForceShowPopup;

    public static bool CheckPopupRequirements()
    {
        if (ForceShowPopup)
        {
            ForceShowPopup = false;
            return true;
        }
        // With this experiment value, the intro is held back on the same calendar day that the
        // matching FTUE popup version was last shown, so the two do not follow each other.
        if (Experiments.PopupInterruptionsExp == 1) {
            long lastShownTimestamp = 0;
            if(!LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
            {
              lastShownTimestamp = LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<LeaderBoardFTUEPopupV2>();
            }
            else
            {
              lastShownTimestamp = LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<LeaderBoardFTUEPopupV3>();
            }
            if (PSUtil.GetDaysDiffBetweenTimestamps(lastShownTimestamp, PSUtil.GetCurrentTimestamp(), true) == 0) {
                return false;
            }
        }


        // Past the day gap, UIController makes the final check against the active leaderboard
        // state; without an instance the check fails.
        return UIController.instance != null && UIController.instance.CheckAndShowLeaderboardPopup(StateMachine.LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardActiveState);
    }

    public static void TriggerAlternateCallback() {
        if (!LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
        {
          PSScreenManager.ShowPopup<LeaderBoardIntroPopupV2>();
        }
        else
        {
          PSScreenManager.ShowPopup<LeaderBoardIntroPopupV3>();
        }
    }
}
