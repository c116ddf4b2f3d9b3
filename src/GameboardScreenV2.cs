/*
 * Runs the in-game board of a two-player word game: it builds the player and opponent grids from
 * the bound game, previews the rack word on free rows, and plays the word-formed, opponent and
 * bingo tweens. Awake subscribes handlers to static events for tile placement, word choice,
 * scrolling, swap, recall, shuffle, resign and skip, and OnDestroy removes them. A play runs
 * OnWordSelectedOnGrid, then PlayOutLastWord to sync the move and return unused letters, then a
 * scroll to the player side and the word tween. Last, onSuccessfullWordPlayed reaches OnPlayWord,
 * which commits the turn. SetDataParams must run before PostShow, and the static wordSelected and
 * rowSelected carry the chosen word between handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using Newtonsoft.Json;
using WELREREN;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static BaseGameboardScreen;
using Coffee.UIExtensions;
using UnityEngine.Assertions.Must;
using WellaLor;
using Newtonsoft.Json.Linq;

public class GameboardScreenV2 : BaseGameboardScreen
{
	/// <summary>
	/// ShowLetterRackContextualPrompt writes this value as the y of the board scroll rect's
	/// anchored position, (0, -25), when it first creates the letter-rack prompt.
	/// </summary>
	private const float GAMEBOARD_LETTER_RACK_CONTEXTUAL_PROMPT_POSITION_OFFSET = -25f;
	private const string GAMEBOARD_LETTER_RACK_CONTEXTUAL_PROMPT_PREFAB_NAME = "GameboardLetterRackContextualPromptV2";
	/// <summary>
	/// Sprite names SetupTileHolder picks by game type: the solo one for solo bot games, the
	/// classic one for every other type.
	/// </summary>
	private const string CLASSIC_TILE_HOLDER_SPRITE = "classic_tile_holder";
	private const string SOLO_SERIES_TILE_HOLDER_SPRITE = "solo_tile_holder";

	/// <summary>
	/// Its horizontal normalized position selects the visible side: DoScroll and DoBeforeHide use 0
	/// for the player's side and 1 for the opponent's.
	/// </summary>
	[Space][Header("GAMEOBJECT REFERENCES")][SerializeField] private ScrollRect scrollRect = null;
    /// <summary>
    /// Opponent grid rows, indexed by row number like userGridRows; InitOppGrid,
    /// PlayOpponentWordFormedAnimation and PlayBingoAnimation read them.
    /// </summary>
    [SerializeField] private GridRow[] oppGridRows = null;
    [SerializeField] private WELRERENText roundInfoHeaderText = null;
    [SerializeField] private CoinsCounter coinsCounterObj = null;
    [SerializeField] private Transform contextualTileRackParent = null;
	[SerializeField] private GameObject _bingoBanner;
	/// <summary>
	/// AdjustScreenSize swaps each element's flexibleHeight between the with-banner and
	/// without-banner arrays, which are indexed in step with this one and must be at least as long.
	/// </summary>
	[SerializeField] private LayoutElement[] _boardElements;
	[SerializeField] private MpGameProgressBar _mpGameProgressBar;

	[SerializeField] private AssetLoad _backgroundAssetLoad;
	[SerializeField] private WELRERENImage _backgroundImage;
    [SerializeField] private WELRERENImage _tileHolderImage;

    /// <summary>
    /// movedScore is the label the opponent bingo tween flies to the top HUD; movedScorePos holds
    /// its resting position and scale, which ResetMovedScoreRectTransform restores.
    /// </summary>
    [SerializeField] private RectTransform movedScore;
    [SerializeField] private RectTransform movedScorePos;
	/// <summary>
	/// Template cloned once per row during the bingo tween so that a row's board tiles can be
	/// re-parented under it and scaled together.
	/// </summary>
	[SerializeField] private GameObject boardTileScaleParent;
    [SerializeField] private Transform gameboardTransform;
    [SerializeField] private Transform _letterRackContextualRackTransform;
	/// <summary>
	/// Awake shows this button only in staging or development environments.
	/// </summary>
	[SerializeField] private GameObject debugInfoButton;

    /// <summary>
    /// Instantiated once per letter for the opponent word tween; the clones live in
    /// _animationUiTiles until that tween is killed.
    /// </summary>
    [Space][Header("ANIMATION OBJECT REFERENCES")][SerializeField] private GameObject opponentAnimUITilePrefab = null;
    [SerializeField] private Transform opponentProfileImage = null;
    [Space][Header("PREFAB REFERENCES")][SerializeField] private ContextualTileRack _contextualTileRackPrefab;
    /// <summary>
    /// The getter loads the prompt prefab from the "prefabbundle" bundle on first use and caches it
    /// in the backing field, so later reads return the cached object without loading again.
    /// </summary>
    private GameObject _gameboardLetterRackContextualPromptPrefab;
	private GameObject GameboardLetterRackContextualPromptPrefabGetter 
    {
        get
        {
            if (_gameboardLetterRackContextualPromptPrefab == null)
            {
                _gameboardLetterRackContextualPromptPrefab = (GameObject)WordOnAssetLoader.LoadAsset(_gameboardLetterRackContextualPromptPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, GAMEBOARD_LETTER_RACK_CONTEXTUAL_PROMPT_PREFAB_NAME, "prefabbundle");
            }
            return _gameboardLetterRackContextualPromptPrefab;
        }
    }
    public LayoutElement[] BoardElements { get { return _boardElements; } }

	/// <summary>
	/// True only while InitUISlotsAndRack runs; GetWordFromRack returns at once while it is set, so
	/// placement events raised during setup neither preview words nor touch the swap button.
	/// </summary>
	private bool initInProgress = false;
	private MultiPlayerGame.LastPlayedMove _playedMove;
	/// <summary>
	/// Side the board is on or is tweening to. DoScroll compares the requested side with this
	/// before starting a scroll, and DoBeforeHide resets it to the player side.
	/// </summary>
	private BaseGameboardScreen.GAME_BOARD_SECTION _currentPosition = BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE;
	/// <summary>
	/// Set when a scroll tween starts and cleared in its OnKill through SetGameboardScrollPosition;
	/// scroll requests, word selection and scroll prompt checks are ignored while it is set.
	/// </summary>
	private bool gameboardScrollInProgress = false;
	/// <summary>
	/// Temporary letter tiles for the opponent word tween; the list is cleared when a new opponent
	/// tween starts and its objects are destroyed when that tween is killed.
	/// </summary>
	private List<UnityEngine.GameObject> _animationUiTiles = new List<UnityEngine.GameObject>();
    private StateMachine.StateMachineManager stateMachineManagerInstance = null;
    /// <summary>
    /// Handle of the pending WordHelpContextualPrompt coroutine; CheckAndHideContextualPrompt stops
    /// it and nulls it, and the coroutine nulls it itself when it finishes.
    /// </summary>
    private Coroutine wordHelpContextualPromptCoroutine = null;

	/// <summary>
	/// Gate that ContextualSwapToastersCoroutine waits on. It is set when self moves are generated
	/// or primed from AreMovesGenerated, and cleared when the player's move is played out.
	/// </summary>
	private bool _canShowSwapToaster = false;


	/// <summary>
	/// Handle and running flag of the toaster coroutine. CheckAndShowContextualSwapToaster starts
	/// nothing while the handle is non-null, and CheckAndHideContextualSwapToaster stops the
	/// coroutine only when both the flag and the handle are set.
	/// </summary>
	private Coroutine _contextualSwapToasterCoroutine = null;
	private bool _isContextualSwapToasterCoroutineRunning = false;
	private ContextualTileRack contextualTileRackArea = null;

	private GameboardLetterRackContextualPrompt _gameboardLetterRackContextualPrompt;

	/// <summary>
	/// Static, so shared by every instance: the word last read from the tile rack (by
	/// GetWordFromRack or SetLastPlayedSet) and the row chosen for it. PlayOutLastWord syncs the
	/// player's move from these two values.
	/// </summary>
	private static string wordSelected;
	private static int rowSelected;
	private Sprite backGroundSprite = null;
	/// <summary>
	/// Timeline of the moved score label, in seconds from the start of the opponent bingo tween: it
	/// grows at 0.5 over 0.3 s and flies to the top HUD at 1.0 over 0.25 s. It settles back to
	/// scale one at 1.25, then grows to 1.8 and fades out at 1.3 over 0.3 s.
	/// </summary>
	private const float MOVED_SCORE_SCALE_START_TIME = 0.5f;
    private Vector3 MOVED_SCORE_MOVE_UP_SCALE = new Vector3(1.1f, 1.1f, 1);
	private Vector3 MOVED_SCORE_FADE_SCALE = new Vector3(1.8f, 1.8f, 1);
	/// <summary>
	/// Delay between consecutive rows in the bingo tween: row x scales up at 0.05·x, shines at 0.05
	/// + 0.05·x and scales down at 0.2 + 0.05·x seconds.
	/// </summary>
	private const float TIME_GAP_BETWEEN_CONSECUTIVE_ANIMATION = 0.05f;
	private const float MOVED_SCORE_MOVE_START_TIME = 1f;
	private const float MOVED_SCORE_MOVE_DURATION = 0.25f;
	private const float MOVED_SCORE_SCALE_DURATION = 0.3f;
	private const float MOVED_SCORE_HIDE_START_TIME = 1.3f;
	private const float MOVED_SCORE_HIDE_DURATION = 0.3f;
	private const float MOVED_SCORE_SETTLE_START_TIME = 1.25f;
	/// <summary>
	/// UIShiny settings for the bingo row shine; PlayShineEffect tweens effectFactor from the start
	/// value to the end value over SHINE_DURATION seconds.
	/// </summary>
	private const float SHINE_EFFECT_FACTOR_START_VALUE = 0;
	private const float SHINE_EFFECT_FACTOR_END_VALUE = 1;
	private const float SHINE_WIDTH = 1;
	private const float SHINE_ROTATION = -180;
	private const float SHINE_SOFTNESS = 0.64f;
	private const float SHINE_BRIGHTNESS = 0.40f;
	private const float SHINE_GLOSS = 0.49f;
	private const float SHINE_DURATION = 1f;
	/// <summary>
	/// Scale-parent clones made by ScaleUpGridBoardTiles, appended in the order the scale-up
	/// callbacks fire, so index k belongs to row k. ScaleDownGridBoardTiles reads them by row
	/// number, and DestroyPanelForBingoAnimation destroys and clears them.
	/// </summary>
	private List<GameObject> bingoAnimGameObjects = new List<GameObject>();

    /// <summary>
    /// Cached result of the free swap event check, refreshed in SetDataParams and after each
    /// played-out move; Swap also checks the event live and accepts either.
    /// </summary>
    private bool IsFreeSwapEnabled = false;



    /// <summary>
    /// Bingo board tile timings and scales: the first scale-up, scale-down and shine callbacks sit
    /// at 0, 0.2 and 0.05 s and are staggered per row. Each clone grows to 1.04 and returns to 1
    /// over 0.15 s.
    /// </summary>
    private float BOARD_TILE_SCALE_UP_TIME = 0f;
	private float BOARD_TILE_SCALE_DOWN_TIME = 0.2f;
	private float BOARD_TILE_SHINE_TIME = 0.05f;
	private float BOARD_TILE_SCALE_UP_VALUE = 1.04f;
	private float BOARD_TILE_SCALE_DOWN_VALUE = 1f;
	private float BOARD_TILE_SCALE_DURATION = 0.15f;


	/// <summary>
	/// Writes the static word and row that PlayOutLastWord later syncs into the player's move.
	/// </summary>
	public static void SetLastPlayedSet(string word, int row)
    {
		wordSelected = word;
		rowSelected = row;

        
    }
	/// <summary>
	/// Registers this object as the static gameboard instance and subscribes every handler before
	/// any event can reach it.
	/// </summary>
	protected override void Awake()
    {
        base.Awake();
		BaseGameboardScreen.instance = this;
        SubscribeEvents();
		debugInfoButton.SetActive(PSUtil.IsStagingOrDevEnvironment());
    }

	/// <summary>
	/// UnSubscribeEvents removes the same set. The four scroll handlers run in the order they are
	/// added, so DoScroll sets gameboardScrollInProgress before CheckForPromptsOnGamebaordScroll
	/// reads it.
	/// </summary>
	void SubscribeEvents()
    {
		BaseGameboardScreen.onSuccessfullTilePlacement += new BaseGameboardScreen.OnSuccessfullTilePlacement(OnTilePlaced);
		BaseGameboardScreen.onUiTileClicked += new BaseGameboardScreen.OnUiTileClicked(OnUiTileClicked);
		BaseGameboardScreen.onSuccessfullWordPlayed += new BaseGameboardScreen.OnSuccessfullWordPlayed(OnPlayWord);
        GameEvents.onRoundChanged += new GameEvents.OnRoundChanged(OnRoundChanged);
        GameEvents.OnShowPrioritisedPopup += new System.Action<Constants.ShowPrioritisedPopupScreen,bool>(CheckAndShowPopup);
        OnSwapClicked += new System.Action<bool>(Swap);
        OnRecallClicked += new System.Action(Recall);
        OnShuffleClicked += new System.Action(Shuffle);
        OnResignClicked += new System.Action(ResignGame);
        OnSkipTurnClicked += new System.Action(SkipTurn);
        onGameboardScrolled += new BaseGameboardScreen.OnGameboardScrolled(DoScroll);
        onGameboardScrolled += new BaseGameboardScreen.OnGameboardScrolled(ToggleInfoButton);
        onGameboardScrolled += new BaseGameboardScreen.OnGameboardScrolled(CheckForPromptsOnGamebaordScroll);
        onGameboardScrolled += new BaseGameboardScreen.OnGameboardScrolled(SendGameboardScrollTracking)
;        BaseGameboardScreen.onWordSelected += new BaseGameboardScreen.OnWordSelected(OnWordSelectedOnGrid);
        BaseGameboardScreen.DoRegisterBoardTileInPool += new System.Action<List<BoardTile>>(base.AddBoardTilesInPool);
        GameEvents.OnSelfMovesGenerated += new System.Action<MultiPlayerGame>(OnMovesGeneratedForSelf);
        DictionaryFtuePopup.OnFtuePopupShown += new System.Action(HighlightGridRowForDictionaryFtue);
        GridRow.OnGridRowTouched += new System.Action<string, bool>(ShowDictionaryPopup);
        PSScreenManager.OnPopupShown += new System.Action<bool>(OnPopupShown);
        OnInitCoinsCounter += new System.Action<int>(InitCoinsCounter);

	}

	/// <summary>
	/// Any rack tile click hides the ghost word and stops a pending word-help coroutine.
	/// </summary>
	void OnUiTileClicked(params object[] args)
	{
		CheckAndHideContextualPrompt();

    }

	/// <summary>
	/// Expects the game at index 0 and the state machine manager at index 1; with fewer than two
	/// parameters only the base initialisation runs and the bound game is left unchanged.
	/// </summary>
	public override BaseScreen Initialize(params object[] parameters)
	{
		if (parameters.Length >= 2)
		{ 
			SetDataParams((MultiPlayerGame)parameters[0],(StateMachine.StateMachineManager)parameters[1]);
        }
		return base.Initialize(parameters);
    }

	/// <summary>
	/// Waits for the base layout, then applies the bingo banner state. With an ad banner it shows
	/// the banner and uses the with-banner heights. Without one it restores the other heights only
	/// if the banner was active, so repeated calls without a banner change nothing.
	/// </summary>
	protected override IEnumerator AdjustScreenSize()
	{
		yield return StartCoroutine(base.AdjustScreenSize());

		if (_bingoBanner != null)
		{
			if (showAdBanner)
			{
				_bingoBanner.SetActive(true);
				for (int i = 0; i < _boardElements.Length; i++)
				{
					_boardElements[i].flexibleHeight = flexibleHeightValueWithBannerAd[i];
				}
			}
			else if (_bingoBanner.activeSelf)
			{
				_bingoBanner.SetActive(false);
				for (int i = 0; i < _boardElements.Length; i++)
				{
					_boardElements[i].flexibleHeight = _flexibleHeightValueWithoutBannerAd[i];
				}
			}
		}
	}

	/// <summary>
	/// Binds the game and the state machine manager and registers this screen as the manager's main
	/// board. It must run before PostShow, which reads associatedGame throughout.
	/// </summary>
	public override void SetDataParams(MultiPlayerGame mpGame, StateMachine.StateMachineManager stateMachineManager)
	{
		this.associatedGame = mpGame;
		this.stateMachineManagerInstance = stateMachineManager;
		this.stateMachineManagerInstance.MainGameBoard = this;

        // IsFreeSwapEnabled is true only when the event exists and currently allows free swaps.
        FreeSwapEvent freeSwapEvent = (FreeSwapEvent)EventsManager.Instance.GetActiveEvent("FreeSwapEvent");
		IsFreeSwapEnabled = freeSwapEvent != null && freeSwapEvent.IsFreeSwapAllowed();
	}


	/// <summary>
	/// Builds the visible board once the screen is shown: the background and tile holder by game
	/// type, the view count, the initialised event, both grids, the round header and the coins
	/// counter, then the progress bars, tracking and the info button. The jewel dot is forced
	/// hidden here and reconsidered later by CheckAndShowPopup.
	/// </summary>
	public override void PostShow()
	{
		base.PostShow();

		SetupBackgroundImage();
        SetupTileHolder();

		LastScreenShownTimes.Instance.IncrementTotalShownCountForScreen<BaseGameboardScreen>();
		RaiseOnSuccessfullScreenInitialized(new object[] { this.associatedGame });
		GenerateGrid();
		InitRoundInfoHeaderText();
        InitCoinsCounterObj();

		// The FTUE step counter is tracked only when the coin intro FTUE applies and
		// IsFirstRackFromFTUERacksList(3) holds.
		if (ShouldShowCoinIntroFTUE() && associatedGame.IsFirstRackFromFTUERacksList(3))
        {
            Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_FTUE, Constants.TrackCounterActions.COUNTER_TRACK_ACTION_STEP_4, Constants.TrackCounterPages.COUNTER_TRACK_PAGE_GAME_VIEW);
        }

        Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_GAME, associatedGame.GetGameIdForTracking(),Constants.TrackCounterActions.COUNTER_TRACK_ACTION_VIEW, associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo.ToString(),"","", associatedGame.GetOpponentRefIdForTracking());
		QuestEvents.RaiseOnAnyQuestTaskActionDone();

		CheckAndShowBingoProgressBar();
		InitMpGameProgressBar();
		CheckAndSendSoloSeriesGameViewTracking();
		ToggleInfoButton(true);
		StartCoroutine(ShowCoinsCounterJewelNotif(false, true));
	}

	private void SetupBackgroundImage()
    {
        // Solo bot games use the solo background asset name; every other game type uses the
        // standard one.
        _backgroundAssetLoad.AssetName = associatedGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT ? SOLO_BG_SPRITE_ASSET_NAME : BG_SPRITE_ASSET_NAME;
        _backgroundImage.sprite = _backgroundAssetLoad.GetSprite(true, true);
    }

    private void SetupTileHolder()
    {
        if (associatedGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            _tileHolderImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(SOLO_SERIES_TILE_HOLDER_SPRITE);
        }
        else
        {
            _tileHolderImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(CLASSIC_TILE_HOLDER_SPRITE);
        }
    }

	/// <summary>
	/// RoundNo is shown plus one, so RoundNo 2 reads as round 3. Once RoundNo equals
	/// MAX_GAME_ROUNDS the header shows the maximum instead of going past it. The text is ROUND,
	/// the number, OF and the maximum, joined by single spaces.
	/// </summary>
	void InitRoundInfoHeaderText()
    {
		if (this.associatedGame != null)
		{
			int roundNumber = this.associatedGame.RoundNo + 1;

			if (this.associatedGame.RoundNo == Constants.MAX_GAME_ROUNDS)
			{
				roundNumber = Constants.MAX_GAME_ROUNDS;
			}

			StringBuilder sb = new StringBuilder();
			sb.Append(Constants.ROUND);
			sb.Append(Constants.SINGLE_SPACE);
			sb.Append(roundNumber);
			sb.Append(Constants.SINGLE_SPACE);
			sb.Append(Constants.OF);
			sb.Append(Constants.SINGLE_SPACE);
			sb.Append(Constants.MAX_GAME_ROUNDS.ToString());

			roundInfoHeaderText.text = sb.ToString();
		}

	}

    void InitCoinsCounterObj()
    {
        coinsCounterObj.Init();
    }
	/// <summary>
	/// initInProgress brackets the setup so that GetWordFromRack ignores placement events raised
	/// while slots and tiles are built. The word prompt and the swap toaster are checked only after
	/// the tile rack slots exist.
	/// </summary>
	protected override void InitUISlotsAndRack()
	{
		initInProgress = true;
        InitUISlots();
        InitUITiles();
		PlayTileFlyInAnimation(_uiTiles.ToList());
        InitTileRackSlots();
        CheckAndShowWordContextualPrompt();
        CheckAndShowContextualSwapToaster();
        initInProgress = false;
    }

    /// <summary>
    /// Rack slots are built only for a live game: a current player exists, the game is not over and
    /// RoundNo has not reached the maximum.
    /// </summary>
    protected override void InitUISlots()
    {
        if (this.associatedGame != null && this.associatedGame.CurrentPlayer != null && (this.associatedGame.GameOver) == false && this.associatedGame.RoundNo != Constants.MAX_GAME_ROUNDS)
		{
            base.InitUISlots();
        }
    }

	/// <summary>
	/// Uses the same guard as InitUISlots. Rack character i becomes tile i in slot i with its
	/// letter score. The loop runs only when the tile and slot counts match, and it reads one rack
	/// character per tile.
	/// </summary>
	void InitUITiles()
	{
		if (this.associatedGame != null && this.associatedGame.CurrentPlayer != null && (this.associatedGame.GameOver) == false && this.associatedGame.RoundNo != Constants.MAX_GAME_ROUNDS)
		{
			string rack = this.associatedGame.CurrentPlayer.Rack;

            // Letter scores are keyed by the round about to be played: RoundNo + 1 below the
            // maximum, and RoundNo itself at or above it.
            int key = this.associatedGame.RoundNo < Constants.MAX_GAME_ROUNDS ? this.associatedGame.RoundNo + 1 : this.associatedGame.RoundNo;
            associatedGame.LBag.MakeLetterScoreMap(key, true);

            for (int i = 0; i < _uiTiles.Length && _uiTiles.Length == _uiSlots.Length; i++)
			{
                _uiTiles[i].Init(_uiSlots[i], rack[i].ToString(), _uiTilesParents[i], this.associatedGame.LBag.LetterScoreMap[rack[i].ToString()]);
			}

			
		}
	
	}

   
	/// <summary>
	/// The prompts are hidden first, even when the shuffle is then refused; input with more than
	/// one touch is ignored.
	/// </summary>
	void Shuffle()
	{
        CheckAndHideContextualPrompt();
        CheckAndHideHandAnimationFromTile();
        HideLetterRackContextualPrompt();
        if(Input.touchCount > 1)
		{
			return;
		}


		if(CanShuffleTiles())
		{
			SoundController.instance.PlayShuffleSound();
            // Only slots still holding a tile are collected and shuffled, and tile i then moves to
            // shuffled slot i. The move happens only when every tile sits in a rack slot, so a
            // partly placed word leaves the rack as it is.
            List<UISlot> filledSlots = new List<UISlot>();
            for (int i = 0; i < _uiSlots.Length; i++)
			{
				if(_uiSlots[i].IsEmpty == false && _uiSlots[i].UiTile != null)
                {
					filledSlots.Add(_uiSlots[i]);
				}
            }
            
            PSUtil.Shuffle(filledSlots);

            if(filledSlots.Count == _uiTiles.Length)
            {
                for (int i = 0; i < _uiTiles.Length; i++)
                {
                    _uiTiles[i].GoToUISlot(filledSlots[i]);
                }

                Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_GAME,associatedGame.GetGameIdForTracking(),Constants.TrackCounterActions.COUNTER_TRACK_ACTION_SHUFFLE,"","","",associatedGame.GetOpponentRefIdForTracking());
                CheckAndShowWordContextualPrompt();
            }
        }
	}

	/// <summary>
	/// Shuffling needs the player's turn in a game that is not over, and an empty tile rack: any
	/// tile already on the tile rack blocks it.
	/// </summary>
	bool CanShuffleTiles()
	{
		if(associatedGame.GameOver || !associatedGame.IsMyTurn())
		{
			return false;
		}

		for (int i = 0; i < _tileRackSlots.Length; i++)
		{
			if(_tileRackSlots[i].IsEmpty == false && _tileRackSlots[i].UiTile != null)
			{
				return false;
			}
		}


		return true;
	}



	 /// <summary>
	 /// GetWordFromRack runs first on every placement so that the grid preview follows the tile
	 /// rack. With two flags, a false first flag hides all prompts, the hand and the swap toaster.
	 /// A true first flag rechecks the word prompt only when the second flag is false. Any other
	 /// argument count only refreshes the preview.
	 /// </summary>
	 void OnTilePlaced(params object[] args)
	{
		GetWordFromRack();
		//Logic to show a prompt when drag to board happens

		//args[0] tells whether an action is a successfull drag to drop or not, 0 = unsuccessfull, 1 = succesfull
		//args[1] will tell whether tiles has been shuffled or recalled , 0 = prompt, 1 = no prompt required
		if (args.Length == 2)
		{
			bool areTilesShuffledOrRecalled = (bool) args[0];
			bool shouldShowWordPrompt = (bool) args[1];

			if(areTilesShuffledOrRecalled == false)
			{
                CheckAndHideContextualPrompt();
                CheckAndHideHandAnimationFromTile();
                CheckAndHideContextualSwapToaster();
			}
			else
			{
				if(shouldShowWordPrompt == false)
				{
					CheckAndShowWordContextualPrompt();
				}
			}
		}
	}

	/// <summary>
	/// Builds the word from the tile rack in slot order, updates the placed-word flag and the swap
	/// button, and previews the word on every unused user row when the word list accepts it.
	/// Otherwise it clears the previews and hides the length prompt. An empty tile rack returns
	/// after the flag and button update and leaves the grid untouched.
	/// </summary>
	protected override void GetWordFromRack()
    {
		if (initInProgress) return;
		GameboardBottomHud.RaiseOnTilePlaced(_tileRackSlots);
		StringBuilder rackWord = new StringBuilder();

		List<TileRackSlot> filledTileRackSlots = new List<TileRackSlot>(TileRack.instance.GetActiveTileRackSlots());

        int noOfFilledTileRackSlots = filledTileRackSlots.Count;
        BaseGameboardScreen.isWordPlacedOnRack = noOfFilledTileRackSlots == 0 ? false : true;

		// With all seven tile rack slots filled the swap button is disabled; any other count
		// enables it.
		if (noOfFilledTileRackSlots == 7)
        {
            SwapButton.RaiseOnToggleSwapButtonState(false);
        }
        else
        {
            SwapButton.RaiseOnToggleSwapButtonState(true);
        }

        for (int i = 0; i < noOfFilledTileRackSlots; i++)
		{
            if (filledTileRackSlots[i].UiTile != null && filledTileRackSlots[i].IsEmpty == false)
			{
				rackWord.Append(filledTileRackSlots[i].UiTile.Ch);
			}
		}
		if (String.IsNullOrEmpty(rackWord.ToString())) return;

		string wordinRack = rackWord.ToString();

		wordSelected = wordinRack;

		// Rows that already hold a played word are the keys of playerMoves; they go to ResetGrid
		// and are left out of the preview.
		List<int> completedRows = new List<int>(this.associatedGame.CurrentPlayer.playerMoves.Keys.ToList());

		List<int> unUsedRows = new List<int>();

		if(WordListManager.CheckIfWordPlayable(wordinRack) == true)
		{
			for(int iLoop = 0; iLoop < BaseGameboardScreen.rowIndices.Length; iLoop++)
			{
				if(completedRows.Contains(BaseGameboardScreen.rowIndices[iLoop]) == false)
				{
					unUsedRows.Add(BaseGameboardScreen.rowIndices[iLoop]);
				}
			}
			ResetGrid(completedRows);

			ShowWordOnGrid(unUsedRows, wordinRack);


		}
		else
		{
			ResetGrid(completedRows);
			HideLetterRackContextualPrompt();
		}
	}


    /// <summary>
    /// Shows the word and its row score on each unused row, then picks two candidates among the
    /// rows long enough to hold it: the tightest fit and the highest scoring. On the very first
    /// turn the hand pulse marks the highest-scoring row, and on later turns it marks the tightest
    /// fit.
    /// </summary>
    protected override void ShowWordOnGrid(List<int> unUsedRows, string word)
    {
		int minIndexRow = int.MaxValue;
		int minIndexValue = -1;
		int maxScore = 0;
		int maxScoreIndex = -1;
		int noOfSlotsRequired = 0;
		int lengthOfword = word.Length;
        foreach (int rowIndex in unUsedRows)
		{
            int rowScore = this.associatedGame.CalculateRowScore(word,rowIndex,MultiPlayerGame.PlayerType.PLAYER);

            userGridRows[rowIndex].ShowWord(word, rowScore);

            int availableSlots = this.associatedGame.GridData[rowIndex].Count;
          

             int diff = availableSlots - lengthOfword;

            // A fitting row with fewer spare slots than the best so far becomes the tightest fit.
            // For a 4-letter word over rows of 4, 5 and 6 slots, spare counts 0, 1 and 2 choose
            // the 4-slot row. Any other row raises noOfSlotsRequired to its slot count if larger.
            // For a 6-letter word over rows of 3, 4 and 5 slots nothing fits, and the prompt
            // reports 5.
            if (lengthOfword <= availableSlots && diff < minIndexRow)
			{

				minIndexRow = diff;
				minIndexValue = rowIndex;
			}
			else if (noOfSlotsRequired < availableSlots)
			{
				noOfSlotsRequired = availableSlots;

			}


            // maxScore starts at 0, so only a fitting row with a positive score can become the
            // highest-scoring candidate.
            if (lengthOfword <= availableSlots)
			{
				if (maxScore < rowScore)
				{
					maxScore = rowScore;
					maxScoreIndex = rowIndex;
				}
			}
		}

			// If minIndexRow is still int.MaxValue, no unused row can hold the word, so the
			// max-length prompt shows the longest free row's slot count together with the word
			// length.
			if (minIndexRow == int.MaxValue)
			{
				ShowLetterRackContextualPrompt(GameboardLetterRackContextualPrompt.ContextualPromptType.MAX_LENGTH,noOfSlotsRequired,word.Length);
			}
			else
			{
				HideLetterRackContextualPrompt();
			}

		if(Game.GameInstance.TotalTurnCount == 0)
		{
			if (maxScoreIndex >= 0)
			{
				ShowHandPulseAnimationOnScoreSlot(maxScoreIndex);
			}
			Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_GRATIFICATION, associatedGame.GetGameIdForTracking(), associatedGame.RoundNo.ToString(), Constants.TrackCounterActions.COUNTER_TRACK_ACTION_SCORE_PROMPT, "", "", Game.GameInstance.TotalTurnCount.ToString());
		}
		else
		{
            if (minIndexValue >= 0)
            {
                userGridRows[minIndexValue].ScoreSlot.ShowPulseTween();
                ShowHandPulseAnimationOnScoreSlot(minIndexValue);
            }
		}
	}

	/// <summary>
	/// After the base recall, the previews on unused rows are cleared.
	/// </summary>
	protected override void Recall()
    {
		base.Recall();

        ResetGrid(this.associatedGame.CurrentPlayer.playerMoves.Keys.ToList());

        Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_GAME,associatedGame.GetGameIdForTracking(), Constants.TrackCounterActions.COUNTER_TRACK_ACTION_RECALL,"","","",associatedGame.GetOpponentRefIdForTracking());
	}
	/// <summary>
	/// Adds the game-over and turn checks in front of the base recall rules.
	/// </summary>
	protected override bool CanRecallTiles()
    {
		if(associatedGame.GameOver || !associatedGame.IsMyTurn())
		{
			return false;
		}

		return base.CanRecallTiles();
	}

	/// <summary>
	/// args[0] is true for the player side and false for the opponent side, and args[1], if
	/// present, is a callback. Requests during a scroll or a word-formed tween are dropped without
	/// calling the callback. If the board is already on the requested side the callback runs at
	/// once; otherwise it runs after a 0.25 s tween.
	/// </summary>
	private void DoScroll(params object[] args)
	{
		bool isGameboardPlayerSideScrolled = false;
		System.Action callback = null;
		if(args.Length > 1)
		{
			isGameboardPlayerSideScrolled = (bool) args[0];
			callback = (System.Action)args[1];
		}
		else
		{
			isGameboardPlayerSideScrolled = (bool)args[0];
		}
		if(gameboardScrollInProgress || wordFormedAnimationInProgress)
		{
			return;
		}

		BaseGameboardScreen.GAME_BOARD_SECTION gameboardSectionToMoveTo = BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE;
		if(isGameboardPlayerSideScrolled)
		{
			gameboardSectionToMoveTo = BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE;
		}
		else
		{
			gameboardSectionToMoveTo = BaseGameboardScreen.GAME_BOARD_SECTION.OPPONENT_SIDE;
		}

		if (_currentPosition == gameboardSectionToMoveTo)
		{
			if(callback != null)
			{
				callback?.Invoke();
			}
			return;
		}

		gameboardScrollInProgress = true;

		// The target is the opposite end of the current position: a rounded 0 goes to 1, the
		// opponent side, and anything else goes to 0, the player side. _currentPosition is updated
		// before the tween starts.
		int pos = Mathf.RoundToInt(scrollRect.horizontalNormalizedPosition);

		if (pos == 0)
		{
			pos = 1;
			_currentPosition = BaseGameboardScreen.GAME_BOARD_SECTION.OPPONENT_SIDE;
		}
		else
		{
			pos = 0;
			_currentPosition = BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE;
		}

		SoundController.instance.PlaySwipeSound();
		// OnKill fires on completion and on kill alike, so the position is snapped and the scroll
		// lock released in both cases before the callback runs.
		scrollRect.DOHorizontalNormalizedPos(pos, 0.25f).OnKill(() =>{

			SetGameboardScrollPosition(pos);
			if(callback != null)
			{
				callback?.Invoke();
			}
			

		});

	}

	/// <summary>
	/// Snaps the scroll rect without a tween and releases the scroll lock.
	/// </summary>
	private void SetGameboardScrollPosition(int pos)
	{
		scrollRect.horizontalNormalizedPosition = pos;
		gameboardScrollInProgress = false;
	}

	/// <summary>
	/// DoScroll is subscribed earlier and sets gameboardScrollInProgress when it starts a tween, so
	/// this handler returns early on any scroll event that moves the board. It acts only when the
	/// board already sits on the requested side: true shows the word prompt, while false or no
	/// argument hides all prompts and the swap toaster.
	/// </summary>
	private void CheckForPromptsOnGamebaordScroll(params object[] args)
	{
		bool isWordPromptShowRequired = false ;
		if (args.Length != 0)
        {
			isWordPromptShowRequired = (bool)args[0];
		}

        if (gameboardScrollInProgress || wordFormedAnimationInProgress)
        {
            return;
        }
		if(isWordPromptShowRequired)
		{
			CheckAndShowWordContextualPrompt();
		}
		else
		{
			CheckAndHideContextualPrompt();
            CheckAndHideHandAnimationFromTile();
            CheckAndHideContextualSwapToaster();
        }
	}

	/// <summary>
	/// The info button is shown only for a true first argument; no argument hides it.
	/// </summary>
	private void ToggleInfoButton(params object[] args)
	{
        bool showInfoButton = false;
        if (args.Length != 0)
        {
            showInfoButton = (bool)args[0];
        }
		infoButtonTransform.gameObject.SetActive(showInfoButton);
	}

	/// <summary>
	/// Commits the player's turn after the word-formed tween has finished. It drops the pending
	/// animation callback so that DoBeforeHide does not run it again, clears the previews on all
	/// rows including the one just played and hides the rack. It then records the player as last
	/// mover, resets RoundsPerMove, tracks the move and plays the turn. Nothing is committed when
	/// the static word is empty.
	/// </summary>
	void OnPlayWord(params object[] args)
    {
		
		wordFormedAnimationCallback.RemoveAllListeners();
		wordFormedAnimationCallback = null;
		int rowIndexPlayed = -1;
		if (args[0] is int)
		{
			rowIndexPlayed = (int)args[0];
		}
		if (this.associatedGame != null && !String.IsNullOrEmpty(wordSelected))
		{
			List<int> statsRows = this.associatedGame.CurrentPlayer.playerMoves.Keys.ToList();
			statsRows.Add(rowIndexPlayed);
			ResetGrid(statsRows);
			HideTilesAndSlots();
			rowSelected = rowIndexPlayed;
			this.associatedGame.LastPlayedBy = User.UserInstance.SyncId;
			this.associatedGame.CurrentPlayer.LastPlayedMove.RoundsPerMove = 0;

			this.associatedGame.SetGratificationPopupValues();

			RegisterMoveTracking();
			this.associatedGame.PlayTurn();
			ActionSequenceManager.Instance.ToggleSequence(false);
			InitMpGameProgressBar();

		}
		else
		{
			PSGameUtil.LoggerError("GameboardScreen", "OnPlayWord", "Valid word not played/ Associated State not set");
		}
	}

	/// <summary>
	/// Copies the played word, score, round and side into the row's GridRowData and hands the data
	/// back to the row.
	/// </summary>
	private void UpdateGridRowData(string wordPlayed,int rowIndex,string score,int roundNo,bool isOpponent = false)
    {
		GridRow[] rows = isOpponent ? oppGridRows : userGridRows;
		GridRowData data = rows[rowIndex].GridRowData;
		data.score = score;
		data.roundNo = roundNo;
		data.isOpponentRow = isOpponent;
		data.word = wordPlayed;
        rows[rowIndex].UpdateGridRowData(data);
    }
	/// <summary>
	/// Builds the callback that places the word on the grid and raises onSuccessfullWordPlayed with
	/// the same args, which reaches OnPlayWord. The callback is kept in wordFormedAnimationCallback
	/// so that DoBeforeHide can run it if the screen hides mid-tween. A row of -1 skips the tween
	/// and runs the callback straight away.
	/// </summary>
	void PlayWordWithAnimation(params object[] args)
    {
		int rowNo = -1;
		if (args[0] is int)
		{
			rowNo = (int)args[0];
		}
		wordFormedAnimationCallback = new UnityEvent();

		wordFormedAnimationCallback.AddListener(()=> {

			GameboardBottomHud.RaiseOnToggleGameboardBottomHud(true);
			var lastPlayedMove = associatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);

			// The mapped round is passed minus one because PlayWordOnGrid adds one for player rows
			// below the maximum: a mapped round of 3 is passed as 2 and shown as 3 again.
			int roundNumber = associatedGame.CurrentPlayer.rowToRoundMapping[rowNo];
			PlayWordOnGrid(lastPlayedMove.LastWordPlayed.ToUpper(), lastPlayedMove.LastRowPlayed, associatedGame.CurrentPlayer.playerScores[lastPlayedMove.LastRowPlayed], roundNumber - 1);
			BaseGameboardScreen.RaiseOnSuccessfullWordPlayed(args);
			GameEvents.RaiseOnMovePlayed(this.associatedGame, true);
		});
		if (rowNo > -1)
        {
			
			PlayWordFormedAnimation(wordFormedAnimationCallback, rowIndex: rowNo);
		}
        else
        {
			wordFormedAnimationCallback?.Invoke();
		}
    }
	/// <summary>
	/// Marks the target row as used so that the ResetGrid inside the sequence does not preview the
	/// word on it, then runs the sequence and invokes the supplied event when it is killed.
	/// </summary>
	protected override void PlayWordFormedAnimation(UnityEvent onWordFormedComplete, int rowIndex = -1)
    {
		List<int> statsRows = this.associatedGame.CurrentPlayer.playerMoves.Keys.ToList();

		if (!statsRows.Contains(rowIndex))
		{
			statsRows.Add(rowIndex);
		}

		WordFormedAnimationSequence(rowIndex, statsRows, () => {

			onWordFormedComplete?.Invoke();
		});
	}

    /// <summary>
    /// Flies each tile from the tile rack into board slot x of the row in rack order, so the row
    /// needs at least as many slots as there are tiles. It fades out the tiles left in the drag
    /// area and chains the score slot rotation. With n tiles each step is staggered by 0.3/n
    /// seconds; for 4 tiles, tile x starts rising at 0.075·x s.
    /// </summary>
    protected override void WordFormedAnimationSequence(int rowIndex, List<int> usedRows, System.Action onKill, string scoreSlotScore = "")
    {
		wordFormedAnimationInProgress = true;

		SoundController.instance.PlayWordSubmitSound();

		List<BaseUITile> inactiveUiTiles = GetTilesInDragArea();

		ResetGrid(usedRows);
		for (int i = 0; i < inactiveUiTiles.Count; i++)
		{
			inactiveUiTiles[i].HideWithFade();
		}

		Sequence wordFormedTween = DOTween.Sequence();

		List<TileRackSlot> activeTileRackSlots = new List<TileRackSlot>(TileRack.instance.GetActiveTileRackSlots());

		GridRow[] rows = userGridRows;

		float count = activeTileRackSlots.Count;
		for (int x = 0; x < activeTileRackSlots.Count; x++)
        {
			BaseUITile tile = activeTileRackSlots[x].UiTile;

			Transform target = rows[rowIndex].BoardSlots[x].transform;

			// Each tile first rises 250 units above its target, then moves across with an ease-out
			// while it drops with an ease-in, both starting at WORD_FORMED_MOVE_DELAY plus the
			// stagger; its particle turns on when the horizontal move completes.
			wordFormedTween.Insert(0f + (x * (0.3f / count)), tile.transform.DOMoveY(target.position.y + 250f, 0.3f));
			wordFormedTween.Insert(WORD_FORMED_MOVE_DELAY + (x * 0.3f / count), tile.transform.DOMoveX(target.position.x, 0.3f).SetEase(Ease.OutQuad).OnComplete(()=>tile.TilePartile.SetActive(true)));
			wordFormedTween.Insert(WORD_FORMED_MOVE_DELAY + (x * 0.3f / count), tile.transform.DOMoveY(target.position.y, 0.3f).SetEase(Ease.InQuad));

			// Join starts the bounce scale at the same time as the drop tween inserted just before
			// it.
			wordFormedTween.Join(tile.transform.DOScale(WORD_FORMED_SCALE, 0.5f).SetEase(Ease.OutBounce));

			wordFormedTween.InsertCallback(0f + WORD_FORMED_FADE_SHINE_DELAY_1 * count + (x + 1) * (0.4f / count), tile.ShowAndFadeShine);

			wordFormedTween.Insert(0f + WORD_FORMED_CIRCULAR_FOCUS_DELAY_2 * count + x * (0.25f / count), tile.CircularFocus.transform.DOScale(WORD_FORMED_CIRCULAR_SCALE, 0.3f));
			// The focus ring fades out from 0.3·n s plus a stagger of 0.25/n, so tile 0 of 4
			// starts at 1.2 s. On completion the ring is reset to alpha 0.6 and zero scale and the
			// particle is turned off, ready for the next use.
			wordFormedTween.Insert(0f + 0.3f * count + x * (0.25f / count), tile.CircularFocus.DOFade(0, 0.3f).OnComplete(()=> 
            {
				tile.CircularFocus.DOFade(0.6f, 0f);
				tile.CircularFocus.transform.DOScale(Vector3.zero, 0f);
				tile.TilePartile.SetActive(false);
			}));
		}

		// Extra pause after the score slot rotation for the bingo banner: 2.3 s when this word
		// fills its row while bingo is still possible, and 0.5 s when bingo is no longer possible
		// and the hide animation applies. Otherwise there is no pause.
		float scoreSlotScaleStartDelay = 0f;

		if (associatedGame.IsBingoPossible())
		{
			if (CanPlayBingoBingoShowAnim(rowIndex) == true)
			{
				scoreSlotScaleStartDelay = 2.3f;
			}
		}
		else
		{
			if (CanPlayBingoBingoHideAnim(rowIndex) == true)
			{
				scoreSlotScaleStartDelay = 0.5f;
			}
		}

		rows[rowIndex].ScoreSlot.RotateScoreButtonAnimation(wordFormedTween, scoreSlotScore).AppendInterval(scoreSlotScaleStartDelay);

		CheckAndPlayBingoAnimation(rowIndex);

		// Fires on completion or kill: clears the animation lock, turns off the drag-area
		// particles, then runs the caller's continuation.
		wordFormedTween.OnKill(() =>
		{
			wordFormedAnimationInProgress = false;
			for (int x = 0; x < inactiveUiTiles.Count; x++)
			{
				inactiveUiTiles[x].TileDragAreaParticle.SetActive(false);
			}

			onKill?.Invoke();


		});
		
	}

	/// <summary>
	/// Replays the opponent's last word on their grid with temporary tiles that start at the
	/// opponent's profile image. An empty word calls the callback at once without animating.
	/// Otherwise the time shown is stored on the game, and the temporary tiles are destroyed when
	/// the sequence is killed.
	/// </summary>
	public override void PlayOpponentWordFormedAnimation(UnityAction callback, KeyValuePair<int, string> lastWordPlayed)
	{

		if (String.IsNullOrEmpty(lastWordPlayed.Value))
        {
			callback?.Invoke();
			return;
        }
		wordFormedAnimationInProgress = true;
		this.associatedGame.SetLastShownTimeStamp(MultiPlayerGame.TimeStamps.LastOpponentWordFormedAnimationShownTs, PSUtil.GetCurrentServerTimestamp());
		SoundController.instance.PlayWordSubmitSound();
		GridRow[] rows = oppGridRows;

		int row = lastWordPlayed.Key;
		string word = lastWordPlayed.Value;
		// The opponent's round comes straight from the mapping with no offset, and the letter
		// score map is built for that round, so the temporary tiles show that round's scores.
		int roundNumber = this.associatedGame.OpponentPlayer.rowToRoundMapping[row];
		Sequence wordFormedTween = DOTween.Sequence();

		_animationUiTiles.Clear();
		word = word.ToUpper();
		for (int iLoop = 0; iLoop < word.Length; iLoop++)
		{
			GameObject UITilePrefabRef = GameObject.Instantiate(this.opponentAnimUITilePrefab, this.transform);

			_animationUiTiles.Add(UITilePrefabRef);

			UITile uiTile = UITilePrefabRef.GetComponent<UITile>();


			this.AssociatedGame.LBag.MakeLetterScoreMap(roundNumber, true);


			uiTile.Init(null, word[iLoop].ToString(), null, this.associatedGame.LBag.LetterScoreMap[word[iLoop].ToString()]);

			uiTile.transform.position = this.opponentProfileImage.position;


			Transform to = rows[row].BoardSlots[iLoop].transform;

			// Each letter flies straight to board slot iLoop over 0.25 s, staggered by
			// 0.25/length; a 5-letter word spaces its tiles 0.05 s apart.
			wordFormedTween.Insert(iLoop * (0.25f / word.Length), uiTile.transform.DOMove(to.position, 0.25f).OnComplete(()=>
			{
				uiTile.TilePartile.SetActive(true);
			}));


			wordFormedTween.Join(uiTile.transform.DOScale(WORD_FORMED_SCALE, 0.5f).SetEase(Ease.OutBounce));

			wordFormedTween.InsertCallback(WORD_FORMED_FADE_SHINE_DELAY_1*word.Length + (iLoop * (0.4f / word.Length)), uiTile.ShowAndFadeShine);

			wordFormedTween.Insert(WORD_FORMED_CIRCULAR_FOCUS_DELAY_2*word.Length + (iLoop * (0.25f / word.Length)), uiTile.CircularFocus.transform.DOScale(WORD_FORMED_CIRCULAR_SCALE, 0.3f));
			wordFormedTween.Insert(0.3f*word.Length + (iLoop * (0.25f / word.Length)), uiTile.CircularFocus.DOFade(0, 0.3f).OnComplete(() =>
			{
				uiTile.CircularFocus.DOFade(0.6f, 0f);
				uiTile.CircularFocus.transform.DOScale(Vector3.zero, 0f);
				uiTile.TilePartile.SetActive(false);
			}));

		}

		int rowIndexPlayed = lastWordPlayed.Key;
		rows[row].ScoreSlot.RotateScoreButtonAnimation(wordFormedTween, this.associatedGame.OpponentPlayer.playerScores[rowIndexPlayed], false);

		wordFormedTween.OnKill(() =>
		{
			wordFormedAnimationInProgress = false;
			DestroyAnimationUiTiles();
			callback?.Invoke();
		});

	}

	/// <summary>
	/// Pulses every row of one grid in turn and, for the opponent, flies a score label to the top
	/// HUD. Three callbacks are inserted per row, and each increments its own captured counter when
	/// it fires, so the callbacks act on rows in firing order rather than by loop index. If
	/// building the sequence throws, the error is logged and this method does not invoke the
	/// callback.
	/// </summary>
	public override void PlayBingoAnimation(UnityAction callback, bool isOpponent = false)
	{
		GridRow[] rows = isOpponent ? oppGridRows : userGridRows;
		try
		{
			Canvas canvas = null;
			CanvasGroup canvasGrp = null;
			Sequence wordFormedTween = DOTween.Sequence();

			int scaleUpRow = 0, scaleDownRow = 0, shineEffectRow = 0;
			float scaleUpTime = BOARD_TILE_SCALE_UP_TIME, scaleDownTime = BOARD_TILE_SCALE_DOWN_TIME, shineTime = BOARD_TILE_SHINE_TIME;
			SoundController.instance.PlayTilesGlowingSound();
			for (int x = 0; x < rows.Length; x++)
			{
				// scaleUpRow, scaleDownRow and shineEffectRow are captured variables shared by all
				// callbacks of their kind. Row k scales up at 0.05·k and scales down at 0.2 +
				// 0.05·k, so its clone exists before ScaleDownGridBoardTiles reads
				// bingoAnimGameObjects[k].
				wordFormedTween.InsertCallback(scaleUpTime, () => ScaleUpGridBoardTiles(rows[scaleUpRow++]));
				scaleUpTime += TIME_GAP_BETWEEN_CONSECUTIVE_ANIMATION;

				wordFormedTween.InsertCallback(scaleDownTime, () => ScaleDownGridBoardTiles(rows, scaleDownRow++));
				scaleDownTime += TIME_GAP_BETWEEN_CONSECUTIVE_ANIMATION;

				wordFormedTween.InsertCallback(shineTime, () => PlayShineEffect(rows[shineEffectRow++]));
				shineTime += TIME_GAP_BETWEEN_CONSECUTIVE_ANIMATION;
			}

			if (isOpponent == true)
			{
				// The added Canvas gets sorting override and order 2 so the moving score draws on
				// top; it and the CanvasGroup added below are destroyed in OnKill.
				canvas = movedScore.gameObject.AddComponent<Canvas>();

				wordFormedTween.InsertCallback(MOVED_SCORE_SCALE_START_TIME, () => {
					InGameNotifPanel.RaiseOnCloseInGameNotifImmediate();
					GameboardTopHUD.RaiseOnHighlightProfileHeader(true);
					movedScore.gameObject.SetActive(true);
					// set canvas onTop

					canvas.overrideSorting = true;
					canvas.sortingOrder = 2;


				});

				// Falls back to the label's own position when the top HUD or its opponent score
				// transform is missing, so the move tween then stays in place.
				Vector3 opponentScoreEndPos = movedScore.position;
				if (GameboardTopHUD.Instance != null)
				{
					if (GameboardTopHUD.Instance.OpponentScoreTransform != null)
					{
						opponentScoreEndPos = GameboardTopHUD.Instance.OpponentScoreTransform.position;
					}	
				}

				
				wordFormedTween.Insert(MOVED_SCORE_SCALE_START_TIME, movedScore.DOScale(MOVED_SCORE_MOVE_UP_SCALE, MOVED_SCORE_SCALE_DURATION).SetEase(Ease.InOutCubic));

				wordFormedTween.Insert(MOVED_SCORE_MOVE_START_TIME, movedScore.DOMove(opponentScoreEndPos, MOVED_SCORE_MOVE_DURATION).SetEase(Ease.OutQuad).OnStart(()=>SoundController.instance.PlayScoreAddSound()));
				
				wordFormedTween.Insert(MOVED_SCORE_SETTLE_START_TIME, movedScore.DOScale(Vector3.one, MOVED_SCORE_MOVE_DURATION));
				wordFormedTween.Insert(MOVED_SCORE_HIDE_START_TIME, movedScore.DOScale(MOVED_SCORE_FADE_SCALE, MOVED_SCORE_HIDE_DURATION));



				canvasGrp = movedScore.gameObject.AddComponent<CanvasGroup>();

				// Join aligns the fade with the scale tween inserted just before it, so the label
				// fades over 0.3 s from 1.3 s.
				wordFormedTween.Join(canvasGrp.DOFade(0, MOVED_SCORE_HIDE_DURATION));

				wordFormedTween.InsertCallback(MOVED_SCORE_HIDE_START_TIME, ()=>
				{
					// The HUD score update is raised, with the value 100, only while the state
					// machine has a current game.
					if(StateMachine.StateMachineManager.Instance != null && StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null)
                    {
						GameboardTopHUD.RaiseOnUpdateScoreWithAnimation(false, 100);
					}
					
				});

			}

			// Adds 0.9 s after the last inserted step, and the clones are destroyed on kill. With
			// five rows, the last scale-down starts at 0.4 s, its 0.15 s tween ends at 0.55 s and
			// the sequence ends at 1.3 s.
			wordFormedTween.AppendInterval(0.9f);

			// On kill, the opponent-only label changes are undone first; then every scale clone is
			// destroyed and the callback runs.
			wordFormedTween.OnKill(() =>
			{
				if (isOpponent == true)
				{
					GameboardTopHUD.RaiseOnRemoveHighlightFromProfileHeader(true);
					ResetMovedScoreRectTransform();
					Destroy(canvasGrp);
					Destroy(canvas);

				}
				DestroyPanelForBingoAnimation();
				callback?.Invoke();
			});
		}
		catch (Exception ex)
		{
			PSGameUtil.LogException("GameboardScreen", "PlayOpponentBingoAnimation", "Exception in PlayOpponentBingoAnimation", ex);
		}

	}

	/// <summary>
	/// Clones the scale template, re-parents the row's board tiles under it and grows it to 1.04
	/// over 0.15 s, so the whole row scales about the clone. The clone is appended to
	/// bingoAnimGameObjects, whose order follows the firing order of the scale-up callbacks.
	/// </summary>
	private void ScaleUpGridBoardTiles(GridRow row)
	{
		try
		{
			bingoAnimGameObjects.Add(GameObject.Instantiate(boardTileScaleParent, this.transform));

			for (int iLoop = 0; iLoop < row.GridBoardTile.Count; iLoop++)
			{
				row.GridBoardTile[iLoop].transform.SetParent(bingoAnimGameObjects.Last().transform);
			}

			bingoAnimGameObjects.Last().transform.DOScale(BOARD_TILE_SCALE_UP_VALUE, BOARD_TILE_SCALE_DURATION);

		}
		catch (System.Exception ex)
		{
			PSGameUtil.LogException("GameboardScreen", "ScaleUpGridBoardTiles", "Exception in Scaling up GridBoardTiles", ex);
		}

	}

	/// <summary>
	/// Shrinks the clone of row rowNo back to scale 1. When that tween ends or is killed, tile i
	/// goes back under the ParentForUITile of board slot i, pairing tiles and slots by index.
	/// </summary>
	private void ScaleDownGridBoardTiles(GridRow[] rows, int rowNo)
	{
		try
		{
			bingoAnimGameObjects[rowNo].transform.DOScale(BOARD_TILE_SCALE_DOWN_VALUE, BOARD_TILE_SCALE_DURATION).OnKill(() =>
			{

				for (int iLoop = 0; iLoop < rows[rowNo].GridBoardTile.Count; iLoop++)
				{
					rows[rowNo].GridBoardTile[iLoop].transform.SetParent(rows[rowNo].BoardSlots[iLoop].ParentForUITile.transform);
				}
			});
		}
		catch (System.Exception ex)
		{

			PSGameUtil.LogException("GameboardScreen", "ScaleDownGridBoardTiles", "Exception in Scaling Down GridBoardTiles", ex);
		}

	}

	/// <summary>
	/// For each board tile of the row, enables its UIShiny effect, sets its look, sweeps
	/// effectFactor from 0 to 1 over one second and disables the effect on completion.
	/// </summary>
	private void PlayShineEffect(GridRow row)
	{
		try
		{
			for (int iLoop = 0; iLoop < row.GridBoardTile.Count; iLoop++)
			{
				UIShiny shiny = row.GridBoardTile[iLoop].GetComponent<Coffee.UIExtensions.UIShiny>();

				shiny.enabled = true;
				shiny.effectFactor = SHINE_EFFECT_FACTOR_START_VALUE;
				shiny.width = SHINE_WIDTH;
				shiny.rotation = SHINE_ROTATION;
				shiny.softness = SHINE_SOFTNESS;
				shiny.brightness = SHINE_BRIGHTNESS;
				shiny.gloss = SHINE_GLOSS;
				DOTween.To(x => shiny.effectFactor = x, SHINE_EFFECT_FACTOR_START_VALUE, SHINE_EFFECT_FACTOR_END_VALUE, SHINE_DURATION).OnComplete(() => shiny.enabled = false);
			}
		}
		catch (System.Exception ex)
		{

			PSGameUtil.LogException("GameboardScreen", "PlayShineEffect", "Exception in playing Shine effect on GridBoardTiles", ex);
		}

	}

	/// <summary>
	/// Hides the score label and restores the resting position and scale copied from movedScorePos,
	/// ready for the next opponent bingo.
	/// </summary>
	private void ResetMovedScoreRectTransform()
	{
		movedScore.gameObject.SetActive(false);
		movedScore.position = movedScorePos.position;
		movedScore.localScale = movedScorePos.localScale;

	}

	void DestroyPanelForBingoAnimation()
	{

		for (int iLoop = 0; iLoop < bingoAnimGameObjects.Count; iLoop++)
		{
			Destroy(bingoAnimGameObjects[iLoop]);
		}
		bingoAnimGameObjects.Clear();
	}


	/// <summary>
	/// Destroys the temporary opponent tiles; the list itself is cleared when the next opponent
	/// tween starts.
	/// </summary>
	void DestroyAnimationUiTiles()
	{
		for (int iLoop = 0; iLoop < _animationUiTiles.Count; iLoop++)
		{
			Destroy(this._animationUiTiles[iLoop]);
		}
	}

	/// <summary>
	/// Hides the whole rack (tiles, slots and tile rack slots) together with every contextual
	/// prompt, the hand and the swap toaster. It runs on the opponent's turn, after a word is
	/// committed and before the screen hides.
	/// </summary>
	protected override void HideTilesAndSlots()
	{
        HideUITiles();
        HideUISlots();
		HideTileRackSlots();
		CheckAndHideContextualPrompt();
		CheckAndHideHandAnimationFromTile();
        CheckAndHideContextualSwapToaster();
    }

	private void HideUITiles()
	{
		for (int i = 0; i < _uiTiles.Length; i++)
		{
			_uiTiles[i].Hide();
		}
	}

	private void HideUISlots()
	{
		for (int i = 0; i < _uiSlots.Length; i++)
		{
			_uiSlots[i].Hide();
		}
	}

	private void HideTileRackSlots()
	{
		for (int i = 0; i < _tileRackSlots.Length; i++)
		{
			_tileRackSlots[i].Hide();
		}
	}

	/// <summary>
	/// Calls DoScroll directly rather than raising onGameboardScrolled, so the prompt and tracking
	/// handlers do not run; the info button is shown only when the target is the player side.
	/// </summary>
	public override void ScrollTo(BaseGameboardScreen.GAME_BOARD_SECTION section = BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE,Action callback = null)
    {
        bool showInfoButton = (section == BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE);
		ToggleInfoButton(showInfoButton);
        DoScroll(showInfoButton,callback);
	}


	


	/// <summary>
	/// Syncs the chosen move into the game and returns unused rack letters to the bag; the returned
	/// duration is 0 on every path. For the player, a RoundsPerMove of 1 or more means the move was
	/// already played out, so it returns at once. Nothing happens if either side resigned, the move
	/// is null, or the opponent skipped.
	/// </summary>
	public override int PlayOutLastWord(MultiPlayerGame.LastPlayedMove playMove,  MultiPlayerGame.PlayerType type = MultiPlayerGame.PlayerType.OPPONENT)
	{
		int animationShowDuration = 0;

		//Check if animation has already happened
		if (type == MultiPlayerGame.PlayerType.PLAYER && (!(this.associatedGame.CurrentPlayer.LastPlayedMove.RoundsPerMove < 1)) )
		{
			return animationShowDuration;
		}

		if ((this.associatedGame.CurrentPlayer.LastPlayedMove.ResignGame == false && this.associatedGame.OpponentPlayer.LastPlayedMove.ResignGame == false && playMove != null) && !(type == MultiPlayerGame.PlayerType.OPPONENT && playMove.SkipTurn == true))
		{

			if (type == MultiPlayerGame.PlayerType.PLAYER)
			{
				// A JSON round trip builds a separate copy of the current player as
				// CurrentPlayerBackUp before the move is synced from the static word and row.
				var serializedPlayer = JsonConvert.SerializeObject(this.associatedGame.CurrentPlayer);
				this.associatedGame.CurrentPlayerBackUp = JsonConvert.DeserializeObject<MultiPlayerGame.PlayerMetaData>(serializedPlayer);
				this.associatedGame.SyncLastPlayedMove(type, MultiPlayerGame.MoveType.PLAY, wordSelected, rowSelected);
                _canShowSwapToaster = false;

            }

            if (playMove != null)
			{
				// Keeps the rack as PrevRack before CheckAndAssignRack clears it.
				this.associatedGame.CurrentPlayer.PrevRack = this.associatedGame.CurrentPlayer.Rack;
			}

			// Rack letters are returned for the player, and for the opponent only in bot games;
			// the rack of a human opponent is left alone here.
			if (type == MultiPlayerGame.PlayerType.PLAYER)
			{
				CheckAndAssignRack(MultiPlayerGame.PlayerType.PLAYER);
			}

			else if (this.associatedGame != null && this.associatedGame.Bot && type == MultiPlayerGame.PlayerType.OPPONENT)
			{
				CheckAndAssignRack(MultiPlayerGame.PlayerType.OPPONENT);
			}

            FreeSwapEvent freeSwapEvent = (FreeSwapEvent)EventsManager.Instance.GetActiveEvent("FreeSwapEvent");
            IsFreeSwapEnabled = freeSwapEvent != null && freeSwapEvent.IsFreeSwapAllowed();
        }

		return animationShowDuration;

	}

    /// <summary>
    /// Player rounds are raised by one below the maximum, so callers pass a round one lower;
    /// opponent rounds are used as given. A negative row index does nothing.
    /// </summary>
    public override void PlayWordOnGrid(string wordPlayed,int rowIndex,string score,int roundNo,bool isOpponent = false)
    {
        GridRow[] rows = isOpponent ? oppGridRows : userGridRows;

        roundNo = !isOpponent && roundNo < Constants.MAX_GAME_ROUNDS ? roundNo + 1 : roundNo;
        
		if (rowIndex > -1 && rowIndex <= rows.Length)
		{
            rows[rowIndex].PlayWord(wordPlayed, score, _boardTilePrefab, roundNo);
			UpdateGridRowData(wordPlayed, rowIndex, score, roundNo, isOpponent);
		}

	}

	/// <summary>
	/// Moves the letters still on the rack back into the letter bag and saves an empty rack;
	/// nothing happens once the last played round exceeds the maximum. For the player, only tiles
	/// still in rack slots count: with rack ABCDEFG and CAB on the tile rack, the four other
	/// letters are appended. For a bot opponent, the game's remaining characters go to the
	/// opponent's bag.
	/// </summary>
	void CheckAndAssignRack(MultiPlayerGame.PlayerType type = MultiPlayerGame.PlayerType.PLAYER)
	{
		var roundNo = this.associatedGame.GetLastPlayedSet(type).PlayerRoundNo;
		if (roundNo > Constants.MAX_GAME_ROUNDS)
		{
			return;
		}
		string tiles = string.Empty;


		if(type != MultiPlayerGame.PlayerType.OPPONENT)
		{
			for (int i = 0; i < _uiTiles.Length; i++)
			{
				if (_uiTiles[i].UiSlot != null && _uiTiles[i].UiSlot.IsEmpty == false)
				{
					tiles += _uiTiles[i].Ch;
				}
			}
		}
		


		string letters = this.associatedGame.CurrentPlayer.LetterBag;
		if (this.associatedGame.Bot && type == MultiPlayerGame.PlayerType.OPPONENT)
		{
			tiles = this.associatedGame.GetRemainingCharacters();
			letters = this.associatedGame.OpponentPlayer.LetterBag;
		}
		letters = letters + tiles;
		this.associatedGame.SaveLetterBag(letters, type);

		this.associatedGame.SaveRack(String.Empty, type);


	}
	/// <summary>
	/// NONE is ignored; the opponent's turn hides the rack and its prompts, and any other type
	/// rebuilds the rack.
	/// </summary>
	public override void ChangeUI(MultiPlayerGame.PlayerType type)
	{
		if (type == MultiPlayerGame.PlayerType.NONE)
        {
			return;
        }
		if (type == MultiPlayerGame.PlayerType.OPPONENT)
		{
			HideTilesAndSlots();
		}
		else
		{
			InitUISlotsAndRack();
		}
	}

	

	

    /// <summary>
    /// Builds the player grid first, then the opponent grid.
    /// </summary>
    void GenerateGrid()
	{
        InitUserGrid();
        InitOppGrid();
    }

    /// <summary>
    /// Builds each user row from the game's grid layout and the player's saved moves, with the
    /// per-slot multipliers cast from GridData, then replays the saved words onto the grid. An
    /// exception is logged and stops the build at that point.
    /// </summary>
    protected override void InitUserGrid()
    {
        try
        {

            for (int i = 0; i < userGridRows.Length; i++)
            {
                var data = new GridRowData();

                data.rowIndex = i;
                data.noOfBoardSlotsToBeShown = this.associatedGame.GridData[i].Count;
                data.isOpponentRow = false;

                if (this.associatedGame.CurrentPlayer.playerMoves.ContainsKey(data.rowIndex))
                {
                    data.word = this.associatedGame.CurrentPlayer.playerMoves[data.rowIndex];
                    data.score = this.associatedGame.CurrentPlayer.playerScores[data.rowIndex];
                    data.roundNo = this.associatedGame.CurrentPlayer.rowToRoundMapping[data.rowIndex];
                }
                else
                {
                    data.word = string.Empty;
                    data.score = string.Empty;
                    data.roundNo = -1;
                }

                Dictionary<int, int> multiplierModifiedIndices = new Dictionary<int, int>();
                for (int iLoop = 0; iLoop < this.associatedGame.GridData[i].Count; iLoop++)
                {
                    multiplierModifiedIndices[iLoop] = (int)this.associatedGame.GridData[i][iLoop];
                }

                data.scoreMultiplierPosData = multiplierModifiedIndices;

                userGridRows[i].Init(data, false);

            }

            List<int> usedRows = new List<int>(this.associatedGame.CurrentPlayer.playerMoves.Keys.ToList());

            // Words are replayed for as many rounds as the last played round number, or for the
            // maximum once the game is over or that round is reached. The first iterationCount
            // keys of playerMoves are used in dictionary order, and each mapped round is passed
            // minus one.
            int iterationCount = (!this.associatedGame.GameOver &&
                this.associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo != Constants.MAX_GAME_ROUNDS) ?
                           this.associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo : Constants.MAX_GAME_ROUNDS;

            Dictionary<int, int> rowToRoundMapping = this.associatedGame.CurrentPlayer.rowToRoundMapping;
            for (int iLoop = 0; iLoop < iterationCount; iLoop++)
            {
                int rowValue = -1;
                if (usedRows.Count > iLoop)
                {
                    rowValue = usedRows[iLoop];
                }
                if (rowValue > -1)
                {
                    int roundNumber = rowToRoundMapping[rowValue];
                    var wordData = userGridRows[rowValue].GridRowData;
                    PlayWordOnGrid(wordData.word, wordData.rowIndex, wordData.score, roundNumber - 1);
                }

            }

        }
        catch (Exception ex)
        {
            PSGameUtil.LogException("GameboardScreen", "InitUserGrid", "Fix issue with grid data : Exception is ", ex);
        }

    }

    /// <summary>
    /// Builds the opponent rows the same way as InitUserGrid, but can hold back the opponent's
    /// latest word so that PlayOpponentWordFormedAnimation can reveal it later.
    /// </summary>
    void InitOppGrid()
    {
        try
        {
            List<int> usedOppRows = new List<int>(this.associatedGame.OpponentPlayer.playerMoves.Keys.ToList());
            int iterationCount;
			// Once the game has finished (completed, won or lost, and either over or at the last
			// round), every round is shown unless all three hold: the result screen is unviewed,
			// the status is not Completed and an opponent animation is pending. Then the last
			// round is held back. While the game runs, a pending animation also holds back the
			// last round.
			if((this.associatedGame.CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.CompletedState ||
				this.associatedGame.CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.GameWonState ||
				this.associatedGame.CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.GameLostState) &&
				(this.associatedGame.GameOver || this.associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo == Constants.MAX_GAME_ROUNDS))
            {
				if(this.associatedGame.CurrentPlayer.PlayerResultScreenView == 0 && this.associatedGame.CurrentPlayer.GameStatus != StateMachine.StateMachineManager.GameStates.CompletedState && this.associatedGame.ShouldShowOpponentWordFormedAnimation())
                {
					iterationCount = this.associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo - 1;
				}
                else
                {
					iterationCount = Constants.MAX_GAME_ROUNDS;
				}

				
            }
            else
            {
				if (this.associatedGame.ShouldShowOpponentWordFormedAnimation())
                {
					iterationCount = this.associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo - 1;
				}
                else
                {
					iterationCount = this.associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo;
				}

			}

            for (int i = 0; i < oppGridRows.Length; i++)
            {
                var data = new GridRowData();

                data.rowIndex = i;
                data.noOfBoardSlotsToBeShown = this.associatedGame.GridData[i].Count;
                data.isOpponentRow = true;

                if (this.associatedGame.OpponentPlayer.playerMoves.ContainsKey(data.rowIndex))
                {
                    data.word = this.associatedGame.OpponentPlayer.playerMoves[data.rowIndex];
                    data.score = this.associatedGame.OpponentPlayer.playerScores[data.rowIndex];
                    data.roundNo = this.associatedGame.OpponentPlayer.rowToRoundMapping[data.rowIndex];
                }
                else
                {
                    data.word = string.Empty;
                    data.score = string.Empty;
                    data.roundNo = -1;
                }

                Dictionary<int, int> multiplierModifiedIndices = new Dictionary<int, int>();
                for (int iLoop = 0; iLoop < this.associatedGame.GridData[i].Count; iLoop++)
                {
                    multiplierModifiedIndices[iLoop] = (int)this.associatedGame.GridData[i][iLoop];
                }

                data.scoreMultiplierPosData = multiplierModifiedIndices;

                // Unless every round is shown, rows never played or played in round iterationCount
                // or later are initialised with the flag set; with iterationCount 3, every row
                // from round 3 on gets it.
                if (iterationCount != Constants.MAX_GAME_ROUNDS && (data.roundNo == -1 || data.roundNo >= iterationCount))
                {
                    oppGridRows[i].Init(data, true);
                    continue;
                }

                oppGridRows[i].Init(data, false);

            }
            Dictionary<int, int> rowToRoundMappingOpp = this.associatedGame.OpponentPlayer.rowToRoundMapping;

            // Replays the first iterationCount opponent rows in dictionary order; opponent rounds
            // are passed as stored because PlayWordOnGrid does not shift them.
            for (int iLoop = 0; iLoop < iterationCount; iLoop++)
            {
                int rowValue = -1;
                if (usedOppRows.Count > iLoop)
                {
                    rowValue = usedOppRows[iLoop];
                }
                if (rowValue > -1)
                {
                    int roundNumber = rowToRoundMappingOpp[rowValue];
                    var wordData = oppGridRows[rowValue].GridRowData;
                    PlayWordOnGrid(wordData.word, wordData.rowIndex, wordData.score, roundNumber, true);
                }

            }

        }
        catch (Exception ex)
        {
            PSGameUtil.LogException("GameboardScreen", "InitOppGrid", "Fix issue with grid data", ex);
        }

    }

    /// <summary>
    /// Refreshes the round header on each round change, provided a game is bound.
    /// </summary>
    void OnRoundChanged(params object[] args)
	{
		if(this.associatedGame != null)
		{
			InitRoundInfoHeaderText();
		}
	}

	 /// <summary>
	 /// Swaps every letter still in a rack slot for new ones behind a burn tween. It is refused
	 /// during fly-in or swap tweens, after game over and when it is not the player's turn; an
	 /// empty rack shows swap prompt 3 instead. Once the free allowance is used and no free swap
	 /// applies, the swap costs MaximumCoinsForSwap coins. A short balance opens the mini store, or
	 /// the store, instead.
	 /// </summary>
	 protected override void Swap(bool isW2Swap = false)
	{
		if (tileFlyAnimationSequenceInProgres)
		{
			return;
		}
		if (this.associatedGame.GameOver || !this.associatedGame.IsMyTurn())
		{
			return;
		}

		if (isPlayingSwapAnimation)
		{
			return;
		}

		CheckAndHideContextualPrompt();
		CheckAndHideHandAnimationFromTile();
        CheckAndHideContextualSwapToaster();

        SoundController.instance.PlayTapSound();
		List<BaseUITile> uiTiles = new List<BaseUITile>();

		for (int i = 0; i < _uiSlots.Length; i++)
		{
			if (!_uiSlots[i].IsEmpty)
			{
				uiTiles.Add(_uiSlots[i].UiTile);
			}
		}

		int noOfLettersToSwap = uiTiles.Count;

		if (noOfLettersToSwap == 0)
        {
            GameboardBottomHud.instance.ShowSwapContextualPrompt(3);
            return;
        }
		string track_f = Constants.TrackCounterLabels.COUNTER_TRACK_LABEL_FREE_SWAP;

        FreeSwapEvent freeSwapEvent = (FreeSwapEvent)EventsManager.Instance.GetActiveEvent("FreeSwapEvent");
        // A free swap applies when either the cached flag or the live event allows it.
        bool freeSwap = IsFreeSwapEnabled || (freeSwapEvent != null && freeSwapEvent.IsFreeSwapAllowed());
        if (this.associatedGame.CurrentPlayer.NoofSwapsUsed >= MultiPlayerGame.MaxFreeSwapsAllowed && !freeSwap)
		{
			
			if (Economy.Instance.TotalCoins < MultiPlayerGame.MaximumCoinsForSwap)
			{
				if (MiniStorePopup.CanShowMiniStorePopup())
				{
					PSScreenManager.ShowPopup<MiniStorePopup>(false, "ooc");
				}else
				{
					PSScreenManager.ShowScreen<StoreScreen>(false, "ooc");
				}

				return;
			}
			else{
				// On the paid path, the coins are subtracted, the counter is refreshed, tracking
				// switches to the paid label and the paid swap count rises.
				Economy.instance.SubtractCoins(MultiPlayerGame.MaximumCoinsForSwap, Constants.TrackCounterActions.COUNTER_TRACK_ACTION_SPEND, Constants.TrackCounterLabels.COUNTER_TRACK_LABEL_SWAP);
				CoinsCounter.RaiseOnRefreshEconomy(false);
				track_f = Constants.TrackCounterLabels.COUNTER_TRACK_LABEL_PAID_SWAP;
				this.associatedGame.CurrentPlayer.NoOfPaidSwapsUsed++;
			}
		}

		string lettersToAppendInLetterBag = string.Empty;

        for (int i = 0; i < noOfLettersToSwap; i++)
        {
			lettersToAppendInLetterBag += uiTiles[i].Ch;
		}
       
		// FetchLettersToSwap gets the count and the old letters and must return at least that many
		// new letters; new letter i replaces tile i.
		string lettersToSwap = this.associatedGame.FetchLettersToSwap(noOfLettersToSwap, lettersToAppendInLetterBag);
		
		// Everything after the burn tween runs in its callback, so the saved rack, swap counts,
		// move generation and tracking change only when the tween finishes.
		PlayTilesBurnAnimation(uiTiles,()=> {

			for (int i = 0; i < noOfLettersToSwap; i++)
			{
				var alphabet = lettersToSwap[i].ToString();

				uiTiles[i].ReInitTileChar(alphabet, this.associatedGame.LBag.LetterScoreMap[alphabet].ToString());
			}

			PlayTileFlyInAnimation(uiTiles);

            // The saved rack is rebuilt from every rack slot in order, so each slot must hold a
            // tile at this point.
            StringBuilder newRack = new StringBuilder();

            for (int i = 0; i < _uiSlots.Length; i++)
            {
                newRack.Append(_uiSlots[i].UiTile.Ch);
            }

            this.associatedGame.SaveRack(newRack.ToString(), MultiPlayerGame.PlayerType.PLAYER);

            // NoofSwapsUsed counts paid swaps as well; self moves are then reset and recomputed
            // for the new rack.
            this.associatedGame.CurrentPlayer.NoofSwapsUsed++;
            Game.GameInstance.SetTotalSwapUsed();
            this.associatedGame.ResetSelfMovesForTurn();
            MoveManager.Instance.ComputeMovesForGame(associatedGame, MoveManager.MoveType.PLAYER, 7);

			// Experiments.UnlimitedSwaps above 0 selects the V2 swap button, which also receives
			// the free swap state.
			if (Experiments.UnlimitedSwaps > 0)
			{
				SwapButtonV2.RaiseOnSwapButtonShown(associatedGame, freeSwap);
			}
			else
			{
				SwapButton.RaiseOnSwapButtonShown(associatedGame);
			}

            

            // The tracking label joins the old letters and the new letters with a comma, for
            // example "QXZ,AEI".
            string swapTrackCounterLabel = lettersToAppendInLetterBag + "," + lettersToSwap;

			Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_GAME, associatedGame.GetGameIdForTracking(), Constants.TrackCounterActions.COUNTER_TRACK_ACTION_POWERUP_USE, Constants.PowerupTypes.POWERUP_TYPE_SWAP, track_f, (this.associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo + 1).ToString(),associatedGame.GetOpponentRefIdForTracking());
            Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_GAME, associatedGame.GetGameIdForTracking(), Constants.TrackCounterActions.COUNTER_TRACK_LABEL_SWAP, swapTrackCounterLabel, track_f, (this.associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo + 1).ToString(),associatedGame.GetOpponentRefIdForTracking());
			AdjustEventManager.FireAdjustEvent(AdjustEventManager.SWAP_USED, "swap_used");

			PSGameUtil.RequestSaveContent(this.associatedGame.mpGameDataManager);

			CheckAndShowWordContextualPrompt();
		});
    }

	/// <summary>
	/// Destroys the state machine's main board object and clears the manager's current game and
	/// board references.
	/// </summary>
	public void OpenDebugMenu()
	{
		GameObject.Destroy(StateMachine.StateMachineManager.Instance.MainGameBoard.gameObject);
		StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame = null;
		StateMachine.StateMachineManager.Instance.MainGameBoard = null;
	}
	void ResignGame()
	{
		this.associatedGame.Resign();
		InitMpGameProgressBar();
	}

	/// <summary>
	/// Skipping returns the rack letters to the bag, clears the previews on unused rows and
	/// refreshes the progress bar.
	/// </summary>
	void SkipTurn()
	{
		associatedGame.SkipCurrentTurn();
		Game.GameInstance.SetTotalSkipsUsed();
		CheckAndAssignRack(MultiPlayerGame.PlayerType.PLAYER);
		ResetGrid(this.associatedGame.CurrentPlayer.playerMoves.Keys.ToList());
		InitMpGameProgressBar();
	}

	public void BingoInfoButtonClicked()
    {
        Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_GAME, AssociatedGame.GetGameIdForTracking(), Constants.TrackCounterActions.COUNTER_TRACK_ACTION_BINGO, AssociatedGame.RoundNo.ToString());
        PSScreenManager.ShowPopup<HowToPlayMiniPopup>((int)HelpTabs.BINGO);
        ToggleActivityTracker(true);
    }

    public void InfoButtonClicked()
    {
        Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_GAME, AssociatedGame.GetGameIdForTracking(), Constants.TrackCounterActions.COUNTER_TRACK_ACTION_HOW_TO_PLAY, AssociatedGame.RoundNo.ToString());
        PSScreenManager.ShowPopup<HowToPlayMiniPopup>();
        ToggleActivityTracker(true);
    }
    /// <summary>
    /// Does nothing while the event system is disabled. With a popup open it defers to the base
    /// handler; otherwise it hides the bonus slots prompt, shows the home screen and tracks the
    /// back action.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        if(UIController.instance != null && UIController.instance.IsEventSystemDisabled())
        {
            // Back Button Disabled
            return;
        }

        if (Popups.Count > 0)
        {
            base.HardwareBackButtonPressed(); //close the popups before redirecting to home.
        }
        else
        {
            GameboardBonusSlotsPrompt.RaiseOnHideGameboardBonusSlotsPrompt();
            SoundController.instance.PlayTapSound();
            UIController.instance.ShowHomeScreen();
            Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_GAME, associatedGame.GetGameIdForTracking(), Constants.TrackCounterActions.COUNTER_TRACK_ACTION_BACK, "", "", "", associatedGame.GetOpponentRefIdForTracking());
        }
    }

    public override void ShowThinkingUI(bool showUI = false, string uiText = "")
    {
        RaiseOnThinkinUIToggle(showUI, uiText);
    }

    /// <summary>
    /// Runs before the screen hides. It first runs any pending word-formed callback so a chosen
    /// word is still placed and committed. It then completes running fly-in and burn tweens, kills
    /// action sequences, re-enables the event system and stops coroutines. Last, it hides the rack
    /// and prompts, snaps the board to the player side and drops the state machine reference.
    /// </summary>
    public override void DoBeforeHide()
    {
        if (wordFormedAnimationCallback != null)
        {
            wordFormedAnimationCallback?.Invoke();
        }

        if(tileFlyAnimationSequenceInProgres)
        {
            // Kill(true) completes the tween before killing it, so its end state and completion
            // callbacks apply.
            tileFlyAnimationSequence.Kill(true);
            tileFlyAnimationSequenceInProgres = false;
        }

		if(isPlayingSwapAnimation)
		{
			tileBurnAnimationSequence.Kill(true);
		}

		if (ActionSequenceManager.Instance != null)
		{
			if (associatedGame != null && associatedGame.CurrentPlayer != null && associatedGame.CurrentPlayer.LastPlayedMove != null)
			{
				// RoundsPerMove is reset so that PlayOutLastWord plays out the next move when the
				// screen is shown again.
				associatedGame.CurrentPlayer.LastPlayedMove.RoundsPerMove = 0;
			}
			ActionSequenceManager.Instance.KillAllSequences();
			GameEvents.RaiseOnToggleEventSystem(true);
		}
		StopAllCoroutines();

        ToggleActivityTracker(false);
        HideTilesAndSlots();
        HideLetterRackContextualPrompt();
        try
		{
			_currentPosition = BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE;
			SetGameboardScrollPosition(0);
		}
		catch(Exception e)
        {
			PSGameUtil.LogException("GameboardScreen", "DoBeforeHide", "Exception when resetting the gamebaord to player side :", e);
		}

		this.stateMachineManagerInstance = null;
    }

    /// <summary>
    /// Entry point for playing the rack word on a chosen row, ignored during a scroll or a
    /// word-formed tween. The event system is disabled and the move is synced. The board then
    /// scrolls to the player side, and the scroll callback starts the word tween and hides the
    /// bottom HUD, which the tween's completion shows again. Without exactly one argument the row
    /// stays -1.
    /// </summary>
    private void OnWordSelectedOnGrid(params object[] args)
	{
        if (gameboardScrollInProgress || wordFormedAnimationInProgress)
        {
            return;
        }
        BaseGameboardScreen.isWordPlacedOnRack = false;
		int rowIndex = -1;
        if (args.Length == 1)
        {
            rowIndex = (int)args[0];
        }

        rowSelected = rowIndex;

		GameEvents.RaiseOnToggleEventSystem(false);


		PlayOutLastWord(this.associatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER), MultiPlayerGame.PlayerType.PLAYER);


		ScrollTo(BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE, () => {
			PlayWordWithAnimation(rowIndex);
			GameboardBottomHud.RaiseOnToggleGameboardBottomHud(false);
		});
	}

	/// <summary>
	/// Looks up the score by the last played row in playerScores and sends it with the move for
	/// tracking.
	/// </summary>
	void RegisterMoveTracking()
	{
		var playedMove = this.associatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);
		string score = string.Empty;
		score = this.associatedGame.CurrentPlayer.playerScores[playedMove.LastRowPlayed];
		this.associatedGame.SendMoveTracking(playedMove, score);
	}

	/// <summary>
	/// Two prompts can apply, both needing an empty tile rack and the player's turn. The ghost word
	/// prompt covers bot games that are not solo, while easy racks remain and before turn 7; the
	/// form-a-word prompt applies from turn 7 on. The waiting coroutine starts even when neither
	/// applies; it then only waits and clears its handle.
	/// </summary>
	void CheckAndShowWordContextualPrompt()
    {
		int tileRackSize = TileRack.instance.GetActiveTileRackSlots().Count;

        bool showWordPrompt = this.associatedGame.Bot && this.associatedGame.GetGameType != MultiPlayerGame.GameType.SOLO_BOT &&
               tileRackSize == 0 && D0TileRackData.InitialRacksIndex < Runtime.EasyRackCount && Game.GameInstance.TotalTurnCount < 7 &&
                    this.associatedGame.CurrentPlayer != null && this.associatedGame.CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.PlayerTurnState;

        bool showPlayableWordPrompt = tileRackSize == 0 && Game.GameInstance.TotalTurnCount >= 7
            && this.associatedGame.CurrentPlayer != null && this.associatedGame.CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.PlayerTurnState;
        

		BaseGameboardScreen.forceShowWordContextualPrompt = false;

        CheckAndHideContextualPrompt();
        wordHelpContextualPromptCoroutine = StartCoroutine(WordHelpContextualPrompt(showWordPrompt,showPlayableWordPrompt));
    }

	/// <summary>
	/// Delay before word help, picked from GhostLetterDurationNew by total turn count. Entry 0
	/// applies up to turn 1, entry 1 up to the first interval, entry 2 up to the second and entry 3
	/// after that. With no game instance or fewer than two entries the delay is 2 seconds.
	/// </summary>
	private float GetWordPromptDuration()
    {
		if(Game.GameInstance == null || Runtime.GhostLetterDurationNew.Count < 2)
        {
			return 2f;
        }
		else if(Game.GameInstance.TotalTurnCount <= 1)
        {
			return Runtime.GhostLetterDurationNew[0];
        }
		else if (Game.GameInstance.TotalTurnCount <= Constants.PLAYABLE_WORD_PROMPT_SHOW_TURN_INTERVAL_1)
        {
			return Runtime.GhostLetterDurationNew[1];
        }
		else if (Game.GameInstance.TotalTurnCount <= Constants.PLAYABLE_WORD_PROMPT_SHOW_TURN_INTERVAL_2)
        {
			return Runtime.GhostLetterDurationNew[2];
        }
		else
        {
			return Runtime.GhostLetterDurationNew[3];
        }
    }

	/// <summary>
	/// After the delay, the ghost word case shows the word on the contextual rack if the tile rack
	/// is still empty. In early turns it waits 1.5 s more. It then shows the hand on the word's
	/// first letter, again only if the rack is still empty, since the player may have placed tiles
	/// meanwhile.
	/// </summary>
	private IEnumerator WordHelpContextualPrompt(bool showWordPrompt,bool showFormValidPrompt)
	{
        bool _isTileRackEmpty = true;
		yield return new WaitForSeconds(GetWordPromptDuration());

		if (showWordPrompt)
		{
            _isTileRackEmpty = IsTileRackEmpty();

            if (_isTileRackEmpty)
            {
                ShowWordPrompt(0);
            }

            if (Game.GameInstance.TotalTurnCount <= Constants.PLAYABLE_WORD_PROMPT_SHOW_TURN_INTERVAL_1)
            {
                yield return new WaitForSeconds(1.5f);
            }
            
            _isTileRackEmpty = IsTileRackEmpty();
			
            if (_isTileRackEmpty)
            {
                ShowWordPrompt(1);
            }
			
		}
		else if(showFormValidPrompt)
		{
            ShowLetterRackContextualPrompt(GameboardLetterRackContextualPrompt.ContextualPromptType.FORM_VALID_WORD,0,0);
		}

		wordHelpContextualPromptCoroutine = null;

    }

	/// <summary>
	/// Step 0 shows the ghost word on the contextual rack, and step 1 starts the hand animation on
	/// the rack tile holding the word's first letter; any other step is logged.
	/// </summary>
	private void ShowWordPrompt(int stepNumber)
    {
		string wordToShow = GetWordToShowForWordPrompt();
        switch (stepNumber)
		{
			case 0:
				if(!string.IsNullOrEmpty(wordToShow))
				{
					if(contextualTileRackArea == null)
					{
						// Created on first use and moved to the last sibling index of its parent
						// so that it draws above the other children.
						contextualTileRackArea = Instantiate(_contextualTileRackPrefab, contextualTileRackParent);
						Transform parent = contextualTileRackArea.transform.parent;

						int childCount = parent.childCount;

						contextualTileRackArea.transform.SetSiblingIndex(childCount-1);
					}
					contextualTileRackArea.ShowWord(wordToShow);

					Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_GRATIFICATION, AssociatedGame.GetGameIdForTracking(), AssociatedGame.RoundNo.ToString(), Constants.TrackCounterActions.COUNTER_TRACK_ACTION_GHOST_TILE, wordToShow, AssociatedGame.CurrentPlayer.Rack, Game.GameInstance.TotalTurnCount.ToString());
				}
				else
				{
					PSGameUtil.LoggerError("GameboardScreen", "ShowWordPrompt", "Incorrect rack, incorrect word to show. Please fix the issue.");
				}

				break;

			case 1:
                if (!string.IsNullOrEmpty(wordToShow))
                {
                    // Tile characters are joined in _uiTiles order, so the index of the first
                    // matching letter is also the tile index: for tiles T, A, C, O and the word
                    // CAT, the hand goes to tile 2. If the first letter is not on the rack, no
                    // hand is shown.
                    string tilesOnRack = string.Empty;
                    foreach (BaseUITile uiTile in _uiTiles)
                    {
						tilesOnRack += uiTile.Ch;
                    }
					int tileIndex = tilesOnRack.IndexOf(wordToShow[0]);
                    if (tileIndex >= 0)
                    {
                        ShowHandAnimationOnTile(tileIndex);
                    }
                }
                break;
			default:
				PSGameUtil.LoggerError("GameboardScreen", "ShowWordPrompt", "Something went wrong : Please fix the issue");
				break;
		}
	}

	/// <summary>
	/// The prompt word is computed from the rack and the used rows only when the player's
	/// WordPrompt is empty, then stored there, so later calls return the same word while that field
	/// stays set.
	/// </summary>
	private string GetWordToShowForWordPrompt()
    {
        if (string.IsNullOrEmpty(this.associatedGame.CurrentPlayer.WordPrompt))
        {
            List<int> usedrowIndices = new List<int>(this.associatedGame.CurrentPlayer.playerMoves.Keys.ToList());
            this.associatedGame.CurrentPlayer.WordPrompt = ClassifiedDictionaryScriptableObject.GetContextualWordPrompt(this.associatedGame.CurrentPlayer.Rack, usedrowIndices);
        }
        return this.associatedGame.CurrentPlayer.WordPrompt;
    }
	/// <summary>
	/// The hand object is created once and reused. Its completion callback clears the animated tile
	/// and the flag and hides the contextual prompt.
	/// </summary>
	protected override void ShowHandAnimationOnTile(int tileIndex, float showPathAfter = -1, Image swipePath = null)
    {
        if (_hand == null)
		{
            _hand = GameObject.Instantiate(_handPrefab, this.transform);
			_hand.transform.SetAsLastSibling();
        }
		currentHandAnimatedTile = _uiTiles[tileIndex];

		currentHandAnimatedTile.ShowHandAnimationOnThisTile(_hand, dragThresholdPointA.position, showPathAfter,swipePath, () => 
		{
			currentHandAnimatedTile = null;
			isPlayingHandAnimation = false;
			CheckAndHideContextualPrompt();
        });

		isPlayingHandAnimation = true;
		

    }

    /// <summary>
    /// Instantiates a new pulsing hand on each call and hands it to the score slot of the given
    /// row.
    /// </summary>
    private void ShowHandPulseAnimationOnScoreSlot(int gridRowIndex)
    {

        GameObject pulsingHand = GameObject.Instantiate(_pulsingHandPrefab, this.transform);
        pulsingHand.transform.SetAsLastSibling();

        userGridRows[gridRowIndex].ScoreSlot.RegisterHandPulseAnimation(pulsingHand);

    }

    /// <summary>
    /// Hides the ghost word if it is showing and stops any pending word-help coroutine.
    /// </summary>
    private void CheckAndHideContextualPrompt()
    {
		if (contextualTileRackArea != null)
		{
			if (contextualTileRackArea.IsShowingWord)
			{
				contextualTileRackArea.Hide();
			}
		}

		if(wordHelpContextualPromptCoroutine != null)
        {
			StopCoroutine(wordHelpContextualPromptCoroutine);
			wordHelpContextualPromptCoroutine = null;
        }

    }
    /// <summary>
    /// Acts only while the hand flag is set, hiding the hand on the tile it was shown on.
    /// </summary>
    private void CheckAndHideHandAnimationFromTile()
    {
        if (isPlayingHandAnimation)
        {
			isPlayingHandAnimation = false;
			

			currentHandAnimatedTile.CheckAndHideHandAnimation(true);
            currentHandAnimatedTile = null;
		}
    }

    /// <summary>
    /// True when no tile rack slot holds a tile; an empty slot array also counts as empty.
    /// </summary>
    private bool IsTileRackEmpty()
    {
        for (int i = 0; i < _tileRackSlots.Length; i++)
        {
            if (!_tileRackSlots[i].IsSlotEmpty())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Reacts only to the gameboard request. On the player's turn at most one popup from the chain
    /// is shown, the first match winning, and the coins jewel dot is reconsidered five seconds
    /// later either way. Off turn, the daily login reward comes before the dictionary FTUE.
    /// </summary>
    private void CheckAndShowPopup(Constants.ShowPrioritisedPopupScreen screen, bool isPlayerTurn)
    {
        if (screen != Constants.ShowPrioritisedPopupScreen.Gameboard)
        {
            return;
        }
        if (isPlayerTurn)
        {
            if(ChatUIController.instance.CanShowChatIntroPopup(this.AssociatedGame))
            {
                ChatUIController.instance.ShowChatIntroPopup();
            }
            else if(ChatUIController.instance.CanShowChatPromptOnTopHud(this.AssociatedGame))
            {
                ChatUIController.instance.ShowChatPromptOnTopHUD();
            }
			else if(FreeSwapEvent.CanShowUnlimitedSwapPopup())
            {
                PSScreenManager.ShowPopup<UnlimitedSwapsPopup>();
            }
            else if (IAPManager.instance != null && IAPManager.instance.CanShowSpecialTieredPackGrabNowPopup())
            {
                PSScreenManager.ShowPopup<SpecialIAPGrabNowPopup>();
            }
            else if (QuestCenterController.instance != null && QuestCenterController.instance.IsAnyDailyQuestRewardClaimable())
            {
                QuestCenterController.instance.ShowDailyQuestPopup(false, "auto_complete");
            }
            else if (QuestCenterController.instance != null && QuestCenterController.instance.CanShowDailyQuestAutoPopup())
            {
                QuestCenterController.instance.ShowDailyQuestPopup(true, "auto_intro");
            }
            else if (UIController.instance.CheckAndShowLeaderboardPopup())
            {
                //nothing to do here
            }
            else if (RefillCoinsPopup.CanShowPopupOnGameboard())
            {
                PSScreenManager.ShowPopup<RefillCoinsPopup>(); //coins recharge popup
            }
            StartCoroutine(ShowCoinsCounterJewelNotif(true,false));

        }
        else if (DailyBonusEvent.CanClaimDailyLoginReward())
        {
            PSScreenManager.ShowPopup<DailyLoginPopup>();
        }
        else if (CanShowDictionaryFTUE())
        {
            PSScreenManager.ShowPopup<DictionaryFtuePopup>();
        }
    }

    /// <summary>
    /// Optionally waits 5 s, then sets the coins counter dot; forceHideJewelNotif overrides
    /// CanShowJewelNotif and hides the dot.
    /// </summary>
    private IEnumerator ShowCoinsCounterJewelNotif(bool waitForJewelNotif = false,bool forceHideJewelNotif=false)
{
        if (waitForJewelNotif)
        {
            yield return new WaitForSeconds(5f);
        }

        bool showJewelNotif = coinsCounterObj.CanShowJewelNotif();

        if (forceHideJewelNotif)
        {
            showJewelNotif = false;
        }

        coinsCounterObj.SetJewelNotifState(JewelNotifType.Dot, showJewelNotif);
    }

    /// <summary>
    /// Ignored unless the gameboard is the topmost tweened screen. A shown popup hides the prompts,
    /// the hand and the bottom HUD. A closed popup shows the HUD again and rechecks the word prompt
    /// only when no action sequence is playing.
    /// </summary>
    private void OnPopupShown(bool isShown)
    {
            if (!(PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen))
            {
                return;
            }

            if (isShown)
            {
                CheckAndHideContextualPrompt();
                CheckAndHideHandAnimationFromTile();
                HideLetterRackContextualPrompt();
                GameboardBottomHud.RaiseOnToggleGameboardBottomHud(false);
            }
            else
            {
                if(!ActionSequenceManager.Instance.IsAnySequenceInPlay())
                {
                    CheckAndShowWordContextualPrompt();
                }
            GameboardBottomHud.RaiseOnToggleGameboardBottomHud(true);
            }

    }

    /// <summary>
    /// The bingo bar is set up with the player's move count when the game is over and was a bingo
    /// game, or when bingo is still possible on the player's turn; otherwise it is hidden.
    /// </summary>
    private void CheckAndShowBingoProgressBar()
	{
        bool isBingoPossible = this.associatedGame.IsBingoPossible();

		if ((this.associatedGame.GameOver && this.associatedGame.isBingoGame(this.associatedGame.CurrentPlayer)) || (isBingoPossible && this.associatedGame.IsMyTurn()))
        {
            _bingoUIComponent.Init(this.associatedGame.CurrentPlayer.playerMoves.Count);
        }
		else
        {
			_bingoUIComponent.ToggleBingoProgressBar(false);
		}

    }

	public override void CheckAndPlayBingoAnimation(int lastRowPlayed)
	{

        if (CanPlayBingoBingoShowAnim(lastRowPlayed))
        {
			int currentPlayerMovesCount = this.associatedGame.CurrentPlayer.playerMoves.Count;
            Vector2 bingoHolderTransformPos = dragThresholdPointA.transform.position;
            _bingoUIComponent.PlayBingoAnimation(lastRowPlayed, bingoHolderTransformPos, currentPlayerMovesCount, userGridRows[lastRowPlayed]);
        }
        else if (CanPlayBingoBingoHideAnim(lastRowPlayed))
        {
            _bingoUIComponent.PlayBingoHideAnimation();
        }
    }

    /// <summary>
    /// True only for a played word, not a skip or a resign, while bingo is still possible, on the
    /// row last played, and when the word fills every slot of that row. A 5-letter word in a 5-slot
    /// row qualifies, and a 4-letter word there does not.
    /// </summary>
    private bool CanPlayBingoBingoShowAnim(int lastRowPlayed)
    {
		var lastPlayedMove = associatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);

        if (lastPlayedMove.LastMoveType == MultiPlayerGame.MoveType.SKIP || lastPlayedMove.LastMoveType == MultiPlayerGame.MoveType.RESIGN)
        {
            return false;
        }
		string wordPlayed = lastPlayedMove.LastWordPlayed;
		int rowPlayed = lastPlayedMove.LastRowPlayed;

        if ((!this.associatedGame.IsBingoPossible() || (lastRowPlayed != rowPlayed)))
        {
            return false;
        }

        int slotIndexUsed = userGridRows[rowPlayed].GridRowData.noOfBoardSlotsToBeShown;

        if (wordPlayed.Length == slotIndexUsed)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True for skips and resigns, and for words shorter than the row's slot count. False when the
    /// word fills the row, or when the row passed in differs from the last played row, which is
    /// logged.
    /// </summary>
    private bool CanPlayBingoBingoHideAnim(int lastRowPlayed)
    {
        var lastPlayedMove = associatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);
        string wordPlayed = lastPlayedMove.LastWordPlayed;
        int rowPlayed = lastPlayedMove.LastRowPlayed;

        if (lastPlayedMove.LastMoveType == MultiPlayerGame.MoveType.SKIP || lastPlayedMove.LastMoveType == MultiPlayerGame.MoveType.RESIGN)
        {
            return true;
        }

        if (lastRowPlayed != rowPlayed)
        {
            PSGameUtil.LoggerError("GameboardScreen", "CanPlayBingoBingoHideAnim", "Something went wrong : Please fix the issue in Word Formed animation");
            return false;
        }

        int slotIndexUsed = userGridRows[rowPlayed].GridRowData.noOfBoardSlotsToBeShown;

        if (wordPlayed.Length == slotIndexUsed)
        {
            return false;
        }
        return true;
    }

	private void InitMpGameProgressBar()
    {
		_mpGameProgressBar.Init(this.associatedGame);
    }

	/// <summary>
	/// Handles move generation only for the bound game, compared by reference. With at least one
	/// move it records the first, last and middle words as highest, lowest and average (with 9
	/// moves the middle is index 4), then releases the swap toaster wait.
	/// </summary>
	void OnMovesGeneratedForSelf(MultiPlayerGame multiPlayerGame)
	{
        if (this.associatedGame != null && (object) this.associatedGame == (object) multiPlayerGame)
        {
            if (this.associatedGame.DebugMultiPlayerGameInfo != null && this.associatedGame.PossibleMovesForSelf != null)
            {
                if (this.associatedGame.PossibleMovesForSelf.Count == 0)
                    return;

                this.associatedGame.DebugMultiPlayerGameInfo.HighestScoreWord = this.associatedGame.PossibleMovesForSelf[0].WordSelected;
                this.associatedGame.DebugMultiPlayerGameInfo.LowestScoreWord = this.associatedGame.PossibleMovesForSelf[this.associatedGame.PossibleMovesForSelf.Count - 1].WordSelected;
                this.associatedGame.DebugMultiPlayerGameInfo.AverageScoreWord =
                    this.associatedGame.PossibleMovesForSelf[this.associatedGame.PossibleMovesForSelf.Count / 2].WordSelected;
				_canShowSwapToaster = true;
            }		    
		}	
	}

	/// <summary>
	/// Starts the toaster coroutine only once the easy racks are used up, no coroutine is pending,
	/// the IAP optimisation experiment is on and the player can afford a paid swap. The gate is
	/// primed from whether player moves already exist.
	/// </summary>
	private void CheckAndShowContextualSwapToaster()
    {
        if (D0TileRackData.InitialRacksIndex < Runtime.EasyRackCount || _contextualSwapToasterCoroutine != null || Experiments.IAPOptimisations == 0)
        {
			return;
        }

        if (Economy.Instance.TotalCoins < MultiPlayerGame.MaximumCoinsForSwap)
        {
            return;
        }

        _canShowSwapToaster = this.associatedGame.AreMovesGenerated(MoveManager.MoveType.PLAYER);
        _contextualSwapToasterCoroutine = StartCoroutine(ContextualSwapToastersCoroutine());
    }

    private void CheckAndHideContextualSwapToaster()
    {
		if(_isContextualSwapToasterCoroutineRunning && _contextualSwapToasterCoroutine != null)
        {
			StopCoroutine(_contextualSwapToasterCoroutine);
			_contextualSwapToasterCoroutine = null;
			_isContextualSwapToasterCoroutineRunning = false;
		}
		GameboardBottomHud.instance.HideSwapContextualPrompt();
	}

	/// <summary>
	/// Waits frame by frame until moves are available, then needs at least three toaster counters.
	/// Each type is shown at most twice, as counted in TotalSwapToastersOfTypeShown, and the first
	/// that qualifies ends the coroutine. Type 0 comes after 3 s when the rack has no vowels, and
	/// type 1 after 2 s more when the longest playable word is under 5 letters and any of rows 2, 3
	/// or 4 is free. Type 2 comes after a further 5 s.
	/// </summary>
	private IEnumerator ContextualSwapToastersCoroutine()
    {
        _isContextualSwapToasterCoroutineRunning = true;
        while (_canShowSwapToaster == false)
        {
            yield return null;
        }

        if (this.associatedGame.TotalSwapToastersOfTypeShown != null && this.associatedGame.TotalSwapToastersOfTypeShown.Count < 3)
        {
			yield break;
        }


		yield return new WaitForSeconds(3f);

		int toasterIndex = 0;

		if (Util.HasVowels(this.associatedGame.CurrentPlayer.Rack) == false && this.associatedGame.TotalSwapToastersOfTypeShown[toasterIndex] < 2)
		{
			GameboardBottomHud.instance.ShowSwapContextualPrompt(toasterIndex);
			this.associatedGame.TotalSwapToastersOfTypeShown[toasterIndex]++;
			_contextualSwapToasterCoroutine = null;
			_isContextualSwapToasterCoroutineRunning = false;
			yield break;
		}

		yield return new WaitForSeconds(2f);
		toasterIndex = 1;

		List<int> usedRows = new List<int>(this.associatedGame.CurrentPlayer.playerMoves.Keys.ToList());

		if (this.associatedGame.LargestPossibleWordLengthForSelf < 5 && (!usedRows.Contains(2) || !usedRows.Contains(3) || !usedRows.Contains(4)) && this.associatedGame.TotalSwapToastersOfTypeShown[toasterIndex] < 2)
		{
			GameboardBottomHud.instance.ShowSwapContextualPrompt(toasterIndex);
			this.associatedGame.TotalSwapToastersOfTypeShown[toasterIndex]++;
			_contextualSwapToasterCoroutine = null;
			_isContextualSwapToasterCoroutineRunning = false;
			yield break;
		}

		yield return new WaitForSeconds(5f);
		toasterIndex = 2;

		if (this.associatedGame.TotalSwapToastersOfTypeShown[toasterIndex] < 2)
		{
			GameboardBottomHud.instance.ShowSwapContextualPrompt(toasterIndex);
			this.associatedGame.TotalSwapToastersOfTypeShown[toasterIndex]++;
			_contextualSwapToasterCoroutine = null;
			_isContextualSwapToasterCoroutineRunning = false;
		}

	}

	/// <summary>
	/// Adds a solo series view event for solo bot games only.
	/// </summary>
	private void CheckAndSendSoloSeriesGameViewTracking()
    {
        if (this.associatedGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
			Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_GAME, associatedGame.GetGameIdForTracking(), Constants.TrackCounterActions.COUNTER_TRACK_ACTION_VIEW, Constants.TrackCounterLabels.COUNTER_TRACK_LABEL_SOLO_SERIES, "", Constants.TrackCounterValues.COUNTER_TRACK_VALUE_SOLO, associatedGame.GetOpponentRefIdForTracking());
		}
    }

    /// <summary>
    /// Highlights the row of the player's last played word for the dictionary FTUE.
    /// </summary>
    private void HighlightGridRowForDictionaryFtue()
    {
        var lastPlayedMove = associatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);
		int rowPlayed = lastPlayedMove.LastRowPlayed;

		GridRow gridRow = userGridRows[rowPlayed];
		gridRow.ShowDictionaryFtue();
    }

    /// <summary>
    /// Empty words are ignored; otherwise it plays the tap sound, tracks the tap and opens the
    /// dictionary popup for the word and side.
    /// </summary>
    private void ShowDictionaryPopup(string word,bool isOpponent)
    {
        if (string.IsNullOrEmpty(word))
        {
			return;
        }
        
		SoundController.instance.PlayDictionaryTapSound();
		Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_GAME, associatedGame.GetGameIdForTracking(), Constants.TrackCounterActions.COUNTER_TRACK_ACTION_WORD_TAP, word,"","","");
		PSScreenManager.ShowPopup<DictionaryPopup>(word, isOpponent);
	}

	/// <summary>
	/// On first use it creates the prompt under the board transform, sets the scroll rect's
	/// anchored position to (0, -25) and places the prompt at the reference transform. MAX_LENGTH
	/// fills the {length} placeholder with the longest free row and tracks the word length.
	/// FORM_VALID_WORD is tracked only when the runtime tracking flag is set.
	/// </summary>
	private void ShowLetterRackContextualPrompt(GameboardLetterRackContextualPrompt.ContextualPromptType type,int maxLength,int wordLength)
    {
        if (_gameboardLetterRackContextualPrompt == null)
        {
            GameObject _gameboardLetterRackContextualPromptObjRef = GameObject.Instantiate(GameboardLetterRackContextualPromptPrefabGetter,gameboardTransform);
            RectTransform _gameboardLetterRackContextualPromptRef = _gameboardLetterRackContextualPromptObjRef.GetComponent<RectTransform>();
			RectTransform _gameboardScrollRectRef = scrollRect.GetComponent<RectTransform>();
			_gameboardScrollRectRef.anchoredPosition = new Vector2(0, GAMEBOARD_LETTER_RACK_CONTEXTUAL_PROMPT_POSITION_OFFSET);
			_gameboardLetterRackContextualPromptRef.transform.position = _letterRackContextualRackTransform.position;

            _gameboardLetterRackContextualPrompt = _gameboardLetterRackContextualPromptObjRef.GetComponent<GameboardLetterRackContextualPrompt>();
        }

		if(type == GameboardLetterRackContextualPrompt.ContextualPromptType.MAX_LENGTH)
        {
            _gameboardLetterRackContextualPrompt.ShowPrompt(Constants.CONTEXTUAL_PROMPT_MAX_WORD_LENGTH.Replace("{length}", maxLength.ToString()), type);
            Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_DIALOG , AssociatedGame.GetGameIdForTracking(), "", Constants.TrackCounterActions.COUNTER_TRACK_ACTION_MAX_LENGTH_PROMPT, AssociatedGame.RoundNo.ToString(), wordLength.ToString());
        }
        else
        {
            _gameboardLetterRackContextualPrompt.ShowPrompt(string.Empty,type);
            if(type == GameboardLetterRackContextualPrompt.ContextualPromptType.FORM_VALID_WORD && Runtime.PlayYourMoveTracking.sendTracking == true)
            {
                Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_DIALOG, associatedGame.GetGameIdForTracking(), "", Constants.TrackCounterActions.COUNTER_TRACK_ACTION_PLAY_PROMPT, associatedGame.RoundNo.ToString());
            }

		}
	}

	private void HideLetterRackContextualPrompt()
	{
		if(_gameboardLetterRackContextualPrompt != null)
        {
			_gameboardLetterRackContextualPrompt.HidePrompt();
		}
	}

    private void InitCoinsCounter(int value)
    {
        coinsCounterObj.Init(value);
    }

	/// <summary>
	/// Tracks only scrolls to the opponent side.
	/// </summary>
	private void SendGameboardScrollTracking(params object[] args)
    {
        bool isGameboardPlayerSideScrolled = false;

        if (args.Length != 0)
        {
            isGameboardPlayerSideScrolled = (bool)args[0];
        }

        if (isGameboardPlayerSideScrolled == false)
        {
            Track.TrackCounter(Constants.TrackCounterTypes.COUNTER_TRACK_TYPE_GAME, associatedGame.GetGameIdForTracking(), Constants.TrackCounterActions.COUNTER_TRACK_ACTION_OPPONENTS_BOARD,"","","",associatedGame.GetOpponentRefIdForTracking()); 
        }
    }

    /// <summary>
    /// Removes every handler that SubscribeEvents added. A new delegate for the same method and
    /// target compares equal, so each removal finds its match.
    /// </summary>
    void UnSubscribeEvents()
    {
        BaseGameboardScreen.onSuccessfullTilePlacement -= new BaseGameboardScreen.OnSuccessfullTilePlacement(OnTilePlaced);
		BaseGameboardScreen.onUiTileClicked -= new BaseGameboardScreen.OnUiTileClicked(OnUiTileClicked);
		BaseGameboardScreen.onSuccessfullWordPlayed -= new BaseGameboardScreen.OnSuccessfullWordPlayed(OnPlayWord);
		OnSwapClicked -= new System.Action<bool>(Swap);
        OnRecallClicked -= new System.Action(Recall);
        OnShuffleClicked -= new System.Action(Shuffle);
        OnResignClicked -= new System.Action(ResignGame);
        OnSkipTurnClicked -= new System.Action(SkipTurn);
        onGameboardScrolled -= new BaseGameboardScreen.OnGameboardScrolled(DoScroll);
        onGameboardScrolled -= new BaseGameboardScreen.OnGameboardScrolled(CheckForPromptsOnGamebaordScroll);
        onGameboardScrolled -= new BaseGameboardScreen.OnGameboardScrolled(ToggleInfoButton);
        onGameboardScrolled -= new BaseGameboardScreen.OnGameboardScrolled(SendGameboardScrollTracking);
        GameEvents.onRoundChanged -= new GameEvents.OnRoundChanged(OnRoundChanged);
		BaseGameboardScreen.onWordSelected -= new BaseGameboardScreen.OnWordSelected(OnWordSelectedOnGrid);
        GameEvents.OnShowPrioritisedPopup -= new System.Action<Constants.ShowPrioritisedPopupScreen, bool>(CheckAndShowPopup);
        BaseGameboardScreen.DoRegisterBoardTileInPool -= new System.Action<List<BoardTile>>(base.AddBoardTilesInPool);
        GameEvents.OnSelfMovesGenerated -= new System.Action<MultiPlayerGame>(OnMovesGeneratedForSelf);
        DictionaryFtuePopup.OnFtuePopupShown -= new System.Action(HighlightGridRowForDictionaryFtue);
        GridRow.OnGridRowTouched -= new System.Action<string, bool>(ShowDictionaryPopup);
        PSScreenManager.OnPopupShown -= new System.Action<bool>(OnPopupShown);
        OnInitCoinsCounter -= new System.Action<int>(InitCoinsCounter);

    }

    /// <summary>
    /// Unsubscribes so the static events no longer hold this screen's handlers.
    /// </summary>
    protected override void OnDestroy()
	{
		UnSubscribeEvents();
	}

	/// <summary>
	/// Opens the debug popup for the current game unless an action sequence is playing or no game
	/// is current.
	/// </summary>
	public void OnDebugInfoClicked()
	{
		var currentMpGame = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;
		if (ActionSequenceManager.Instance.IsAnySequenceInPlay() || currentMpGame == null)
			return;
		PSScreenManager.ShowPopup<GameboardDebugPopup>(currentMpGame);
        ToggleActivityTracker(true);
    }
}
