/*
 * Runs a three-page tutorial popup, with pages indexed 0 to 2. Each page has an animator state, a
 * title, a subtitle and a pointer dot whose second child is shown for the current page. Pages
 * change through a static Swiper event, which is subscribed in Initialize and unsubscribed in
 * DoBeforeHide, or through the Next button. Both directions wrap around. On the last page, Next
 * opens or returns to the leaderboard screen. Every action sends a tracking counter carrying the
 * current page label and the screen the popup opened over.
 */
using System.Collections.Generic;
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;

public class LeaderBoardFTUEPopupV3: BaseDealsAndSalesPopup {
  private const int FIRST_SCREEN_ID = 0;
  private const int SECOND_SCREEN_ID = 1;
  private const int END_SCREEN_ID = 2;
  private const string NEXT_TEXT = "Next";
  private const string DONE_TEXT = "Let's Play!";

  /// <summary>
  /// Keyed by page index; ShowPage indexes these directly, so indices outside 0 to 2 throw.
  /// </summary>
  private static readonly Dictionary<int, string> SUBTITLE_TEXT = new Dictionary<int, string> {
    {0, "Get tickets by filling rows"},
    {1, "Finish games to collect tickets"},
    {2, "Rank among top 15 to win awesome rewards"},
  };
  private static readonly Dictionary<int, string> TITLE_TEXT = new Dictionary<int, string> {
    {0, "FILL ROWS"},
    {1, "COLLECT"},
    {2, "RANK UP!"},
  };
  // 0 for first screen
  // 1 for second screen
  // 2 for third screen
  private int _currentPageIndex = 0;

  [SerializeField] private GameObject panel;
  [SerializeField] private WELRERENImage background;
  [SerializeField] private WELRERENText nextButtonText;
  /// <summary>
  /// Indexed by page; each pointer needs two children, with child 1 shown for the current page and
  /// child 0 for the others.
  /// </summary>
  [SerializeField] private List<GameObject> pointers;
  [SerializeField] private Swiper swiper;
  [SerializeField] private Animator _animator;
  [SerializeField] private WELRERENText _subtitleText;
  [SerializeField] private WELRERENText _titleText;
  [SerializeField] private WELRERENImage[] _profileImagesArr;

  // States
  private string _track_g = "fill_row";
  private bool _isSwipeAnimationInProgress = false;

  private const string FILL_ROW = "fill_row";
  private const string COLLECT = "collect";
  private const string RANK_UP = "rank_up";

  private string _track_s = "";
  private WellaLor.TweenedScreen _screen;

  public override BaseScreen Initialize(params object[] parameters) {
    // A static event, so this subscription must be paired with the removal in DoBeforeHide.
    Swiper.OnSuccessfullSwipe += ShowNextScreen;
    nextButtonText.text = NEXT_TEXT;
    // Moves a leaderboard still in its FTUE state to active as soon as the tutorial opens.
    if (LeaderBoardDataManager.Instance != null && LeaderBoardDataManager.Instance.CurrentLeaderBoard != null && LeaderBoardDataManager.Instance.CurrentLeaderBoard.LeaderBoardStatus == StateMachine.LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardFTUEState) {
      LeaderBoardDataManager.Instance.StateManager.FireLeaderBoardEvent(LeaderBoardDataManager.Instance.CurrentLeaderBoard, StateMachine.LeaderBoardStateMachineManager.Events.Activate);
    }
    trackO = "leaderboard_ftue";

    return base.Initialize(parameters);
  }

  public override void PostShow() {

    _screen = PSScreenManager.GetTopMostTweenedScreen();

    // "main" when the home screen is on top, otherwise "gameboard".
    _track_s = _screen is HomeScreenV2 ? "main" : "gameboard";
    _track_g = FILL_ROW;
    Track.TrackCounter(TrackSubcategory.Dialog, "", "", "leaderboard_ftue", TrackActions.View, _track_g, _track_s);

    LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<LeaderBoardFTUEPopupV3>(PSUtil.GetCurrentTimestamp());
    // Only the first page is shown; no HidePage runs, so the Next text stays as set in Initialize.
    ShowPage(FIRST_SCREEN_ID);
    LoadProfileImages();
    base.PostShow();
  }

  private void LoadProfileImages() {
    for (int i = 0; i < _profileImagesArr.Length; i++) {
        var profileData = ProfileManager.profileManager.GetProfile("%BOT%_" + (i + 1).ToString());
        _profileImagesArr[i].sprite = ImageDownloader.instance.GetImageDataFromMap(profileData);
    }
  }

  private void ShowNextScreen(SwipeDirection swipeDirection)
  {
    // Drops swipes while a transition is flagged, although OnSwipeAnimationComplete clears the
    // flag within the same call.
    if(_isSwipeAnimationInProgress)
    {
      return;
    }
    switch (swipeDirection) {
      case SwipeDirection.Right: {
          _isSwipeAnimationInProgress = true;
          _currentPageIndex++;
          // Wraps forward: from page 2 the index reaches 3 and becomes 0, and the page hidden is
          // then 2. From page 1 it goes to 2 and hides 1.
          if (_currentPageIndex == 3) {
            _currentPageIndex = _currentPageIndex % 3;
          }

          int previousPageIndex = _currentPageIndex - 1 >= 0 ? _currentPageIndex - 1 : 2;

          ShowPage(_currentPageIndex);
          HidePage(previousPageIndex);
          OnSwipeAnimationComplete(_currentPageIndex);
          break;
        }


      case SwipeDirection.Left:
        _isSwipeAnimationInProgress = true;
        // Wraps backward: from page 0 the index becomes 2, and (2 + 1) % 3 = 0 is hidden.
        _currentPageIndex--;
        if (_currentPageIndex < 0) {
          _currentPageIndex = 2;
        }
        ShowPage(_currentPageIndex);

        int nextPageIndex = (_currentPageIndex + 1)%3;
        HidePage(nextPageIndex);
        OnSwipeAnimationComplete(_currentPageIndex);
        break;
    }
    Track.TrackCounter(TrackSubcategory.Dialog, "", "", "leaderboard_ftue", TrackActions.Swipe, _track_g, _track_s);
    switch (_currentPageIndex)
    {
      case FIRST_SCREEN_ID:
        _track_g = FILL_ROW;
        break;
      case SECOND_SCREEN_ID:
        _track_g = COLLECT;
        break;
      case END_SCREEN_ID:
        _track_g = RANK_UP;
        break;
    }
  }

  /// <summary>
  /// Only clears the in-progress flag so the next swipe is accepted.
  /// </summary>
  private void OnSwipeAnimationComplete(int currPageIndex)
  {

    var tempPageIndex = (currPageIndex + 1) % 3;
    var tempPageIndex2 = currPageIndex - 1 >= 0 ? currPageIndex - 1 : 2;

    _isSwipeAnimationInProgress = false;
  }

  private void ShowPage(int pageIndex) {
    if(pageIndex == FIRST_SCREEN_ID)
    {
      // Layer -1 with normalized time 0 restarts the named state from its beginning.
      _animator.Play("LBTapOnScore", -1, 0);
    }
    else if(pageIndex == SECOND_SCREEN_ID)
    {
      _animator.Play("LbTicketCollect", -1, 0);
    }
    else if(pageIndex == END_SCREEN_ID)
    {
      _animator.Play("LBTicktRankUpdate", -1, 0);
    }
    _subtitleText.text = SUBTITLE_TEXT[pageIndex];
    _titleText.text = TITLE_TEXT[pageIndex];
    pointers[pageIndex].transform.GetChild(0).gameObject.SetActive(false);
    pointers[pageIndex].transform.GetChild(1).gameObject.SetActive(true);
  }

  private void HidePage(int pageIndex) {
    pointers[pageIndex].transform.GetChild(0).gameObject.SetActive(true);
    pointers[pageIndex].transform.GetChild(1).gameObject.SetActive(false);
    // Uses _currentPageIndex rather than pageIndex, so the button reads "Let's Play!" only after a
    // swipe lands on page 2.
    nextButtonText.text = _currentPageIndex == 2 ? DONE_TEXT : NEXT_TEXT;
  }


  public override void DoBeforeHide()
  {
    Swiper.OnSuccessfullSwipe -= ShowNextScreen;
  }

  private void DoneButtonClicked()
  {
    Track.TrackCounter(TrackSubcategory.Dialog, "", "", "leaderboard_ftue", TrackActions.LetsPlay, _track_g, _track_s);
    // If the leaderboard is already underneath, the popup just closes; otherwise the leaderboard
    // screen opens with this popup as the source.
    if (PSScreenManager.GetTopMostTweenedScreen() is LeaderboardScreenV2)
    {
      HardwareBackButtonPressed();
    }
    else
    {
      UIController.instance.ShowLeaderboardScreen("leaderboard_ftue");
    }
  }

  public void NextButtonClicked()
  {
    Track.TrackCounter(TrackSubcategory.Dialog, "", "", "leaderboard_ftue", TrackActions.Next, _track_g, _track_s);
    SoundController.instance.PlayTapSound();
    if (_currentPageIndex == END_SCREEN_ID)
    {
      DoneButtonClicked();
      return;
    }
    // Goes through the swipe path, so a Next tap sends both the Next and the Swipe tracking
    // events.
    ShowNextScreen(SwipeDirection.Right);
  }

  public void CloseButtonClicked()
  {
    Track.TrackCounter(TrackSubcategory.Dialog, "", "", "leaderboard_ftue", TrackActions.Close, _track_g, _track_s);
    SoundController.instance.PlayTapSound();
    HardwareBackButtonPressed();
  }
}
