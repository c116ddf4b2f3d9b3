using UnityEngine;

/// <summary>
/// Panel on the leaderboard screen offering the leaderboard booster. It is offered only while the
/// player's leaderboard is unlocked and running.
/// </summary>
public class LeaderboardBoosterPanel : MonoBehaviour
{
    private const string SCREEN_TRACKING = "leaderboard";

    [SerializeField] private LeaderboardBoosterButton _boosterButton;

    public static bool CanShowBoosterPanel
    {
        get
        {
            return LeaderBoardDataManager.Instance != null
                   && LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked()
                   && LeaderBoardDataManager.Instance.IsLeaderBoardActive();
        }
    }

    private void OnEnable()
    {
        if (_boosterButton != null)
        {
            _boosterButton.Init(SCREEN_TRACKING);
        }
    }
}
