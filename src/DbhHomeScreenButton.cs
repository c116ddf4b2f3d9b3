/*
 * Fills the home screen entry for the daily bingo hunt and handles taps on it. Init shows either
 * the streak-broken icon with a day-streak label or the normal icon. It colours the progress badge
 * green with the current day when today's hunt is done, or dark with the next day otherwise, and
 * writes a countdown prefixed Starts in or Ends in. A tap needs internet. It then opens the streak
 * popup, creates a new game when the game id or temp id is missing, or resumes the saved state
 * through the state machine.
 */
using System.Text;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class DbhHomeScreenButton : MonoBehaviour
{
    #region GAMEOBJECT REFERENCES

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENText _progressText;
    [SerializeField] private WELRERENImage _progressImage;
    [SerializeField] private Shadow _progressImageShadow;
    [SerializeField] private WELRERENText _timer;
    [SerializeField] private GameObject _dbhIcon;
    [SerializeField] private GameObject _dbhStreakBreakIcon;
    [SerializeField] private WELRERENText _dbhStreakText;

    #endregion

    /// <summary>
    /// Badge fill and shadow colours for the completed and pending states; both shadow colours use
    /// alpha 115 of 255.
    /// </summary>
    private static readonly Color32 DBH_COMPLETE_COLOR = new Color32(18, 198, 99, 255);
    private static readonly Color32 DBH_COMPLETE_SHADOW_COLOR = new Color32(70, 205, 89, 115);
    private static readonly Color32 DBH_INCOMPLETE_COLOR = new Color32(41, 27, 111, 255);
    private static readonly Color32 DBH_INCOMPLETE_SHADOW_COLOR = new Color32(255, 255, 255, 115);

    public void Init()
    {
        SetupDbhIconUI();
        SetProgressUI();
        SetTimerText();
    }

    private void SetupDbhIconUI()
    {
        if (DbhDataManager.instance.DbhData.IsStreakBroken)
        {
            _dbhStreakBreakIcon.SetActive(true);
            _dbhIcon.SetActive(false);
            SetupStreakProgressText();
        }
        else
        {
            _dbhStreakBreakIcon.SetActive(false);
            _dbhIcon.SetActive(true);
        }
    }

    private void SetupStreakProgressText()
    {
        StringBuilder text = new StringBuilder();
        text.Append(DbhDataManager.instance.GetCurrentProgress());
        text.Append(" day streak ");
        _dbhStreakText.text = text.ToString();
    }

    private void SetProgressUI()
    {
        // Defaults to the next day's number; when today is done it is replaced with the current
        // one, so the badge shows the finished day rather than one ahead.
        int nextProgress = DbhDataManager.instance.GetNextProgress();

        if (DbhDataManager.instance.IsDailyBingoHuntCompletedForTheDay())
        {
            _progressImage.color = DBH_COMPLETE_COLOR;
            _progressImageShadow.effectColor = DBH_COMPLETE_SHADOW_COLOR;
            nextProgress = DbhDataManager.instance.GetCurrentProgress();
        }
        else
        {
            _progressImage.color = DBH_INCOMPLETE_COLOR;
            _progressImageShadow.effectColor = DBH_INCOMPLETE_SHADOW_COLOR;
        }

        _progressText.text = nextProgress.ToString();
    }

    private void SetTimerText()
    {
        // The same remaining time, in hours and minutes, is used in both states; only the prefix
        // changes, Ends in: while playing and Starts in: after completion.
        string timeRemaining = TimeManager.Instance.GetTimeRemainingFormatted(TimeManager.TimerFormat.HM, DbhDataManager.instance.GetTimeLeftForDbhToRestart());
        StringBuilder timerText = new StringBuilder();
        if (DbhDataManager.instance.IsDailyBingoHuntCompletedForTheDay())
        {
            timerText.Append("Starts in: ");
        }
        else
        {
            timerText.Append("Ends in: ");
        }

        timerText.Append(timeRemaining);
        _timer.text = timerText.ToString();
    }

    public void DailyBingoHuntButtonClicked()
    {
        // When offline, shows a notice and returns before the sound and tracking below.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
            return;
        }

        if (DbhDataManager.instance.DbhData.IsStreakBroken)
        {
            DbhStreakDummyPopup.CheckAndShowPopup();
        }
        else
        {
            var game = DbhDataManager.instance.DbhSpGame;
            // A missing id of either kind starts a new game; the saved CurrentState is resumed
            // only when both ids exist.
            if (string.IsNullOrEmpty(game.GameId) || string.IsNullOrEmpty(game.TempId))
            {
                DbhDataManager.instance.CreateDailyBingoHuntGame();
            }
            else
            {
                DbhStateMachine.Instance.ChangeState(game.CurrentState);
            }
        }


        // Sound and tracking run on every online tap, whichever branch was taken.
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("main", "footer", "game", "dbh", DbhDataManager.instance.GetCurrentProgress().ToString());
    }
}
