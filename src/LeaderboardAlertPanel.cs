/*
 * Shows a nudge panel while the leaderboard is still locked, counting the games left before it
 * unlocks. It refreshes each time the leaderboard screen raises its initialized event; it
 * subscribes in Awake and unsubscribes in OnDestroy so a destroyed panel gets no further calls.
 */
using TMPro;
using UnityEngine;

public class LeaderboardAlertPanel : MonoBehaviour
{
    #region Serialized Variables
    [SerializeField]
    private TMP_Text title;

    [SerializeField]
    private TMP_Text subtitle;
    #endregion

    #region Instance Variables
    private const string TITLE = "Keep Playing!";
    /// <summary>
    /// The %GAMES% token is swapped for the count text built in Init.
    /// </summary>
    private const string SUBTITLE = "You are %GAMES% away from unlocking the leaderboard!";

    private bool _lbUnlocked;
    #endregion

    void Awake()
    {
        LeaderboardScreen.OnLeaderboardScreenInitialized += Init;
    }

    void OnDestroy()
    {
        LeaderboardScreen.OnLeaderboardScreenInitialized -= Init;
    }

    #region Setups
    private void Init(params object[] args)
    {
        // A missing data manager counts as locked, so the panel shows.
        _lbUnlocked = LeaderBoardDataManager.Instance != null && LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked();

        gameObject.SetActive(!_lbUnlocked);

        if (!_lbUnlocked)
        {
            title.text = TITLE;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // With an unlock count of 10 and 7 games played this is 3, giving "You are 3 games
            // away from unlocking the leaderboard!". With 9 played it reads "1 game", and with 10
            // or more the text falls back to "Event unlocks soon".
            var gamesToUnlock = RuntimeWrapper.LeaderboardUnlockGamesCount - Game.GameInstance.TotalGamesPlayed;

            if (gamesToUnlock <= 0)
            {
                sb.Append("Event unlocks ");
                sb.Append("SOON".ToLower());
                subtitle.text = sb.ToString();
            }
            else
            {
                sb.Append(gamesToUnlock);
                sb.Append(gamesToUnlock > 1 ? " games" : " game");
                subtitle.text = SUBTITLE.Replace("%GAMES%", sb.ToString());
            }
        }
    }
    #endregion
}
