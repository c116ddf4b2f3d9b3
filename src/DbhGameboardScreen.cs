/*
 * Runs the board for one single-player daily word-hunt game. It lays out grid rows from the game's
 * grid data, pairs rack letters with draggable tiles, and previews the word on the rack in every
 * unused row. Other components reach it through static delegates: Awake subscribes the handlers,
 * OnDestroy removes them, and the Raise methods fire them. Initialize must run before Show so the
 * game object and layout exist, and PostShow then builds the grid and tiles. Choosing a row
 * records and syncs the move first, then plays a DOTween sequence whose kill callback finishes the
 * round or the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using ZallaVan;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DbhGameboardScreen : TweenedScreen
{
    private const string DBH_BOARD_TILE_PREFAB_NAME = "DbhBoardTile";

    /// <summary>
    /// Timings in seconds, plus the lift height in world units, used by
    /// WordFormedAnimationSequence. A tile rises WORD_FORMED_MOVE_Y_OFFSET above its target slot
    /// before dropping into it.
    /// </summary>
    protected const float WORD_FORMED_TILE_FADE_DELAY = 0f;
    protected const float WORD_FORMED_MOVE_Y_TIMER = 0.3f;
    protected const float USER_WORD_FORMED_MOVE_TIMER = 0.3f;
    protected const float OPPONENT_WORD_FORMED_MOVE_TIMER = 0.25f;
    protected const float WORD_FORMED_MOVE_DELAY = 0.2f;
    protected const float WORD_FORMED_MOVE_Y_OFFSET = 250f;
    protected const float WORD_FORMED_SCALE_TIMER = 0.5f;
    protected const float WORD_FORMED_SCALE_OPPONENT_TIMER = 0.5f;
    protected const float WORD_FORMED_FADE_SHINE_DELAY_1 = 0.1f;
    protected const float WORD_FORMED_FADE_SHINE_DELAY_2 = 0.4f;
    protected const float WORD_FORMED_CIRCULAR_FOCUS_DELAY_1 = 0.25f;
    protected const float WORD_FORMED_CIRCULAR_FOCUS_DELAY_2 = 0.15f;
    protected const float WORD_FORMED_CIRCULAR_FOCUS_DELAY_3 = 0.3f;
    protected const float WORD_FORMED_CIRCULAR_FOCUS_TIMER = 0.3f;

    /// <summary>
    /// Final scale each tile tweens to as it lands in its grid slot; z stays at 1.
    /// </summary>
    protected static readonly Vector3 WORD_FORMED_SCALE = new Vector3(0.6640625f, 0.6640625f, 1f);
    protected static readonly Vector3 WORD_FORMED_CIRCULAR_SCALE = new Vector3(1.5f, 1.5f, 1f);
    protected static readonly int[] rowIndices = new[] { 0, 1, 2, 3, 4 };
    /// <summary>
    /// Flexible heights for _boardElements, by index, applied when the banner ad is hidden. The
    /// with-banner list holds the same four entries in the same order, and both are indexed by
    /// _boardElements, so that array must have no more than four entries.
    /// </summary>
    protected static readonly float[] _flexibleHeightValueWithoutBannerAd = new float[] { 0, 12, 78, 10 };

    public static DbhGameboardScreen instance { get; private set; }
    #region serialized fields

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private DbhGridRow[] _dbhGridRows;
    /// <summary>
    /// The UI slots and the UI tiles are parallel arrays. Slot i starts out holding tile i, and
    /// tile i takes letter i of the rack.
    /// </summary>
    [SerializeField]
    private DbhUISlot[] _dbhUISlots;
    [SerializeField]
    private DbhUITile[] _dbhUITiles;
    /// <summary>
    /// Parent transform for each UI tile, indexed like _dbhUITiles and passed to it in
    /// InitDbhUITiles.
    /// </summary>
    [SerializeField] protected Transform[] _dbhUITilesParents;
    [SerializeField]
    protected DbhTileRackSlot[] _dbhTileRackSlots;
    /// <summary>
    /// Its world y sets the upper drag limit exposed as MaxUiTileDragThreshold. Its position is
    /// also handed to the tile that plays the tutorial hand animation.
    /// </summary>
    [SerializeField]
    protected Transform dragThresholdPointA;
    [SerializeField]
    private DbhGameboardBottomHud _dbhGameboardBottomHud;
    [SerializeField]
    private WELRERENText _dayProgressText;
    [SerializeField]
    private WELRERENText _wordProgressText;
    [SerializeField]
    private CoinsCounter _coinsCounter;
    [SerializeField] private RectTransform _screenRT;

    [SerializeField] private GameObject _bingoBanner;
    [SerializeField] private LayoutElement[] _boardElements;
    
    [Space]
    [Header("PREFAB REFERENCES")]
    [SerializeField]
    private GameObjectBundleReference _dbhBoardTilePrefab;
    [SerializeField]
    private GameObjectBundleReference handReference;
    /// <summary>
    /// Game state for this screen, supplied through Initialize and read throughout the rest of the
    /// screen.
    /// </summary>
    private DbhSpGame _dbhSinglePlayerGame;
    private bool _dbhGameboardInitInProgress = false;
    /// <summary>
    /// True from the start of WordFormedAnimationSequence until its sequence is killed; back
    /// navigation is ignored meanwhile.
    /// </summary>
    private bool _wordFormedAnimationInProgress;
    private GameObject _hand;
    private string _wordSelected;
    /// <summary>
    /// Set to -1 after a word is played. OnWordSelectedOnGrid sets it before SyncMove reads it
    /// through UpdateDbhGridRowData.
    /// </summary>
    private int _rowSelected;
    /// <summary>
    /// Index of the last revealed letter of the hint word, or -1 when none is revealed.
    /// HintButtonClicked advances it by one per hint.
    /// </summary>
    private int _hintRevealIndex;
    private string _hintWord;
    private int _hintRowIndex;
    private bool hintTilesOnRackSlot = false;
    private bool isPlayingHandAnimation = false;
    public bool isWordPlacedOnRack;
    private bool _showBannerAd;
    private RectTransform _rootCanvasRT;
    /// <summary>
    /// Static, so every instance shares one pool. Awake creates it from the prefab asset only once,
    /// and AddDbhBoardTilesInPool returns tiles to it.
    /// </summary>
    private static ObjectPool<GameObject> _dbhBoardTileObjectPool;
    /// <summary>
    /// Also static. It is filled once from the first root canvas height seen, and later instances
    /// reuse those values.
    /// </summary>
    private static List<float> _flexibleHeightValueWithBannerAd = null;

    private DbhUITile currentHandAnimatedTile;
    /// <summary>
    /// World y of dragThresholdPointA, read in Initialize and again after the screen is resized.
    /// </summary>
    private static float _maxUiTileDragThreshold;

    #endregion serialized fields

    #region events
    /// <summary>
    /// These delegates take a params object array, and receivers unpack it by position;
    /// OnWordSelectedOnGrid, for example, reads a row index from the first element.
    /// </summary>
    public delegate void OnDBhUITileClicked(params object[] args);

    public delegate void OnSuccessfullScreenInitialized(params object[] args);

    public delegate void OnWordSelected(params object[] args);

    /// <summary>
    /// The static delegates below are the screen's inbound messages. Awake attaches handlers to
    /// them, OnDestroy detaches them, and the Raise methods let other components fire them without
    /// holding a reference to this screen. Each Raise call is null-conditional, so firing one that
    /// has no subscriber does nothing.
    /// </summary>
    private static Action<List<DbhBoardTile>> DoRegisterDbhBoardTileInPool;

    public static Action onDbhTilePlaced;

    public static Action OnShuffleClicked;

    public static Action OnBackButtonClicked;

    public static OnDBhUITileClicked onDbhUITileClicked;

    public static Action OnRecallClicked;

    public static OnWordSelected onWordSelected;

    public static OnSuccessfullScreenInitialized onSuccessfullScreenInitialized;

    private static Action<int> OnEnableClickOnSpecificScoreButton;

    private static Action<bool> OnToggleDragOnUiTiles;
    
    private static Action<string, bool> OnEnableDragOnSpecificUiTile;
    
    #region raise events

    public static void RaiseDoRegisterDbhBoardTileInPool(List<DbhBoardTile> dbhBoardTiles)
    {
        DoRegisterDbhBoardTileInPool?.Invoke(dbhBoardTiles);
    }

    public static void RaiseOnDbhTilePlaced()
    {
        onDbhTilePlaced?.Invoke();
    }

    public static void RaiseOnShuffleClicked()
    {
        OnShuffleClicked?.Invoke();
    }

    public static void RaiseOnBackButtonClicked()
    {
        OnBackButtonClicked?.Invoke();
    }

    public static void RaiseOnDbhUITileClicked(params object[] args)
    {
        onDbhUITileClicked?.Invoke(args);
    }

    public static void RaiseOnRecallClicked()
    {
        OnRecallClicked?.Invoke();
    }

    public static void RaiseOnWordSelected(params object[] args)
    {
        onWordSelected?.Invoke(args);
    }

    public static void RaiseOnSuccessfullScreenInitialized(params object[] args)
    {
        onSuccessfullScreenInitialized?.Invoke(args);
    }

    public static void RaiseOnEnableClickOnSpecificScoreButton(int index)
    {
        OnEnableClickOnSpecificScoreButton?.Invoke(index);
    }

    public static void RaiseOnToggleDragOnUiTiles(bool toggle)
    {
        OnToggleDragOnUiTiles?.Invoke(toggle);
    }
    
    public static void RaiseOnEnableDragOnSpecificUiTile(string letter, bool showHandAnimation)
    {
        OnEnableDragOnSpecificUiTile?.Invoke(letter, showHandAnimation);
    }
    
    /// <summary>
    /// Because it is an event, it can be invoked only inside this class, so RaiseOnDebugPlayWord is
    /// the way to fire it.
    /// </summary>
    protected static event Action<int> OnDebugPlayWord;
    
    public static void RaiseOnDebugPlayWord(int rowIndex)
    {
        OnDebugPlayWord?.Invoke(rowIndex);
    }
    #endregion raise events

    /// <summary>
    /// Invoked, if set, once the word-formed sequence is killed. The call is null-conditional, so
    /// the field may be left unassigned.
    /// </summary>
    protected UnityEvent wordFormedAnimationCallback;

    #endregion events

    #region properties

    public static ObjectPool<GameObject> DbhBoardTileObjectPool => _dbhBoardTileObjectPool;
    public static float MaxUiTileDragThreshold => _maxUiTileDragThreshold;

    #endregion properties

    #region monobehaviour functions

    /// <summary>
    /// Creates the shared pool and the banner layout list only when they are absent, because both
    /// are static and outlive a single screen. It then subscribes each handler; OnDestroy must
    /// remove every one of these subscriptions.
    /// </summary>
    void Awake()
    {
        if (_dbhBoardTileObjectPool == null)
        {
            _dbhBoardTileObjectPool = new ObjectPool<GameObject>(_dbhBoardTilePrefab.GetAsset());
        }

        if (_flexibleHeightValueWithBannerAd == null)
        {
            _flexibleHeightValueWithBannerAd = new List<float>();
        }
        
        // These handlers are added to static delegates, which keep this instance reachable and
        // callable until the handlers are removed.
        DoRegisterDbhBoardTileInPool += AddDbhBoardTilesInPool;
        DbhGridRow.OnDbhGridRowTouched += ShowDictionaryPopup;
        OnShuffleClicked += Shuffle;
        onDbhUITileClicked += OnDbhUITileClicked;
        OnRecallClicked += Recall;
        onWordSelected += OnWordSelectedOnGrid;
        OnBackButtonClicked += BackButtonClicked;
        DbhHintButton.OnHintButtonClicked += HintButtonClicked;
        DbhUITile.OnDbhTilePlacedOnRackSlot += OnDbhTilePlacedOnRackSlot;
        DbhUITile.OnDbhTilePlacedOnUISlot += OnDbhTilePlacedOnUISlot;
        OnEnableDragOnSpecificUiTile += EnableDragOnSpecificUiTile;
        OnEnableClickOnSpecificScoreButton += EnableClickOnSpecificScoreButton;
        OnToggleDragOnUiTiles += ToggleDragOnUiTiles;
        OnDebugPlayWord += DebugPlayWord;
    }

    /// <summary>
    /// Tile placements caused by a hint skip the preview; all other placements recheck the rack
    /// word.
    /// </summary>
    private void OnDbhTilePlacedOnRackSlot(DbhUITile dbhUITile, bool fromHintButton = false)
    {
        if (!fromHintButton)
        {
            CheckAndShowWordOnGrid();
        }
    }

    private void OnDbhTilePlacedOnUISlot(DbhUITile dbhUITile)
    {
        CheckAndShowWordOnGrid();
    }

    /// <summary>
    /// Reads the word now on the rack and clears any preview from the unused rows. The word is
    /// previewed in each unused row only when the word list accepts it and the grid does not
    /// already hold it. Every path resets the rows, so removing a tile wipes a stale preview. For
    /// example, a rack spelling a word already played in row 0 leaves every unused row blank.
    /// </summary>
    private void CheckAndShowWordOnGrid()
    {
        string activeWord = DbhTileRack.instance.GetActiveWord();
        List<int> unUsedRows = _dbhSinglePlayerGame.GetUnsedRowsList();

        if (_dbhGameboardInitInProgress)
        {
            return;
        }

        if (string.IsNullOrEmpty(activeWord))
        {
            ResetGrid(unUsedRows);
            return;
        }

        if (!WordListManager.CheckIfWordPlayable(activeWord) || IsWordAlreadyPlayedOnGrid(activeWord))
        {
            ResetGrid(unUsedRows);
            return;
        }

        // Remembered for SyncMove and OnPlayWord when a row is later chosen.
        _wordSelected = activeWord;
        ResetGrid(unUsedRows);
        ShowWordOnGrid(unUsedRows, activeWord);
    }

    /// <summary>
    /// Exact, case-sensitive match against the words already placed, using the default string
    /// equality of List.Contains.
    /// </summary>
    private bool IsWordAlreadyPlayedOnGrid(string word)
    {
        var wordsPlayedOnGrid = new List<string>(_dbhSinglePlayerGame.GetWordsPlayedOnGrid());
        return wordsPlayedOnGrid.Contains(word);
    }

    #endregion monobehaviour functions

    #region screen base functions

    /// <summary>
    /// Takes the game from the first parameter when it is a DbhSpGame; otherwise the field keeps
    /// whatever an earlier call stored. A game without hints starts the background search for
    /// possible moves. Layout sizing runs before base.Initialize.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length >= 1)
        {
            if (parameters[0] is DbhSpGame)
            {
                _dbhSinglePlayerGame = (DbhSpGame)parameters[0];
            }
        }

        // Read here so a drag limit exists before layout; AdjustScreenSize reads it again after
        // resizing the screen.
        _maxUiTileDragThreshold = dragThresholdPointA.transform.position.y;

        if (_dbhSinglePlayerGame == null)
        {
            PSGameUtil.LoggerError(nameof(DbhGameboardScreen), nameof(Initialize), "Dbh Single Player Game is null. This should never happen. Please check and fix the issue.");
        }
        else
        {
            // A game opened without a rack gets today's rack, and the assignment is tracked
            // together with the round number.
            if (string.IsNullOrEmpty(_dbhSinglePlayerGame.Rack))
            {
                DbhDataManager.instance.SetTodaysDbhRack();
                _dbhSinglePlayerGame.Rack = DbhDataManager.instance.GetRackForTheDay();
                Track.TrackCounter(Constants.NomenclatureCounter.game, _dbhSinglePlayerGame.GameId, Constants.NomenclatureCounter.rack_assign, _dbhSinglePlayerGame.RoundNo.ToString(), _dbhSinglePlayerGame.Rack, "dbh_gameboard");
            }

            if (_dbhSinglePlayerGame.HintDictionary == null || _dbhSinglePlayerGame.HintDictionary.Count == 0)
            {
                _dbhSinglePlayerGame.RunBackGroundWorkerForPossibleMoves();
            }

            // Resumes the hint progress saved in the game, so a reopened board continues from the
            // same letter.
            _hintRevealIndex = _dbhSinglePlayerGame.CurrentHintRevealIndex;
        }
        // Asks the ads manager whether the board should make room for a banner; AdjustScreenSize
        // reads the answer.
        _showBannerAd = GamesAdsManager.instance.CanAdjustScreenSizeForGameboard(this);
        SetupBoardSizes();
        return base.Initialize(parameters);
    }

    private void SetupBoardSizes()
    {
        _rootCanvasRT = ScreenManager.Instance.GetScreenRootCanvasRectTransform();
        StartCoroutine(AdjustScreenSize());
    }

    /// <summary>
    /// Unity runs a coroutine synchronously up to its first yield, so every change here happens
    /// inside the StartCoroutine call and only the final wait is deferred. The screen first takes
    /// the root canvas height. With a banner, each board element then gets its banner height.
    /// Without one, the default heights are applied only if the banner object was active, so an
    /// already hidden banner leaves the layout untouched.
    /// </summary>
    private IEnumerator AdjustScreenSize()
    {
        _screenRT.sizeDelta = new Vector2(_screenRT.sizeDelta.x, _rootCanvasRT.sizeDelta.y);
        _maxUiTileDragThreshold = dragThresholdPointA.transform.position.y;
        // Computed only while the static list is empty, so later instances reuse the values from
        // the first canvas height.
        if (_flexibleHeightValueWithBannerAd.Count == 0)
        {
            SetValuesForGameboardComponents(_rootCanvasRT.sizeDelta.y);
        }
        if (_bingoBanner != null)
        {
            if (_showBannerAd)
            {
                _bingoBanner.SetActive(true);
                for (var i = 0; i < _boardElements.Length; i++)
                {
                    _boardElements[i].flexibleHeight = _flexibleHeightValueWithBannerAd[i];
                }
            }
            else
            {
                if (_bingoBanner.activeSelf)
                {
                    _bingoBanner.SetActive(false);
                    for (var i = 0; i < _boardElements.Length; i++)
                    {
                        _boardElements[i].flexibleHeight = _flexibleHeightValueWithoutBannerAd[i];
                    }
                }
            }
        }
        yield return new WaitForEndOfFrame();
    }
    
    /// <summary>
    /// Splits 17 percent of the screen height between the grid-row band and the divider above it,
    /// after taking 150 units off for the bottom section. For a height of 1920, the row is 326.4,
    /// and (326.4 - 150) / 1920 x 100 = 9.1875. The divider gets 17 - 9.1875 = 7.8125, giving
    /// [7.8125, 9.1875, 73, 10]; the last two are fixed values for the top bar and its padding.
    /// </summary>
    private void SetValuesForGameboardComponents(float screenHeight)
    {
        float topBarHeight = 73;
        float topBarEndPaddingHeight = 10;
        float bottomSectionHeight = 150;
        var gridRowHeight = screenHeight * 0.17f;
      
        var gridRowHeightPercentage = ((gridRowHeight - bottomSectionHeight)/screenHeight) * 100;
        var topComponentDividerSectionHeight = 17 - gridRowHeightPercentage;
        
        float[] newValues = new float[]{topComponentDividerSectionHeight,gridRowHeightPercentage,topBarHeight,topBarEndPaddingHeight};
        _flexibleHeightValueWithBannerAd = new List<float>(newValues);
    }
    
    /// <summary>
    /// During the first-time tutorial the base Show is bypassed, and the intro animation, PostShow
    /// and notch adjustment run directly here.
    /// </summary>
    public override void Show()
    {
        if (DailyBingoHuntFtueManager.Instance.DbhFtueInProgress)
        {
            IntroAnimation();
            PostShow();
            AdjustForNotch();
            return;
        }
        base.Show();
    }

    /// <summary>
    /// Builds the grid rows from saved state first, so words already played appear. Tiles and rack
    /// slots are initialized only while the game is running; a finished game hides the tiles
    /// instead. Listeners of the screen-initialized event run before the hint letters and progress
    /// texts are drawn.
    /// </summary>
    public override void PostShow()
    {
        SetupDbhGrid();

        if (!_dbhSinglePlayerGame.GameOver)
        {
            InitDbhUISlots();
            InitDbhUITiles();
            InitDbhTileRackSlots();
        }
        else
        {
            HideDbhUITiles();
        }

        RaiseOnSuccessfullScreenInitialized();
        CheckAndShowUsedHint();
        SetupDayProgressText();
        SetupWordProgressText(_dbhSinglePlayerGame.RoundNo);
        SetupCoinsCounter();
        Track.TrackCounter(Constants.NomenclatureCounter.game, _dbhSinglePlayerGame.GameId, Constants.NomenclatureCounter.view, "dbh", _dbhSinglePlayerGame.RoundNo.ToString());
        base.PostShow();
    }

    private void SetupCoinsCounter()
    {
        _coinsCounter.Init();
    }

    /// <summary>
    /// Once today's hunt is complete the current progress is shown; otherwise the next progress
    /// value is shown.
    /// </summary>
    private void SetupDayProgressText()
    {
        _dayProgressText.text = DbhDataManager.instance.IsDailyBingoHuntCompletedForTheDay() ? DbhDataManager.instance.GetCurrentProgress().ToString() : DbhDataManager.instance.GetNextProgress().ToString();
    }

    /// <summary>
    /// Redraws letters 0 through the saved reveal index on the hint row; an index of 2 draws three
    /// letters. The third argument is false here, unlike the two-argument call HintButtonClicked
    /// uses when it reveals a new letter.
    /// </summary>
    private void CheckAndShowUsedHint()
    {
        if (_dbhSinglePlayerGame.CurrentHintRevealIndex > -1)
        {
            for (int i = 0; i <= _dbhSinglePlayerGame.CurrentHintRevealIndex; i++)
            {
                _dbhGridRows[_dbhSinglePlayerGame.CurrentHintRowIndex].ShowHintOnGrid(_dbhSinglePlayerGame.CurrentHintWord, i, false);
            }
        }
    }

    private void HideDbhUITiles()
    {
        for (int i = 0; i < _dbhUITiles.Length; i++)
        {
            _dbhUITiles[i].Hide();
        }
    }

    /// <summary>
    /// For each grid row, builds row data from the game's grid: the slot count, a map from slot
    /// position to its integer score modifier, and the word already played there, if any. Rows with
    /// a word rebuild their board tiles and have their score slot disabled. The game's grid data
    /// needs an entry for every index in _dbhGridRows.
    /// </summary>
    private void SetupDbhGrid()
    {
        for (int rowIndex = 0; rowIndex < _dbhGridRows.Length; rowIndex++)
        {
            DbhGridRowData gridRowData = default(DbhGridRowData);
            gridRowData.rowIndex = rowIndex;
            gridRowData.noOfSlotsToBeShown = _dbhSinglePlayerGame.GridData[rowIndex].Count;

            Dictionary<int, int> scoreModifiersPos = new Dictionary<int, int>();

            for (int j = 0; j < _dbhSinglePlayerGame.GridData[rowIndex].Count; j++)
            {
                scoreModifiersPos[j] = (int)_dbhSinglePlayerGame.GridData[rowIndex][j];
            }

            gridRowData.scoreMultiplierPosData = scoreModifiersPos;

            if (_dbhSinglePlayerGame.RowToWordMapping.ContainsKey(rowIndex))
            {
                gridRowData.word = _dbhSinglePlayerGame.RowToWordMapping[rowIndex];
            }

            _dbhGridRows[rowIndex].Init(gridRowData);
            if (!string.IsNullOrEmpty(gridRowData.word))
            {
                _dbhGridRows[rowIndex].PlayWord(_dbhBoardTilePrefab.GetAsset());
                _dbhGridRows[rowIndex].DbhScoreSlot.DisableScoreSlot();
            }
        }
    }

    /// <summary>
    /// Puts tile i into slot i. InitDbhUITiles then gives each tile the same slot, so both sides
    /// agree on the pairing.
    /// </summary>
    private void InitDbhUISlots()
    {
        for (int i = 0; i < _dbhUISlots.Length; i++)
        {
            _dbhUISlots[i].Init(_dbhUITiles[i]);
        }
    }

    /// <summary>
    /// Gives tile i letter i of the rack, so a rack of "ABCDEFG" puts "A" on tile 0. The loop runs
    /// only when the tile and slot counts match, and the rack needs at least as many characters as
    /// there are tiles.
    /// </summary>
    private void InitDbhUITiles()
    {
        string rack = _dbhSinglePlayerGame.Rack;
        for (int i = 0; i < _dbhUITiles.Length && _dbhUITiles.Length == _dbhUISlots.Length; i++)
        {
            _dbhUITiles[i].Init(_dbhUISlots[i], rack[i].ToString(), _dbhUITilesParents[i]);
        }
    }

    protected void InitDbhTileRackSlots()
    {
        for (int i = 0; i < _dbhTileRackSlots.Length; i++)
        {
            _dbhTileRackSlots[i].Init(i);
        }
    }

    /// <summary>
    /// Previews the word in every row listed as unused; rows that hold a played word keep it.
    /// </summary>
    protected void ShowWordOnGrid(List<int> unUsedRows, string word)
    {
        var unUsedRowsCount = unUsedRows.Count;
        for (int i = 0; i < unUsedRowsCount; i++)
        {
            _dbhGridRows[unUsedRows[i]].ShowWord(word);
        }
    }

    /// <summary>
    /// Only rows listed in unUsedRows are reset, so played rows are never cleared. Revealed hint
    /// letters are drawn again afterwards, so a reset does not hide them.
    /// </summary>
    protected void ResetGrid(List<int> unUsedRows, bool withAnimation = false)
    {
        for (int i = 0; i < _dbhGridRows.Length; i++)
        {
            if (unUsedRows.Contains(i))
            {
                _dbhGridRows[i].Reset(withAnimation);
            }
        }
        
        CheckAndShowUsedHint();
    }

    /// <summary>
    /// Returns board tiles to the shared pool, hiding each one first. A null or empty list is
    /// ignored, and null entries are skipped.
    /// </summary>
    private void AddDbhBoardTilesInPool(List<DbhBoardTile> dbhBoardTiles)
    {
        if (dbhBoardTiles == null || dbhBoardTiles.Count == 0)
        {
            return;
        }

        var dbhBoardTilesCount = dbhBoardTiles.Count;
        for (int i = 0; i < dbhBoardTilesCount; i++)
        {
            var boardTile = dbhBoardTiles[i];
            if (boardTile == null)
            {
                continue;
            }

            boardTile.Hide();
            _dbhBoardTileObjectPool.Store(boardTile.gameObject);
        }
    }

    /// <summary>
    /// A tap on a grid row opens the dictionary for its word and is tracked. Empty words are
    /// ignored, and so are all taps during the tutorial.
    /// </summary>
    private void ShowDictionaryPopup(string word)
    {
        if (string.IsNullOrEmpty(word) || DailyBingoHuntFtueManager.Instance.DbhFtueInProgress)
        {
            return;
        }

		SoundController.instance.PlayDictionaryTapSound();
        Track.TrackCounter(Constants.NomenclatureCounter.game, _dbhSinglePlayerGame.GameId, Constants.NomenclatureCounter.word_tap, word);
        PSScreenManager.ShowPopup<DictionaryPopup>(new object[] { word, false });
    }

    /// <summary>
    /// Ignored during multi-touch and whenever a tile sits on the rack. Filled UI slots are
    /// gathered and shuffled, then tile i moves to shuffled slot i. If some slot is empty or has
    /// lost its tile, the counts differ and nothing moves.
    /// </summary>
    private void Shuffle()
    {
        if (Input.touchCount > 1)
        {
            return;
        }

        if (!CanShuffleTiles())
        {
            return;
        }
        SoundController.instance.PlayShuffleSound();
        var existingUISlots = new List<DbhUISlot>();
        for (int i = 0; i < _dbhUISlots.Length; i++)
        {
            if (_dbhUISlots[i].IsEmpty || _dbhUISlots[i].DbhUITile == null)
            {
                continue;
            }

            existingUISlots.Add(_dbhUISlots[i]);
        }
        existingUISlots.Shuffle();
        if (existingUISlots.Count != _dbhUITiles.Length)
        {
            return;
        }
        for (int i = 0; i < _dbhUITiles.Length; i++)
        {
            _dbhUITiles[i].GoToUISlot(existingUISlots[i]);
        }
    }

    /// <summary>
    /// Needs a running game, a single touch and at least one tile on the rack. After the rack sends
    /// its tiles back, the unused rows are reset so the preview of the old word disappears.
    /// </summary>
    private void Recall()
    {
        if (_dbhSinglePlayerGame.GameOver)
        {
            return;
        }

        if (Input.touchCount > 1)
        {
            return;
        }

        if (!CanRecallTiles())
        {
            return;
        }

        DbhTileRack.instance.Recall();
        ResetGrid(_dbhSinglePlayerGame.GetUnsedRowsList());
    }
    
    /// <summary>
    /// Returns true as soon as any tile reports a rack slot, meaning there is something to recall.
    /// </summary>
    private bool CanRecallTiles()
    {
        if (_dbhSinglePlayerGame.GameOver)
        {
            return false;
        }

        for (int i = 0; i < _dbhUITiles.Length; i++)
        {
            if (_dbhUITiles[i].DbhTileRackSlot != null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Shuffling is allowed only with an empty rack; any rack slot holding a tile makes this return
    /// false.
    /// </summary>
    private bool CanShuffleTiles()
    {
        if (_dbhSinglePlayerGame.GameOver)
        {
            return false;
        }

        for (int i = 0; i < _dbhTileRackSlots.Length; i++)
        {
            if (!_dbhTileRackSlots[i].IsEmpty && _dbhTileRackSlots[i].DbhUITile != null)
            {
                return false;
            }
        }

        return true;
    }

    private void OnDbhUITileClicked(params object[] args)
    {
    }

    /// <summary>
    /// Runs when the player picks a row for the previewed word. args holds the row index as its
    /// only element; any other length leaves -1. The event system is toggled off before anything
    /// moves and back on in the sequence's kill callback. The move is saved and synced before the
    /// animation starts, so the game state already includes the word while the tiles are flying.
    /// </summary>
    private void OnWordSelectedOnGrid(params object[] args)
    {
        isWordPlacedOnRack = false;
        int rowIndex = -1;

        if (args.Length == 1)
        {
            rowIndex = (int)args[0];
        }

        _rowSelected = rowIndex;
        GameEvents.RaiseOnToggleEventSystem(false);
        SyncMove(rowIndex);
        PlayWordWithAnimation(rowIndex);
    }

    /// <summary>
    /// The row index arrives boxed as the first element of the params array; anything other than an
    /// int leaves -1.
    /// </summary>
    private void PlayWordWithAnimation(params object[] args)
    {
        int rowIndex = -1;
        if (args[0] is int)
        {
            rowIndex = (int)args[0];
        }
        PlayWordFormedAnimation(wordFormedAnimationCallback, rowIndex);
    }

    /// <summary>
    /// The game's row mapping may already include rowIndex, because SyncMove updates the game
    /// before the animation; the check keeps it from being listed twice. Every row in the list is
    /// kept out of the reset.
    /// </summary>
    protected void PlayWordFormedAnimation(UnityEvent onWordFormedComplete, int rowIndex = -1)
    {
        List<int> usedRows = _dbhSinglePlayerGame.RowToWordMapping.Keys.ToList();
        if (!usedRows.Contains(rowIndex))
        {
            usedRows.Add(rowIndex);
        }
        WordFormedAnimationSequence(rowIndex, usedRows, () =>
        {
            onWordFormedComplete?.Invoke();
        });
    }

    /// <summary>
    /// Resets unused rows with animation and hides the tiles left in UI slots. It then flies each
    /// rack tile to the matching board slot of the chosen row: tile i lands in board slot i, so the
    /// row needs at least as many board slots as there are rack tiles. With DOTween's default
    /// auto-kill, OnKill fires when the sequence completes. At that point the flag clears, the
    /// event system returns, OnPlayWord builds the tiles and the caller's callback runs.
    /// </summary>
    protected void WordFormedAnimationSequence
    (int rowIndex, 
        List<int> usedRows, 
        Action onKill, 
        string scoreSlotScore = "")
    {
        _wordFormedAnimationInProgress = true;
		SoundController.instance.PlayWordSubmitSound();

        List<DbhUITile> dragAreaTiles = GetTilesInDragArea();
        List<int> unUsedRows = new List<int>();
        // Rows are checked by index from 0 to the grid's entry count minus one; indices missing
        // from the grid data are skipped.
        int totalRows = _dbhSinglePlayerGame.GridData.Count;
        for (int i = 0; i < totalRows; i++)
        {
            if (!_dbhSinglePlayerGame.GridData.ContainsKey(i))
            {
                continue;
            }

            if (usedRows.Contains(i))
            {
                continue;
            }

            unUsedRows.Add(i);
        }

        ResetGrid(unUsedRows, withAnimation: true);
        for (int i = 0; i < dragAreaTiles.Count; i++)
        {
            dragAreaTiles[i].Hide();
        }

        Sequence seq = DOTween.Sequence();
        List<DbhTileRackSlot> activeSlots = new List<DbhTileRackSlot>(DbhTileRack.instance.GetActiveTileRackSlots());
        
        DbhGridRow[] gridRows = _dbhGridRows;
        // Start times are staggered by the move time divided by the tile count. With 5 tiles, tile
        // i lifts at 0.06 x i seconds (0, 0.06 ... 0.24) and starts its sideways move and drop 0.2
        // seconds after its lift begins. Each movement lasts 0.3 seconds.
        int delayScale = activeSlots.Count;
        for (int i = 0; i < activeSlots.Count; i++)
        {
            DbhUITile tile = activeSlots[i].DbhUITile;
            Transform gridSlotTransform = gridRows[rowIndex].DbhBoardSlots[i].transform;
            
            seq.Insert(WORD_FORMED_TILE_FADE_DELAY + i * (WORD_FORMED_MOVE_Y_TIMER / delayScale), tile.transform.DOMoveY(gridSlotTransform.position.y + WORD_FORMED_MOVE_Y_OFFSET, WORD_FORMED_MOVE_Y_TIMER));
            seq.Insert(WORD_FORMED_MOVE_DELAY + i * WORD_FORMED_MOVE_Y_TIMER / delayScale, tile.transform.DOMoveX(gridSlotTransform.position.x, WORD_FORMED_MOVE_Y_TIMER).SetEase(Ease.OutQuad));
            seq.Insert(WORD_FORMED_MOVE_DELAY + i * WORD_FORMED_MOVE_Y_TIMER / delayScale, tile.transform.DOMoveY(gridSlotTransform.position.y, WORD_FORMED_MOVE_Y_TIMER).SetEase(Ease.InQuad));
            // Join places this tween at the start of the tween just inserted, so each tile bounces
            // down to WORD_FORMED_SCALE over 0.5 seconds while it drops.
            seq.Join(tile.transform.DOScale(WORD_FORMED_SCALE, WORD_FORMED_SCALE_TIMER).SetEase(Ease.OutBounce));
        }

        float scoreSlotAnimationDelayDuration = 0f;
        gridRows[rowIndex].DbhScoreSlot.RotateScoreButtonAnimation(seq, scoreSlotScore, true).AppendInterval(scoreSlotAnimationDelayDuration);

        seq.OnKill(() =>
        {
            _wordFormedAnimationInProgress = false;
            GameEvents.RaiseOnToggleEventSystem(true);
            OnPlayWord(rowIndex);
            onKill?.Invoke();
        });
    }

    /// <summary>
    /// Does nothing without a selected word. Otherwise it puts the word into rowIndex in the game
    /// and tracks the play and the move, passing the rack and the word through
    /// Util.SegregateStringBasedOnDelimiter. It stores the word in the row's own data and only then
    /// syncs the game to the server, so the sync carries the new move. UpdateDbhGridRowData reads
    /// _rowSelected, which must already equal rowIndex.
    /// </summary>
    private void SyncMove(int rowIndex)
    {
        if (string.IsNullOrEmpty(_wordSelected) || _dbhSinglePlayerGame == null)
        {
            return;
        }

        UpdateDbhSpGame(rowIndex);

        Track.TrackCounter(Constants.NomenclatureCounter.game, _dbhSinglePlayerGame.GameId, Constants.NomenclatureCounter.play, _dbhSinglePlayerGame.RoundNo.ToString(), _wordSelected.ToUpper());
        Track.TrackCounter(Constants.NomenclatureCounter.move, _dbhSinglePlayerGame.GameId, _dbhSinglePlayerGame.RoundNo.ToString(),Util.SegregateStringBasedOnDelimiter(_dbhSinglePlayerGame.Rack), Util.SegregateStringBasedOnDelimiter(_wordSelected), rowIndex.ToString());

        UpdateDbhGridRowData();
        _dbhSinglePlayerGame.SyncToServer(Constants.ActionController.updateDailyBingoHuntGame);
    }

    /// <summary>
    /// Runs after the animation, or directly for debug plays. It builds the row's board tiles,
    /// clears the selection, refreshes the hint index from the game and clears previews from the
    /// remaining rows. It then either ends the game or moves on to the next round, using the round
    /// number the game now holds.
    /// </summary>
    private void OnPlayWord(int rowIndex)
    {
        if (string.IsNullOrEmpty(_wordSelected) || _dbhSinglePlayerGame == null)
        {
            return;
        }

        _dbhGridRows[rowIndex].PlayWord(_dbhBoardTilePrefab.GetAsset());
        _wordSelected = "";
        _rowSelected = -1;
        _hintRevealIndex = _dbhSinglePlayerGame.CurrentHintRevealIndex;

        ResetGrid(_dbhSinglePlayerGame.GetUnsedRowsList());

        if (_dbhSinglePlayerGame.GameOver)
        {
            OnGameOver();
        }
        else
        {
            OnRoundComplete(_dbhSinglePlayerGame.RoundNo);
        }
    }

    /// <summary>
    /// Reads the row's current data, sets its word and index from the selection, and passes it back
    /// to the row through UpdateGridRowData.
    /// </summary>
    private void UpdateDbhGridRowData()
    {
        DbhGridRowData dbhGridRowData = _dbhGridRows[_rowSelected].DbhGridRowData;
        dbhGridRowData.word = _wordSelected;
        dbhGridRowData.rowIndex = _rowSelected;
        _dbhGridRows[_rowSelected].UpdateGridRowData(dbhGridRowData);
    }

    private void UpdateDbhSpGame(int rowIndex)
    {
        _dbhSinglePlayerGame.UpdateSpGame(rowIndex, _wordSelected);
    }

    /// <summary>
    /// Collects the tiles still sitting in UI slots, that is, not on the rack.
    /// WordFormedAnimationSequence hides them so only the word's tiles fly.
    /// </summary>
    protected List<DbhUITile> GetTilesInDragArea()
    {
        var dbhUITiles = new List<DbhUITile>();

        for (int i = 0; i < _dbhUISlots.Length; i++)
        {
            if (_dbhUISlots[i].IsEmpty || _dbhUISlots[i].DbhUITile == null)
            {
                continue;
            }

            dbhUITiles.Add(_dbhUISlots[i].DbhUITile);
        }

        return dbhUITiles;
    }

    #endregion screen base functions

    #region screen action functions

    private void ExitGameboard()
    {
    }

    /// <summary>
    /// Ignored during the tutorial and while a word or game-over animation runs. After the game has
    /// ended, leaving is refused with a toaster that points to the results screen. Otherwise the
    /// exit is tracked and the game modes screen opens.
    /// </summary>
    private void BackButtonClicked()
    {
        if(DailyBingoHuntFtueManager.Instance.DbhFtueInProgress || _wordFormedAnimationInProgress || DbhGameOverScreen._dbhGameOverAnimationInProgress || DbhGameOverScreenV2._dbhGameOverAnimationInProgress)
        {
            return;
        }

		SoundController.instance.PlayTapSound();

        if (_dbhSinglePlayerGame.GameOver)
        {
            UIController.instance.ShowToaster("Tap on “Back to Results” to exit gameboard",Toaster.Type.INFO);
            return;
        }

        Track.TrackCounter(Constants.NomenclatureCounter.game, _dbhSinglePlayerGame.GameId, Constants.NomenclatureCounter.back);
        PSScreenManager.ShowScreen<GameModesScreen>();
    }

    /// <summary>
    /// Switches the state machine to Complete and tracks the end of the game, reading progress
    /// before the state change. The dialog event gets the checkpoint day and the number of days
    /// since it: progress 12 with checkpoint 10 gives 2.
    /// </summary>
    private void OnGameOver()
    {
        int currentProgress = DbhDataManager.instance.GetCurrentProgress();
        DbhStateMachine.Instance.ChangeState(DbhStateMachine.States.Complete);
        SendDbhGameEndTracking(currentProgress);
        int checkPointDay = 0;
        int dayNo = currentProgress;
        checkPointDay = DbhDataManager.instance.GetCurrentCheckPointDay();

        dayNo -= checkPointDay;

        Track.TrackCounter(Constants.NomenclatureCounter.dialog, checkPointDay.ToString(), dayNo.ToString(), "dbh");
    }

    /// <summary>
    /// Formats the device's local time as year-month-day hours:minutes:seconds with zero padding,
    /// so 9:05:07 becomes 09:05:07, and tracks it together with the progress value.
    /// </summary>
    private void SendDbhGameEndTracking(int currentProgress)
    {
        string gameEndTime = "";
        var currentDateTime = DateTime.Now;
        StringBuilder sb = new StringBuilder();
        sb.Append(currentDateTime.Year.ToString("0000"));
        sb.Append("-");
        sb.Append(currentDateTime.Month.ToString("00"));
        sb.Append("-");
        sb.Append(currentDateTime.Day.ToString("00"));
        sb.Append(" ");
        sb.Append(currentDateTime.Hour.ToString("00"));
        sb.Append(":");
        sb.Append(currentDateTime.Minute.ToString("00"));
        sb.Append(":");
        sb.Append(currentDateTime.Second.ToString("00"));
        gameEndTime = sb.ToString();
        Track.TrackCounter(Constants.NomenclatureCounter.game, _dbhSinglePlayerGame.GameId, Constants.NomenclatureCounter.end, "dbh", currentProgress.ToString(), gameEndTime);
    }
    
    /// <summary>
    /// Reveals the next letter of the current hint word. It is ignored while a hint animation
    /// plays, and it sends the player to the store when the free hint is used and coins fall short
    /// of the hint price. The hint row and word come from the game. Rack tiles that do not match
    /// the revealed prefix are recalled first. Then either the word is already fully revealed and
    /// the bottom HUD prompt shows, or one more letter is revealed, placed and paid for.
    /// </summary>
    private void HintButtonClicked()
    {
        if (DbhUITile.HintAnimationInProgess)
        {
            return;
        }

        if (Economy.instance.TotalCoins < RuntimeWrapper.DailyBingoHuntRuntimes.hintCoins && DbhDataManager.instance.IsFreeHintUsed())
        {
            UIController.instance.ShowMiniStorePopup();
            return;
        }

        List<int> unusedRows = _dbhSinglePlayerGame.GetUnsedRowsList();
        if (unusedRows.Count == 0)
        {
            PSGameUtil.LoggerError(nameof(DbhGameboardScreen), nameof(HintButtonClicked), "unsued rows count is 0. This means hint button should be disabled.");
            return;
        }

        _hintRowIndex = _dbhSinglePlayerGame.CurrentHintRowIndex;
        DbhGridRow dbhGridRow = _dbhGridRows[_hintRowIndex];
        _hintWord = _dbhSinglePlayerGame.CurrentHintWord;
        string activeWord = DbhTileRack.instance.GetActiveWord();
        List<DbhTileRackSlot> activeRackSlots = DbhTileRack.instance.GetActiveTileRackSlots();

        int index = 0;
        // The prefix revealed so far. With index -1 it is empty; with "CRANE" and index 1 it is
        // "CR".
        string tempWord = _hintWord.Substring(0, _hintRevealIndex + 1);

        // Compares rack position i with prefix letter i and recalls mismatches; index ends at the
        // number of positions compared. With prefix "CR" and rack "CAT", C stays and A is
        // recalled, then the next loop recalls T. The slot list was captured before recalling, so
        // positions stay fixed during both loops.
        for (int i = 0; i < tempWord.Length && i < activeRackSlots.Count; i++)
        {
            index++;
            if (tempWord[i].ToString().Equals(activeRackSlots[i].DbhUITile.Ch))
            {
                continue;
            }
            activeRackSlots[i].DbhUITile.Recall();
        }

        for (int i = index; i < activeRackSlots.Count; i++)
        {
            var tile = activeRackSlots[i].DbhUITile;
            tile.Recall();
        }

        // When the last letter is already revealed there is nothing left to show, so the prompt
        // appears instead and no coins or free hint are used.
        if (_hintRevealIndex == _hintWord.Length - 1)
        {
            ShowHintPromptOnBottomHud();
        }
        else
        {
            _hintRevealIndex++;
            _dbhSinglePlayerGame.SetHintRevealIndex(_hintRevealIndex);
            dbhGridRow.ShowHintOnGrid(_hintWord, _hintRevealIndex);
            ShowHintLetterOnRackSlot();
            // The tracking type is chosen before the free hint is marked used, so the first hint
            // logs as free and later ones as paid. The round is logged one-based.
            string actionDetails = _hintWord[_hintRevealIndex] + "," + _hintRowIndex;
            string type = "paid_hint";
            if (!DbhDataManager.instance.IsFreeHintUsed())
            {
                type = "free_hint";
            }
            Track.TrackCounter(Constants.NomenclatureCounter.game, _dbhSinglePlayerGame.GameId, Constants.NomenclatureCounter.hint, actionDetails, type, (_dbhSinglePlayerGame.RoundNo + 1).ToString());
        
            // Once the free hint is used, each hint costs the configured coins and the counter
            // refreshes; the first hint only marks the free hint as used.
            if (DbhDataManager.instance.IsFreeHintUsed())
            {
                Economy.instance.SubtractCoins(RuntimeWrapper.DailyBingoHuntRuntimes.hintCoins, "spend", "hint");
                CoinsCounter.RaiseOnRefreshEconomy();

            }
            else
            {
                DbhDataManager.instance.CheckAndSetFreeHintUsed();
            }
        }
                
    }

    /// <summary>
    /// Rebuilds the rack to show the revealed prefix and adds the newly revealed letter. With
    /// "CRANE" and reveal index 2, the filled letters are "CR" and the letter moved is "A".
    /// </summary>
    private void ShowHintLetterOnRackSlot()
    {
        string filledHintLetters = _hintWord.Substring(0, _hintRevealIndex);
        string nextHintLetter = _hintWord.Substring(_hintRevealIndex, _hintWord.Length - _hintRevealIndex);

        // Starts with one null per filled letter. Chosen tiles are appended after these, and the
        // later loop skips the nulls.
        List<DbhUITile> tilesToShow = new List<DbhUITile>(new DbhUITile[filledHintLetters.Length]);
        int totalFilledRackSlots = DbhTileRack.instance.GetActiveTileRackSlots().Count;
        // This applies only when fewer tiles sit on the rack than letters already revealed, for
        // example after a recall. Each revealed letter not already in place takes the first
        // matching tile that is still off the rack and not yet chosen.
        if (!string.IsNullOrEmpty(filledHintLetters) && filledHintLetters.Length > totalFilledRackSlots)
        {
            // Rack slots in sibling order, the order in which tiles fill the rack.
            List<DbhTileRackSlot> rackSlots = DbhTileRack.instance.GetAllTileRackSlots();
            // The rack needs at least as many slots as there are filled letters, since slot i is
            // read for each letter i.
            for (int i = 0; i < filledHintLetters.Length; i++)
            {
                string filledLetter = filledHintLetters[i].ToString();
                DbhTileRackSlot rackSlot = rackSlots[i];
                if (!rackSlot.IsEmpty && rackSlot.DbhUITile != null && filledLetter.Equals(rackSlot.DbhUITile.Ch))
                {
                    continue;
                }
                for (int j = 0; j < _dbhUITiles.Length; j++)
                {
                    DbhUITile tile = _dbhUITiles[j];
                    if (filledLetter.Equals(tile.Ch))
                    {
                        if (tile.DbhTileRackSlot == null && !tilesToShow.Contains(tile))
                        {
                            tilesToShow.Add(tile);
                            break;
                        }
                    }
                }
            }

            for (int i = 0; i < tilesToShow.Count; i++)
            {
                DbhUITile tile = tilesToShow[i];
                if (tile == null)
                {
                    continue;
                }
                tilesToShow[i].GoToRackSlot(true);
            }
        }

        // Only the placement of the word's final letter passes raiseEvent as true.
        bool raiseEvent = _hintRevealIndex == _hintWord.Length - 1;
        string hintLetter = nextHintLetter[0].ToString();
        MoveUITileToRackSlot(hintLetter, raiseEvent);
        hintTilesOnRackSlot = true;
    }

    /// <summary>
    /// Picks the lowest-index tile with that letter that is not on the rack, so with two "E" tiles
    /// the second is used once the first is placed.
    /// </summary>
    private void MoveUITileToRackSlot(string hintletter, bool raiseEvent = false)
    {
        DbhUITile tileToBeMoved = null;
        for (int i = 0; i < _dbhUITiles.Length; i++)
        {
            if (_dbhUITiles[i].DbhTileRackSlot == null && _dbhUITiles[i].Ch.Equals(hintletter))
            {
                tileToBeMoved = _dbhUITiles[i];
                break;
            }
        }
        tileToBeMoved.GoToRackSlot(true, raiseEvent:raiseEvent);
    }

    private void ShowHintPromptOnBottomHud()
    {
        _dbhGameboardBottomHud.ShowDbhBottomHudPrompt(DBhBottomHudPromptType.WordReveal);
    }

    /// <summary>
    /// A game has five words, so from five completed rounds on nothing is done here. Otherwise the
    /// board is reinitialized for the next word, the progress text updates, and popups are queued
    /// unless the tutorial is running.
    /// </summary>
    private void OnRoundComplete(int roundsCompleted)
    {
        if (roundsCompleted >= 5)
        {
            return;
        }

        ReInitGameboard();
        SetupWordProgressText(roundsCompleted);

        if (DailyBingoHuntFtueManager.Instance.DbhFtueInProgress)
        {
            return;
        }

        PSEngineEvents.RaiseOnQueuePopups(TweenedScreenState.State1);
    }

    /// <summary>
    /// Slots are paired with tiles before the tiles are initialized, and every tile goes back to
    /// its slot with its rack letter.
    /// </summary>
    private void ReInitGameboard()
    {
        ResetGrid(_dbhSinglePlayerGame.GetUnsedRowsList());
        InitDbhUISlots();
        InitDbhUITiles();
        InitDbhTileRackSlots();
    }

    /// <summary>
    /// Builds "WORD n OF 5", where n is one more than the completed rounds; 2 completed rounds
    /// gives "WORD 3 OF 5". It stays at 5 once five rounds are done or the game is over.
    /// </summary>
    private void SetupWordProgressText(int roundsCompleted = 0)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("WORD");
        sb.Append(" ");

        if (roundsCompleted >= 5 || _dbhSinglePlayerGame.GameOver)
        {
            sb.Append(5);
        }
        else
        {
            sb.Append(roundsCompleted + 1);
        }

        sb.Append(" ");
        sb.Append("OF");
        sb.Append(" ");
        sb.Append(5);
        _wordProgressText.text = sb.ToString();
    }

    /// <summary>
    /// Opens the mini store from the coins counter, except during the tutorial.
    /// </summary>
    public void CoinsCounterButtonClicked()
    {
        if (DailyBingoHuntFtueManager.Instance.DbhFtueInProgress)
        {
            return;
        }

        Track.TrackCounter(Constants.NomenclatureCounter.game, _dbhSinglePlayerGame.GameId, Constants.NomenclatureCounter.store);
        UIController.instance.ShowMiniStorePopup();
    }

    /// <summary>
    /// Removes the handlers from the static delegates so they no longer call into a destroyed
    /// screen.
    /// </summary>
    void OnDestroy()
    {
        DoRegisterDbhBoardTileInPool -= AddDbhBoardTilesInPool;
        DbhGridRow.OnDbhGridRowTouched -= ShowDictionaryPopup;
        OnShuffleClicked -= Shuffle;
        onDbhUITileClicked -= OnDbhUITileClicked;
        OnRecallClicked -= Recall;
        onWordSelected -= OnWordSelectedOnGrid;
        DbhHintButton.OnHintButtonClicked -= HintButtonClicked;
        DbhUITile.OnDbhTilePlacedOnRackSlot -= OnDbhTilePlacedOnRackSlot;
        DbhUITile.OnDbhTilePlacedOnUISlot -= OnDbhTilePlacedOnUISlot;
        OnEnableDragOnSpecificUiTile -= EnableDragOnSpecificUiTile;
        OnEnableClickOnSpecificScoreButton -= EnableClickOnSpecificScoreButton;
        OnToggleDragOnUiTiles -= ToggleDragOnUiTiles;
        OnBackButtonClicked -= BackButtonClicked;
        PSEngineEvents.OnQueuePopups -= CheckAndQueuePopups;
        OnDebugPlayWord -= DebugPlayWord;
    }
    
    /// <summary>
    /// Makes only the tiles with that letter that still sit in a UI slot draggable, and locks the
    /// rest. Each match asks for a hand animation when requested, but ShowHandAnimationOnTile
    /// ignores calls while one is playing, so only the first match gets it.
    /// </summary>
    private void EnableDragOnSpecificUiTile(string tileCharacter, bool showHandAnimation = false)
    {
        for (var i = 0; i < _dbhUITiles.Length; i++)
        {
            var tile = _dbhUITiles[i];
            if (tile.Ch == tileCharacter && !tile.DbhUISlot.IsEmpty)
            {
                tile.IsDraggable = true;
                if (showHandAnimation)
                {
                    ShowHandAnimationOnTile(i);
                }
            }
            else
            {
                tile.IsDraggable = false;
            }
        }
    }
    
    private void ToggleDragOnUiTiles(bool toggle)
    {
        for (var i = 0; i < _dbhUITiles.Length; i++)
        {
            var tile = _dbhUITiles[i];
            tile.IsDraggable = toggle;
        }
    }

    /// <summary>
    /// The hand is created as the last child of this screen so it draws above the other UI, and the
    /// drag threshold position is passed to the tile for the animation. The completion callback
    /// clears the tile reference and the busy flag; the flag is set after the animation call
    /// returns.
    /// </summary>
    private void ShowHandAnimationOnTile(int tileIndex)
    {
        if (isPlayingHandAnimation)
        {
            return;
        }

        _hand = Instantiate(handReference.GetAsset(), transform);
        _hand.transform.SetAsLastSibling();

        currentHandAnimatedTile = _dbhUITiles[tileIndex];
        currentHandAnimatedTile.ShowHandAnimationOnThisTile(_hand, dragThresholdPointA.position, () =>
        {
            currentHandAnimatedTile = null;
            isPlayingHandAnimation = false;
        });
        
        isPlayingHandAnimation = true;
    }

    /// <summary>
    /// Only the score button of row index accepts clicks; an index outside the rows, such as -1,
    /// disables all of them.
    /// </summary>
    public void EnableClickOnSpecificScoreButton(int index)
    {
        for (var i = 0; i < _dbhGridRows.Length; i++)
        {
            var gridRow = _dbhGridRows[i];
            if (index == i)
            {
                gridRow.DbhScoreSlot.ToggleScoreButtonClick(true);
            }
            else
            {
                gridRow.DbhScoreSlot.ToggleScoreButtonClick(false);
            }
        }
    }

    #endregion screen action functions

    /// <summary>
    /// Ignored during animations and the tutorial. In a running game, open popups get the base back
    /// handling, and otherwise the game modes screen opens. After game over, a game-over screen on
    /// top leads home and any other popup gets the base handling. With no popups the game-over
    /// screen is shown again, its version chosen by whether the streak experiment value is 0.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        if(DbhGameOverScreen._dbhGameOverAnimationInProgress || _wordFormedAnimationInProgress || DailyBingoHuntFtueManager.Instance.DbhFtueInProgress || DbhGameOverScreenV2._dbhGameOverAnimationInProgress)
        {
            return;
        }

        if (!_dbhSinglePlayerGame.GameOver)
        {           
             if (Popups.Count > 0)
            {
                base.HardwareBackButtonPressed();
            }
            else
            {
                PSScreenManager.ShowScreen<GameModesScreen>();
            }
                  
        }
        else
        {
            if (Popups.Count > 0)
            {
                if (PSScreenManager.GetTopMostBaseScreen() is DbhGameOverScreen||PSScreenManager.GetTopMostBaseScreen() is DbhGameOverScreenV2)
                {
                    UIController.instance.ShowHomeScreen();
                }
                else
                {
                    base.HardwareBackButtonPressed();
                }
            }
            else if(Popups.Count == 0)
            {
                if(Experiments.DbhStreakFeedback == 0)
                {
                    PSScreenManager.ShowPopup<DbhGameOverScreen>();
                }
                else
                {
                    PSScreenManager.ShowPopup<DbhGameOverScreenV2>();
                }      
            }
               
        }
    }
    
    /// <summary>
    /// Plays the game's stored move for a row without animation: the move is synced and played,
    /// then the grid is rebuilt from the updated game. A row with no stored move does nothing.
    /// </summary>
    private void DebugPlayWord(int _rowIndex)
    {
        _rowSelected = _rowIndex;
        _wordSelected = _dbhSinglePlayerGame.GetMoveForRow(_rowIndex);
        
        if (string.IsNullOrEmpty(_wordSelected)) {
            return;
        }
        
        SyncMove(_rowIndex);
        OnPlayWord(_rowIndex);
        SetupDbhGrid();
    }
}
