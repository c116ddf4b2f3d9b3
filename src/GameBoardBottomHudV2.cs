/*
 * Drives the bottom bar of the game board for one multiplayer game, choosing which buttons appear
 * from turn state, game-over state and whether a more-games popup sits on top. Awake subscribes
 * private handlers to static events, and other code reaches them through the Raise wrappers. Init
 * stores the current game in mpGame and rebuilds the UI from it, so every later handler depends on
 * an Init call having arrived first. When the more-games popup opens, the bar is lifted above it
 * with its own sorting canvas, and its more-games button then closes the popup. OnDestroy removes
 * every subscription made in Awake.
 */
using DG.Tweening;
using Newtonsoft.Json;
using Obsario;
using ZallaVan;
using WellaLor;
using WELREREN;
using StateMachine;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameBoardBottomHudV2: MonoBehaviour
{
    public static GameBoardBottomHudV2 Instance;

    /// <summary>
    /// Seconds before a swap prompt closes by itself; the short value is used only for prompt type
    /// 3.
    /// </summary>
    private const float SWAP_CONTEXTUAL_PROMPT_AUTO_HIDE_TIME = 5f;
    private const float SWAP_CONTEXTUAL_PROMPT_AUTO_HIDE_TIME_SHORT = 3f;
    
    //---GameObject References---
    [Space]
    [Header("GAMEOBJECT_REFERENCES")]
    [SerializeField] private GameObject shuffleButton = null;
    [SerializeField] private GameObject recallButton = null;
    [SerializeField] private Button _nudgeButton = null;
    [SerializeField] private Button moreGamesButton = null;
    [SerializeField] private CanvasGroup _bottomHudCanvasGroup = null;
    [SerializeField] private WELRERENText _moreGamesButtonText = null;
    [SerializeField] private GameObject _homeButton = null;
    [SerializeField] private GameObject _moreGamesButtonPrompt = null;
    [SerializeField] private GameObject _inProgressGameSection = null;
    /// <summary>
    /// Two labels that the more-games button switches between: the first opens the popup, the
    /// second closes it.
    /// </summary>
    private const string YOUR_MOVES = "More Games";
    private const string BACK_TO_GAME = "Back To Game";
    [SerializeField] private GameObject _gameOverSection = null;
    [SerializeField] private ChatButton _chatButton = null;
    [SerializeField] private CanvasGroup _chatButtonCanvasGroup = null;
    [SerializeField] private WELRERENImage moreGamesButtonPromptOwl = null;
    [SerializeField] private WELRERENImage _nudgeButtonIcon = null;

    //---Asset Bundle References---
    [Space]
    [Header("ASSET BUNDLE REFERENCES")]
    [SerializeField] private AssetBundleReference<GameObject> contextualPromptPrefab = null;
    private GameboardBottomHUDContextualPrompt _contextualPrompt = null;
    [SerializeField] private AssetBundleReference<GameObject> swapButtonPrefab = null;
    [SerializeField] private AssetBundleReference<GameObject> swapButtonNewPrefab = null;
    [SerializeField] private AssetBundleReference<Sprite> owlImageReference = null;
    GameObject swapButton = null;
    GameObject swapButtonNew = null;
    
    MultiPlayerGame mpGame = null;

    /// <summary>
    /// Public events that any code can subscribe to; the private Actions below can be raised from
    /// outside only through the static Raise methods.
    /// </summary>
    public static OnTilePlaced onTilePlaced;
    public delegate void OnTilePlaced(params object[] args);

    private static Action<bool> OnToggleGameboardBottomHud;
    public static OnReInitGameboardBottomHud onReInitGameboardBottomHud;
    public delegate void OnReInitGameboardBottomHud(params object[] args);
    private static Action OnTheirMovePanelClicked;
    private static Action<bool> SetGameBoardBottomHudHighlight;
    public static Action<int> RegisterForMoreGamesPulseAnimation;

    /// <summary>
    /// Looping pulse on the more-games button; it is kept so that a new pulse or a stop can kill
    /// the running one.
    /// </summary>
    private Sequence _pulseAnimationSequence = null;

    public static void RaiseOnTilePlaced(params object[] args)
    {
        onTilePlaced?.Invoke(args);
    }

    public static void RaiseOnToggleGameboardBottomHud(bool showBottomHud)
    {
        OnToggleGameboardBottomHud?.Invoke(showBottomHud);
    }

    public static void RaiseOnReInitGameboardBottomHud(params object[] args)
    {
        onReInitGameboardBottomHud?.Invoke(args);
    }

    public static void RaiseOnTheirMovePanelClicked()
    {
        OnTheirMovePanelClicked?.Invoke();
    }

    public static void RaiseSetGameBoardBottomHudHighlight(bool highlight)
    {
        SetGameBoardBottomHudHighlight?.Invoke(highlight);
    }

    public static void RaiseRegisterForMoreGamesPulseAnimation(int highlight)
    {
        RegisterForMoreGamesPulseAnimation?.Invoke(highlight);
    }

    /// <summary>
    /// Each subscription added here has a matching removal in OnDestroy. Without it, the static
    /// events would keep calling into this component after it is destroyed.
    /// </summary>
    void Awake()
    {
        Instance = this;
        BaseGameboardScreen.onSuccessfullScreenInitialized += Init;
        onTilePlaced += CheckForShuffleRecallStatus;
        OnToggleGameboardBottomHud += ToggleBottomHUD;
        onReInitGameboardBottomHud += Init;
        GameEvents.onMovePlayed += Init;
        OnTheirMovePanelClicked += TheirMovePanelClicked;
        SetGameBoardBottomHudHighlight += SetBottomHudHighlight;
        RegisterForMoreGamesPulseAnimation += StartPulseAnimationOnMoreGamesButton;
    }

    /// <summary>
    /// The delay is in seconds. The popup check runs now and again when the delayed call fires,
    /// because the popup may close in between.
    /// </summary>
    private void StartPulseAnimationOnMoreGamesButton(int time)
    {
        if (!IsMoreGamesPopupTopMost()) return;
        Invoke(nameof(ShowMoreGamesButtonPulsatingAnimation), time);
    }

    /// <summary>
    /// Expected args are (game, showOpponentUI) or just (game). With (game, true), the opponent
    /// layout is requested. With (game) alone, toInit becomes false, so InitUI treats any round
    /// after round 0 as the opponent's. With no game in args, mpGame keeps the game from an earlier
    /// call, so some earlier call must have supplied one.
    /// </summary>
    void Init(params object[] args)
    {
        bool showOpponentUI = false;
        bool toInit = true;
        if (args.Length > 0 && args[0] is MultiPlayerGame)
        {
            mpGame = (MultiPlayerGame)args[0];
            if (args.Length > 1)
            {
                showOpponentUI = (bool)args[1];
            }
            else
            {
                toInit = false;
            }
        }
        InitUI(showOpponentUI, toInit);
        CheckAndShowChatButton();
    }
    /// <summary>
    /// The chat button stays visible but is dimmed to 30% opacity when chat is locked for this
    /// opponent or the game is against a solo bot. It is initialised with the game either way.
    /// </summary>
    private void CheckAndShowChatButton()
    {
        if (!ChatManager.instance.IsChatUnlockedForUser(mpGame.GetOpponentRefId(), mpGame)
            || mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            _chatButtonCanvasGroup.alpha = 0.3f;
        }
        else
        {
            _chatButtonCanvasGroup.alpha = 1f;
        }
        _chatButton.Init(mpGame);
    }

    /// <summary>
    /// Set when the their-move panel is tapped and cleared on each InitUI;
    /// RemoveHighlightFromBottomHud reads it to decide between the nudge and home buttons.
    /// </summary>
    private bool _theirMovePanelClicked = false;

    /// <summary>
    /// args is a TileRackSlot array only when a caller passes such an array as the whole argument
    /// list; any other argument shape does nothing. A single non-empty slot is enough to show
    /// recall in place of shuffle.
    /// </summary>
    void CheckForShuffleRecallStatus(params object[] args)
    {
        if (args is TileRackSlot[])
        {
            TileRackSlot[] tileRackSlot = args as TileRackSlot[];
            bool isRecallEnabled = false;
            for (int i = 0; i < tileRackSlot.Length; i++)
            {
                if (!tileRackSlot[i].IsEmpty)
                {
                    isRecallEnabled = true;
                    break;
                }
            }

            ToggleShuffleButton(!isRecallEnabled);
            ToggleRecallButton(isRecallEnabled);
        }
    }

    void ToggleShuffleButton(bool showButton)
    {
        shuffleButton.SetActive(showButton);
    }

    void ToggleRecallButton(bool showButton)
    {
        recallButton.SetActive(showButton);
    }

    /// <summary>
    /// Recall starts hidden and only comes back through a tile-placed event. The opponent layout is
    /// forced when the player is waiting or the bot is moving, or when the round is past 0 and Init
    /// got no flag. That layout shows the more-games and home buttons and hides swap and shuffle.
    /// </summary>
    void InitUI(bool isOpponent, bool toInit)
    {
        ToggleRecallButton(false);
        // Example: RoundNo 3 with toInit false gives the opponent layout even if showOpponentUI
        // was false.
        if ((mpGame.RoundNo != 0 && (!toInit)) || (mpGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.WaitForTurnState ||
            mpGame.CurrentPlayer.GameStatus == StateMachineManager.GameStates.BotTurnState))
        {
           isOpponent = true;
        }

        moreGamesButtonPromptOwl.sprite = owlImageReference.GetAsset();
        CheckAndShowSwapButton(!isOpponent);
        CheckAndShowMoreGamesButton(isOpponent);
        ToggleShuffleAndHomeButton(isOpponent);
        ToggleNudgeButton(false);

        _theirMovePanelClicked = false;
    }

    void ToggleShuffleAndHomeButton(bool waitingForOpponentTurn)
    {
        ToggleShuffleButton(!waitingForOpponentTurn);
        ToggleHomeButton(waitingForOpponentTurn);
    }

    /// <summary>
    /// Whatever the caller asks for, the home button is hidden while it is the local player's turn.
    /// </summary>
    void ToggleHomeButton(bool showButton)
    {
        if (mpGame.IsMyTurn())
        {
            showButton = false;
        }
        _homeButton.SetActive(showButton);        
    }

    /// <summary>
    /// Both swap variants are created once under the in-progress section and reused; only one is
    /// active at a time. Swap is never shown once the game is over.
    /// </summary>
    void CheckAndShowSwapButton(bool showSwapButton)
    {
        if (mpGame.GameOver)
        {
            showSwapButton = false;
        }

        if (swapButton == null)
        {
            swapButton = Instantiate(swapButtonPrefab.GetAsset(), _inProgressGameSection.transform);
        }

        if (swapButtonNew == null)
        {
            swapButtonNew = Instantiate(swapButtonNewPrefab.GetAsset(), _inProgressGameSection.transform);
        }

        // The new swap button is used only when the experiment is on and the game is not against a
        // solo bot.
        if (IsW2ESwapEnabled() && !(mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT))
        {
            swapButton.SetActive(false);

            swapButtonNew.SetActive(showSwapButton);
            Button btn2 = swapButtonNew.GetComponent<Button>();
            // Listeners are cleared before adding so that repeated Init calls leave exactly one
            // click handler.
            btn2.onClick.RemoveAllListeners();
            btn2.onClick.AddListener(SwapButtonClicked);
        }
        else
        {
            swapButton.SetActive(showSwapButton);
            swapButtonNew.SetActive(false);

            Button btn = swapButton.GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(SwapButtonClicked);
        }
        // Both swap classes get the shown and state events whichever button is active.
        SwapButton.RaiseOnSwapButtonShown(mpGame);
        SwapButton.RaiseOnToggleSwapButtonState(showSwapButton);

        SwapButtonNew.RaiseOnSwapButtonShown(mpGame);
        SwapButtonNew.RaiseOnToggleSwapButtonState(showSwapButton);        
    }

    // WOW2-ESwap
    private bool IsW2ESwapEnabled()
    {
        if (Experiments.W2ESwap == 0)
        {
            return false;
        }
        else
        {
            bool isW2ESwapEnabled = false;
            int userDays = Game.GameInstance.CalculateDaysSinceInstall();

            int w2ESwapCohort = RuntimeWrapper.W2ESwapCohort.cohortVariant1;
            if (Experiments.W2ESwap == 2)
            {
                w2ESwapCohort = RuntimeWrapper.W2ESwapCohort.cohortVariant2;
            }

            if (userDays >= w2ESwapCohort)
            {
                isW2ESwapEnabled = true;
            }

            return isW2ESwapEnabled;
        }

    }

    /// <summary>
    /// A solo-bot game or the local player's turn always hides the button, while a finished game
    /// always shows it; otherwise the caller's value stands. ToggleBottomHUD(false) still leaves
    /// the bar visible if a more-games popup is on top.
    /// </summary>
    void CheckAndShowMoreGamesButton(bool show)
    {
        if (mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT || mpGame.IsMyTurn())
        {
            show = false;
        }
        else if (mpGame.GameOver)
        {
            show = true;
        }

        moreGamesButton.gameObject.SetActive(show);
        ToggleBottomHUD(false);
        CheckAndSetMoreGamesButtonText();
    }

    private void CheckAndSetMoreGamesButtonText()
    {
        // While the popup is on top, the button keeps its close-popup label and handler set by
        // UpdateMoreGamesButton.
        if (IsMoreGamesPopupTopMost()) return;

        _moreGamesButtonText.text = YOUR_MOVES;
        moreGamesButton.onClick.RemoveAllListeners();
        moreGamesButton.onClick.AddListener(MoreGamesButtonClicked);
    }

    /// <summary>
    /// Each board action is ignored while an action sequence is playing, so taps cannot interleave
    /// with animations.
    /// </summary>
    public void SwapButtonClicked()
    {
        if (ActionSequenceManager.Instance.IsAnySequenceInPlay()) return;
        
        BaseGameboardScreen.RaiseOnSwapClicked(false);
    }

    public void ShuffleButtonClicked()
    {
        if (ActionSequenceManager.Instance.IsAnySequenceInPlay()) return;

        BaseGameboardScreen.RaiseOnShuffleClicked();
    }
    public void RecallButtonClicked()
    {
        if (ActionSequenceManager.Instance.IsAnySequenceInPlay()) return;

        BaseGameboardScreen.RaiseOnRecallClicked();
    }

    public bool isMoreGamesPopupShown = false; // this is to handle issues of popping up twice

    public void MoreGamesButtonClicked()
    {
        if (ActionSequenceManager.Instance.IsAnySequenceInPlay()) return;

        Track.TrackCounter("game", mpGame.GetGameIdForTracking(), "next_game", "", "", "",
            mpGame.GetOpponentRefIdForTracking(), "", "");

        // The experiment value picks which of the two popup classes opens; CloseMoreGamesPopup
        // uses the same test to find it again.
        if (Experiments.PopupUi >= 1)
        {
            PSScreenManager.ShowPopup<MoreGamesPopupNew>( false);
        }
        else
        {
            PSScreenManager.ShowPopup<GameboardMoreGamesPopup>(false);
        }

        BaseGameboardScreen.ToggleActivityTracker(false);
    }

    /// <summary>
    /// A finished game that already shows its game-over section is left as it is. A request to hide
    /// turns into a show when a more-games popup is on top, so the bar stays reachable over the
    /// popup.
    /// </summary>
    void ToggleBottomHUD(bool showBottomHUD)
    {
        if (mpGame.GameOver && _gameOverSection.activeSelf) return;

        if (!showBottomHUD)
        {
            showBottomHUD = IsMoreGamesPopupTopMost();
        }

        if (showBottomHUD)
        {
            ToggleMoreGamesButtonPrompt(true);
        }

        _bottomHudCanvasGroup.alpha = showBottomHUD ? 1 : 0;
        _bottomHudCanvasGroup.interactable = showBottomHUD;
        _bottomHudCanvasGroup.blocksRaycasts = showBottomHUD;

        // The game-over section replaces the in-progress one only when the bar is shown, the game
        // is over, and the player's result-screen count is above zero. Every other case restores
        // the in-progress section.
        if (showBottomHUD && mpGame.GameOver && mpGame.CurrentPlayer.PlayerResultScreenView > 0)
        {
            _bottomHudCanvasGroup.alpha = 1f;
            _bottomHudCanvasGroup.interactable = true;
            _bottomHudCanvasGroup.blocksRaycasts = true;
            _inProgressGameSection.SetActive(false);
            _gameOverSection.SetActive(true);
        }
        else
        {
            if (showBottomHUD)
            {
                _bottomHudCanvasGroup.alpha = 1f;
                _bottomHudCanvasGroup.interactable = true;
                _bottomHudCanvasGroup.blocksRaycasts = true;
            }
            else
            {
                _bottomHudCanvasGroup.alpha = 0f;
                _bottomHudCanvasGroup.interactable = false;
                _bottomHudCanvasGroup.blocksRaycasts = false;
            }
            _inProgressGameSection.SetActive(true);
            _gameOverSection.SetActive(false);
        }
    }

    /// <summary>
    /// Types 0 to 2 carry a message and a tracking variation. Type 3 has no variation and closes
    /// sooner. Any other value shows an empty message.
    /// </summary>
    public void ShowSwapContextualPrompt(int typeShown)
    {
        string msgToShow = "";
        string trackingVariation = "";

        switch (typeShown)
        {
            case 0:
                msgToShow = "Uh! Difficult to make a word here. Try swapping the tiles";
                trackingVariation = "type_1";
                break;
            case 1:
                msgToShow = "Need better letters? Swap the ones you wish to change";
                trackingVariation = "type_2";
                break;
            case 2:
                msgToShow = "Can't think of a word? SWAP for new letters";
                trackingVariation = "type_3";
                break;
            case 3:
                msgToShow = "No letters are selected for swapping!";
                break;
        }

        // The prompt is created on demand and dropped on hide, so each show after a hide builds a
        // new instance.
        if (_contextualPrompt == null)
        {
            GameObject contextualPrompt = Instantiate(contextualPromptPrefab.GetAsset(), transform);
            _contextualPrompt = contextualPrompt.GetComponent<GameboardBottomHUDContextualPrompt>();
        }

        _contextualPrompt.ShowPrompt(msgToShow);
        Track.TrackCounter("dialog", mpGame.GetGameIdForTracking(), mpGame.CurrentPlayer.Rack, "pu_suggest", "view",
            trackingVariation, "", "", "");
        // The method is invoked by name, so renaming HideSwapContextualPrompt would silently stop
        // the auto-hide.
        Invoke("HideSwapContextualPrompt", (typeShown == 3 ? SWAP_CONTEXTUAL_PROMPT_AUTO_HIDE_TIME_SHORT : SWAP_CONTEXTUAL_PROMPT_AUTO_HIDE_TIME));
    }

    /// <summary>
    /// Cancels every pending auto-hide, then closes and forgets the prompt. With no prompt open it
    /// only cancels, so OnDisable can call it unconditionally; auto_close is tracked only when a
    /// prompt existed.
    /// </summary>
    public void HideSwapContextualPrompt()
    {
        if (IsInvoking("HideSwapContextualPrompt"))
        {
            CancelInvoke("HideSwapContextualPrompt");
        }

        if (_contextualPrompt != null)
        {
            _contextualPrompt.HidePrompt();
            _contextualPrompt = null;
            Track.TrackCounter("dialog", mpGame.GetGameIdForTracking(), mpGame.CurrentPlayer.Rack, "pu_suggest", "auto_close", "", "", "", "");
        }
    }

    public void HomeButtonClicked()
    {
        Track.TrackCounter("game", mpGame.GetGameIdForTracking(), "home", mpGame.RoundNo.ToString(),
                        "", "", mpGame.GetOpponentRefIdForTracking(), "", "");

        if (IsMoreGamesPopupTopMost())
        {
            Track.TrackCounter("dialog", mpGame.GetGameIdForTracking(), "", "next_game", "home", "", "", "", "");
        }
        UIController.instance.ShowHomeScreen();
    }

    /// <summary>
    /// Shows the nudge button and remembers the tap. The icon is dimmed to 30% if this game's
    /// opponent was already nudged and set to 80% otherwise.
    /// </summary>
    void TheirMovePanelClicked()
    {
        ToggleNudgeButton(true);
        _theirMovePanelClicked = true;

        if (mpGame.IsPlayerNudged)
        {
            _nudgeButtonIcon.themedColor.alphaPercent = 30;
            _nudgeButtonIcon.OnThemedSetup();
        }
        else
        {
            _nudgeButtonIcon.themedColor.alphaPercent = 80;
            _nudgeButtonIcon.OnThemedSetup();
        }
    }

    /// <summary>
    /// The nudge button is always hidden while a more-games popup is on top, and showing it hides
    /// the home button.
    /// </summary>
    void ToggleNudgeButton(bool showButton)
    {

        if (IsMoreGamesPopupTopMost())
        {
            showButton = false;
        }

        _nudgeButton.gameObject.SetActive(showButton);

        if (showButton)
        {
            ToggleHomeButton(false);
        }
    }

    /// <summary>
    /// The first tap sends the nudge notification, dims the icon and marks the game as nudged.
    /// Later taps only show an in-game notice with the opponent's first name. Tracking and the
    /// their-move panel event run in both cases.
    /// </summary>
    public void NudgeButtonClicked()
    {
        ProfileData opponent = ProfileManager.profileManager.GetProfile(mpGame.GetOpponentRefId(), false);


        if (!mpGame.IsPlayerNudged)
        {
            _nudgeButtonIcon.themedColor.alphaPercent = 30;
            _nudgeButtonIcon.OnThemedSetup();

            Game.GameInstance.SendNudgeNotif(mpGame.GameId, opponent.RefId);

            mpGame.IsPlayerNudged = true;
        }
        else
        {
            StringBuilder sb = new StringBuilder("%NAME% was recently nudged, please try after some time");
            sb.Replace("%NAME%", Util.GetFirstName(opponent.Name));
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Nudge, sb.ToString(), null, opponent, false);
        }

        Track.TrackCounter("game", mpGame.GetGameIdForTracking(), "nudge", mpGame.RoundNo.ToString(),
                            "", "", mpGame.GetOpponentRefIdForTracking(), "", "");

        TheirMovePanelV2.RaiseOnNudgeButtonClicked(mpGame.GameId);
    }

    /// <summary>
    /// The prompt is hidden on the local player's turn. Otherwise a show request also reveals the
    /// more-games button unless the game is over. isMoreGamesPopupShown suppresses only the prompt,
    /// not the button.
    /// </summary>
    void ToggleMoreGamesButtonPrompt(bool showPrompt)
    {
        if (_moreGamesButtonPrompt == null)
            return;

        if (mpGame.IsMyTurn())
        {
            _moreGamesButtonPrompt.SetActive(false);
        }
        else
        {
            if (showPrompt && !mpGame.GameOver)
            {
                moreGamesButton.gameObject.SetActive(true);
            }

            if (isMoreGamesPopupShown)
            {
                showPrompt = false;
            }

            _moreGamesButtonPrompt.SetActive(showPrompt);
        }
    }

    /// <summary>
    /// True when the top screen is either more-games popup variant; most visibility rules in this
    /// class defer to it.
    /// </summary>
    private bool IsMoreGamesPopupTopMost()
    {
        return PSScreenManager.GetTopMostBaseScreen() switch
        {
            GameboardMoreGamesPopup _ => true,
            MoreGamesPopupNew _ => true,
            _ => false,
        };
    }

    void SetBottomHudHighlight(bool highlight)
    {
        if (highlight)
        {
            HighlightBottomHud();
        }
        else
        {
            RemoveHighlightFromBottomHud();
        }
    }

    /// <summary>
    /// The added Canvas with overrideSorting and order 1 draws this bar above the popup, and the
    /// GraphicRaycaster lets it receive clicks there. RemoveHighlightFromBottomHud destroys both.
    /// </summary>
    void HighlightBottomHud()
    {
        gameObject.AddComponent<Canvas>();
        gameObject.AddComponent<GraphicRaycaster>();
        gameObject.SetActive(true); // making this true for happening sequential highlights

        //Increased priority for Raycast for outside click detection in more games popup
        Canvas canvas = gameObject.GetComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = 1;

        // The nudge button is hidden before home is requested, because showing nudge would hide
        // home again; home still stays hidden on the local player's turn.
        ToggleBottomHUD(true);
        UpdateMoreGamesButton(true);
        ToggleNudgeButton(false);
        ToggleHomeButton(true);

    }

    /// <summary>
    /// Swaps both the label and the single click handler, so the same button either opens the popup
    /// or closes it.
    /// </summary>
    private void UpdateMoreGamesButton(bool isMoreGamesPopupVisible)
    {
        if (isMoreGamesPopupVisible)
        {
            _moreGamesButtonText.text = BACK_TO_GAME;
            moreGamesButton.onClick.RemoveAllListeners();
            moreGamesButton.onClick.AddListener(CloseMoreGamesPopup);
        }
        else
        {
            _moreGamesButtonText.text = YOUR_MOVES;
            moreGamesButton.onClick.RemoveAllListeners();
            moreGamesButton.onClick.AddListener(MoreGamesButtonClicked);
        }
    }

    /// <summary>
    /// The screen is looked up with the type the experiment selects. If another screen is on top,
    /// nothing is hidden, but the close is still tracked.
    /// </summary>
    private void CloseMoreGamesPopup()
    {
        BaseScreen baseScreen = null;

        if(Experiments.PopupUi >= 1)
        {
             baseScreen = PSScreenManager.GetTopMostBaseScreen() as MoreGamesPopupNew;
        }
        else
        {
             baseScreen = PSScreenManager.GetTopMostBaseScreen() as GameboardMoreGamesPopup;
        }
        
        if (baseScreen != null)
        {
            baseScreen.CheckHide();
        }
        Track.TrackCounter("dialog", "", "", "next_game", "close", "", "", "", "");
    }

    /// <summary>
    /// Without the Canvas added by HighlightBottomHud, there is nothing to undo and the method
    /// returns at once. Otherwise the UI goes back to the state before the highlight: nudge if the
    /// their-move panel was tapped, else home.
    /// </summary>
    void RemoveHighlightFromBottomHud()
    {
        if (gameObject.GetComponent<Canvas>() == null)
        {
            return;
        }

        Destroy(gameObject.GetComponent<GraphicRaycaster>());
        Destroy(gameObject.GetComponent<Canvas>());

        UpdateMoreGamesButton(false);
        ToggleNudgeButton(_theirMovePanelClicked);
        ToggleHomeButton(!_theirMovePanelClicked);
        _chatButton.gameObject.SetActive(true);

        // The more-games prompt comes back when the local player's last move is from a later round
        // than the opponent's.
        if (mpGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo > mpGame.OpponentPlayer.LastPlayedMove.PlayerRoundNo)
        {
            _moreGamesButtonPrompt.SetActive(true);
        }
    }

    /// <summary>
    /// Reopens the game-over popup for this game with reward claiming turned off.
    /// </summary>
    public void BackToResultsButtonClicked()
    {
        Track.TrackCounter("dialog", mpGame.GetGameIdForTracking(), "", "game_review", "back_outro", "", "", "", "");
        SoundController.instance.PlayTapSound();
        bool showclaimReward = false;
        PSScreenManager.ShowPopup<GameOverScreenV2>(mpGame, showclaimReward);
    }

    private void ShowMoreGamesButtonPulsatingAnimation()
    {
        if (!IsMoreGamesPopupTopMost())
            return;

        // Killing the old sequence fires its OnKill, which restores the scale before the new base
        // scale is read.
        _pulseAnimationSequence?.Kill();

        // The scale is captured after the old pulse is killed, and OnKill restores exactly this value.
        Vector3 moreGamesButtonOriginalScale = moreGamesButton.transform.localScale;

        _pulseAnimationSequence = DOTween.Sequence();
        // One loop takes 0.8 s. From a base scale of 1, it grows to 1.08 by 0.2 s and to 1.1 by
        // 0.4 s, then eases back to 1 by 0.8 s. Loops set to -1 repeat until the sequence is
        // killed.
        _pulseAnimationSequence.Insert(0f, moreGamesButton.transform.DOScale(moreGamesButtonOriginalScale * 1.08f, 0.2f));
        _pulseAnimationSequence.Insert(0.2f, moreGamesButton.transform.DOScale(moreGamesButtonOriginalScale * 1.1f, 0.2f));
        _pulseAnimationSequence.Insert(0.4f, moreGamesButton.transform.DOScale(moreGamesButtonOriginalScale, 0.4f));
        _pulseAnimationSequence.SetLoops(-1);
        _pulseAnimationSequence.OnKill(() => moreGamesButton.transform.localScale = moreGamesButtonOriginalScale);
    }

    /// <summary>
    /// Stops both a delayed start that has not fired yet and a pulse that is already running.
    /// </summary>
    public void StopPulseAnimationOnMoreGamesButton()
    {
        if (IsInvoking(nameof(ShowMoreGamesButtonPulsatingAnimation)))
        {
            CancelInvoke(nameof(ShowMoreGamesButtonPulsatingAnimation));
        }

        _pulseAnimationSequence?.Kill();
    }

    /// <summary>
    /// The scale is reset before the pulse is stopped. If a pulse is running, its OnKill then
    /// writes back the scale captured when that pulse started.
    /// </summary>
    private void OnDisable()
    {
        HideSwapContextualPrompt();
        moreGamesButton.transform.localScale = Constants.VECTOR3_ONE;
        ToggleMoreGamesButtonPrompt(false);
        StopPulseAnimationOnMoreGamesButton();
    }

    void OnDestroy()
    {
        onTilePlaced -= CheckForShuffleRecallStatus;
        BaseGameboardScreen.onSuccessfullScreenInitialized -= Init;
        OnToggleGameboardBottomHud -= ToggleBottomHUD;
        GameEvents.onMovePlayed -= Init;
        onReInitGameboardBottomHud -= Init;
        OnTheirMovePanelClicked -= TheirMovePanelClicked;
        SetGameBoardBottomHudHighlight -= SetBottomHudHighlight;
        RegisterForMoreGamesPulseAnimation -= StartPulseAnimationOnMoreGamesButton;
    }

    /// <summary>
    /// RemoveHighlightFromBottomHud turns the chat button back on, and the home button returns
    /// through ToggleHomeButton.
    /// </summary>
    public void HideChatAndHomeButton()
    {
        _homeButton.SetActive(false);
        _chatButton.gameObject.SetActive(false);
    }
}
