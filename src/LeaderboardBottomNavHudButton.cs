/*
 * Bottom navigation button that becomes either the NewLeaderbord or the Leaderboard tab, depending
 * on LeaderBoardDataManager.IsNewLeaderboardEnabled.
 */
using UnityEngine;

public class LeaderboardBottomNavHudButton : BottomNavHudButton
{
    protected override void Awake()
    {
        base.Awake();
        // Must run after base.Awake, which caches the badge RectTransform used by
        // SetUnselectedState.
        CheckAndAssignButtonState();
    }

    /// <summary>
    /// Rechecked on every enable, so the tab follows the flag each time it reappears.
    /// </summary>
    private void OnEnable()
    {
        CheckAndAssignButtonState();
    }
    
    private void CheckAndAssignButtonState()
    {
        if (LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
        {
            _bottomNavHudButtonType = BottomNavHudButtonType.NewLeaderbord;
            SetUnselectedState();
            // The label text is set after SetUnselectedState because that method restyles the
            // label but does not set its text.
            _iconText.text = "Ticket Mania";
        }
        else
        {
            _bottomNavHudButtonType = BottomNavHudButtonType.Leaderboard;
            SetUnselectedState();
            _iconText.text = "Word Rush";
        }
    }
}
