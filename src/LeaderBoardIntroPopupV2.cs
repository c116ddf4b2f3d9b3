/*
 * Shows an intro popup that points the player to the leaderboard. The static check decides whether
 * it may appear. Initialize records which screen it came from, logs a view and stamps the show
 * time on the data manager. The buttons either close the popup or open the leaderboard screen.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardIntroPopupV2 : PopupScreen
{
    #region cMemberVariables

    [SerializeField] private WELRERENImage  bg;
    [SerializeField] private GameObject panel;

    private string _trackG;

    #endregion cMemberVariables

    #region cPublicMethods

    public static bool CheckPopupRequirements()
    {
        // When the experiment value is 1 and the tutorial popup was already shown earlier the same
        // day (a day difference of 0), the intro is suppressed.
        if (Experiments.PopupInterruptionsExp == 1
            && PSUtil.GetDaysDiffBetweenTimestamps(
                LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<LeaderBoardFTUEPopupV2>(),
                PSUtil.GetCurrentTimestamp(), true) == 0L)
        {
            return false;
        }
        else
        {
            // Otherwise the UI controller decides, checked against the active leaderboard state.
            // Without a UI controller the answer is false.
            return (UIController.instance != null)
                   && UIController.instance.CheckAndShowLeaderboardPopup(
                       StateMachine.LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardActiveState);
           
        }
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        var topScreen = PSScreenManager.GetTopMostTweenedScreen();
        // The source label is "main" when the home screen is on top and "gameboard" for any other
        // screen.
        _trackG = topScreen is HomeScreenV2 ? "main" : "gameboard";

        Track.TrackCounter("dialog", "", "", "leaderboard_intro", "view", _trackG, "", "", "");
        LeaderBoardDataManager.Instance.LastLeaderboardIntroPopupShownTime = PSUtil.GetCurrentTimestamp();

        return base.Initialize(parameters);
    }

    #endregion cPublicMethods

    #region PopupScreenParentOverrideMethods

    public override void IntroAnimation()
    {
        AnimationManager.instance.AnimateSlideupPopupNew(panel, bg);
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        // The callback is attached to the kill of the closing tween, which DOTween also fires
        // after completion under its default auto-kill, and a null callback is skipped.
        AnimationManager.instance.CloseSlideupPopupNew(panel, bg).OnKill(() => { outroCallback?.Invoke(); });
    }

    #endregion PopupScreenParentOverrideMethods

    #region UIHandlers

    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "leaderboard_intro", "close", _trackG, "", "", "");
        SoundController.instance.PlayTapSound();
        CheckHide();
    }

    public void ViewButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "leaderboard_intro", "leaderboard", _trackG, "", "", "");
        SoundController.instance.PlayTapSound();
        UIController.instance.ShowLeaderboardScreen("leaderboard_intro");
    }

    #endregion UIHandlers
}
