/*
 * Fills the leaderboard screen header with one of three states: the games left before unlock, a
 * live countdown to the current event's end, or a countdown to the next event's start. Each
 * screen-initialized event reruns the setup. Countdowns are handed to TimeManager, which updates
 * the text and, at the target time, asks the leaderboard screen to reinitialize, so the header
 * moves on to its next state. The last registered timestamp is kept so OnDestroy can cancel that
 * completion callback.
 */
using WELREREN;
using UnityEngine;
using TMPro;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;

public class LeaderboardHeaderSection : MonoBehaviour
{
    #region Serialized Variables
    [Space]
    [Header("GAMEOBJECT REFERENCES")]

    [SerializeField]
    private TextMeshProUGUI timerTextPrefix;

    [SerializeField]
    private TextMeshProUGUI timerText;

    [SerializeField]
    private WELRERENImage leaderboardTimerBG;

    [SerializeField]
    private Color lbLockedHeaderColor;

    [SerializeField]
    private Color lbUnlockedHeaderColor;

    [SerializeField]
    private Button backButton;
    #endregion

    #region Instance Variables
    /// <summary>
    /// This is the timestamp last passed to RegisterForTimeComplete; it is kept because
    /// unregistering needs the same timestamp.
    /// </summary>
    private long _lastRegisteredTs;
    private bool _comingFromGameboard = false;
    #endregion

    #region Unity Overrides
    private void Awake()
    {
        LeaderboardScreen.OnLeaderboardScreenInitialized += Init;
    }

    private void OnDestroy()
    {
        LeaderboardScreen.OnLeaderboardScreenInitialized -= Init;

        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.UnregisterUpdatedTextComponent(timerText);
            TimeManager.Instance.UnregisterForTimeComplete(_lastRegisteredTs, LeaderboardScreen.RaiseOnRequestToReinitializeLeaderboardScreen);
        }
    }
    #endregion

    #region Setups
    private void Init(params object[] args)
    {
        // The screen raises the event with the tab state first and the came-from-gameboard flag
        // second. When the flag is absent or not a bool, the value from an earlier call is kept.
        if (args != null && args.Length >= 2 && args[1] is bool)
        {
            _comingFromGameboard = (bool)args[1];
        }

        CheckAndSetTimerText();
        CheckAndShowBackButton();
    }

    private void CheckAndSetTimerText()
    {
        // The unlocked colour is the default; only the locked branch swaps in the locked colour.
        leaderboardTimerBG.color = lbUnlockedHeaderColor;

        if (!LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked())
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            var prefix = "Event unlocks ";

            sb.Append("SOON");

            // Below the games threshold the header reads, for example, "Event unlocks after" "3
            // GAMES". When enough games have been played but the leaderboard is still locked, it
            // stays "Event unlocks" "SOON".
            if (Game.GameInstance.TotalGamesPlayed < RuntimeWrapper.LeaderboardUnlockGamesCount)
            {
                prefix = "Event unlocks after ";

                var gamesToUnlock = RuntimeWrapper.LeaderboardUnlockGamesCount - Game.GameInstance.TotalGamesPlayed;
                sb.Clear();
                sb.Append(gamesToUnlock);
                sb.Append(gamesToUnlock > 1 ? " GAMES" : " GAME");
            }

            timerTextPrefix.text = prefix;
            timerText.text = sb.ToString();

            leaderboardTimerBG.color = lbLockedHeaderColor;
        }
        else if (LeaderBoardDataManager.Instance.IsLeaderBoardActive())
        {
            timerTextPrefix.text = "Event ends in ";

            if (TimeManager.Instance != null)
            {
                var endTime = LeaderBoardDataManager.Instance.CurrentLeaderBoard.GetLeaderboardActivePeriodEndTime();
                TimeManager.Instance.RegisterTextComponentToBeUpdated(timerText, endTime, TimeManager.TimerFormat.HMS);
                TimeManager.Instance.RegisterForTimeComplete(endTime, LeaderboardScreen.RaiseOnRequestToReinitializeLeaderboardScreen);

                _lastRegisteredTs = endTime;
            }
        }
        else
        {
            var startTime = LeaderBoardDataManager.Instance.FetchStartTimeStampOfNextLeaderBoard();

            // A start time that has already passed, or a missing TimeManager, falls back to a
            // static SOON label instead of a countdown.
            if (startTime > PSUtil.GetCurrentTimestamp() && TimeManager.Instance != null)
            {
                timerTextPrefix.text = "Event starts in ";
                TimeManager.Instance.RegisterTextComponentToBeUpdated(timerText, startTime, TimeManager.TimerFormat.HMS);
                TimeManager.Instance.RegisterForTimeComplete(startTime, LeaderboardScreen.RaiseOnRequestToReinitializeLeaderboardScreen);

                _lastRegisteredTs = startTime;
            }
            else
            {
                timerTextPrefix.text = "Event starts ";
                timerText.text = "SOON";
            }
        }
    }

    private void CheckAndShowBackButton()
    {
        backButton.gameObject.SetActive(_comingFromGameboard);
    }
    #endregion


    #region Button Actions
    /// <summary>
    /// Mirrors the screen's hardware back handling. It returns to the associated game when the
    /// previous screen was the gameboard; otherwise it hands back handling to the top tweened
    /// screen.
    /// </summary>
    public void BackButtonClicked()
    {
        if (ScreenManager.PreviousScreenType == typeof(GameboardScreen) && StateMachine.StateMachineManager.Instance != null && StateMachine.StateMachineManager.Instance.MainGameBoard.AssociatedGame != null)
        {
            GameEvents.RaiseOnMultiplayerGameClicked(StateMachine.StateMachineManager.Instance.MainGameBoard.AssociatedGame);
        }
        else
        {
            PSScreenManager.GetTopMostTweenedScreen().HardwareBackButtonPressed();
        }
    }
    #endregion
}
