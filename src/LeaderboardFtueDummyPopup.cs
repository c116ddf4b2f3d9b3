/// <summary>
/// Decides whether the leaderboard FTUE popup may show: a forced flag passes once, otherwise
/// UIController checks the FTUE state. The alternate callback opens V2 or V3 depending on whether
/// the new leaderboard is enabled.
/// </summary>
public class LeaderboardFtueDummyPopup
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


        // False whenever no UIController instance exists.
        return UIController.instance != null && UIController.instance.CheckAndShowLeaderboardPopup(StateMachine.LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardFTUEState);
    }

    public static void TriggerAlternateCallback() {
        if (!LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
        {
          PSScreenManager.ShowPopup<LeaderBoardFTUEPopupV2>();
        }
        else
        {
          PSScreenManager.ShowPopup<LeaderBoardFTUEPopupV3>();
        }
    }
}
