/*
 * Shows the leaderboard as a scrolling list of ranked rows for a general or a friends tab, or a
 * locked section when no list can be shown, plus a timer to the board's end or next start.
 * Initialize reads the caller's flags, and PostShow picks the bottom dock point, opens the general
 * tab and hooks the scroll event. Each tab click runs CheckAndShowLeaderboardScroll, which chooses
 * the locked section or a rebuilt row list and then refreshes the timer. Rebuilds reuse row
 * objects parked in a hidden container, and the cached rankings survive tab switches. While the
 * current user's row is past a dock point, a separate copy of that row is docked at the top or
 * bottom.
 */
using DG.Tweening;
using ZallaVan;
using WellaLor;
using WELREREN;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UserModel;

/// <summary>
/// Handles the leaderboard screen.
/// </summary>
public class LeaderboardScreenV3 : TweenedScreen
{
    /// <summary>
    /// Upper bound on friend entries, passed to GetSortedLeaderboardFriendsList when the friends
    /// ranking is first fetched.
    /// </summary>
    public const int
        MAX_NO_OF_FRIENDS_TO_SHOW = 39;

    /// <summary>
    /// Themed colour given to the sticky panel's shadow each time it is docked.
    /// </summary>
    private static readonly WELRERENColorInPalette BLACK_COLOR = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._11);
    /// <summary>
    /// Applied to the viewport image whenever a row list is shown.
    /// </summary>
    public static readonly WELRERENColorInPalette WHITE_COLOR = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._10);
    /// <summary>
    /// Tab buttons get this colour while the leaderboard is locked or has no current board.
    /// </summary>
    public static readonly WELRERENColorInPalette LEADERBOARD_LOCKED_COLOR = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._8);

    private const string STARTS_IN_TEXT = "Starts in";
    private const string ENDS_IN_TEXT = "Ends in";

    //Component Refrenes
    [Space, Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private LeaderboardTabButtonV2 _generalTabButton;
    [SerializeField] private LeaderboardTabButtonV2 _friendsTabButton;
    [SerializeField] private ScrollRect _scrollRect;
    [SerializeField] private RectTransform _contentRt;
    [SerializeField] private RectTransform _emptyPanel;
    [SerializeField] private RectTransform _topStickyPos;
    [SerializeField] private RectTransform _bottomStickyPosNormal;
    [SerializeField] private RectTransform _bottomStickyPosFromGameboard;
    [SerializeField] private WELRERENImage _viewportImage;
    [SerializeField] private LeaderboardLockedAndFriendsSection _leaderboardLockedAndFriendsSection;
    [SerializeField] private Transform _hiddenLbPanelContainerTransform;
    [SerializeField] private GameObject _timerObj;
    [SerializeField] private WELRERENText _timerText;
    [SerializeField] private WELRERENText _timerStartEndText;
    [SerializeField] private WELRERENImage _ticketManiaHolderImage;

    //Asset refrenes
    [Space, Header("ASSET REFERENCES")]
    [SerializeField] private AssetBundleReference<GameObject> _lbOpponentPanelPrefab;
    [SerializeField] private AssetBundleReference<GameObject> _lbPlayerPanelPrefab;
    [SerializeField] private AssetBundleReference<Sprite> _ticketManiaHolderSprite;

    /// <summary>
    /// Tracking value taken from the second Initialize parameter; reset to empty on every
    /// Initialize.
    /// </summary>
    private string _trackF;
    /// <summary>
    /// Cached general ranking. It is refetched only when null or empty, so it otherwise persists
    /// across tab switches and rebuilds.
    /// </summary>
    private List<KeyValuePair<string, int>> _realPlayersList;
    /// <summary>
    /// Cached friends ranking with the same refetch rule. Its count is what the friends-tab
    /// tracking event reports.
    /// </summary>
    private List<KeyValuePair<string, int>> _allFriendsList;
    /// <summary>
    /// Pool of opponent row objects. GetOpponentLbPanel takes rows from the front and the build
    /// loop appends them to the back, so reused rows cycle through the pool.
    /// </summary>
    private List<GameObject> _playerPanels;
    /// <summary>
    /// Screen-level copy of the current user's row that is shown at a dock point. CreateStickyPanel
    /// creates it lazily.
    /// </summary>
    private LeaderboardPanelV3 _stickyPanel;
    /// <summary>
    /// The current user's row inside the scroll content, kept apart from the opponent pool and
    /// reused across rebuilds.
    /// </summary>
    private GameObject _userPanel;
    private LeadearboardTabState _tabState;
    private bool _isComingFromGameboard;
    /// <summary>
    /// Set in PostShow to one of the two bottom positions, depending on whether the screen was
    /// opened from the gameboard.
    /// </summary>
    private RectTransform _bottomStickyPos;

    /// <summary>
    /// Parameters are read by position and only when at least two are given: a bool at index 0 sets
    /// the gameboard flag and a string at index 1 sets the tracking value. For example, a single
    /// bool leaves the flag unchanged and the tracking value empty.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        _trackF = "";
        if (parameters != null)
        {
            if (parameters.Length >= 2 && parameters[0] is bool)
            {
                _isComingFromGameboard = (bool)(parameters[0]);
            }
            if (parameters.Length >= 2 && parameters[1] is string)
            {
                _trackF = (string)(parameters[1]);
            }
        }

        //Check if any popup is queued and show it first 
        PSEngineEvents.RaiseOnQueuePopups(TweenedScreenState.PostShow);

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();

        // The bottom dock must be chosen before GeneralTabButtonClicked, because that call already
        // runs the docking check against _bottomStickyPos.
        if (_isComingFromGameboard) { _bottomStickyPos = _bottomStickyPosFromGameboard; }
        else { _bottomStickyPos = _bottomStickyPosNormal; }

        SetupTicketManiaHolder();

        GeneralTabButtonClicked();

        GetTrackSForBoosterAvailability();

        // Subscribed after the first build so that every scroll movement re-runs the docking
        // check. OnDestroy removes it.
        _scrollRect.onValueChanged.AddListener(CheckAndShowStickyPanel);

        // The last argument is "na", "0" or "1" from GetTrackSForBoosterAvailability.
        Track.TrackCounter("main", "footer", "leaderboard", "view", _trackF, GetTrackSForBoosterAvailability());
    }

    private void SetupTicketManiaHolder()
    {
        _ticketManiaHolderImage.sprite = _ticketManiaHolderSprite.GetAsset();
    }

    /// <summary>
    /// Returns "na" while the board is locked and fewer games than the unlock count have been
    /// played, or while it is unlocked with no current board. Otherwise it returns "0" if the
    /// booster is active and "1" if not. A locked board with enough games played falls through to
    /// the booster check.
    /// </summary>
    private string GetTrackSForBoosterAvailability()
    {
        string _trackBooster = "";
        if (!LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked() && Game.GameInstance.TotalGamesPlayed < RuntimeWrapper.LeaderboardUnlockGamesCount)
        {
            _trackBooster = "na";
        }
        else if (LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked() && LeaderBoardDataManager.Instance.CurrentLeaderBoard == null)
        {
            _trackBooster = "na";
        }
        else if (LeaderBoardDataManager.Instance.IsBoosterActive())
        {
            _trackBooster = "0"; //"0" means booster active
        }
        else
        {
            _trackBooster = "1"; //"1" means booster not active
        }
        return _trackBooster;
    }

    /// <summary>
    /// The list is rebuilt first so the user's row is already in its new place when the docking
    /// check runs. The Vector3 argument converts to Vector2, and the check does not read it.
    /// </summary>
    public void GeneralTabButtonClicked()
    {
        _tabState = LeadearboardTabState.General;

        _generalTabButton.SetupEnabledState();
        _friendsTabButton.SetupDisabledState();

        CheckAndShowLeaderboardScroll();
        CheckAndShowStickyPanel(Constants.VECTOR3_ONE);

        Track.TrackCounter("main", "footer", "leaderboard", "general");
    }

    /// <summary>
    /// Unlike the general tab, this does not run the docking check, so docking waits for the next
    /// scroll event.
    /// </summary>
    public void FriendsTabButtonClicked()
    {
        _tabState = LeadearboardTabState.Friends;

        _generalTabButton.SetupDisabledState();
        _friendsTabButton.SetupEnabledState();

        CheckAndShowLeaderboardScroll();

        // Counts the cached friends list, so this is 0 when that list was never fetched, for
        // example when the friends tab shows the locked section.
        int _collectedFriendsCount = _allFriendsList != null ? _allFriendsList.Count : 0;
        Track.TrackCounter("main", "footer", "leaderboard", "friends", "", _collectedFriendsCount.ToString());
    }

    /// <summary>
    /// There are three cases. A locked board with too few games played shows the locked section
    /// with scrolling disabled. An unlocked board with no current board shows the locked section
    /// with scrolling left as it was. A live board shows the rows, except that the friends tab
    /// still falls back to the locked section unless Util.IsFbLoggedIn is true and PSFriendsList is
    /// non-empty.
    /// </summary>
    private void CheckAndShowLeaderboardScroll()
    {
        if (!LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked() && Game.GameInstance.TotalGamesPlayed < RuntimeWrapper.LeaderboardUnlockGamesCount)
        {
            if (_tabState == LeadearboardTabState.General)
            {
                SetupGeneralButtonLockedColors();
            }
            else if (_tabState == LeadearboardTabState.Friends)
            {
                SetupFriendsButtonLockedColors();
            }
            _scrollRect.enabled = false;
            _leaderboardLockedAndFriendsSection.gameObject.SetActive(true);
            _leaderboardLockedAndFriendsSection.Init(_tabState);
            _contentRt.gameObject.SetActive(false);
        }
        else if (LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked() && LeaderBoardDataManager.Instance.CurrentLeaderBoard == null)
        {
            if (_tabState == LeadearboardTabState.General)
            {
                SetupGeneralButtonLockedColors();
            }
            else if (_tabState == LeadearboardTabState.Friends)
            {
                SetupFriendsButtonLockedColors();
            }
            _leaderboardLockedAndFriendsSection.gameObject.SetActive(true);
            _leaderboardLockedAndFriendsSection.Init(_tabState);
            _contentRt.gameObject.SetActive(false);
        }
        else
        {
            if (_tabState == LeadearboardTabState.Friends)
            {
                bool _showLockedFriendsSection = !Util.IsFbLoggedIn() || FriendsDataManager.FriendsDataManagerInstance.PSFriendsList.Count == 0;
                if (_showLockedFriendsSection)
                {
                    _leaderboardLockedAndFriendsSection.gameObject.SetActive(true);
                    _leaderboardLockedAndFriendsSection.Init(_tabState);
                    _contentRt.gameObject.SetActive(false);
                    _scrollRect.enabled = false;
                    // Without this, the docked copy of the user's row would stay visible over the
                    // locked friends section.
                    if (_stickyPanel != null)
                    {
                        _stickyPanel.gameObject.SetActive(false);
                    }
                }
                else
                {
                    CheckAndShowLeaderboardPlayers();
                    _viewportImage.themedColor = WHITE_COLOR;
                    _viewportImage.OnThemedSetup();

                    _contentRt.gameObject.SetActive(true);
                    _leaderboardLockedAndFriendsSection.gameObject.SetActive(false);
                }
            }
            else
            {
                CheckAndShowLeaderboardPlayers();
                _viewportImage.themedColor = WHITE_COLOR;
                _viewportImage.OnThemedSetup();

                _contentRt.gameObject.SetActive(true);
                _leaderboardLockedAndFriendsSection.gameObject.SetActive(false);
            }
        }

        // Runs after all three cases, so the timer is refreshed even when the locked section is
        // shown.
        CheckAndShowLeaderboardTimer();
    }

    /// <summary>
    /// The timer is hidden only while the board is locked. An unlocked board shows either the time
    /// to its end when active or the time to the next start.
    /// </summary>
    private void CheckAndShowLeaderboardTimer()
    {
        if (!LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked())
        {
            _timerObj.SetActive(false);
        }
        else
        {
            if (LeaderBoardDataManager.Instance.IsLeaderBoardActive())
            {
                _timerObj.SetActive(true);
                _timerStartEndText.text = ENDS_IN_TEXT;
                _timerText.text = GetTimeForCurrentLeaderboardEnd();
            }
            else
            {
                _timerObj.SetActive(true);
                _timerStartEndText.text = STARTS_IN_TEXT;
                _timerText.text = GetTimerForNextLeaderboardStart();
            }
        }
    }

    private void SetupGeneralButtonLockedColors()
    {
        _generalTabButton.SetupLockedColor(LEADERBOARD_LOCKED_COLOR);
    }

    private void SetupFriendsButtonLockedColors()
    {
        _friendsTabButton.SetupLockedColor(LEADERBOARD_LOCKED_COLOR);
    }

    /// <summary>
    /// Every existing row is first parked inactive under the hidden container. The ranking for the
    /// active tab is then fetched or reused, and rows are taken from the pool or instantiated in
    /// rank order. _usersAfterCurrentUser holds the current board's total player count (0 with no
    /// board) and is the count handed to PSUtil.GetRange.
    /// </summary>
    private void CheckAndShowLeaderboardPlayers()
    {
        // Stays -1, and is tracked as -1, when the current user's SyncId is not in the list.
        int _playerPosInLeaderboard = -1;
        int _usersAfterCurrentUser = LeaderBoardDataManager.Instance.CurrentLeaderBoard != null ? LeaderBoardDataManager.Instance.CurrentLeaderBoard.GetLeaderBoardTotalPlayers() : 0;
        bool _showDefaultFriendsList = !Util.IsFbLoggedIn() || FriendsDataManager.FriendsDataManagerInstance.PSFriendsList.Count == 0;

        // Reset to the top because every row is about to be replaced.
        _scrollRect.verticalNormalizedPosition = 1;
        _scrollRect.enabled = true;

        if (_playerPanels != null)
        {
            int _i;
            for (_i = 0; _i < _playerPanels.Count; _i++)
            {
                _playerPanels[_i].gameObject.SetActive(false);
                // Passing false to SetParent keeps each parked row's local transform values for
                // reuse.
                _playerPanels[_i].transform.SetParent(_hiddenLbPanelContainerTransform, false);
            }
        }
        if (_userPanel != null)
        {
            _userPanel.SetActive(false);
            _userPanel.transform.SetParent(_hiddenLbPanelContainerTransform, false);
        }
        if (_stickyPanel != null)
        {
            _stickyPanel.gameObject.SetActive(false);
        }

        List<KeyValuePair<string, int>> _playersList = null;

        if (_tabState == LeadearboardTabState.General)
        {
            if (_realPlayersList == null || _realPlayersList.Count == 0)
            {
                _realPlayersList = new List<KeyValuePair<string, int>>(LeaderBoardDataManager.Instance.GetSortedLeaderboardList(-1));
            }

            _playersList = PSUtil.GetRange<KeyValuePair<string, int>>(_realPlayersList, _usersAfterCurrentUser);
        }
        else if (_tabState == LeadearboardTabState.Friends)
        {
            if (_allFriendsList == null || _allFriendsList.Count == 0)
            {
                _allFriendsList = new List<KeyValuePair<string, int>>(LeaderBoardDataManager.Instance.GetSortedLeaderboardFriendsList(MAX_NO_OF_FRIENDS_TO_SHOW, !_showDefaultFriendsList));
            }
            _playersList = PSUtil.GetRange<KeyValuePair<string, int>>(_allFriendsList, _usersAfterCurrentUser);
        }
        else
        {
            return;
        }

        // Rank counter, starting at 1: the third entry gets 3. Bots count toward the rank and are
        // also tallied in _fakePlayersNo.
        int _player_no = 0;
        int _fakePlayersNo = 0;
        int _playerCount = _playersList.Count;
        //Draw users panel
        for (int i = 0; i < _playerCount; i++)
        {
            KeyValuePair<string, int> _stateData = _playersList[i];

            if (Util.IsBotRefid(_stateData.Key)) { _fakePlayersNo++; }
            _player_no++;

            bool _isCurrentUser = UserWrapper.Instance.SyncId.Equals(_stateData.Key);

            // The index i counts every row, including the user's, so the pool size test in
            // GetOpponentLbPanel is made against this position.
            GameObject _newPanel = _isCurrentUser ? GetUserLbPanel() : GetOpponentLbPanel(i);

            if (_newPanel == null)
            {
                if (_isCurrentUser)
                {
                    _newPanel = Instantiate(_lbPlayerPanelPrefab.GetAsset());
                }
                else
                {
                    _newPanel = Instantiate(_lbOpponentPanelPrefab.GetAsset());
                }
            }

            // The user's rank and score are also copied into the sticky panel.
            if (_isCurrentUser)
            {
                _playerPosInLeaderboard = _player_no;
                CreateStickyPanel(_stateData.Key, _stateData.Value, _player_no, _tabState == LeadearboardTabState.General);
                _userPanel = _newPanel;
            }
            else
            {
                // The row is appended after GetOpponentLbPanel removed it from the front, so the
                // pool keeps its size while rows are reused.
                _playerPanels.Add(_newPanel);
            }

            _newPanel.transform.SetParent(_contentRt, false);
            // Appending in loop order puts the rows under the content in rank order.
            _newPanel.transform.SetAsLastSibling();
            _newPanel.transform.localScale = Vector3.one;
            _newPanel.SetActive(true);
            _newPanel.GetComponent<LeaderboardPanelV3>().Init(_stateData.Key, _stateData.Value, _player_no, _tabState == LeadearboardTabState.General, false);
        }

        // Keeps the empty panel after the last row.
        _emptyPanel.SetAsLastSibling();

        //Force rebuild the layout to set proper scroll height dynamically
        LayoutRebuilder.ForceRebuildLayoutImmediate(_contentRt);

        string _objectValue = _tabState == LeadearboardTabState.Friends ? "friends" : "general";
        // Tracks the real player count (rank count minus bots), the bot count and the user's rank.
        // For example, 10 rows with 3 bots and the user fourth gives "7", "3" and "4".
        Track.TrackCounter("leaderboard", "", "view", _objectValue, (_player_no - _fakePlayersNo).ToString(), _fakePlayersNo.ToString(), _playerPosInLeaderboard.ToString());
    }

    /// <summary>
    /// Creates the copy only once, as a child of the screen, and re-inits it with the user's data
    /// on every build. It stays hidden until the docking check shows it.
    /// </summary>
    private void CreateStickyPanel(string syncId, int lbScore, int playerPosInLeaderboard, bool showReward)
    {
        if (_stickyPanel == null)
        {
            GameObject _obj = Instantiate(_lbPlayerPanelPrefab.GetAsset(), transform);
            _stickyPanel = _obj.GetComponent<LeaderboardPanelV3>();
        }
        _stickyPanel.transform.localScale = Vector3.one;
        _stickyPanel.Init(syncId, lbScore, playerPosInLeaderboard, showReward, false);
        _stickyPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns a pooled row while index is below the pool size and a new instance otherwise; a null
    /// or empty pool is replaced by a new list. Trace: with 3 pooled rows and 5 opponents, i = 0 to
    /// 2 each take the front row, which is appended back so the size stays 3. Then i = 3 (3 &lt; 3
    /// fails) and i = 4 (4 &lt; 4 fails after the fourth append) instantiate new rows.
    /// </summary>
    private GameObject GetOpponentLbPanel(int index)
    {
        if (_playerPanels == null || _playerPanels.Count == 0)
        {
            _playerPanels = new List<GameObject>();
        }

        int _num = _playerPanels.Count;

        if (index < _num)
        {
            // This takes the front row, not the element at index. Because used rows are appended
            // to the back, the front row is one not yet used in this build.
            GameObject _panel = _playerPanels[0];
            _playerPanels.RemoveAt(0);
            return _panel;
        }
        else
        {
            return Instantiate(_lbOpponentPanelPrefab.GetAsset());
        }
    }

    private GameObject GetUserLbPanel()
    {
        if (_userPanel == null)
        {
            return Instantiate(_lbPlayerPanelPrefab.GetAsset());
        }
        else
        {
            return _userPanel;
        }
    }

    /// <summary>
    /// Plays the tap sound and tracks the click, then opens the V3 or V2 info popup depending on
    /// IsNewLeaderboardEnabled.
    /// </summary>
    public void InfoButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("main", "footer", "leaderboard", "info");
        if (LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
        {
            PSScreenManager.ShowPopup<LeaderBoardFTUEPopupV3>();
        }
        else
        {
            PSScreenManager.ShowPopup<LeaderBoardFTUEPopupV2>();
        }
    }

    /// <summary>
    /// Docks to the top when the row's top edge (centre + half height) reaches _topStickyPos. Docks
    /// to the bottom when its bottom edge reaches _bottomStickyPos. The top check wins if both
    /// hold. Does nothing while either panel is missing or the player's row is hidden.
    /// </summary>
    private void CheckAndShowStickyPanel(Vector2 scrollPosition)
    {
        if (_userPanel == null || _stickyPanel == null || !_userPanel.activeInHierarchy)
        {
            return;
        }
        // Example: a row centred at y 500 with height 100 has its top edge at 550 and its bottom
        // edge at 450. A top dock at 540 docks it at the top; with a top dock at 600, a bottom
        // dock at 460 docks it at the bottom.
        float _playerPanelHeight = (_userPanel.transform as RectTransform).rect.height;
        if (_userPanel.transform.position.y + _playerPanelHeight / 2f >= _topStickyPos.position.y)
        {
            ShowStickyPanel(0);
        }
        else if ((_userPanel.transform.position.y - _playerPanelHeight / 2f <= _bottomStickyPos.position.y))
        {
            ShowStickyPanel(1);
        }
        else
        {
            HideStickyPanel();
        }
    }

    /// <summary>
    /// pos 0 docks at the top and any other value at the bottom. Pivot and anchor are set before
    /// the position, so the panel's top or bottom edge lands on the dock point. The shadow points
    /// down from the top dock and up from the bottom one, and OnThemedSetup applies these settings
    /// before the panel is shown.
    /// </summary>
    private void ShowStickyPanel(int pos)
    {
        RectTransform _headerRt = _stickyPanel.transform as RectTransform;
        _stickyPanel.PSTrueShadow.enabled = true;
        _stickyPanel.PSTrueShadow.UseThemes = true;
        _stickyPanel.PSTrueShadow.ThemedColor = BLACK_COLOR;

        if (pos == 0)
        {
            RectTransformTool.SetPivotPreset(_headerRt, RectTransformTool.PivotPreset.TopCenter);
            RectTransformTool.SetAnchorPreset(_headerRt, RectTransformTool.AnchorPreset.TopCenter);
            _stickyPanel.transform.position = _topStickyPos.position;
            _stickyPanel.PSTrueShadow.ShadowType = WELRERENTheme.WELRERENShadowType.Blurr;
            _stickyPanel.PSTrueShadow.BlurryShadowLevel = WELRERENTheme.BlurryShadowLevels.Level3_5_Down;
        }
        else
        {
            RectTransformTool.SetPivotPreset(_headerRt, RectTransformTool.PivotPreset.BottomCenter);
            RectTransformTool.SetAnchorPreset(_headerRt, RectTransformTool.AnchorPreset.BottomCenter);
            _stickyPanel.transform.position = _bottomStickyPos.position;
            _stickyPanel.PSTrueShadow.ShadowType = WELRERENTheme.WELRERENShadowType.Blurr;
            _stickyPanel.PSTrueShadow.BlurryShadowLevel = WELRERENTheme.BlurryShadowLevels.Level3_5_Up;
        }

        _stickyPanel.PSTrueShadow.OnThemedSetup();
        _stickyPanel.gameObject.SetActive(true);
    }

    private void HideStickyPanel()
    {
        _stickyPanel.gameObject.SetActive(false);
    }

    private string GetTimerForNextLeaderboardStart()
    {
        // Uses the seconds until the next board starts, truncated to int. Days appear when above
        // zero, hours only when minutes are above zero, minutes when above zero, and seconds
        // never; each part ends with a space. For example, 93720 s gives "1d 2h 2m ", while
        // exactly 7200 s gives "" because minutes are 0.
        int _timerDuration = (int)(LeaderBoardDataManager.Instance.FetchStartTimeStampOfNextLeaderBoard() - PSUtil.GetCurrentTimestamp());
        var timeSpan = System.TimeSpan.FromSeconds(_timerDuration);

        StringBuilder _timerString = new StringBuilder();

        if (timeSpan.Days > 0)
        {
            _timerString.Append(timeSpan.Days);
            _timerString.Append("d");
            _timerString.Append(" ");
        }
        if (timeSpan.Hours >= 0 && timeSpan.Minutes > 0)
        {
            _timerString.Append(timeSpan.Hours);
            _timerString.Append("h");
            _timerString.Append(" ");
        }
        if (timeSpan.Minutes > 0)
        {
            _timerString.Append(timeSpan.Minutes);
            _timerString.Append("m");
            _timerString.Append(" ");
        }

        return _timerString.ToString();
    }

    private string GetTimeForCurrentLeaderboardEnd()
    {
        // Uses the same format as the start timer, except that hours appear whenever they are
        // above zero. So 7200 s gives "2h ", and anything under 60 s gives "".
        int _timerDuration = (int)(LeaderBoardDataManager.Instance.CurrentLeaderBoard.GetLeaderboardActivePeriodEndTime() - PSUtil.GetCurrentTimestamp());
        var timeSpan = System.TimeSpan.FromSeconds(_timerDuration);

        StringBuilder _timerString = new StringBuilder();

        if (timeSpan.Days > 0)
        {
            _timerString.Append(timeSpan.Days);
            _timerString.Append("d");
            _timerString.Append(" ");
        }
        if (timeSpan.Hours > 0)
        {
            _timerString.Append(timeSpan.Hours);
            _timerString.Append("h");
            _timerString.Append(" ");
        }
        if (timeSpan.Minutes > 0)
        {
            _timerString.Append(timeSpan.Minutes);
            _timerString.Append("m");
            _timerString.Append(" ");
        }

        return _timerString.ToString();
    }

    private void OnDestroy()
    {
        // Clears every listener on the scroll event, including the docking check added in
        // PostShow.
        _scrollRect.onValueChanged.RemoveAllListeners();
    }

    /// <summary>
    /// When the previous screen was the gameboard and the main board has a game, this raises
    /// RaiseOnMultiplayerGameClicked with that game instead of running the base back behaviour.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        if (ScreenManager.PreviousScreenType == typeof(GameboardScreen) && StateMachine.StateMachineManager.Instance != null && StateMachine.StateMachineManager.Instance.MainGameBoard.AssociatedGame != null)
        {
            GameEvents.RaiseOnMultiplayerGameClicked(StateMachine.StateMachineManager.Instance.MainGameBoard.AssociatedGame);
        }
        else
        {
            base.HardwareBackButtonPressed();
        }
    }
}
