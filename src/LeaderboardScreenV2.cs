/*
 * Builds the leaderboard screen with a General and a Friends tab, pooled player rows inside a
 * scroll view, a countdown timer and a pinned copy of the player's own row. Initialize reads the
 * launch arguments, and PostShow picks the bottom pin anchor, opens the General tab and subscribes
 * to scroll changes. Each tab switch runs CheckAndShowLeaderboardScroll. That method either shows
 * the locked or friends section or rebuilds the rows through CheckAndShowLeaderboardPlayers, then
 * refreshes the timer. While the list scrolls, CheckAndShowStickyPanel compares the user's row
 * with the top and bottom anchors to pin or hide the sticky panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZallaVan;
using WellaLor;
using WellaLor.Debug;
using WellaLor.Simple;
using WellaLor.Utils;
using PSCustomAnalytics;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LeaderboardScreenV2 : TweenedScreen
{
	#region Constants
	private const string STARTS_IN_TEXT = "Starts in";
	private const string ENDS_IN_TEXT = "Ends in";

	#endregion

	#region Private Serialised Variables

	[Space, Header("GAMEOBJECT REFERENCES"), SerializeField]
	private LeaderboardTabButtonV2 _generalTabButton = null;

	[SerializeField]
	private LeaderboardTabButtonV2 _friendsTabButton = null;

	[SerializeField]
	private ScrollRect _scrollRect = null;

	[SerializeField]
	private RectTransform _contentRt = null;

	[SerializeField]
	private RectTransform _emptyPanel = null;

	[SerializeField]
	private RectTransform _topStickyPos = null;

	[SerializeField]
	private RectTransform _bottomStickyPosNormal = null;

	[SerializeField]
	private RectTransform _bottomStickyPosFromGameboard = null;

	[SerializeField]
	private WELRERENImage _viewportImage;

	[SerializeField]
	private LeaderboardLockedAndFriendsSection _leaderboardLockedAndFriendsSection = null;
	
	[SerializeField]
	private Transform _hiddenLbPanelContainerTransform = null;

	[SerializeField]
	private GameObject _timerObj = null;

	[SerializeField]
	private WELRERENText _timerText = null;

	[SerializeField]
	private WELRERENText _timerStartEndText = null;

	#endregion

	#region Prefab References

	[Space, Header("PREFAB REFERENCES"), SerializeField]
	private AssetBundleReference<GameObject> _lbOpponentPanelPrefab = null;
	
	[SerializeField]
	private AssetBundleReference<GameObject> _lbPlayerPanelPrefab = null;

	#endregion
	
	#region Other Variables

	/// <summary>
	/// Tracking value passed in as the second launch argument, sent with the screen's view event.
	/// </summary>
	private string _trackF = "";
	/// <summary>
	/// Cached sorted rows for the General tab, keyed by sync id with the leaderboard score as
	/// value. They are fetched only while null or empty, so later tab switches reuse them.
	/// </summary>
	private List<KeyValuePair<string, int>> _realPlayersList = null;
	private List<KeyValuePair<string, int>> _allFriendsList = null;
	/// <summary>
	/// Pool of opponent rows that are not in use, taken from the front by GetOpponentLbPanel and
	/// added back as rows are placed.
	/// </summary>
	private List<GameObject> _playerPanels = null;
	
	/// <summary>
	/// Hidden copy of the user's row, created under this screen's transform so it can be pinned
	/// over the scroll view.
	/// </summary>
	private LeaderboardPanelV2 _stickyPanel = null;
	private GameObject _userPanel = null;

	private LeadearboardTabState _tabState;
	private bool _isComingFromGameboard = false;
	/// <summary>
	/// Set in PostShow to the gameboard or normal anchor. It must be set before
	/// CheckAndShowStickyPanel reaches its bottom check.
	/// </summary>
	private RectTransform _bottomStickyPos = null;

	/// <summary>
	/// Shadow colour applied to the sticky panel when it is pinned.
	/// </summary>
	private static WELRERENColorInPalette BLACK_COLOR = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._11);
	public static WELRERENColorInPalette WHITE_COLOR = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._10);

	public static WELRERENColorInPalette LEADERBOARD_LOCKED_COLOR =
		new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._8);

	#endregion

	#region Overridden Functions

	/// <summary>
	/// Both arguments are read only when at least two are passed: the first is a bool for coming
	/// from the gameboard and the second a string for tracking. Each is skipped if its type does
	/// not match. With fewer arguments, _trackF stays empty.
	/// </summary>
	public override BaseScreen Initialize(params object[] parameters)
	{
		_trackF = "";
		
		if (parameters != null) {
			if (parameters.Length >= 2 && parameters[0] is bool) {
				_isComingFromGameboard = (bool) parameters[0];
			}

			if (parameters.Length >= 2 && parameters[1] is string) {
				_trackF = (string) parameters[1];
			}
		}

		PSEngineEvents.RaiseOnQueuePopups(TweenedScreenState.PostShow);
		return base.Initialize(parameters);
	}
	public override void PostShow()
	{
		base.PostShow();
		
		// The gameboard flag chooses which anchor the sticky panel pins to at the bottom.
		if (_isComingFromGameboard)
		{
			_bottomStickyPos = _bottomStickyPosFromGameboard;
		}
		else
		{
			_bottomStickyPos = _bottomStickyPosNormal;
		}
		
		GeneralTabButtonClicked();
		GetTrackSForBoosterAvailability();
		// Scroll changes re-check the sticky panel, and OnDestroy removes this listener.
		_scrollRect.onValueChanged.AddListener(CheckAndShowStickyPanel);
		
		Track.TrackCounter("main", "footer", "leaderboard", "view", _trackF, GetTrackSForBoosterAvailability(), "", "", "");
	}

	/// <summary>
	/// Returns "na" when the leaderboard is locked and too few games have been played, or when it
	/// is unlocked but has no current leaderboard. Otherwise it returns "0" if a booster is active
	/// and "1" if not. These branches match the first two in CheckAndShowLeaderboardScroll.
	/// </summary>
	private string GetTrackSForBoosterAvailability()
	{
		string boosterTrackAvailability = "";
		
		if (!LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked()
		    && Game.GameInstance.TotalGamesPlayed < RuntimeWrapper.LeaderboardUnlockGamesCount) {
			boosterTrackAvailability = "na";
		}
		else if (LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked() && LeaderBoardDataManager.Instance.CurrentLeaderBoard == null) {
			boosterTrackAvailability = "na";
		}
		else if (LeaderBoardDataManager.Instance.IsBoosterActive()) {
			boosterTrackAvailability = "0";
		}
		else {
			boosterTrackAvailability = "1";
		}

		return boosterTrackAvailability;
	}

	#endregion

	#region Button Functions

	public void GeneralTabButtonClicked()
	{
		_tabState = LeadearboardTabState.General;

		_generalTabButton.SetupEnabledState();
		_friendsTabButton.SetupDisabledState();
		
		CheckAndShowLeaderboardScroll();
		// The argument is ignored by CheckAndShowStickyPanel. This call just runs the pin check
		// once after the rows are rebuilt.
		CheckAndShowStickyPanel(Constants.VECTOR3_ONE);
		Track.TrackCounter("main", "footer", "leaderboard", "general", "", "", "", "", "");
	}

	public void FriendsTabButtonClicked()
	{
		_tabState = LeadearboardTabState.Friends;

		_generalTabButton.SetupDisabledState();
		_friendsTabButton.SetupEnabledState();
		
		CheckAndShowLeaderboardScroll();
		int friendsCount = _allFriendsList != null ? _allFriendsList.Count : 0;
		Track.TrackCounter("main", "footer", "leaderboard", "friends", "",
			friendsCount.ToString(), "", "", "");
	}
	
	#endregion
	
	#region Private Functions

	/// <summary>
	/// Uses three branches. A locked leaderboard with too few games played shows the locked section
	/// and disables scrolling. An unlocked leaderboard with no current leaderboard shows the same
	/// section but leaves scrolling as it was. Otherwise the rows are shown, except on the Friends
	/// tab when there are no friends to list. The timer is refreshed in every case.
	/// </summary>
	private void CheckAndShowLeaderboardScroll()
	{
		if (!LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked()
		    && Game.GameInstance.TotalGamesPlayed < RuntimeWrapper.LeaderboardUnlockGamesCount) {
			if (_tabState == LeadearboardTabState.General) {
				SetupGeneralButtonLockedColors();
			}
			else if (_tabState == LeadearboardTabState.Friends) {
				SetupFriendsButtonLockedColors();
			}
			//If not unlocked then show the locked message requirement
			//Disable scrollRect
			_scrollRect.enabled = false;
			_leaderboardLockedAndFriendsSection.gameObject.SetActive(true);
			_leaderboardLockedAndFriendsSection.Init(_tabState);
			//Hide content
			_contentRt.gameObject.SetActive(false);
		}
		else if (LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked() && LeaderBoardDataManager.Instance.CurrentLeaderBoard == null) {
			if (_tabState == LeadearboardTabState.General) {
				SetupGeneralButtonLockedColors();
			}
			else if (_tabState == LeadearboardTabState.Friends) {
				SetupFriendsButtonLockedColors();
			}
			_leaderboardLockedAndFriendsSection.gameObject.SetActive(true);
			_leaderboardLockedAndFriendsSection.Init(_tabState);
			//Hide content
			_contentRt.gameObject.SetActive(false);
		}
		else {
			//Player is unlocked and leaderboard is not null so show leaderboard lists
			if (_tabState == LeadearboardTabState.Friends) {
				//if User not logged or added any friends don't show any friends
				bool isThereAnyFriend = !Util.IsFbLoggedIn() || FriendsDataManager.FriendsDataManagerInstance.PSFriendsList.Count == 0;
				if (isThereAnyFriend) {
					_leaderboardLockedAndFriendsSection.gameObject.SetActive(true);
					_leaderboardLockedAndFriendsSection.Init(_tabState);
					//Hide content
					_contentRt.gameObject.SetActive(false);
					//Disable scrollRect
					_scrollRect.enabled = false;
					
					if (_stickyPanel != null) {
						_stickyPanel.gameObject.SetActive(false);
					}
				}
				else {
					//Check and create list
					CheckAndShowLeaderboardPlayers();
					_viewportImage.themedColor = WHITE_COLOR;
					_viewportImage.OnThemedSetup();
					//Show leaderboard with lits
					_contentRt.gameObject.SetActive(true);
					_leaderboardLockedAndFriendsSection.gameObject.SetActive(false);
				}
			}
			else {
				//Check and create list
				CheckAndShowLeaderboardPlayers();
				_viewportImage.themedColor = WHITE_COLOR;
				_viewportImage.OnThemedSetup();
				//Show leaderboard with lits
				_contentRt.gameObject.SetActive(true);
				_leaderboardLockedAndFriendsSection.gameObject.SetActive(false);
			}
		}
		
		CheckAndShowLeaderboardTimer();
	}

	private void CheckAndShowLeaderboardTimer()
	{
		// Only the unlocked state is checked here, so an unlocked leaderboard with no current
		// leaderboard still shows the timer.
		if (!LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked()) {
			_timerObj.SetActive(false);
		}
		else {
			//Leaderboard is unlocked
			//If leaderboard is active
			//Show time till end of active leaderboard
			if (LeaderBoardDataManager.Instance.IsLeaderBoardActive()) {
				_timerObj.SetActive(true);
				_timerStartEndText.text = ENDS_IN_TEXT;
				_timerText.text = GetTimeForCurrentLeaderboardEnd();
			}
			else {
				_timerObj.SetActive(true);
				_timerStartEndText.text = STARTS_IN_TEXT;
				//If leaderboard is not active
				//Show time till start of next leaderboard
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
	/// Parks every existing row, picks the cached list for the active tab, and places one row per
	/// entry in score order. It takes the user's row from _userPanel and opponent rows from the
	/// pool, then sends a view event with the real player count, bot count and the player's
	/// position.
	/// </summary>
	private void CheckAndShowLeaderboardPlayers()
	{
		// Stays -1 in the tracking event when the user's sync id is not in the list.
		int playerPosInLeaderboard = -1;
		int numberOfPlayersInLeaderboard = LeaderBoardDataManager.Instance.CurrentLeaderBoard != null ? LeaderBoardDataManager.Instance.CurrentLeaderBoard.GetLeaderBoardTotalPlayers() : 0;
		bool isThereAnyFriend = !Util.IsFbLoggedIn() || FriendsDataManager.FriendsDataManagerInstance.PSFriendsList.Count == 0;

		// Jumps back to the top and re-enables scrolling, which the locked branches may have
		// turned off.
		_scrollRect.verticalNormalizedPosition = 1;
		_scrollRect.enabled = true;

		// Opponent panels are parked under the hidden container to be reused instead of destroyed.
		// The user panel is kept separately in _userPanel and is parked too, until a list holds
		// the player again.
		if (_playerPanels != null) {
			for (int i = 0; i < _playerPanels.Count; i++) {
				_playerPanels[i].gameObject.SetActive(false);
				_playerPanels[i].transform.SetParent(_hiddenLbPanelContainerTransform, false);
			}
		}
		if (_userPanel != null) {
			_userPanel.SetActive(false);
			_userPanel.transform.SetParent(_hiddenLbPanelContainerTransform, false);
		}
		if (_stickyPanel != null) {
			_stickyPanel.gameObject.SetActive(false);
		}

		List<KeyValuePair<string, int>> sortedLbList = null;

		if (_tabState == LeadearboardTabState.General) {
			if (_realPlayersList == null || _realPlayersList.Count == 0) {
				//Sorted descending by score value
				//KEY = SyncId , VALUE =  Lb Score
				_realPlayersList = new List<KeyValuePair<string, int>>(
					LeaderBoardDataManager.Instance.GetSortedLeaderboardList(-1));
			}
			sortedLbList = PSUtil.GetRange(_realPlayersList, numberOfPlayersInLeaderboard);
		}
		else if (_tabState == LeadearboardTabState.Friends) {
			if (_allFriendsList == null || _allFriendsList.Count == 0) {
				_allFriendsList = new List<KeyValuePair<string, int>>(
					LeaderBoardDataManager.Instance.GetSortedLeaderboardFriendsList(
						39, 
						!isThereAnyFriend
						)
					);
			}
			sortedLbList = PSUtil.GetRange(_allFriendsList, numberOfPlayersInLeaderboard);
		}
		else {
			// Any other tab state leaves every row parked and sends no event.
			return;
		}
		
		int movingCount = 0;
		int botCount = 0;
		int lbCount = sortedLbList.Count;
		
		for (int i = 0; i < lbCount; i++) {
			var sortedList = sortedLbList[i];
			if (Util.IsBotRefid(sortedList.Key)) {
				botCount += 1;
			}
			// This is the 1-based rank shown on each row: the third entry gets 3.
			movingCount += 1;
			bool isUserPanel = UserWrapper.Instance.SyncId.Equals(sortedList.Key);
			
			//Create Panel
			GameObject createdGo = isUserPanel ? GetUserLbPanel() : GetOpponentLbPanel(i);
			// Only the user path can return null here, because GetOpponentLbPanel always returns a
			// panel.
			if (createdGo == null) {
				if (isUserPanel) {
					createdGo = Instantiate(_lbPlayerPanelPrefab.GetAsset());
				}
				else {
					createdGo = Instantiate(_lbOpponentPanelPrefab.GetAsset());
				}
			}

			if (isUserPanel) {
				//Set user panel position in leaderboard for tracking
				playerPosInLeaderboard = movingCount;
				// Refreshes the sticky copy with the same data and rank as the user's row. The
				// reward is shown only on the General tab.
				CreateStickyPanel(sortedList.Key, sortedList.Value, movingCount, _tabState == LeadearboardTabState.General);
				_userPanel = createdGo;
			}
			else {
				// Rows taken from the pool are added back, so the pool holds every placed opponent
				// row once the loop ends.
				_playerPanels.Add(createdGo);
			}

			createdGo.transform.SetParent(_contentRt, false);
			createdGo.transform.SetAsLastSibling();
			createdGo.transform.localScale = Constants.VECTOR3_ONE;
			createdGo.SetActive(true);
			createdGo.GetComponent<LeaderboardPanelV2>().Init(sortedList.Key, sortedList.Value, movingCount, _tabState == LeadearboardTabState.General, false);
		}
		
		// Keeps the empty panel after all rows. The immediate rebuild makes row positions valid
		// for the next sticky check.
		_emptyPanel.SetAsLastSibling();
		LayoutRebuilder.ForceRebuildLayoutImmediate(_contentRt);

		string tabName = _tabState == LeadearboardTabState.Friends ? "friends" : "general";
		// Real players are movingCount minus botCount. For example, 30 rows with 4 bots are sent
		// as "26" and "4".
		Track.TrackCounter("leaderboard", "", "view", tabName,
			(movingCount - botCount).ToString(),
			botCount.ToString(), playerPosInLeaderboard.ToString(), "", "");
	}

	/// <summary>
	/// The panel is created once and re-initialised on each rebuild. It stays hidden until
	/// ShowStickyPanel pins it.
	/// </summary>
	private void CreateStickyPanel(string syncId, int lbScore, int playerPosInLeaderboard, bool showReward)
	{
		if (_stickyPanel == null) {
			var createdGo = Instantiate(_lbPlayerPanelPrefab.GetAsset(), this.transform);
			_stickyPanel = createdGo.GetComponent<LeaderboardPanelV2>();
			
		}
		_stickyPanel.transform.localScale = Constants.VECTOR3_ONE;
		_stickyPanel.GetComponent<LeaderboardPanelV2>().Init(syncId, lbScore, playerPosInLeaderboard, showReward, false);
		_stickyPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Replaces an empty pool with a new list first. While index is below the pool size, the front
	/// panel is removed and returned. Otherwise a fresh panel is instantiated.
	/// </summary>
	private GameObject GetOpponentLbPanel(int index)
	{
		if (_playerPanels == null || _playerPanels.Count == 0) {
			_playerPanels = new List<GameObject>();
		}

		int playerPanelCount = _playerPanels.Count;

		if (index < playerPanelCount) {
			var goToReturn = _playerPanels[0];
			_playerPanels.RemoveAt(0);
			return goToReturn;
		}
		else {
			return Instantiate(_lbOpponentPanelPrefab.GetAsset());
		}
	}

	/// <summary>
	/// Reuses the user's row from the previous build, or instantiates one.
	/// </summary>
	private GameObject GetUserLbPanel()
	{
		if (_userPanel == null) {
			return Instantiate(_lbPlayerPanelPrefab.GetAsset());
		}
		else {
			return _userPanel;
		}
	}

	public void InfoButtonClicked()
	{
		SoundController.instance.PlayTapSound();
		Track.TrackCounter("main", "footer", "leaderboard", "info", "", "", "", "", "");
		PSScreenManager.ShowPopup<LeaderBoardFTUEPopupV2>();
	}

	/// <summary>
	/// Pins to the top when the row's position plus half its height reaches the top anchor, and to
	/// the bottom when its position minus half its height reaches the bottom anchor. Otherwise the
	/// panel is hidden. For example, with a height of 100, a row at y 950 and a top anchor at 1000,
	/// 950 + 50 &gt;= 1000 pins it to the top.
	/// </summary>
	private void CheckAndShowStickyPanel(Vector2 scrollPosition)
	{
		// Nothing to pin until a list containing the player has been built, or while the
		// player's row is hidden.
		if (_userPanel == null || _stickyPanel == null || !_userPanel.activeInHierarchy) {
			return;
		}
		float userPanelHeight = (_userPanel.transform as RectTransform).rect.height;
		if (_userPanel.transform.position.y + userPanelHeight / 2 >= _topStickyPos.position.y) {
			ShowStickyPanel(0);
		}
		else if (_userPanel.transform.position.y - userPanelHeight / 2 <= _bottomStickyPos.position.y) {
			ShowStickyPanel(1);
		}
		else {
			HideStickyPanel();
		}
	}

	/// <summary>
	/// 0 pins to the top and any other value to the bottom. The pivot and anchor are moved to the
	/// matching edge before the position is set, so the panel's edge lines up with the anchor. The
	/// shadow is cast away from that edge.
	/// </summary>
	private void ShowStickyPanel(int pos)
	{
		RectTransform stickyPanelRt = _stickyPanel.transform as RectTransform;
		_stickyPanel.PSTrueShadow.enabled = true;
		_stickyPanel.PSTrueShadow.UseThemes = true;
		_stickyPanel.PSTrueShadow.ThemedColor = BLACK_COLOR;
		
		
		if (pos == 0) //Top
		{
			RectTransformTool.SetPivotPreset(stickyPanelRt, RectTransformTool.PivotPreset.TopCenter);
			RectTransformTool.SetAnchorPreset(stickyPanelRt, RectTransformTool.AnchorPreset.TopCenter);
			_stickyPanel.transform.position = _topStickyPos.position;
			_stickyPanel.PSTrueShadow.ShadowType = WELREREN.WELRERENTheme.WELRERENShadowType.Blurr;
			_stickyPanel.PSTrueShadow.BlurryShadowLevel = WELREREN.WELRERENTheme.BlurryShadowLevels.Level3_5_Down;
		}
		else {
			RectTransformTool.SetPivotPreset(stickyPanelRt, RectTransformTool.PivotPreset.BottomCenter);
			RectTransformTool.SetAnchorPreset(stickyPanelRt, RectTransformTool.AnchorPreset.BottomCenter);
			_stickyPanel.transform.position = _bottomStickyPos.position;
			_stickyPanel.PSTrueShadow.ShadowType = WELREREN.WELRERENTheme.WELRERENShadowType.Blurr;
			_stickyPanel.PSTrueShadow.BlurryShadowLevel = WELREREN.WELRERENTheme.BlurryShadowLevels.Level3_5_Up;
		}
		
		_stickyPanel.PSTrueShadow.OnThemedSetup();
		_stickyPanel.gameObject.SetActive(true);
	}

	private void HideStickyPanel()
	{
		_stickyPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Formats whole days, hours and minutes, each with a trailing space, and drops seconds and
	/// zero parts. For example, 90061 seconds gives "1d 1h 1m ". Under a minute, or a negative gap,
	/// gives an empty string.
	/// </summary>
	private string GetTimerForNextLeaderboardStart()
	{
		int totalSeconds = (int)(LeaderBoardDataManager.Instance.FetchStartTimeStampOfNextLeaderBoard() -
		                         PSUtil.GetCurrentTimestamp());

		TimeSpan t = TimeSpan.FromSeconds(totalSeconds);
		System.Text.StringBuilder time = new System.Text.StringBuilder();

		if (t.Days > 0) {
			time.Append(t.Days); 
			time.Append("d");
			time.Append(" ");
		}

		if (t.Hours > 0) {
			time.Append(t.Hours); 
			time.Append("h");
			time.Append(" ");

		}

		if (t.Minutes > 0) {
			time.Append(t.Minutes); 
			time.Append("m");
			time.Append(" ");
		}
		return time.ToString();
	}
	
	/// <summary>
	/// Uses the same formatting as GetTimerForNextLeaderboardStart, measured up to the current
	/// leaderboard's end time. It is called only when the leaderboard is active.
	/// </summary>
	private string GetTimeForCurrentLeaderboardEnd()
	{
		int totalSeconds = (int)(LeaderBoardDataManager.Instance.CurrentLeaderBoard.GetLeaderboardActivePeriodEndTime() -
		                         PSUtil.GetCurrentTimestamp());

		TimeSpan t = TimeSpan.FromSeconds(totalSeconds);
		System.Text.StringBuilder time = new System.Text.StringBuilder();

		if (t.Days > 0) {
			time.Append(t.Days); 
			time.Append("d");
			time.Append(" ");
		}

		if (t.Hours > 0) {
			time.Append(t.Hours); 
			time.Append("h");
			time.Append(" ");
		}

		if (t.Minutes > 0) {
			time.Append(t.Minutes); 
			time.Append("m");
			time.Append(" ");
		}
		return time.ToString();
	}

	#endregion

	private void OnDestroy()
	{
		_scrollRect.onValueChanged.RemoveAllListeners();
	}

	/// <summary>
	/// Coming back from the gameboard while a game is attached raises the event to reopen that
	/// game. Otherwise the base back handling runs.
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
