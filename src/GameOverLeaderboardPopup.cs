/*
 * Drives the game-over leaderboard popup: it rebuilds the rows of players, focuses the scroll view
 * on the local player's row, and plays the gem reward, rank change and booster animations. Init
 * must run first; it derives a pre-gem and post-gem score and rank from the backend score and the
 * game result, and these decide what ShowLbPlayers lays out and whether a rank animation plays.
 * ShowLbPlayers sets _selfPanel, which the gem, rank and booster steps all read. Control then
 * passes through tween and burst callbacks: gem burst, score count-up on the row, an optional rank
 * move, then the expanded booster and continue panel. Buying a booster re-reads the backend score
 * and rank and runs the gem and rank steps again on the booster path.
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
using Random = UnityEngine.Random;

//This should only handle the UI of the leaderboard and not the data fetching
	public class GameOverLeaderboardPopup : MonoBehaviour {
		
		private const string BOOSTER_ACTIVE_TEXT = "Booster activated";
		private const string BOOSTER_BUY_TEXT = "Get +1<sprite=0> in next 3 games";
		/// <summary>
		/// The %COINS% token is replaced with the booster price in SetupBoosterPanel and
		/// RefreshBoosterPanel; the sprite and size tags are TextMeshPro rich text.
		/// </summary>
		private const string BOOSTER_COST_TEXT = "<size=45><sprite index=2></size> %COINS%";
		
		/// <summary>
		/// Added to the panel's local position in ShowMainAnimation before the fade-in starts, so
		/// the panel begins 30 units lower.
		/// </summary>
		private const float LEADERBOARD_PANEL_ANIM_Y_OFFSET = -30f;
		private const float LEADERBOARD_PANEL_FADE_START_TIME = 2.4f;

		private const float RANK_ANIMATION_SELF_PANEL_Y_OFFSET_FIRST_PLACE = -120;
		private const float RANK_ANIMATION_SELF_PANEL_Y_OFFSET_ = -80;     

		/// <summary>
		/// Also used as the start time for the scroll tween and the booster fades, and as the
		/// spacing between gem sounds in ShowGemAnimation.
		/// </summary>
		private const float RANK_ANIMATION_SELF_PANEL_SCALE_DURATION = 0.1f;
		/// <summary>
		/// The player's row is scaled up to this while it moves to its new rank, then scaled back
		/// to Vector3.one.
		/// </summary>
		private readonly Vector3 RANK_ANIMATION_SELF_PANEL_BIG_SCALE = new Vector3(1.1f, 1.1f, 1);

		private const float RANK_ANIMATION_OTHER_PANELS_Y_OFFSET = 30f;
		private const float RANK_ANIMATION_MAIN_ANIM_DURATION = 0.5f;
		
		[Space]
		[Header("GAMEOBJECT REFERENCES")]
		[SerializeField] private CanvasGroup leaderboardPanelCanvasGroup;
		[SerializeField] private ScrollRect scrollRect;
		[SerializeField] private Transform scrollViewContent;
		
		[SerializeField] private GameObject _boosterPanel;
		[SerializeField] private GameObject _boosterBuyButton;
		[SerializeField] private GameObject _boosterActiveButton;

		[SerializeField] private WELRERENText _boosterPanelTitleText;
		[SerializeField] private WELRERENText _boosterCountText;
		[SerializeField] private WELRERENText _boosterCostText;

		[SerializeField] private CanvasGroup _boosterPanelCanvasGroup;
		[SerializeField] private CanvasGroup _boosterBuyButtonCanvasGroup;
		[SerializeField] private CanvasGroup _boosterActiveButtonCanvasGroup;
		[SerializeField] private CanvasGroup _continueButtonCanvasGroup;
		[SerializeField] private Transform _boosterGemAnimStartPosTransform;

		[Space]
		[Header("ASSET REFERENCES")]
		[SerializeField] private GameObjectBundleReference leaderboardPlayerPanelPrefab;
		[SerializeField] private GameObjectBundleReference _gemsAssetReference;

		/// <summary>
		/// Pool of row objects. GetPlayerPanel takes reused rows from the front, and ShowLbPlayers
		/// adds each row back at the end.
		/// </summary>
		List<GameObject> _playerPanels = new List<GameObject>();
		/// <summary>
		/// Maps the 1-based row position to its panel. Entries go in with Dictionary.Add, so it
		/// must hold no entry for those positions when ShowLbPlayers fills it.
		/// </summary>
		Dictionary<int, LeaderboardPlayerPanel> _playerPosGameObjectMap = new Dictionary<int, LeaderboardPlayerPanel>();
		/// <summary>
		/// Set when the post-gem rank number is smaller than the pre-gem one, meaning the player
		/// climbs.
		/// </summary>
		bool _isShowingRankAnimation = false;
		/// <summary>
		/// Zero-based row of the local player, set in ShowLbPlayers.
		/// </summary>
		int _scrollSnapIndex = 0;

		/// <summary>
		/// Sorted names and scores, built only while the list is empty, so a later ShowLbPlayers
		/// call reuses the first list whatever fromBooster says.
		/// </summary>
		List<KeyValuePair<string, int>> _realPlayersList = new List<KeyValuePair<string, int>>();
		
		/// <summary>
		/// The local player's row, found by SyncId in ShowLbPlayers; the gem, rank and tracking
		/// steps all dereference it.
		/// </summary>
		RectTransform _selfPanel;
		int _lastPlayerPos;
		bool _boosterRewardGranted = false;
		int _playerScore;
		Sequence _animSequence;
		Action _onRankAnimationCompleteCallback;
		int _currentPlayerPos;
		MultiPlayerGame _mpGame;
		int _gemRewardValue; // 1(for loss), 2(for draw), 3(for win) 
		/// <summary>
		/// Guards ShowLbPanelExpandAnimation so the panel expands once, and tells
		/// PostRankAnimationComplete whether this is the first or a later call.
		/// </summary>
		bool _leaderboardPanelExpanded;
		bool _isPlayerAtLastPosition = false;
		bool _isPlayerAtTopPosition = false;
		List<LeaderboardPlayerPanel> _shownPanels = new List<LeaderboardPlayerPanel>();
		/// <summary>
		/// ShowLbPanelExpandAnimation plays the booster gem only while this is false.
		/// </summary>
		bool boosterGemAnimDone = false;
		/// <summary>
		/// Static, so handlers stay attached across popup instances until they are removed.
		/// </summary>
		public static Action OnContinueButtonClicked;
		static void RaiseOnContinueButtonClicked()
		{
			OnContinueButtonClicked?.Invoke();
		}

		/// <summary>
		/// Order matters: _mpGame must be set before both evaluation steps read it, and Init must
		/// run before ShowLbPlayers, which uses the pre-gem score and _gemRewardValue.
		/// </summary>
		public void Init(MultiPlayerGame mpGame)
		{
			_mpGame = mpGame;
			EvaluatePlayerLeaderboardDataForAnimation();
			SetupGemRewardValueFromMpGame();
			SetupBoosterPanel();

		}




		#region INITIALISE_AND_ANIMATION_DATA_EVALUATION

		/// <summary>
		/// Copied from the data manager; -1 turns the rank animation off.
		/// </summary>
		int _lastPlayerPositionShownInLeaderboard;
		int _currentPlayerRankOnBackend; //Current rank(after popup shows, or booster is applied) of the player in the leaderboard on the backend(for the LB given from backend as well) 
		int _currentPlayerLbScoreOnBackend; //Score of the player in the leaderboard on the backend, this is also score for the LB given from backend

		//False LB for which we want to show the animation
		int _lbRankToShowPreGem; //Rank of the player where he will be before the gems are added, so that we can animate properly (if required)
		int _lbScoreToShowPreGem; //Score of the player where he will be before the gems are added, so that we can animate properly (if required)

		/// <summary>
		/// Rank and score after the game's gems are added, leaving out the booster gem, which is
		/// animated separately.
		/// </summary>
		int _lbRankToShowPostGem;
		int _lbScoreToShowPostGem;
		
		/// <summary>
		/// Works back from the backend score. Example: backend score 20, game won (3 gems), booster
		/// used: pre-gem score 20 - 3 - 1 = 16, post-gem score 16 + 3 = 19, and each score is
		/// turned into a rank by the data manager. A result outside the three types leaves the
		/// reward at 0, so pre and post are equal and no rank animation plays.
		/// </summary>
		void EvaluatePlayerLeaderboardDataForAnimation()
		{
			_lastPlayerPositionShownInLeaderboard = LeaderBoardDataManager.Instance.LastPlayerPositionInLeaderboard;
			_currentPlayerRankOnBackend = LeaderBoardDataManager.Instance.GetPlayerPosInCurrentLeaderboard();
			_currentPlayerLbScoreOnBackend = LeaderBoardDataManager.Instance.LeaderboardScore;

			var gemRewardCount = 0;
			var mpGameResult = _mpGame.DetermineGameCompletionType();
			if (mpGameResult == MultiPlayerGame.GameCompletionType.WON)
			{
				gemRewardCount = 3;
			}
			else if (mpGameResult == MultiPlayerGame.GameCompletionType.DRAW)
			{
				gemRewardCount = 2;
			}
			else if (mpGameResult == MultiPlayerGame.GameCompletionType.LOST)
			{
				gemRewardCount = 1;
			}
			
			// Removing this game's gems gives the score shown before the burst, so the count-up
			// can end on the post-gem score.
			_lbScoreToShowPreGem = _currentPlayerLbScoreOnBackend - gemRewardCount;
			if (_mpGame.BoosterUsed)
			{
				_lbScoreToShowPreGem--; //This won't go to backend unless they actually had a booster
			}
			_lbRankToShowPreGem = LeaderBoardDataManager.Instance.GetPlayerPosInCurrentLeaderboard(_lbScoreToShowPreGem);

			// The booster's +1 is left out here; it is added later by the gem burst from the
			// booster button.
			_lbScoreToShowPostGem = _lbScoreToShowPreGem + gemRewardCount;
			_lbRankToShowPostGem = LeaderBoardDataManager.Instance.GetPlayerPosInCurrentLeaderboard(_lbScoreToShowPostGem);
			

			
			// A smaller rank number is a better place. Example: pre-gem rank 7, post-gem rank 4
			// makes this true, unless the last shown position is -1.
			_isShowingRankAnimation = _lastPlayerPositionShownInLeaderboard != -1 && _lbRankToShowPostGem < _lbRankToShowPreGem;
		}

		/// <summary>
		/// Same mapping as the gem count in EvaluatePlayerLeaderboardDataForAnimation; any other
		/// result leaves _gemRewardValue at its default of 0, which ShowLbPlayers passes to the
		/// player's row.
		/// </summary>
		void SetupGemRewardValueFromMpGame()
		{
			var mpGameResult = _mpGame.DetermineGameCompletionType();
			if (mpGameResult == MultiPlayerGame.GameCompletionType.WON)
			{
				_gemRewardValue = 3;
			}
			else if (mpGameResult == MultiPlayerGame.GameCompletionType.DRAW)
			{
				_gemRewardValue = 2;
			}
			else if (mpGameResult == MultiPlayerGame.GameCompletionType.LOST)
			{
				_gemRewardValue = 1;
			}
		}
		#endregion INITIALISE_AND_ANIMATION_DATA_EVALUATION

		
		#region BOOSTER PANEL
		/// <summary>
		/// Hidden here and faded in later by ShowLbPanelExpandAnimation. The active button shows if
		/// a booster is active or this game used one; otherwise the buy button shows.
		/// </summary>
		void SetupBoosterPanel()
		{
			_boosterPanel.SetActive( false );
			if ( LeaderBoardDataManager.Instance.IsBoosterActive()|| _mpGame.BoosterUsed)
			{
				_boosterBuyButton.SetActive( false );
				_boosterActiveButton.SetActive( true );
			}
			else
			{
				_boosterBuyButton.SetActive( true );
				_boosterActiveButton.SetActive( false );
			}
			
			_boosterPanelTitleText.text = ( LeaderBoardDataManager.Instance.IsBoosterActive() || _mpGame.BoosterUsed) ? BOOSTER_ACTIVE_TEXT : BOOSTER_BUY_TEXT;
			// Pricing map index 1 when the new leaderboard is enabled, else 0;
			// BoosterButtonClicked uses the same index, so the shown price matches the charge.
			_boosterCostText.text = BOOSTER_COST_TEXT.Replace( "%COINS%",
				RuntimeWrapper.NewLeaderboardBoosterPricing.boosterPricingMap[LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? 1 : 0].price.ToString() );
			if (LeaderBoardDataManager.Instance.IsBoosterActive()||_mpGame.BoosterUsed){
				UpdateBoosterCount();
			}
		}
		#endregion BOOSTER PANEL
		
		/// <summary>
		/// fromBooster only picks the score placed into the list, and only while the cached list is
		/// empty.
		/// </summary>
		public void ShowLbPlayers( bool fromBooster = false )
		{
			var selfPanelPosInScrollView = -1; 
			var lbTotalPlayers = LeaderBoardDataManager.Instance.CurrentLeaderBoard != null ? LeaderBoardDataManager.Instance.CurrentLeaderBoard.GetLeaderBoardTotalPlayers() : 0;

			// Resets to the top before the rows are rebuilt, so later focusing starts from a known
			// place.
			scrollRect.verticalNormalizedPosition = 1;
			scrollRect.enabled = true;

			//clear playerpanels first
			for ( var i = 0 ; i < _playerPanels.Count ; i++ )
			{
				// Hides every pooled row first; rows put back into the list below are reactivated.
				_playerPanels[i].gameObject.SetActive( false );
			}

			List<KeyValuePair<string, int>> list = null;
			if (_realPlayersList.Count == 0)
			{
				var lbScoreToShowLeaderboard = fromBooster ? _lbScoreToShowPostGem : _lbScoreToShowPreGem;
				_realPlayersList = new List<KeyValuePair<string, int>>(LeaderBoardDataManager.Instance.GetSortedLeaderboardList(lbScoreToShowLeaderboard));
			}

			list = PSUtil.GetRange( _realPlayersList, lbTotalPlayers );
		
			var index = 0;
			var playerPos = 0;
			foreach (var item in list)
			{
				// index is the 1-based position in the list; the first item is rank 1.
				index++;
				// Reuses pooled rows in order, then creates new ones. Example: with 5 pooled rows,
				// positions 1 to 5 each take the front row and put it back at the end, so the
				// count stays 5; from position 6 on, index - 1 is no longer below the count and
				// new rows are created.
				var playerPanel = GetPlayerPanel( index - 1 ); //getting player which didnt move out for animation
				if (playerPanel == null)
				{
					//get from reference
					playerPanel = Instantiate( leaderboardPlayerPanelPrefab.GetAsset() ) as GameObject;
				}

				_playerPanels.Add( playerPanel );
				// worldPositionStays false keeps the row's local layout values so the layout group
				// places it.
				playerPanel.transform.SetParent( scrollViewContent, false );
				playerPanel.transform.localScale = Constants.VECTOR3_ONE;

				playerPanel.SetActive( true );
				LeaderboardPlayerPanel playerPanelScript = playerPanel.GetComponent<LeaderboardPlayerPanel>();
				playerPanelScript.Init( item.Key, item.Value, index, true, true );

				_playerPosGameObjectMap.Add( index, playerPanelScript );
				// The local player's row is found by SyncId; with no match,
				// selfPanelPosInScrollView stays -1.
				if ( item.Key == UserWrapper.Instance.SyncId )
				{
					_selfPanel = playerPanel.GetComponent<RectTransform>();
					selfPanelPosInScrollView = index;
					_scrollSnapIndex = index - 1;
					playerPanelScript.SetupGemRewardText( _gemRewardValue );
				}
			}

			// Picks the two rows shown around the player. Example: player at 1 gives rows 1, 2 and
			// 3; player last of 10 gives rows 8, 9 and 10; otherwise the rows just above and
			// below.
			int validPanelPrev = selfPanelPosInScrollView - 1;
			int validPanelNext = selfPanelPosInScrollView + 1;
			if ( validPanelPrev == 0 || selfPanelPosInScrollView == 1 )
			{
				// this is first panel, disable previous.
				_isPlayerAtTopPosition = true;
				validPanelPrev = selfPanelPosInScrollView + 2;
			}

			if ( validPanelNext > _playerPosGameObjectMap.Count )
			{
				// this is last panel, disable next.
				_isPlayerAtLastPosition = true;
				validPanelNext = selfPanelPosInScrollView - 2;
			}

			var showedPanelCount = 0;
			foreach ( var item in _playerPosGameObjectMap )
			{
				// Every row is activated either way; only the player and the two chosen neighbours
				// are recorded in _shownPanels.
				if ( item.Key == validPanelPrev || item.Key == validPanelNext || item.Key == selfPanelPosInScrollView )
				{
					item.Value.gameObject.SetActive( true );
					_shownPanels.Add( item.Value );
				}
				else
				{
					item.Value.gameObject.SetActive( true );       //Set active true   --> for seeing player names animations in the pool
				}
			}

			// Forces layout now so FocusOnItem reads the positions of the rows just placed; the
			// second rebuild follows the scroll change.
			LayoutRebuilder.ForceRebuildLayoutImmediate( scrollViewContent.GetComponent<RectTransform>() );

			if ( _scrollSnapIndex != -1 )   //If Local player has grinded reward for this LB and if he is not In TOP_PLAYER_POS_IN_LB
			{
				if ( selfPanelPosInScrollView == 1 )
				{
					scrollRect.verticalNormalizedPosition = 1f;
				}
				else
				{
					ScrollViewFocusFunctions.FocusOnItem( scrollRect, _selfPanel );
				}
			}

			LayoutRebuilder.ForceRebuildLayoutImmediate( scrollViewContent.GetComponent<RectTransform>() );

			// The tracking coroutine waits for the end of the frame so sibling order and layout
			// have settled.
			StartCoroutine( SendLeaderboardRankTrackingOnView() );
		}

		/// <summary>
		/// Needs ShowLbPlayers to have run, since the gem burst targets _selfPanel. The panel
		/// starts transparent and lowered; the burst starts at 0.3 s, when the 0.3 s fade-in ends.
		/// </summary>
		public void ShowMainAnimation( MultiPlayerGame.GameCompletionType _completionType, Transform startPosition, int gemsCount = 3 )
		{
			leaderboardPanelCanvasGroup.alpha = 0;
			leaderboardPanelCanvasGroup.transform.localPosition += new Vector3( 0, LEADERBOARD_PANEL_ANIM_Y_OFFSET );
			
			_animSequence = DOTween.Sequence();
			
			_animSequence.Insert( 0, AnimationManager.instance.AnimateFadeInWithSlightMoveUp( leaderboardPanelCanvasGroup, RANK_ANIMATION_OTHER_PANELS_Y_OFFSET, 0.3F ) );
			
			_animSequence.InsertCallback( 0.3f, () => { ShowGemAnimation(startPosition , gemsCount); } );
		}

		

		/// <summary>
		/// Without a rank change it just invokes the stored callback. Otherwise it scales the
		/// player's row up, shifts the rows it passes down a place, scrolls to the target rank, and
		/// on completion puts the row back into the list at its new place.
		/// </summary>
		void ShowRankAnimation( bool fromBooster = false )
		{
			if ( !_isShowingRankAnimation )
			{
				_onRankAnimationCompleteCallback?.Invoke();
				return;
			}

			var sequence = DOTween.Sequence();
			
			sequence.Insert( 0, _selfPanel.DOScale( RANK_ANIMATION_SELF_PANEL_BIG_SCALE, RANK_ANIMATION_SELF_PANEL_SCALE_DURATION ) );
			
			var scrollPos = _selfPanel.position;
			// On the booster path the target is the new backend rank; otherwise it is the post-gem
			// rank.
			var rankToUseForAnim = fromBooster ? _currentPlayerRankOnBackend : _lbRankToShowPostGem;
			var selfOldRank = _selfPanel.GetComponent<LeaderboardPlayerPanel>().CurrentPlayerModel.PlayerPosInLeaderboard;
			foreach ( var item in _playerPosGameObjectMap )
			{
				// Every other row from the target rank down to just above the player's old rank
				// moves down one place to make room for the player.
				if (!item.Value.CurrentPlayerModel.RefId.Equals(UserWrapper.Instance.SyncId) && item.Value.CurrentPlayerModel.PlayerPosInLeaderboard >= rankToUseForAnim && item.Value.CurrentPlayerModel.PlayerPosInLeaderboard < selfOldRank) {
					// Example: player moving from rank 7 to rank 4; the rows at 4, 5 and 6 become
					// 5, 6 and 7.
					item.Value.UpdateRankAndReward( item.Value.CurrentPlayerModel.PlayerPosInLeaderboard + 1 );
				}	
			}

			// Moving the row to the animation canvas with worldPositionStays true keeps it in
			// place on screen while the layout no longer controls it.
			_selfPanel.transform.SetParent( ScreenManager.GetAnimationCanvasTransform(), true );

			if ( _currentPlayerRankOnBackend == 1 || _lbRankToShowPostGem == 1 )
			{
				sequence.Insert( RANK_ANIMATION_SELF_PANEL_SCALE_DURATION, DOTweenModuleUI.DOHorizontalNormalizedPos( scrollRect, 1, 0.5f ).SetEase( Ease.InOutSine ) );
			}
			else
			{
				// Focuses on the row whose map key equals the target rank, which is where the
				// player will land; a rank with no key in the map throws KeyNotFoundException.
				var focusedScrollPosition = ScrollViewFocusFunctions.CalculateFocusedScrollPosition( scrollRect, _playerPosGameObjectMap[rankToUseForAnim].GetComponent<RectTransform>() );
				sequence.Insert( RANK_ANIMATION_SELF_PANEL_SCALE_DURATION, DOTweenModuleUI.DONormalizedPos( scrollRect, focusedScrollPosition, 0.5f ).SetEase( Ease.InOutSine ) );
			}

			sequence.OnComplete(()=>
			{
				// The completion of the scale-back tween picks the next step: the booster path
				// calls PostRankAnimationComplete directly, the normal path uses the stored
				// callback.
				sequence.Append( _selfPanel.DOScale(Vector3.one, RANK_ANIMATION_SELF_PANEL_SCALE_DURATION).OnComplete(()=>
				{
					
					if ( fromBooster )
					{
						PostRankAnimationComplete();
					}
					else
					{
						_onRankAnimationCompleteCallback?.Invoke();
					}
					
				} ) );
				
				_selfPanel.transform.SetParent( scrollViewContent, true );
				// Sibling order is 0-based and drives the layout, so rank 4 becomes sibling index
				// 3.
				_selfPanel.SetSiblingIndex( rankToUseForAnim - 1 );

				StartCoroutine( SendLeaderboardTrackingOnRankUpdate( fromBooster
					? _currentPlayerRankOnBackend
					: _lbRankToShowPostGem ) );
				
				// Rank 1 jumps to the top; any other rank is focused in the view.
				if ( rankToUseForAnim == 1 )
				{
					scrollRect.verticalNormalizedPosition = 1f;
				}
				else
				{
					ScrollViewFocusFunctions.FocusOnItem( scrollRect, _selfPanel );
				}

				if ( fromBooster )
				{
					// Sets the row's final rank and score so the row matches the values of the
					// chosen path.
					_selfPanel.GetComponent<LeaderboardPlayerPanel>().UpdateRankAndReward( _currentPlayerRankOnBackend, _currentPlayerLbScoreOnBackend );
				}
				else
				{
					_selfPanel.GetComponent<LeaderboardPlayerPanel>().UpdateRankAndReward( _lbRankToShowPostGem, _lbScoreToShowPostGem );
				}
			} );
		}

		/// <summary>
		/// Below the pool count it removes and returns the front pooled row, which the caller adds
		/// back at the end; otherwise it creates a new row.
		/// </summary>
		GameObject GetPlayerPanel( int index )
		{
			int totalPanels = _playerPanels.Count;
			if ( index < totalPanels )
			{
				var panel = _playerPanels[0];	//removing first player(since player is least on leaderboard, first one always report to pool)
				_playerPanels.RemoveAt( 0 );	////and representing him as least player in this new leaderboard
				return panel;
			}
			else
			{
				return Instantiate( leaderboardPlayerPanelPrefab.GetAsset() ) as GameObject;

			}
		}



		/// <summary>
		/// Bursts gemsCount gems from startPosition to the gem icon on the player's row and
		/// continues in OnGemAnimationComplete. One sound plays per gem, spaced by the scale
		/// duration; for 3 gems they fall at 0.5, 0.6 and 0.7 s.
		/// </summary>
		public void ShowGemAnimation( Transform startPosition, int gemsCount = 3, bool fromBoosterButton = false)
		{
			Vector3 targetPos = _selfPanel.GetComponent<LeaderboardPlayerPanel>().GemTransform.position;

			StartCoroutine( AnimationManager.instance.PlayBurstAnimationEnumerator( _gemsAssetReference.GetAsset(), startPosition.transform.position, targetPos,
					() => { OnGemAnimationComplete(fromBoosterButton); },
					null,
					count: gemsCount ) ); //send directly for reward

			
			var currentAnimDelay = 0.2f + 0.3f; //0.2f for gem burst animation, 0.3 as move up animation wait
			
			var sequence = DOTween.Sequence();
			for ( int i = 0; i < gemsCount; i++ )
			{
				sequence.InsertCallback( currentAnimDelay, () => { SoundController.instance.PLayLbGemGrantSound(); } );
				currentAnimDelay += RANK_ANIMATION_SELF_PANEL_SCALE_DURATION;
			}
		}
		

		/// <summary>
		/// Counts the row's score up to the post-gem score, or on the booster path to the backend
		/// score, which includes the booster gem, then decides whether a rank animation follows.
		/// </summary>
		private void OnGemAnimationComplete( bool fromBoosterButton )
		{
			var toScore = _lbScoreToShowPostGem;
			if ( fromBoosterButton )
			{
				toScore = _currentPlayerLbScoreOnBackend;
			}

			var _animSequence2 = DOTween.Sequence();
			_animSequence2.Append( _selfPanel.GetComponent<LeaderboardPlayerPanel>().PlayGemRewardPanelAnimation( toScore ) );
			_animSequence2.OnComplete( () =>
			{
				if ( fromBoosterButton )
				{
					//This will be performed only when we buy the booster
					boosterGemAnimDone = false;
					// Inside this branch the condition is true, so this always holds the post-gem
					// rank.
					_lastPlayerPositionShownInLeaderboard = fromBoosterButton ? _lbRankToShowPostGem : _lbRankToShowPreGem;
					// A larger number is a worse place. Example: post-gem rank 4 and new backend
					// rank 3 run the rank animation on the booster path.
					if ( _lastPlayerPositionShownInLeaderboard > _currentPlayerRankOnBackend )
					{
						_isShowingRankAnimation = true;
						_onRankAnimationCompleteCallback = null;
						_onRankAnimationCompleteCallback = PostRankAnimationComplete;
						ShowRankAnimation( true );
					}
					else
					{
						// No place gained, so only the row's rank and score are set.
						_selfPanel.GetComponent<LeaderboardPlayerPanel>().UpdateRankAndReward( _currentPlayerRankOnBackend, _currentPlayerLbScoreOnBackend );
					}
				}
				else
				{
					// Normal path: animate the climb when one was found in Init, else go straight
					// to the panel expansion.
					if ( _isShowingRankAnimation )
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
			} );
		}
		
		/// <summary>
		/// The first call expands the booster and continue panel. Later calls, with the panel
		/// already expanded, only continue by themselves when this game used no booster and none is
		/// active. The stored callback is always cleared.
		/// </summary>
		private void PostRankAnimationComplete()
		{
			if (!_leaderboardPanelExpanded)
				ShowLbPanelExpandAnimation();
			else
			{
				if (!_mpGame.BoosterUsed && !LeaderBoardDataManager.Instance.IsBoosterActive())//booster not bought and booster panel visible
				{
					ContinueButtonClicked();
				}
			}

			_onRankAnimationCompleteCallback = null;
		}
		/// <summary>
		/// Timeline: at 0 s the booster panel is shown at alpha 0; from 0.1 s the panel and the
		/// matching booster button fade in over 0.3 s; from 0.7 s the continue button fades in.
		/// When done, a game that used a booster gets its single gem burst from the active booster
		/// button.
		/// </summary>
		private void ShowLbPanelExpandAnimation()
		{
			if (_leaderboardPanelExpanded)
			{
				return;
			}
			_leaderboardPanelExpanded = true;
			
			//Animation for bigger lb size
			var expandSequence = DOTween.Sequence();
			expandSequence.InsertCallback( 0, () =>
			{
				_boosterPanelCanvasGroup.alpha = 0;
				_boosterPanel.SetActive( true );
			} );
			expandSequence.Insert( RANK_ANIMATION_SELF_PANEL_SCALE_DURATION, _boosterPanelCanvasGroup.DOFade( 1, 0.3f ) );
			if ( LeaderBoardDataManager.Instance.IsBoosterActive()||_mpGame.BoosterUsed ){
				expandSequence.Insert( RANK_ANIMATION_SELF_PANEL_SCALE_DURATION, _boosterActiveButtonCanvasGroup.DOFade( 1, 0.3f ) );
			}else{
				expandSequence.Insert( RANK_ANIMATION_SELF_PANEL_SCALE_DURATION, _boosterBuyButtonCanvasGroup.DOFade( 1, 0.3f ) );
			}
			expandSequence.Insert( 0.7f, _continueButtonCanvasGroup.DOFade( 1, 0.3f ) );
			expandSequence.OnComplete(()=>{
				_leaderboardPanelExpanded = true;
				if (_mpGame.BoosterUsed && !boosterGemAnimDone){ //show the gems animation from booster icon
					ShowGemAnimation(_boosterActiveButton.transform , 1 , fromBoosterButton : true);
				}
				});
		}
		
		public void ContinueButtonClicked()
		{
			// Stores the backend rank so the next popup's last shown position is this rank rather
			// than -1.
			LeaderBoardDataManager.Instance.LastPlayerPositionInLeaderboard = _currentPlayerRankOnBackend;
			RaiseOnContinueButtonClicked();
		}
		
		public void PlayContinueButtonClickSound()
		{
			
			// Sends the continue event with the current leaderboard score, then plays the tap
			// sound.
			Track.TrackCounter ("dialog", _mpGame.GetGameIdForTracking(), "", "game_over_lb", "continue", LeaderBoardDataManager.Instance.LeaderboardScore + "", "", "", "");

			SoundController.instance.PlayTapSound();
		}

		/// <summary>
		/// Only a true purchase acts; a false one returns with no effect. It grants the booster,
		/// re-reads the backend score and rank, and sends tracking. A +1 gem booster also
		/// crossfades the buttons over 0.5 s, refreshes the panel at 0.5 s, and starts a one-gem
		/// burst on the booster path.
		/// </summary>
		void BuyBooster( bool boosterPurchased )
		{
			// Set only after a +1 gem grant, so that grant happens once per popup.
			if (_boosterRewardGranted)
			{
				return;
			}
			if (boosterPurchased)
			{
				LeaderBoardDataManager.Instance.GrantBoosterReward( true );
				_currentPlayerLbScoreOnBackend = LeaderBoardDataManager.Instance.LeaderboardScore;
				_currentPlayerRankOnBackend = LeaderBoardDataManager.Instance.GetPlayerPosInCurrentLeaderboard( _currentPlayerLbScoreOnBackend );

				SendTrackingForBoosterPurchased();
				if (LeaderBoardDataManager.Instance.BoosterInfo.LeaderBoosterType == Booster.BoosterType.PLUS_1_GEM)
				{
					_boosterRewardGranted = true;
					_selfPanel.GetComponent<LeaderboardPlayerPanel>().SetupGemRewardText( 1 );
					var sequence = DOTween.Sequence();
					sequence.InsertCallback( 0, ()=>
					{
						UpdateBoosterCount();
					} );
					sequence.Insert( 0, _boosterBuyButtonCanvasGroup.DOFade( 0, 0.5f )  );
					sequence.InsertCallback( 0, ()=> _boosterActiveButtonCanvasGroup.gameObject.SetActive(true) );
					sequence.Insert(0, _boosterActiveButtonCanvasGroup.DOFade( 1, 0.5f ) );
					sequence.InsertCallback( 0.5f, RefreshBoosterPanel);

					ShowGemAnimation( _boosterGemAnimStartPosTransform, 1 ,  true);
				}
			}
		}
		/// <summary>
		/// Same state logic as SetupBoosterPanel, but leaves the panel's visibility as it is.
		/// </summary>
		void RefreshBoosterPanel(){
				if ( LeaderBoardDataManager.Instance.IsBoosterActive()||_mpGame.BoosterUsed ){
					_boosterBuyButton.SetActive( false );
					_boosterActiveButton.SetActive( true );
				}else{
					_boosterBuyButton.SetActive( true );
					_boosterActiveButton.SetActive( false );
				}
					_boosterPanelTitleText.text = ( LeaderBoardDataManager.Instance.IsBoosterActive()||_mpGame.BoosterUsed ) ? BOOSTER_ACTIVE_TEXT : BOOSTER_BUY_TEXT;
					_boosterCostText.text = BOOSTER_COST_TEXT.Replace( "%COINS%",
						RuntimeWrapper.NewLeaderboardBoosterPricing.boosterPricingMap[LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? 1 : 0].price.ToString() );
					if (LeaderBoardDataManager.Instance.IsBoosterActive()||_mpGame.BoosterUsed){
						UpdateBoosterCount();
					}
		}
		void UpdateBoosterCount()
		{
			// Shows the number of games the booster still covers.
			_boosterCountText.text = LeaderBoardDataManager.Instance.BoosterInfo.BoostedGames.ToString();
		}
		/// <summary>
		/// With too few coins it opens the store and grants nothing. Otherwise the purchase is
		/// recorded, the coins are spent, the reward is granted, and the coin counter is told to
		/// refresh.
		/// </summary>
		public void BoosterButtonClicked()
		{
			SoundController.instance.PlayTapSound();
			var boosterPricing = RuntimeWrapper.NewLeaderboardBoosterPricing.boosterPricingMap[LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? 1 : 0];
			
			if ( Economy.Instance.TotalCoins < boosterPricing.price )
			{
				BuyBooster( false );
				UIController.instance.ShowStoreScreen (new object[] { false, "" });
				return;
			}

			LeaderBoardDataManager.Instance.PurchaseBooster(Booster.BoosterType.PLUS_1_GEM, false );
			Economy.Instance.SubtractCoins( boosterPricing.price, "spend", "booster");
			
			BuyBooster( true );

			CoinsCounter.RaiseOnRefreshEconomy( true );

		}

		/// <summary>
		/// Waits for the end of the frame so sibling order is final. It reads the score of the row
		/// just above the player, or 0 when the player is first, then sends the rank event and a
		/// view event whose values join pre and post with an underscore, for example ranks 7 and 4
		/// give "7_4".
		/// </summary>
		IEnumerator SendLeaderboardRankTrackingOnView()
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
				GameObject previousPanel = scrollViewContent.transform.GetChild( previousSiblingIndex ).gameObject;
				if ( previousPanel != null )
					previousPlayerScore = previousPanel.GetComponent<LeaderboardPlayerPanel>().CurrentPlayerModel.Score;
			}
			
			Track.TrackCounter ("dialog", _mpGame.GetGameIdForTracking(), "", "lb_rank", _lbRankToShowPreGem + "", _lbScoreToShowPreGem + "", previousPlayerScore + "", "", "");
			string track_g = "";
			StringBuilder sb = new StringBuilder();
			sb.Append(_lbRankToShowPreGem);
			sb.Append("_");
			sb.Append(_lbRankToShowPostGem);
			track_g = sb.ToString();
			string track_s = "";
			sb = new StringBuilder();
			sb.Append(_lbScoreToShowPreGem);
			sb.Append("_");
			sb.Append(_lbScoreToShowPostGem);
			track_s = sb.ToString();
			// Sends "0" when a booster is active and "1" otherwise.
			var boosterTrackVal = LeaderBoardDataManager.Instance.IsBoosterActive() ? "0":"1";
			Track.TrackCounter ("dialog", _mpGame.GetGameIdForTracking(), boosterTrackVal, "game_over_lb", "view",track_g, track_s, "", "");
		}

		/// <summary>
		/// Same neighbour score lookup as the view tracking, sending the rank the player moved to.
		/// </summary>
		IEnumerator SendLeaderboardTrackingOnRankUpdate( int lbNewRank )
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
				GameObject previousPanel = scrollViewContent.transform.GetChild( previousSiblingIndex ).gameObject;
				if ( previousPanel != null )
					previousPlayerScore = previousPanel.GetComponent<LeaderboardPlayerPanel>().CurrentPlayerModel.Score;
			}
			
			Track.TrackCounter ("dialog", _mpGame.GetGameIdForTracking(), "", "lb_rank_update", lbNewRank + "", "", previousPlayerScore + "", "", "");
		}
		
		/// <summary>
		/// Joins post-gem and new backend values; example: scores 19 and 20 give "19_20".
		/// </summary>
		void SendTrackingForBoosterPurchased()
		{
			string track_g = "";
			StringBuilder sb = new StringBuilder();
			sb.Append(_lbRankToShowPostGem);
			sb.Append("_");
			sb.Append(_currentPlayerRankOnBackend);
			track_g = sb.ToString();
			string track_s = "";
			sb = new StringBuilder();
			sb.Append(_lbScoreToShowPostGem);
			sb.Append("_");
			sb.Append(_currentPlayerLbScoreOnBackend);
			track_s = sb.ToString();
			var boosterTrackVal = LeaderBoardDataManager.Instance.IsBoosterActive() ? "0":"1";
			Track.TrackCounter ("dialog", _mpGame.GetGameIdForTracking(), boosterTrackVal, "game_over_lb", "booster",track_g, track_s, "", "");
		}
	}
