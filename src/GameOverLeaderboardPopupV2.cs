/*
 * Drives the game-over leaderboard popup. Init records the player's leaderboard score and rank
 * before and after this game's gems. ShowLbPlayers fills a pooled scroll list with the pre-gem
 * standings. ShowMainAnimation fades the panel in and starts the gem burst. When the burst lands,
 * OnGemAnimationComplete runs the rank-climb animation if the rank improved, then
 * PostRankAnimationComplete reveals the booster panel and continue button. Init must run before
 * ShowLbPlayers, and ShowLbPlayers before any animation, because the animations read _selfPanel
 * and the rank map it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using ZallaVan;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIExtensions;

public class GameOverLeaderboardPopupV2 : MonoBehaviour
{
	#region REFERENCE FIELDS

	[Space()] [Header("GAMEOBJECT REFERENCES")] [SerializeField]
	private CanvasGroup leaderboardPanelCanvasGroup = default;

	[SerializeField] private ScrollRect scrollRect = default;
	[SerializeField] private Transform scrollViewContent = default;
	[SerializeField] private GameObject _boosterPanel = default;
	[SerializeField] private GameObject _boosterBuyButton = default;
	[SerializeField] private GameObject _boosterActiveButton = default;
	[SerializeField] private WELRERENText _boosterPanelTitleText = default;
	[SerializeField] private WELRERENText _boosterCountText = default;
	[SerializeField] private WELRERENText _boosterCostText = default;
	[SerializeField] private CanvasGroup _boosterPanelCanvasGroup = default;
	[SerializeField] private CanvasGroup _boosterBuyButtonCanvasGroup = default;
	[SerializeField] private CanvasGroup _boosterActiveButtonCanvasGroup = default;
	[SerializeField] private CanvasGroup _continueButtonCanvasGroup = default;
	[SerializeField] private Transform _boosterGemAnimStartPosTransform = default;
	[SerializeField] private UIShiny _ticketManiaTitleUiShiny;

	[Space()] [Header("ASSET REFERENCES")] [SerializeField]
	private GameObjectBundleReference leaderboardPlayerPanelPrefab = default;

	[SerializeField] private GameObjectBundleReference _gemsAssetReference = default;

	/// <summary>
	/// Set by EvaluatePlayerLeaderboardDataForAnimation and again after a booster purchase; when
	/// false, ShowRankAnimation only fires its pending callback.
	/// </summary>
	private bool _isShowingRankAnimation;
	/// <summary>
	/// Zero-based list index of the player's row, taken from the one-based display index minus one.
	/// </summary>
	private int _scrollSnapIndex = 0;
	/// <summary>
	/// The player's own row, found in ShowLbPlayers by matching the sync id; every animation and
	/// tracking coroutine dereferences it.
	/// </summary>
	private RectTransform _selfPanel = default;
	private const string BOOSTER_ACTIVE_TEXT = "Booster activated";

	/// <summary>
	/// TextMeshPro rich text; %BOOSTER_GAMES% is replaced with the boostedGames value from the
	/// selected pricing entry.
	/// </summary>
	private const string BOOSTER_BUY_TEXT = "Get +1<size=150%><sprite=3></size> in next %BOOSTER_GAMES% games";
	/// <summary>
	/// %COINS% is replaced with the booster price from the same pricing entry.
	/// </summary>
	private const string BOOSTER_COST_TEXT = "<size=45><sprite index=2></size> %COINS%";

	#endregion

	#region FIELDS

	private readonly Vector3 RANK_ANIMATION_SELF_PANEL_BIG_SCALE = new Vector3(1.1f, 1.1f, 1f);
	private int _lastPlayerPos;
	private int _playerScore = 0;
	private Sequence _animSequence = default;
	private const float LEADERBOARD_PANEL_ANIM_Y_OFFSET = -30f;
	/// <summary>
	/// Holds PostRankAnimationComplete while a rank animation runs; ShowRankAnimation invokes it,
	/// or calls it at once when there is no climb, and PostRankAnimationComplete clears it.
	/// </summary>
	private Action _onRankAnimationCompleteCallback = null;
	/// <summary>
	/// Pool of row objects; GetPlayerPanel takes from the front and ShowLbPlayers appends every row
	/// it uses, so rows are recycled across calls.
	/// </summary>
	private List<GameObject> _playerPanels = new List<GameObject>();
	/// <summary>
	/// Maps one-based display position to its row; ShowRankAnimation looks up the target rank here,
	/// so that rank must be a key.
	/// </summary>
	private Dictionary<int, LeaderboardPlayerPanel> _playerPosGameObjectMap = new Dictionary<int, LeaderboardPlayerPanel>();
	private const float RANK_ANIMATION_SELF_PANEL_SCALE_DURATION = 0.1f;
	private const float RANK_ANIMATION_MAIN_ANIM_DURATION = 0.5f;
	private int _currentPlayerPos = 0;
	private MultiPlayerGame _mpGame = default;
	/// <summary>
	/// Sorted leaderboard cached by the first ShowLbPlayers call; later calls reuse it, so the
	/// fromBooster argument only matters the first time.
	/// </summary>
	private List<KeyValuePair<string, int>> _realPlayersList = new List<KeyValuePair<string, int>>();
	/// <summary>
	/// Set once a PLUS_1_GEM reward is granted; BuyBooster returns at once afterwards.
	/// </summary>
	private bool _boosterRewardGranted = false;
	private int _gemRewardValue = 0;
	/// <summary>
	/// Set by the first ShowLbPanelExpandAnimation; PostRankAnimationComplete uses it to tell the
	/// first completion, which expands, from a later one, which may auto-continue.
	/// </summary>
	private bool _leaderboardPanelExpanded = false;
	private bool _isPlayerAtLastPosition = false;
	private bool _isPlayerAtTopPosition = false;
	/// <summary>
	/// Rows at the player's position and the chosen neighbour positions, collected by
	/// ShowLbPlayers.
	/// </summary>
	private List<LeaderboardPlayerPanel> _shownPanels = new List<LeaderboardPlayerPanel>();
	private bool boosterGemAnimDone = false;

	#endregion

	#region ACTIONS

	/// <summary>
	/// Static, so subscribers receive events from whichever popup instance raises them.
	/// </summary>
	public static Action OnContinueButtonClicked = null;
	public static Action OnGemAnimationSequenceComplete = null;

	#endregion

	#region ACTION RAISERS

	private static void RaiseOnContinueButtonClicked() => OnContinueButtonClicked?.Invoke();
	private static void RaiseOnGemAnimationSequenceComplete() => OnGemAnimationSequenceComplete?.Invoke();

	#endregion

	#region INIT

	/// <summary>
	/// Must run before ShowLbPlayers: it fixes the pre- and post-gem score and rank, the gem reward
	/// count and the booster panel's initial state, all of which the show and animation methods
	/// read.
	/// </summary>
	public void Init(MultiPlayerGame mpGame)
	{
		_mpGame = mpGame;

		EvaluatePlayerLeaderboardDataForAnimation();
		SetupGemRewardValueFromMpGame();
		SetupBoosterPanel();
	}

	/// <summary>
	/// Copied from LastPlayerPositionInLeaderboard, which ContinueButtonClicked writes; -1 disables
	/// the rank animation.
	/// </summary>
	int _lastPlayerPositionShownInLeaderboard;
	int _currentPlayerRankOnBackend;
	int _currentPlayerLbScoreOnBackend;
	/// <summary>
	/// Pre values describe the player before this game's gems and booster point were added; Post
	/// values add the gems back. Ranks are one-based, so a smaller number is a better place.
	/// </summary>
	private int _lbRankToShowPreGem;
	private int _lbScoreToShowPreGem;
	private int _lbRankToShowPostGem;
	private int _lbScoreToShowPostGem;

	/// <summary>
	/// Works back from the backend score. Example: backend score 20, 3 new gems, booster used:
	/// pre-gem score is 20 - 3 - 1 = 16 and post-gem score is 16 + 3 = 19; each score is then
	/// ranked with GetPlayerPosInCurrentLeaderboard. The booster point stays out of the post-gem
	/// score; OnGemAnimationComplete shows the backend score only for a booster-button call.
	/// </summary>
	private void EvaluatePlayerLeaderboardDataForAnimation()
	{
		_lastPlayerPositionShownInLeaderboard = LeaderBoardDataManager.Instance.LastPlayerPositionInLeaderboard;
		_currentPlayerRankOnBackend =
			LeaderBoardDataManager.Instance.GetPlayerPosInCurrentLeaderboard(-1);
		_currentPlayerLbScoreOnBackend = LeaderBoardDataManager.Instance.LeaderboardScore;

		int numGems = 0;

		// Other completion types leave numGems at 0, so pre and post values match and no rank
		// animation follows.
		if (_mpGame.DetermineGameCompletionType() == MultiPlayerGame.GameCompletionType.WON
		    || _mpGame.DetermineGameCompletionType() == MultiPlayerGame.GameCompletionType.DRAW
		    || _mpGame.DetermineGameCompletionType() == MultiPlayerGame.GameCompletionType.LOST)
		{
			numGems = _mpGame.GetNewLbCollectedTickets();
		}

		_lbScoreToShowPreGem = _currentPlayerLbScoreOnBackend - numGems;
		if (_mpGame.BoosterUsed)
		{
			_lbScoreToShowPreGem -= 1;
		}

		_lbRankToShowPreGem = LeaderBoardDataManager.Instance.GetPlayerPosInCurrentLeaderboard(_lbScoreToShowPreGem);
		
		_lbScoreToShowPostGem = _lbScoreToShowPreGem + numGems;
		
		_lbRankToShowPostGem =
			LeaderBoardDataManager.Instance.GetPlayerPosInCurrentLeaderboard(_lbScoreToShowPostGem);

		//we will show the animation if player's lb pos changes and is greater pos than previous
		_isShowingRankAnimation = _lastPlayerPositionShownInLeaderboard != -1 &&
		                          _lbRankToShowPostGem < _lbRankToShowPreGem;
	}

	/// <summary>
	/// Same completion-type check as the evaluation above; when it fails, _gemRewardValue stays 0
	/// and ShowGemAnimation skips the burst.
	/// </summary>
	private void SetupGemRewardValueFromMpGame()
	{
		if (_mpGame.DetermineGameCompletionType() == MultiPlayerGame.GameCompletionType.WON
		    || _mpGame.DetermineGameCompletionType() == MultiPlayerGame.GameCompletionType.DRAW
		    || _mpGame.DetermineGameCompletionType() == MultiPlayerGame.GameCompletionType.LOST)
		{
			_gemRewardValue = _mpGame.GetNewLbCollectedTickets();
		}
	}

	private void SetupBoosterPanel()
	{
		// Hidden until ShowLbPanelExpandAnimation fades it in.
		_boosterPanel.SetActive(false);

		// A booster running on the leaderboard or one used in this game shows the active button
		// instead of the buy button.
		if (LeaderBoardDataManager.Instance.IsBoosterActive() || _mpGame.BoosterUsed)
		{
			_boosterBuyButton.SetActive(false);
			_boosterActiveButton.SetActive(true);
		}
		else
		{
			_boosterBuyButton.SetActive(true);
			_boosterActiveButton.SetActive(false);
		}

		// Only a currently running booster changes the title; a booster used in this game alone
		// still gets the buy text.
		if (LeaderBoardDataManager.Instance.IsBoosterActive())
		{
			_boosterPanelTitleText.text = BOOSTER_ACTIVE_TEXT;
		}
		else
		{
			StringBuilder s_boosterPanelTitleText = new StringBuilder(BOOSTER_BUY_TEXT);

			// The pricing map is indexed 1 when the new leaderboard is enabled and 0 otherwise.
			s_boosterPanelTitleText.Replace("%BOOSTER_GAMES%",
				RuntimeWrapper
				.NewLeaderboardBoosterPricing
				.boosterPricingMap[LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? 1 : 0]
					.boostedGames.ToString());

			_boosterPanelTitleText.text = s_boosterPanelTitleText.ToString();
		}

		_boosterCostText.text = BOOSTER_COST_TEXT.Replace("%COINS%",
			RuntimeWrapper.
				NewLeaderboardBoosterPricing.
				boosterPricingMap[LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? 1 : 0].
				price.
				ToString());

		if (LeaderBoardDataManager.Instance.IsBoosterActive() || _mpGame.BoosterUsed)
		{
			UpdateBoosterCount();
		}
	}

	#endregion

	#region SHOW METHODS

	/// <summary>
	/// Builds one row per entry from pooled rows, records the player's row and neighbours, scrolls
	/// to the player and starts view tracking. The player's listed score is the post-gem score when
	/// fromBooster is set and the pre-gem score otherwise, but only on the first call, since the
	/// list is cached.
	/// </summary>
	public void ShowLbPlayers(bool fromBooster = false)
	{
		int selfPlayerPos = -1;

		int totalPlayersOnLeaderboard = LeaderBoardDataManager.Instance.CurrentLeaderBoard != null
			? LeaderBoardDataManager.Instance.CurrentLeaderBoard.GetLeaderBoardTotalPlayers()
			: 0;

		scrollRect.verticalNormalizedPosition = 1f;
		scrollRect.enabled = true;

		// Hide every pooled row; rows used below are reactivated.
		for (int i = 0; i < _playerPanels.Count; i++)
		{
			_playerPanels[i].gameObject.SetActive(false);
		}

		List<KeyValuePair<string, int>> realPayersList = null;

		if (_realPlayersList.Count == 0)
		{
			int value = fromBooster ? _lbScoreToShowPostGem : _lbScoreToShowPreGem;
			_realPlayersList = new List<KeyValuePair<string, int>>(LeaderBoardDataManager.Instance.GetSortedLeaderboardList(value));
		}

		// Limits the cached list by the leaderboard's total player count, which is 0 when there is
		// no current leaderboard.
		realPayersList = PSUtil.GetRange(_realPlayersList, totalPlayersOnLeaderboard);
		int index = 0;
		int scoreIndex = 0;
		foreach (var v in realPayersList)
		{
			index++;

			// Index is one-based from here on, so GetPlayerPanel gets the zero-based position.
			GameObject panel = GetPlayerPanel(index - 1);
			if (panel == null)
			{
				panel = Instantiate(leaderboardPlayerPanelPrefab.GetAsset());
			}

			// Re-added at the pool's end, so GetPlayerPanel keeps cycling rows from the front on a
			// later call.
			_playerPanels.Add(panel);

			panel.transform.SetParent(scrollViewContent, false);
			panel.transform.localScale = Constants.VECTOR3_ONE;
			panel.SetActive(true);

			LeaderboardPlayerPanel lbPanel = panel.GetComponent<LeaderboardPlayerPanel>();

			lbPanel.Init(v.Key, v.Value, index, true, true);

			_playerPosGameObjectMap.Add(index, lbPanel);

			// Matching the sync id marks the player's row; only that row receives the gem reward
			// text.
			if (v.Key == UserWrapper.Instance.SyncId)
			{
				_selfPanel = panel.GetComponent<RectTransform>();
				selfPlayerPos = index;
				_scrollSnapIndex = index - 1;

				lbPanel.SetupGemRewardText(_gemRewardValue);
			}
		}

		// Neighbour positions. Example: player at 1 gives topIndex 3 and bottomIndex 2; player
		// last of 10 gives bottomIndex 8 and topIndex 9; player at 5 gives 4 and 6.
		int topIndex = selfPlayerPos - 1;
		int bottomIndex = selfPlayerPos + 1;

		if (topIndex == 0 || selfPlayerPos == 1)
		{
			_isPlayerAtTopPosition = true;
			topIndex = selfPlayerPos + 2;
		}

		// The map count equals the number of rows built.
		if (bottomIndex > _playerPosGameObjectMap.Count)
		{
			_isPlayerAtLastPosition = true;
			bottomIndex = selfPlayerPos - 2;
		}

		int panelsToShow = 0;
		foreach (var v in _playerPosGameObjectMap)
		{
			if (v.Key == topIndex || v.Key == bottomIndex || v.Key == selfPlayerPos)
			{
				v.Value.gameObject.SetActive(true);
				_shownPanels.Add(v.Value);
			}
			else
			{
				v.Value.gameObject.SetActive(true);
				continue;
			}
		}

		// Layout is rebuilt before focusing so FocusOnItem sees final row positions.
		LayoutRebuilder.ForceRebuildLayoutImmediate(scrollViewContent.GetComponent<RectTransform>());
		if (_scrollSnapIndex != -1)
		{
			// The first row is shown by scrolling fully to the top rather than focusing.
			if (selfPlayerPos == 1)
			{
				scrollRect.verticalNormalizedPosition = 1;
			}
			else
			{
				ScrollViewFocusFunctions.FocusOnItem(scrollRect, _selfPanel);
			}
		}

		LayoutRebuilder.ForceRebuildLayoutImmediate(scrollViewContent.GetComponent<RectTransform>());
		StartCoroutine(SendLeaderboardRankTrackingOnView());
	}

	/// <summary>
	/// Hides and lowers the panel, then fades it in over 0.3 s; at 0.3 s the gem burst and the
	/// title shine start together. The gemsCount argument is passed on, but ShowGemAnimation
	/// replaces it.
	/// </summary>
	public void ShowMainAnimation(MultiPlayerGame.GameCompletionType _completionType, Transform startPosition, int gemsCount = 3)
	{
		leaderboardPanelCanvasGroup.alpha = 0f;
		leaderboardPanelCanvasGroup.transform.localPosition += new Vector3(0, LEADERBOARD_PANEL_ANIM_Y_OFFSET, 0f);

		_animSequence = DOTween.Sequence();

		_animSequence.Insert(0f, AnimationManager.instance.
			AnimateFadeInWithSlightMoveUp(leaderboardPanelCanvasGroup, 30f, 
				duration: 0.3f));


		_animSequence.InsertCallback(0.3f, () =>
		{
			ShowGemAnimation(startPosition, gemsCount, false);
		});
		
		
		_animSequence.InsertCallback(0.3f, () =>
		{
			
			_ticketManiaTitleUiShiny.enabled = true;
			_ticketManiaTitleUiShiny.Play();
			
		});
	}

	/// <summary>
	/// Moves the player's row from its old rank to the new one. It scales the row up, renumbers the
	/// rows it passes, lifts it onto the animation canvas and scrolls to the target rank. On
	/// completion it scales back, reinserts the row at the target sibling index and refreshes its
	/// rank and score. Booster runs use the backend rank and score; normal runs use the post-gem
	/// values.
	/// </summary>
	private void ShowRankAnimation(bool fromBooster = false)
	{
		// Without a climb, the chain still continues through the pending callback.
		if (!_isShowingRankAnimation)
		{
			_onRankAnimationCompleteCallback?.Invoke();

			return;
		}

		Sequence sequence = DOTween.Sequence();

		sequence.Insert(0f,
			_selfPanel.DOScale(RANK_ANIMATION_SELF_PANEL_BIG_SCALE, RANK_ANIMATION_SELF_PANEL_SCALE_DURATION));

		// Rows from the target rank down to just above the player's old rank are pushed down one
		// place, and the player's own row is skipped. Example: climbing from rank 5 to rank 3 turns
		// the old 3 and 4 into 4 and 5.
		Vector2 selfPanelPos = _selfPanel.position;


		int rankToUseForAnim =
			fromBooster ? _currentPlayerRankOnBackend : _lbRankToShowPostGem;
		// The row's displayed rank before the climb; rows from the target rank up to but excluding
		// this rank are shifted down.
		int selfOldRank = _selfPanel.GetComponent<LeaderboardPlayerPanel>().CurrentPlayerModel.PlayerPosInLeaderboard;

		foreach (var panel in _playerPosGameObjectMap)
		{
			if (panel.Value.CurrentPlayerModel.RefId.Equals(UserWrapper.Instance.SyncId)
			    || panel.Value.CurrentPlayerModel.PlayerPosInLeaderboard < rankToUseForAnim
			    || panel.Value.CurrentPlayerModel.PlayerPosInLeaderboard >= selfOldRank)
			{
				continue;
			}

			panel.Value.UpdateRankAndReward(
				panel.Value.CurrentPlayerModel.PlayerPosInLeaderboard + 1,
				-1,
				true);
		}

		// worldPositionStays is true, so the row keeps its on-screen position while it leaves the
		// scroll content.
		_selfPanel.transform.SetParent(ScreenManager.GetAnimationCanvasTransform(), true);

		// Reaching rank 1 tweens the horizontal normalized position. Other ranks compute a focus
		// position for the target row and tween both axes. Either tween starts after the 0.1 s
		// scale-up and lasts 0.5 s.
		if (_currentPlayerRankOnBackend == 1 || _lbRankToShowPostGem == 1)
		{
			sequence.Insert(RANK_ANIMATION_SELF_PANEL_SCALE_DURATION,
				scrollRect.DOHorizontalNormalizedPos(1f, 0.5f)
					.SetEase(Ease.InOutSine)
			);
		}
		else
		{
			// Requires rankToUseForAnim to be a key of _playerPosGameObjectMap.
			Vector2 focusedScrollPosition =
				ScrollViewFocusFunctions.CalculateFocusedScrollPosition(scrollRect,
					_playerPosGameObjectMap[rankToUseForAnim].GetComponent<RectTransform>());

			sequence.Insert(RANK_ANIMATION_SELF_PANEL_SCALE_DURATION,
				scrollRect.DONormalizedPos(focusedScrollPosition, 0.5f)
					.SetEase(Ease.InOutSine)
			);
		}

		sequence.OnComplete(() =>
		{
			// The scale-back runs once the main sequence finishes, and its own completion
			// continues the flow: booster runs go straight to PostRankAnimationComplete, normal
			// runs fire the stored callback.
			sequence.Append(_selfPanel.DOScale(Vector3.one, RANK_ANIMATION_SELF_PANEL_SCALE_DURATION).OnComplete(
				() =>
				{
					if (fromBooster)
					{
						PostRankAnimationComplete();
					}
					else
					{
						_onRankAnimationCompleteCallback?.Invoke();
					}
				}
			));

			_selfPanel.transform.SetParent(scrollViewContent, true);

			// Sibling index is zero-based and rank one-based, so rank 3 becomes index 2.
			_selfPanel.transform.SetSiblingIndex(rankToUseForAnim - 1);

			StartCoroutine(SendLeaderboardTrackingOnRankUpdate(fromBooster
				? _currentPlayerRankOnBackend
				: _lbRankToShowPostGem));

			if (rankToUseForAnim == 1)
			{
				scrollRect.verticalNormalizedPosition = 1f;
			}
			else
			{
				ScrollViewFocusFunctions.FocusOnItem(scrollRect, _selfPanel);
			}

			// Sets the row's final rank and score after it is back in place.
			if (fromBooster)
			{
				_selfPanel.GetComponent<LeaderboardPlayerPanel>().UpdateRankAndReward(_currentPlayerRankOnBackend,
					_currentPlayerLbScoreOnBackend, true);
			}
			else
			{
				_selfPanel.GetComponent<LeaderboardPlayerPanel>().UpdateRankAndReward(_lbRankToShowPostGem,
					_lbScoreToShowPostGem, true);
			}
		});
	}

	#endregion

	#region SUPPORT FUNCTIONS

	/// <summary>
	/// Returns and removes the oldest pooled row when the zero-based index is below the pool size,
	/// otherwise instantiates a new row. Example: with 4 pooled rows recycled by ShowLbPlayers,
	/// indices 0 to 3 reuse rows and index 4 creates one.
	/// </summary>
	private GameObject GetPlayerPanel(int index)
	{
		int totalPlayerPanels = _playerPanels.Count;

		if (index < totalPlayerPanels)
		{
			GameObject previousPanel = _playerPanels[0];
			_playerPanels.RemoveAt(0);
			return previousPanel;
		}
		else
		{
			return Instantiate(leaderboardPlayerPanelPrefab.GetAsset());
		}
	}

	/// <summary>
	/// Flies gems from startPosition to the player's gem icon, plays one grant sound per gem and,
	/// when the burst finishes, hands over to OnGemAnimationComplete. The count is _gemRewardValue,
	/// or 1 when fromBoosterButton is set.
	/// </summary>
	public void ShowGemAnimation(Transform startPosition, int gemsCount = 3, bool fromBoosterButton = false)
	{
		Vector3 toPosition =
			_selfPanel.GetComponent<LeaderboardPlayerPanel>().GemTransform.position;

		gemsCount = _gemRewardValue;

		if (fromBoosterButton)
		{
			gemsCount = 1;
		}

		// With no gem reward, the burst is skipped and the completion step runs at once, even for
		// a booster call.
		if (_gemRewardValue == 0)
		{
			OnGemAnimationComplete(fromBoosterButton);
			return;
		}
		
		StartCoroutine(AnimationManager.instance.PlayBurstAnimationEnumerator(_gemsAssetReference.GetAsset(),
			startPosition.transform.position, toPosition, () =>
			{
				OnGemAnimationComplete(fromBoosterButton);
			}, count: gemsCount));

		// Sounds start at 0.5 s and are 0.1 s apart: 3 gems play at 0.5, 0.6 and 0.7 s.
		float delay = 0.5f;
		Sequence sequence = DOTween.Sequence();
		for (int i = 0; i < gemsCount; i++)
		{
			sequence.InsertCallback(delay, () =>
			{
				SoundController.instance.PLayLbGemGrantSound();
			});
			delay += 0.1f;
		}

		// Raised at 0.5 s on this sequence's own clock, not when the burst finishes.
		sequence.InsertCallback(.5f, () => { RaiseOnGemAnimationSequenceComplete(); });
	}

	/// <summary>
	/// Plays the row's score animation, then picks the next step. A normal run goes to the rank
	/// climb when one is flagged, else straight to PostRankAnimationComplete. A booster run shows
	/// the backend score and climbs from the post-gem rank if that is worse than the new backend
	/// rank; otherwise it only updates the row's rank and score.
	/// </summary>
	private void OnGemAnimationComplete(bool fromBoosterButton)
	{
		int score = _lbScoreToShowPostGem;
		if (fromBoosterButton)
		{
			score = _currentPlayerLbScoreOnBackend;
		}
		
		Sequence sequence = DOTween.Sequence();
		sequence.Append(_selfPanel.GetComponent<LeaderboardPlayerPanel>().PlayGemRewardPanelAnimation(score));
		sequence.OnComplete(() =>
		{
			if (fromBoosterButton)
			{
				boosterGemAnimDone = false;
				_lastPlayerPositionShownInLeaderboard = fromBoosterButton ? _lbRankToShowPostGem : _lbRankToShowPreGem;
				// Example: post-gem rank 6 and backend rank 5 after the booster point: 6 > 5, so
				// the row climbs one place.
				if (_lastPlayerPositionShownInLeaderboard > _currentPlayerRankOnBackend)
				{
					_isShowingRankAnimation = true;
					_onRankAnimationCompleteCallback = null;
					_onRankAnimationCompleteCallback = PostRankAnimationComplete;
					ShowRankAnimation(true);
				}
				else
				{
					_selfPanel.GetComponent<LeaderboardPlayerPanel>().UpdateRankAndReward(
						_currentPlayerRankOnBackend,
						_currentPlayerLbScoreOnBackend,
						true);
				}
			}
			else
			{
				if (_isShowingRankAnimation)
				{
					_onRankAnimationCompleteCallback = null; 
					_onRankAnimationCompleteCallback = PostRankAnimationComplete;
					ShowRankAnimation();
				}
				else
				{
					PostRankAnimationComplete();
				}
			}
		});
	}

	/// <summary>
	/// The first completion expands the booster panel. A later one continues automatically only
	/// when no booster is used or active, so a player with a booster stays on the popup until
	/// pressing continue. The pending callback is cleared either way.
	/// </summary>
	private void PostRankAnimationComplete()
	{
		if (!_leaderboardPanelExpanded)
		{
			ShowLbPanelExpandAnimation();
		}
		else
		{
			if (!_mpGame.BoosterUsed && !LeaderBoardDataManager.Instance.IsBoosterActive())
			{
				ContinueButtonClicked();
			}
		}

		_onRankAnimationCompleteCallback = null;
	}

	/// <summary>
	/// Fades the booster panel and its current button in from 0.1 s for 0.3 s, and the continue
	/// button from 0.7 s, about 1 s in all. A second call returns at once because of the flag.
	/// </summary>
	private void ShowLbPanelExpandAnimation()
	{
		if (_leaderboardPanelExpanded)
		{
			return;
		}

		_leaderboardPanelExpanded = true;
		Sequence sequence = DOTween.Sequence();

		sequence.InsertCallback(0f, () =>
		{
			_boosterPanelCanvasGroup.alpha = 0f;
			_boosterPanel.SetActive(true);
		});

		sequence.Insert(RANK_ANIMATION_SELF_PANEL_SCALE_DURATION, _boosterPanelCanvasGroup.
			DOFade(1f, 0.3f));

		if (LeaderBoardDataManager.Instance.IsBoosterActive() || _mpGame.BoosterUsed)
		{
			sequence.Insert(RANK_ANIMATION_SELF_PANEL_SCALE_DURATION, _boosterActiveButtonCanvasGroup.
					DOFade(1f, 0.3f));
		}
		else
		{
			sequence.Insert(RANK_ANIMATION_SELF_PANEL_SCALE_DURATION, _boosterBuyButtonCanvasGroup.
				DOFade(1f, 0.3f));
		}

		sequence.
			Insert(0.7f, _continueButtonCanvasGroup.
				DOFade(1f, 0.3f));

		// If a booster was used in this game, its extra gem is played from the active button once
		// the panel is visible, unless boosterGemAnimDone is set.
		sequence.OnComplete(() =>
		{
			_leaderboardPanelExpanded = true;

			if (_mpGame.BoosterUsed)
			{
				if (!boosterGemAnimDone)
				{
					ShowGemAnimation(_boosterActiveButton.transform, 1, true);
				}
			}
		});
	}

	#endregion

	#region BUTTON CLICK FUNCTIONS

	/// <summary>
	/// Saves the backend rank as LastPlayerPositionInLeaderboard, which the next popup reads during
	/// Init; -1 there disables the rank animation.
	/// </summary>
	public void ContinueButtonClicked()
	{
		LeaderBoardDataManager.Instance.LastPlayerPositionInLeaderboard = _currentPlayerRankOnBackend;
		RaiseOnContinueButtonClicked();
	}

	/// <summary>
	/// Sends a continue tracking event carrying the current leaderboard score, then plays the tap
	/// sound.
	/// </summary>
	public void PlayContinueButtonClickSound()
	{
		Track.TrackCounter(
			"dialog",
			_mpGame.GetGameIdForTracking(),
			string.Empty,
			"game_over_lb",
			"continue",
			LeaderBoardDataManager.Instance.LeaderboardScore.ToString(),
			string.Empty, string.Empty, string.Empty
		);
		SoundController.instance.PlayTapSound();
	}

	/// <summary>
	/// Returns at once after a PLUS_1_GEM reward was granted, and changes nothing when the argument
	/// is false. On a purchase it grants the reward, re-reads the backend score and rank, then
	/// sends booster tracking, which reports those new values. For PLUS_1_GEM it sets the reward
	/// text to 1, cross-fades the buy and active buttons over 0.5 s, refreshes the panel texts and
	/// plays a one-gem burst.
	/// </summary>
	private void BuyBooster(bool boosterPurchased)
	{
		if (_boosterRewardGranted)
		{
			return;
		}

		if (boosterPurchased)
		{
			LeaderBoardDataManager.Instance.GrantBoosterReward(true);

			_currentPlayerLbScoreOnBackend = LeaderBoardDataManager.Instance.LeaderboardScore;
			_currentPlayerRankOnBackend =
				LeaderBoardDataManager.Instance.GetPlayerPosInCurrentLeaderboard(_currentPlayerLbScoreOnBackend);

			SendTrackingForBoosterPurchased();

			if (LeaderBoardDataManager.Instance.BoosterInfo.LeaderBoosterType ==
			    Booster.BoosterType.PLUS_1_GEM)
			{
				_boosterRewardGranted = true;
				_selfPanel.GetComponent<LeaderboardPlayerPanel>().SetupGemRewardText(1);
				
				Sequence sequence = DOTween.Sequence();
				sequence.InsertCallback(0, () => { UpdateBoosterCount(); });
				sequence.Insert(0f, _boosterBuyButtonCanvasGroup.DOFade(0f, 0.5f));
				sequence.InsertCallback(0, () => _boosterActiveButtonCanvasGroup.gameObject.SetActive(true));
				sequence.Insert(0f, _boosterActiveButtonCanvasGroup.DOFade(1f, 0.5f));
				// Repeats the SetupBoosterPanel logic so buttons, title, cost and count match the
				// new booster state.
				sequence.InsertCallback(0.5f, ()=>
				{
					if (LeaderBoardDataManager.Instance.IsBoosterActive() || _mpGame.BoosterUsed)
					{
						_boosterBuyButton.SetActive(false);
						_boosterActiveButton.SetActive(true);
					}
					else
					{
						_boosterBuyButton.SetActive(true);
						_boosterActiveButton.SetActive(false);
					}
			
					if (LeaderBoardDataManager.Instance.IsBoosterActive())
					{
						_boosterPanelTitleText.text = BOOSTER_ACTIVE_TEXT;
					}
					else
					{
						StringBuilder s_boosterPanelTitleText = new StringBuilder(BOOSTER_BUY_TEXT);

						s_boosterPanelTitleText.Replace("%BOOSTER_GAMES%",
							RuntimeWrapper
								.NewLeaderboardBoosterPricing
								.boosterPricingMap[
									LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? 1 : 0]
								.boostedGames.ToString());

						_boosterPanelTitleText.text = s_boosterPanelTitleText.ToString();
					}

					_boosterCostText.text =
						BOOSTER_COST_TEXT.Replace("%COINS%",
							RuntimeWrapper.NewLeaderboardBoosterPricing
								.boosterPricingMap[
									LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? 1 : 0]
								.price.ToString());

					if (LeaderBoardDataManager.Instance.IsBoosterActive() || _mpGame.BoosterUsed)
					{
						UpdateBoosterCount();
					}
				});
				
				ShowGemAnimation(_boosterGemAnimStartPosTransform, 1, true);
			}
		}
	}

	private void UpdateBoosterCount()
	{
		_boosterCountText.text = LeaderBoardDataManager.Instance.BoosterInfo.BoostedGames.ToString();
	}

	/// <summary>
	/// Charges only when the coin total covers the price: the purchase is recorded, coins are
	/// subtracted and the counter is refreshed. Otherwise the store screen opens, and
	/// BuyBooster(false) changes nothing.
	/// </summary>
	public void BoosterButtonClicked()
	{
		SoundController.instance.PlayTapSound();

		int price = RuntimeWrapper.NewLeaderboardBoosterPricing
			.boosterPricingMap[LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? 1 : 0].price;

		if (Economy.Instance.TotalCoins >= price)
		{
			LeaderBoardDataManager.Instance.PurchaseBooster(Booster.BoosterType.PLUS_1_GEM, false);

			Economy.Instance.SubtractCoins(price, "spend",
				"booster", string.Empty, string.Empty);
			BuyBooster(true);
			CoinsCounter.RaiseOnRefreshEconomy(true, -1);
		}
		else
		{
			BuyBooster(false);
			UIController.instance.ShowStoreScreen(false, string.Empty);
		}
	}

	#endregion

	/// <summary>
	/// Waits for the end of frame so row order is settled, then reads the score of the row above
	/// the player, or 0 at the top. It sends a rank event with the pre-gem rank and score, then a
	/// view event. Example: ranks 7 and 5 with scores 16 and 19 give "7_5" and "16_19". The third
	/// field is "0" while a booster is active and "1" otherwise.
	/// </summary>
	private IEnumerator SendLeaderboardRankTrackingOnView()
	{
		yield return new WaitForEndOfFrame();

		int previousPlayerScore = 0;
		int selfPanelSiblingIndex = _selfPanel.GetSiblingIndex();
		int previousSiblingIndex = selfPanelSiblingIndex - 1;

		if (previousSiblingIndex < 0)
		{
			previousPlayerScore = 0;
		}
		else
		{
			GameObject previousPanel = scrollViewContent.transform.GetChild(previousSiblingIndex).gameObject;
			if (previousPanel != null)
				previousPlayerScore =
					previousPanel.GetComponent<LeaderboardPlayerPanel>().CurrentPlayerModel.Score;
		}

		Track.TrackCounter(
			"dialog",
			_mpGame.GetGameIdForTracking(),
			string.Empty,
			"lb_rank",
			_lbRankToShowPreGem.ToString(),
			_lbScoreToShowPreGem.ToString(),
			previousPlayerScore.ToString(),
			string.Empty, string.Empty
		);

		string track_g = string.Empty;

		StringBuilder sb = new StringBuilder();
		sb.Append(_lbRankToShowPreGem);
		sb.Append("_");
		sb.Append(_lbRankToShowPostGem);
		track_g = sb.ToString();

		string track_s = string.Empty;

		sb = new StringBuilder();
		sb.Append(_lbScoreToShowPreGem);
		sb.Append("_");
		sb.Append(_lbScoreToShowPostGem);
		track_s = sb.ToString();
		Track.TrackCounter(
			"dialog",
			_mpGame.GetGameIdForTracking(),
			LeaderBoardDataManager.Instance.IsBoosterActive() ? "0" : "1",
			"game_over_lb",
			"view",
			track_g,
			track_s, string.Empty, string.Empty
		);
	}

	/// <summary>
	/// Same neighbour-score lookup as the view tracking, sent after a climb with the new rank.
	/// </summary>
	private IEnumerator SendLeaderboardTrackingOnRankUpdate(int lbNewRank)
	{
		yield return new WaitForEndOfFrame();

		int previousPlayerScore = 0;
		int selfPanelSiblingIndex = _selfPanel.GetSiblingIndex();
		int previousSiblingIndex = selfPanelSiblingIndex - 1;

		if (previousSiblingIndex < 0)
		{
			previousPlayerScore = 0;
		}
		else
		{
			GameObject previousPanel = scrollViewContent.transform.GetChild(previousSiblingIndex).gameObject;
			if (previousPanel != null)
				previousPlayerScore =
					previousPanel.GetComponent<LeaderboardPlayerPanel>().CurrentPlayerModel.Score;
		}

		Track.TrackCounter(
			"dialog",
			_mpGame.GetGameIdForTracking(),
			string.Empty,
			"lb_rank_update",
			lbNewRank.ToString(),
			string.Empty,
			previousPlayerScore.ToString(),
			string.Empty, string.Empty
		);
	}

	/// <summary>
	/// Reports the booster's effect as post-gem value then backend value, for example "6_5" for
	/// ranks and "19_20" for scores.
	/// </summary>
	private void SendTrackingForBoosterPurchased()
	{
		string track_g = string.Empty;

		StringBuilder sb = new StringBuilder();
		sb.Append(_lbRankToShowPostGem);
		sb.Append("_");
		sb.Append(_currentPlayerRankOnBackend);
		track_g = sb.ToString();

		string track_s = string.Empty;

		sb = new StringBuilder();
		sb.Append(_lbScoreToShowPostGem);
		sb.Append("_");
		sb.Append(_currentPlayerLbScoreOnBackend);
		track_s = sb.ToString();
		Track.TrackCounter(
			"dialog",
			_mpGame.GetGameIdForTracking(),
			LeaderBoardDataManager.Instance.IsBoosterActive() ? "0" : "1",
			"game_over_lb",
			"booster",
			track_g,
			track_s, string.Empty, string.Empty
		);
	}
}
