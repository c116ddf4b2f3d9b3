/*
 * Shows a three-page leaderboard tutorial popup. Initialize subscribes to page changes, points the
 * next button at scrolling, fires Activate when the current leaderboard is in the FTUE state, and
 * logs a view. Each page change swaps _nextBtnAction and the button label: the last page stops
 * auto-scroll and shows DONE, and any other page restores NEXT and auto-scroll. DONE hides the
 * popup if the leaderboard screen is already on top, otherwise it opens that screen. DoBeforeHide
 * removes the subscription that Initialize added.
 */
using WellaLor;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using StateMachine;
using DG.Tweening;

/// <summary>
/// This script contains functions for leaderboard ftue intro popup.
/// </summary>
public class LeaderboardFTUEPopup : PopupScreen
{
    //mics +
    private const int FIRST_SCREEN_ID = 0;
    private const int SECOND_SCREEN_ID = 1;
    /// <summary>
    /// The page id on which the button becomes DONE; ids 0 to 2 also map to the ftue_1 to ftue_3
    /// tracking labels.
    /// </summary>
    private const int END_SCREEN_ID = 2;

    private const string NEXT_TEXT = "NEXT";
    private const string DONE_TEXT = "DONE";
    //mics -

    //references +
    [SerializeField] private GameObject panel = null;
    [SerializeField] private Image background = null;

    [SerializeField] private ScrollViewController pageScrollController = null;
    [SerializeField] private TextMeshProUGUI nextButtonText = null;

    [SerializeField] private GameObject boosterIcon = null;
    [SerializeField] private GameObject boosterIconV2 = null;
    //references -

    //cached+
    private Action _nextBtnAction; //this handles next button's functionality
    //cached-

    private string _trackG;

    /// <summary>
    /// Check the popup requirement to trigger this popup for enabled ftue state
    /// </summary>
    public static bool CheckPopupRequirements() //call this function to check to show the leaderboard ftue popup in whichever screen this function is being called from
    {
        // Returns false before asking UIController whenever HomeScreenRevamp is non-zero.
        if (Experiments.HomeScreenRevamp != 0) return false;

        return UIController.instance != null && UIController.instance.CheckAndShowLeaderboardPopup(LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardFTUEState);
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Paired with the removal in DoBeforeHide, so repeated shows do not stack handlers.
        pageScrollController.OnScrolledToPage += OnScrolledToPage;

        nextButtonText.text = NEXT_TEXT;
        _nextBtnAction = ScrollToNextPage;

        if (LeaderBoardDataManager.Instance != null && LeaderBoardDataManager.Instance.CurrentLeaderBoard != null && 
            LeaderBoardDataManager.Instance.CurrentLeaderBoard.LeaderBoardStatus == LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardFTUEState)
        {
            // Activate fires as soon as the popup initializes, so the FTUE state is left whether
            // or not the pages are finished.
            LeaderBoardDataManager.Instance.StateManager.FireLeaderBoardEvent(LeaderBoardDataManager.Instance.CurrentLeaderBoard, LeaderBoardStateMachineManager.Events.Activate);
        }

        _trackG = "ftue_1";
        Track.TrackCounter("dialog", "", "", "leaderboard_ftue", "view", _trackG, "", "", "");

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        // Shows the first booster icon and hides the V2 icon each time the popup is shown.
        boosterIcon.SetActive(true);
        boosterIconV2.SetActive(false);
    }

    public override void IntroAnimation()
    {
        AnimationManager.instance.AnimateSlideupPopupNew(panel, background);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.instance.CloseSlideupPopupNew(panel, background).OnComplete(outroCallback.Invoke);
    }

    public override void DoBeforeHide()
    {
        pageScrollController.OnScrolledToPage -= OnScrolledToPage;
    }

    private void ScrollToNextPage()
    {
        pageScrollController.ScrollToNextPage();
    }

    private void OnScrolledToPage(int pageId)
    {
        // Any id other than 2, including ids outside 0 to 2, restores NEXT and auto-scroll.
        if (pageId == END_SCREEN_ID)
        {
            pageScrollController.DisableAutoScroll();
            nextButtonText.text = DONE_TEXT;
            _nextBtnAction = DoneButtonClicked;
        }
        else
        {
            pageScrollController.EnableAutoScroll();
            nextButtonText.text = NEXT_TEXT;
            _nextBtnAction = ScrollToNextPage;
        }

        // An unmatched id keeps the previous label, so the view counter repeats the last page's
        // label.
        switch (pageId)
        {
            case 0:
                _trackG = "ftue_1";
                break;
            case 1:
                _trackG = "ftue_2";
                break;
            case 2:
                _trackG = "ftue_3";
                break;
        }

        Track.TrackCounter("dialog", "", "", "leaderboard_ftue", "view", _trackG, "", "", "");
    }

    private void DoneButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "leaderboard_ftue", "done", _trackG, "", "", "");

        // Avoids opening a second leaderboard screen when the popup already sits over one.
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(LeaderboardScreen)))
        {
            CheckHide();
        }
        else
        {
            UIController.instance.ShowLeaderboardScreen("leaderboard_ftue");
        }
    }

    public void NextButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "leaderboard_ftue", "next", _trackG, "", "", "");
        SoundController.instance.PlayTapSound();
        _nextBtnAction?.Invoke();
    }

    /// <summary>
    /// action taken on back button click
    /// </summary>
    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "leaderboard_ftue", "close", _trackG, "", "", "");
        SoundController.instance.PlayTapSound();
        CheckHide();
    }
}
