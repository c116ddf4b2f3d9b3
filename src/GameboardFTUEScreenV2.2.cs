/*
 * Runs a fixed, scripted word-building walkthrough on a gameboard: the player forms set words from
 * a given rack, sees preset scores on the grid, and performs one guided letter swap. Initialize
 * stores the expected word and rack, and PostShow builds the grid, the rack and the delayed hand
 * hint. From then on the flow is driven by static events. Each tile placement runs
 * GetWordFromRack, which compares the rack with the expected word, previews scores and reports
 * completed steps through GameEvents. ReInitGameBoard either animates a formed word or resets the
 * board for the next word. Swap rewrites the leftover tiles, advances the expected word and moves
 * on to the next hint turn.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using WELREREN;
using DG.Tweening;
using UnityEngine.Events;

public class GameboardFTUEScreenV2 : BaseGameboardScreen {
    /// <summary>
    /// Used as the swipe path only on the first hand hint of the screen's lifetime.
    /// </summary>
    [SerializeField] private Image handPath;
    /// <summary>
    /// Under the new login flow this stays hidden from Awake until AnonymousLoginV2 raises
    /// OnGuestNameFixed.
    /// </summary>
    [SerializeField] private GameObject skipButton;
    [SerializeField] private AssetLoad _backgroundAssetLoad;
    [SerializeField] private WELRERENImage _backgroundImage;
    /// <summary>
    /// Initialised only when Experiments.UnlimitedSwaps is positive, with the swap price from
    /// Runtime.SwapPricing.
    /// </summary>
    [SerializeField] private CoinsCounter _coinsCounter;

    /// <summary>
    /// Badges and text on the classic swap button, rewritten by the swap-completion callback. After
    /// the first swap freeSwap2 is greyed with disabledColor, freeSwap1 is shown and valueText
    /// reads FREE.
    /// </summary>
    [Header("SWAP BUTTON REFERENCES"), Space]
    [SerializeField] private GameObject freeSwap1;
    [SerializeField] private GameObject freeSwap2;
    [SerializeField] private WELRERENText freeSwap2Text;
    [SerializeField] private GameObject coin;
    [SerializeField] private WELRERENText valueText;
    [SerializeField] private Button swapButton;
    [SerializeField] private UIGradientColor disabledColor;
    /// <summary>
    /// Alpha 0.5 marks the button as dimmed and 1 as active. Only GetWordFromRack raises it to 1.
    /// </summary>
    [SerializeField] private CanvasGroup swapButtonCanvasGroup;

    /// <summary>
    /// This variant replaces the classic swap button whenever Experiments.UnlimitedSwaps is
    /// positive. Every show or hide step toggles the two buttons as a pair.
    /// </summary>
    [Header("SWAP BUTTON V2 REFERENCES"), Space]
    [SerializeField] private GameObject swapButtonV2;
    [SerializeField] private CanvasGroup swapButtonV2CanvasGroup;
    [SerializeField] private WELRERENText swapButtonV2CoinValue;
    [SerializeField] private Button swapButtonV2Button;

    [Header("User Info"), Space]
    [SerializeField]
    private WELRERENText userName;

    [SerializeField] private ProfileImage userImage;

    /// <summary>
    /// Written after a word-formed animation: 15 for row 1, or the cumulative total for row 4.
    /// </summary>
    [SerializeField] private WELRERENText score;

    /// <summary>
    /// Indexed in parallel with _uiSlots by HighlightTileSlots, so it needs at least as many
    /// entries as there are slots.
    /// </summary>
    [Header("Tile Drag Area"), Space]
    [SerializeField] private GameObject[] slotHighlights;

    private string wordSelected;
    /// <summary>
    /// Count of completed swaps, incremented only in the burn-animation callback. Swap and
    /// GetWordFromRack refuse any further swap once it exceeds 1.
    /// </summary>
    private int swapUsed = 0;
    /// <summary>
    /// Expected word for the current step. It is set by Initialize and ReInitGameBoard, and Swap
    /// switches it from BRAVE to BRAVELY.
    /// </summary>
    private string wordToBePlayedInThisTurn;
    /// <summary>
    /// Index into indicesForHandAnimationPerTurn, which has three entries, so it must stay within
    /// 0..2. It advances in ReInitGameBoard and after a swap.
    /// </summary>
    private int handAnimationTurn = 0;
    private List<int> indicesToShowHandAnimationThisTurn;

    public delegate void OnReintGameBoard(params object[] args);

    /// <summary>
    /// Letters written into the leftover drag-area tiles by the first swap. While this is null or
    /// empty, Swap does nothing.
    /// </summary>
    private string firstSwapLetters;
    private string secondSwapLetters;
    /// <summary>
    /// Delays in seconds passed to Invoke: the longer one before a turn's first hint, the shorter
    /// one before re-showing a hint after the player touches the hinted tile.
    /// </summary>
    private const float FIRST_HAND_ANIMATION_TIME = 5f;
    private const float HAND_ANIMATION_TIME = 1f;

    private bool bingoShown = false;
    /// <summary>
    /// True only while the rack spells the expected word, that word is neither EASY nor BRAVELY,
    /// and fewer than two swaps have been made.
    /// </summary>
    private bool canUseSwap = false;
    private bool isSwapAnimationPlaying = false;

    private const string ROW_2_WORD = "EASY";
    private const string WORD_BRAVE = "BRAVE";
    private const string WORD_AFTER_FIRST_SWAP = "BRAVELY";
    private const string COIN_VALUE = "35";
    private const string FREE = "FREE";
    /// <summary>
    /// The tile whose OnInteractedWithTile is currently subscribed; cleared on the first
    /// interaction so the handler is detached exactly once.
    /// </summary>
    private FtueUiTile currentHandAnimatedFTUETile = null;
    private bool handPathShown = false;
    /// <summary>
    /// Kept so that SkipButtonClicked can kill a running word-formed animation.
    /// </summary>
    private Sequence wordFormedAnimation;
    private string rack;

    /// <summary>
    /// Row index to the multiplier of each board slot; the list length is the number of slots
    /// shown. Rows 0 to 4 therefore show 3, 4, 5, 6 and 7 slots, and each multiplier is stored as
    /// its int value.
    /// </summary>
    private readonly Dictionary<int, List<ScoreMultiplier>> GridData = new Dictionary<int, List<ScoreMultiplier>>() {
        {
            0, new List<ScoreMultiplier> {
                ScoreMultiplier.NONE,
                ScoreMultiplier.DL,
                ScoreMultiplier.NONE
            }
        },
        {
            1, new List<ScoreMultiplier> {
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.TL
            }
        },
        {
            2, new List<ScoreMultiplier> {
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.DW
            }
        },
        {
            3, new List<ScoreMultiplier> {
                ScoreMultiplier.NONE,
                ScoreMultiplier.DL,
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.DW
            }
        },
        {
            4, new List<ScoreMultiplier> {
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.TL,
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.NONE,
                ScoreMultiplier.TW
            }
        }
    };

    /// <summary>
    /// Preview score per row index for each scripted word. Zeros sit where a row has fewer slots
    /// than the word has letters: BRAVE (5 letters) scores 0 in rows 0 and 1 (3 and 4 slots) and 28
    /// in row 2. BRAVELY fits only row 4, scoring 51.
    /// </summary>
    private readonly Dictionary<string, List<int>> wordScoresRow = new Dictionary<string, List<int>>() {
        { ROW_2_WORD, new List<int> { 0, 15, 7, 8, 9 } },
        { WORD_BRAVE, new List<int> { 0, 0, 28, 15, 16 } },
        { WORD_AFTER_FIRST_SWAP, new List<int>{0, 0, 0, 0, 51} },
    };

    /// <summary>
    /// Tile indices, in order, that receive the movement unlock and the hand hint on each turn.
    /// Turn 0 uses tiles 0–3, turn 1 uses tiles 1–5, and turn 2 uses all seven with 0 and 6 last.
    /// </summary>
    private readonly List<List<int>> indicesForHandAnimationPerTurn = new List<List<int>>() {
        new List<int> { 0, 1, 2, 3 },
        new List<int> { 1, 2, 3, 4, 5 },
        new List<int> { 1, 2, 3, 4, 5, 0, 6 }
    };

    /// <summary>
    /// Word to a pair of row index and score, e.g. EASY lands in row 1 worth 15 and BRAVELY in row
    /// 4 worth 51. Only the EASY and BRAVELY entries are read in this file.
    /// </summary>
    private readonly Dictionary<string, List<int>> bingoWordsAndScores = new Dictionary<string, List<int>>() {
        { "FUN", new List<int>{ 0, 12 } },
        { ROW_2_WORD, new List<int>{ 1, 15 } },
        { "WORDS", new List<int> { 2, 18 } },
        { "FRIEND", new List<int> {3, 24} },
        { WORD_AFTER_FIRST_SWAP, new List<int> {4, 51} }
    };

    // A= 0, B = 1 etc.
    private readonly int[] letterScore = new int[] { 1, 3, 3, 2, 1,
                                                     4, 3, 4, 1, 10,
                                                     5, 1, 3, 2, 1,
                                                     3, 11, 1, 1, 1,
                                                     3, 4, 4, 8, 4, 11 };



    /// <summary>
    /// Ensures each scripted word completes its step only once. Only words equal to the expected
    /// word are looked up, so that word must be one of these three keys or the lookup throws.
    /// </summary>
    private Dictionary<string, bool> FormedWords = new() {
        { ROW_2_WORD, false },
        { WORD_BRAVE, false },
        { WORD_AFTER_FIRST_SWAP, false }
    };

    /// <summary>
    /// Rows already holding a committed word; excluded from previews and passed to ResetGrid.
    /// ReInitGameBoard adds row 1 on each reset.
    /// </summary>
    private List<int> usedRows = new List<int>();

    /// <summary>
    /// Static events shared across instances. Each screen subscribes in Awake and unsubscribes in
    /// OnDestroy so that destroyed screens are not invoked.
    /// </summary>
    public static Action onTilePlaced;
    public static OnReintGameBoard onReintGameBoardEvent;
    public static Action OnSuccessfulTilePlaced;

    /// <summary>
    /// The null-conditional call makes raising a no-op when nothing is subscribed.
    /// </summary>
    public static void RaiseOnTilePlaced() => onTilePlaced?.Invoke();

    public static void RaiseOnReintGameBoard(params object[] args) => onReintGameBoardEvent?.Invoke(args);

    public static void RaiseOnSuccessfulTilePlaced() => OnSuccessfulTilePlaced?.Invoke();

    /// <summary>
    /// Wires the static events to this screen: placements re-read the rack, successful placements
    /// unlock the next tile, and board re-inits are routed to ReInitGameBoard.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        onReintGameBoardEvent += ReInitGameBoard;
        onTilePlaced += GetWordFromRack;
        OnSuccessfulTilePlaced += EnableNextLetterTileMovement;
        if (AnonymousLoginV2.ShouldShowNewLoginFlow()) {
            skipButton.SetActive(false);
            AnonymousLoginV2.OnGuestNameFixed += EnableSkipButton;
        }
    }

    /// <summary>
    /// Besides unsubscribing, it cancels any pending delayed ShowHandAnimation so it cannot fire on
    /// a destroyed screen.
    /// </summary>
    protected override void OnDestroy() {
        onReintGameBoardEvent -= ReInitGameBoard;
        onTilePlaced -= GetWordFromRack;
        OnSuccessfulTilePlaced -= EnableNextLetterTileMovement;
        if (AnonymousLoginV2.ShouldShowNewLoginFlow()) {
            AnonymousLoginV2.OnGuestNameFixed -= EnableSkipButton;
        }

        if (IsInvoking(nameof(ShowHandAnimation))) {
            CancelInvoke(nameof(ShowHandAnimation));
        }
    }

    /// <summary>
    /// parameters[0] is the expected word and parameters[1] the rack; both are cast to string, so
    /// other types throw. The hint turn restarts at 0.
    /// </summary>
    public override WellaLor.BaseScreen Initialize(params object[] parameters) {
        this.wordToBePlayedInThisTurn = (string)parameters[0];
        this.rack = (string)parameters[1];
        FtueUiTile.OnPlacedTrackP = "step_1";
        handAnimationTurn = 0;
        indicesToShowHandAnimationThisTurn = indicesForHandAnimationPerTurn[handAnimationTurn];
        return base.Initialize();
    }

    /// <summary>
    /// Grid, slots and rack slots are initialised before SetupTileDragSection, which fills
    /// _uiSlots. The first hint waits 5 s, or 8 s under the new login flow. Both swap variants
    /// start dimmed and non-interactable until GetWordFromRack enables one.
    /// </summary>
    public override void PostShow() {
        InitCoinsCounter();
        SetupBackgroundImage();
        InitUserGrid();
        InitUISlotsAndRack();
        var delayAdjustment = AnonymousLoginV2.IsNewLoginFlowEnabled() ? 3f : 0f;
        SetupTileDragSection(rack);
        CheckAndShowHandAnimation(FIRST_HAND_ANIMATION_TIME + delayAdjustment);
        if (User.UserInstance != null) {
            userName.text = string.IsNullOrEmpty(Game.GameInstance.Name) ? "You" : Game.GameInstance.Name;
            var profile = ProfileManager.profileManager.GetProfile(User.UserInstance.SyncId, false);
            userImage.Setup(profile, false, AnonymousLoginV2.IsNewLoginFlowEnabled());
        }

        // Unlocks only the first tile of turn 0, so tiles are dragged one at a time in the
        // scripted order.
        EnableNextLetterTileMovement();
        if (Experiments.UnlimitedSwaps > 0) {
            swapButtonV2.SetActive(true);
            swapButtonV2CanvasGroup.alpha = 0.5f;
            swapButtonV2Button.interactable = false;
            swapButton.gameObject.SetActive(false);
            swapButtonV2CoinValue.text = Runtime.SwapPricing[Experiments.SwapPricing].numberOfCoins.ToString();
        } else {
            swapButtonV2.SetActive(false);
            swapButton.gameObject.SetActive(true);
            swapButtonCanvasGroup.alpha = 0.5f;
            swapButton.interactable = false;
        }
    }

    private void InitCoinsCounter() {
        if (Experiments.UnlimitedSwaps > 0) {
            _coinsCounter.Init(Runtime.SwapPricing[Experiments.SwapPricing].numberOfCoins);
        }
    }

    /// <summary>
    /// Points the loader at the base class's background asset name before requesting the sprite.
    /// </summary>
    private void SetupBackgroundImage() {
        _backgroundAssetLoad.AssetName = BG_SPRITE_ASSET_NAME;
        _backgroundImage.sprite = _backgroundAssetLoad.GetSprite(true, true);
    }

    /// <summary>
    /// Returns without changes for an empty filename or when the file does not load; otherwise it
    /// shows the texture as a centre-pivoted sprite at full white tint.
    /// </summary>
    private void LoadLocalImage(Image image, string filename) {
        if (!string.IsNullOrEmpty(filename)) {
            Texture2D texture = Util.LoadImageFromFile(filename, false);
            if (texture == null) {
                return;
            }

            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            image.sprite = sprite;
            image.color = Color.white;
            image.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Two modes, chosen by args[0]. "showAnimation" parses args[1] as the row, falling back to 0
    /// if parsing fails, and animates that row. Any other value is read as rack, next word, first
    /// swap letters and second swap letters. In that mode EASY is committed to row 1 with score 15,
    /// the tiles are recalled, the grid is reset and the new rack is laid out, and the hint turn
    /// advances.
    /// </summary>
    public void ReInitGameBoard(params object[] args) {
        if ((string)args[0] == "showAnimation") {
            int.TryParse((string)args[1], out int rowIndex);
            PlayWordFormedAnimation(null, rowIndex);
        } else {
            PlayWordOnGrid(ROW_2_WORD, bingoWordsAndScores[ROW_2_WORD][0], bingoWordsAndScores[ROW_2_WORD][1].ToString());
            usedRows.Add(bingoWordsAndScores[ROW_2_WORD][0]);
            string rack = (string)args[0];
            string tilesToBePlayed = (string)args[1];
            string firstSwapLatters = (string)args[2];
            string secondSwapLatters = (string)args[3];
            firstSwapLetters = firstSwapLatters;
            secondSwapLetters = secondSwapLatters;
            wordToBePlayedInThisTurn = tilesToBePlayed;
            Recall();
            ResetGrid(usedRows, false);
            SetupTileDragSection(rack);
            CheckAndShowHandAnimation(FIRST_HAND_ANIMATION_TIME);
            // The ++ must follow the index use order shown so that the new turn's indices are in
            // place before the next tile is unlocked.
            handAnimationTurn++;
            indicesToShowHandAnimationThisTurn = indicesForHandAnimationPerTurn[handAnimationTurn];
            EnableNextLetterTileMovement();
        }
    }

    /// <summary>
    /// Cancels any pending call first, so only one delayed hint is ever scheduled.
    /// </summary>
    private void CheckAndShowHandAnimation(float delay) {
        if (IsInvoking(nameof(ShowHandAnimation))) {
            CancelInvoke(nameof(ShowHandAnimation));
        }

        Invoke(nameof(ShowHandAnimation), delay);

    }

    /// <summary>
    /// Walks this turn's indices and unlocks only the first tile whose UiSlot exists and is
    /// occupied, then stops. Because this also runs on every successful placement, the tiles unlock
    /// one by one. For example, with turn 1 {1,2,3,4,5}, once tile 1's slot no longer qualifies,
    /// tile 2 is the next one unlocked.
    /// </summary>
    private void EnableNextLetterTileMovement() {
        for (int i = 0; i < indicesToShowHandAnimationThisTurn.Count; i++) {
            int index = indicesToShowHandAnimationThisTurn[i];
            if (index >= 0 && index < _uiTiles.Length && _uiTiles[index].UiSlot != null && !_uiTiles[index].UiSlot.IsEmpty) {
                (_uiTiles[index] as FtueUiTile).ToggleMovement(true);
                return;
            }
        }
    }

    /// <summary>
    /// Uses the same selection as EnableNextLetterTileMovement, so the hint lands on the tile that
    /// is currently movable. It subscribes to that tile's first interaction, and only the very
    /// first hint also shows handPath after 2.5 s.
    /// </summary>
    private void ShowHandAnimation() {
        //play anim on the index which is not empty
        for (int i = 0; i < indicesToShowHandAnimationThisTurn.Count; i++) {
            int index = indicesToShowHandAnimationThisTurn[i];
            if (index >= 0 && index < _uiTiles.Length && _uiTiles[index].UiSlot != null && !_uiTiles[index].UiSlot.IsEmpty) {
                currentHandAnimatedFTUETile = _uiTiles[index] as FtueUiTile;
                if (currentHandAnimatedFTUETile != null) {
                    currentHandAnimatedFTUETile.OnInteractedWithTile += CheckAndUpdateHandAnimationVariables;
                    if (handPathShown) {
                        ShowHandAnimationOnTile(index);
                    } else {
                        handPathShown = true;
                        ShowHandAnimationOnTile(index, 2.5f, handPath);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Detaches from the hinted tile and reschedules the hint after 1 s, so the hint keeps
    /// returning until the step is done.
    /// </summary>
    private void CheckAndUpdateHandAnimationVariables() {
        if (currentHandAnimatedFTUETile != null) {
            currentHandAnimatedFTUETile.OnInteractedWithTile -= CheckAndUpdateHandAnimationVariables;
            currentHandAnimatedFTUETile = null;
            CheckAndShowHandAnimation(HAND_ANIMATION_TIME);
        }
    }

    protected override void InitUISlotsAndRack() {
        InitUISlots();
        InitTileRackSlots();
    }

    /// <summary>
    /// Uppercases the rack and pairs tile i with slot i and parent i, so those arrays need at least
    /// rack.Length entries. Every tile starts locked, and the UI state flag is true only for
    /// letters that occur in the expected word. The fly-in animation then plays over all tiles.
    /// </summary>
    public void SetupTileDragSection(string rack) {
        rack = rack.ToUpper();
        for (int i = 0; i < rack.Length; i++) {
            _uiTiles[i].Init(_uiSlots[i], rack[i].ToString(), _uiTilesParents[i], GetLetterScore(rack[i]));
            //disable tile drag
            (_uiTiles[i] as FtueUiTile).ToggleMovement(false);
            (_uiTiles[i] as FtueUiTile).ToggleUiState(wordToBePlayedInThisTurn.Contains(rack[i].ToString()));
        }
        PlayTileFlyInAnimation(_uiTiles.ToList());
    }

    /// <summary>
    /// GridData only has keys 0–4, so a sixth grid row throws KeyNotFoundException. The catch logs
    /// it, and rows already initialised stay as they are.
    /// </summary>
    protected override void InitUserGrid() {
        try {
            for (int i = 0; i < userGridRows.Length; i++) {
                GridRowData gridRowData;
                gridRowData = new GridRowData();
                gridRowData.rowIndex = i;
                gridRowData.noOfBoardSlotsToBeShown = GridData[i].Count;
                gridRowData.isOpponentRow = false;
                Dictionary<int, int> dict = new Dictionary<int, int>();
                for (int j = 0; j < GridData[i].Count; j++) {
                    dict[j] = (int)(GridData[i][j]);
                }
                gridRowData.scoreMultiplierPosData = dict;
                userGridRows[i].Init(gridRowData, false);
            }

        } catch (Exception e) {
            PSGameUtil.LogException("GameboardFTUEScreen", "InitUserGrid", "Fix issue with grid data : Exception is ", e);
        }
    }

    /// <summary>
    /// Maps 'A'..'Z' to indices 0..25, e.g. 'C' gives index 2 and a score of 3. Lowercase letters
    /// give offsets of 32 or more and score 0. SetupTileDragSection uppercases before calling.
    /// </summary>
    public int GetLetterScore(char ch) {
        if (ch - 'A' > letterScore.Length)
            return 0;

        return letterScore[ch - 'A'];
    }

    /// <summary>
    /// Builds the word from the characters of occupied active rack slots, in slot order, and
    /// ignores an empty rack. A match with the expected word previews it in every row not in
    /// usedRows; a mismatch just clears the previews. For example, "BRAVE" with usedRows {1} is
    /// previewed in each other row, and with no swaps yet it enables the swap button.
    /// </summary>
    protected override void GetWordFromRack() {
        if (bingoShown) {
            return;
        }

        var sb = new StringBuilder();
        var tileRackSlot = new List<TileRackSlot>(TileRack.instance.GetActiveTileRackSlots());
        var count = tileRackSlot.Count;
        for (int i = 0; i < count; i++) {
            if (tileRackSlot[i].UiTile != null && !tileRackSlot[i].IsEmpty) {
                sb.Append(tileRackSlot[i].UiTile.Ch);
            }
        }

        if (string.IsNullOrEmpty(sb.ToString()))
            return;

        var word = sb.ToString();
        wordSelected = word;

        List<int> openRows = new List<int>();

        if (word == wordToBePlayedInThisTurn) {
            for (int i = 0; i < rowIndices.Length; i++) {
                if (!usedRows.Contains(rowIndices[i])) {
                    openRows.Add(rowIndices[i]);
                }
            }

            ResetGrid(usedRows, false);
            ShowWordOnGrid(openRows, word);
            canUseSwap = true;
        } else {
            canUseSwap = false;
            ResetGrid(usedRows, false);
        }
        // These two words never offer a swap, even when they match.
        if (wordSelected.Equals(ROW_2_WORD) || wordSelected.Equals(WORD_AFTER_FIRST_SWAP)) {
            canUseSwap = false;
        }

        if (swapUsed > 1) {
            canUseSwap = false;
        }

        // This only ever enables the button; a later mismatch leaves it as it is, and only the
        // swap callback dims it again.
        if (canUseSwap) {
            if (Experiments.UnlimitedSwaps > 0) {
                swapButtonV2CanvasGroup.alpha = 1f;
                swapButtonV2Button.interactable = canUseSwap;
            } else {
                swapButtonCanvasGroup.alpha = 1f;
                swapButton.interactable = canUseSwap;
            }
        }

        // Completes a step once per word. Matching BRAVE locks FtueUiTile.AllowMovement so the
        // remaining tiles cannot be dragged before the swap.
        if (wordSelected.Equals(wordToBePlayedInThisTurn) && !FormedWords[wordSelected]) {
            if (wordSelected.Equals(WORD_BRAVE)) {
                FtueUiTile.AllowMovement = false;
            } else {
                FtueUiTile.AllowMovement = true;
            }
            HighlightTileSlots(canUseSwap);
            ExitFromWaitForNextAction();
            FormedWords[wordSelected] = true;
        }
    }

    /// <summary>
    /// With canSwap true, it highlights and flags only the slots that still hold tiles, which are
    /// the ones a swap will replace. With canSwap false, it hides every highlight.
    /// </summary>
    private void HighlightTileSlots(bool canSwap) {
        if (canSwap) {
            for (int i = 0; i < _uiSlots.Length; i++) {
                if (!_uiSlots[i].IsEmpty) {
                    slotHighlights[i].SetActive(true);
                    (_uiSlots[i].UiTile as FtueUiTile).ToggleUiState(true);
                }
            }
        } else {
            for (int i = 0; i < _uiSlots.Length; i++) {
                slotHighlights[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reads the preset score per row, so word must be a key of wordScoresRow; callers pass only
    /// the matched expected word.
    /// </summary>
    protected override void ShowWordOnGrid(List<int> unUsedRows, string word) {
        foreach (int row in unUsedRows) {
            int scoreMultiplier = wordScoresRow[word][row];

            userGridRows[row].ShowWord(word, scoreMultiplier);
        }
    }

    /// <summary>
    /// Completes the step only for EASY tapped on row 1 or BRAVELY tapped on row 4. Taps during the
    /// word-formed animation, the default -1 and any other rows are ignored.
    /// </summary>
    public void PlayWordTapped(int rowIndex = -1) {
        if (wordFormedAnimationInProgress)
            return;

        if (wordToBePlayedInThisTurn == ROW_2_WORD && rowIndex == 1) {
            SoundController.instance.PlayTapSound();
            ExitFromWaitForNextAction();
        } else if (wordToBePlayedInThisTurn == WORD_AFTER_FIRST_SWAP && rowIndex == 4) {
            SoundController.instance.PlayTapSound();
            ExitFromWaitForNextAction();
        }
    }

    private void ExitFromWaitForNextAction() {
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
    }

    public void SwapButtonClicked() {
        Swap();
    }

    /// <summary>
    /// Proceeds only for the first swap, while the expected word is BRAVE and a swap is allowed. It
    /// then switches the expected word to BRAVELY and completes the step before any animation
    /// starts.
    /// </summary>
    protected override void Swap() {
        if (string.IsNullOrEmpty(firstSwapLetters) || swapUsed > 1)
            return;

        if (isSwapAnimationPlaying)
            return;

        SoundController.instance.PlayTapSound();

        List<BaseUITile> uiTiles = new List<BaseUITile>();
        for (int i = 0; i < _uiSlots.Length; i++) {
            if (!_uiSlots[i].IsEmpty) {
                uiTiles.Add(_uiSlots[i].UiTile);
            }
        }

        // lettersToSwap is indexed up to this count, so firstSwapLetters needs at least one
        // character per leftover tile. For example, after five BRAVE tiles leave a seven-tile
        // rack, the remaining two tiles take its first two characters.
        int noOfLettersToSwap = uiTiles.Count;
        string lettersToSwap = string.Empty;
        if (swapUsed == 0 && wordToBePlayedInThisTurn == WORD_BRAVE && canUseSwap) {
            lettersToSwap = firstSwapLetters;
            wordToBePlayedInThisTurn = WORD_AFTER_FIRST_SWAP;
            ExitFromWaitForNextAction();
        } else {
            return;
        }

        // Runs once the burn animation ends: it re-letters and re-scores each burned tile, locks
        // it, flags it by the new expected word, and flies the tiles back in.
        void OnFFtuSwapAnimationComplete() {
            for (int j = 0; j < noOfLettersToSwap; j++) {
                char ch = lettersToSwap[j];

                uiTiles[j].ReInitTileChar(ch.ToString(), GetLetterScore(ch).ToString());
                (uiTiles[j] as FtueUiTile)?.ToggleMovement(false);
                (uiTiles[j] as FtueUiTile)?.ToggleUiState(wordToBePlayedInThisTurn.Contains(ch.ToString()));
            }

            PlayTileFlyInAnimation(uiTiles);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < _uiSlots.Length; i++) {
                if (_uiSlots[i].UiTile != null) {
                    sb.Append(_uiSlots[i].UiTile.Ch);
                }
            }
            ExitFromWaitForNextAction();
            EnableNextLetterTileMovement();
            // Badges are chosen by the count before the increment below.
            if (swapUsed == 0) {
                freeSwap2Text.gameObject.SetActive(false);
                WELRERENGradient freeSwap2Gradient = freeSwap2.GetComponent<WELRERENGradient>();
                freeSwap2Gradient.color1 = disabledColor.colorTop;
                freeSwap2Gradient.color2 = disabledColor.colorBottom;
                freeSwap1.SetActive(true);
                coin.SetActive(false);
                valueText.text = FREE;
            } else if (swapUsed == 1) {
                freeSwap1.SetActive(false);
                freeSwap2.SetActive(false);
                coin.SetActive(true);
                valueText.text = COIN_VALUE;
            }
            canUseSwap = false;
            HighlightTileSlots(canUseSwap);
            // Advancing swapUsed and the hint turn here makes turn 2's order (tiles 1–5, then 0
            // and 6) drive BRAVELY's placements.
            swapUsed++;
            CoinsCounter.RaiseOnRefreshEconomy(true, 0);
            CheckAndShowHandAnimation(FIRST_HAND_ANIMATION_TIME);
            handAnimationTurn++;
            indicesToShowHandAnimationThisTurn = indicesForHandAnimationPerTurn[handAnimationTurn];
            EnableNextLetterTileMovement();
            // After the increment swapUsed is at least 1, so this branch always dims the active
            // swap button and leaves it non-interactable.
            if (!canUseSwap || swapUsed > 0) {
                if (Experiments.UnlimitedSwaps > 0) {
                    swapButtonV2CanvasGroup.alpha = 0.5f;
                    swapButtonV2Button.interactable = canUseSwap;
                } else {
                    swapButtonCanvasGroup.alpha = 0.5f;
                    swapButton.interactable = canUseSwap;
                }
            }
        }

        // Nothing after this call runs in Swap; all further work happens in the completion
        // callback.
        PlayTilesBurnAnimation(uiTiles, OnFFtuSwapAnimationComplete, true);
    }

    /// <summary>
    /// The score slot shows wordScoresRow[expected word][rowIndex], so rowIndex must be a valid
    /// row; the default -1 would fail the lookup. On completion, row 1 sets the score to 15, and
    /// row 4 sets it to 15 plus the expected word's bingo score (66 for BRAVELY). It then restores
    /// the right swap variant, completes the step and, for row 1, opens the gratification popup.
    /// </summary>
    protected override void PlayWordFormedAnimation(UnityEvent onWordFormedComplete, int rowIndex = -1) {

        WordFormedAnimationSequence(rowIndex, usedRows, () => {
            if (rowIndex == 1) {
                score.text = bingoWordsAndScores[ROW_2_WORD][1].ToString();
            } else if(rowIndex == 4) {
                score.text = (bingoWordsAndScores[ROW_2_WORD][1] + bingoWordsAndScores[wordToBePlayedInThisTurn][1]).ToString();
            }

            if (Experiments.UnlimitedSwaps > 0) {
                swapButtonV2.SetActive(true);
                swapButton.gameObject.SetActive(false);   
            } else {
                swapButton.gameObject.SetActive(true);
                swapButtonV2.SetActive(false);
            }

            ExitFromWaitForNextAction();
            onWordFormedComplete?.Invoke();
            if (rowIndex == 1) {
                PSScreenManager.ShowPopup<GameboardGratificationPopup>(2);
            }
        },
            wordScoresRow[wordToBePlayedInThisTurn][rowIndex].ToString()
        );
    }

    /// <summary>
    /// Hides both swap buttons, fades the tiles left in the drag area and redraws the used rows. It
    /// then builds one DOTween sequence that flies each rack tile i into BoardSlots[i] of the
    /// target row, so the row needs at least as many slots as there are tiles.
    /// </summary>
    protected override void WordFormedAnimationSequence(int rowIndex, List<int> usedRows, Action onKill, string scoreSlotScore = "") {
        wordFormedAnimationInProgress = true;

        SoundController.instance.PlayWordSubmitSound();

        swapButton.gameObject.SetActive(false);
        swapButtonV2.SetActive(false);

        var inactiveUiTiles = GetTilesInDragArea();

        ResetGrid(usedRows, true);

        for (int i = 0; i < inactiveUiTiles.Count; i++)
            inactiveUiTiles[i].HideWithFade();

        wordFormedAnimation = DOTween.Sequence();
        var tileRackSlot = new List<TileRackSlot>(TileRack.instance.GetActiveTileRackSlots());
        var parentGrid = this.userGridRows;
        var length = tileRackSlot.Count;
        // Per-tile stagger is 0.3 / length seconds; with four tiles, tile i starts i × 0.075 s
        // after the first.
        var increment = length;
        for (int i = 0; i < tileRackSlot.Count; i++) {
            var tile = tileRackSlot[i].UiTile;
            var newSlot = parentGrid[rowIndex].BoardSlots[i];
            var newSlotTransform = newSlot.transform;
            // Each tile first rises to 250 units above its target slot, then slides in x and drops
            // onto the slot after WORD_FORMED_MOVE_DELAY.
            wordFormedAnimation.Insert(0 + i * (0.3f / increment), tile.transform.DOMoveY(newSlotTransform.position.y + 250f, 0.3f));
            wordFormedAnimation.Insert(WORD_FORMED_MOVE_DELAY + i * 0.3f / increment, tile.transform.DOMoveX(newSlotTransform.position.x, 0.3f).SetEase(Ease.OutQuad).OnComplete(() => {
                tile.TilePartile.SetActive(true);
            }));
            wordFormedAnimation.Insert(WORD_FORMED_MOVE_DELAY + i * 0.3f / increment, tile.transform.DOMoveY(newSlotTransform.position.y, 0.3f).SetEase(Ease.InQuad));
            // Join places the bounce scale at the same time as the preceding drop tween.
            wordFormedAnimation.Join(tile.transform.DOScale(WORD_FORMED_SCALE, 0.5f).SetEase(Ease.OutBounce));
            wordFormedAnimation.InsertCallback(0 + WORD_FORMED_FADE_SHINE_DELAY_1 * length + (i + 1) * (WORD_FORMED_FADE_SHINE_DELAY_2 / increment), tile.ShowAndFadeShine);
            wordFormedAnimation.Insert(0 + WORD_FORMED_CIRCULAR_FOCUS_DELAY_2 * length + i * (0.25f / increment), tile.CircularFocus.transform.DOScale(WORD_FORMED_CIRCULAR_SCALE, 0.3f));
            // When the fade ends, the focus is set back to 0.6 alpha and zero scale and the
            // particle is turned off, so the tile can replay the effect.
            wordFormedAnimation.Insert(0 + 0.3f * length + i * (0.25f / increment), tile.CircularFocus.DOFade(0f, 0.3f).OnComplete(() => {
                tile.CircularFocus.DOFade(0.6f, 0);
                tile.CircularFocus.transform.DOScale(Vector3.zero, 0f);
                tile.TilePartile.SetActive(false);
            }));
        }

        parentGrid[rowIndex].ScoreSlot.RotateScoreButtonAnimation(wordFormedAnimation, scoreSlotScore, true);

        // OnKill runs both when the sequence finishes and when SkipButtonClicked kills it. Either
        // way the in-progress flag clears and onKill fires, which completes the step.
        wordFormedAnimation.OnKill(() => {
            wordFormedAnimationInProgress = false;
            for (int i = 0; i < inactiveUiTiles.Count; i++) {
                inactiveUiTiles[i].TileDragAreaParticle.SetActive(false);
            }

            onKill?.Invoke();
        });
    }

    /// <summary>
    /// Commits the word to the player's grid with a fixed score label; round and opponent arguments
    /// play no part here.
    /// </summary>
    public override void PlayWordOnGrid(string wordPlayed, int rowIndex, string score, int roundNo = 1, bool isOpponent = false) {
        GridRow[] parentGrid = this.userGridRows;
        parentGrid[rowIndex].PlayWord(wordPlayed, score, _boardTilePrefab);
    }

    /// <summary>
    /// Left empty so the hardware back button does nothing on this screen.
    /// </summary>
    public override void HardwareBackButtonPressed() {
    }

    /// <summary>
    /// Does nothing without an ActionSequenceManager. Killing the word animation first runs its
    /// OnKill, and therefore its completion callback, before the current action sequence is killed
    /// and the exit sequence starts.
    /// </summary>
    public void SkipButtonClicked() {
        ActionSequenceManager actionSequenceManager = ActionSequenceManager.instance;
        if (actionSequenceManager != null) {
            if(wordFormedAnimation!=null)
                wordFormedAnimation.Kill();
            skipButton.SetActive(false);
            actionSequenceManager.KillCurrentSequence();
            actionSequenceManager.ExecuteSequence("FTUE_Action_Sequence_1_Exit");
            Track.TrackCounter("ftue", String.Empty, "skip", "", "", "", "", "", "");

        }
    }

    private void EnableSkipButton() {
        skipButton.SetActive(true);
    }

    /// <summary>
    /// Creates the shared hand once and moves it last among its siblings so it draws above the
    /// board. The completion callback clears the hinted tile and the playing flag.
    /// </summary>
    protected override void ShowHandAnimationOnTile(int tileIndex, float showPathAfter = -1f, Image swipePath = null) {
        if (_hand == null) {
            _hand = Instantiate(_handPrefab, transform);
            _hand.transform.SetAsLastSibling();
        }

        currentHandAnimatedTile = _uiTiles[tileIndex];
        currentHandAnimatedTile.ShowHandAnimationOnThisTile(_hand, dragThresholdPointA.position, showPathAfter, swipePath, () => {
            currentHandAnimatedTile = null;
            isPlayingHandAnimation = false;
        });

        isPlayingHandAnimation = true;
    }
}
