using ZallaVan;

public class LeaderboardResultDummyPopup
{
    /// <summary>
    /// Set by a leaderboard notification tap: the next check passes once.
    /// </summary>
    public static bool ForceShowPopup;

    /// <summary>
    /// Apart from a forced check, true only when a UI controller exists and it reports that the
    /// reward-state leaderboard popup was handled; otherwise false, including when no controller is present.
    /// </summary>
    public static bool CheckPopupRequirements()
    {
        if (ForceShowPopup)
        {
            ForceShowPopup = false;
            return true;
        }
        if(UIController.instance != null &&
            UIController.instance.CheckAndShowLeaderboardPopup(
                    StateMachine.LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardRewardState))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// V3 whenever the new leaderboard is enabled; otherwise V2New when PopupUi is 1 or more, else
    /// V2.
    /// </summary>
    public static void TriggerAlternateCallback()
    {
        if (!LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled()
            && Experiments.PopupUi >= 1)
        {
            PSScreenManager.ShowPopup<LeaderboardResultsPopupV2New>();
        }
        else
        {
            if (LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() == true)
            {
                PSScreenManager.ShowPopup<LeaderboardResultsPopupV3>();
            }
            else
            {
                PSScreenManager.ShowPopup<LeaderboardResultsPopupV2>();
            }
        }
    }
}
