/*
 * Shows the leaderboard intro popup and adapts it to the screen beneath. Over HomeScreen or
 * HomeScreenV2 it raises the panel, shows the pointer arrow, highlights the bottom navigation and
 * tracks as "main"; anywhere else it tracks as "gameboard". Each show records its time in
 * LeaderBoardDataManager, and DoBeforeHide clears the highlight.
 */
using DG.Tweening;
using WellaLor;
using System;
using UnityEngine;
using UnityEngine.UI;
using StateMachine;

/// <summary>
/// This script has functions for leaderboard popup.
/// </summary>
public class LeaderboardIntroPopup : PopupScreen
{
    //mics+
    private readonly Vector3 HOME_SCREEN_Y_OFFSET = new Vector3(0, 20, 0);
    //mics-

    //references+
    [SerializeField] private Image bg = null;
    [SerializeField] private GameObject panel = null;

    [SerializeField] Image pointerArrow;
    //references-

    /// <summary>
    /// Check if any conditions has be met to show the popup
    /// </summary>
    public static bool CheckPopupRequirements() //call this function to check to show the leaderboard popup in whichever screen this function is being called from
    {
        // Same gate as the FTUE popup: no intro popup when HomeScreenRevamp is non-zero.
        if (Experiments.HomeScreenRevamp != 0) return false;

        return UIController.instance != null && UIController.instance.CheckAndShowLeaderboardPopup(LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardActiveState);
    }

    bool _isOnHomeScreen;

    string _trackG; //it will be either main or gameboard

    public override BaseScreen Initialize(params object[] parameters)
    {
        TweenedScreen topMostScreen = PSScreenManager.GetTopMostTweenedScreen();
        if (topMostScreen is HomeScreenV2 || topMostScreen is HomeScreen)
        {
            _isOnHomeScreen = true;
            _trackG = "main";
        }
        else
        {
            _isOnHomeScreen = false;
            _trackG = "gameboard";
        }

        Track.TrackCounter("dialog", "", "", "leaderboard_intro", "view", _trackG, "", "", "");

        if (_isOnHomeScreen)
        {
            // A zero HomeScreenRevamp selects BottomNavBar, otherwise BottomNavHud; DoBeforeHide
            // makes the same choice so the matching bar is unhighlighted.
            if (Experiments.HomeScreenRevamp == 0) BottomNavBar.RaiseOnHighlightBottomNavBar(true);
            else BottomNavHud.RaiseOnHighlightBottomNavBar(true);
        }

        // Stamped on every Initialize, before the popup is set up or shown.
        LeaderBoardDataManager.Instance.LastLeaderboardIntroPopupShownTime = PSUtil.GetCurrentTimestamp();

        SetupPopup();

        return base.Initialize(parameters);
    }

    public override void DoBeforeHide()
    {
        if (_isOnHomeScreen)
        {
            if (Experiments.HomeScreenRevamp == 0) BottomNavBar.RaiseOnHighlightBottomNavBar(false);
            else BottomNavHud.RaiseOnHighlightBottomNavBar(false);
        }
    }

    public override void IntroAnimation()
    {
        AnimationManager.instance.AnimateSlideupPopupNew(panel, bg);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // OnKill also fires if the tween is killed before it finishes, so the outro callback still
        // runs.
        AnimationManager.instance.CloseSlideupPopupNew(panel, bg).OnKill(() =>
        {
            outroCallback?.Invoke();
        });
    }

    private void SetupPopup()
    {
        if (_isOnHomeScreen)
        {
            panel.transform.localPosition += HOME_SCREEN_Y_OFFSET;
            pointerArrow.gameObject.SetActive(true);
        }
    }

    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "leaderboard_intro", "close", _trackG, "", "", "");
        SoundController.instance.PlayTapSound();
        CheckHide();
    }

    public void LeaderboardButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "leaderboard_intro", "leaderboard", _trackG, "", "", "");
        SoundController.instance.PlayTapSound();
        // Opens the leaderboard screen with "leaderboard_intro" as its source; this method does
        // not hide the popup.
        UIController.instance.ShowLeaderboardScreen("leaderboard_intro");
    }
}
