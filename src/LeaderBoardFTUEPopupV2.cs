/*
 * Shows a paged tutorial popup for the leaderboard as a wrapping carousel. Initialize loads one
 * reward sprite per position, subscribes to the static swipe event and moves a leaderboard still
 * in its tutorial state to active. Swipes and the Next button both go through ShowNextScreen. It
 * slides the outgoing page off to one side and the incoming page to the centre. A busy flag drops
 * further input until OnSwipeAnimationComplete clears it and moves the neighbouring pages back
 * into place. DoBeforeHide removes the swipe subscription, and on the last page Next acts as Done.
 */
using System.Collections.Generic;
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardFTUEPopupV2 : PopupScreen
{
    #region cMember Variables

    private const int   FIRST_SCREEN_ID  = 0;
    private const int   SECOND_SCREEN_ID = 1;
    private const int   END_SCREEN_ID    = 2;
    private const string NEXT_TEXT       = "Next";
    private const string DONE_TEXT       = "Done";

    [SerializeField] private GameObject         panel;
    [SerializeField] private WELRERENImage          background;
    [SerializeField] private WELRERENText           nextButtonText;
    [SerializeField] private List<GameObject>   pointers;
    [SerializeField] private List<GameObject>   pageList;
    [SerializeField] private RectTransform      prevPoint;
    [SerializeField] private RectTransform      currentPoint;
    [SerializeField] private RectTransform      nextPoint;
    [SerializeField] private Swiper             swiper;
    /// <summary>
    /// Entry i shows the reward sprite for leaderboard position i + 1.
    /// </summary>
    [SerializeField] private List<WELRERENImage>    rewardImageList;

    /// <summary>
    /// Page label sent with every analytics counter, kept in step with the visible page ("ftue_1"
    /// to "ftue_3").
    /// </summary>
    private string _trackG;
    /// <summary>
    /// Indexes both pageList and pointers, so the two lists must be the same length and in the same
    /// order.
    /// </summary>
    private int    _currentPageIndex;
    /// <summary>
    /// Set when a slide starts and cleared only in OnSwipeAnimationComplete, so swipes that arrive
    /// mid-tween are ignored.
    /// </summary>
    private bool   _isSwipeAnimationInProgress;

    #endregion cMember Variables

    #region cEvents

    public override BaseScreen Initialize(params object[] parameters)
    {
        SetupPopupView();
        // The event is static, so DoBeforeHide must remove this handler. Otherwise swipes would
        // keep driving this popup after it hides.
        Swiper.OnSuccessfullSwipe += ShowNextScreen;

        nextButtonText.text = NEXT_TEXT;

        // The null checks cover a missing manager or no current leaderboard. The Activate event
        // fires only while the board is still in its tutorial state.
        if (LeaderBoardDataManager.Instance != null && LeaderBoardDataManager.Instance.CurrentLeaderBoard != null
                                                    && LeaderBoardDataManager.Instance.CurrentLeaderBoard.LeaderBoardStatus
                                                    == StateMachine.LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardFTUEState)
        {
            LeaderBoardDataManager.Instance.StateManager.FireLeaderBoardEvent(
                LeaderBoardDataManager.Instance.CurrentLeaderBoard,
                StateMachine.LeaderBoardStateMachineManager.Events.Activate);
        }

        _trackG = "ftue_1";
        Track.TrackCounter("dialog", "", "", "leaderboard_ftue", "view", _trackG, "", "", "");
        return base.Initialize(parameters);
    }

    private void SetupPopupView()
    {
        for(int i = 0; i < rewardImageList.Count; i++)
        {
            Sprite  sp      = null;
            // Positions start at 1. For example, i = 4 gives position 5, which falls in the
            // helper's 4–5 range.
            LeaderboardRankV2 tierData = LeaderboardPlayerRankHelperV2.ConvertPlayerPosToRank(i+1);
            string rewardImageName = LeaderboardPlayerRankHelperV2.GetRewardSpriteNameFromRank(tierData);
            rewardImageList[i].sprite = (Sprite) WordOnAssetLoader.LoadAsset (sp,
                PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, rewardImageName,"leaderboardv2", true);
        }
    }
    
    public override void PostShow()
    {
        // CheckPopupRequirements on the intro popup reads this timestamp to skip that popup on the
        // same day.
        LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<LeaderBoardFTUEPopupV2>(PSUtil.GetCurrentTimestamp(),
            false);
        base.PostShow();
    }

    private void ShowNextScreen(SwipeDirection swipeDirection)
    {
        // Both the swipe event and the Next button can call this, so the flag is the single guard
        // against overlapping slides.
        if(_isSwipeAnimationInProgress)
            return;

        switch(swipeDirection)
        {
            case SwipeDirection.Right:
                _isSwipeAnimationInProgress = true;
                // The index wraps forward. With three pages, index 2 becomes 3 and then 0, and the
                // previous page is 2.
                _currentPageIndex++;
                if(_currentPageIndex == pageList.Count)
                {
                    _currentPageIndex %= pageList.Count;
                }

                int prevPageIndex = _currentPageIndex - 1 >= 0 ? _currentPageIndex - 1
                    : pageList.Count - 1;
                ShowPage(_currentPageIndex);
                // The page that was showing slides to the left point and is deactivated once it
                // arrives.
                pageList[prevPageIndex]
                    .transform.DOLocalMove(prevPoint.localPosition, 0.25f)
                    .SetEase(Ease.InSine)
                    .OnComplete(() => HidePage(prevPageIndex));
                // The lambda reads the field when the tween ends. Input is blocked until then, so
                // the field still names this page.
                pageList[_currentPageIndex]
                    .transform.DOLocalMove(currentPoint.localPosition, 0.25f)
                    .SetEase(Ease.OutSine)
                    .OnComplete(() => OnSwipeAnimationComplete(_currentPageIndex));
                break;
            case SwipeDirection.Left:
                _isSwipeAnimationInProgress = true;
                // The index wraps backward. Going from page 0 lands on the last page.
                _currentPageIndex--;
                if(_currentPageIndex < 0)
                {
                    _currentPageIndex = pageList.Count - 1;
                }

                ShowPage(_currentPageIndex);
                // Going back, the page that was showing is the one after the new index, and it
                // slides to the right point.
                int nextPageIndex = (_currentPageIndex + 1) % pageList.Count;
                pageList[nextPageIndex]
                    .transform.DOLocalMove(nextPoint.localPosition, 0.25f)
                    .SetEase(Ease.InSine)
                    .OnComplete(() => HidePage(nextPageIndex));
                pageList[_currentPageIndex].transform.DOLocalMove(currentPoint.localPosition, 0.25f)
                    .SetEase(Ease.OutSine)
                    .OnComplete(() => OnSwipeAnimationComplete(_currentPageIndex));
                break;
        }

        // Indices above 2 keep the previous label.
        switch(_currentPageIndex)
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

    private void OnSwipeAnimationComplete(int currPageIndex)
    {
        // Auto-scroll is turned off only while the last page is showing.
        swiper.AutoScroll = currPageIndex != pageList.Count - 1;

        // The neighbours are placed off-screen at once so the next slide starts from the right
        // side. With two pages both neighbours are the same page, and the later assignment to
        // nextPoint wins.
        int nextPageIndex = (currPageIndex + 1) % pageList.Count;
        int prevPageIndex = currPageIndex - 1 >= 0 ? currPageIndex - 1 : pageList.Count - 1;

        pageList[prevPageIndex].transform.localPosition = prevPoint.localPosition;
        pageList[nextPageIndex].transform.localPosition = nextPoint.localPosition;
        _isSwipeAnimationInProgress     = false;
    }

    private void ShowPage(int pageIndex)
    {
        pageList[pageIndex].SetActive(true);
        // Each pointer has two children. Child 1 is shown for the active page and child 0 for the
        // others.
        pointers[pageIndex].transform.GetChild(0).gameObject.SetActive(false);
        pointers[pageIndex].transform.GetChild(1).gameObject.SetActive(true);
    }

    private void HidePage(int pageIndex)
    {
        pageList[pageIndex].SetActive(false);
        pointers[pageIndex].transform.GetChild(0).gameObject.SetActive(true);
        pointers[pageIndex].transform.GetChild(1).gameObject.SetActive(false);
        // The button label is updated when the outgoing page hides, so it reads Done once the last
        // page is current.
        nextButtonText.text = _currentPageIndex == pageList.Count - 1 ? DONE_TEXT : NEXT_TEXT;
    }

    public override void IntroAnimation()
    {
        AnimationManager.instance.AnimateSlideupPopupNew(panel, background);
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        AnimationManager.instance.CloseSlideupPopupNew(panel, background).OnComplete(outroCallback.Invoke);
    }

    public override void DoBeforeHide()
    {
        Swiper.OnSuccessfullSwipe -= ShowNextScreen;
    }

    private void DoneButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "leaderboard_ftue", "done", _trackG, "", "", "");
        // If the leaderboard screen is already underneath, closing returns the player to it.
        // Otherwise the leaderboard is opened with this popup as its source.
        if (PSScreenManager.GetTopMostTweenedScreen() is LeaderboardScreenV2)
        {
            HardwareBackButtonPressed();
        }
        else
        {
            UIController.instance.ShowLeaderboardScreen("leaderboard_ftue");
        }
    }
    #endregion cEvents

    #region UiHandler

    public void NextButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "leaderboard_ftue", "next", _trackG, "", "", "");
        SoundController.instance.PlayTapSound();
        // On the last page the Next button finishes the tutorial instead of wrapping to the first
        // page.
        if (_currentPageIndex == pageList.Count - 1)
        {
            DoneButtonClicked();
        }
        else
        {
            ShowNextScreen(SwipeDirection.Right);
        }
    }

    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "leaderboard_ftue", "close", _trackG, "", "", "");
        SoundController.instance.PlayTapSound();
        HardwareBackButtonPressed();
    }

    #endregion UiHandler
}
