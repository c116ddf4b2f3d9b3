/*
 * Runs the word-game board screen. When the screen is shown, it builds the player's and the
 * opponent's grid rows from the associated game and lays out the letter rack. After that it reacts
 * to static events raised by tiles, buttons, popups and the game model. A typical turn goes like
 * this: tiles dropped on the rack make GetWordFromRack preview the word on every free row. Picking
 * a row (OnWordSelectedOnGrid) records the move through PlayOutLastWord, scrolls to the player
 * side and runs the word-formed DOTween sequence, whose callback writes the word into the grid and
 * raises the event that OnPlayWord turns into PlayTurn. Shared state includes the static
 * wordSelected/rowSelected pair, the scroll and word-animation flags that gate input, and
 * coroutine handles for timed prompts. Initialize must supply the game before PostShow reads it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using Coffee.UIExtensions;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Linq;
using System.Collections;
using StateMachine;
using UnityEngine.Events;
using TMPro;
using WellaLor;

public class GameboardScreen : BaseGameboardScreen
{

    //Prompt Constants
    private const float GAMEBOARD_LETTER_RACK_CONTEXTUAL_PROMPT_POSITION_OFFSET = -25f;
    /// <summary>
    /// Asset names handed to WordOnAssetLoader.LoadAsset by the lazy getters below; each is loaded
    /// with the "gameboard" argument the first time its getter finds the cached prefab null.
    /// </summary>
    private const string GAMEBOARD_LETTER_RACK_CONTEXTUAL_PROMPT_PREFAB_NAME = "GameboardLetterRackContextualPrompt";
    private const string GAMEBOARD_CONTEXTUAL_TILE_RACK_AREA_PREFAB_NAME = "ContextualTileRackArea";
    private const string OPPONENT_ANIMATION_UI_TILE_PREFAB_NAME = "OpponentAnimUITile";
    /// <summary>
    /// Sprite names looked up in the current atlas by SetupTileHolder: a SOLO_BOT game gets the
    /// solo holder, and every other game type gets the classic one.
    /// </summary>
    private const string CLASSIC_TILE_HOLDER_SPRITE = "classic_tile_holder";
    private const string SOLO_SERIES_TILE_HOLDER_SPRITE = "solo_tile_holder";

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private ScrollRect scrollRect;
    /// <summary>
    /// Opponent rows, indexed by row number in the same way as the inherited userGridRows;
    /// UpdateGridRowData and PlayWordOnGrid pick between the two arrays with their isOpponent flag.
    /// </summary>
    [SerializeField]
    private GridRow[] oppGridRows;
    [SerializeField]
    private WELRERENText roundInfoHeaderText;
    /// <summary>
    /// Counter initialised with -1 in PostShow and with an explicit value whenever
    /// OnInitCoinsCounter fires; its jewel dot is driven by ShowCoinsCounterJewelNotif.
    /// </summary>
    [SerializeField]
    private CoinsCounter coinsCounterObj;
    /// <summary>
    /// Parent under which ShowWordPrompt instantiates the ghost-word rack the first time it is
    /// needed.
    /// </summary>
    [SerializeField]
    private Transform contextualTileRackParent;

    /// <summary>
    /// Shown or hidden by AdjustScreenSize together with the ad banner; _boardElements heights are
    /// switched in the same step so the board layout matches the banner state.
    /// </summary>
    [SerializeField]
    private GameObject _bingoBanner;
    /// <summary>
    /// Each element's flexibleHeight is copied by index from one of two inherited height arrays, so
    /// both arrays need at least as many entries as this one.
    /// </summary>
    [SerializeField]
    private LayoutElement[] _boardElements;
    /// <summary>
    /// Rebuilt from the game by InitMpGameProgressBar after show, after a played word, a resign and
    /// a skip.
    /// </summary>
    [SerializeField]
    private MpGameProgressBar _mpGameProgressBar;
    [SerializeField]
    WELRERENImage _backgroundImage;
    [SerializeField]
    WELRERENImage _tileHolderImage;

    /// <summary>
    /// Score label that flies to the opponent's score in the top HUD during the opponent bingo
    /// animation; movedScorePos keeps the rest position and scale that ResetMovedScoreRectTransform
    /// restores afterwards.
    /// </summary>
    [SerializeField]
    private RectTransform movedScore;
    [SerializeField]
    private RectTransform movedScorePos;
    /// <summary>
    /// Template cloned once per row during the bingo animation; a row's board tiles are reparented
    /// under their clone so the whole row scales as one object.
    /// </summary>
    [SerializeField]
    private GameObject boardTileScaleParent;
    [SerializeField]
    private Transform gameboardTransform;
    /// <summary>
    /// World position where the letter-rack prompt is placed when it is first created.
    /// </summary>
    [SerializeField]
    private Transform _letterRackContextualRackTransform;
    /// <summary>
    /// Debug and win/loss simulation buttons; Awake activates them only in staging or dev
    /// environments.
    /// </summary>
    [SerializeField]
    private GameObject debugInfoButton;
    [SerializeField]
    private GameObject _simulateWinLossButton;
    /// <summary>
    /// Two bottom-HUD variants. Experiments.MoreGamesOpts == 0 selects the first and any other
    /// value selects V2, and the same switch is repeated wherever a HUD event is raised.
    /// </summary>
    [SerializeField]
    private GameObject gameBoardBottomHud;
    [SerializeField]
    private GameObject gameBoardBottomHudV2;


    /// <summary>
    /// The opponent animation tile prefab below is not serialized; it stays null until
    /// OpponentAnimUiTile loads it on the first opponent word animation.
    /// </summary>
    [Space]
    [Header("ANIMATION OBJECT REFERENCES")]
    GameObject opponentAnimUITilePrefab = null;
    /// <summary>
    /// Start point for the opponent's letters: each animation tile is placed here before it flies
    /// to its board slot.
    /// </summary>
    [SerializeField]
    Transform opponentProfileImage = null;

    /// <summary>
    /// The contextual tile rack prefab below is filled lazily by ContextualTileRackPrefabGetter,
    /// and the letter-rack prompt prefab by its own getter.
    /// </summary>
    [Space]
    [Header("PREFAB REFERENCES")]
    GameObject _contextualTileRackPrefab = null;
    private GameObject _gameboardLetterRackContextualPromptPrefab = null;

    //Found Word
    private MultiPlayerGame.LastPlayedMove _playedMove = null;
    /// <summary>
    /// Set by SetDataParams and cleared in DoBeforeHide; the manager also receives this screen as
    /// MainGameBoard.
    /// </summary>
    private StateMachine.StateMachineManager stateMachineManagerInstance;
    /// <summary>
    /// Ghost-word rack created once by ShowWordPrompt and reused; CheckAndHideContextualPrompt
    /// hides it while it is showing a word.
    /// </summary>
    private ContextualTileRack contextualTileRackArea = null;
    /// <summary>
    /// Created once by ShowLetterRackContextualPrompt and then only shown or hidden.
    /// </summary>
    private GameboardLetterRackContextualPrompt _gameboardLetterRackContextualPrompt = null;
    /// <summary>
    /// Static, so shared by every instance and kept across screens. GetWordFromRack,
    /// OnWordSelectedOnGrid, OnPlayWord, DebugPlayWord and SetLastPlayedSet write these two fields,
    /// and PlayOutLastWord reads them when it syncs the player's move.
    /// </summary>
    private static string wordSelected;
    private static int rowSelected;

    //Bingo Animation Constants
    private const float MOVED_SCORE_SCALE_START_TIME = 0.5f;
    /// <summary>
    /// All bingo times are in seconds inside one sequence. Consecutive rows are staggered by 0.05.
    /// For the opponent's moved score: it scales up at 0.5, moves from 1.0 for 0.25 (ending at
    /// 1.25), settles back to unit scale at 1.25, then grows to 1.8 while fading from 1.3 to 1.6.
    /// </summary>
    private const float TIME_GAP_BETWEEN_CONSECUTIVE_ANIMATION = 0.05f;
    private const float MOVED_SCORE_MOVE_START_TIME = 1f;
    private const float MOVED_SCORE_MOVE_DURATION = 0.25f;
    private const float MOVED_SCORE_SCALE_DURATION = 0.3f;
    private const float MOVED_SCORE_HIDE_START_TIME = 1.3f;
    private const float MOVED_SCORE_HIDE_DURATION = 0.3f;
    private const float MOVED_SCORE_SETTLE_START_TIME = 1.25f;
    /// <summary>
    /// UIShiny settings applied by PlayShineEffect; effectFactor is tweened from the start value to
    /// the end value over SHINE_DURATION, after which the component is disabled again.
    /// </summary>
    private const float SHINE_EFFECT_FACTOR_START_VALUE = 0f;
    private const float SHINE_EFFECT_FACTOR_END_VALUE = 1f;
    private const float SHINE_WIDTH = 1f;
    private const float SHINE_ROTATION = -180f;
    private const float SHINE_SOFTNESS = 0.64f;
    private const float SHINE_BRIGHTNESS = 0.4f;
    private const float SHINE_GLOSS = 0.49f;
    private const float SHINE_DURATION = 1f;

    /// <summary>
    /// True only while InitUISlotsAndRack lays out the rack, so any GetWordFromRack call made in
    /// that window returns before touching the HUD or the grid.
    /// </summary>
    private bool initInProgress = false;

    /// <summary>
    /// The side the board is known to rest on. DoScroll compares requests against it, and
    /// DoBeforeHide resets it to PLAYER_SIDE together with the scroll position.
    /// </summary>
    private BaseGameboardScreen.GAME_BOARD_SECTION _currentPosition = BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE;
    /// <summary>
    /// Set when DoScroll starts a tween and cleared by SetGameboardScrollPosition in the tween's
    /// OnKill; while it is set, scroll requests, scroll prompts and row selection are ignored.
    /// </summary>
    private bool gameboardScrollInProgress = false;
    /// <summary>
    /// Temporary tiles for the opponent word animation; they are destroyed when that sequence is
    /// killed and the list is cleared at the start of the next one.
    /// </summary>
    private List<UITile> _animationUiTiles = new List<UITile>();
    /// <summary>
    /// Handle to the pending word-help coroutine so CheckAndHideContextualPrompt can stop it before
    /// it shows anything.
    /// </summary>
    private Coroutine wordHelpContextualPromptCoroutine = null;
    /// <summary>
    /// Polled every frame by ContextualSwapToastersCoroutine. It is set once moves are generated
    /// for this game and cleared when the player's move is recorded in PlayOutLastWord.
    /// </summary>
    private bool _canShowSwapToaster = false;
    /// <summary>
    /// Handle and running flag for the swap toaster coroutine; CheckAndHideContextualSwapToaster
    /// stops the coroutine only when both are set.
    /// </summary>
    private Coroutine _contextualSwapToasterCoroutine = null;
    private bool _isContextualSwapToasterCoroutineRunning = false;
    private Sprite backGroundSprite = null;
    /// <summary>
    /// One cloned scale parent per row, added in row order, so the index used by
    /// ScaleDownGridBoardTiles matches the row index.
    /// </summary>
    private List<GameObject> bingoAnimGameObjects = new List<GameObject>();
    /// <summary>
    /// Only the delayed second shake is tracked here; the immediate shake started alongside it is
    /// not stored.
    /// </summary>
    private Coroutine tileShakeAnimationDelayed = null;
    /// <summary>
    /// Solo background variant, instantiated at most once under the background image and destroyed
    /// when the screen shows a non-solo game.
    /// </summary>
    private GameObject _soloBgVarGameObject = null;

    /// <summary>
    /// Scales for the opponent's moved score: a slight lift to 1.1 before it moves, then growth to
    /// 1.8 while it fades out.
    /// </summary>
    private readonly Vector3 MOVED_SCORE_MOVE_UP_SCALE = new Vector3(1.1f, 1.1f, 1f);
    private readonly Vector3 MOVED_SCORE_FADE_SCALE = new Vector3(1.8f, 1.8f, 1f);

    //BoardTile Scaling UP & Down
    private float BOARD_TILE_SCALE_UP_TIME = 0f;
    /// <summary>
    /// Per-row bingo pulse timing. Row 0 starts scaling up to 1.04 at 0 (over 0.15), shines at 0.05
    /// and scales back to 1 at 0.2; each later row adds 0.05, so row 2 scales up at 0.10, shines at
    /// 0.15 and scales down at 0.30.
    /// </summary>
    private float BOARD_TILE_SCALE_DOWN_TIME = 0.2f;
    private float BOARD_TILE_SHINE_TIME = 0.05f;
    private float BOARD_TILE_SCALE_UP_VALUE = 1.04f;
    private float BOARD_TILE_SCALE_DOWN_VALUE = 1f;
    private float BOARD_TILE_SCALE_DURATION = 0.15f;

    /// <summary>
    /// -1 means no simulated game is running. Otherwise it holds the next row index that
    /// DebugPlayWordAutomatically will auto-play, up to MAX_NO_OF_ROUNDS.
    /// </summary>
    private int GameSimulationIndex = -1;

    /// <summary>
    /// Background assets: a classic sprite, a solo sprite, and a solo variant prefab used when
    /// Experiments.SoloOpts is non-zero.
    /// </summary>
    [SerializeField] private ZallaVan.AssetBundleReference<Sprite> _bgImageClassicGb;
    [SerializeField] private ZallaVan.AssetBundleReference<Sprite> _bgImageSoloGb;
    [SerializeField] private ZallaVan.AssetBundleReference<GameObject> _bgImageSoloGbVar;

    #region Getters
    /// <summary>
    /// Lazy getter: the first read loads the prefab through WordOnAssetLoader and caches it, and
    /// later reads return the cached object until it becomes null again.
    /// </summary>
    GameObject GameboardLetterRackContextualPromptPrefabGetter
    {
        get
        {
            if (_gameboardLetterRackContextualPromptPrefab == null)
            {
                _gameboardLetterRackContextualPromptPrefab = (GameObject)WordOnAssetLoader.LoadAsset(_gameboardLetterRackContextualPromptPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, GAMEBOARD_LETTER_RACK_CONTEXTUAL_PROMPT_PREFAB_NAME, "gameboard", false);
            }
            return _gameboardLetterRackContextualPromptPrefab;
        }
    }
    GameObject ContextualTileRackPrefabGetter
    {
        get
        {
            if (_contextualTileRackPrefab == null)
            {
                _contextualTileRackPrefab = (GameObject)WordOnAssetLoader.LoadAsset(_contextualTileRackPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, GAMEBOARD_CONTEXTUAL_TILE_RACK_AREA_PREFAB_NAME, "gameboard", false);
            }

            return _contextualTileRackPrefab;
        }
    }
    GameObject OpponentAnimUiTile
    {
        get
        {
            if (opponentAnimUITilePrefab == null)
            {
                opponentAnimUITilePrefab = (GameObject)WordOnAssetLoader.LoadAsset(opponentAnimUITilePrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, OPPONENT_ANIMATION_UI_TILE_PREFAB_NAME, "gameboard", false);
            }

            return opponentAnimUITilePrefab;
        }
    }

    /// <summary>
    /// Exposes the board layout elements whose flexible heights AdjustScreenSize switches with the
    /// ad banner.
    /// </summary>
    public LayoutElement[] BoardElements { get => _boardElements; }
    public CoinsCounter CoinsCounterObj { get => coinsCounterObj; }
    #endregion

    #region CONSTRUCT & INITIALIZE searches

    /// <summary>
    /// Writes the shared static pair, so it decides what the next PlayOutLastWord on any board
    /// instance records as the player's word and row.
    /// </summary>
    public static void SetLastPlayedSet(string word, int row)
    {
        wordSelected = word;
        rowSelected = row;
    }

    /// <summary>
    /// Registers this object as the shared BaseGameboardScreen.instance and subscribes every event
    /// handler; the matching unsubscription happens in OnDestroy.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        BaseGameboardScreen.instance = this;
        SubscribeEvents();

        debugInfoButton.SetActive(PSUtil.IsStagingOrDevEnvironment());
        _simulateWinLossButton.SetActive(PSUtil.IsStagingOrDevEnvironment());
    }

    /// <summary>
    /// The events are static, so each handler keeps this object referenced until UnSubscribeEvents
    /// removes it. Multicast delegates run in subscription order.
    /// </summary>
    void SubscribeEvents()
    {
        BaseGameboardScreen.onSuccessfullTilePlacement += OnTilePlaced;
        BaseGameboardScreen.onUiTileClicked += OnUiTileClicked;
        BaseGameboardScreen.onSuccessfullWordPlayed += OnPlayWord;
        GameEvents.onRoundChanged += OnRoundChanged;

        BaseGameboardScreen.OnSwapClicked += Swap;
        BaseGameboardScreen.OnRecallClicked += Recall;
        BaseGameboardScreen.OnShuffleClicked += Shuffle;
        BaseGameboardScreen.OnResignClicked += ResignGame;
        BaseGameboardScreen.OnSkipTurnClicked += SkipTurn;
        // Because DoScroll runs before CheckForPromptsOnGamebaordScroll on the same event, a
        // scroll that actually starts sets gameboardScrollInProgress first, and the prompt check
        // then returns early; a request for the side already shown leaves the flag clear, so the
        // prompts are checked.
        BaseGameboardScreen.onGameboardScrolled += DoScroll;
        BaseGameboardScreen.onGameboardScrolled += ToggleInfoButton;
        BaseGameboardScreen.onGameboardScrolled += CheckForPromptsOnGamebaordScroll;
        BaseGameboardScreen.onGameboardScrolled += SendGameboardScrollTracking;
        BaseGameboardScreen.onWordSelected += OnWordSelectedOnGrid;
        BaseGameboardScreen.DoRegisterBoardTileInPool += AddBoardTilesInPool;
        GameEvents.OnSelfMovesGenerated += OnMovesGeneratedForSelf;
        GridRow.OnGridRowTouched += ShowDictionaryPopup;
        PSScreenManager.OnPopupShown += OnPopupShown;

        BaseGameboardScreen.OnInitCoinsCounter += InitCoinsCounter;
        GameboardTopHUD.OnBackButtonClicked += BackButtonClicked;
        BaseGameboardScreen.OnDebugPlayWord += DebugPlayWord;
        BaseGameboardScreen.OnSimulateWinLossEvent += SimulateWinLossEvent;
    }

    /// <summary>
    /// A tap on any rack tile dismisses the ghost-word prompt and stops the pending prompt or shake
    /// coroutines.
    /// </summary>
    private void OnUiTileClicked(object[] args)
    {
        CheckAndHideContextualPrompt();
    }

    /// <summary>
    /// Expects parameters[0] to be the MultiPlayerGame and parameters[1] the StateMachineManager.
    /// With fewer than two parameters, the previously set game data stays in place before the base
    /// initialisation runs.
    /// </summary>
    public override BaseScreen Initialize(params System.Object[] parameters)
    {
        if (parameters.Length >= 2)
            SetDataParams((MultiPlayerGame)parameters[0], (StateMachine.StateMachineManager)parameters[1]);

        return base.Initialize(parameters);
    }

    /// <summary>
    /// Runs the base layout first, then adapts the board to the ad banner. With a banner it turns
    /// the bingo banner on and applies the banner heights. Without one it restores the other
    /// heights only when the bingo banner is currently active, so repeated calls without an ad
    /// leave the layout alone.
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
            else
            {
                if (_bingoBanner.activeSelf)
                {
                    _bingoBanner.SetActive(false);
                    for (int i = 0; i < _boardElements.Length; i++)
                    {
                        _boardElements[i].flexibleHeight = _flexibleHeightValueWithoutBannerAd[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Besides storing the game and manager, it gives the manager a back-reference to this screen
    /// as MainGameBoard.
    /// </summary>
    public override void SetDataParams(MultiPlayerGame mpGame, StateMachine.StateMachineManager stateMachineManager)
    {
        associatedGame = mpGame;
        stateMachineManagerInstance = stateMachineManager;
        stateMachineManagerInstance.MainGameBoard = this;
    }

    /// <summary>
    /// Order matters: the background and tile holder are set from the game type, the grid is
    /// generated before the header and counters, and the view is tracked with the player's last
    /// PlayerRoundNo. The jewel coroutine is started with forceHide set, so the coins dot is turned
    /// off on every show.
    /// </summary>
    public override void PostShow()
    {
        base.PostShow();
        SetupBackgroundImage();
        SetupTileHolder();

        // Counts this view in LastScreenShownTimes before the screen-initialised event is raised
        // for the associated game.
        LastScreenShownTimes.Instance.IncrementTotalShownCountForScreen<BaseGameboardScreen>(false);
        RaiseOnSuccessfullScreenInitialized(associatedGame);
        GenerateGrid();
        InitRoundInfoHeaderText();
        InitCoinsCounterObj();

        if (ShouldShowCoinIntroFTUE() && associatedGame.IsFirstRackFromFTUERacksList(3))
        {
            Track.TrackCounter("ftue", "step_4", "game_view");
        }
        Track.TrackCounter("game", associatedGame.GetGameIdForTracking(), "view", associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo.ToString(), "", "", associatedGame.GetOpponentRefIdForTracking(), "", "");
        QuestEvents.RaiseOnAnyQuestTaskActionDone();
        CheckAndShowBingoProgressBar();

        InitMpGameProgressBar();
        CheckAndSendSoloSeriesGameViewTracking();
        ToggleInfoButton(true);
        // With waitForJewelNotif false and forceHideJewelNotif true the coroutine finishes in its
        // first frame and sets the dot to hidden.
        StartCoroutine(ShowCoinsCounterJewelNotif(false, true));
        CheckAndOpenChatScreenDirectly();
        CheckAndEnableBottomHud();
        SendTrackingForTickets();
    }

    /// <summary>
    /// Shows exactly one of the two bottom HUDs, chosen by Experiments.MoreGamesOpts (0 selects the
    /// original).
    /// </summary>
    private void CheckAndEnableBottomHud()
    {
        if (Experiments.MoreGamesOpts == 0)
        {
            gameBoardBottomHud.SetActive(true);
            gameBoardBottomHudV2.SetActive(false);
            return;
        }
        gameBoardBottomHud.SetActive(false);
        gameBoardBottomHudV2.SetActive(true);
    }
    
    /// <summary>
    /// Tracks ticket states only while the new leaderboard is enabled and its current board is in
    /// an active period. Each row contributes "row:status:count_" in dictionary order; for example,
    /// row 1 with status 1 and count 2 plus row 4 with status 0 and count 0 gives "1:1:2_4:0:0_".
    /// </summary>
    private void SendTrackingForTickets()
    {
        if (LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() && LeaderBoardDataManager.Instance.CurrentLeaderBoard != null && LeaderBoardDataManager.Instance.CurrentLeaderBoard.IsLeaderBoardInActivePeriod())
        {
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<int, int> item in associatedGame.CurrentPlayer._rowToTicketStatusMap)
            {
                var currentRow = item.Key;
                var ticketStatus = item.Value;
                // Every key in the status map has to exist in the count map as well; a missing row
                // throws KeyNotFoundException from the indexer.
                var ticketCount = associatedGame.CurrentPlayer._rowToTicketCountMap[currentRow];
                builder.Append(currentRow);
                builder.Append(":");
                builder.Append(ticketStatus);
                builder.Append(":");
                builder.Append(ticketCount);
                builder.Append("_");
            }
            Track.TrackCounter("leaderboard", associatedGame.GetGameIdForTracking(), "ticket", "view", builder.ToString(), "", "", "");
        }
    }
    
    /// <summary>
    /// Opens the chat screen straight away when the chat controller asks for it, but not on a
    /// finished game.
    /// </summary>
    private void CheckAndOpenChatScreenDirectly()
    {
        if (ChatUIController.instance.OpenChatScreenDirectly && !associatedGame.GameOver)
            ChatUIController.instance.ShowChatScreen("game");
    }

    /// <summary>
    /// Solo-bot games use the solo sprite when SoloOpts is 0, or otherwise instantiate the variant
    /// prefab once under the background. All other game types get the classic sprite. The final
    /// check then removes a variant left over from an earlier solo game.
    /// </summary>
    void SetupBackgroundImage()
    {
        if (associatedGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            if (Experiments.SoloOpts == 0)
            {
                _backgroundImage.sprite = _bgImageSoloGb.GetAsset();
            }
            else
            {
                // The null check keeps a second PostShow of a solo game from stacking another
                // variant under the background.
                if (_soloBgVarGameObject == null)
                {
                    _soloBgVarGameObject = Instantiate(_bgImageSoloGbVar.GetAsset(), _backgroundImage.transform);
                }
            }
        }
        else
        {
            _backgroundImage.sprite = _bgImageClassicGb.GetAsset();
        }
        
        CheckAndDestroySoloBgVariant();
        
    }
    
    /// <summary>
    /// Unity's overloaded equality makes a destroyed object compare equal to null, so after this a
    /// later solo game passes the null check in SetupBackgroundImage and instantiates a fresh
    /// variant.
    /// </summary>
    void CheckAndDestroySoloBgVariant()
    {
        if (associatedGame.GetGameType != MultiPlayerGame.GameType.SOLO_BOT && Experiments.SoloOpts != 0 && _soloBgVarGameObject != null)
        {
            Destroy(_soloBgVarGameObject);
        }
    }

    /// <summary>
    /// The holder sprite follows the same game-type split as the background: SOLO_BOT uses the solo
    /// sprite, every other type uses the classic one.
    /// </summary>
    void SetupTileHolder()
    {
        if (associatedGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            _tileHolderImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(SOLO_SERIES_TILE_HOLDER_SPRITE, true);
        }
        else
        {
            _tileHolderImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(CLASSIC_TILE_HOLDER_SPRITE, true);
        }
    }

    /// <summary>
    /// Rebuilt on every show and on each onRoundChanged event.
    /// </summary>
    void InitRoundInfoHeaderText()
    {
        if (associatedGame != null)
        {
            // RoundNo counts from 0, so the header shows RoundNo + 1. For example, RoundNo 2 shows
            // "ROUND 3 OF MAX". Once RoundNo reaches MAX_NO_OF_ROUNDS, the number is held at
            // MAX instead of going past it.
            int currentRoundNo = associatedGame.RoundNo + 1;

            // Holds the header at the last round instead of showing one past it.
            if (associatedGame.RoundNo == MultiPlayerGame.MAX_NO_OF_ROUNDS)
            {
                currentRoundNo = MultiPlayerGame.MAX_NO_OF_ROUNDS;
            }

            StringBuilder builder = new StringBuilder();
            builder.Append("ROUND");
            builder.Append(" ");
            builder.Append(currentRoundNo);
            builder.Append(" ");
            builder.Append("OF");
            builder.Append(" ");
            builder.Append(MultiPlayerGame.MAX_NO_OF_ROUNDS.ToString());
            roundInfoHeaderText.text = builder.ToString();
        }
    }

    /// <summary>
    /// Passes -1 instead of an explicit value; InitCoinsCounter passes the event's value through
    /// the same Init call.
    /// </summary>
    void InitCoinsCounterObj()
    {
        coinsCounterObj.Init(-1, false);
    }

    /// <summary>
    /// initInProgress brackets the layout so placement side effects skip the word preview. Slots
    /// are set up before tiles because each tile is initialised with its slot. The fly-in animation
    /// gets a copy of the tile array. Score-slot buttons and the next simulated move run only while
    /// the game is still going.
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

        if (!associatedGame.GameOver)
        {
            ToggleScoreSlotButtons();
            PlayWordForSimulatedGame();
        }
    }

    /// <summary>
    /// Same guard as InitUITiles: without a game or current player, on a finished game, or after
    /// the last round, no rack slots are set up.
    /// </summary>
    protected override void InitUISlots()
    {
        if (associatedGame == null || associatedGame.CurrentPlayer == null || associatedGame.GameOver || associatedGame.RoundNo == MultiPlayerGame.MAX_NO_OF_ROUNDS)
            return;

        base.InitUISlots();
    }

    /// <summary>
    /// Fills each rack tile from the player's Rack string, taking letter i for slot i. Scores come
    /// from the letter-score map built for the upcoming round.
    /// </summary>
    private void InitUITiles()
    {
        if (associatedGame == null || associatedGame.CurrentPlayer == null || associatedGame.GameOver || associatedGame.RoundNo == MultiPlayerGame.MAX_NO_OF_ROUNDS)
            return;

        string rack = associatedGame.CurrentPlayer.Rack;
        // Builds the map for the next round while below the cap: RoundNo 0 builds round 1, and
        // RoundNo equal to MAX_NO_OF_ROUNDS keeps MAX.
        int roundNo = associatedGame.RoundNo < MultiPlayerGame.MAX_NO_OF_ROUNDS ? associatedGame.RoundNo + 1 : associatedGame.RoundNo;
        associatedGame.LBag.MakeLetterScoreMap(roundNo, true);
        // The loop runs only when tiles and slots have the same count, and the Rack string needs
        // at least that many letters for rack[i] to exist.
        for (int i = 0; i < _uiTiles.Length && _uiTiles.Length == _uiSlots.Length; i++)
        {
            _uiTiles[i].Init(_uiSlots[i], rack[i].ToString(),
                _uiTilesParents[i], associatedGame.LBag.LetterScoreMap[rack[i].ToString()]);
        }
    }
    #endregion

    #region RECALL, SHUFFLE, RESIGN, SKIP & SWAP
    /// <summary>
    /// Prompts are hidden first, even when the shuffle is then refused. Multi-touch input is
    /// ignored, and so is a shuffle while any tile sits on the tile rack.
    /// </summary>
    void Shuffle()
    {
        CheckAndHideContextualPrompt();
        CheckAndHideHandAnimationFromTile();
        HideLetterRackContextualPrompt();

        if (Input.touchCount > 1)
        {
            return;
        }

        if (!CanShuffleTiles())
        {
            return;
        }

        SoundController.instance.PlayShuffleSound();
        // Collects the slots that currently hold a tile; their order is randomised before the
        // count check below.
        List<UISlot> slotsWithTiles = new List<UISlot>();

        for (int i = 0; i < _uiSlots.Length; i++)
        {
            if (!_uiSlots[i].IsEmpty && _uiSlots[i].UiTile != null)
            {
                slotsWithTiles.Add(_uiSlots[i]);
            }
        }

        slotsWithTiles.Shuffle();

        // The shuffle only moves tiles when every tile sits in a rack slot; if some tile is
        // elsewhere the counts differ and nothing moves.
        if (slotsWithTiles.Count != _uiTiles.Length)
        {
            return;
        }

        // Tile i goes to the i-th shuffled slot, so every tile moves at once and each slot ends
        // with exactly one tile.
        for (int i = 0; i < _uiTiles.Length; i++)
        {
            _uiTiles[i].GoToUISlot(slotsWithTiles[i], true, false);
        }

        Track.TrackCounter("game", associatedGame.GetGameIdForTracking(), "shuffle", "", "", "",
                associatedGame.GetOpponentRefIdForTracking(), "", "");
        CheckAndShowWordContextualPrompt();
    }

    /// <summary>
    /// Refuses on a finished game, when it is not the player's turn, or when any tile is on the
    /// tile rack, so a partial word is never scrambled.
    /// </summary>
    bool CanShuffleTiles()
    {
        if (associatedGame.GameOver || !associatedGame.IsMyTurn())
        {
            return false;
        }

        for (int i = 0; i < _tileRackSlots.Length; i++)
        {
            if (!_tileRackSlots[i].IsEmpty && _tileRackSlots[i].UiTile != null)
            {
                return false;
            }
        }
        return true;
    }
    #endregion

    #region PLACE WORD ON TILE RACK
    /// <summary>
    /// Refreshes the word preview on every placement. With two arguments they are isRecall and
    /// isGoBack. A forward placement hides the prompts and the swap toaster, and a recall that is
    /// not a go-back restarts the word prompt. Any other argument count only refreshes the preview.
    /// </summary>
    void OnTilePlaced(params object[] args)
    {
        GetWordFromRack();

        if (args.Length == 2)
        {
            bool isRecall = (bool)args[0];
            bool isGoBack = (bool)args[1];

            if (!isRecall)
            {
                CheckAndHideContextualPrompt();
                CheckAndHideHandAnimationFromTile();
                CheckAndHideContextualSwapToaster();
            }
            else
            {
                if (!isGoBack)
                {
                    CheckAndShowWordContextualPrompt();
                }
            }
        }
    }

    //getword from tile rack ....
    protected override void GetWordFromRack()
    {
        // Skipped while the rack is being laid out; otherwise it informs the bottom HUD of the
        // current tile-rack slots before building the word.
        if (initInProgress)
            return;

        if (Experiments.MoreGamesOpts == 0)
        {
            GameboardBottomHud.RaiseOnTilePlaced(_tileRackSlots);
        }
        else
        {
            GameBoardBottomHudV2.RaiseOnTilePlaced(_tileRackSlots);
        }

        StringBuilder word = new StringBuilder();
        // Works on a copy of the active tile-rack slots so the word is read in slot order.
        List<TileRackSlot> _activeTileRackSlots = new List<TileRackSlot>(TileRack.instance.GetActiveTileRackSlots());
        int _activeTilesCount = _activeTileRackSlots.Count;
        // Set before the empty-word return, so clearing the rack also clears isWordPlacedOnRack.
        isWordPlacedOnRack = (_activeTilesCount != 0);

        // With all seven tiles on the tile rack there is nothing left to swap, so both swap
        // buttons are disabled; any smaller count enables them.
        if (_activeTilesCount == 7)
        {
            SwapButton.RaiseOnToggleSwapButtonState(false);
            SwapButtonNew.RaiseOnToggleSwapButtonState(false);
        }
        else
        {
            SwapButton.RaiseOnToggleSwapButtonState(true);
            SwapButtonNew.RaiseOnToggleSwapButtonState(true);
        }

        for (int i = 0; i < _activeTilesCount; i++)
        {
            if (_activeTileRackSlots[i].UiTile != null && !_activeTileRackSlots[i].IsEmpty)
            {
                word.Append(_activeTileRackSlots[i].UiTile.Ch);
            }
        }

        // An empty rack returns here without storing a word or touching the grid.
        if (string.IsNullOrEmpty(word.ToString()))
            return;

        string wordBuilt = word.ToString();
        // Stored in the shared static field so a following row selection records this word.
        wordSelected = wordBuilt;
        // Rows the player has already filled are the keys of playerMoves; only the remaining rows
        // in rowIndices receive a preview.
        List<int> _usedRows = new List<int>(associatedGame.CurrentPlayer.playerMoves.Keys.ToList());
        List<int> _unUsedRows = new List<int>();

        // A playable word clears old previews on the used rows and shows the word on every free
        // row. An unplayable word only clears previews and hides the length prompt.
        if (WordListManager.CheckIfWordPlayable(wordBuilt))
        {
            for (int i = 0; i < rowIndices.Length; i++)
            {
                if (!_usedRows.Contains(rowIndices[i]))
                {
                    _unUsedRows.Add(rowIndices[i]);
                }
            }

            ResetGrid(_usedRows);
            ShowWordOnGrid(_unUsedRows, wordBuilt);

            // Word-formed tracking is sent only on the Gb1 grid type during the player's very
            // first turn.
            if (associatedGame.GridType == MultiPlayerGame.GameboardGridType.Gb1 && Game.GameInstance.TotalTurnCount == 0)
            {
                Track.TrackCounter("game", associatedGame.GetGameIdForTracking(), "word_formed", wordBuilt, "", "", associatedGame.GetOpponentRefId(), "", "");
            }
        }
        else
        {
            ResetGrid(_usedRows);
            HideLetterRackContextualPrompt();
        }
    }

    //pass above string word to gameboard to display on that particular row ...
    protected override void ShowWordOnGrid(List<int> unUsedRows, string word)
    {
        // Every free row gets a preview with its score. Among rows long enough for the word, the
        // row with the fewest spare slots wins. For a word of length 4 with rows of 3, 5 and 4
        // slots, the 4-slot row (0 spare) is chosen. If no row fits, unusedBoardSlots stays at
        // int.MaxValue and the max-length prompt is shown instead.
        int unusedBoardSlots = int.MaxValue;
        int indexToFillFirst = -1;

        // Highest preview score among fitting rows; the strict comparison keeps the earliest row
        // on ties and leaves the index at -1 when no fitting row scores above 0.
        int highestScore = 0;
        int highestScoreRow = -1;

        //This is the max number of board slots available on any given game row.
        int maxRowLength = 0;


        // The word length drives both the fit test and the max-length prompt below.
        int length = word.Length;
        foreach (int rowIndex in unUsedRows)
        {
            // The score is computed for the player on this row and passed to ShowWord with the
            // tile scores and the row's word multiplier.
            int score = associatedGame.CalculateRowScore(word, rowIndex, MultiPlayerGame.PlayerType.PLAYER, true);
            userGridRows[rowIndex].ShowWord(word, score,
                associatedGame.GetTileScores(MultiPlayerGame.PlayerType.PLAYER, true),
                associatedGame.GetWordMultiplier(rowIndex, word.Length));

            // A row's capacity is the number of entries in its GridData list.
            int noOfBoardSlots = associatedGame.GridData[rowIndex].Count;

            //This is the number of board slots unfilled for this row.
            int emptyBoardSlotCount = noOfBoardSlots - length;

            //Here, we find the row with the smallest number of board tiles unfilled.
            if (length <= noOfBoardSlots && (emptyBoardSlotCount) < unusedBoardSlots)
            {
                // The strict comparison keeps the earliest row in unUsedRows order when two rows
                // leave the same number of slots empty.
                unusedBoardSlots = emptyBoardSlotCount;
                indexToFillFirst = rowIndex;
            }
            //This is to get the row with the highest number of board tile slots.
            //This is to handle the case when no row with as many board tile slots as the word play is available.
            else if (maxRowLength < noOfBoardSlots)
            {
                // This only runs for rows that did not improve the fit, so when no row fits at
                // all, every row passes through here and maxRowLength ends as the longest row; for
                // example, rows of 3, 2 and 3 slots give 3 for a 4-letter word.
                maxRowLength = noOfBoardSlots;
            }

            //Between rows with the highest number of board tiles to be filled, we need to ensure that the score is the heuristic to choose from (highest score).
            if (length <= noOfBoardSlots)
            {
                if (highestScore < score)
                {
                    highestScore = score;
                    highestScoreRow = rowIndex;
                }
            }
        }

        // No row had room for the word, so the prompt reports the longest row against the word's
        // length.
        if (unusedBoardSlots == int.MaxValue)
        {
            ShowLetterRackContextualPrompt(GameboardLetterRackContextualPrompt.ContextualPromptType.MAX_LENGTH, maxRowLength, word.Length);
        }
        else
        {
            HideLetterRackContextualPrompt();
        }

        // On the very first turn the pulsing hand points at the highest-scoring row; on later
        // turns it points at the tightest-fitting row, whose score slot also pulses. A row index
        // of -1 is ignored by ShowHandPulseAnimationOnScoreSlot.
        if (Game.GameInstance.TotalTurnCount == 0)
        {
            ShowHandPulseAnimationOnScoreSlot(highestScoreRow);
            Track.TrackCounter("gratification", associatedGame.GetGameIdForTracking(), associatedGame.RoundNo.ToString(), "score_prompt", "", "", Game.GameInstance.TotalTurnCount.ToString());
        }
        else
        {
            if (indexToFillFirst >= 0)
            {
                userGridRows[indexToFillFirst].ScoreSlot.ShowPulseTween();
                ShowHandPulseAnimationOnScoreSlot(indexToFillFirst);
            }
        }
    }

    //on recall btn click, reset the grid
    protected override void Recall()
    {
        // The base recall returns the tiles first; the grid reset then clears previews while
        // keeping the rows in playerMoves.
        base.Recall();

        ResetGrid(new List<int>(associatedGame.CurrentPlayer.playerMoves.Keys.ToList()));
        Track.TrackCounter("game", associatedGame.GetGameIdForTracking(), "recall", "", "", "",
            associatedGame.GetOpponentRefIdForTracking(), "", "");
    }

    /// <summary>
    /// Adds the game-state guard: no recall on a finished game or outside the player's turn, before
    /// the base checks.
    /// </summary>
    protected override bool CanRecallTiles()
    {
        if (associatedGame.GameOver || !associatedGame.IsMyTurn())
        {
            return false;
        }

        return base.CanRecallTiles();
    }
    #endregion
    #region DO SCROLL & ANIMATION
    /// <summary>
    /// args are isPlayerSide and an optional callback. While a scroll or word animation runs, the
    /// request and its callback are dropped. When the board already shows the requested side, the
    /// callback runs at once. Otherwise the board flips to the other end over 0.25 s.
    /// </summary>
    private void DoScroll(params object[] args)
    {
        System.Action callback = null;
        bool isPlayerSide = false;

        if (args.Length > 1)
        {
            isPlayerSide = (bool)args[0];
            callback = (System.Action)args[1];
        }
        else
        {
            isPlayerSide = (bool)args[0];
        }

        // This check shares its flags with OnWordSelectedOnGrid and
        // CheckForPromptsOnGamebaordScroll, so a scroll never starts during the word-formed
        // animation.
        if (gameboardScrollInProgress || wordFormedAnimationInProgress)
            return;

        BaseGameboardScreen.GAME_BOARD_SECTION toBeScrolledTo = BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE;

        if (isPlayerSide)
        {
            toBeScrolledTo = BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE;
        }
        else
        {
            toBeScrolledTo = BaseGameboardScreen.GAME_BOARD_SECTION.OPPONENT_SIDE;
        }

        // Matches a request against the tracked side, not the physical position, so a repeated
        // request for the same side does not scroll.
        if (_currentPosition == toBeScrolledTo)
        {
            callback?.Invoke();
            return;
        }

        // Raised before the tween starts so the other onGameboardScrolled handlers running after
        // DoScroll see a scroll in progress.
        gameboardScrollInProgress = true;

        // The target comes from rounding the current normalized position (0 becomes 1 and opponent
        // side, anything else becomes 0 and player side). It agrees with toBeScrolledTo as long as
        // _currentPosition matches where the ScrollRect rests.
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

        // The swipe sound plays only when a scroll actually starts, not for requests that are
        // dropped or already satisfied.
        SoundController.instance.PlaySwipeSound();

        // OnKill also fires when the tween completes, so the final position is snapped, the flag
        // is cleared and the callback runs whether the tween finishes or is killed early.
        scrollRect.DOHorizontalNormalizedPos(pos, 0.25f).OnKill(() =>
        {
            SetGameboardScrollPosition(pos);
            callback?.Invoke();
        });
    }

    /// <summary>
    /// Snapping to an exact 0 or 1 removes any drift left by the tween and re-enables scrolling and
    /// row selection.
    /// </summary>
    private void SetGameboardScrollPosition(int pos)
    {
        scrollRect.horizontalNormalizedPosition = pos;
        gameboardScrollInProgress = false;
    }

    /// <summary>
    /// Scrolling to the player side restarts the word prompt; scrolling to the opponent's side
    /// hides the ghost word, the hand and the swap toaster. Both are skipped while a scroll or word
    /// animation runs.
    /// </summary>
    private void CheckForPromptsOnGamebaordScroll(params object[] args)
    {
        bool isPlayerSide = false;

        if (args.Length != 0)
        {
            isPlayerSide = (bool)args[0];
        }

        if (gameboardScrollInProgress || wordFormedAnimationInProgress)
            return;


        if (isPlayerSide)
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
    /// Shows the info button only on the player side; with no arguments it is hidden.
    /// </summary>
    private void ToggleInfoButton(params object[] args)
    {
        bool isPlayerSide = false;

        if (args.Length != 0)
        {
            isPlayerSide = (bool)args[0];
        }

        infoButtonTransform.gameObject.SetActive(isPlayerSide);
    }

    /// <summary>
    /// Turns the word selected by the animation callback into a played turn. It first drops the
    /// word-formed callback so DoBeforeHide cannot invoke it a second time.
    /// </summary>
    private void OnPlayWord(params object[] args)
    {
        wordFormedAnimationCallback?.RemoveAllListeners();
        wordFormedAnimationCallback = null;

        int rowNo = -1;

        // A non-int first argument leaves rowNo at -1.
        if (args[0] is int)
        {
            rowNo = (int)args[0];
        }

        // Needs a game and a non-empty shared wordSelected; otherwise it only logs an error and
        // nothing is played.
        if (associatedGame != null && !string.IsNullOrEmpty(wordSelected))
        {
            // The grid reset covers every played row plus the row just played.
            List<int> _allRows = associatedGame.CurrentPlayer.playerMoves.Keys.ToList();
            _allRows.Add(rowNo);
            ResetGrid(_allRows);
            HideTilesAndSlots();

            // Bookkeeping order: the row is stored, this user is marked as the last player,
            // RoundsPerMove is reset so the next PlayOutLastWord is not blocked, gratification
            // values are set, and the move is tracked. PlayTurn runs after all of this.
            rowSelected = rowNo;
            associatedGame.LastPlayedBy = UserWrapper.Instance.SyncId;
            associatedGame.CurrentPlayer.LastPlayedMove.RoundsPerMove = 0;
            associatedGame.SetGratificationPopupValues();
            // Reads the player's score for the last played row, so it runs before PlayTurn changes
            // the game state.
            RegisterMoveTracking();
            associatedGame.PlayTurn();
            ActionSequenceManager.Instance.ToggleSequence(false);
            InitMpGameProgressBar();
        }
        else
        {
            PSGameUtil.LoggerError(nameof(GameboardScreen), nameof(OnPlayWord), "Valid word not played/ Associated State not set");
        }
    }


    /// <summary>
    /// Copies the played word, score, round and side into the row's GridRowData, hands it back to
    /// the row, and lets the row drop its ticket canvas.
    /// </summary>
    private void UpdateGridRowData(string wordPlayed, int rowIndex, string score, int roundNo, bool isOpponent = false)
    {
        GridRow[] grdRows = isOpponent ? oppGridRows : userGridRows;
        GridRowData rowData = grdRows[rowIndex].GridRowData;

        rowData.score = score;
        rowData.roundNo = roundNo;
        rowData.isOpponentRow = isOpponent;
        rowData.word = wordPlayed;

        grdRows[rowIndex].UpdateGridRowData(rowData);
        grdRows[rowIndex].CheckAndRemoveCanvasFromGameboardTicket();
    }

    /// <summary>
    /// Builds the callback that finishes a player move: it shows the bottom HUD, writes the last
    /// played word into its row, and raises the word-played and move-played events. With rowNo at
    /// -1 or lower the animation is skipped and the callback runs at once.
    /// </summary>
    private void PlayWordWithAnimation(params object[] args)
    {
        int rowNo = -1;

        if (args[0] is int)
        {
            rowNo = (int)args[0];
        }

        // Kept in the shared field so DoBeforeHide can complete the move if the screen hides
        // mid-animation, and so OnPlayWord can drop it after use.
        wordFormedAnimationCallback = new UnityEvent();
        wordFormedAnimationCallback.AddListener(() =>
        {
            if (Experiments.MoreGamesOpts == 0)
            {
                GameboardBottomHud.RaiseOnToggleGameboardBottomHud(true);
            }
            else
            {
                GameBoardBottomHudV2.RaiseOnToggleGameboardBottomHud(true);
            }
            MultiPlayerGame.LastPlayedMove set = associatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);
            // rowToRoundMapping must already hold rowNo when the callback runs.
            int roundPlayed = associatedGame.CurrentPlayer.rowToRoundMapping[rowNo];
            // Passes roundPlayed - 1 because PlayWordOnGrid adds 1 to player rounds below the cap;
            // a word played in round 3 is passed as 2 and shown as 3.
            PlayWordOnGrid(set.LastWordPlayed.ToUpper(), set.LastRowPlayed, associatedGame.CurrentPlayer.playerScores[set.LastRowPlayed], roundPlayed - 1);

            // Raises onSuccessfullWordPlayed with the same arguments, which reaches OnPlayWord and
            // plays the turn.
            RaiseOnSuccessfullWordPlayed(args);
            GameEvents.RaiseOnMovePlayed(associatedGame, true);
        });

        if (rowNo <= -1)
        {
            wordFormedAnimationCallback?.Invoke();
            return;
        }

        PlayWordFormedAnimation(wordFormedAnimationCallback, rowNo);
    }

    /// <summary>
    /// The rows to reset are the played rows plus the target row, added only if it is missing, so
    /// ResetGrid clears the target row's preview before the tiles land there.
    /// </summary>
    protected override void PlayWordFormedAnimation(UnityEvent onWordFormedComplete, int rowIndex = -1)
    {
        List<int> _unUsedRows = associatedGame.CurrentPlayer.playerMoves.Keys.ToList();
        if (!_unUsedRows.Contains(rowIndex))
        {
            _unUsedRows.Add(rowIndex);
        }

        // The sequence's OnKill invokes the passed UnityEvent, which PlayWordWithAnimation filled
        // with the move-completing listener.
        WordFormedAnimationSequence(rowIndex, _unUsedRows, () =>
        {
            onWordFormedComplete?.Invoke();
        });
    }

    /// <summary>
    /// Animates the tiles from the tile rack into the chosen row: each rises, slides over its board
    /// slot, drops with a bouncing scale, shines, and flashes a circular focus. After that come
    /// ticket and multiplier score effects, the score-slot spin and bingo feedback. Rack slot i
    /// lands on BoardSlots[i], so the word fills the row from slot 0.
    /// </summary>
    protected override void WordFormedAnimationSequence(int rowIndex, List<int> usedRows, System.Action onKill, string scoreSlotScore = "")
    {
        // Held until OnKill so scrolls and row taps are ignored for the whole animation.
        wordFormedAnimationInProgress = true;

        SoundController.instance.PlayWordSubmitSound();
        // Tiles still in the drag area, such as unplaced rack tiles, fade out while the word
        // forms.
        List<BaseUITile> inactiveUiTiles = GetTilesInDragArea();
        ResetGrid(usedRows, true);

        for (int i = 0; i < inactiveUiTiles.Count; i++)
        {
            inactiveUiTiles[i].HideWithFade(null, false);
        }

        // Positions are sampled when the tweens are built, so the board slots must already be laid
        // out.
        Sequence _sequence = DOTween.Sequence();

        List<TileRackSlot> _activeTileRackSlots = new List<TileRackSlot>(TileRack.instance.GetActiveTileRackSlots());

        var rows = userGridRows;
        // The stagger is spread over the word length. With 4 tiles, tile i rises at i * 0.075 and
        // its focus fades from 1.2 + i * 0.0625 for 0.3 s. The last tile's fade therefore ends at
        // 1.2 + 0.1875 + 0.3 = 1.6875.
        int length = _activeTileRackSlots.Count;

        // Ends up as the fade end of the last tile and anchors the ticket and score animations
        // below.
        float lastMoveEndTime = 0;
        for (int i = 0; i < _activeTileRackSlots.Count; i++)
        {
            var tile = _activeTileRackSlots[i].UiTile;
            // BoardSlots[i] must exist for every active tile, so the row needs at least as many
            // slots as the word has letters.
            Transform parent = rows[rowIndex].BoardSlots[i].transform;
            Vector3 globalParentPosition = parent.position;

            //Tile Move Up..
            _sequence.Insert(0 + i * (0.3f / length),
                tile.transform.DOMoveY(globalParentPosition.y + 250f, 0.3f));

            //Tile Move together
            _sequence.Insert((WORD_FORMED_MOVE_DELAY + i * 0.3f / length), tile.transform.DOMoveX(globalParentPosition.x, 0.3f).SetEase(Ease.OutQuad)
                .OnComplete(() => tile.TilePartile.SetActive(true)));
            // Drops the tile to the slot's height at the same time as the horizontal slide;
            // different eases on the two axes produce a curved path.
            _sequence.Insert((WORD_FORMED_MOVE_DELAY + i * 0.3f / length), tile.transform.DOMoveY(globalParentPosition.y, 0.3f)
                .SetEase(Ease.InQuad));

            // DOTween's Join starts the bounce-scale at the same time as the previously inserted
            // vertical drop.
            _sequence.Join(tile.transform.DOScale(WORD_FORMED_SCALE, 0.5f).SetEase(Ease.OutBounce));

            //Tile Shine
            _sequence.InsertCallback(0 + WORD_FORMED_FADE_SHINE_DELAY_1 * length + (i + 1) * (0.4f / length), () => tile.ShowAndFadeShine());

            //Tile Circular focus Scale up and down
            _sequence.Insert(0 + WORD_FORMED_CIRCULAR_FOCUS_DELAY_2 * length + i * (0.25f / length), tile.CircularFocus.transform.DOScale(WORD_FORMED_CIRCULAR_SCALE, 0.3f));

            // Mirrors the start time of the fade tween inserted below plus its 0.3 s duration.
            var fadeEndTime = 0 + 0.3f * length + i * (0.25f / length) + 0.3f;
            _sequence.Insert(
                0 + 0.3f * length + i * (0.25f / length), tile.CircularFocus.DOFade(0, 0.3f).OnComplete(() =>
                {
                    tile.CircularFocus.DOFade(0.6f, 0);
                    tile.CircularFocus.transform.DOScale(Vector3.zero, 0);
                    tile.TilePartile.SetActive(false);
                }));
            
            // Overwritten on each pass, so after the loop it holds the last tile's fade end.
            lastMoveEndTime = fadeEndTime;
        }

        //word formed and score shown, then bingo show or hide
        float bingoDelayTime = 0.0f;

        // The appended bingo delay lengthens the sequence so OnKill, and with it the move
        // callback, waits for the bingo feedback: 2.3 s when a full-row bingo plays, 0.5 s when
        // the bingo bar hides, 0 otherwise.
        if (associatedGame.IsBingoPossible())
        {
            if (CanPlayBingoBingoShowAnim(rowIndex))
            { 
                bingoDelayTime = 2.3f;
            }
        }
        else
        {
            //hide bingo banner and play bingo failure anim
            if (CanPlayBingoBingoHideAnim(rowIndex))
            {
                bingoDelayTime = 0.5f;
            }
        }
        
        // Starts the ticket animation when the last tile's fade begins (its end minus 0.3 s).
        CheckAndShowTicketManiaAnimation(rowIndex, lastMoveEndTime - 0.3f);
        // A collected ticket pushes later score effects back by 0.1 s (minus 0.3, plus 0.4); for
        // example, 1.6875 becomes 1.7875.
        if (LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() && CanShowTicketCollectAnimation(rowIndex))
        {
            lastMoveEndTime = lastMoveEndTime - 0.3f + 0.4f;
        }
        
        // When the runtime flag is 1, tiles whose score changes because of the slot multiplier get
        // a score animation once the word has settled.
        if (RuntimeWrapper.SpecialTileAnim.value == 1)
        {
            //find which tiles had new multiplier on them & animate these ui slots on board. (after moved to final slots)..|
            var tileScore = associatedGame.GetTileScores(MultiPlayerGame.PlayerType.PLAYER, false);
            // The multiplier data is computed for this row and the number of active tiles.
            var scoreMultiplierPosData = associatedGame.GetWordMultiplier(rowIndex, _activeTileRackSlots.Count);
            for (int i = 0; i < _activeTileRackSlots.Count; i++)
            {
                // A letter missing from the tile-score map counts as 0.
                var ch = _activeTileRackSlots[i].UiTile.Ch;
                var tileScoreI = 0;
                if (tileScore.ContainsKey(ch))
                {
                    tileScoreI = tileScore[ch];
                }

                var oldMulti = rows[rowIndex].BoardSlots[i].ScoreMultiplier;
                // Applies the slot's multiplier to the base score; only tiles where the result
                // differs from the base score animate, and they receive the multiplied value.
                var oldValue = BaseUITile.GetFinalTileScore(tileScoreI, oldMulti, scoreMultiplierPosData);
                if (tileScoreI != oldValue)
                {
                    _activeTileRackSlots[i].UiTile.PlayScoreAnimation(_sequence, lastMoveEndTime, oldValue);
                }
            }
        }

        // The score slot spins inside this sequence, and the bingo delay is appended to the
        // sequence the spin call returns.
        rows[rowIndex].ScoreSlot.RotateScoreButtonAnimation(_sequence, scoreSlotScore, true).AppendInterval(bingoDelayTime);
        // Runs right away rather than at a scheduled time; the delay appended above is what keeps
        // the sequence, and the move callback, waiting for it.
        CheckAndPlayBingoAnimation(rowIndex);
		
		// OnKill runs on completion or on Kill, so the animation flag is cleared, the drag-area
		// particles are turned off and the move is finished on every path.
		_sequence.OnKill(() =>
        {
            wordFormedAnimationInProgress = false;
            for (int i = 0; i < inactiveUiTiles.Count; i++)
            {
                inactiveUiTiles[i].TileDragAreaParticle.SetActive(false);
            }
            onKill?.Invoke();
        });
    }
    
    /// <summary>
    /// Runs only while the new leaderboard is enabled and active. A word that fills the row plays
    /// the collect animation; anything else plays the missed animation. Either way the result is
    /// tracked with the 1-based round and the row's ticket count.
    /// </summary>
    private void CheckAndShowTicketManiaAnimation(int lastRowPlayed, float delay)
    {
        if (!LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() || LeaderBoardDataManager.Instance.CurrentLeaderBoard == null || !LeaderBoardDataManager.Instance.CurrentLeaderBoard.IsLeaderBoardInActivePeriod())
        {
            return;
        }
        var ticketStatus = "";
        if (CanShowTicketCollectAnimation(lastRowPlayed))
        {
            ticketStatus = "collect";
            userGridRows[lastRowPlayed].PlayTicketCollectAnimation(delay);
        }
        else
        {
            ticketStatus = "miss";
            userGridRows[lastRowPlayed].PlayTicketMissedAnimation(delay);
        }

        Track.TrackCounter("leaderboard", associatedGame.GetGameIdForTracking(), "ticket", ticketStatus, (associatedGame.RoundNo + 1).ToString(), associatedGame.CurrentPlayer.RowToTicketCountMap[lastRowPlayed].ToString());
    }

    /// <summary>
    /// True only when the player's last move was a word (not a skip or resign) on this row and its
    /// length equals the row's shown slots; a 5-letter word on a 5-slot row collects, and on a
    /// 6-slot row it does not.
    /// </summary>
    private bool CanShowTicketCollectAnimation(int lastRowPlayed)
    {
        MultiPlayerGame.LastPlayedMove set = associatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);
        if (set.LastMoveType == MultiPlayerGame.MoveType.SKIP || set.LastMoveType == MultiPlayerGame.MoveType.RESIGN)
        {
            return false;
        }

        string wordPlayed = set.LastWordPlayed;
        int lastRowInUserGrid = set.LastRowPlayed;

        // A row that differs from the game's recorded last row never collects, so a stale index
        // cannot trigger the animation.
        if (lastRowPlayed != lastRowInUserGrid)
        {
            return false;
        }

        int noOfBoardSlots = userGridRows[lastRowInUserGrid].GridRowData.noOfBoardSlotsToBeShown;

        if (wordPlayed.Length == noOfBoardSlots)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Replays the opponent's last word: one temporary tile per letter flies from the opponent's
    /// profile image into the opponent row, with the same shine and focus timing as the player's
    /// animation. The score slot spins with the opponent's stored score. An empty word skips
    /// straight to the callback.
    /// </summary>
    public override void PlayOpponentWordFormedAnimation(UnityAction callback, KeyValuePair<int, string> lastWordPlayed)
    {
        if (string.IsNullOrEmpty(lastWordPlayed.Value))
        {
            callback?.Invoke();
            return;
        }

        // Blocks scrolling and row selection until the sequence is killed.
        wordFormedAnimationInProgress = true;

        // Stores when this animation was shown before it starts.
        associatedGame.SetLastShownTimeStamp(MultiPlayerGame.TimeStamps.LastOpponentWordFormedAnimationShownTs, PSUtil.GetCurrentTimestamp());
        SoundController.instance.PlayWordSubmitSound();

        var grdRows = oppGridRows;
        var rowNo = lastWordPlayed.Key;
        var word = lastWordPlayed.Value;
        // The round this row was played in; the letter scores are built for that round.
        var rNo = associatedGame.OpponentPlayer.rowToRoundMapping[rowNo];

        Sequence _sequence = DOTween.Sequence();
        // Clears references left from the previous animation, whose tiles were destroyed when its
        // sequence was killed.
        _animationUiTiles.Clear();
        // Letters are upper-cased before lookup, so the letter-score map needs upper-case keys.
        word = word.ToUpper();


        for (int i = 0; i < word.Length; i++)
        {
            // The prefab loads on first use through OpponentAnimUiTile.
            GameObject go = Instantiate(OpponentAnimUiTile, transform);
            UITile uiTile = go.GetComponent<UITile>();
            _animationUiTiles.Add(uiTile);
            // Rebuilt for every letter with the same round, so each tile scores as it did when the
            // opponent played.
            AssociatedGame.LBag.MakeLetterScoreMap(rNo, true);
            uiTile.Init(null, word[i].ToString(), null, associatedGame.LBag.LetterScoreMap[word[i].ToString()]);

            // Every tile starts at the profile image and flies to slot i over 0.25 s. The stagger
            // is 0.25 / word length, so tiles of a 5-letter word start 0.05 s apart.
            go.transform.position = opponentProfileImage.position;
            Transform parent = grdRows[rowNo].BoardSlots[i].transform;
            Vector3 globalParentPosition = parent.position;
            _sequence.Insert(i * (0.25f / word.Length),
                go.transform.DOMove(globalParentPosition, 0.25f).OnComplete(() => uiTile.TilePartile.SetActive(true)));
            // Joined to the move tween just inserted, so the bounce-scale starts together with the
            // flight.
            _sequence.Join(go.transform.DOScale(WORD_FORMED_SCALE, 0.5f).SetEase(Ease.OutBounce));

            // Shines and focus pulses use the same delay constants as the player's animation,
            // scaled by word length.
            _sequence.InsertCallback(WORD_FORMED_FADE_SHINE_DELAY_1 * word.Length + i * (0.4f / word.Length), () => uiTile.ShowAndFadeShine());

            _sequence.Insert(WORD_FORMED_CIRCULAR_FOCUS_DELAY_2 * word.Length + i * (0.25f / word.Length),
                    uiTile.CircularFocus.transform.DOScale(WORD_FORMED_CIRCULAR_SCALE, 0.3f));
            _sequence.Insert(0.3f * word.Length + i * (0.25f / word.Length),
                uiTile.CircularFocus.DOFade(0, 0.3f).OnComplete(() =>
                    {
                        uiTile.CircularFocus.DOFade(0.6f, 0);
                        uiTile.CircularFocus.transform.DOScale(Vector3.zero, 0);
                        uiTile.TilePartile.SetActive(false);
                    }));
        }

        int rNoi = lastWordPlayed.Key;
        // The score comes from the opponent's playerScores for the same row key.
        grdRows[rowNo].ScoreSlot.RotateScoreButtonAnimation(_sequence, associatedGame.OpponentPlayer.playerScores[rNoi], false);

        // Every path through the kill clears the animation flag and destroys the temporary tiles
        // before the callback continues the action flow.
        _sequence.OnKill(() =>
        {
            wordFormedAnimationInProgress = false;
            DestroyAnimationUiTiles();
            callback?.Invoke();
        });
    }

    /// <summary>
    /// Plays the bingo celebration over every row of one side: a staggered scale pulse and shine
    /// per row, plus, for the opponent, the moved score flying to the opponent's HUD score with a
    /// 100-point update. If building the sequence throws, the exception is logged and the callback
    /// is not invoked.
    /// </summary>
    public override void PlayBingoAnimation(UnityAction callback, bool isOpponent = false)
    {
        GridRow[] rows = isOpponent ? oppGridRows : userGridRows;

        try
        {
            Canvas canvas = null;
            CanvasGroup canvasGrp = null;
            Sequence _sequence = DOTween.Sequence();
            // These counters are captured by the closures and advanced when each callback fires,
            // not when it is scheduled. Because the scheduled times rise row by row, the n-th
            // callback of each kind handles row n.
            int scaleUpRow = 0, scaleDownRow = 0, shineEffectRow = 0;
            float scaleUpTime = BOARD_TILE_SCALE_UP_TIME, scaleDownTime = BOARD_TILE_SCALE_DOWN_TIME, shineTime = BOARD_TILE_SHINE_TIME;

            SoundController.instance.PlayTilesGlowingSound();

            // With 5 rows the callbacks fire as follows: scale-ups at 0 to 0.20, shines at 0.05 to
            // 0.25, scale-downs at 0.20 to 0.40. The scale and shine tweens themselves run outside
            // the sequence.
            for (int i = 0; i < rows.Length; i++)
            {
                _sequence.InsertCallback(scaleUpTime, () => ScaleUpGridBoardTiles(rows[scaleUpRow++]));
                scaleUpTime += TIME_GAP_BETWEEN_CONSECUTIVE_ANIMATION;

                _sequence.InsertCallback(scaleDownTime, () => ScaleDownGridBoardTiles(rows, scaleDownRow++));
                scaleDownTime += TIME_GAP_BETWEEN_CONSECUTIVE_ANIMATION;

                _sequence.InsertCallback(shineTime, () => PlayShineEffect(rows[shineEffectRow++]));
                shineTime += TIME_GAP_BETWEEN_CONSECUTIVE_ANIMATION;
            }

            if (isOpponent)
            {
                Track.TrackCounter("dialog", "", "", "bingo_opp", "view", "", "", "", "");
                // A temporary Canvas lets the moved score override sorting and draw above the
                // board; it is destroyed in OnKill.
                canvas = movedScore.gameObject.AddComponent<Canvas>();

                // At 0.5 s any in-game notification closes, the opponent's profile header is
                // highlighted and the score label becomes visible above everything.
                _sequence.InsertCallback(MOVED_SCORE_SCALE_START_TIME, () =>
             {
                 InGameNotifPanel.RaiseOnCloseInGameNotifImmediate();
                 GameboardTopHUD.RaiseOnHighlightProfileHeader(true);
                 movedScore.gameObject.SetActive(true);
                 canvas.overrideSorting = true;
                 canvas.sortingOrder = 2;
             });
                // Falls back to the label's own position when the top HUD or its opponent score
                // transform is missing, so the move then stays in place.
                var _movedScoreToPosition = movedScore.transform.position;
                if (GameboardTopHUD.Instance != null)
                {
                    if (GameboardTopHUD.Instance.OpponentScoreTransform != null)
                    {
                        _movedScoreToPosition = GameboardTopHUD.Instance.OpponentScoreTransform.position;
                    }
                }
                _sequence.Insert(MOVED_SCORE_SCALE_START_TIME, movedScore.DOScale(MOVED_SCORE_MOVE_UP_SCALE, MOVED_SCORE_SCALE_DURATION)
                    .SetEase(Ease.InOutCubic));

                _sequence.Insert(MOVED_SCORE_MOVE_START_TIME, movedScore.DOMove(_movedScoreToPosition, MOVED_SCORE_MOVE_DURATION).SetEase(Ease.OutQuad)
                    .OnStart(() => SoundController.instance.PlayScoreAddSound()));

                _sequence.Insert(MOVED_SCORE_SETTLE_START_TIME, movedScore.DOScale(Vector3.one, 0.25f));
                // The moved score grows and fades from 1.3 to 1.6; the CanvasGroup fade below
                // joins this tween's start time.
                _sequence.Insert(MOVED_SCORE_HIDE_START_TIME, movedScore.DOScale(MOVED_SCORE_FADE_SCALE, MOVED_SCORE_HIDE_DURATION));

                canvasGrp = movedScore.gameObject.AddComponent<CanvasGroup>();
                _sequence.Join(canvasGrp.DOFade(0, MOVED_SCORE_HIDE_DURATION));
                // At the same moment the top HUD score is raised by 100, but only while a game is
                // still being played.
                _sequence.InsertCallback(MOVED_SCORE_HIDE_START_TIME, () => {
                    if (StateMachineManager.Instance != null)
                    {
                        if (StateMachineManager.Instance.CurrentlyPlayedGame != null)
                            GameboardTopHUD.RaiseOnUpdateScoreWithAnimation(false, 100);
                    }
                });
            }

            // The trailing 0.9 s gives the last row's 0.15 s scale-down time to finish and
            // reparent its tiles before OnKill destroys the scale parents.
            _sequence.AppendInterval(0.9f);

            // The opponent cleanup removes the header highlight, resets the label and destroys the
            // temporary components, then the row clones go for both sides and the callback
            // continues the flow.
            _sequence.OnKill(() =>
             {
                 if (isOpponent)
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
        catch (Exception x)
        {
            PSGameUtil.LogException(nameof(GameboardScreen), "PlayOpponentBingoAnimation", "Exception in PlayOpponentBingoAnimation", x);
        }
    }


    /// <summary>
    /// Clones the scale template, moves every board tile of the row (and the ticket, when the new
    /// leaderboard is on) under the clone, and scales the clone to 1.04 over 0.15 s so the row
    /// swells as one unit.
    /// </summary>
    private void ScaleUpGridBoardTiles(GridRow row)
    {
        try
        {
            // Appended in firing order, so the list index equals the row index that
            // ScaleDownGridBoardTiles later uses.
            bingoAnimGameObjects.Add(Instantiate(boardTileScaleParent, transform));
            for (int i = 0; i < row.GridBoardTile.Count; i++)
            {
                row.GridBoardTile[i].transform.SetParent(bingoAnimGameObjects.Last().transform);
            }
            if (LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() && row.GameboardTicket != null) 
            {
                row.GameboardTicket.transform.SetParent(bingoAnimGameObjects.Last().transform);
            }
            bingoAnimGameObjects.Last().transform.DOScale(new Vector3(BOARD_TILE_SCALE_UP_VALUE, BOARD_TILE_SCALE_UP_VALUE, BOARD_TILE_SCALE_UP_VALUE), BOARD_TILE_SCALE_DURATION);
        }
        catch (Exception x)
        {
            PSGameUtil.LogException(nameof(GameboardScreen), nameof(ScaleUpGridBoardTiles), "Exception in Scaling up GridBoardTiles", x);
        }
    }

    /// <summary>
    /// Scales the row's clone back to 1. When that tween ends, each tile goes back to its own board
    /// slot's tile parent, and the ticket goes back to the last shown slot. With 5 shown slots that
    /// is BoardSlots[4].
    /// </summary>
    private void ScaleDownGridBoardTiles(GridRow[] rows, int rowNo)
    {
        try
        {
            bingoAnimGameObjects[rowNo].transform.DOScale(new Vector3(BOARD_TILE_SCALE_DOWN_VALUE, BOARD_TILE_SCALE_DOWN_VALUE, BOARD_TILE_SCALE_DOWN_VALUE), BOARD_TILE_SCALE_DURATION).OnKill(() =>
            {
                for (int i = 0; i < rows[rowNo].GridBoardTile.Count; i++)
                {
                    // Tile i returns to BoardSlots[i], so GridBoardTile must list tiles in slot
                    // order.
                    rows[rowNo].GridBoardTile[i].transform.SetParent(rows[rowNo].BoardSlots[i].ParentForUITile.transform);
                }
                if (LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() && rows[rowNo].GameboardTicket != null)
                {
                    rows[rowNo].GameboardTicket.transform.SetParent(rows[rowNo].BoardSlots[rows[rowNo].GridRowData.noOfBoardSlotsToBeShown - 1].transform);
                }
            });
        }
        catch (Exception x)
        {
            PSGameUtil.LogException(nameof(GameboardScreen), nameof(ScaleDownGridBoardTiles), "Exception in Scaling Down GridBoardTiles", x);
        }
    }

    /// <summary>
    /// Enables UIShiny on each board tile of the row, resets its parameters, and sweeps
    /// effectFactor from 0 to 1 over 1 s, disabling the component when the sweep ends. A tile
    /// without the component throws, and the catch logs it.
    /// </summary>
    private void PlayShineEffect(GridRow row)
    {
        try
        {
            const float startValue = SHINE_EFFECT_FACTOR_START_VALUE, endValue = SHINE_EFFECT_FACTOR_END_VALUE;
            for (int i = 0; i < row.GridBoardTile.Count; i++)
            {
                var shine = row.GridBoardTile[i].GetComponent<UIShiny>();
                shine.enabled = true;

                //initialize shine
                shine.effectFactor = startValue;
                shine.width = SHINE_WIDTH;
                shine.rotation = SHINE_ROTATION;
                shine.softness = SHINE_SOFTNESS;
                shine.brightness = SHINE_BRIGHTNESS;
                shine.gloss = SHINE_GLOSS;


                //effect
                DOTween.To(t => shine.effectFactor = t, startValue, endValue, SHINE_DURATION).OnComplete(() => shine.enabled = false);
            }
        }
        catch (Exception x)
        {
            PSGameUtil.LogException(nameof(GameboardScreen), nameof(PlayShineEffect), "Exception in playing Shine effect on GridBoardTiles", x);
        }
    }

    /// <summary>
    /// Hides the label and restores the rest position and scale, so the next opponent bingo starts
    /// from the same place.
    /// </summary>
    private void ResetMovedScoreRectTransform()
    {
        movedScore.gameObject.SetActive(false);

        movedScore.position = movedScorePos.position;
        movedScore.localScale = movedScorePos.localScale;
    }

    /// <summary>
    /// Called from the bingo OnKill after the rows have been scaled back down, so the tiles have
    /// already returned to their slots when the clones are destroyed.
    /// </summary>
    private void DestroyPanelForBingoAnimation()
    {
        for (int i = 0; i < bingoAnimGameObjects.Count; i++)
        {
            Destroy(bingoAnimGameObjects[i]);
        }

        bingoAnimGameObjects.Clear();
    }

    /// <summary>
    /// Destroys the temporary opponent tiles; the list is cleared at the start of the next opponent
    /// animation.
    /// </summary>
    private void DestroyAnimationUiTiles()
    {
        for (int i = 0; i < _animationUiTiles.Count; i++)
        {
            Destroy(_animationUiTiles[i].gameObject);
        }

    }
    #endregion

    #region HIDE BOARD TILES & GRID SLOTS
    /// <summary>
    /// Hides the whole player rack (tiles, slots and tile-rack slots) along with the ghost word,
    /// the hand and the swap toaster.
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
    #endregion

    #region UTILITIES + ...

    /// <summary>
    /// Updates the info button immediately, even if DoScroll then drops the request. The bool and
    /// callback travel as the params array, so DoScroll sees two arguments.
    /// </summary>
    public override void ScrollTo(BaseGameboardScreen.GAME_BOARD_SECTION section = BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE, System.Action callback = null)
    {
        bool isPlayerSide = section == BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE;
        // A single bool becomes args[0] of the params array.
        ToggleInfoButton(isPlayerSide);
        DoScroll(isPlayerSide, callback);
    }

    //On word played update current screen with current player/opponent move played...
    //This method is applicable to fix the grid based on which the played showed the letter tile on the rack
    public override int PlayOutLastWord(MultiPlayerGame.LastPlayedMove playMove, MultiPlayerGame.PlayerType type = MultiPlayerGame.PlayerType.OPPONENT)
    {
        // Records a move in the game model and returns the rack letters to the bag. It returns 0
        // on every path. A player call is skipped while RoundsPerMove is 1 or more; OnPlayWord and
        // DoBeforeHide reset it to 0.
        int movesIndex = 0;

        if (type == MultiPlayerGame.PlayerType.PLAYER && associatedGame.CurrentPlayer.LastPlayedMove.RoundsPerMove >= 1)
        {
            return movesIndex;
        }

        // Proceeds only when neither side has resigned, a move is given, and the move is not an
        // opponent's skipped turn.
        if (!associatedGame.CurrentPlayer.LastPlayedMove.ResignGame && !associatedGame.OpponentPlayer.LastPlayedMove.ResignGame
            && playMove != null && !(type == MultiPlayerGame.PlayerType.OPPONENT && playMove.SkipTurn))
        {
            if (type == MultiPlayerGame.PlayerType.PLAYER)
            {
                //for debug overlay in player mp game dump

                string _jsonText = JsonConvert.SerializeObject(associatedGame.CurrentPlayer);
                // Serialising and then deserialising with Json.NET makes a deep copy, so later
                // changes to CurrentPlayer do not alter the backup.
                associatedGame.CurrentPlayerBackUp = JsonConvert.DeserializeObject<MultiPlayerGame.PlayerMetaData>(_jsonText);

                // Syncs the player's move from the shared static word and row, then stops the swap
                // toaster from showing for this turn.
                associatedGame.SyncLastPlayedMove(type, MultiPlayerGame.MoveType.PLAY, wordSelected, rowSelected, -1);
                _canShowSwapToaster = false;
            }

            // The outer condition has already ensured playMove is not null, so the previous rack
            // is stored for every move that gets here.
            if (playMove != null)
            {
                associatedGame.CurrentPlayer.PrevRack = associatedGame.CurrentPlayer.Rack;
            }

            // The player's rack always goes back to the bag; the opponent's only in bot games.
            if (type == MultiPlayerGame.PlayerType.PLAYER)
            {
                CheckAndAssignRack(MultiPlayerGame.PlayerType.PLAYER);
            }
            else if (associatedGame != null && associatedGame.Bot && type == MultiPlayerGame.PlayerType.OPPONENT)
            {
                CheckAndAssignRack(MultiPlayerGame.PlayerType.OPPONENT);
            }
        }

        return movesIndex;
    }

    /// <summary>
    /// Writes a played word into a row. A null word becomes empty, and player rounds below the cap
    /// are shifted up by one for display. Row indices outside the array, such as -1, are ignored.
    /// </summary>
    public override void PlayWordOnGrid(string wordPlayed, int rowIndex, string score, int roundNo, bool isOpponent = false)
    {
        if (string.IsNullOrEmpty(wordPlayed))
        {
            wordPlayed = "";
        }

        var grdRows = isOpponent ? oppGridRows : userGridRows;
        // A player round of 2 is shown as 3; opponent rounds and rounds already at
        // MAX_NO_OF_ROUNDS are left unchanged.
        roundNo = ((!isOpponent) && (roundNo < MultiPlayerGame.MAX_NO_OF_ROUNDS)) ? roundNo + 1 : roundNo;

        if (rowIndex > -1 && rowIndex < grdRows.Length)
        {
            grdRows[rowIndex].PlayWord(wordPlayed, score, BoardTilePrefab, roundNo, associatedGame.GetWordMultiplier(rowIndex, wordPlayed.Length));
            UpdateGridRowData(wordPlayed, rowIndex, score, roundNo, isOpponent);
        }
    }

    /// <summary>
    /// Returns unplayed letters to the letter bag and empties the rack. Nothing happens once the
    /// last played set's round is past MAX_NO_OF_ROUNDS.
    /// </summary>
    void CheckAndAssignRack(MultiPlayerGame.PlayerType type = MultiPlayerGame.PlayerType.PLAYER)
    {
        if (associatedGame.GetLastPlayedSet(type).PlayerRoundNo > MultiPlayerGame.MAX_NO_OF_ROUNDS)
        {
            return;
        }

        string remTiles = string.Empty;
        // For the player, only tiles still sitting in a rack slot count as remaining; tiles placed
        // on the tile rack are left out.
        if (type != MultiPlayerGame.PlayerType.OPPONENT)
        {
            for (int i = 0; i < _uiTiles.Length; i++)
            {
                if (_uiTiles[i].UiSlot != null && !_uiTiles[i].UiSlot.IsEmpty)
                {
                    remTiles += _uiTiles[i].Ch;
                }
            }
        }

        string bag = associatedGame.CurrentPlayer.LetterBag;
        // A bot opponent's remaining letters and bag come from the game model instead of the UI.
        if (associatedGame.Bot && type == MultiPlayerGame.PlayerType.OPPONENT)
        {
            remTiles = associatedGame.GetRemainingCharacters();

            bag = associatedGame.OpponentPlayer.LetterBag;
        }

        // The remaining letters are appended to the bag; bag "ABC" with "XY" left saves "ABCXY"
        // and an empty rack.
        bag = bag + remTiles;

        associatedGame.SaveLetterBag(bag, type);
        associatedGame.SaveRack(string.Empty, type);
    }
    #endregion 

    #region Change UI Based on Player moves played
    /// <summary>
    /// PLAYER rebuilds the rack, OPPONENT hides it, and NONE changes nothing.
    /// </summary>
    public override void ChangeUI(MultiPlayerGame.PlayerType type)
    {
        if (type == MultiPlayerGame.PlayerType.NONE)
        {
            return;
        }
        else if (type == MultiPlayerGame.PlayerType.OPPONENT)
        {
            HideTilesAndSlots();
        }
        else
        {
            InitUISlotsAndRack();
        }
    }

    #endregion

    #region Word Selected Setup along with logic to check played set for both player/opponent

    void GenerateGrid()
    {
        InitUserGrid();
        InitOppGrid();
    }

    /// <summary>
    /// Builds every player row from GridData: the slot count, the multiplier per position, and the
    /// word, score and round from playerMoves (an empty word and round -1 for unplayed rows). It
    /// then replays the stored words onto the grid. An exception is logged and leaves the grid
    /// partly built.
    /// </summary>
    protected override void InitUserGrid()
    {
        try
        {
            for (int i = 0; i < userGridRows.Length; i++)
            {
                GridRowData grdRowData = new GridRowData();
                grdRowData.rowIndex = i;
                // A row's slot count is the length of its GridData list, and each entry is cast to
                // int as that position's multiplier.
                grdRowData.noOfBoardSlotsToBeShown = associatedGame.GridData[i].Count;
                grdRowData.isOpponentRow = false;
                if (associatedGame.CurrentPlayer.playerMoves.ContainsKey(grdRowData.rowIndex))
                {
                    grdRowData.word = associatedGame.CurrentPlayer.playerMoves[grdRowData.rowIndex];
                    grdRowData.score = associatedGame.CurrentPlayer.playerScores[grdRowData.rowIndex];
                    grdRowData.roundNo = associatedGame.CurrentPlayer.rowToRoundMapping[grdRowData.rowIndex];
                }
                else
                {
                    grdRowData.word = string.Empty;
                    grdRowData.score = string.Empty;
                    grdRowData.roundNo = -1;
                }

                Dictionary<int, int> multiplierData = new Dictionary<int, int>();

                for (int j = 0; j < associatedGame.GridData[i].Count; j++)
                {
                    multiplierData[j] = (int)associatedGame.GridData[i][j];
                }

                grdRowData.scoreMultiplierPosData = multiplierData;

                userGridRows[i].Init(grdRowData);
            }

            List<int> _activeRows = associatedGame.CurrentPlayer.playerMoves.Keys.ToList();
            // On a finished game, or once the last round has been played, every stored move is
            // replayed; otherwise only PlayerRoundNo of them.
            int movesPlayed = (associatedGame.GameOver || associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo == MultiPlayerGame.MAX_NO_OF_ROUNDS)
                ? MultiPlayerGame.MAX_NO_OF_ROUNDS : associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo;

            Dictionary<int, int> rowToRoundWiseMapping = associatedGame.CurrentPlayer.rowToRoundMapping;

            // Bounded by both limits, in playerMoves key order; with movesPlayed 2 and three
            // stored rows only the first two keys are written.
            for (int e = 0; e < movesPlayed && _activeRows.Count > e; e++)
            {
                int rIndex = -1;

                if (_activeRows.Count > e)
                {
                    rIndex = _activeRows[e];
                }

                if (rIndex <= -1) continue;

                int roundPlayed = rowToRoundWiseMapping[rIndex];

                GridRowData gridRowData = userGridRows[rIndex].GridRowData;
                // Passes roundPlayed - 1 because PlayWordOnGrid adds one back for player rows.
                PlayWordOnGrid(gridRowData.word, gridRowData.rowIndex, gridRowData.score, roundPlayed - 1);
            }
        }
        catch (Exception x)
        {
            PSGameUtil.LogException(nameof(GameboardScreen), nameof(InitUserGrid), "Fix issue with grid data : Exception is ", x);
        }
    }

    /// <summary>
    /// Builds the opponent rows like the player's, but movesPlayed decides how many stored opponent
    /// words are revealed right away. One word is held back when the opponent word-formed animation
    /// is still due, so PlayOpponentWordFormedAnimation can reveal it later.
    /// </summary>
    void InitOppGrid()
    {
        try
        {
            List<int> _activeRows = associatedGame.OpponentPlayer.playerMoves.Keys.ToList();

            int movesPlayed = 0;

            // This branch applies to a finished game (completed, won or lost status, and game over
            // or last round played).
            if ((associatedGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.CompletedState
                || associatedGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.GameWonState
                || associatedGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.GameLostState)
                    && (associatedGame.GameOver || associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo == MultiPlayerGame.MAX_NO_OF_ROUNDS))
            {
                // If the result screen was not viewed yet, the status is win or loss, and the
                // animation is still due, the last word is held back (PlayerRoundNo - 1);
                // otherwise everything is shown.
                if (associatedGame.CurrentPlayer.PlayerResultScreenView == 0
                    && associatedGame.CurrentPlayer.GameStatus != StateMachineManager.GameStates.CompletedState && associatedGame.ShouldShowOpponentWordFormedAnimation())
                {
                    movesPlayed = associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo - 1;
                }
                else
                {
                    movesPlayed = MultiPlayerGame.MAX_NO_OF_ROUNDS;
                }
            }
            else
            {
                // In a running game the same rule applies: with PlayerRoundNo 3 and a pending
                // animation, only 2 moves are replayed.
                if (associatedGame.ShouldShowOpponentWordFormedAnimation())
                {
                    movesPlayed = associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo - 1;
                }
                else
                {
                    movesPlayed = associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo;
                }
            }

            for (int i = 0; i < oppGridRows.Length; i++)
            {
                GridRowData grdRowData = new GridRowData();
                grdRowData.rowIndex = i;
                grdRowData.noOfBoardSlotsToBeShown = associatedGame.GridData[i].Count;
                grdRowData.isOpponentRow = true;
                if (associatedGame.OpponentPlayer.playerMoves.ContainsKey(grdRowData.rowIndex))
                {
                    grdRowData.word = associatedGame.OpponentPlayer.playerMoves[grdRowData.rowIndex];
                    grdRowData.score = associatedGame.OpponentPlayer.playerScores[grdRowData.rowIndex];
                    grdRowData.roundNo = associatedGame.OpponentPlayer.rowToRoundMapping[grdRowData.rowIndex];
                }
                else
                {
                    grdRowData.word = string.Empty;
                    grdRowData.score = string.Empty;
                    grdRowData.roundNo = -1;
                }

                Dictionary<int, int> multiplierData = new Dictionary<int, int>();

                for (int j = 0; j < associatedGame.GridData[i].Count; j++)
                {
                    multiplierData[j] = (int)associatedGame.GridData[i][j];
                }

                grdRowData.scoreMultiplierPosData = multiplierData;

                // Unplayed rows and rows whose round is at or past movesPlayed get Init with the
                // extra true argument; with movesPlayed 2, a row played in round 2 gets it and a
                // row from round 1 does not. When everything is revealed, every row uses the plain
                // Init.
                if (movesPlayed != MultiPlayerGame.MAX_NO_OF_ROUNDS && (grdRowData.roundNo == -1 || grdRowData.roundNo >= movesPlayed))
                {
                    oppGridRows[i].Init(grdRowData, true);
                }
                else
                {
                    oppGridRows[i].Init(grdRowData);
                }
            }

            Dictionary<int, int> rowToRoundWiseMapping = associatedGame.OpponentPlayer.rowToRoundMapping;

            // Opponent rounds are passed without an offset because PlayWordOnGrid shifts only
            // player rounds.
            for (int i = 0; i < movesPlayed && _activeRows.Count > i; i++)
            {
                int rIndex = -1;

                if (_activeRows.Count > i)
                {
                    rIndex = _activeRows[i];
                }

                if (rIndex <= -1) continue;

                int roundPlayed = rowToRoundWiseMapping[rIndex];

                GridRowData gridRowData = oppGridRows[rIndex].GridRowData;
                PlayWordOnGrid(gridRowData.word, gridRowData.rowIndex, gridRowData.score, roundPlayed, true);
            }
        }
        catch (Exception x)
        {
            PSGameUtil.LogException(nameof(GameboardScreen), nameof(InitOppGrid), "Fix issue with grid data", x);
        }
    }
    #endregion

    #region PREFAB SPAWN/HIDE/DESTROY/LETTER BAG

    //Basic UI refreshed after round change..
    void OnRoundChanged(params object[] args)
    {
        // Only the header text depends on the round here; the rack and grid are refreshed
        // elsewhere.
        if (associatedGame != null)
        {
            InitRoundInfoHeaderText();
        }
    }

    #endregion

    #region TILES SWAP

    /// <summary>
    /// Refused while tiles fly in, on a finished game, outside the player's turn, or while the burn
    /// animation runs. With an empty rack the HUD shows swap prompt 3. Otherwise the swap is either
    /// paid for with a rewarded video, taken as a free swap, or bought with coins once the free
    /// swaps are used up.
    /// </summary>
    protected override void Swap(bool isW2Swap = false)
    {
        // Checked before prompts are hidden, so a refused swap leaves the prompts as they are.
        if (tileFlyAnimationSequenceInProgres) return;

        if (associatedGame.GameOver || !associatedGame.IsMyTurn())
        {
            return;
        }

        if (isPlayingSwapAnimation) return;

        CheckAndHideContextualPrompt();
        CheckAndHideHandAnimationFromTile();
        CheckAndHideContextualSwapToaster();
        SoundController.instance.PlayTapSound();

        // Only tiles sitting in rack slots are swapped; tiles on the tile rack are left out.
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
            if (Experiments.MoreGamesOpts == 0)
            {
                GameboardBottomHud.instance.ShowSwapContextualPrompt(3);
            }
            else
            {
                GameBoardBottomHudV2.Instance.ShowSwapContextualPrompt(3);
            }
            return;
        }

        string track_f = "free_swap";
        // The rewarded-video path returns right after starting the ad; the swap happens only if
        // the reward event fires, using the tile list captured now.
        if (isW2Swap)
        {
            track_f = "w2e_swap";
            // The handler removes itself from the static rewarded-video event when it runs.
            void OnRewardedForSwap()
            {
                // Unsubscribes before swapping so a later reward from another ad does not swap
                // again.
                GamesAdsManager.OnSuccessfullRewardedVideoWatched -= OnRewardedForSwap;
                PerformSwap(noOfLettersToSwap, uiTiles, track_f, isW2ESwap: true);
            }
            GamesAdsManager.OnSuccessfullRewardedVideoWatched += OnRewardedForSwap;
            GamesAdsManager.instance.ShowRewardedVideoAd();
            Track.TrackCounter("dialog", "", "", "w2e", "success", "w2e_swap", "", "", "");
            return;
        }

        // With MaxFreeSwapsAllowed of 1, the first swap (NoofSwapsUsed 0) is free and the second
        // one costs MaximumCoinsForSwap. Too few coins opens the mini store without swapping.
        if (associatedGame.CurrentPlayer.NoofSwapsUsed >= MultiPlayerGame.MaxFreeSwapsAllowed)
        {
            if (Economy.Instance.TotalCoins < MultiPlayerGame.MaximumCoinsForSwap)
            {
                UIController.instance.ShowMiniStorePopup(false, "ooc");
                return;
            }
            // Coins are taken and the paid counter rises before the animation, while NoofSwapsUsed
            // rises only in PerformSwap's completion callback.
            Economy.instance.SubtractCoins(MultiPlayerGame.MaximumCoinsForSwap, "spend", "swap", "", "");
            CoinsCounter.RaiseOnRefreshEconomy(false, -1);
            track_f = "paid_swap";

            associatedGame.CurrentPlayer.NoOfPaidSwapsUsed += 1;
        }
        PerformSwap(noOfLettersToSwap, uiTiles, track_f);
    }

    /// <summary>
    /// Sends the outgoing letters to the game, burns the tiles, then re-letters them with the
    /// replacements and flies them back in. It saves the new rack, updates the swap counters,
    /// recomputes the player's moves and tracks the swap.
    /// </summary>
    void PerformSwap(int noOfLettersToSwap, List<BaseUITile> uiTiles, string track_f, bool isW2ESwap = false)
    {
        // Outgoing letters are concatenated in tile order; tile i later receives the i-th
        // replacement letter.
        string lettersToAppendInLetterBag = string.Empty;
        for (int i = 0; i < noOfLettersToSwap; i++)
        {
            lettersToAppendInLetterBag += uiTiles[i].Ch;
        }

        // The returned string needs at least noOfLettersToSwap letters, each present in the
        // letter-score map.
        string lettersToSwap = associatedGame.FetchLettersToSwap(noOfLettersToSwap, lettersToAppendInLetterBag);

        PlayTilesBurnAnimation(uiTiles, () =>
        {
            for (int i = 0; i < noOfLettersToSwap; i++)
            {
                string ch = lettersToSwap[i].ToString();
                uiTiles[i].ReInitTileChar(ch, associatedGame.LBag.LetterScoreMap[ch].ToString());
            }

            PlayTileFlyInAnimation(uiTiles);

            // Reads a tile from every rack slot, so every slot must hold a tile by the time the
            // burn animation finishes.
            StringBuilder newRack = new StringBuilder();
            for (int i = 0; i < _uiSlots.Length; i++)
            {
                newRack.Append(_uiSlots[i].UiTile.Ch);
            }

            associatedGame.SaveRack(newRack.ToString(), MultiPlayerGame.PlayerType.PLAYER);
            // The counters change only after the burn animation completes, so a swap cut off
            // before that point is not counted here.
            associatedGame.CurrentPlayer.NoofSwapsUsed += 1;
            if (isW2ESwap)
            {
                associatedGame.CurrentPlayer.NoOfW2ESwapsUsedPerRound += 1;
                associatedGame.CurrentPlayer.NoOfW2ESwapsUsed += 1;
                Track.TrackCounter("game", associatedGame.GetGameIdForTracking(), "swap_w2e", "grant", "",
                    (associatedGame.RoundNo + 1).ToString(), associatedGame.GetOpponentRefId(), "", "");
                Track.TrackCounter("dialog", "", "", "w2e", "grant", "w2e_swap", "", "", "");
            }

            Game.GameInstance.SetTotalSwapUsed();
            associatedGame.ResetSelfMovesForTurn();
            // The player's moves for the new rack are recomputed with the argument 7 after the old
            // ones are reset.
            MoveManager.Instance.ComputeMovesForGame(associatedGame, MoveManager.MoveType.PLAYER, 7, null);
            SwapButton.RaiseOnSwapButtonShown(associatedGame);
            SwapButtonNew.RaiseOnSwapButtonShown(associatedGame);

            // The tracking value is "outgoing,incoming", for example "QXZ,EAT".
            var track_s = lettersToAppendInLetterBag + "," + lettersToSwap;
            Track.TrackCounter("game", associatedGame.GetGameIdForTracking(), "powerup_use", "swap", track_f,
                (associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo + 1).ToString(), associatedGame.GetOpponentRefIdForTracking(), "", "");
            Track.TrackCounter("game", associatedGame.GetGameIdForTracking(), "swap", track_s, track_f,
                (associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo + 1).ToString(), associatedGame.GetOpponentRefIdForTracking(), "", "");
            AdjustEventManager.FireAdjustEvent("ADJUST_SWAP_EVENT_TOKEN", "swap_used", null);
            // Saves the game so the new rack and counters persist.
            PSGameUtil.RequestSaveContent(associatedGame.mpGameDataManager, true);
            CheckAndShowWordContextualPrompt();
        }, true);
    }

    #endregion

    #region Resign/Skip Functions

    /// <summary>
    /// Destroying the manager's board triggers OnDestroy, which removes the static subscriptions.
    /// The manager then forgets both the game and the board.
    /// </summary>
    public void OpenDebugMenu()
    {
        Destroy(StateMachineManager.Instance.MainGameBoard.gameObject);

        StateMachineManager.Instance.CurrentlyPlayedGame = null;
        StateMachineManager.Instance.MainGameBoard = null;
    }

    /// <summary>
    /// The progress bar is rebuilt right after the game records the resignation.
    /// </summary>
    void ResignGame()
    {
        associatedGame.Resign();
        InitMpGameProgressBar();
    }

    /// <summary>
    /// The game records the skip first; the unplayed rack then returns to the bag, the previews are
    /// cleared and the progress bar is rebuilt.
    /// </summary>
    void SkipTurn()
    {
        associatedGame.SkipCurrentTurn();

        Game.GameInstance.SetTotalSkipsUsed();

        CheckAndAssignRack(MultiPlayerGame.PlayerType.PLAYER);

        ResetGrid(new List<int>(associatedGame.CurrentPlayer.playerMoves.Keys.ToList()));
        InitMpGameProgressBar();
    }
    #endregion

    #region GRAPHICS QUALITY UPDATE
    /// <summary>
    /// Ignored while the event system is disabled, and during the FTUE bot game (opponent
    /// "%BOT%^1") before the FTUE games are completed and while it is running. With popups open the
    /// base class handles the press; otherwise the board is left for the game-modes screen (solo
    /// bot) or the home screen.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        if (UIController.instance != null && UIController.instance.IsEventSystemDisabled())
        {
            return;
        }
        if (associatedGame.IsFTUEGame && associatedGame.GetOpponentRefId().Equals("%BOT%^1") && !FTUEManager.Instance.isFTUEPlayed("ftueGamesCompleted") && !associatedGame.GameOver)
        {
            return;
        }

        if (Popups.Count > 0)
        {
            base.HardwareBackButtonPressed();
        }
        else
        {
            GameboardBonusSlotsPrompt.RaiseOnHideGameboardBonusSlotsPrompt();
            SoundController.instance.PlayTapSound();
            if (associatedGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
            {
                PSScreenManager.ShowScreen<GameModesScreen>();
            }
            else
            {
                UIController.instance.ShowHomeScreen();
            }

            Track.TrackCounter("game", associatedGame.GetGameIdForTracking(), "back", "", "", "", associatedGame.GetOpponentRefIdForTracking(), "", "");
        }
    }
    #endregion

    #region THINKING UI & PROGRESS BAR
    /// <summary>
    /// Only forwards the toggle through the shared event.
    /// </summary>
    public override void ShowThinkingUI(bool showUI = false, string uiText = "")
    {
        RaiseOnThinkinUIToggle(showUI, uiText);
    }
    #endregion

    #region DESTROY GAMEBOARD
    /// <summary>
    /// Settles everything before the screen hides: a pending word-formed callback is run so the
    /// move is completed, and running fly-in or burn sequences are killed with completion. Action
    /// sequences, coroutines and prompts are stopped, and the board is reset to the player side.
    /// </summary>
    public override void DoBeforeHide()
    {
        if (wordFormedAnimationCallback != null)
        {
            wordFormedAnimationCallback?.Invoke();
        }

        // Kill(true) completes the sequence before killing it, so its completion callbacks still
        // run.
        if (tileFlyAnimationSequenceInProgres)
        {
            tileFlyAnimationSequence.Kill(true);
            tileFlyAnimationSequenceInProgres = false;
        }

        if (isPlayingSwapAnimation)
        {
            tileBurnAnimationSequence.Kill(true);
        }

        if (ActionSequenceManager.Instance != null)
        {
            if (associatedGame != null
                && associatedGame.CurrentPlayer != null
                && associatedGame.CurrentPlayer.LastPlayedMove != null)
            {
                // Reset so that PlayOutLastWord is not blocked on the next visit.
                associatedGame.CurrentPlayer.LastPlayedMove.RoundsPerMove = 0;
            }

            // Killing every action sequence may leave input disabled, so the event system is
            // switched back on right after.
            ActionSequenceManager.Instance.KillAllSequences();
            GameEvents.RaiseOnToggleEventSystem(true);
        }

        StopAllCoroutines();
        ToggleActivityTracker(false);
        HideTilesAndSlots();
        HideLetterRackContextualPrompt();

        // The reset is wrapped in its own try, so an exception here is logged without stopping the
        // rest of the hide.
        try
        {
            _currentPosition = BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE;
            SetGameboardScrollPosition(0);
        }
        catch (Exception x)
        {
            PSGameUtil.LogException(nameof(GameboardScreen), nameof(DoBeforeHide), "Exception when resetting the gamebaord to player side :", x);
        }

        stateMachineManagerInstance = null;
    }
    #endregion

    #region Bingo Click Info
    /// <summary>
    /// Opens the bingo help popup only in games where a bingo is possible.
    /// </summary>
    public void BingoInfoButtonClicked()
    {
        if (!associatedGame.IsBingoPossible())
        {
            return;
        }
        Track.TrackCounter("game", associatedGame.GetGameIdForTracking(), "bingo", AssociatedGame.RoundNo.ToString(), "", "", "", "", "");
        PSScreenManager.ShowPopup<HowToPlayMiniPopup>(4);
        BaseGameboardScreen.ToggleActivityTracker(true);
    }
    /// <summary>
    /// SoloOpts non-zero in a solo-bot game selects the solo how-to-play popup; every other case
    /// uses the mini popup.
    /// </summary>
    public void InfoButtonClicked()
    {
        Track.TrackCounter("game", AssociatedGame.GetGameIdForTracking(), "how_to_play", AssociatedGame.RoundNo.ToString(), "", "", "", "", "");
        if (Experiments.SoloOpts != 0 && AssociatedGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            PSScreenManager.ShowPopup<SoloSeriesHowToPlayPopup>();
        }
        else
        {
            PSScreenManager.ShowPopup<HowToPlayMiniPopup>();
        }
        BaseGameboardScreen.ToggleActivityTracker(true);
    }
    /// <summary>
    /// Starts playing the current rack word on the tapped row: it records the move, scrolls to the
    /// player side, then runs the word-formed animation and hides the bottom HUD. It is ignored
    /// while a scroll or word animation runs.
    /// </summary>
    private void OnWordSelectedOnGrid(params object[] args)
    {
        if (gameboardScrollInProgress || wordFormedAnimationInProgress)
            return;

        isWordPlacedOnRack = false;
        int rowIndex = -1;

        if (args.Length == 1)
        {
            rowIndex = (int)args[0];
        }

        // Any argument count other than one stores -1, which later skips the animation and runs
        // the completion callback at once.
        rowSelected = rowIndex;

        // Input stays disabled from here; the flow re-enables it outside this method (DoBeforeHide
        // does so when the screen hides).
        GameEvents.RaiseOnToggleEventSystem(false);
        // The move is recorded before the scroll, so the game holds the new word when the
        // animation callback reads the last played set.
        PlayOutLastWord(associatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER), MultiPlayerGame.PlayerType.PLAYER);

        // The flags checked at the top are the same ones DoScroll checks, so this callback is not
        // dropped.
        ScrollTo(BaseGameboardScreen.GAME_BOARD_SECTION.PLAYER_SIDE, () =>
        {
            PlayWordWithAnimation(rowIndex);
            if (Experiments.MoreGamesOpts == 0)
            {
                GameboardBottomHud.RaiseOnToggleGameboardBottomHud(false);
            }
            else
            {
                GameBoardBottomHudV2.RaiseOnToggleGameboardBottomHud(false);
            }
        });
    }

    /// <summary>
    /// Sends move tracking with the player's score for the last played row; that row must be a key
    /// in playerScores.
    /// </summary>
    private void RegisterMoveTracking()
    {
        MultiPlayerGame.LastPlayedMove move = associatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);
        string score = string.Empty;

        score = associatedGame.CurrentPlayer.playerScores[move.LastRowPlayed];

        associatedGame.SendMoveTracking(move, score);
    }
    #endregion

    #region WORD PROMPT
    /// <summary>
    /// Decides which hint the next coroutine run may show, then restarts the coroutine even when
    /// both flags are false. The ghost word is for bot, non-solo games with an empty tile rack, an
    /// easy rack index, fewer than 7 turns and the player's turn. The tile shake starts from turn 7
    /// on the player's turn with an empty rack.
    /// </summary>
    private void CheckAndShowWordContextualPrompt()
    {
        var _activeTilesCount = TileRack.instance.GetActiveTileRackSlots().Count;
        bool shouldShowWordPrompt = associatedGame.Bot && associatedGame.GetGameType != MultiPlayerGame.GameType.SOLO_BOT && _activeTilesCount == 0
                                && (D0TileRackData.InitialRacksIndex < RuntimeWrapper.EasyRackCount)
                                && Game.GameInstance.TotalTurnCount < 7
                                && associatedGame.CurrentPlayer != null
                                && associatedGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.PlayerTurnState;

        // At turn 7 with an empty tile rack on the player's turn, the shake applies; at turn 6 in
        // a solo-bot game neither flag is set.
        bool shouldShowFormValidPrompt = _activeTilesCount == 0 && Game.GameInstance.TotalTurnCount >= 7
                                && associatedGame.CurrentPlayer != null
                                && associatedGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.PlayerTurnState;

        // Cleared on each check before the pending hint is cancelled.
        forceShowWordContextualPrompt = false;
        CheckAndHideContextualPrompt();

        // The previous run is stopped just above, so at most one pending hint coroutine exists at
        // a time.
        wordHelpContextualPromptCoroutine = StartCoroutine(WordHelpContextualPrompt(shouldShowWordPrompt, shouldShowFormValidPrompt));
    }

    /// <summary>
    /// Delay before a hint: 2 s when no game instance or config list with at least two entries
    /// exists. Otherwise it comes from config entry 1, by total turns: up to 1 uses [0], up to 6
    /// uses [1], up to 15 uses [2], and later turns use [3]. For example, turn 10 reads [1][2].
    /// </summary>
    float GetWordPromptDuration()
    {
        if (Game.GameInstance == null || RuntimeWrapper.GhostLetterDurationNew == null || RuntimeWrapper.GhostLetterDurationNew.Count < 2)
        {
            return 2.0f;
        }

        // The inner list at index 1 needs four values for the late-turn lookups.
        int rackClass = 1;
        if (Game.GameInstance.TotalTurnCount <= 1) return RuntimeWrapper.GhostLetterDurationNew[rackClass][0];
        if (Game.GameInstance.TotalTurnCount <= 6) return RuntimeWrapper.GhostLetterDurationNew[rackClass][1];
        if (Game.GameInstance.TotalTurnCount <= 15) return RuntimeWrapper.GhostLetterDurationNew[rackClass][2];

        return RuntimeWrapper.GhostLetterDurationNew[rackClass][3];
    }

    /// <summary>
    /// Waits the configured delay. The ghost-word path shows the word if the tile rack is still
    /// empty, waits another 1.5 s in early turns, then shows the hand on the word's first letter if
    /// the rack is still empty. The form-valid path tracks the prompt and shakes the tiles.
    /// </summary>
    private IEnumerator WordHelpContextualPrompt(bool showWordPrompt, bool showFormValidPrompt)
    {
        bool _isTileRackEmpty;
        yield return new WaitForSeconds(GetWordPromptDuration());

        if (showWordPrompt)
        {
            // Re-checked after each wait, so placing a tile during the delay cancels that step.
            _isTileRackEmpty = IsTileRackEmpty();
            if (_isTileRackEmpty)
            {
                ShowWordPrompt(0);
            }

            // For turn 7 or later the hand follows the ghost word immediately.
            if (Game.GameInstance.TotalTurnCount <= 6)
            {
                yield return new WaitForSeconds(1.5f);
            }

            _isTileRackEmpty = IsTileRackEmpty();
            if (_isTileRackEmpty)
            {
                ShowWordPrompt(1);
            }
        }
        else if (showFormValidPrompt)
        {
            Track.TrackCounter("dialog", associatedGame.GetGameIdForTracking(), "", "play_prompt", "view", associatedGame.RoundNo.ToString(), Game.GameInstance.TotalTurnCount.ToString());
            PlayTilesShakeAnimation();
        }

        // Clears the handle when the coroutine ends normally.
        wordHelpContextualPromptCoroutine = null;
    }

    /// <summary>
    /// Shakes the tiles now and once more after the configured idle delay; only the delayed shake
    /// can be cancelled.
    /// </summary>
    private void PlayTilesShakeAnimation()
    {
        StartCoroutine(ShakeAnimation());
        tileShakeAnimationDelayed = StartCoroutine(ShakeAnimation(RuntimeWrapper.IdleAnimationGameboard.delay));
    }

    /// <summary>
    /// Shakes every rack tile once after the delay; a delay of 0 still waits for WaitForSeconds
    /// before shaking.
    /// </summary>
    IEnumerator ShakeAnimation(float delay = 0.0f)
    {
        yield return new WaitForSeconds(delay);

        foreach (BaseUITile tile in _uiTiles)
        {
            tile.Shake();
        }
    }

    /// <summary>
    /// Step 0 shows the ghost word on a contextual rack that is created once as the parent's last
    /// child, so it draws on top. Step 1 puts the hand on the first rack tile whose letter matches
    /// the word's first letter. For example, rack "TRAECSD" and word "CARE" give index 4.
    /// </summary>
    private void ShowWordPrompt(int stepNumber)
    {
        string _wordToShow = GetWordToShowForWordPrompt();

        switch (stepNumber)
        {
            case 0:
                if (!string.IsNullOrEmpty(_wordToShow))
                {
                    // Created once and kept, so later prompts reuse the same rack.
                    if (contextualTileRackArea == null)
                    {
                        contextualTileRackArea = Instantiate(ContextualTileRackPrefabGetter, contextualTileRackParent).GetComponent<ContextualTileRack>();
                        var parentTransform = contextualTileRackArea.transform.parent;
                        var childCount = parentTransform.childCount;
                        // The new rack becomes the last sibling of its parent.
                        contextualTileRackArea.transform.SetSiblingIndex(childCount - 1);
                    }

                    contextualTileRackArea.ShowWord(_wordToShow);

                    Track.TrackCounter("gratification", AssociatedGame.GetGameIdForTracking(), AssociatedGame.RoundNo.ToString(), "ghost_tile", _wordToShow, AssociatedGame.CurrentPlayer.Rack, Game.GameInstance.TotalTurnCount.ToString());
                }
                else
                {
                    PSGameUtil.LoggerError(nameof(GameboardScreen), nameof(ShowWordPrompt), "Incorrect rack, incorrect word to show. Please fix the issue.");
                }

                break;
            case 1:
                if (!string.IsNullOrEmpty(_wordToShow))
                {
                    // The rack string is rebuilt from tile order, so the found index is also the
                    // index into _uiTiles.
                    string _tileRack = string.Empty;
                    foreach (BaseUITile uiTile in _uiTiles)
                    {
                        _tileRack += uiTile.Ch;
                    }
                    // IndexOf returns -1 when no tile holds that letter, and then no hand is
                    // shown.
                    int index = _tileRack.IndexOf(_wordToShow[0]);
                    if (index >= 0)
                    {
                        ShowHandAnimationOnTile(index);
                    }
                }
                break;
            default:
                PSGameUtil.LoggerError(nameof(GameboardScreen), nameof(ShowWordPrompt), "Something went wrong : Please fix the issue");
                break;
        }
    }

    /// <summary>
    /// Cached on the current player: the word is computed from the played rows only while the
    /// stored prompt is empty, so later calls in the same turn return the same word.
    /// </summary>
    private string GetWordToShowForWordPrompt()
    {
        if (string.IsNullOrEmpty(associatedGame.CurrentPlayer.WordPrompt))
        {
            List<int> _activeRows = associatedGame.CurrentPlayer.playerMoves.Keys.ToList();
            associatedGame.CurrentPlayer.WordPrompt = ClassifiedDictionaryScriptableObject.GetContextualWordPrompt(associatedGame, _activeRows);
        }

        return associatedGame.CurrentPlayer.WordPrompt;
    }

    /// <summary>
    /// A single hand object is created on first use and reused. When OnBoardingOpts is non-zero it
    /// is mirrored by adding 180 degrees around the y axis. A call while a hand animation plays is
    /// ignored. tileIndex must be within _uiTiles.
    /// </summary>
    protected override void ShowHandAnimationOnTile(int tileIndex, float showPathAfter = -1.0f, Image swipePath = null)
    {
        if (isPlayingHandAnimation) return;

        if (_hand == null)
        {
            _hand = Instantiate(HandPrefab, transform);
            _hand.transform.SetAsLastSibling();
            if (Experiments.OnBoardingOpts != 0)
            {
                Vector3 _handRotation = _hand.transform.eulerAngles;
                _handRotation = new Vector3(_handRotation.x, _handRotation.y + 180, _handRotation.z); // rotate hand on y axis
                _hand.transform.eulerAngles = _handRotation;
            }
        }

        // The completion callback clears this tile reference and the playing flag, then hides the
        // ghost-word prompt.
        currentHandAnimatedTile = _uiTiles[tileIndex];
        currentHandAnimatedTile.ShowHandAnimationOnThisTile(_hand, dragThresholdPointA.position, showPathAfter, swipePath, () =>
        {
            currentHandAnimatedTile = null;
            isPlayingHandAnimation = false;
            CheckAndHideContextualPrompt();
        });

        isPlayingHandAnimation = true;
    }

    /// <summary>
    /// Creates a new pulsing hand for each call and hands it to the row's score slot; an index of
    /// -1, used when no row scored, does nothing.
    /// </summary>
    private void ShowHandPulseAnimationOnScoreSlot(int gridRowIndex)
    {
        if (gridRowIndex < 0) return;

        GameObject _hand = Instantiate(PulsingHandPrefab, transform);
        _hand.transform.SetAsLastSibling();
        userGridRows[gridRowIndex].ScoreSlot.RegisterHandPulseAnimation(_hand);
    }

    /// <summary>
    /// Hides the ghost word if it is showing and stops both the pending hint coroutine and the
    /// delayed shake; the immediate shake is not stopped.
    /// </summary>
    private void CheckAndHideContextualPrompt()
    {
        if (contextualTileRackArea != null && contextualTileRackArea.IsShowingWord)
        {
            contextualTileRackArea.Hide();
        }

        // The handle is cleared so the next check starts fresh.
        if (wordHelpContextualPromptCoroutine != null)
        {
            StopCoroutine(wordHelpContextualPromptCoroutine);
            wordHelpContextualPromptCoroutine = null;
        }

        if (tileShakeAnimationDelayed != null)
        {
            StopCoroutine(tileShakeAnimationDelayed);
        }
    }

    /// <summary>
    /// Only acts while a hand animation is flagged, so the tile reference is set whenever this
    /// runs.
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
    /// True only when every tile-rack slot reports empty.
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
    #endregion

    #region COINS COUNTER JEWEL NOTIF.
    /// <summary>
    /// Optionally waits 5 s, asks the counter whether the dot may show, and then lets a forced hide
    /// override the answer before setting the Dot state.
    /// </summary>
    private IEnumerator ShowCoinsCounterJewelNotif(bool waitForJewelNotif = false, bool forceHideJewelNotif = false)
    {
        if (waitForJewelNotif)
        {
            yield return new WaitForSeconds(5.0f);
        }

        bool canShowJewelNotif = coinsCounterObj.CanShowJewelNotif();

        if (forceHideJewelNotif)
        {
            canShowJewelNotif = false;
        }

        coinsCounterObj.SetJewelNotifState(JewelNotifType.Dot, canShowJewelNotif);
    }
    #endregion

    #region MPGameProgressBar
    /// <summary>
    /// Initialises the bingo bar with the number of played rows when a bingo is still possible, or
    /// when the game is over and was a bingo game for the current player; otherwise the bar is
    /// hidden.
    /// </summary>
    private void CheckAndShowBingoProgressBar()
    {
        bool isBingoPossible = associatedGame.IsBingoPossible();

        if ((associatedGame.GameOver && associatedGame.isBingoGame(associatedGame.CurrentPlayer)) || isBingoPossible)
        {
            _bingoUIComponent.Init(associatedGame.CurrentPlayer.playerMoves.Count);
        }
        else
        {
            _bingoUIComponent.ToggleBingoProgressBar(false);
        }
    }

    /// <summary>
    /// At most one of the two animations plays, and neither plays when the row does not match the
    /// recorded last row.
    /// </summary>
    public override void CheckAndPlayBingoAnimation(int lastRowPlayed)
    {
        if (CanPlayBingoBingoShowAnim(lastRowPlayed))
        {
            int usedRows = associatedGame.CurrentPlayer.playerMoves.Count;
            Vector2 posA = (Vector2)dragThresholdPointA.transform.position;
            // The bingo animation starts from the drag threshold point and receives the count of
            // played rows and the played row.
            _bingoUIComponent.PlayBingoAnimation(lastRowPlayed, posA, usedRows, userGridRows[lastRowPlayed]);
      
        }
        else if (CanPlayBingoBingoHideAnim(lastRowPlayed))
        {
            _bingoUIComponent.PlayBingoHideAnimation();
        }
    }

    /// <summary>
    /// True only for a word move on the recorded row that fills all its shown slots, and only in a
    /// game where a bingo is possible.
    /// </summary>
    private bool CanPlayBingoBingoShowAnim(int lastRowPlayed)
    {
        MultiPlayerGame.LastPlayedMove set = associatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);
        if (set.LastMoveType == MultiPlayerGame.MoveType.SKIP || set.LastMoveType == MultiPlayerGame.MoveType.RESIGN)
        {
            return false;
        }

        string wordPlayed = set.LastWordPlayed;
        int lastRowInUserGrid = set.LastRowPlayed;

        if (!associatedGame.IsBingoPossible() || lastRowPlayed != lastRowInUserGrid)
        {
            return false;
        }

        int noOfBoardSlots = userGridRows[lastRowInUserGrid].GridRowData.noOfBoardSlotsToBeShown;

        if (wordPlayed.Length == noOfBoardSlots)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The opposite check, without the bingo-possible condition: skips and resigns hide the bar, a
    /// mismatched row logs and returns false, a full row returns false, and a shorter word (4
    /// letters on a 5-slot row) returns true.
    /// </summary>
    private bool CanPlayBingoBingoHideAnim(int lastRowPlayed)
    {
        MultiPlayerGame.LastPlayedMove set = associatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);
        string wordPlayed = set.LastWordPlayed;
        int lastRowInUserGrid = set.LastRowPlayed;

        if (set.LastMoveType == MultiPlayerGame.MoveType.SKIP || set.LastMoveType == MultiPlayerGame.MoveType.RESIGN)
        {
            return true;
        }

        if (lastRowPlayed != lastRowInUserGrid)
        {
            PSGameUtil.LoggerError(nameof(GameboardScreen), nameof(CanPlayBingoBingoHideAnim), "Something went wrong : Please fix the issue in Word Formed animation");
            return false;
        }

        int noOfBoardSlots = userGridRows[lastRowInUserGrid].GridRowData.noOfBoardSlotsToBeShown;

        if (wordPlayed.Length == noOfBoardSlots)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Re-initialises the bar from the current game state.
    /// </summary>
    private void InitMpGameProgressBar()
    {
        _mpGameProgressBar.Init(associatedGame);
    }

    /// <summary>
    /// Refreshes the progress bar from the game; with animation, it then plays the bar's round animation
    /// (UpdateProgressBar: the current round's dot grows and its number fades in).
    /// </summary>
    public void UpdateMpProgressBar(bool withAnimation)
    {
        InitMpGameProgressBar();
        if (withAnimation) _mpGameProgressBar.UpdateProgressBar();
    }

    /// <summary>
    /// The height of the scrolling gameboard area, which the word-of-the-day popup covers.
    /// </summary>
    public float GetWotdPopupHeight()
    {
        // Reads the rect height of the ScrollRect's own transform.
        return ((RectTransform)scrollRect.transform).rect.height;
    }

    /// <summary>
    /// World position of the ScrollRect's transform.
    /// </summary>
    public Vector3 GetGameboardPosition()
    {
        return scrollRect.transform.position;
    }

    #endregion
    #region CONTEXTUAL SWAP TOASTER
    /// <summary>
    /// Fills the debug info with sample words from the generated moves. Index 0 counts as the
    /// highest score, the last entry as the lowest, and the entry at Count / 2 as the average
    /// (index 2 of 5). It then lets the swap toaster proceed.
    /// </summary>
    private void OnMovesGeneratedForSelf(MultiPlayerGame multiPlayerGame)
    {

        // Moves generated for any other game are ignored.
        if (associatedGame != null && associatedGame == multiPlayerGame)
        {
            // Without debug info or generated moves the toaster flag stays unchanged.
            if (associatedGame.DebugMultiPlayerGameInfo == null || associatedGame.PossibleMovesForSelf == null
                || associatedGame.PossibleMovesForSelf.Count == 0)
            {
                return;
            }

            associatedGame.DebugMultiPlayerGameInfo.HighestScoreWord = associatedGame.PossibleMovesForSelf[0].WordSelected;
            associatedGame.DebugMultiPlayerGameInfo.LowestScoreWord = associatedGame.PossibleMovesForSelf[associatedGame.PossibleMovesForSelf.Count - 1].WordSelected;
            associatedGame.DebugMultiPlayerGameInfo.AverageScoreWord = associatedGame.PossibleMovesForSelf[associatedGame.PossibleMovesForSelf.Count / 2].WordSelected;

            _canShowSwapToaster = true;
        }
    }

    private void CheckAndShowContextualSwapToaster()
    {
        // No toaster while the easy-rack index is below EasyRackCount, while one is already
        // pending, or when the player cannot afford a paid swap.
        if (D0TileRackData.InitialRacksIndex < RuntimeWrapper.EasyRackCount || _contextualSwapToasterCoroutine != null)
        {
            return;
        }
        
        if (Economy.Instance.TotalCoins < MultiPlayerGame.MaximumCoinsForSwap)
        {
            return;
        }

        // Seeds the flag from the game so an earlier move generation is not missed; otherwise
        // OnMovesGeneratedForSelf sets it later.
        _canShowSwapToaster = associatedGame.AreMovesGenerated(MoveManager.MoveType.PLAYER);

        _contextualSwapToasterCoroutine = StartCoroutine(ContextualSwapToastersCoroutine());
    }

    /// <summary>
    /// The coroutine is stopped only while it is still running; the HUD prompt is hidden in every
    /// case.
    /// </summary>
    private void CheckAndHideContextualSwapToaster()
    {
        if (_isContextualSwapToasterCoroutineRunning && _contextualSwapToasterCoroutine != null)
        {
            StopCoroutine(_contextualSwapToasterCoroutine);
            _contextualSwapToasterCoroutine = null;
            _isContextualSwapToasterCoroutineRunning = false;
        }

        if (Experiments.MoreGamesOpts == 0)
        {
            GameboardBottomHud.instance.HideSwapContextualPrompt();
        }
        else
        {
            GameBoardBottomHudV2.Instance.HideSwapContextualPrompt();
        }
    }

    /// <summary>
    /// Waits frame by frame for generated moves, then offers at most one of three swap toasters,
    /// each at most twice per game. Toaster 0 comes after 3 s when the rack has no vowels. Toaster
    /// 1 comes after 2 more seconds when the longest possible word is under 5 letters and row 2, 3
    /// or 4 is free. Toaster 2 comes after 5 more seconds.
    /// </summary>
    private IEnumerator ContextualSwapToastersCoroutine()
    {
        _isContextualSwapToasterCoroutineRunning = true;

        while (!_canShowSwapToaster)
        {
            yield return null;
        }

        // The code below indexes entries 0 to 2, so a list with fewer than three entries ends the
        // coroutine here.
        if (associatedGame.TotalSwapToastersOfTypeShown != null && associatedGame.TotalSwapToastersOfTypeShown.Count < 3)
        {
            yield break;
        }

        yield return new WaitForSeconds(3f);

        int toasterIndex = 0;

        // For example, rack "BCDFGHK" has no vowels, so toaster 0 shows 3 s after moves are ready,
        // if it has been shown fewer than 2 times.
        if (!Util.HasVowels(associatedGame.CurrentPlayer.Rack) && associatedGame.TotalSwapToastersOfTypeShown[toasterIndex] < 2)
        {
            if (Experiments.MoreGamesOpts == 0)
            {
                GameboardBottomHud.instance.ShowSwapContextualPrompt(toasterIndex);
            }
            else
            {
                GameBoardBottomHudV2.Instance.ShowSwapContextualPrompt(toasterIndex);
            }
            associatedGame.TotalSwapToastersOfTypeShown[toasterIndex]++;
            _contextualSwapToasterCoroutine = null;
            _isContextualSwapToasterCoroutineRunning = false;
            yield break;
        }

        yield return new WaitForSeconds(2f);
        toasterIndex = 1;

        List<int> usedRows = new List<int>(associatedGame.CurrentPlayer.playerMoves.Keys.ToList());

        // Needs both short words only and at least one of rows 2, 3 and 4 still unplayed.
        if (associatedGame.LargestPossibleWordLengthForSelf < 5
            && (!usedRows.Contains(2) || !usedRows.Contains(3) || !usedRows.Contains(4))
            && associatedGame.TotalSwapToastersOfTypeShown[toasterIndex] < 2)
        {
            if (Experiments.MoreGamesOpts == 0)
            {
                GameboardBottomHud.instance.ShowSwapContextualPrompt(toasterIndex);
            }
            else
            {
                GameBoardBottomHudV2.Instance.ShowSwapContextualPrompt(toasterIndex);
            }
            associatedGame.TotalSwapToastersOfTypeShown[toasterIndex]++;
            _contextualSwapToasterCoroutine = null;
            _isContextualSwapToasterCoroutineRunning = false;
            yield break;
        }

        // Reached 10 s after the moves were ready.
        yield return new WaitForSeconds(5f);
        toasterIndex = 2;

        if (associatedGame.TotalSwapToastersOfTypeShown[toasterIndex] < 2)
        {
            if (Experiments.MoreGamesOpts == 0)
            {
                GameboardBottomHud.instance.ShowSwapContextualPrompt(toasterIndex);
            }
            else
            {
                GameBoardBottomHudV2.Instance.ShowSwapContextualPrompt(toasterIndex);
            }
            associatedGame.TotalSwapToastersOfTypeShown[toasterIndex]++;
            _contextualSwapToasterCoroutine = null;
            _isContextualSwapToasterCoroutineRunning = false;
        }
    }
    #endregion
    #region Solo Series

    /// <summary>
    /// Sends an extra view event only for solo-bot games.
    /// </summary>
    private void CheckAndSendSoloSeriesGameViewTracking()
    {
        if (associatedGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            Track.TrackCounter("game", associatedGame.GetGameIdForTracking(), "view", "solo_series", "", "solo", associatedGame.GetOpponentRefIdForTracking());
        }
    }
    #endregion

    #region LetterRack Contextual Prompt

    /// <summary>
    /// Empty words are ignored; otherwise it plays the dictionary tap sound, tracks the tap and
    /// opens the popup for the word and side.
    /// </summary>
    private void ShowDictionaryPopup(string word, bool isOpponent)
    {
        if (string.IsNullOrEmpty(word))
        {
            return;
        }

        SoundController.instance.PlayDictionaryTapSound();
        Track.TrackCounter("game", associatedGame.GetGameIdForTracking(), "word_tap", word, "", "", "", "");
        PSScreenManager.ShowPopup<DictionaryPopup>(word, isOpponent);
    }

    /// <summary>
    /// Creates the prompt once under the gameboard at the rack prompt position and reuses it.
    /// MAX_LENGTH fills "{length}" with the longest row, so a maxLength of 6 reads "... a 6 letter
    /// word". Other types show an empty text, and FORM_VALID_WORD is tracked when the config asks
    /// for it.
    /// </summary>
    private void ShowLetterRackContextualPrompt(GameboardLetterRackContextualPrompt.ContextualPromptType type, int maxLength, int wordLength)
    {
        if (_gameboardLetterRackContextualPrompt == null)
        {
            GameObject _letterRackContextPrompt = Instantiate(GameboardLetterRackContextualPromptPrefabGetter, gameboardTransform);
            RectTransform letterRackPromptRectTransform = _letterRackContextPrompt.GetComponent<RectTransform>();
            RectTransform scrollRectTransform = scrollRect.GetComponent<RectTransform>();
            letterRackPromptRectTransform.transform.position = _letterRackContextualRackTransform.position;

            _gameboardLetterRackContextualPrompt = _letterRackContextPrompt.GetComponent<GameboardLetterRackContextualPrompt>();
        }

        if (type == GameboardLetterRackContextualPrompt.ContextualPromptType.MAX_LENGTH)
        {
            _gameboardLetterRackContextualPrompt.ShowPrompt("Oops! Can’t play greater than a {length} letter word".Replace("{length}", maxLength.ToString()), type);
            Track.TrackCounter("dialog", AssociatedGame.GetGameIdForTracking(), "", "rows_filled_prompt", AssociatedGame.RoundNo.ToString(),
                wordLength.ToString());
        }
        else
        {
            _gameboardLetterRackContextualPrompt.ShowPrompt(string.Empty, type);
            if (type == GameboardLetterRackContextualPrompt.ContextualPromptType.FORM_VALID_WORD && RuntimeWrapper.PlayYourMoveTracking.sendTracking)
            {
                Track.TrackCounter("dialog", associatedGame.GetGameIdForTracking(), "", "play_prompt", associatedGame.RoundNo.ToString());
            }
        }
    }

    /// <summary>
    /// Does nothing before the prompt has been created.
    /// </summary>
    private void HideLetterRackContextualPrompt()
    {
        if (_gameboardLetterRackContextualPrompt != null)
        {
            _gameboardLetterRackContextualPrompt.HidePrompt();
        }
    }
    #endregion

    #region Top HUD Test
    /// <summary>
    /// Forwards the counter value from the event without the -1 used at show time.
    /// </summary>
    private void InitCoinsCounter(int value)
    {
        coinsCounterObj.Init(value, false);
    }

    /// <summary>
    /// Reacts only while a gameboard is the top-most tweened screen. When a popup appears, prompts
    /// and the hand are hidden and the bottom HUD goes away; V2 stays visible when a more-games
    /// popup is on top. When a popup closes, the word prompt restarts unless a sequence is playing,
    /// and the HUD returns for games still running.
    /// </summary>
    private void OnPopupShown(bool isShown)
    {
        if (!(PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen))
            return;

        if (isShown)
        {
            CheckAndHideContextualPrompt();
            CheckAndHideHandAnimationFromTile();
            HideLetterRackContextualPrompt();
            if (Experiments.MoreGamesOpts == 0)
            {
                GameboardBottomHud.RaiseOnToggleGameboardBottomHud(false);
            }
            else
            {
                if (!IsMoreGamesPopupTopMost())
                {
                    GameBoardBottomHudV2.RaiseOnToggleGameboardBottomHud(false);
                }
            }
        }
        else
        {
            if (!ActionSequenceManager.Instance.IsAnySequenceInPlay())
            {
                CheckAndShowWordContextualPrompt();
            }
            if (Experiments.MoreGamesOpts == 0)
            {
                GameboardBottomHud.RaiseOnToggleGameboardBottomHud(!associatedGame.GameOver);
            }
            else
            {
                GameBoardBottomHudV2.RaiseOnToggleGameboardBottomHud(!associatedGame.GameOver);
            }
        }
    }

    /// <summary>
    /// Matches either more-games popup type as the top-most base screen.
    /// </summary>
    private bool IsMoreGamesPopupTopMost()
    {
        return (PSScreenManager.GetTopMostBaseScreen() is GameboardMoreGamesPopup || PSScreenManager.GetTopMostBaseScreen() is MoreGamesPopupNew);
    }

    /// <summary>
    /// Only scrolls to the opponent's side are tracked.
    /// </summary>
    private void SendGameboardScrollTracking(params object[] args)
    {
        bool isPlayerSide = false;

        if (args.Length != 0)
        {
            isPlayerSide = (bool)args[0];
        }

        if (!isPlayerSide)
        {
            Track.TrackCounter("game", associatedGame.GetGameIdForTracking(), "opponents_board", "", "", "", associatedGame.GetOpponentRefIdForTracking(), "", "");
        }
    }

    /// <summary>
    /// On a finished game the back button only shows a toaster pointing at the results button;
    /// otherwise it leaves for the game-modes screen (solo bot) or the home screen.
    /// </summary>
    private void BackButtonClicked()
    {
        if (associatedGame.GameOver)
        {
            Track.TrackCounter("dialog", associatedGame.GetGameIdForTracking(), "", "game_review", "back", "", "", "", "");
            UIController.instance.ShowToaster("Tap on “Back to Results” to exit gameboard", Toaster.Type.INFO, 1.0f, null);
        }
        else
        {
            Track.TrackCounter("game", associatedGame.GetGameIdForTracking(), "back", "", "", "", associatedGame.GetOpponentRefIdForTracking(), "", "");
            if (associatedGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
            {
                PSScreenManager.ShowScreen<GameModesScreen>();
            }
            else
            {
                UIController.instance.ShowHomeScreen();
            }
        }
    }
    #endregion

    #region Clean code
    /// <summary>
    /// Mirrors SubscribeEvents handler for handler, so a destroyed board no longer receives any of
    /// the static events.
    /// </summary>
    void UnSubscribeEvents()
    {
        BaseGameboardScreen.onSuccessfullTilePlacement -= OnTilePlaced;
        BaseGameboardScreen.onUiTileClicked -= OnUiTileClicked;
        BaseGameboardScreen.onSuccessfullWordPlayed -= OnPlayWord;

        BaseGameboardScreen.OnSwapClicked -= Swap;
        BaseGameboardScreen.OnRecallClicked -= Recall;
        BaseGameboardScreen.OnShuffleClicked -= Shuffle;

        BaseGameboardScreen.OnResignClicked -= ResignGame;
        BaseGameboardScreen.OnSkipTurnClicked -= SkipTurn;
        BaseGameboardScreen.onGameboardScrolled -= DoScroll;
        BaseGameboardScreen.onGameboardScrolled -= CheckForPromptsOnGamebaordScroll;
        BaseGameboardScreen.onGameboardScrolled -= ToggleInfoButton;
        BaseGameboardScreen.onGameboardScrolled -= SendGameboardScrollTracking;

        GameEvents.onRoundChanged -= OnRoundChanged;
        BaseGameboardScreen.onWordSelected -= OnWordSelectedOnGrid;
        BaseGameboardScreen.DoRegisterBoardTileInPool -= AddBoardTilesInPool;

        GameEvents.OnSelfMovesGenerated -= OnMovesGeneratedForSelf;

        GridRow.OnGridRowTouched -= ShowDictionaryPopup;
        PSScreenManager.OnPopupShown -= OnPopupShown;

        BaseGameboardScreen.OnInitCoinsCounter -= InitCoinsCounter;
        GameboardTopHUD.OnBackButtonClicked -= BackButtonClicked;
        BaseGameboardScreen.OnDebugPlayWord -= DebugPlayWord;
        BaseGameboardScreen.OnSimulateWinLossEvent -= SimulateWinLossEvent;
    }

    /// <summary>
    /// Destruction is the only place the static subscriptions are removed.
    /// </summary>
    protected override void OnDestroy()
    {
        UnSubscribeEvents();
    }
    #endregion


    #region Debug Tools
    /// <summary>
    /// Opens the debug popup for the game being played, but not while an action sequence runs or
    /// when no game is current.
    /// </summary>
    public void OnDebugInfoClicked()
    {
        MultiPlayerGame inProgressGame = StateMachineManager.Instance.CurrentlyPlayedGame;
        if (ActionSequenceManager.Instance.IsAnySequenceInPlay() || inProgressGame == null)
        {
            return;
        }
        PSScreenManager.ShowPopup<GameboardDebugPopup>(inProgressGame);
        BaseGameboardScreen.ToggleActivityTracker(true);
    }

    /// <summary>
    /// Plays a chosen move for a row without animation. NONE picks a random move, LOSS the worst
    /// and any other type the best. A null move does nothing. The word is recorded like a tap,
    /// written to the grid, and the top HUD score and the word-played events are raised.
    /// </summary>
    private void DebugPlayWord(int _rowIndex)
    {
        MultiPlayerGame.Move _move;
        if (associatedGame.GameSimulationType == MultiPlayerGame.GameSimulationTypeEnum.NONE)
        {
            _move = associatedGame.GetRandomMoveForRow(_rowIndex);
        }
        else if (associatedGame.GameSimulationType == MultiPlayerGame.GameSimulationTypeEnum.LOSS)
        {
            _move = associatedGame.GetWorstPossibleMoveForRow(_rowIndex);
        }
        else
        {
            _move = associatedGame.GetBestPossibleMoveForRow(_rowIndex);
        }

        if (_move == null)
            return;

        // The shared pair is set first because PlayOutLastWord syncs the move from these static
        // fields.
        wordSelected = _move.WordSelected;
        rowSelected = _rowIndex;

        // Playing words again.
        PlayOutLastWord(associatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER), MultiPlayerGame.PlayerType.PLAYER);

        // Reads the score for whatever row the last played set reports after the sync; int.Parse
        // below needs it to be a numeric string.
        string score = associatedGame.CurrentPlayer.playerScores[associatedGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER).LastRowPlayed];
        // _move.RoundPlayed is shifted up by one in PlayWordOnGrid while below the cap.
        PlayWordOnGrid(wordSelected, _rowIndex, score, _move.RoundPlayed);
        GameboardTopHUD.RaiseOnUpdateScoreWithAnimation(true, int.Parse(score));
        // Raises onSuccessfullWordPlayed, which reaches OnPlayWord and plays the turn.
        RaiseOnSuccessfullWordPlayed(_rowIndex);
        GameEvents.RaiseOnMovePlayed(associatedGame, true);

        // disabling yellow colour on dropdown on every score change
        GridRow[] rows = userGridRows;
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i].ScoreSlot.ToggleButtonOnScoreSlot(false);
        }
    }

    /// <summary>
    /// Offered only in bot games before any round has been played (RoundNo 0).
    /// </summary>
    public void SimulateWinLossClicked()
    {
        if (!associatedGame.Bot || associatedGame.RoundNo > 0) return;
        PSScreenManager.ShowPopup<GameboardSimulateWinLossPopup>(associatedGame);
    }

    /// <summary>
    /// Starts a simulated game from row 0. Each later InitUISlotsAndRack on a running game
    /// auto-plays the next row through PlayWordForSimulatedGame, until the index reaches
    /// MAX_NO_OF_ROUNDS; with 5 rounds, rows 0 to 4 are played.
    /// </summary>
    private void SimulateWinLossEvent()
    {
        GameSimulationIndex = -1;

        //Set playBingo with opposite game negation since this is being checked in a negating way in GetRandomMoveForRow.
        if (associatedGame.GameSimulationType == MultiPlayerGame.GameSimulationTypeEnum.WIN)
        {
            associatedGame.playBingo = false;
        }
        else
        {
            associatedGame.playBingo = true;
        }

        // Moves the index from -1 to 0 so the first automatic play targets row 0.
        GameSimulationIndex++; //For first row.
        DebugPlayWordAutomatically();
    }


    /// <summary>
    /// Runs only during a simulation and below the round cap.
    /// </summary>
    private void PlayWordForSimulatedGame()
    {
        if (GameSimulationIndex != -1 && GameSimulationIndex < MultiPlayerGame.MAX_NO_OF_ROUNDS)
        {
            DebugPlayWordAutomatically();
        }
    }

    /// <summary>
    /// Forces a bot move for each simulated play, then advances the index to the next row.
    /// </summary>
    private void DebugPlayWordAutomatically()
    {
        associatedGame.ForceBotMovePerGame = true;
        DebugPlayWord(GameSimulationIndex);
        GameSimulationIndex++;
    }

    /// <summary>
    /// Turns the score-slot button back on for every player row when a new rack is laid out on a
    /// running game.
    /// </summary>
    private void ToggleScoreSlotButtons()
    {
        GridRow[] rows = userGridRows;
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i].ScoreSlot.ToggleButtonOnScoreSlot(true);
        }
    }
    #endregion
}
