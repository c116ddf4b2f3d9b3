using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using ZallaVan;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Implements IPointerClickHandler so that, in the non-zero OnBoardingOpts variant, a tap on empty
/// board space can bring the ghost-word prompt forward. Most other work runs through the static
/// events wired in Awake.
/// </summary>
public class GameboardFtueScreenV2 : BaseGameboardScreen, IPointerClickHandler
{
    #region SERIALIZED_FIELDS

    /// <summary>
    /// SetGameboardScrollPosition writes horizontalNormalizedPosition to this rect: 0 shows the
    /// player side and 1 shows the opponent side.
    /// </summary>
    [SerializeField] private ScrollRect scrollRect;
    /// <summary>
    /// Uses the same row indices as userGridRows and is initialised from the same GridData rows, so
    /// an opponent word for row N lands on a layout matching the player's row N.
    /// </summary>
    [SerializeField] private GridRow[] oppGridRows;
    /// <summary>
    /// Passed as the swipe path only on the first hand animation of the screen's lifetime; later
    /// hand animations omit it once handPathShown is set.
    /// </summary>
    [SerializeField] private Image handPath;

    [SerializeField] private AssetBundleReference<Sprite> _bgImageAssetBundleReference;

    [SerializeField] private WELRERENImage _backgroundImage;

    [SerializeField] private Transform opponentProfileImage;

    [SerializeField] private GameObject[] _opponentScoreBoards;

    /// <summary>
    /// InitProgressBar colours the first N images green, where N is the number of rows that already
    /// hold tiles.
    /// </summary>
    [SerializeField] private WELRERENImage[] _ftueProgressBarImages;
    [SerializeField] private WELRERENText _roundText;
    [SerializeField] private CoinsCounter _coinsCounter;
    
    /// <summary>
    /// Activated only in variant 0 when the rack still reads THIN, and hidden again as soon as the
    /// swap button is clicked.
    /// </summary>
    [SerializeField] private GameObject _pulsatingHand;
    [SerializeField] private Transform contextualTileRackParent;
    [SerializeField] private Transform gameboardTransform;

    
    /// <summary>
    /// World position copied onto the letter-rack prompt when ShowLetterRackContextualPrompt first
    /// instantiates it.
    /// </summary>
    [SerializeField] private Transform _letterRackContextualRackTransform;
    
    /// <summary>
    /// Enabled only while the tapping hand is shown (swap or submit); StopHandTapAnimation disables
    /// it together with the hand.
    /// </summary>
    [SerializeField] private Animator handAnimationController;
    /// <summary>
    /// Reparented at run time: under the bottom HUD for the swap tap, or under a row's score slot
    /// for the submit tap.
    /// </summary>
    [SerializeField] private GameObject tappingHand;
    
    /// <summary>
    /// Hashed once so that every SetTrigger call uses the integer id instead of hashing the trigger
    /// name again.
    /// </summary>
    private static readonly int SWAP_ANIMATION_TRIGGER = Animator.StringToHash("SwapAnimationTrigger");
    private static readonly int SUBMIT_ANIMATION_TRIGGER = Animator.StringToHash("SubmitAnimationTrigger");
    
    [Space]
    [Header("SWAP BUTTON REFERENCES")]
    [SerializeField] private GameObject freeSwap1;
    /// <summary>
    /// Second free-swap badge. Its gradient switches to disabledColor after one free swap is spent;
    /// both badges hide once the free swaps run out and the coin cost is shown instead.
    /// </summary>
    [SerializeField] private GameObject freeSwap2;
    [SerializeField] private WELRERENText freeSwap2Text;
    [SerializeField] private GameObject coin;
    [SerializeField] private WELRERENText valueText;
    /// <summary>
    /// Hidden on PostShow and at the start of every word-formed animation; only SetupSwapButton
    /// turns it back on.
    /// </summary>
    [SerializeField] private Button swapButton;
    [SerializeField] private UIGradientColor enabledColor;
    [SerializeField] private UIGradientColor disabledColor;
    /// <summary>
    /// Alpha 1 marks the swap button as available, and 0.5 is used after a swap in the preset
    /// rounds.
    /// </summary>
    [SerializeField] private CanvasGroup swapButtonCanvasGroup;
    
    [Space]
    [Header("User Info")]
    [SerializeField] private WELRERENText userName;
    [SerializeField] private ProfileImage userImage;
    [SerializeField] private WELRERENText score;

    [Space]
    [Header("Spotlight References")]
    [SerializeField] private RectTransform tileDragAreaRectTransform;
    [SerializeField] private RectTransform tileRackAreaRectTransform;

    /// <summary>
    /// Row 0 receives the round-3 word (PlayWordFormedAnimation stores its score as the third-round
    /// score). Rows 1 and 2 receive the words of rounds 1 and 2, which InitGridData replays by
    /// using the round number as the row index.
    /// </summary>
    private static readonly int[] rowIndices = new int[] {0, 1, 2};

    /// <summary>
    /// Last non-empty word read from the rack. It is also read later by the delayed
    /// ShowWordOnGridWithDelay and by the word-multiplier check in WordFormedAnimationSequence, so
    /// it must stay valid until those run.
    /// </summary>
    private string wordSelected;
    /// <summary>
    /// Counts swaps made while a preset word is in play; Swap refuses to run once it exceeds 1, and
    /// GetWordFromRack disables swapping at that point.
    /// </summary>
    private int swapUsed = 0;
    /// <summary>
    /// Empty means round 3 free play; any other value is the word the player must form.
    /// GetWordFromRack, Swap and SetupSwapButton branch on that difference.
    /// </summary>
    private string wordToBePlayedInThisTurn;

    /// <summary>
    /// Indexes indicesForHandAnimationPerTurn, which has three entries; ShowHandAnimation stops
    /// showing the hand once this reaches 3.
    /// </summary>
    private int handAnimationTurn = 0;
    /// <summary>
    /// Tile indices the guiding hand may target this turn, tried in list order.
    /// EnableNextLetterTileMovement unlocks only the first of them that still sits in a filled
    /// drag-area slot.
    /// </summary>
    private List<int> indicesToShowHandAnimationThisTurn;

    /// <summary>
    /// Letters dealt by the preset first swap; they come from Item3 of the manager's word tuple and
    /// must cover every tile in the drag area at swap time.
    /// </summary>
    private string firstSwapLetters;
    private bool canUseSwap = false;
    /// <summary>
    /// Set before the burn animation and cleared only when the fly-in finishes, so a second swap
    /// tap during the animation is ignored.
    /// </summary>
    private bool isSwapAnimationPlaying = false;

    private FtueUiTile currentHandAnimatedFTUETile;
    /// <summary>
    /// Becomes true after the first hand animation so the swipe path is shown only once.
    /// </summary>
    private new bool handPathShown = false;
    
    private Sequence wordFormedAnimation;
    /// <summary>
    /// Temporary opponent tiles created for the opponent animation; DestroyAnimationUiTiles
    /// destroys them, and the list is cleared when the next opponent animation starts.
    /// </summary>
    private List<GameObject> _animationUiTiles = new List<GameObject>();
    private GameObject opponentAnimUITilePrefab;

    /// <summary>
    /// Candidate rows for the current rack word, rebuilt in GetWordFromRack and read later by
    /// ShowWordOnGridWithDelay.
    /// </summary>
    private List<int> unUsedRows;
    private int lastRowPlayed;
    private GameObject _lastUiTileSuccessfullyPlaced;

    /// <summary>
    /// Re-evaluated on every access. With OnBoardingOpts 0 row 0 has its triple-letter cell in the
    /// middle; in the other variant it is in the last cell. Rows 1 and 2 are the same in both
    /// layouts.
    /// </summary>
    private Dictionary<int, List<ScoreMultiplier>> GridData =>
        Experiments.OnBoardingOpts == 0 ? _gridData : _gridDataV2;

    #endregion SERIALIZED_FIELDS

    #region EVENTS

    /// <summary>
    /// Static, so every live instance and any other class can raise it; Awake attaches
    /// GetWordFromRack and ShowHandAnimationPostTurnV2 to it.
    /// </summary>
    public static Action onTilePlaced;
    public static void RaiseOnTilePlaced()
    {
        onTilePlaced?.Invoke();
    }

    
    /// <summary>
    /// The first argument selects the mode: "showAnimation" plays the word-formed animation on the
    /// row given as a string in the second argument, and any other value resets the board for the
    /// current round.
    /// </summary>
    public static OnReintGameBoard onReintGameBoardEvent;
    public delegate void OnReintGameBoard(params object[] args);
    public static void RaiseOnReintGameBoard(params object[] args)
    {
        onReintGameBoardEvent?.Invoke(args);
    }

    public static Action OnSuccessfulTilePlaced;

    public static void RaiseOnSuccessfulTilePlaced()
    {
        OnSuccessfulTilePlaced?.Invoke();
    }

    /// <summary>
    /// Private to this class, but RaiseOnScrollFtueGameboard exposes it so callers can request a
    /// forced scroll with an optional callback.
    /// </summary>
    private static Action<GAME_BOARD_SECTION, Action> onScrollFtueGameboard;

    public static void RaiseOnScrollFtueGameboard(GAME_BOARD_SECTION section, Action callback = null)
    {
        onScrollFtueGameboard?.Invoke(section, callback);
    }

    /// <summary>
    /// Raised with a completion action; the word argument is passed on to
    /// PlayOpponentWordFormedAnimation, which picks the word to animate itself.
    /// </summary>
    private static Action<UnityAction, KeyValuePair<int, string>> onPlayOpponentWordFormedAnim;
    public static void RaiseOnPlayOpponentWordFormedAnim(UnityAction action, KeyValuePair<int, string> word = default)
    {
        onPlayOpponentWordFormedAnim?.Invoke(action, word);
    }
    
    private static Action onChangeFtueUiAction;
    public static void RaiseOnChangeFtueUiAction()
    {
        onChangeFtueUiAction?.Invoke();
    }
    
    public static OnGetLetterScoreForCharacter onGetLetterScoreForCharacter;
    public delegate int OnGetLetterScoreForCharacter(char character);
    /// <summary>
    /// Returns null when nothing is subscribed. With several subscribers a multicast delegate
    /// returns the last handler's result.
    /// </summary>
    public static int? RaiseonGetLetterScoreForCharacter(char character)
    {
        return onGetLetterScoreForCharacter?.Invoke(character);
    }

    /// <summary>
    /// Position i pairs with letterScore[i] in MakeLetterScoreMap, so the two arrays must keep the
    /// same A-to-Z order and length.
    /// </summary>
    public string[] letters = new string[]
    {
        "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", 
        "V", "W", "X", "Y", "Z"
    };
    
    #endregion EVENTS

    #region BACKGROUND_FETCH_LOAD

    /// <summary>
    /// Loads the prefab on first access and caches it. If the loader returns null, the next access
    /// tries again.
    /// </summary>
    private GameObject OpponentAnimUiTile
    {
        get
        {
            if (opponentAnimUITilePrefab == null)
            {
                opponentAnimUITilePrefab =
                    (GameObject) WordOnAssetLoader.LoadAsset(
                        opponentAnimUITilePrefab,
                        PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT,
                        "OpponentAnimUITile",
                        "gameboard");
            }

            return opponentAnimUITilePrefab;
        }
    }

    private GameObject _contextualTileRackPrefab;

    /// <summary>
    /// Same lazy load-and-cache pattern, used when the ghost-word rack is first needed in
    /// ShowWordPrompt.
    /// </summary>
    private GameObject ContextualTileRackPrefabGetter
    {
        get
        {
            if (_contextualTileRackPrefab == null)
            {
                _contextualTileRackPrefab = (GameObject)WordOnAssetLoader.LoadAsset(
                    _contextualTileRackPrefab,
                    PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT,
                    "ContextualTileRackArea",
                    "gameboard");
            }

            return _contextualTileRackPrefab;
        }
    }
    
    private GameObject _gameboardLetterRackContextualPromptPrefab;

    /// <summary>
    /// Same lazy pattern, used the first time a letter-rack prompt must be shown.
    /// </summary>
    private GameObject GameboardLetterRackContextualPromptPrefabGetter
    {
        get
        {
            if (_gameboardLetterRackContextualPromptPrefab == null)
            {
                _gameboardLetterRackContextualPromptPrefab = (GameObject)WordOnAssetLoader.LoadAsset(
                    _gameboardLetterRackContextualPromptPrefab,
                    PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT,
                    "GameboardLetterRackContextualPrompt",
                    "gameboard");
            }

            return _gameboardLetterRackContextualPromptPrefab;
        }
    }

    #endregion BACKGROUND_FETCH_LOAD

    #region BASE_SCRREN_OVERRIDES

    /// <summary>
    /// base.Awake runs first, then each static event gets exactly one handler. OnDestroy removes
    /// the same set, so a destroyed screen is not left referenced by static delegates.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        onReintGameBoardEvent += ReInitGameBoard;
        onTilePlaced += GetWordFromRack;
        onTilePlaced += ShowHandAnimationPostTurnV2;
        OnSuccessfulTilePlaced += EnableNextLetterTileMovement;
        onGameboardScrolled += DoScroll;
        onScrollFtueGameboard += ScrollTo;
        onPlayOpponentWordFormedAnim += PlayOpponentWordFormedAnimation;
        OnboardingFtueInstructionsPopup.onOnSpotlightUiDataRequestedRequested += SpotlightUiDataRequested;
        onChangeFtueUiAction += ChangeUI;
        OnRecallClicked += Recall;
        OnShuffleClicked += Shuffle;
        FtueGameOverScreen.onTotalScoreRequested += OnTotalScoreRequested;
        FtueGameOverScreen.onBestWordRequested += OnBestWordRequested;
        onGetLetterScoreForCharacter += GetLetterScore;
        OnSuccessfulTilePlaced += ShowHandAnimationOnSuccessfullTilePlaced;
        OnboardingFtueInstructionsPopup.OnSpotLightAnimationCompleted += ShowHandAnimationOnSubmitButton;
    }

    /// <summary>
    /// Mirrors every subscription made in Awake and cancels a pending ShowHandAnimation invoke, so
    /// no delayed hand animation fires on a destroyed object.
    /// </summary>
    protected override void OnDestroy()
    {
        onReintGameBoardEvent -= ReInitGameBoard;
        onTilePlaced -= GetWordFromRack;
        onTilePlaced -= ShowHandAnimationPostTurnV2;
        OnSuccessfulTilePlaced -= EnableNextLetterTileMovement;
        onGameboardScrolled -= DoScroll;
        onScrollFtueGameboard -= ScrollTo;
        onPlayOpponentWordFormedAnim -= PlayOpponentWordFormedAnimation;
        onChangeFtueUiAction -= ChangeUI;
        OnRecallClicked -= Recall;
        OnShuffleClicked -= Shuffle;
        OnboardingFtueInstructionsPopup.onOnSpotlightUiDataRequestedRequested -= SpotlightUiDataRequested;
        FtueGameOverScreen.onTotalScoreRequested -= OnTotalScoreRequested;
        FtueGameOverScreen.onBestWordRequested -= OnBestWordRequested;
        onGetLetterScoreForCharacter -= GetLetterScore;
        OnSuccessfulTilePlaced -= ShowHandAnimationOnSuccessfullTilePlaced;
        OnboardingFtueInstructionsPopup.OnSpotLightAnimationCompleted -= ShowHandAnimationOnSubmitButton;
        if (IsInvoking(nameof(ShowHandAnimation)))
        {
            CancelInvoke(nameof(ShowHandAnimation));
        }
    }

    #endregion BASE_SCRREN_OVERRIDES

    #region VIEW_LOCAL_OVERRIDES

    /// <summary>
    /// parameters[0] must be the word to play (a string); the hand-animation turn restarts at 0 so
    /// round 1 guides tiles 0 to 3.
    /// </summary>
    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        wordToBePlayedInThisTurn = (string) parameters[0];
        FtueUiTile.OnPlacedTrackP = "step_1";
        handAnimationTurn = 0;
        indicesToShowHandAnimationThisTurn = indicesForHandAnimationPerTurn[handAnimationTurn];
        return base.Initialize();
    }

    public override void PostShow()
    {
        // Order matters: InitGridData writes words into rows that InitUserGrid and
        // InitOpponentGrid have just built, and InitProgressBar then counts the rows that hold
        // tiles, including replayed ones.
        SetupBackgroundImage();
        InitUserGrid();
        InitOpponentGrid();
        InitOpponentScoreBoard();
        InitGridData();
        InitProgressBar();

        if (UserWrapper.Instance != null)
        {
            // An empty game name falls back to the label "You".
            userName.text = String.IsNullOrEmpty(Game.GameInstance.Name) 
                ? "You" : Game.GameInstance.Name;
            ProfileData profile = ProfileManager.profileManager
                .GetProfile(UserWrapper.Instance.SyncId, false);
            userImage.Setup(profile, false, false);
        }

        swapButton.gameObject.SetActive(false);
        swapButton.interactable = false;
        // Reports how many rows already hold tiles after the replay, so listeners see progress
        // restored from an earlier session.
        onSuccessfullScreenInitialized?.Invoke(GetUsedRows().Count);
        string notification_track_id = "solo";
        Track.TrackCounter("ftue", "", "",
            "assign", notification_track_id, "", "", "", "");
    }
    #endregion VIEW_LOCAL_OVERRIDES

    #region ROUND_INDEPENDENT_METHODS

    /// <summary>
    /// Does nothing unless the manager reports round 0, so the slot and rack setup and the first
    /// tile unlock happen only before round 1.
    /// </summary>
    public void Init()
    {
        if (OnboardingFtueManager.GetCurrentRoundNumber() != 0)
        {
            return;
        }
        
        InitUISlotsAndRack();
        EnableNextLetterTileMovement();
        if (LBag == null)
        {
            LBag = new LetterBag(-1);
        }
    }

    /*Sets score according to the params passed*/
    private int OnTotalScoreRequested(bool player)
    {
        // Rounds 1 and 2 come from the manager's fixed per-round scores; round 3 uses the score
        // stored locally when the player's or opponent's round-3 word was scored.
        if (player)
        {
            return OnboardingFtueManager.GetScoreForRoundNumberForPlayer(1) +
                   OnboardingFtueManager.GetScoreForRoundNumberForPlayer(2) + playerThirdRoundScore;
        }

        return OnboardingFtueManager.GetScoreForRoundNumberForOpponent(1) +
               OnboardingFtueManager.GetScoreForRoundNumberForOpponent(2) +
               opponentThirdRoundScore;
    }

    /// <summary>
    /// Cumulative score up to and including roundNumber. Any round outside 1 to 3 falls through to
    /// 0; for example, the player's total for round 2 is round 1 plus round 2 from the manager.
    /// </summary>
    private int GetTotalScoreTillRound(bool player, int roundNumber)
    {
        if (player)
        {
            switch (roundNumber)
            {
                case 1:
                    return OnboardingFtueManager.GetScoreForRoundNumberForPlayer(1);
                case 2:
                    return OnboardingFtueManager.GetScoreForRoundNumberForPlayer(1) +
                           OnboardingFtueManager.GetScoreForRoundNumberForPlayer(2);
                case 3:
                    return OnTotalScoreRequested(true);
            }
        }
        else
        {
            switch (roundNumber)
            {
                case 1:
                    return OnboardingFtueManager.GetScoreForRoundNumberForOpponent(1);
                case 2:
                    return OnboardingFtueManager.GetScoreForRoundNumberForOpponent(1) +
                           OnboardingFtueManager.GetScoreForRoundNumberForOpponent(2);
                case 3:
                    return OnTotalScoreRequested(false);
            }
        }

        return 0;
    }
    

    /*Gets best word formed till now*/
    private Tuple<string, int> OnBestWordRequested()
    {
        // Starts as ("THINK", 68) and is replaced by PlayWordOnGrid whenever a player word scores
        // more than the manager's round-2 player score.
        return bestWordFormed;
    }

    /// <summary>
    /// All opponent scoreboards start hidden; nothing in this class shows them again.
    /// </summary>
    private void InitOpponentScoreBoard()
    {
        foreach (GameObject scoreBoards in _opponentScoreBoards)
        {
            scoreBoards.SetActive(false);
        }
    }

    private void SetupBackgroundImage()
    {
        _backgroundImage.sprite = _bgImageAssetBundleReference.GetAsset();
        // Initialises the coin counter with -1 and false before any paid swap can refresh it.
        _coinsCounter.Init(-1, false);
    }

    /// <summary>
    /// Takes from the front of letterBag and appends the swapped-out letters to its end. For
    /// example, bag "ABCDEFG" with 2 letters and "XY" returns "AB" and leaves "CDEFGXY". letterBag
    /// must be non-null and hold at least noOfLettersToSwap letters, which only round 3's
    /// ReInitGameBoard ensures.
    /// </summary>
    private string FetchLettersToSwap(int noOfLettersToSwap, string lettersToAppend)
    {
        string lettersToSwap = letterBag.Substring(0, noOfLettersToSwap);
        letterBag += lettersToAppend;
        letterBag = letterBag.Remove(0, noOfLettersToSwap);
        return lettersToSwap;
    }
    
    /// <summary>
    /// Null until ReInitGameBoard builds the round-3 letter queue from the checker rack.
    /// </summary>
    private string letterBag = null;
    /// <summary>
    /// Created lazily with -1 in Init, ReInitGameBoard and GetLetterScore, whichever runs first.
    /// </summary>
    private LetterBag LBag;
    
    #endregion ROUND_INDEPENDENT_METHODS

    #region ROUND_INDEPENDENT_METHODS_V2
    
    private string wordFormedByPlayer = "";
    private int swapUsedInThirdRound = 0;
    /// <summary>
    /// Set when the round-3 word is submitted on row 0; OnTotalScoreRequested adds it to the
    /// manager's round 1 and 2 scores.
    /// </summary>
    private int playerThirdRoundScore = 0;
    /// <summary>
    /// Set when the opponent's round-3 word is chosen in PlayOpponentWordFormedAnimation.
    /// </summary>
    private int opponentThirdRoundScore = 0;
    private Tuple<string, int> bestWordFormed = new Tuple<string, int>("THINK", 68);
    /// <summary>
    /// Overwritten by MakeLetterScoreMap whenever setBaseRef is true, which is the default, so it
    /// holds the most recently built map.
    /// </summary>
    private Dictionary<string, int> letterScoreMap = new Dictionary<string, int>();

    /// <summary>
    /// Rows that already hold a played word; entries are added and never removed.
    /// </summary>
    private List<int> usedRows = new List<int>();
    public void ChangeUI()
    {
        InitUISlotsAndRack();
    }
    /// <summary>
    /// One flag per preset word, so the first-time handling in GetWordFromRack (flow signal,
    /// tracking, movement lock) runs once per word even if the player re-forms it after a recall.
    /// </summary>
    private Dictionary<string, bool> FormedWords = new Dictionary<string, bool>
    {
        {ROW_2_WORD, false}, {WORD_THIN, false}, {WORD_AFTER_FIRST_SWAP, false},
    };
    
    /// <summary>
    /// Set only for round 3 and cleared when the round-3 word is submitted; while false, plain
    /// scroll events are ignored and only forced scrolls move the board.
    /// </summary>
    private bool allowGameboardScroll = false;
    
    /// <summary>
    /// Reinit gameboard for round second and round three.
    /// </summary>
    /// <param name="args"></param>
    public void ReInitGameBoard(params object[] args)
    {
        // Called for rounds 2 and 3, and also with "showAnimation" to submit a word. The reset
        // path recalls tiles, clears grid highlights, deals the round rack with a fly-in and
        // unlocks the first guided tile.
        if (LBag == null)
        {
            LBag = new LetterBag(-1);
        }

        StopHandTapAnimation();

        if ((string) args[0] == "showAnimation")
        {
            // On a parse failure rowIndex is 0, the round-3 row.
            int.TryParse((string) args[1], out int rowIndex);
            // The scroll is forced, so the callback runs right after scrolling unless a
            // word-formed animation is in progress, in which case DoScroll skips both. The
            // completion callback of the word animation reads lastRowPlayed, which is set just
            // below.
            ScrollTo(GAME_BOARD_SECTION.PLAYER_SIDE, () => PlayWordFormedAnimation(null, rowIndex));
            lastRowPlayed = rowIndex;
            if (string.IsNullOrEmpty(wordToBePlayedInThisTurn))
            {
                swapButton.gameObject.SetActive(false);
            }
            return;
        }
        // Rounds up to 2 take the preset word and the first-swap letters from the manager and lock
        // free movement so tiles can be unlocked one by one.
        if (OnboardingFtueManager.GetCurrentRoundNumber() <= 2)
        {
            string wordToBePlayed =
                OnboardingFtueManager.GetWordAndScoreToBePlayedInCurrentRoundForPlayer().Item1;
            firstSwapLetters = OnboardingFtueManager.GetWordAndScoreToBePlayedInCurrentRoundForPlayer().Item3;
            
            wordToBePlayedInThisTurn = wordToBePlayed;
            FtueUiTile.AllowMovement = false;
            if (OnboardingFtueManager.GetCurrentRoundNumber() == 1)
            {
                FtueUiTile.OnPlacedTrackP = "step_1";
            }
            else
            {
                FtueUiTile.OnPlacedTrackP = "step_2";
            }
        }
        else
        {
            wordToBePlayedInThisTurn = string.Empty;
            // Round 3 builds the letter queue that swaps draw from; the checker rack follows the
            // experiment variant.
            string checkerRack = Experiments.OnBoardingOpts == 0 ? "JOYTNEW" : "CANVONE";
            
            letterBag = LBag.MakeLetterQueue(false, checkerRack);
            FtueUiTile.AllowMovement = true;
            allowGameboardScroll = true;
            //TRACKING
            Track.TrackCounter("ftue", "step_3", "", "rack_assign", OnboardingFtueManager.GetRackForCurrentRound(), "", "", "", "");
            FtueUiTile.OnPlacedTrackP = "step_3";
        }

        // reset the tile player state
        Recall();

        // reset the grid
        ResetGrid(GetUsedRows(), false);

        InitUITiles();
        SetupTileDragSection(OnboardingFtueManager.GetRackForCurrentRound());
        // indicesForHandAnimationPerTurn has three entries, so the index is refreshed only while
        // it is below 3, although the counter keeps increasing.
        if (handAnimationTurn < 3)
        {
            indicesToShowHandAnimationThisTurn = indicesForHandAnimationPerTurn[handAnimationTurn];
        }

        handAnimationTurn++;
        EnableNextLetterTileMovement();

        SetupSwapButton();
        
        // show word contextual prompt.
        if (string.IsNullOrEmpty(wordToBePlayedInThisTurn))
        {
            // Only free play schedules the ghost-word prompt; preset rounds rely on the hand
            // guidance instead.
            CheckAndShowWordContextualPrompt();
        }
    }

    /// <summary>
    /// A row counts as used once its user grid row holds any tile. The Contains check prevents
    /// duplicates, and the shared list is returned, so callers see later additions too.
    /// </summary>
    private List<int> GetUsedRows()
    {
        for (int i = 0; i < rowIndices.Length; i++)
        {
            if (!usedRows.Contains(rowIndices[i]) && userGridRows[i].GridBoardTile.Count > 0)
            {
                usedRows.Add(rowIndices[i]);
            }
        }

        return usedRows;
    }

    /// <summary>
    /// Returns early for a preset word before round 2. Round 2 shows the button without touching
    /// the badges, and round 3 also sets the free or paid badges from the persisted swap count.
    /// </summary>
    private void SetupSwapButton()
    {
        if (!string.IsNullOrEmpty(wordToBePlayedInThisTurn) && OnboardingFtueManager.GetCurrentRoundNumber() < 2)
        {
            return;
        }
        
        swapButtonCanvasGroup.alpha = 1f;
        swapButton.interactable = true;
        swapButton.gameObject.SetActive(true);

        if (string.IsNullOrEmpty(wordToBePlayedInThisTurn))
        {
            // Reading the saved count keeps the swap pricing across a restart of the onboarding.
            if (PlayerPrefs.HasKey("FTUE_THIRD_ROUND_SWAPS_USED"))
            {
                swapUsedInThirdRound = PlayerPrefs.GetInt("FTUE_THIRD_ROUND_SWAPS_USED");
            }

            // 0 used shows both free badges, 1 used greys the second badge, and 2 or more shows
            // the coin price MultiPlayerGame.MaximumCoinsForSwap.
            if (swapUsedInThirdRound == 0)
            {
                freeSwap2Text.gameObject.SetActive(true);
                freeSwap2.SetActive(true);
                freeSwap1.SetActive(true);
                coin.SetActive(false);
                valueText.text = FREE;

                WELRERENGradient swapColors = freeSwap2.GetComponent<WELRERENGradient>();
                swapColors.color1 = enabledColor.colorTop;
                swapColors.color2 = enabledColor.colorBottom;
            }
            else if (swapUsedInThirdRound == 1)
            {
                freeSwap2Text.gameObject.SetActive(false);

                WELRERENGradient swapColors = freeSwap2.GetComponent<WELRERENGradient>();
                swapColors.color1 = disabledColor.colorTop;
                swapColors.color2 = disabledColor.colorBottom;

                freeSwap1.SetActive(true);
                coin.SetActive(false);
                valueText.text = FREE;
            }
            else if (swapUsedInThirdRound >= 2)
            {
                freeSwap1.SetActive(false);
                freeSwap2.SetActive(false);
                coin.SetActive(true);
                valueText.text = MultiPlayerGame.MaximumCoinsForSwap.ToString();
            }
        }
    }

    /// <summary>
    /// Runs on every tile placement, but only in the non-zero variant and only while tiles may move
    /// freely; it restarts the hand-animation timer.
    /// </summary>
    private void ShowHandAnimationPostTurnV2()
    {
        if (Experiments.OnBoardingOpts == 0 || !FtueUiTile.AllowMovement)
        {
            return;
        }

        CheckAndShowHandAnimation(FIRST_HAND_ANIMATION_TIME);
    }

    /// <summary>
    /// In variant 0 it always restarts the timer; in the other variant it defers to the
    /// movement-aware V2 check.
    /// </summary>
    public void ShowHandAnimationPostTurn()
    {
        if (Experiments.OnBoardingOpts != 0)
        {
            ShowHandAnimationPostTurnV2();
            return;
        }

        CheckAndShowHandAnimation(FIRST_HAND_ANIMATION_TIME);
    }

    /// <summary>
    /// When the rack spells THIN, the swap hint is scheduled as well as the next hand animation.
    /// </summary>
    private void ShowHandAnimationOnSuccessfullTilePlaced()
    {
        if (GetWordInTileRack().Equals(WORD_THIN))
        {
            Invoke(nameof(ShowPulsatingHandOnSwapButton), FIRST_HAND_ANIMATION_TIME);
        }

        CheckAndShowHandAnimation(FIRST_HAND_ANIMATION_TIME);
    }

    /// <summary>
    /// Cancelling first keeps at most one pending ShowHandAnimation, so repeated placements push
    /// the hint back instead of stacking it.
    /// </summary>
    private void CheckAndShowHandAnimation(float delay)
    {
        if (IsInvoking(nameof(ShowHandAnimation)))
        {
            CancelInvoke(nameof(ShowHandAnimation));
        }

        Invoke(nameof(ShowHandAnimation), delay);
    }

    /// <summary>
    /// After the base recall, highlights are cleared on all three rows. This local list shadows the
    /// unUsedRows field and does not change it.
    /// </summary>
    protected override void Recall()
    {
        base.Recall();

        List<int> unUsedRows = new List<int>();
        unUsedRows.Add(0);
        unUsedRows.Add(1);
        unUsedRows.Add(2);
        ResetGrid(unUsedRows, true);
    }
    
    /// <summary>
    /// Hides prompts before shuffling so a ghost word does not stay over letters that are about to
    /// move.
    /// </summary>
    private void Shuffle()
    {
        CheckAndHideContextualPrompt();
        HideLetterRackContextualPrompt();
        // Multi-touch input is ignored, so a second finger cannot start a shuffle during a drag.
        if (Input.touchCount > 1)
        {
        }
        else
        {
            if (!CanShuffleTiles())
            {
                return;
            }
            
            SoundController.instance.PlayShuffleSound();
            var filledUiSlots = new List<UISlot>();
            for (var i = 0; i < _uiSlots.Length; i++)
            {
                if (!_uiSlots[i].IsEmpty)
                {
                    if (_uiSlots[i].UiTile != null)
                    {
                        filledUiSlots.Add(_uiSlots[i]);
                    }
                }
            }
    
            PSUtil.Shuffle(filledUiSlots);
            // Tiles are shuffled only when every tile sits in a drag-area slot; otherwise the slot
            // and tile lists would not pair one to one.
            if (filledUiSlots.Count != _uiTiles.Length)
            {
                return;
            }
            
            for (var i = 0; i < _uiTiles.Length; i++)
            {
                _uiTiles[i].GoToUISlot(filledUiSlots[i]);
            }
            
            // show word contextual prompt.
            CheckAndShowWordContextualPrompt();
        }
    }
    
    /// <summary>
    /// Returns false as soon as any rack slot holds a tile, so shuffling is allowed only while the
    /// rack is empty.
    /// </summary>
    private bool CanShuffleTiles()
    {
        for (var i = 0; i < _tileRackSlots.Length; i++)
        {
            if (!_tileRackSlots[i].IsEmpty)
            {
                if (_tileRackSlots[i].UiTile != null)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// From round 3 every tile is freed. Before that, only the first listed index whose tile still
    /// sits in a filled drag slot is unlocked. For example, with turn list {0,1,2,3}, after tile 0
    /// leaves its slot the next call unlocks tile 1.
    /// </summary>
    private void EnableNextLetterTileMovement()
    {
        if (OnboardingFtueManager.GetCurrentRoundNumber() >= 3)
        {
            foreach (var t in _uiTiles)
            {
                (t as FtueUiTile)?.ToggleMovement(true);
            }
            return;
        }
        for (var i = 0; i < indicesToShowHandAnimationThisTurn.Count; i++)
        {
            var tileIdx = indicesToShowHandAnimationThisTurn[i];
            if (tileIdx >= 0 && tileIdx < _uiTiles.Length)
            {
                if (_uiTiles[tileIdx].UiSlot != null && !_uiTiles[tileIdx].UiSlot.IsEmpty)
                {
                    (_uiTiles[tileIdx] as FtueUiTile)?.ToggleMovement(true);
                    break;
                }
            }
        }
    }

    private void ShowHandAnimation()
    {
        // Cancels itself instead of showing the hand after three guided turns, in round 3, or
        // while the player is dragging.
        if (handAnimationTurn >= 3 || OnboardingFtueManager.GetCurrentRoundNumber() >= 3 || FtueUiTile.IsAnyTileDragging)
        {
            if (IsInvoking(nameof(ShowHandAnimation)))
            {
                CancelInvoke(nameof(ShowHandAnimation));
            }
            return;
        }

        for (var i = 0; i < indicesToShowHandAnimationThisTurn.Count; i++)
        {
            var tileIdx = indicesToShowHandAnimationThisTurn[i];
            if (tileIdx >= 0 && tileIdx < _uiTiles.Length)
            {
                if (!_uiTiles[tileIdx].UiSlot.IsEmpty)
                {
                    currentHandAnimatedFTUETile = _uiTiles[tileIdx] as FtueUiTile;
                    if (currentHandAnimatedFTUETile != null)
                    {
                        // The first hand shown gets the swipe path after 2.5 seconds; later calls
                        // show the bare hand.
                        if (handPathShown)
                        {
                            ShowHandAnimationOnTile(tileIdx);
                        }
                        else
                        {
                            handPathShown = true;
                            ShowHandAnimationOnTile(tileIdx, 2.5f, handPath);
                        }
                        return;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Clears the reference to the tile the hand last animated.
    /// </summary>
    private void CheckAndUpdateHandAnimationVariables()
    {
        if (currentHandAnimatedFTUETile != null)
        {
            currentHandAnimatedFTUETile = null;
        }
    }
    
    /// <summary>
    /// Only the slots and the rack are built here; tiles are filled separately by InitUITiles or
    /// SetupTileDragSection.
    /// </summary>
    protected override void InitUISlotsAndRack()
    {
        InitUISlots();
        InitTileRackSlots();
    }

    /// <summary>
    /// Gives tile i the i-th letter of the current round's rack. If the tile and slot counts
    /// differ, no tile is set up. The rack must be at least as long as the tile array.
    /// </summary>
    private void InitUITiles()
    {
        for (var i = 0; i < _uiTiles.Length; i++)
        {
            if (_uiTiles.Length != _uiSlots.Length)
            {
                continue;
            }
            _uiTiles[i].Init(_uiSlots[i],
                OnboardingFtueManager.GetRackForCurrentRound()[i].ToString(), _uiTilesParents[i],
                GetLetterScore(OnboardingFtueManager.GetRackForCurrentRound()[i]));
        }
    }

    /// <summary>
    /// Uppercases the rack and deals letter i to tile i, locked and highlighted, then flies all
    /// tiles in. The rack must not be longer than the tile array.
    /// </summary>
    public void SetupTileDragSection(string rack)
    {
        rack = rack.ToUpper();
        for (var i = 0; i < rack.Length; i++)
        {
            _uiTiles[i].Init(_uiSlots[i], rack[i].ToString(), _uiTilesParents[i],
                GetLetterScore(rack[i]));
            (_uiTiles[i] as FtueUiTile)?.ToggleMovement(false);
            (_uiTiles[i] as FtueUiTile)?.ToggleUiState(true);
        }

        PlayTileFlyInAnimation(_uiTiles.ToList(), null);
    }
    
    /// <summary>
    /// Highlights only tiles whose letter appears in the word to play; wordToBePlayedInThisTurn
    /// must not be null here.
    /// </summary>
    public void SetupTilesUiState()
    {
        for (var i = 0; i < _uiTiles.Length; i++)
        {
            (_uiTiles[i] as FtueUiTile)?.ToggleUiState(wordToBePlayedInThisTurn.Contains(_uiTiles[i].Ch));
        }
    }

    /// <summary>
    /// Checks the latest stage first, so a saved round-3 key wins over the round 1 and 2 keys.
    /// Returns 0 when no key exists.
    /// </summary>
    private int GetRoundNumberBeforeForceQuit()
    {
        if (PlayerPrefs.HasKey("STEP3_LAST_MOVE"))
        {
            return 3;
        }
        else if (PlayerPrefs.HasKey("STEP2_SWAP"))
        {
            return 2;
        }
        else if (PlayerPrefs.HasKey("STEP1_MOVE_PLAY"))
        {
            return 1;
        }
        return 0; //Round hasn't been played even once
    }

    private void InitGridData()
    {
        // This function below populates the rows in the grid which are covered in the player's journey.
        
        //Get round number before FTUE was force quit
        int roundNumberBeforeForceQuit = GetRoundNumberBeforeForceQuit();
        
        // Replays at most rounds 1 and 2, each on the row with the same index. For example, a
        // saved STEP2_SWAP gives 2, so rows 1 and 2 are rebuilt; a saved STEP3_LAST_MOVE gives 3
        // but still replays only two rows.
        for (int roundIndex = 1; roundIndex <= 2 && roundNumberBeforeForceQuit > 0; roundIndex++, roundNumberBeforeForceQuit--)
        {
            if (userGridRows[roundIndex].GridBoardTile.Count == 0) //This check is to ensure that player hasn't played the word
            {
                // for player
                string playerWordToBePlayedInRound = OnboardingFtueManager.GetWordToBePlayedInRoundForPlayer(roundIndex);
                // The grid stores the post-swap word, so THIN is replaced with THINK before
                // scoring and placing it.
                if (playerWordToBePlayedInRound == WORD_THIN)
                {
                    playerWordToBePlayedInRound = WORD_AFTER_FIRST_SWAP;
                }
                // Scored with the round mapped from the row, not the current round, so replayed
                // rows keep the score they had.
                string score = CalculateRowScore(playerWordToBePlayedInRound, roundIndex, true).ToString();
                PlayWordOnGrid(playerWordToBePlayedInRound, roundIndex, score, roundIndex);

                // for opponent
                string opponentWordToBePlayedInRound = OnboardingFtueManager.GetWordToBePlayedInRoundForOpponent(roundIndex);

                string opponentScore = CalculateRowScore(opponentWordToBePlayedInRound, roundIndex, true).ToString();
                PlayWordOnGrid(opponentWordToBePlayedInRound, roundIndex, opponentScore, roundIndex, true);
            }
        }
    }

    /// <summary>
    /// Each row gets as many board slots as GridData has cells, and each position's multiplier is
    /// passed as its integer value. An exception is logged and not rethrown, so rows after the
    /// failing one stay uninitialised.
    /// </summary>
    protected override void InitUserGrid()
    {
        try
        {
            for (var i = 0; i < userGridRows.Length; i++)
            {
                var gridRowData =
                    new GridRowData
                    {
                        rowIndex = i,
                        noOfBoardSlotsToBeShown = GridData[i].Count,
                        isOpponentRow = false
                    };
                var scoreMultiplierPosData = new Dictionary<int, int>();
                for (int j = 0; j < GridData[i].Count; j++)
                {
                    scoreMultiplierPosData[j] = (int) GridData[i][j];
                }

                gridRowData.scoreMultiplierPosData = scoreMultiplierPosData;
                userGridRows[i].Init(gridRowData);
            }
        }
        catch (Exception exception)
        {
            PSGameUtil.LogException(
                nameof(GameboardFtueScreenV2),
                nameof(InitUserGrid),
                "Fix issue with grid data : Exception is ", exception);
        }
    }

    /// <summary>
    /// Builds the opponent rows with the same GridData layout and the same logging on failure.
    /// </summary>
    private void InitOpponentGrid()
    {
        try
        {
            for (var i = 0; i < userGridRows.Length; i++)
            {
                var gridRowData =
                    new GridRowData
                    {
                        rowIndex = i,
                        noOfBoardSlotsToBeShown = GridData[i].Count,
                        isOpponentRow = false
                    };
                var scoreMultiplierPosData = new Dictionary<int, int>();
                for (int j = 0; j < GridData[i].Count; j++)
                {
                    scoreMultiplierPosData[j] = (int) GridData[i][j];
                }

                gridRowData.scoreMultiplierPosData = scoreMultiplierPosData;
                oppGridRows[i].Init(gridRowData);
            }
        }
        catch (Exception exception)
        {
            PSGameUtil.LogException(
                nameof(GameboardFtueScreenV2),
                nameof(InitUserGrid),
                "Fix issue with grid data : Exception is ", exception);
        }
    }
    
    /// <summary>
    /// Hides the ghost-word prompt and always forces the scroll, bypassing allowGameboardScroll.
    /// </summary>
    public override void ScrollTo(GAME_BOARD_SECTION section = GAME_BOARD_SECTION.PLAYER_SIDE, Action callback = null)
    {
        CheckAndHideContextualPrompt();
        var isPlayerSide = section == GAME_BOARD_SECTION.PLAYER_SIDE;
        DoScroll(isPlayerSide, callback, true);
    }
    
    /// <summary>
    /// Accepts either a single isPlayerSide flag from the shared scroll event or the three-value
    /// form (side, callback, force) from ScrollTo. Nothing happens while a word-formed animation
    /// runs, and the callback is skipped too.
    /// </summary>
    private void DoScroll(params object[] args)
    {
        var isPlayerSide = false;
        Action callback = null;
        var forceScroll = false;
        if (args.Length > 1)
        {
            isPlayerSide = (bool)args[0];
            callback = (Action) args[1];
            forceScroll = (bool) args[2];
        }
        else
        {
            isPlayerSide = (bool) args[0];
        }

        if (wordFormedAnimationInProgress)
        {
        }
        else
        {
            if (!forceScroll && !allowGameboardScroll)
            {
                return;
            }

            SetGameboardScrollPosition(isPlayerSide ? 0 : 1);
            callback?.Invoke();
        }
    }

    private void SetGameboardScrollPosition(int pos)
    {
        scrollRect.horizontalNormalizedPosition = pos;
    }

    private GAME_BOARD_SECTION _currentPosition = GAME_BOARD_SECTION.PLAYER_SIDE;

    /// <summary>
    /// Builds a fresh map for the current round, treating round 0 as round 1. ch must be a Latin
    /// letter, because the map holds only the keys A to Z.
    /// </summary>
    public int GetLetterScore(char ch)
    {
        if (LBag == null)
        {
            LBag = new LetterBag(-1);
        }

        var round = OnboardingFtueManager.GetCurrentRoundNumber();
        if (round == 0)
        {
            round = 1;
        }
        Dictionary<string, int> letterScoreMap = MakeLetterScoreMap(round);
        return letterScoreMap[ch.ToString().ToUpper()];
    }

    /// <summary>
    /// Each letter's base score is multiplied by its cell's letter multiplier; a DW or TW cell sets
    /// the word multiplier, which is applied once at the end. Example: "CAN" on row 0 of the V2
    /// layout (NONE, NONE, TL) with round 1 gives 3 + 1 + 2×3 = 10.
    /// </summary>
    public int CalculateRowScore(string wordSelected, int row, bool useRoundNumberToRowMap = false)
    {
        int score = 0;
        try
        {
            // With useRoundNumberToRowMap the round comes from the row, which is used when
            // replaying earlier rounds; otherwise the current round is used.
            int round = useRoundNumberToRowMap ?
                    OnboardingFtueManager.GetRoundNumberForRow(row) : OnboardingFtueManager.GetCurrentRoundNumber();
            if (GridData != null)
            {
                Dictionary<string, int> letterScoreMap = MakeLetterScoreMap(round);
                List<ScoreMultiplier> gridMap = GridData[row];
                int wordMultiplier = 1;
                for (var i = 0; i < wordSelected.Length; i++)
                {
                    var charAt = wordSelected[i];
                    charAt = char.ToUpper(charAt);
                    // Letters beyond the row's length and non-letters add nothing.
                    if (letterScoreMap.ContainsKey(charAt.ToString()) && i < gridMap.Count)
                    {
                        var scoreMultiplier = gridMap[i];
                        var charScoreMultiplier = 1;
                        switch (scoreMultiplier)
                        {
                            case ScoreMultiplier.DL:
                                charScoreMultiplier = 2;
                                break;
                            case ScoreMultiplier.TL:
                                charScoreMultiplier = 3;
                                break;
                            // DW and TW replace the word multiplier rather than compound it, so
                            // two DW cells still give ×2.
                            case ScoreMultiplier.DW:
                                wordMultiplier = 2;
                                break;
                            case ScoreMultiplier.TW:
                                wordMultiplier = 3;
                                break;
                        }

                        score += charScoreMultiplier * letterScoreMap[charAt.ToString()];
                    }
                }

                // Example: THINK on row 2 (NONE, DL, NONE, NONE, DW) with unscaled scores is (1 +
                // 4×2 + 1 + 2 + 5) × 2 = 34; with OnBoardingOpts 0 and round 2, each letter
                // doubles, giving 68.
                score = wordMultiplier * score;
            }
        }
        catch (Exception exception)
        {
            // On an exception the score accumulated so far is returned, without the word
            // multiplier.
            PSGameUtil.LogException(nameof(GameboardFtueScreenV2), nameof(CalculateRowScore),
                "Error calculating score ", exception);
        }

        return score;
    }

    
    /// <summary>
    /// Letter scores are scaled by the round number in variant 0 only; the other variant forces
    /// round 1. For example, K is 5 in every round there, but 10 in round 2 of variant 0.
    /// </summary>
    public Dictionary<string, int> MakeLetterScoreMap(int roundNo, bool setBaseRef = true)
    {
        if (Experiments.OnBoardingOpts != 0)
        {
            roundNo = 1;
        }
        Dictionary<string, int> letterScoreMap = new Dictionary<string, int>();
        for (var i = 0; i < letters.Length; i++)
        {
            if (setBaseRef)
            {
                this.letterScoreMap[letters[i]] = this.letterScore[i] * roundNo;
            }
            letterScoreMap[letters[i]] = letterScore[i] * roundNo;
        }

        return letterScoreMap;
    }
    
    /// <summary>
    /// Reads the word in the rack and branches. The preset word schedules the grid preview, free
    /// play previews any playable word, and anything else just clears highlights. Swap availability
    /// and the one-time preset handling follow.
    /// </summary>
    protected override void GetWordFromRack()
    {
        CheckAndHideContextualPrompt();
        // The bottom HUD is told about the placement before any early return, even when the rack
        // is empty.
        GameboardFtueBottomHud.RaiseOnTilePlaced(_tileRackSlots);

        var tileRackStringBuilder = new StringBuilder();
        var tileRackSlots = new List<TileRackSlot>(TileRack.instance.GetActiveTileRackSlots());
        
        var count = tileRackSlots.Count;
        for (var i = 0; i < count; i++)
        {
            if (tileRackSlots[i].UiTile != null && !tileRackSlots[i].IsEmpty)
            {
                tileRackStringBuilder.Append(tileRackSlots[i].UiTile.Ch);
            }
        }

        //avoid update the UI if the tile rack is empty.
        var tileRackStringBuilderString = tileRackStringBuilder.ToString();
        // An empty rack leaves wordSelected and the grid as they were.
        if (string.IsNullOrEmpty(tileRackStringBuilderString))
        {
            return;
        }

        wordSelected = tileRackStringBuilderString;
        unUsedRows = new List<int>();

        // while playing the word play the grid highlighter FX
        if (wordSelected == wordToBePlayedInThisTurn)
        {
            // Only rows not yet used and still empty are candidates for the preview.
            for (int i = 0; i < rowIndices.Length; i++)
            {
                if (!usedRows.Contains(rowIndices[i]) && userGridRows[i].GridBoardTile.Count == 0)
                {
                    unUsedRows.Add(rowIndices[i]);
                }
            }
            
            ResetGrid(GetUsedRows(), false);
            // The preview is delayed, so ShowWordOnGridWithDelay reads wordSelected and unUsedRows
            // as they are when the delay ends.
            Invoke(nameof(ShowWordOnGridWithDelay), WORD_FORMED_CIRCULAR_FOCUS_DELAY_2);
            canUseSwap = true;
        }
        else if (string.IsNullOrEmpty(wordToBePlayedInThisTurn))
        {
            ResetGrid(GetUsedRows(), false);
            StopHandTapAnimation();
            // Free play previews only words the word list accepts; an invalid word hides the rack
            // prompt instead.
            if (WordListManager.CheckIfWordPlayable(wordSelected))
            {
                for (int i = 0; i < rowIndices.Length; i++)
                {
                    if (!usedRows.Contains(rowIndices[i]) && userGridRows[i].GridBoardTile.Count == 0)
                    {
                        unUsedRows.Add(rowIndices[i]);
                    }
                }
        
                ShowWordOnGrid(unUsedRows, wordSelected);
                Track.TrackCounter("ftue", "step_3", "", 
                    "word_formed", wordSelected, CalculateRowScore(wordSelected, 0).ToString(), "", "", "");
            }
            else
            {
                HideLetterRackContextualPrompt();
            }
            
            //show word contextual prompt and highlight.
            if (GetWordInTileRack().Length == 0)
            {
                CheckAndShowWordContextualPrompt();
            }
            canUseSwap = true;
        }
        else
        {
            // reset the grid
            canUseSwap = false;
            ResetGrid(GetUsedRows(), false);
        }

        // WISE and THINK are final words for their rounds, so swapping stays off while they are on
        // the rack.
        if (wordSelected.Equals(ROW_2_WORD) || wordSelected.Equals(WORD_AFTER_FIRST_SWAP))
        {
            canUseSwap = false;
        }

        // After two preset swaps no more are allowed in that round.
        if (swapUsed > 1 && !string.IsNullOrEmpty(wordToBePlayedInThisTurn))
        {
            canUseSwap = false;
        }

        // This only turns the button on; when canUseSwap is false the current button state is left
        // as it is.
        if (canUseSwap)
        {
            swapButtonCanvasGroup.alpha = 1;
            swapButton.interactable = canUseSwap;
        }

        if (wordSelected.Equals(wordToBePlayedInThisTurn))
        {
            // FormedWords limits this block to the first time each preset word is formed.
            if (FormedWords.ContainsKey(wordSelected) && !FormedWords[wordSelected])
            {
                // THIN locks the tiles so the next step has to be the swap; any other preset word
                // frees movement.
                if (wordSelected.Equals(WORD_THIN))
                {
                    FtueUiTile.AllowMovement = false;
                }
                else
                {
                    FtueUiTile.AllowMovement = true;
                }

                HighlightTileSlots(canUseSwap);
                ExitFromWaitForNextAction();

                FormedWords[wordSelected] = true;

                string track = string.Empty;
                string screen = string.Empty;

                if (wordSelected.Equals(ROW_2_WORD))
                {
                    track = "step_1";
                    screen = "screen_" + 2;
                }
                else if (wordSelected.Equals(WORD_THIN))
                {
                    track = "step_2";
                    screen = "screen_" + 7;
                }
                else if (wordSelected.Equals(WORD_AFTER_FIRST_SWAP))
                {
                    track = "step_2";
                    screen = "screen_" + 9;
                }

                if (!string.IsNullOrEmpty(track))
                {
                    Track.TrackCounter("ftue", track, screen,
                        "word_formed", "", "", "", "", "");
                }
            }
        }
    }

    /// <summary>
    /// The non-zero variant plays the tapping-hand swap animation after 0.5 seconds; variant 0
    /// shows the pulsating hand only if the rack still spells THIN. Tracking runs either way.
    /// </summary>
    private void ShowPulsatingHandOnSwapButton()
    {
        if (Experiments.OnBoardingOpts != 0)
        {
            Invoke(nameof(ShowHandAnimationOnSwap), .5f);
        }
        else
        {
            if (GetWordInTileRack().Equals(WORD_THIN))
            {
                _pulsatingHand.SetActive(true);
            }
        }
        Track.TrackCounter("ftue", "step_2", "hand_swap_anim", "", "", "", "", "", "");
    }

    /// <summary>
    /// Moves the tapping hand under the bottom HUD and resets its scale so it sits over the swap
    /// button before the trigger fires.
    /// </summary>
    private void ShowHandAnimationOnSwap()
    {
        tappingHand.SetActive(true);
        tappingHand.transform.SetParent(GameboardFtueBottomHud.instance.transform);
        tappingHand.transform.localScale = Vector3.one;
        handAnimationController.enabled = true;
        handAnimationController.SetTrigger(SWAP_ANIMATION_TRIGGER);
    }
    
    /// <summary>
    /// Skipped when not requested, during a word-formed animation, or in variant 0. Rounds 1 and 2
    /// tap their own row's score slot and round 3 taps row 0's; an unlisted round also falls back
    /// to row 0.
    /// </summary>
    private void ShowHandAnimationOnSubmitButton(bool showHandAnimOnSubmit)
    {
        if (!showHandAnimOnSubmit || wordFormedAnimationInProgress || Experiments.OnBoardingOpts == 0)
        {
            return;
        }

        var round = OnboardingFtueManager.GetCurrentRoundNumber();
        var scoreBoard = 0;
        switch (round)
        {
            case 1:
                scoreBoard = 1;
                break;
            case 2:
                scoreBoard = 2;
                break;
            case 3:
                scoreBoard = 0;
                break;
        }

        tappingHand.SetActive(true);
        tappingHand.transform.SetParent(userGridRows[scoreBoard].ScoreSlot.transform);
        handAnimationController.enabled = true;
        handAnimationController.SetTrigger(SUBMIT_ANIMATION_TRIGGER);
        Track.TrackCounter("ftue", $"step_{OnboardingFtueManager.GetCurrentRoundNumber()}", "hand_submit_anim", GetWordInTileRack(), "", "", "", "", "");
    }
    
    /// <summary>
    /// Turns off both the animator and the hand, so an unfinished trigger does not replay when the
    /// hand is shown again.
    /// </summary>
    private void StopHandTapAnimation()
    {
        handAnimationController.enabled = false;
        tappingHand.SetActive(false);
    }
    
    /// <summary>
    /// Invoked by name after a delay, so it uses the fields current at that moment instead of
    /// values captured when it was scheduled.
    /// </summary>
    public void ShowWordOnGridWithDelay()
    {
        ShowWordOnGrid(unUsedRows, wordSelected);
    }

    /// <summary>
    /// Previews the word with its score on every candidate row and tracks the closest fit. If no
    /// row is long enough, the letter-rack prompt quotes the longest row. For example, free rows of
    /// 3 and 4 cells with a 5-letter word give "a 4 letter word".
    /// </summary>
    protected override void ShowWordOnGrid(List<int> unUsedRows, string word)
    {
        var minVal = int.MaxValue;
        var minIndex = -1;
        
        int maxLength = 0;
        
        foreach (var currentRow in unUsedRows)
        {
            var score = CalculateRowScore(word, currentRow); 
            var letterScoreMap = MakeLetterScoreMap(OnboardingFtueManager.GetCurrentRoundNumber());
            ScoreMultiplier wordScoreMultiplier = ScoreMultiplier.NONE;
            
            // WORD_MULTIPLIER_DATA has keys 1 to 3 only, so this needs a current round in that
            // range; only THINK receives the round's word multiplier in the preview.
            if (WORD_MULTIPLIER_DATA[OnboardingFtueManager.GetCurrentRoundNumber()] != ScoreMultiplier.NONE)
            {
                if (word.ToUpper() == WORD_AFTER_FIRST_SWAP)
                {
                    wordScoreMultiplier = WORD_MULTIPLIER_DATA[OnboardingFtueManager.GetCurrentRoundNumber()];
                }
            }

            userGridRows[currentRow].ShowWord(word, score, letterScoreMap, wordScoreMultiplier);
            
            var boardSize = GridData[currentRow].Count;
            var wordLength = word.Length;
            var diff = boardSize - wordLength;
            if (wordLength <= boardSize && diff < minVal)
            {
                minVal = diff;
                minIndex = currentRow;
            }
            else if (maxLength < boardSize)
            {
                maxLength = boardSize;
            }
        }
        
        if (minVal == int.MaxValue)
        {
            ShowLetterRackContextualPrompt(GameboardLetterRackContextualPrompt.ContextualPromptType.MAX_LENGTH, maxLength, word.Length);
        }
        else
        {
            HideLetterRackContextualPrompt();
        }

        // A three-letter word in round 3 fits row 0 exactly, so the submit hand is shown right
        // away.
        if (OnboardingFtueManager.GetCurrentRoundNumber() == 3 && word.Length == 3)
        {
            ShowHandAnimationOnSubmitButton(true);
        }
    }

    /// <summary>
    /// The prompt is created once under gameboardTransform at the rack prompt's position and then
    /// reused; only the MAX_LENGTH type shows text.
    /// </summary>
    private void ShowLetterRackContextualPrompt(GameboardLetterRackContextualPrompt.ContextualPromptType type, int maxLength, int wordLength)
    {
        if (_gameboardLetterRackContextualPrompt == null)
        {
            GameObject newPrompt = Instantiate(GameboardLetterRackContextualPromptPrefabGetter, gameboardTransform);
            RectTransform rectTransform = newPrompt.GetComponent<RectTransform>();
            rectTransform.transform.position = _letterRackContextualRackTransform.position;
            _gameboardLetterRackContextualPrompt = newPrompt.GetComponent<GameboardLetterRackContextualPrompt>();
        }
        
        if (type == GameboardLetterRackContextualPrompt.ContextualPromptType.MAX_LENGTH)
        {
            _gameboardLetterRackContextualPrompt.ShowPrompt("Oops! Can’t play greater than a {length} letter word".Replace("{length}", maxLength.ToString()), type);
            //Tracking:
            Track.TrackCounter("ftue", "", "", "rows_filled_prompt", "", wordLength.ToString(), "step_3", "", "");
        }
    }

    private void HideLetterRackContextualPrompt()
    {
        if (_gameboardLetterRackContextualPrompt != null)
        {
            _gameboardLetterRackContextualPrompt.HidePrompt();
        }
    }

    /// <summary>
    /// Accepts a tap only on the matching row: WISE on row 1, THINK on row 2 while the rack spells
    /// THINK, and free play on row 0 only when online. Taps during a word-formed animation are
    /// ignored.
    /// </summary>
    public void PlayWordTapped(int rowIndex = -1)
    {
        if (wordFormedAnimationInProgress)
        {
        }
        else
        {
            if (wordToBePlayedInThisTurn == ROW_2_WORD && rowIndex == 1)
            {
                SoundController.instance.PlayTapSound();
                ExitFromWaitForNextAction();
            }
            else if (wordToBePlayedInThisTurn == WORD_AFTER_FIRST_SWAP && rowIndex == 2 &&
                     GetWordInTileRack() == WORD_AFTER_FIRST_SWAP)
            {
                SoundController.instance.PlayTapSound();
                ExitFromWaitForNextAction();
            }
            else if (string.IsNullOrEmpty(wordToBePlayedInThisTurn) && rowIndex == 0)
            {
                if (!UIController.instance.CheckForInternet(false))
                {
                    GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null, false);
                    return;
                }
                
                SoundController.instance.PlayTapSound();
                ExitFromWaitForNextAction();
            }
        }
    }

    /// <summary>
    /// Raises the OnButtonPressed game action; the onboarding steps here use it to move past a
    /// waiting step.
    /// </summary>
    private void ExitFromWaitForNextAction()
    {
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
    }

    /// <summary>
    /// Cancels a pending swap hint before swapping so the hint cannot appear after the swap.
    /// </summary>
    public void SwapButtonClicked()
    {
        if (IsInvoking(nameof(ShowPulsatingHandOnSwapButton)))
        {
            CancelInvoke(nameof(ShowPulsatingHandOnSwapButton));
        }

        _pulsatingHand.SetActive(false);
        Swap();
    }

    protected override void Swap(bool isW2Swap = false)
    {
        // No swap before round 2, after two preset swaps, when all seven tiles are on the rack, or
        // while tile movement is locked.
        if (OnboardingFtueManager.GetCurrentRoundNumber() < 2 || swapUsed > 1 ||
            GetWordInTileRack().Length == 7 || !FtueUiTile.AllowMovement)
        {
            return;
        }
        
        if (isSwapAnimationPlaying)
        {
            return;
        }
        
        CheckAndHideContextualPrompt();
        
        if (OnboardingFtueManager.GetCurrentRoundNumber() < 3)
        {
            StopHandTapAnimation();
        }

        SoundController.instance.PlayTapSound();
        
        var newUITiles = new List<BaseUITile>();
        // Only tiles still in the drag area are replaced; tiles on the rack keep their letters.
        for (var i = 0; i < _uiSlots.Length; i++)
        {
            if (!_uiSlots[i].IsEmpty)
            {
                newUITiles.Add(_uiSlots[i].UiTile);
            }
        }

        var noOfLettersToSwap = newUITiles.Count;
        var lettersToSwap = string.Empty;
        
        // The preset first swap deals firstSwapLetters and switches the target word from THIN to
        // THINK.
        if (swapUsed == 0 && wordToBePlayedInThisTurn == WORD_THIN && canUseSwap)
        {
            lettersToSwap = firstSwapLetters;
            wordToBePlayedInThisTurn = WORD_AFTER_FIRST_SWAP;
            FtueUiTile.AllowMovement = true;
            ExitFromWaitForNextAction();
            //TRACKING
            Track.TrackCounter("ftue", "step_2", "screen_" + 8, "swap", "", "", "", "", "");
        }
        else if (string.IsNullOrEmpty(wordToBePlayedInThisTurn))
        {
            // From the third round-3 swap on, each swap costs MultiPlayerGame.MaximumCoinsForSwap.
            // Without enough coins the mini store opens and the swap is abandoned before the count
            // changes.
            if (swapUsedInThirdRound >= 2)
            {
                if (Economy.Instance.TotalCoins < MultiPlayerGame.MaximumCoinsForSwap)
                {
                    StopHandTapAnimation();
                    UIController.instance.ShowMiniStorePopup(new object[] {false, "ooc"});
                    return;
                }
                
                Economy.instance
                    .SubtractCoins(MultiPlayerGame.MaximumCoinsForSwap, "spend", "swap", "", "");
                CoinsCounter.RaiseOnRefreshEconomy(false);
            }

            // Saved immediately so the free-swap allowance survives a restart; SetupSwapButton
            // then redraws the badges from the new count.
            swapUsedInThirdRound++;
            PlayerPrefs.SetInt("FTUE_THIRD_ROUND_SWAPS_USED", swapUsedInThirdRound);
            PlayerPrefs.Save();

            SetupSwapButton();
            
            var lettersSwapped = string.Empty;
            for (var i = 0; i < noOfLettersToSwap; i++)
            {
                lettersSwapped += newUITiles[i].Ch;
            }
            
            lettersToSwap = FetchLettersToSwap(newUITiles.Count, lettersSwapped);
            
            //TRACKING
            var cost = "";
            var row = GetWordInTileRack() + lettersToSwap;
            // The count was already incremented, so the third and later swaps are tagged paid,
            // matching the coin charge above.
            var type = swapUsedInThirdRound > 2 ? "paid_swap" : "free_swap";
            Track.TrackCounter("ftue", "step_3", "", "swap", lettersToSwap + "_" + lettersSwapped, type, cost , "", "");
            Track.TrackCounter("ftue", "step_3", "", "rack_assign", row, "", cost, "", "");
        }
        else
        {
            return;
        }
        
        isSwapAnimationPlaying = true;
        // New letters are written only once the burn animation finishes; lettersToSwap must hold
        // at least one letter per replaced tile.
        PlayTilesBurnAnimation(newUITiles, () =>
        {
            for (var i = 0; i < noOfLettersToSwap; i++)
            {
                var ch = lettersToSwap[i];
                newUITiles[i].ReInitTileChar(ch.ToString(),
                    GetLetterScore(ch).ToString());
                // During preset rounds new tiles arrive locked so guidance can unlock them one at
                // a time.
                if (!string.IsNullOrEmpty(wordToBePlayedInThisTurn))
                {
                    (newUITiles[i] as FtueUiTile)?.ToggleMovement(false);
                }
                (newUITiles[i] as FtueUiTile)?.ToggleUiState(true);
            }
        
            PlayTileFlyInAnimation(newUITiles, () => isSwapAnimationPlaying = false);
            if (string.IsNullOrEmpty(wordToBePlayedInThisTurn))
            {
                CheckAndShowWordContextualPrompt();
            }
            else
            {
                FtueUiTile.AllowMovement = false;
                ExitFromWaitForNextAction();
                EnableNextLetterTileMovement();
                // Badges follow the preset swap count: after the first, one free swap remains;
                // after the second, the coin price is shown.
                if (swapUsed == 0)
                {
                    freeSwap2Text.gameObject.SetActive(false);

                    WELRERENGradient swapColors = freeSwap2.GetComponent<WELRERENGradient>();
                    swapColors.color1 = disabledColor.colorTop;
                    swapColors.color2 = disabledColor.colorBottom;

                    freeSwap1.SetActive(true);
                    coin.SetActive(false);
                    valueText.text = FREE;
                }
                else if (swapUsed == 1)
                {
                    freeSwap1.SetActive(false);
                    freeSwap2.SetActive(false);
                    coin.SetActive(true);
                    valueText.text = MultiPlayerGame.MaximumCoinsForSwap.ToString();
                }
                
                canUseSwap = false;
                swapUsed++;
                
                CheckAndShowHandAnimation(FIRST_HAND_ANIMATION_TIME_POST_SWAP);
                // Moves guidance to the next turn list. The switch to THINK pins it to turn 2,
                // which guides only tile 4.
                handAnimationTurn++;
                if (wordToBePlayedInThisTurn == WORD_AFTER_FIRST_SWAP)
                {
                    handAnimationTurn = 2;
                }
                indicesToShowHandAnimationThisTurn = indicesForHandAnimationPerTurn[handAnimationTurn];
                EnableNextLetterTileMovement();
                // swapUsed has just been incremented, so this dims the button after every preset
                // swap.
                if (!canUseSwap || swapUsed > 0)
                {
                    swapButtonCanvasGroup.alpha = 0.5f;
                    swapButton.interactable = canUseSwap;
                }
            }
        });
    }

    /// <summary>
    /// With swapping allowed, every tile still in the drag area is highlighted.
    /// </summary>
    private void HighlightTileSlots(bool canSwap)
    {
        if (canSwap)
        {
            for (var i = 0; i < _uiSlots.Length; i++)
            {
                if (!_uiSlots[i].IsEmpty)
                {
                    (_uiSlots[i].UiTile as FtueUiTile)?.ToggleUiState(true);
                }
            }
        }
    }

    /// <summary>
    /// Concatenates the letter of every active rack slot in rack order; each active slot is
    /// expected to hold a tile.
    /// </summary>
    private string GetWordInTileRack()
    {
        var word = "";
        var tileRackSlots = new List<TileRackSlot>(TileRack.instance.GetActiveTileRackSlots());
        foreach (var item in tileRackSlots)
        {
            word += item.UiTile.Ch;
        }
        return word;
    }

    /// <summary>
    /// Scores the rack word on rowIndex before animating. Row 0 also stores the round-3 score and
    /// locks scrolling. When the sequence ends, the row is marked used, the word is written into
    /// the grid, progress and tracking update, and a gratification popup appears (row 1 shows 0,
    /// row 2 shows 1, any other row shows 3).
    /// </summary>
    protected override void PlayWordFormedAnimation(UnityEvent onWordFormedComplete, int rowIndex = -1)
    {
        int score = CalculateRowScore(GetWordInTileRack(), rowIndex);
        if (rowIndex == 0)
        {
            playerThirdRoundScore = score;
            allowGameboardScroll = false;
        }
        WordFormedAnimationSequence(rowIndex, usedRows, () =>
        {
            // lastRowPlayed is read here, when the sequence completes, not when it starts.
            usedRows.Add(lastRowPlayed);
            ResetGrid(usedRows, false);
            HideTilesAndSlots();
            
            // show the word in the grid.
            wordFormedByPlayer = GetWordInTileRack();
            PlayWordOnGrid(wordFormedByPlayer, lastRowPlayed,
                CalculateRowScore(wordFormedByPlayer, lastRowPlayed).ToString());
            InitProgressBar();
            
            //track
            SendMovePlayTracking();
            SendScoreTracking();
            
            ExitFromWaitForNextAction();
            onWordFormedComplete?.Invoke();
            if (rowIndex == 1)
            {
                PSScreenManager.ShowPopup<GameboardGratificationPopup>(new object[] {0});
                Track.TrackCounter("ftue", "step_1", "screen_5", "gratification", 
                    "GOOD!", "", "", "", "");
            }
            else if (rowIndex == 2)
            {
                PSScreenManager.ShowPopup<GameboardGratificationPopup>(new object[] {1});
                Track.TrackCounter("ftue", "step_2", "screen_10", "gratification", 
                    "GREAT!", "", "", "", "");
            }
            else
            {
                PSScreenManager.ShowPopup<GameboardGratificationPopup>(new object[] {3});
                Track.TrackCounter("ftue", "step_3", "", "gratification", 
                    "SPECTACULAR!", "", "", "", "");
            }
        }, score.ToString());
    }
    
    /// <summary>
    /// Round 1 and 2 plays report the manager's preset word and score; round 3 reports the word and
    /// score recorded locally. Other rounds send empty fields.
    /// </summary>
    private void SendMovePlayTracking()
    {
        var round = OnboardingFtueManager.GetCurrentRoundNumber();
        string track = "";
        string screen = "";
        string action = "";
        string attribute1 = "";
        string attribute2 = "";
        string cost = "";

        switch (round)
        {
            case 1:
                track = "step_1";
                screen = "screen_5";
                action = "play";
                attribute1 = OnboardingFtueManager.GetWordAndScoreToBePlayedInCurrentRoundForPlayer().Item1;
                attribute2 = OnboardingFtueManager.GetWordAndScoreToBePlayedInCurrentRoundForPlayer().Item2.ToString();
                break;
            case 2:
                track = "step_2";
                screen = "screen_10";
                action = "play";
                attribute1 = OnboardingFtueManager.GetWordAndScoreToBePlayedInCurrentRoundForPlayer().Item1;
                attribute2 = OnboardingFtueManager.GetWordAndScoreToBePlayedInCurrentRoundForPlayer().Item2.ToString();
                break;
            case 3:
                track = "step_3";
                screen = "";
                action = "play";
                attribute1 = wordFormedByPlayer;
                attribute2 = playerThirdRoundScore.ToString();
                break;
        }
        cost = "";
        Track.TrackCounter("ftue", track, screen, action, attribute1, attribute2,
            cost, "", "");
    }

    /// <summary>
    /// Reports the running player total up to the current round and the length of the word just
    /// played.
    /// </summary>
    private void SendScoreTracking()
    {
        var round = OnboardingFtueManager.GetCurrentRoundNumber();
        string track = "";
        string screen = "";
        string action = "";
        string attribute1 = "";
        string attribute2 = "";
        string cost = "";

        switch (round)
        {
            case 1:
                track = "step_1";
                screen = "screen_5";
                action = "score";
                attribute1 = GetTotalScoreTillRound(true, 1).ToString();
                attribute2 = OnboardingFtueManager.GetWordAndScoreToBePlayedInCurrentRoundForPlayer().Item1
                    .Length.ToString();
                break;
            case 2:
                track = "step_2";
                screen = "screen_10";
                action = "score";
                attribute1 = GetTotalScoreTillRound(true, 2).ToString();
                attribute2 = OnboardingFtueManager.GetWordAndScoreToBePlayedInCurrentRoundForPlayer().Item1
                    .Length.ToString();
                break;
            case 3:
                track = "step_3";
                screen = "";
                action = "score";
                attribute1 = GetTotalScoreTillRound(true, 3).ToString();
                attribute2 = wordFormedByPlayer.Length.ToString();
                break;
        }
        
        cost = "";
        Track.TrackCounter("ftue", track, screen, action, attribute1, attribute2,
            cost, "", "");
    }

    /// <summary>
    /// Example: with one filled row the first image turns green and the label reads "ROUND 2 OF 3".
    /// With three rows the label is left unchanged. The loop runs only when the filled count does
    /// not exceed the number of images.
    /// </summary>
    private void InitProgressBar()
    {
        var noOfRowsFilled = GetUsedRows().Count;
        for (var i = 0; i < _ftueProgressBarImages.Length && noOfRowsFilled <= _ftueProgressBarImages.Length; i++)
        {
            if (i < noOfRowsFilled)
            {
                _ftueProgressBarImages[i].color = new Color32(0, 210, 107, 255);
            }
        }

        if (noOfRowsFilled >= 3)
        {
            return;
        }

        _roundText.text = "ROUND " + (noOfRowsFilled + 1) + " OF 3";
    }

    /// <summary>
    /// Hides tiles, drag slots and rack slots, then clears any prompt, once a word has been
    /// committed to the grid.
    /// </summary>
    protected override void HideTilesAndSlots()
    {
        HideUITiles();
        HideUISlots();
        HideTileRackSlots();
        CheckAndHideContextualPrompt();
    }

    private void HideUITiles()
    {
        for (var i = 0; i < _uiTiles.Length; i++)
        {
            _uiTiles[i].Hide();
        }
    }

    private void HideUISlots()
    {
        for (var i = 0; i < _uiSlots.Length; i++)
        {
            _uiSlots[i].Hide();
        }
    }

    private void HideTileRackSlots()
    {
        for (var i = 0; i < _tileRackSlots.Length; i++)
        {
            _tileRackSlots[i].Hide();
        }
    }

    /// <summary>
    /// Builds one DOTween sequence for a submitted word. Each rack tile rises, slides over its
    /// board slot, drops in and scales, then shine and focus effects follow with staggered starts.
    /// The onKill callback runs when the sequence is killed, which by default is on completion.
    /// </summary>
    protected override void WordFormedAnimationSequence(int rowIndex, List<int> usedRows, Action onKill, string scoreSlotScore = "")
    {
        wordFormedAnimationInProgress = true;
        SoundController.instance.PlayWordSubmitSound();
        swapButton.gameObject.SetActive(false);
        // Tiles still in the drag area fade out during the animation, and their particles are
        // switched off when it ends.
        var inactiveUiTiles = GetTilesInDragArea();
        
        ResetGrid(usedRows, false);
        
        userGridRows[rowIndex].ScoreSlot.HighlightScoreSlot(scoreSlotScore.TryParseToInt());

        for (var i = 0; i < inactiveUiTiles.Count; i++)
        {
            inactiveUiTiles[i].HideWithFade();
        }

        wordFormedAnimation = DOTween.Sequence();

        var tileRackSlots = new List<TileRackSlot>(TileRack.instance.GetActiveTileRackSlots());
        var allGrid = userGridRows;
        var wordLength = tileRackSlots.Count;

        var extraDuration = 0.0f;
        
        for (var index = 0; index < tileRackSlots.Count; index++)
        {
            var tile = tileRackSlots[index].UiTile;
            var destinationSlot = allGrid[rowIndex].BoardSlots[index].transform;
            // Starts are staggered by 0.3 / wordLength per tile; for 4 tiles, tiles lift at 0,
            // 0.075, 0.15 and 0.225 seconds.
            wordFormedAnimation.Insert(0f + index * (0.3f / wordLength),
                tile.transform.DOMoveY(destinationSlot.position.y + 250, 0.3f));
            wordFormedAnimation.Insert(WORD_FORMED_MOVE_DELAY + index * 0.3f / wordLength,
                tile.transform.DOMoveX(destinationSlot.position.x, 0.3f)
                    .SetEase(Ease.OutQuad).OnComplete(() => tile.TilePartile.SetActive(true)));
            wordFormedAnimation.Insert(WORD_FORMED_MOVE_DELAY + index * 0.3f / wordLength,
                tile.transform.DOMoveY(destinationSlot.position.y, 0.3f)
                    .SetEase(Ease.InQuad));
            // Join starts the scale alongside the tween added just before it, the downward move.
            wordFormedAnimation.Join(tile.transform.DOScale(WORD_FORMED_SCALE, 0.5f)
                .SetEase(Ease.OutBounce));
            wordFormedAnimation.InsertCallback(
                0f + WORD_FORMED_FADE_SHINE_DELAY_1 * wordLength + (index + 1) * (WORD_FORMED_FADE_SHINE_DELAY_2 / wordLength),
                tile.ShowAndFadeShine);
            wordFormedAnimation.Insert(0f + WORD_FORMED_CIRCULAR_FOCUS_DELAY_2 * wordLength + index * (0.25f / wordLength),
                tile.CircularFocus.transform.DOScale(WORD_FORMED_CIRCULAR_SCALE, 0.3f));
            // When the focus fade ends, its alpha and scale are reset and the particle is hidden,
            // so the same tile can be animated again.
            wordFormedAnimation.Insert(0f + 0.3f * wordLength + index * (0.25f / wordLength),
                tile.CircularFocus.DOFade(0f, 0.3f).OnComplete(() =>
                {
                    tile.CircularFocus.DOFade(0.6f, 0f);
                    tile.CircularFocus.transform.DOScale(Vector3.zero, 0f);
                    tile.TilePartile.SetActive(false);
                }));

            // The last iteration sets the time when the focus fades end. For 4 tiles that is 1.2 +
            // 3×0.0625 + 0.3 = 1.6875 seconds, when the per-tile score animations start.
            extraDuration = 0f + 0.3f * wordLength + index * (0.25f / wordLength) + 0.3f;
        }

        var letterScoreMap = MakeLetterScoreMap(OnboardingFtueManager.GetCurrentRoundNumber());
        ScoreMultiplier wordMultiplier = ScoreMultiplier.NONE;
        // As in the preview, only THINK in a round with a word multiplier gets that multiplier in
        // the tile scores.
        if (WORD_MULTIPLIER_DATA[OnboardingFtueManager.GetCurrentRoundNumber()] != ScoreMultiplier.NONE && wordSelected == WORD_AFTER_FIRST_SWAP)
        {
            wordMultiplier = WORD_MULTIPLIER_DATA[OnboardingFtueManager.GetCurrentRoundNumber()];
        }

        // Per-tile score animations run only when the runtime flag is 1, and only for tiles whose
        // multiplied score differs from the base letter score.
        if (RuntimeWrapper.SpecialTileAnim.value == 1)
        {
            for (var i = 0; i < tileRackSlots.Count; i++)
            {
                var uiTileCharString = tileRackSlots[i].UiTile.Ch;
                var letterScore = 0;
                if (letterScoreMap.ContainsKey(uiTileCharString))
                {
                    letterScore = letterScoreMap[uiTileCharString];
                }

                var scoreMultiplier = allGrid[rowIndex].BoardSlots[i].ScoreMultiplier;
                var finalScore = BaseUITile.GetFinalTileScore(letterScore, scoreMultiplier, wordMultiplier);
                if (letterScore != finalScore)
                {
                    tileRackSlots[i].UiTile.PlayScoreAnimation(wordFormedAnimation, extraDuration, finalScore);
                }
            }
        }

        allGrid[rowIndex].ScoreSlot.RotateScoreButtonAnimation(wordFormedAnimation, scoreSlotScore);
        wordFormedAnimation.OnKill(() =>
        {
            wordFormedAnimationInProgress = false;
            for (var i = 0; i < inactiveUiTiles.Count; i++)
            {
                inactiveUiTiles[i].TileDragAreaParticle.SetActive(false);
            }

            onKill?.Invoke();
        });
    }

    /// <summary>
    /// Writes a word into a user or opponent row, using the current round when roundNo is not
    /// positive. The multiplier applies to THINK in a round that has one, or to GREAT in any round,
    /// because &amp;&amp; binds tighter than ||.
    /// </summary>
    public override void PlayWordOnGrid(string wordPlayed, int rowIndex, string score,
        int roundNo = -1, bool isOpponent = false)
    {
        var gridRow = isOpponent ? oppGridRows : userGridRows;
        roundNo = roundNo > 0 ? roundNo : OnboardingFtueManager.GetCurrentRoundNumber();
        ScoreMultiplier wordScoreMultiplier = ScoreMultiplier.NONE;
        if (WORD_MULTIPLIER_DATA[roundNo] != ScoreMultiplier.NONE && wordPlayed.ToUpper() == WORD_AFTER_FIRST_SWAP
            || wordPlayed.ToUpper() == "GREAT")
        {
            wordScoreMultiplier = WORD_MULTIPLIER_DATA[roundNo];
        }
        
        gridRow[rowIndex].PlayWord(wordPlayed, score, BoardTilePrefab, -1, wordScoreMultiplier);
        if (!isOpponent)
        {
            // A player word replaces the best word only if it beats the manager's round-2 player
            // score, not the current best.
            if (score.TryParseToInt() > OnboardingFtueManager.GetScoreForRoundNumberForPlayer(2))
            {
                bestWordFormed = new Tuple<string, int>(wordPlayed, score.TryParseToInt());
            }
        }
    }
    
    /// <summary>
    /// Empty override that does not call the base, so the back button does nothing on this screen.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }

    /// <summary>
    /// Only one hand animation runs at a time; the hand is created once with its own canvas sorted
    /// above the screen. In the non-zero variant it is turned 180 degrees about Y.
    /// </summary>
    protected override void ShowHandAnimationOnTile(int tileIndex, float showPathAfter = -1f, Image swipePath = null)
    {
        if (isPlayingHandAnimation)
        {
            return;
        }
        
        if (_hand == null)
        {
            _hand = Instantiate(HandPrefab, transform);
            _hand.transform.SetAsLastSibling();
            _hand.SetActive(false);
            var canvas = _hand.AddComponent<Canvas>();
            _hand.SetActive(true);
            canvas.overrideSorting = true;
            canvas.sortingOrder = 1;
            if (Experiments.OnBoardingOpts != 0)
            {
                var scaleAngle = _hand.transform.eulerAngles;
                scaleAngle = new Vector3(scaleAngle.x, scaleAngle.y + 180, scaleAngle.z);
                _hand.transform.eulerAngles = scaleAngle;
            }
        }
        
        currentHandAnimatedTile = _uiTiles[tileIndex];
        
        // Variant 0 and round 3 use the tile's own hand animation; otherwise a drag animation runs
        // from a computed start point.
        if (Experiments.OnBoardingOpts == 0 || OnboardingFtueManager.GetCurrentRoundNumber() > 2)
        {
            currentHandAnimatedTile.ShowHandAnimationOnThisTile(_hand, dragThresholdPointA.position, showPathAfter, swipePath, () =>
            {
                currentHandAnimatedTile = null;
                isPlayingHandAnimation = false;
                CheckAndHideContextualPrompt();
            });
        }
        else
        {
            var startPosition = Constants.VECTOR3_ZERO;
            // Tile 0 starts 15 units below drag threshold point A. Later tiles start one slot
            // width to the right of the previous tile plus 7; for example, slot width 100 at scale
            // 0.5 gives 57.
            if (tileIndex == 0)
            {
                startPosition = dragThresholdPointA.transform.position;
                startPosition.y -= 15;
            }
            else
            {
                startPosition = _uiTiles[tileIndex - 1].transform.position;
                var slotScale = _tileRackSlots[0].transform.lossyScale.x;
                var slotSize = (_tileRackSlots[0].transform as RectTransform).rect;
                startPosition.x += 7 + slotSize.width * slotScale;
            }

            // Translation is needed for tile 0, and for tile 4 in round 2.
            var needsTranslation = tileIndex == 0 || OnboardingFtueManager.GetCurrentRoundNumber() == 2 && tileIndex == 4;

            (currentHandAnimatedTile as FtueUiTile)?.ShowHandDragAnimation(_hand, startPosition, needsTranslation, () =>
            {
                currentHandAnimatedTile = null;
                isPlayingHandAnimation = false;
                CheckAndHideContextualPrompt();
            });
        }
        
        isPlayingHandAnimation = true;
        Track.TrackCounter("ftue", $"step_{OnboardingFtueManager.GetCurrentRoundNumber()}", "hand_drag_anim", currentHandAnimatedTile.Ch, "",
            "", "", "", "");
    }

    /// <summary>
    /// Animates the opponent's word flying from the opponent's profile image into the opponent row
    /// matching lastRowPlayed. When it ends, the temporary tiles are removed, the word is written
    /// into the grid, it is tracked, and the callback runs.
    /// </summary>
    public override void PlayOpponentWordFormedAnimation(UnityAction callback, KeyValuePair<int, string> lastWordPlayed)
    {
        wordFormedAnimationInProgress = true;
        SoundController.instance.PlayWordSubmitSound();
        var allGrid = oppGridRows;
        var rowToAnimateOn = lastRowPlayed;
        var word = OnboardingFtueManager.GetWordAndScoreToBePlayedInCurrentRoundForOpponent().Item1; 

        // In free play the opponent plays "lot", or "not" when the player's word was "lot", so the
        // two words never match; that score becomes the opponent's round-3 score.
        if (string.IsNullOrEmpty(wordToBePlayedInThisTurn))
        {
            if (wordFormedByPlayer.ToLower().Equals("lot"))
            {
                word = "not";
            }
            else
            {
                word = "lot";
            }
            opponentThirdRoundScore = CalculateRowScore(word, lastRowPlayed);
        }
        
        var _wordFormedAnimation = DOTween.Sequence();
        _animationUiTiles.Clear();
        word = word.ToUpper();
        for (var i = 0; i < word.Length; i++)
        {
            var newTile = Instantiate(OpponentAnimUiTile, transform);
            _animationUiTiles.Add(newTile);
            var uiTile = newTile.GetComponent<UITile>();
            uiTile.Init(null, word[i].ToString(), null, GetLetterScore(word[i]));
            uiTile.transform.position = opponentProfileImage.position;

            var destinationSlot = allGrid[rowToAnimateOn].BoardSlots[i].transform;
            // Tile i starts at i × 0.25 / word length; for a 3-letter word, at 0, about 0.083 and
            // about 0.167 seconds.
            _wordFormedAnimation.Insert(i * (0.25f / word.Length),
                newTile.transform.DOMove(destinationSlot.position, 0.25f)
                    .OnComplete(() => uiTile.TilePartile.SetActive(true)));
            _wordFormedAnimation.Join(newTile.transform.DOScale(WORD_FORMED_SCALE, 0.5f)
                .SetEase(Ease.OutBounce));
            _wordFormedAnimation.InsertCallback(
                WORD_FORMED_FADE_SHINE_DELAY_1 * word.Length + i * (WORD_FORMED_FADE_SHINE_DELAY_2 / word.Length),
                uiTile.ShowAndFadeShine);
            
            _wordFormedAnimation.Insert(WORD_FORMED_CIRCULAR_FOCUS_DELAY_2 * word.Length + i * (0.25f / word.Length),
                    uiTile.CircularFocus.transform.DOScale(WORD_FORMED_CIRCULAR_SCALE, 0.3f));
            _wordFormedAnimation.Insert(0.3f * word.Length + i * (0.25f / word.Length),
                uiTile.CircularFocus.DOFade(0f, 0.3f).OnComplete(() =>
                {
                    uiTile.CircularFocus.DOFade(0.6f, 0f);
                    uiTile.CircularFocus.transform.DOScale(Vector3.zero, 0f);
                    uiTile.TilePartile.SetActive(false);
                }));
        }

        string score = CalculateRowScore(word, lastRowPlayed).ToString();
        allGrid[rowToAnimateOn].ScoreSlot.RotateScoreButtonAnimation(_wordFormedAnimation, score, false);
        
        _wordFormedAnimation.OnKill(() =>
        {
            wordFormedAnimationInProgress = false;
            DestroyAnimationUiTiles();
            PlayWordOnGrid(word, lastRowPlayed, score.ToString(), -1, true);
            SendOpponentMovePlayTracking(word, score);
            SendOpponentScoreTracking(word);
            callback?.Invoke();
        });
    }
    
    /// <summary>
    /// Same report as the player's score tracking, but with the opponent's running total and the
    /// cost field set to "instant_bot".
    /// </summary>
    private void SendOpponentScoreTracking(string word)
    {
        var round = OnboardingFtueManager.GetCurrentRoundNumber();
        string track = "";
        string screen = "";
        string action = "";
        string attribute1 = "";
        string attribute2 = "";
        string cost = "";

        switch (round)
        {
            case 1:
                track = "step_1";
                action = "score";
                attribute1 = GetTotalScoreTillRound(false, 1).ToString();
                attribute2 = word.Length.ToString();
                break;
            case 2:
                track = "step_2";
                action = "score";
                attribute1 = GetTotalScoreTillRound(false, 2).ToString();
                attribute2 = word.Length.ToString();
                break;
            case 3:
                track = "step_3";
                action = "score";
                attribute1 = GetTotalScoreTillRound(false, 3).ToString();
                attribute2 = word.Length.ToString();
                break;
        }
        cost = "instant_bot";
        Track.TrackCounter("ftue", track, screen, action, attribute1, attribute2,
            cost, "", "");
    }
    
    /// <summary>
    /// Reports the opponent's word and score for the current round, with "instant_bot" in the cost
    /// field.
    /// </summary>
    private void SendOpponentMovePlayTracking(string word, string score)
    {
        var round = OnboardingFtueManager.GetCurrentRoundNumber();
        string track = "";
        string screen = "";
        string action = "";
        string attribute1 = "";
        string attribute2 = "";
        string cost = "";

        switch (round)
        {
            case 1:
                track = "step_1";
                action = "play";
                attribute1 = word;
                attribute2 = score;
                break;
            case 2:
                track = "step_2";
                action = "play";
                attribute1 = word;
                attribute2 = score;
                break;
            case 3:
                track = "step_3";
                action = "play";
                attribute1 = word;
                attribute2 = score;
                break;
        }
        cost = "instant_bot";
        Track.TrackCounter("ftue", track, screen, action, attribute1, attribute2,
            cost, "", "");
    }

    /// <summary>
    /// Destroys the temporary opponent tiles; the list itself is cleared at the start of the next
    /// opponent animation.
    /// </summary>
    private void DestroyAnimationUiTiles()
    {
        for (var i = 0; i < _animationUiTiles.Count; i++)
        {
            Destroy(_animationUiTiles[i]);
        }
    }

    /// <summary>
    /// Letters of the tiles still in the drag area, in slot order.
    /// </summary>
    private string GetStringInUISlotsArea()
    {
        var currentWordStrBuilder = "";
        for (var i = 0; i < _uiSlots.Length; i++)
        {
            if (!_uiSlots[i].IsEmpty)
            {
                currentWordStrBuilder += _uiSlots[i].UiTile.Ch;
            }
        }

        return currentWordStrBuilder;
    }

    #endregion VIEW_PROCESS_FUNCTIONS_ROUND_DEPENDENT

    #region TRACKING_REFS
    
    /// <summary>
    /// Preset words: WISE is formed in step 1 on row 1, THIN triggers the first swap in step 2, and
    /// THINK is the word after that swap.
    /// </summary>
    private const string ROW_2_WORD = "WISE";
    private const string WORD_THIN = "THIN"; // first swap
    private const string WORD_AFTER_FIRST_SWAP = "THINK";
    private const string FREE = "FREE";
    
    #endregion TRACKING_REFS
    
    #region WORD_PROMPT

    /// <summary>
    /// Reset to null after each prompt attempt in WordHelpContextualPrompt.
    /// </summary>
    private Coroutine wordHelpContextualPromptCoroutine = null;
    private ContextualTileRack contextualTileRackArea;

    #endregion WORD_PROMPT
    
    #region AUTO_PLAY_CONTEXTUAL_PROMPT
    
    /// <summary>
    /// Readonly values chosen when the object is constructed, so a later change to the experiment
    /// does not change these delays for this instance.
    /// </summary>
    private readonly float FIRST_HAND_ANIMATION_TIME = Experiments.OnBoardingOpts == 0 ? 5f : WORD_FORMED_FADE_SHINE_DELAY_1;
    private readonly float FIRST_HAND_ANIMATION_TIME_POST_SWAP = Experiments.OnBoardingOpts == 0 ? 5f : 1f;
    /// <summary>
    /// Delay before the ghost-word prompt after free play starts or the rack empties: 8 seconds in
    /// variant 0, 4 in the other.
    /// </summary>
    private readonly float WORD_PROMPT_SHOW_DELAY = Experiments.OnBoardingOpts == 0 ? 8f : 4f;

    #endregion AUTO_PLAY_CONTEXTUAL_PROMPT
    
    #region CONTEXTUAL_PROMPT_RACK_AREA
    
    private GameboardLetterRackContextualPrompt _gameboardLetterRackContextualPrompt;
    
    #endregion CONTEXTUAL_PROMPT_RACK_AREA

    #region SPOTLIGHT_UI_DATA_REQUEST

    /// <summary>
    /// Chosen at construction from the screen width: narrower than 1080 pixels uses the smaller
    /// offset.
    /// </summary>
    private float SPOTLIGHT_TILE_DRAG_AREA_POSITION_OFFSET =
        UnityEngine.Screen.width / 1080f < 1 ? 70f : 130;

    private const float SPOTLIGHT_TILE_RACK_AREA_POSITION_OFFSET = 100;
    private const float SPOTLIGHT_SWAP_POSITION_OFFSET = 170;

    private float SPOTLIGHT_SUBMIT_THINK_POSITION_OFFSET =
        UnityEngine.Screen.width / 1080f < 1 ? 140 : 200;
    
    private static readonly Vector3 SPOTLIGHT_TILE_DRAG_AREA_SCALE = new Vector3(10f, 5.5f, 1f);
    private static readonly Vector3 SPOTLIGHT_TILE_RACK_AREA_SCALE = new Vector3(10f, 8f, 1f);
    private static readonly Vector3 SPOTLIGHT_SCORE_SLOT_SCALE = new Vector3(2f, 1.25f, 1f);
    private static readonly Vector3 SPOTLIGHT_SWAP_SCALE = new Vector3(12f, 7.5f, 1f);
    /// <summary>
    /// Scale factors given to the spotlight as part of the data returned by
    /// SpotlightUiDataRequested.
    /// </summary>
    private static readonly Vector3 SPOTLIGHT_SWAP_BIG_SCALE = new Vector3(15, 10.5f, 1f);
    private static readonly Vector3 SPOTLIGHT_SCREEN9_SCALE = new Vector3(13.4f, 7.8f, 1f);

    #endregion SPOTLIGHT_UI_DATA_REQUEST

    #region DATA_INITIALIZATION

    /// <summary>
    /// Variant 0 layout: rows of 3, 4 and 5 cells. Row indices match userGridRows and oppGridRows,
    /// and the multiplier at each position also drives scoring.
    /// </summary>
    private readonly Dictionary<int, List<ScoreMultiplier>> _gridData =
        new Dictionary<int, List<ScoreMultiplier>>
        {
            [0] = new List<ScoreMultiplier>
            {
                ScoreMultiplier.NONE,
                ScoreMultiplier.TL,
                ScoreMultiplier.NONE
            },
            [1] = new List<ScoreMultiplier>
            {
                ScoreMultiplier.DL,
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE
            },
            [2] = new List<ScoreMultiplier>
            {
                ScoreMultiplier.NONE,
                ScoreMultiplier.DL,
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.DW
            }
        };

    /// <summary>
    /// Layout for the non-zero variant; it differs only in row 0, where the triple-letter cell is
    /// last.
    /// </summary>
    private readonly Dictionary<int, List<ScoreMultiplier>> _gridDataV2 =
        new Dictionary<int, List<ScoreMultiplier>>
        {
            [0] = new List<ScoreMultiplier>
            {
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.TL
            },
            [1] = new List<ScoreMultiplier>
            {
                ScoreMultiplier.DL,
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE
            },
            [2] = new List<ScoreMultiplier>
            {
                ScoreMultiplier.NONE,
                ScoreMultiplier.DL,
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.DW
            }
        };

    /// <summary>
    /// Word multiplier per round: only round 2 has one (DW). Lookups need a round from 1 to 3.
    /// </summary>
    private readonly Dictionary<int, ScoreMultiplier> WORD_MULTIPLIER_DATA = new Dictionary<int, ScoreMultiplier>
    {
        {1, ScoreMultiplier.NONE},
        {2, ScoreMultiplier.DW},
        {3, ScoreMultiplier.NONE}
    };


    /// <summary>
    /// Tile indices guided in each preset turn: tiles 0 to 3 in the first two turns, then only tile
    /// 4 after the first swap.
    /// </summary>
    private readonly List<List<int>> indicesForHandAnimationPerTurn =
        new List<List<int>>
        {
            new List<int> {0, 1, 2, 3},
            new List<int> {0, 1, 2, 3},
            new List<int> {4},
        };


    /// <summary>
    /// Base score for each letter in the order of letters, so letterScore[i] belongs to letters[i].
    /// </summary>
    private readonly int[] letterScore =
    {
        1, 3, 3, 2, 1, 4, 3, 4, 1, 10, 5, 1, 3, 2, 1, 3, 11, 1, 1, 1, 3, 4, 4, 8, 4, 11
    };

    #endregion DATA_INITIALIZATION

    #region EVENT_SPOTLIGHTUIDATA

    /// <summary>
    /// Answers the spotlight popup with a position and scale for a named screen. Unknown names
    /// return zero position and unit scale; two names return zero scale.
    /// </summary>
    private SpotLightUiData SpotlightUiDataRequested(string screenname)
    {
        SpotLightUiData spotlightUiData;
        spotlightUiData.Position = Vector3.zero;
        spotlightUiData.Scale = Vector3.one;

        switch (screenname)
        {
            case "Step1Screen2":
                var tilePosition = tileDragAreaRectTransform.position;
                tilePosition = new Vector3(tilePosition.x, tilePosition.y + SPOTLIGHT_TILE_DRAG_AREA_POSITION_OFFSET);
                spotlightUiData.Position = tilePosition;
                spotlightUiData.Scale = SPOTLIGHT_TILE_DRAG_AREA_SCALE;
                break;
            case "Step1Screen4":
                spotlightUiData.Position = new Vector3(tileRackAreaRectTransform.position.x,
                    tileRackAreaRectTransform.position.y - SPOTLIGHT_TILE_RACK_AREA_POSITION_OFFSET);
                spotlightUiData.Scale = SPOTLIGHT_TILE_RACK_AREA_SCALE;
                break;
            case "Step1Screen5":
                if (Experiments.OnBoardingOpts == 0)
                {
                    spotlightUiData.Position = userGridRows[1].ScoreSlot.transform.position;
                    spotlightUiData.Scale = SPOTLIGHT_SCORE_SLOT_SCALE;
                }
                else
                {
                    var rect = userGridRows[1].transform as RectTransform;
                    spotlightUiData.Position = rect.position;
                    // In the non-zero variant the spotlight covers the whole row, using its
                    // sizeDelta as the scale.
                    spotlightUiData.Scale = rect.sizeDelta;
                }
                break;
            case "Step3Screen11":
            case "Step2Screen6":
                spotlightUiData.Scale = Vector3.zero;
                break;
            case "Step2Screen7":
                var tilePosition2 = tileDragAreaRectTransform.position;
                tilePosition2 = new Vector3(tilePosition2.x, tilePosition2.y + SPOTLIGHT_TILE_DRAG_AREA_POSITION_OFFSET);
                spotlightUiData.Position = tilePosition2;
                spotlightUiData.Scale = SPOTLIGHT_TILE_DRAG_AREA_SCALE;
                break;
            case "Step2Screen9":
                var tilePosition3 = tileDragAreaRectTransform.position;
                if (Experiments.OnBoardingOpts == 0)
                {
                    tilePosition3 = new Vector3(tilePosition3.x,
                        tilePosition3.y + SPOTLIGHT_TILE_DRAG_AREA_POSITION_OFFSET);
                    spotlightUiData.Scale = SPOTLIGHT_TILE_DRAG_AREA_SCALE;
                }
                else
                {
                    spotlightUiData.Scale = SPOTLIGHT_SCREEN9_SCALE;
                }

                spotlightUiData.Position = tilePosition3;
                break;
            case "Step2Screen8":
                spotlightUiData.Position = swapButton.transform.position;
                var scale = SPOTLIGHT_SWAP_SCALE;
                // Scales with the screen: taller than 1920 multiplies by height/1920, otherwise
                // narrower than 1080 divides by width/1080. For example, at 720×1280 it divides by
                // 0.667, giving (18, 11.25, 1.5).
                var scaleX = UnityEngine.Screen.height / 1920f;
                var scaleY = UnityEngine.Screen.width / 1080f;
                if (scaleX > 1)
                {
                    scale *= scaleX;
                }
                else if (scaleY < 1)
                {
                    scale /= scaleY;
                }
                spotlightUiData.Scale = scale;
                break;
            case "Step2Screen10":
                if (Experiments.OnBoardingOpts == 0)
                {
                    spotlightUiData.Position = new Vector3(tileRackAreaRectTransform.position.x,
                        tileRackAreaRectTransform.position.y - SPOTLIGHT_SUBMIT_THINK_POSITION_OFFSET);
                    spotlightUiData.Scale = SPOTLIGHT_TILE_DRAG_AREA_SCALE;
                }
                else
                {
                    var rect = userGridRows[2].transform as RectTransform;
                    spotlightUiData.Position = rect.position;
                    spotlightUiData.Scale = rect.sizeDelta;
                }
                break;
        }

        return spotlightUiData;
    }

    #endregion EVENT_SPOTLIGHTUIDATA

    #region WORD PROMPT

    /// <summary>
    /// Hides any prompt and cancels a pending one before scheduling, so only one prompt timer is
    /// ever pending.
    /// </summary>
    private void CheckAndShowWordContextualPrompt()
    {
        CheckAndHideContextualPrompt();
        Invoke(nameof(WordHelpContextualPrompt), WORD_PROMPT_SHOW_DELAY);
    }

    /// <summary>
    /// Runs only when the rack has no active slots. It shows the ghost word first and then the hand
    /// on the word's first tile, checking again before each step that the rack is still empty.
    /// </summary>
    private void WordHelpContextualPrompt()
    {
        var canShowPrompt = true;
        var emptyTileRackSlotCount = TileRack.instance.GetActiveTileRackSlots().Count == 0;
        if (emptyTileRackSlotCount)
        {
            
            canShowPrompt = IsTileRackEmpty();
            if (canShowPrompt)
            {
                ShowWordPrompt(0);
            }
            canShowPrompt = IsTileRackEmpty();
            if (canShowPrompt)
            {
                ShowWordPrompt(1);
            }
        }

        wordHelpContextualPromptCoroutine = null;
    }

    /// <summary>
    /// Empty means no rack slot reports a tile, regardless of which slots are active.
    /// </summary>
    private bool IsTileRackEmpty()
    {
        for (var i = 0; i < _tileRackSlots.Length; i++)
        {
            if (!_tileRackSlots[i].IsSlotEmpty())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Acts only when the drag area holds a known seven-letter rack. Step 0 shows the ghost word on
    /// the contextual rack, created on first use as the last child of its parent; step 1 points the
    /// hand at the tile with the word's first letter.
    /// </summary>
    private void ShowWordPrompt(int stepNumber)
    {
        var slotsString = GetStringInUISlotsArea();
        if (!CanShowWordPromptForString(slotsString))
        {
            return;
        }

        var wordToBeShown = GetWordToShowForWordPrompt().ToUpper();
        switch (stepNumber)
        {
            case 0:
                if (!string.IsNullOrEmpty(wordToBeShown))
                {
                    if (contextualTileRackArea == null)
                    {
                        GameObject tileRackArea =
                            Instantiate(ContextualTileRackPrefabGetter, contextualTileRackParent);
                        contextualTileRackArea = tileRackArea.GetComponent<ContextualTileRack>();
                        var containerTransform = contextualTileRackArea.transform.parent;
                        var places = containerTransform.childCount;
                        // Making it the last sibling draws the ghost rack above the other children
                        // of the same parent.
                        contextualTileRackArea.transform.SetSiblingIndex(places - 1);
                    }

                    contextualTileRackArea.ShowWord(wordToBeShown.ToUpper());
                    Track.TrackCounter("ftue", "", "", "ghost_tile",
                        wordToBeShown, GetStringInUISlotsArea(), "step_3", "", "");
                }
                else
                {
                    PSGameUtil.LoggerError(nameof(GameboardScreen), nameof(ShowWordPrompt),
                        "Incorrect rack, incorrect word to show. Please fix the issue.");
                }

                break;
            case 1:
                if (!string.IsNullOrEmpty(wordToBeShown))
                {
                    var mapString = string.Empty;
                    foreach (var uiTile in _uiTiles)
                    {
                        mapString += uiTile.Ch;
                    }
                    // IndexOf finds the first tile with that letter, so for duplicate letters the
                    // hand targets the leftmost one.
                    var index = mapString.IndexOf(wordToBeShown[0]);
                    if (index >= 0)
                    {
                        ShowHandAnimationOnTile(index);
                    }
                }

                break;
            default:
                PSGameUtil.LoggerError(nameof(GameboardFtueScreenV2), nameof(ShowWordPrompt),
                    "Something went wrong : Please fix the issue");
                break;
        }
    }

    /// <summary>
    /// Requires exactly seven letters, each present in one rack of the current variant. Only
    /// membership is checked, not counts; for example, "WENXCVC" matches "NEWXCVC".
    /// </summary>
    private bool CanShowWordPromptForString(string slotsString)
    {
        if (slotsString.Length != 7)
        {
            return false;
        }
        
        var rackList = new List<string>();
        if (Experiments.OnBoardingOpts != 0)
        {
            rackList.Add("NEWXCVC");
            rackList.Add("CANVONE");
        }
        else
        {
            rackList.Add("OWLTXVN");
            rackList.Add("JOYTNEW");
        }

        foreach (var rack in rackList)
        {
            var hasIncorrectChar = false;
            for (var i = 0; i < slotsString.Length; i++)
            {
                if (!rack.Contains(slotsString[i]))
                {
                    hasIncorrectChar = true;
                }
            }

            if (!hasIncorrectChar)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same length and every character present in the rack; counts are not compared, so "NNNNNNN"
    /// matches "CANVONE".
    /// </summary>
    private bool DoesStringMatchShuffledRack(string str, string rack)
    {
        if (str.Length != rack.Length)
        {
            return false;
        }
        
        for (var i = 0; i < str.Length; i++)
        {
            if (!rack.Contains(str[i]))
            {
                return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Racks are checked in a fixed order and the first match wins; no match returns an empty
    /// string, which ShowWordPrompt logs as an error in step 0.
    /// </summary>
    private string GetWordToShowForWordPrompt()
    {
        if (DoesStringMatchShuffledRack(GetStringInUISlotsArea(), "OWLTXVN"))
        {
            return "OWL";    
        }

        if (DoesStringMatchShuffledRack(GetStringInUISlotsArea(), "JOYTNEW"))
        {
            return "JOY";
        }

        if (DoesStringMatchShuffledRack(GetStringInUISlotsArea(), "NEWXCVC"))
        {
            return "NEW";
        }

        if (DoesStringMatchShuffledRack(GetStringInUISlotsArea(), "CANVONE"))
        {
            return "CAN";
        }

        return "";
    }

    private void CheckAndHideContextualPrompt()
    {
        // From round 3 the hand animation is part of the prompt, so it is hidden too.
        if (OnboardingFtueManager.GetCurrentRoundNumber() >= 3)
        {
            CheckAndHideHandAnimationFromTile();
        }
        
        if (contextualTileRackArea != null && contextualTileRackArea.IsShowingWord)
        {
            contextualTileRackArea.Hide();
        }

        if (IsInvoking(nameof(WordHelpContextualPrompt)))
        {
            CancelInvoke(nameof(WordHelpContextualPrompt));
        }
    }

    /// <summary>
    /// A tap brings a pending prompt forward to the shorter WORD_FORMED_FADE_SHINE_DELAY_1 delay,
    /// unless the ghost word is already showing.
    /// </summary>
    public void ShowWordPromptOnScreenTap()
    {
        if (contextualTileRackArea != null && contextualTileRackArea.IsShowingWord)
        {
            return;
        }
        
        if (IsInvoking(nameof(WordHelpContextualPrompt)))
        {
            CancelInvoke(nameof(WordHelpContextualPrompt));
        }

        Invoke(nameof(WordHelpContextualPrompt), WORD_FORMED_FADE_SHINE_DELAY_1);
    }

    /// <summary>
    /// Stops the hand only when one is running on a known tile, then clears both flags so the next
    /// hint can start.
    /// </summary>
    private void CheckAndHideHandAnimationFromTile()
    {
        if (isPlayingHandAnimation && currentHandAnimatedTile != null)
        {
            isPlayingHandAnimation = false;
            currentHandAnimatedTile.CheckAndHideHandAnimation();
            currentHandAnimatedTile = null;
        }
    }

    #endregion WORD_PROMPT

    #region SCREEN_TAP
    
    /// <summary>
    /// Only the non-zero variant reacts, and taps over any object tagged UiTileArea are ignored so
    /// tile interactions do not trigger the prompt.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (Experiments.OnBoardingOpts == 0)
        {
            return;
        }
        
        foreach (var o in eventData.hovered)
        {
            if (o.CompareTag("UiTileArea"))
            {
                return;
            }
        }
        ShowWordPromptOnScreenTap();
    }
    
    #endregion SCREEN_TAP
}
