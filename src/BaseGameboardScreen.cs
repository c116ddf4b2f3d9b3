/*
 * Base Unity screen for a word game board: it holds the rack tiles, slots and grid rows set in the
 * Inspector, and loads tile and hand prefabs on first use. Other code talks to the board through
 * static delegates and events, each with a Raise helper. Initialize checks the ad banner and
 * starts a coroutine that resizes the screen one frame later. Word-formed tweens, hand hints and
 * grid playback are left as empty virtual hooks for subclasses, while the tile fly-in and burn
 * tweens are shared here. The static popup and FTUE checks read the static instance field and the
 * state machine's current game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Obsario;
using WellaLor;
using WellaLor.Business;
using WellaLor.Configs;
using WellaLor.Localization;
using WellaLor.TaskManager;
using WellaLor.Utility;
using ObsarioInternal;
using ObsaRioScrambledImage;
using StateMachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Obsario.UI;

public class BaseGameboardScreen : TweenedScreen
{
    public const string BG_SPRITE_ASSET_NAME = "88_Bhutan";
    public const string SOLO_BG_SPRITE_ASSET_NAME = "SoloSeriesBg";
    public const int DICTIONARY_FTUE_MIN_TURN_COUNT = 16;
    public const string BOARD_TILE_PREFAB_NAME = "BoardTile";
    public const string PULSING_HAND_PREFAB_NAME = "PulsingHand";
    public const string HAND_PREFAB_NAME = "Hand";

    /// <summary>
    /// Shared by all the static checks below, which use it without a null check, so it must be set
    /// before any of them is called.
    /// </summary>
    protected static BaseGameboardScreen instance;

    [Space]
    [Header("BASE CLASS GAMEOBJECT REFERENCES")]
    [SerializeField] protected BaseUITile[] _uiTiles;
    [SerializeField] protected UISlot[] _uiSlots;
    [SerializeField] protected TileRackSlot[] _tileRackSlots;
    [SerializeField] protected Transform dragThresholdPointA;
    [SerializeField] protected GridRow[] userGridRows;
    [SerializeField] protected Transform[] _uiTilesParents;
    [SerializeField] private RectTransform screen;
    [SerializeField] protected BingoUIComponent _bingoUIComponent;
    [SerializeField] protected Transform infoButtonTransform;
    protected bool wordFormedAnimationInProgress = false;
    public bool IsWordFormedAnimationInProgress() => wordFormedAnimationInProgress;
    protected bool tileFlyAnimationSequenceInProgres = false;
    protected Sequence tileFlyAnimationSequence = null;
    protected bool isPlayingSwapAnimation = false;
    protected Sequence tileBurnAnimationSequence = null;
    protected static readonly int[] rowIndices = { 0, 1, 2, 3, 4 };
    /// <summary>
    /// Uniform X/Y scale with Z kept at 1, so the flat UI depth is unchanged.
    /// </summary>
    protected static readonly Vector3 WORD_FORMED_SCALE = new Vector3(0.6640625f, 0.6640625f, 1);
    protected static readonly Vector3 WORD_FORMED_CIRCULAR_SCALE = new Vector3(1.5f, 1.5f, 1);
    /// <summary>
    /// Layout percentages used without a banner, in the same order as the list built in
    /// SetValuesForGameboardComponents: top area, rack, board, info button. They add up to 100.
    /// </summary>
    protected static readonly float[] _flexibleHeightValueWithoutBannerAd = { 0F, 12F, 78F, 10F };
    /// <summary>
    /// Stays empty until the first AdjustScreenSize run fills it. An empty list means the values
    /// are not computed yet.
    /// </summary>
    protected static List<float> flexibleHeightValueWithBannerAd = new List<float>();
    /// <summary>
    /// Static and only ever set to true here, so once the ads manager allows the resize, later
    /// Initialize calls skip the query.
    /// </summary>
    protected static bool showAdBanner = false;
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
    public static bool forceShowWordContextualPrompt = false;
    public static bool isWordPlacedOnRack = false;

    #region references to gameobjects from assetbundles

    [Space]
    [Header("PREFAB REFERENCES")]
    protected GameObject _boardTilePrefab;
    protected GameObject _handPrefab;
    protected GameObject _pulsingHandPrefab;

    protected GameObject _hand;

    #endregion

    protected BaseUITile currentHandAnimatedTile;
    protected bool isPlayingHandAnimation;

    protected MultiPlayerGame associatedGame;

    /// <summary>
    /// Static and rebuilt on each Awake, so every new board screen replaces the pool of the screen
    /// before it.
    /// </summary>
    protected static ObjectPool<GameObject> boardTileObjectPool;
    public static ObjectPool<GameObject> BoardTileObjectPool => boardTileObjectPool;
    /// <summary>
    /// Loads the prefab from the "gameboardcommon" bundle on first access and caches it in the
    /// field. If the load returns null, the next access tries again.
    /// </summary>
    protected GameObject BoardTilePrefab
    {
        get
        {
            if (_boardTilePrefab == null)
            {
                _boardTilePrefab =
                            (GameObject) WordOnAssetLoader.LoadAsset(_boardTilePrefab,
                                                                     PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT,
                                                                     BOARD_TILE_PREFAB_NAME,
                                                                     "gameboardcommon");
            }

            return _boardTilePrefab;
        }
    }

    protected GameObject PulsingHandPrefab
    {
        get
        {
            if (_pulsingHandPrefab == null)
            {
                _pulsingHandPrefab = (GameObject)WordOnAssetLoader.LoadAsset(_pulsingHandPrefab,
                                                                             PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT,
                                                                             PULSING_HAND_PREFAB_NAME,
                                                                             "gameboard");
            }

            return _pulsingHandPrefab;
        }
    }

    protected GameObject HandPrefab
    {
        get
        {
            if (_handPrefab == null)
            {
                _handPrefab = (GameObject)WordOnAssetLoader.LoadAsset(_handPrefab,
                                                                      PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT,
                                                                      HAND_PREFAB_NAME,
                                                                      "common");
            }

            return _handPrefab;
        }
    }

    public MultiPlayerGame AssociatedGame => associatedGame;

    #region events

    /// <summary>
    /// World-space Y of dragThresholdPointA, captured after the resize in AdjustScreenSize. It
    /// stays zero until that coroutine has run once.
    /// </summary>
    public static float maxUiTileDragThreshold;

    /// <summary>
    /// Every delegate of this kind takes a loose params object[] list, so senders and subscribers
    /// must agree on the order and types of the arguments.
    /// </summary>
    public delegate void OnWordSelected(params object[] args);

    public delegate void OnSuccessfullTilePlacement(params object[] args);

    public delegate void OnUiTileClicked(params object[] args);

    public delegate void OnSuccessfullScreenInitialized(params object[] args);

    public delegate void OnSuccessfullWordPlayed(params object[] args);

    public static OnSuccessfullTilePlacement onSuccessfullTilePlacement;
    public static OnUiTileClicked onUiTileClicked;
    public static OnSuccessfullScreenInitialized onSuccessfullScreenInitialized;
    public static OnSuccessfullWordPlayed onSuccessfullWordPlayed;

    public static Action<bool> OnSwapClicked;
    public static Action OnRecallClicked;
    public static Action OnShuffleClicked;
    public static Action OnResignClicked;
    public static Action OnSkipTurnClicked;
    public static Action OnChatButtonClicked;

    public delegate void OnGameboardScrolled(params object[] args);
    public static OnGameboardScrolled onGameboardScrolled;
    public static Action<bool, string> OnThinkinUIToggle;

    /// <summary>
    /// Each Raise helper uses a null-conditional invoke, so raising with no subscribers does
    /// nothing.
    /// </summary>
    public static void RaiseOnSuccessfullyTilePlacement(params object[] args)
    {
        onSuccessfullTilePlacement?.Invoke(args);
    }

    public static void RaiseOnUiTileClicked(params object[] args)
    {
        onUiTileClicked?.Invoke(args);
    }

    public static void RaiseOnSuccessfullScreenInitialized(params object[] args)
    {
        onSuccessfullScreenInitialized?.Invoke(args);
    }

    public static void RaiseOnSuccessfullWordPlayed(params object[] args)
    {
        onSuccessfullWordPlayed?.Invoke(args);
    }

    public static void RaiseOnSwapClicked(bool isW2ESwap=false)
    {
        OnSwapClicked?.Invoke(isW2ESwap);
    }

    public static void RaiseOnRecallClicked()
    {
        OnRecallClicked?.Invoke();
    }

    public static void RaiseOnShuffleClicked()
    {
        OnShuffleClicked?.Invoke();
    }

    public static void RaiseOnResignClicked()
    {
        OnResignClicked?.Invoke();
    }

    public static void RaiseOnSkipTurnClicked()
    {
        OnSkipTurnClicked?.Invoke();
    }

    public static void RaiseOnChatButtonClicked() {
        OnChatButtonClicked?.Invoke();
    }

    public static void RaiseOnGameboardScrolled(params object[] args)
    {
        onGameboardScrolled?.Invoke(args);
    }

    public static void RaiseOnThinkinUIToggle(bool showUI, string uiText)
    {
        OnThinkinUIToggle?.Invoke(showUI, uiText);
    }

    public static void RaiseOnWordSelected(params object[] args)
    {
        onWordSelected?.Invoke(args);
    }

    /// <summary>
    /// Protected static, so only this class and its subclasses can subscribe, while any code can
    /// raise it through RaiseOnInitCoinsCounter.
    /// </summary>
    protected static event Action<int> OnInitCoinsCounter;

    public static void RaiseOnInitCoinsCounter(int value)
    {
        OnInitCoinsCounter?.Invoke(value);
    }
    
    protected static event Action<int> OnDebugPlayWord;

    public static void RaiseOnDebugPlayWord(int rowIndex) {
        OnDebugPlayWord?.Invoke(rowIndex);
    }

    protected static event Action OnSimulateWinLossEvent;

    public static void RaiseOnSimulateWinLossEvent() {
        OnSimulateWinLossEvent?.Invoke();
    }

    /// <summary>
    /// Subclasses subscribe here to get grid tiles back for pooling. AddBoardTilesInPool has the
    /// matching list signature.
    /// </summary>
    protected static System.Action<List<BoardTile>> DoRegisterBoardTileInPool;
    public static void RaiseDoRegisterBoardTileInPool(List<BoardTile> _gridBoardTiles)
    {
        DoRegisterBoardTileInPool?.Invoke(_gridBoardTiles);
    }

    #endregion

    protected UnityEvent wordFormedAnimationCallback;
    public static OnWordSelected onWordSelected;

    private RectTransform _canvas;
    
    public enum GAME_BOARD_SECTION
    {
        PLAYER_SIDE,
        OPPONENT_SIDE
    }

    public static bool ActivityTracker => activityTracker;
    protected static bool activityTracker = false;

    public Transform InfoButtonTransform => infoButtonTransform;

    /// <summary>
    /// Builds the pool from BoardTilePrefab, so reading that property here triggers the bundle load
    /// the first time.
    /// </summary>
    protected virtual void Awake()
    {
        boardTileObjectPool = new ObjectPool<GameObject>(BoardTilePrefab);
    }

    /// <summary>
    /// The banner check runs before sizing, so AdjustScreenSize sees the current banner state. The
    /// base Initialize runs last.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (!showAdBanner)
        {
            showAdBanner = GamesAdsManager.instance.CanAdjustScreenSizeForGameboard(this);
        }

        SetBoardSizes();

        return base.Initialize(parameters);
    }

    /// <summary>
    /// Caches the root canvas that the coroutine reads. StartCoroutine needs this GameObject to be
    /// active.
    /// </summary>
    private void SetBoardSizes()
    {
        _canvas = ScreenManager.Instance.GetScreenRootCanvasRectTransform();
        StartCoroutine(AdjustScreenSize());
    }

    /// <summary>
    /// Waits for end of frame so the canvas has its laid-out size before the screen height is
    /// copied from it.
    /// </summary>
    protected virtual IEnumerator AdjustScreenSize()
    {
        yield return new WaitForEndOfFrame();
        screen.sizeDelta = new Vector2(screen.sizeDelta.x, _canvas.sizeDelta.y);
        // Read only after the resize above, so the threshold reflects the final layout.
        maxUiTileDragThreshold = dragThresholdPointA.transform.position.y;
        // Computed just once per run, because the list is static and is never emptied in this
        // class.
        if (flexibleHeightValueWithBannerAd.Count == 0)
        {
            SetValuesForGameboardComponents(_canvas.sizeDelta.y);
        }

        yield return new WaitForEndOfFrame();
    }
    
    /// <summary>
    /// Splits the screen into percentages: the rack gets the part of 17% of the screen height that
    /// exceeds 150 units, and the top area gets what is left of 17%. For example, height 1920 gives
    /// tileHeight 326.4, tile share (326.4-150)/1920*100 = 9.1875 and top share 7.8125, so the list
    /// is {7.8125, 9.1875, 73, 10}, which adds up to 100.
    /// </summary>
    private static void SetValuesForGameboardComponents(float screenHeight) {
        const float boardHeight = 73f;
        const float infoButtonHeight = 10F;
        const float rackHeight = 150f;
        
        var tileHeight = screenHeight * 0.17f;
        var tileCalcInPercentage = ((tileHeight - rackHeight) / screenHeight) * 100f;
        var gameGarbageHeight = 17f - tileCalcInPercentage;

        List<float> updatedHeights = new List<float> {
            gameGarbageHeight,
            tileCalcInPercentage,
            boardHeight,
            infoButtonHeight
        };
        flexibleHeightValueWithBannerAd = updatedHeights;
    }

    protected virtual void InitUserGrid()
    {
    }

    protected virtual void InitUISlotsAndRack()
    {
    }

    /// <summary>
    /// Passes each rack slot its own array index as its position.
    /// </summary>
    protected void InitTileRackSlots()
    {
        for (int i = 0; i < _tileRackSlots.Length; i++)
        {
            _tileRackSlots[i].Init(i);
        }
    }

    /// <summary>
    /// Binds slot i to tile i. A shorter _uiTiles array would throw here.
    /// </summary>
    protected virtual void InitUISlots()
    {
        for (int i = 0; i < _uiSlots.Length; i++)
        {
            _uiSlots[i].Init(_uiTiles[i]);
        }
    }

    protected virtual void GetWordFromRack()
    {
    }

    /// <summary>
    /// A null list resets every row. Otherwise the rows listed in usedRows keep their contents, and
    /// only the others are reset.
    /// </summary>
    protected void ResetGrid(List<int> usedRows, bool withAnimation = false)
    {
        for (int j = 0; j < userGridRows.Length; j++)
        {
            if (usedRows == null || !usedRows.Contains(j))
            {
                userGridRows[j].Reset(withAnimation);
            }
        }
    }

    protected virtual void ShowWordOnGrid(List<int> unUsedRows, string word)
    {
    }

    /// <summary>
    /// Ignored while more than one finger touches the screen. Otherwise it recalls only if some
    /// tile is still in a rack slot.
    /// </summary>
    protected virtual void Recall()
    {
        if (Input.touchCount > 1)
        {
            return;
        }

        if (!CanRecallTiles())
        {
            return;
        }

        TileRack.instance.Recall();
    }

    /// <summary>
    /// True as soon as one tile has a TileRackSlot. False for an empty array or when no tile is in
    /// the rack.
    /// </summary>
    protected virtual bool CanRecallTiles()
    {
        for (int i = 0; i < _uiTiles.Length; i++)
        {
            if (_uiTiles[i].TileRackSlot != null)
            {
                return true;
            }
        }

        return false;
    }

    protected virtual void PlayWordFormedAnimation(UnityEvent onWordFormedComplete, int rowIndex = -1)
    {
    }

    protected virtual void WordFormedAnimationSequence(int rowIndex, List<int> usedRows, Action onKill, string scoreSlotScore="")
    {
    }

    /// <summary>
    /// Collects the tiles in _uiSlots order, skipping empty slots and slots with no tile.
    /// </summary>
    protected List<BaseUITile> GetTilesInDragArea()
    {
        var dragAreaTiles = new List<BaseUITile>();

        foreach (var uiSlot in _uiSlots)
        {
            if (!uiSlot.IsEmpty && uiSlot.UiTile != null)
            {
                dragAreaTiles.Add(uiSlot.UiTile);
            }
        }

        return dragAreaTiles;
    }

    public virtual void PlayWordOnGrid(string wordPlayed, int rowIndex, string score, int roundNo, bool isOpponent = false)
    {
    }

    protected virtual void Swap(bool isW2Swap=false) { 
    }

    /// <summary>
    /// Staggers tiles flying from an offset into their slots, reusing one DOTween sequence. A null
    /// list counts as zero tiles, which invokes onComplete at once. Any exception snaps the tiles
    /// back through ResetPosition and is logged.
    /// </summary>
    protected void PlayTileFlyInAnimation(List<BaseUITile> tiles, UnityAction onComplete = null)
    {
        int tilesCount = 0;
        if (tiles != null)
        {
            tilesCount = tiles.Count;
        }
        try
        {
            int centerTileCount = tilesCount / 2;
            var shareOfDelay = 0.075f;
            var shareOfCenterDelay = 0.02f;
            float animStartTime = 0f;

            // A running fly-in is killed before the new sequence replaces it, so two fly-ins never
            // move the same tiles at once.
            if(tileFlyAnimationSequenceInProgres && tileFlyAnimationSequence != null)
            {
                tileFlyAnimationSequence.Kill();
                tileFlyAnimationSequenceInProgres = false;
            }
            tileFlyAnimationSequence = DOTween.Sequence();
            tileFlyAnimationSequenceInProgres = true;
            if (tilesCount == 0)
            {
                onComplete?.Invoke();
            }

            for (int i = 0; i < tilesCount; i++)
            {
                BaseUITile tile = tiles[i];

                // Fade and scale are inserted at the same start time as this tile's move, so all
                // three play together.
                tile.FadeInForFlyAnim(tileFlyAnimationSequence, animStartTime);
                tile.ScaleForTileLoadAnim(tileFlyAnimationSequence, animStartTime);

                Vector2 finalPosition = tile.UiSlot.transform.position;
                Vector2 startPosition = finalPosition;
                startPosition += tile.UiSlot.TileLoadAnimationMoveFactor;
                // The tile starts at its slot's world position shifted by the slot's move factor.
                // It then tweens to local zero, which is the slot's own position when the tile is
                // parented to that slot.
                tile.transform.position = startPosition;

                Tween tween = tile.transform.DOLocalMove(Vector3.zero, WORD_FORMED_MOVE_DELAY)
                                  .SetEase(Ease.OutCubic)
                                  .OnComplete(() => {
                                      tile.Shake();
                                  });
                // OnComplete is assigned again on each pass, and only the last assignment stays. A
                // C# for-loop variable is a single variable shared by every lambda, so i equals
                // tilesCount by the time the sequence completes, and the check passes.
                tileFlyAnimationSequence
                    .Insert(animStartTime, tween)
                    .OnComplete(
                                () =>
                                {
                                    if (i == tilesCount)
                                    {
                                        this.tileFlyAnimationSequenceInProgres = false;
                                        onComplete?.Invoke();
                                    }
                                });

                // Tiles after the middle one start closer together. For 5 tiles, centerTileCount
                // is 2, so the start times are 0, 0.075, 0.15, 0.225 and 0.245.
                animStartTime += i > centerTileCount ? shareOfCenterDelay : shareOfDelay;
            }
        }
        catch (Exception e)
        {
            // Runs only on failure: the tiles are returned to their resting positions so the rack
            // is not left half animated.
            for (int i = 0; i < tilesCount; i++)
            {
                BaseUITile nullTile = tiles[i];
                if (nullTile != null)
                {
                    nullTile.ResetPosition();
                }
                else
                {
                    PSGameUtil.LoggerError("BaseGamebaordScreeen", nameof(PlayTileFlyInAnimation),
                        "Tile at index " + i + " is null");
                }
            }

            if (gameObject == null)
            {
                PSGameUtil.LoggerError("BaseGamebaordScreeen", nameof(PlayTileFlyInAnimation), "GameboardScreen gameObject is null");
            }
            PSGameUtil.LogException("BaseGamebaordScreeen", nameof(PlayTileFlyInAnimation), "Error in PlayTileFlyInAnimation: ", e);
        }
    }

    /// <summary>
    /// Fades the given tiles out. The callback runs when the sequence is killed, or at 0.35s when
    /// fireCallbackEarlier is set. The OnKill handler also turns off each tile's drag-area particle
    /// and clears the sequence field.
    /// </summary>
    protected void PlayTilesBurnAnimation(List<BaseUITile> tiles, Action callback,bool fireCallbackEarlier=false)
    {
        // Killing the running sequence fires its OnKill first, so the old callback and particle
        // cleanup run before the new sequence is made.
        if (isPlayingSwapAnimation)
        {
            tileBurnAnimationSequence.Kill();
            isPlayingSwapAnimation = false;
        }

        isPlayingSwapAnimation = true;
        tileBurnAnimationSequence = DOTween.Sequence();

        foreach (var tile in tiles) {
            tile.HideWithFade(tileBurnAnimationSequence, true);
        }

        // With the early option, the callback sits on the timeline at 0.35s, and the OnKill
        // handler skips it so it does not run twice.
        if (fireCallbackEarlier)
        {
            tileBurnAnimationSequence.InsertCallback(0.35f,()=>callback?.Invoke());
        }

        tileBurnAnimationSequence.OnKill(() =>
        {
            isPlayingSwapAnimation = false;

            foreach (var tile in tiles)
            {
                tile.TileDragAreaParticle.SetActive(false);
            }

            if (!fireCallbackEarlier)
            {
                callback?.Invoke();
            }

            tileBurnAnimationSequence = null;
        });
    }

    protected virtual void ShowHandAnimationOnTile(int tileIndex, float showPathAfter = -1f, Image swipePath = null) { }

    public virtual void ChangeUI(MultiPlayerGame.PlayerType type)
    {
        
    }

    protected virtual void HideTilesAndSlots()
    {
        
    }

    public virtual void ScrollTo(GAME_BOARD_SECTION section = GAME_BOARD_SECTION.PLAYER_SIDE, Action callback = null)
    {
        
    }

    public virtual void PlayBingoAnimation(UnityAction callback, bool isOpponent = false)
    {
    }

    public virtual void PlayOpponentWordFormedAnimation(UnityAction callback, KeyValuePair<int, string> lastWordPlayed)
    {
        
    }
    
    public virtual int PlayOutLastWord(MultiPlayerGame.LastPlayedMove playMove, MultiPlayerGame.PlayerType type = MultiPlayerGame.PlayerType.OPPONENT)
    {
        return 0;
    }

    public virtual void SetDataParams(MultiPlayerGame mpGame, StateMachineManager stateMachineManager)
    {
        
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// True only when the bingo component exists, its progress bar is active, and the player's last
    /// move was a skip or a resign.
    /// </summary>
    public static bool CanShowBingoBingoHideAnimation()
    {
        var currentGame = StateMachineManager.Instance.CurrentlyPlayedGame;
        var lastPlayerPlayedMove = currentGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);

        if (instance._bingoUIComponent != null &&
            instance._bingoUIComponent.BingoProgressBar.activeSelf &&
            (lastPlayerPlayedMove.LastMoveType==MultiPlayerGame.MoveType.SKIP || lastPlayerPlayedMove.LastMoveType == MultiPlayerGame.MoveType.RESIGN))
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// With MoreGamesOpts 0, it only excludes instant-bot games. Otherwise it also needs the two
    /// players' last-move round numbers to differ.
    /// </summary>
    public static bool CanShowMoreGamesPopupDirectly() {
        if (Experiments.MoreGamesOpts == 0) {
            return instance.associatedGame.GetBotGameType != MultiPlayerGame.BotGameType.BOT_INSTANT;
        } else {
            return instance.associatedGame.GetBotGameType != MultiPlayerGame.BotGameType.BOT_INSTANT &&
                   !(instance.associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo ==
                     instance.associatedGame.OpponentPlayer.LastPlayedMove.PlayerRoundNo);
        }
    }
    
    /// <summary>
    /// Always false when MoreGamesOpts is 0. Otherwise it checks whether either more-games popup is
    /// the topmost screen.
    /// </summary>
    public static bool IsMoreGamesPopupVisible() {
        if (Experiments.MoreGamesOpts == 0) {
            return false;
        } else {
            var screen = PSScreenManager.GetTopMostBaseScreen();
            return screen is GameboardMoreGamesPopup || screen is MoreGamesPopupNew;
        }
    }
    
    /// <summary>
    /// CanShowDictionaryFTUE always returns false, so in practice this depends on the daily login
    /// reward and the bingo prompt.
    /// </summary>
    public static bool CanShowAutoPopups() {
        if (DailyBonusEvent.CanClaimDailyLoginReward() || CanShowDictionaryFTUE() || CanShowBingoPromptPopup()) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// False only in one case: the NoAds experiment is 1, the current player's last move is in
    /// round 5, and the total turn count equals the interstitial unlock value. All other cases
    /// return true.
    /// </summary>
    public static bool CanShowInterstitialOnGameboardNoAds() {
        if (Experiments.NoAds == 1 && instance.associatedGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo == 5 &&
            Game.GameInstance.TotalTurnCount == RuntimeWrapper.InterstitialAdsUnlock) {
            return false;
        } else {
            return true;
        }
    }

    public static bool CanShowDictionaryFTUE() {
        return false;
    }

    /// <summary>
    /// True while neither the coins intro nor action sequence 3 has been played, or while the coins
    /// intro popup is already the top screen.
    /// </summary>
    public static bool ShouldShowCoinIntroFTUE() {
        return (!FTUEManager.Instance.isFTUEPlayed("FTUE_Coins_Intro") && !FTUEManager.Instance.isFTUEPlayed("FTUE_Action_Sequence_3")) ||
               PSScreenManager.IsTopBaseScreenOfType(typeof(FTUECoinsIntroPopupV2));    
    }
    
    /// <summary>
    /// True only before the first turn, while the how-to-play FTUE is still unplayed.
    /// </summary>
    public static bool ShouldShowHowToPlayMiniPopupFTUE() {
        return Game.GameInstance.TotalTurnCount == 0 && !FTUEManager.Instance.isFTUEPlayed("FTUE_HowToPlay");
    }

    public static bool IsDictionaryPopupVisible()
    {
        return PSScreenManager.IsTopBaseScreenOfType(typeof(DictionaryPopup));
    }
    
    public static bool IsChatScreenVisible()
    {
        return PSScreenManager.IsTopBaseScreenOfType(typeof(ChatScreen));
    }

    public static bool IsOpponentProfilePopupVisible() {
        return PSScreenManager.IsTopBaseScreenOfType(typeof(OpponentProfileStatsPopup));
    }

    public static bool IsGameboardOptionsPopupVisible() {
        return PSScreenManager.IsTopBaseScreenOfType(typeof(GameboardOptionsPopup)) || PSScreenManager.IsTopBaseScreenOfType(typeof(GameBoardOptionsPopupNew));
    }

    public static bool CanShowBingoReminderPopup() {
        return false;
    }
    
    public static bool CanShowOnboardingChangesFlow() {
        return true;
    }
    
    /// <summary>
    /// All five conditions must hold: bingo prompt FTUE unplayed, onboarding flow allowed (always
    /// true here), a bingo possible, exactly one player move recorded, and an FTUE game.
    /// </summary>
    public static bool CanShowBingoPromptPopup() {
        var currentGame = StateMachineManager.Instance.CurrentlyPlayedGame;

        if (!FTUEManager.Instance.isFTUEPlayed("FTUE_Bingo_Prompt") &&
            CanShowOnboardingChangesFlow() &&
            currentGame.IsBingoPossible() && 
            currentGame.CurrentPlayer.playerMoves.Count == 1 &&
            currentGame.IsFTUEGame) {
            return true;
        } else {
            return false;
        }
    }
    
    /// <summary>
    /// Sets the static flag read through ActivityTracker. It is shared by every board screen.
    /// </summary>
    public static void ToggleActivityTracker(bool value)
    {
        activityTracker = value;
    }
    
    /// <summary>
    /// Keep the base call so TweenedScreen's own disable handling still runs for subclasses that
    /// override this.
    /// </summary>
    protected virtual void OnDisable()
    {
        base.OnDisable();
    }

    public virtual void ShowThinkingUI(bool showUI = false, string uiText = "")
    {
    }

    public virtual void CheckAndPlayBingoAnimation(int lastRowPlayed)
    {
        
    }
    
    /// <summary>
    /// Returns grid tiles to the shared pool. Null and empty lists are ignored, null entries are
    /// skipped, and each tile is hidden before its GameObject is stored.
    /// </summary>
    protected void AddBoardTilesInPool(List<BoardTile> gridBoardTiles)
    {
        if (gridBoardTiles == null || gridBoardTiles.Count == 0)
        {
            return;
        }
        var gridBoardTilesCount = gridBoardTiles.Count;
        for (var i = 0; i < gridBoardTilesCount; i++)
        {
            var tile = gridBoardTiles[i];
            if (tile == null)
            {
                continue;
            }
            tile.Hide();
            boardTileObjectPool.Store(tile.gameObject);
        }
    }
}
