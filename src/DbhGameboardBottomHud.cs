/*
 * Drives the game board's bottom HUD. Awake subscribes to tile placement, screen initialisation,
 * round completion, FTUE and screen-touch events, and OnDestroy removes every one of those
 * handlers. Shuffle and recall are shown one at a time, depending on whether the tile rack has
 * active slots. A stuck prompt is armed through IdleTimeManager. Once shown, it is created on the
 * animation canvas and fades itself out, and its removal re-arms the timer. A screen touch removes
 * it at once. The chat button spawns a similar prompt that dismisses itself, and several buttons
 * choose between popup variants from experiment flags.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;
using ZallaVan;

public class DbhGameboardBottomHud : MonoBehaviour
{
    [Space, Header("GAMEOBJECT REFERENCES")]
    [SerializeField] GameObject _gameOverSection = null;
    [SerializeField] GameObject _inProgressGameSection = null;
    [SerializeField] GameObject _shuffleButton = null;
    [SerializeField] GameObject _recallButton = null;
    [SerializeField] DbhHintButton _dbhHintButton = null;
    [SerializeField] Transform _dbhWordRevealTransform = null;
    [SerializeField] Button _optionsButton = null;
    [SerializeField] GameObject chatButton;
    [SerializeField] Transform chatPromptPosition;
    [Space, Header("PREFAB REFERENCES")]
    [SerializeField] GameObjectBundleReference _dbhPromptPrefabReference = null;
    [SerializeField] AssetBundleReference<GameObject> chatDisabledPromptReference;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so the last instance to wake is the one exposed.
    /// </summary>
    public static DbhGameboardBottomHud _instance { get; private set; }

    DbhBottomHudPrompt _dbhPrompt;
    bool _dbhPromptInView = false;
    /// <summary>
    /// True from the moment a chat prompt is created until it is destroyed; guards against stacking
    /// a second one.
    /// </summary>
    bool _dbhChatPromptInView = false;
    GameObject _chatDisablePrompt;

    void Awake()
    {
        _instance = this;
        DbhUITile.OnDbhTilePlacedOnRackSlot += OnDbhUITilePlacedOnRackSlot;
        DbhUITile.OnDbhTilePlacedOnUISlot += OnDbhUITilePlacedOnUISlot;
        DbhGameboardScreen.onSuccessfullScreenInitialized += OnDbhGameboardShown;
        DbhDataManager.instance.DbhSpGame.OnRoundComplete += OnDbhSpGameRoundComplete;
        DailyBingoHuntFtueManager.OnDbhFtueState += PerformFtueStateActions;
        DailyBingoHuntFtueManager.OnToggleDbhHintButtonState += ToggleHintButtonStateForFtue;
        IdleTimeManager.OnScreenTouched += CheckAndDismissPrompt;
    }

    /// <summary>
    /// After a round, the HUD returns to the shuffle-only state and the idle timer for the stuck
    /// prompt is re-armed.
    /// </summary>
    void OnDbhSpGameRoundComplete(int roundsCompleted)
    {
        CheckAndShowDbhStuckContextualPrompt();
        ToggleRecallButton(false);
        ToggleShuffleButton(true);
    }
    void OnDbhUITilePlacedOnRackSlot(DbhUITile dbhUITile, bool fromHintButton)
    {
        CheckForShuffleRecallStatus(dbhUITile);
    }

    void OnDbhUITilePlacedOnUISlot(DbhUITile dbhUITile)
    {
        CheckForShuffleRecallStatus(dbhUITile);
    }

    /// <summary>
    /// The tile argument is ignored; visibility depends only on the rack's active slot count. Any
    /// active slot shows recall and hides shuffle, while zero slots do the reverse.
    /// </summary>
    void CheckForShuffleRecallStatus(DbhUITile dbhUITile)
    {
        bool tileRackHasTiles = false;
        var tileRackSlots = DbhTileRack.instance.GetActiveTileRackSlots();
        if (tileRackSlots.Count > 0)
        {
            tileRackHasTiles = true;
        }
        ToggleRecallButton(tileRackHasTiles);
        ToggleShuffleButton(!tileRackHasTiles);
    }

    /// <summary>
    /// The params signature matches the screen-initialised event's delegate.
    /// </summary>
    void OnDbhGameboardShown(params object[] args)
    {
        InitUI();
        CheckAndShowDbhStuckContextualPrompt();
    }

    void InitUI()
    {
        if (DbhDataManager.instance.DbhSpGame.GameOver)
        {
            _gameOverSection.SetActive(true);
            _inProgressGameSection.SetActive(false);
        }
        else
        {
            _gameOverSection.SetActive(false);
            _inProgressGameSection.SetActive(true);
            ToggleRecallButton(false);
            ToggleShuffleButton(true);
        }
        _dbhHintButton.Init();
        // A MoreGamesOpts value of 0 shows the options button, and any other value shows the chat
        // button instead, so exactly one of the two is visible.
        if(Experiments.MoreGamesOpts == 0)
        {
            chatButton.SetActive(false);
            _optionsButton.gameObject.SetActive(true);
        }
        else
        {
            chatButton.SetActive(true);
            _optionsButton.gameObject.SetActive(false);
        }
    }

    public void ChatButtonClicked()
    {
        // Ignored while a chat prompt is already showing or while the FTUE is running.
        if (_dbhChatPromptInView || DailyBingoHuntFtueManager.Instance.DbhFtueInProgress)
        {
            return;
        }
        _chatDisablePrompt = Instantiate(chatDisabledPromptReference.GetAsset(), ScreenManager.GetAnimationCanvasTransform());
        _chatDisablePrompt.transform.position = chatPromptPosition.position;
        _dbhChatPromptInView = true;
        Track.TrackCounter("game", DbhDataManager.instance.DbhSpGame.GameId, "chat", DbhDataManager.instance.DbhSpGame.RoundNo.ToString());
        Track.TrackCounter("dialog", "", "", "chat_unavailable_dbh", "view");
        // Dismissal starts right away: a 0.5-second delay, a fade over the configured auto-dismiss
        // duration, then destruction.
        HideDbhChatPrompt(true);
    }

    void HideDbhChatPrompt(bool withAnimation = false)
    {
        // Requires an existing prompt with a CanvasGroup; callers reach this only after creating
        // one or while _dbhChatPromptInView is true.
        var promptCanvasGroup = _chatDisablePrompt.GetComponent<CanvasGroup>();
        if (withAnimation)
        {
            promptCanvasGroup.DOFade(0, RuntimeWrapper.AutoPromptDismiss.autoPromptDismissDuration).SetDelay(0.5f).OnComplete(() =>
                                    {
                                        Destroy(_chatDisablePrompt);
                                        _dbhChatPromptInView = false;
                                    });
        }
        else
        {
            Destroy(_chatDisablePrompt);
            _dbhChatPromptInView = false;
        }
    }

    /// <summary>
    /// Acts only when the arguments arrive as a DbhTileRackSlot array. The first non-empty slot
    /// shows recall and hides shuffle. All-empty or zero-length arrays show shuffle instead.
    /// </summary>
    void CheckForShuffleRecallStatus(params object[] args)
    {
        if (args is DbhTileRackSlot[])
        {
            DbhTileRackSlot[] slotsData = args as DbhTileRackSlot[];

            bool tileRackHasTiles = false;
            for (int i = 0; i < slotsData.Length; i++)
            {
                if (!slotsData[i].IsEmpty)
                {
                    tileRackHasTiles = true;
                    break;
                }
            }

            ToggleShuffleButton(!tileRackHasTiles);
            ToggleRecallButton(tileRackHasTiles);
        }
    }

    void ToggleRecallButton(bool showButton)
    {
        _recallButton.SetActive(showButton);
    }
    void ToggleShuffleButton(bool showButton)
    {
        _shuffleButton.SetActive(showButton);
    }

    public void ShuffleButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        DbhGameboardScreen.RaiseOnShuffleClicked();
        Track.TrackCounter("game", DbhDataManager.instance.DbhSpGame.GameId, "shuffle");
    }

    public void RecallButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        DbhGameboardScreen.RaiseOnRecallClicked();
        Track.TrackCounter("game", DbhDataManager.instance.DbhSpGame.GameId, "recall");
    }

    /// <summary>
    /// A DbhStreakFeedback value of 0 opens the original game over popup, and any other value opens
    /// the V2 screen.
    /// </summary>
    public void BackToResultsButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        if(Experiments.DbhStreakFeedback == 0) {
            PSScreenManager.ShowPopup<DbhGameOverScreen>();
        }
        else {
            PSScreenManager.ShowPopup<DbhGameOverScreenV2>();
        }
    }

    /// <summary>
    /// True enables the hint button and sets HintButtonClick; false disables both.
    /// </summary>
    void ToggleHintButtonStateForFtue(bool state)
    {
        if (state)
        {
            _dbhHintButton.EnableButton();
            _dbhHintButton.HintButtonClick = true;
        }
        else
        {
            _dbhHintButton.DisableButton();
            _dbhHintButton.HintButtonClick = false;
        }
    }

    public void CheckAndShowDbhStuckContextualPrompt()
    {
        // Arms only after the dbhFtue has been played, while hints are not fully revealed and the
        // game is not over. Any earlier registration is removed before the new one is added.
        if (FTUEManager.Instance.isFTUEPlayed("dbhFtue") && !DbhDataManager.instance.DbhSpGame.IsFullHintRevealed() && !DbhDataManager.instance.DbhSpGame.GameOver)
        {
            IdleTimeManager.UnregisterEvent(ShowDbhStuckPrompt);
            IdleTimeManager.RegisterForCallback(ShowDbhStuckPrompt, RuntimeWrapper.DailyBingoHuntRuntimes.dbhHintPromptDuration);
        }
    }

    public void ShowDbhStuckPrompt()
    {
        ShowDbhBottomHudPrompt(DBhBottomHudPromptType.Stuck);
    }

    public void ShowDbhBottomHudPrompt(DBhBottomHudPromptType promptType)
    {
        if (_dbhPrompt != null && _dbhPromptInView) return;

        PSScreenBase currScreen = PSScreenManager.GetTopMostBaseScreen();
        // No prompt is shown while a popup sits on top of the screen stack.
        if (currScreen is PopupScreen) return;

        // Parented to the animation canvas rather than this HUD, then moved to the word-reveal
        // anchor.
        _dbhPrompt = Instantiate(_dbhPromptPrefabReference.GetAsset(),
                                 ScreenManager.GetAnimationCanvasTransform()).GetComponent<DbhBottomHudPrompt>();
        _dbhPrompt.transform.position = _dbhWordRevealTransform.position;
        _dbhPrompt.Init(promptType: promptType);
        // The prompt starts its animated dismissal right after creation, with a 0.1-second delay
        // before the fade.
        HideDbhPrompt(true);
    }

    public void HideDbhPrompt(bool withAnimation = false)
    {
        if (_dbhPrompt == null) return;
        CanvasGroup promptCanvasGroup = _dbhPrompt.GetComponent<CanvasGroup>();
        if (withAnimation)
        {
            // When the fade ends, the prompt is destroyed and the idle timer is re-armed, so the
            // stuck prompt can recur while the conditions in CheckAndShowDbhStuckContextualPrompt
            // still hold.
            promptCanvasGroup.DOFade(0, RuntimeWrapper.AutoPromptDismiss.autoPromptDismissDuration).SetDelay(0.1f).OnComplete(() =>
            {
                Destroy(_dbhPrompt.gameObject);
                _dbhPromptInView = false;
                CheckAndShowDbhStuckContextualPrompt();
            });
        }
        else
        {
            Destroy(_dbhPrompt.gameObject);
            _dbhPromptInView = false;
            CheckAndShowDbhStuckContextualPrompt();
        }
    }

    public void OptionsButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        if(Experiments.PopupUi == 0)
        {
            PSScreenManager.ShowPopup<DbhGameboardOptionsPopup>();
        }
        else
        {
            PSScreenManager.ShowPopup<DbhGameBoardOptionsPopupNew>();
        }
        Track.TrackCounter("game", DbhDataManager.instance.DbhSpGame.GameId, "more");
    }

    /// <summary>
    /// A true flag enables these buttons and false disables them.
    /// </summary>
    void PerformFtueStateActions(bool enable)
    {
        _shuffleButton.GetComponent<Button>().enabled = enable;
        _recallButton.GetComponent<Button>().enabled = enable;
        _optionsButton.enabled = enable;
    }

    /// <summary>
    /// Any screen touch destroys both prompts at once, without animation.
    /// </summary>
    void CheckAndDismissPrompt()
    {
        if(_dbhPrompt != null)
        {
            HideDbhPrompt();
        }
        if(_dbhChatPromptInView)
        {
            HideDbhChatPrompt();
        }
    }

    void OnDestroy()
    {
        _instance = null;
        // The prompt lives under the animation canvas, not under this object, so it is not
        // destroyed along with the HUD.
        if(_dbhPrompt != null) Destroy(_dbhPrompt.gameObject);
        IdleTimeManager.UnregisterEvent(ShowDbhStuckPrompt);
        DbhUITile.OnDbhTilePlacedOnRackSlot -= OnDbhUITilePlacedOnRackSlot;
        DbhUITile.OnDbhTilePlacedOnUISlot -= OnDbhUITilePlacedOnUISlot;
        DbhGameboardScreen.onSuccessfullScreenInitialized -= OnDbhGameboardShown;
        DailyBingoHuntFtueManager.OnDbhFtueState -= PerformFtueStateActions;
        DailyBingoHuntFtueManager.OnToggleDbhHintButtonState -= ToggleHintButtonStateForFtue;
        DbhDataManager.instance.DbhSpGame.OnRoundComplete -= OnDbhSpGameRoundComplete;
        IdleTimeManager.OnScreenTouched -= CheckAndDismissPrompt;
    }
}
