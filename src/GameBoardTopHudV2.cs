/*
 * Runs the top bar of a game board: a profile header for the user and one for the opponent, each
 * with a picture and a score, plus the quest center, chat, options and back buttons. Awake
 * subscribes this instance's handlers to static events and to the board screen's initialized
 * event. Init then takes the game from that event, loads both profiles, fills the headers and
 * decides which buttons show. After that, other code drives the bar through the static Raise
 * methods: score count-ups, which header is dimmed, sorting canvases that lift a header, and a
 * fly-in of spawned profile pictures. Most handlers read _mpGame, so they rely on Init having run
 * first.
 */
using WELREREN;
using System;
using System.Collections;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Experimental.GlobalIllumination;
using UnityEngine.UI;
using UnityEngine.U2D;
using Firebase.Auth;
using static StateMachine.StateMachineManager;

public class GameBoardTopHudV2 : MonoBehaviour
{
    /// <summary>
    /// The bar that woke last, the board in play's. Every bar subscribes to every event, so two
    /// live bars both react to each raise.
    /// </summary>
    public static GameBoardTopHudV2 Instance { get; private set; }

    /// <summary>
    /// Alpha of the opponent panel around the picture fly-in: full while the pictures travel, half
    /// once they land at 0.4 s.
    /// </summary>
    private const float ACTIVE_PLAYER_PIC_ALPHA = 1;
    private const float INACTIVE_PLAYER_PIC_ALPHA = 0.5f;

    [Space]
    [Header("USER_PANEL_REFERENCES")]
    [SerializeField] private ProfileHeaderGameboard userHeader;
    /// <summary>
    /// The user's picture slot. Spawned pictures fly to its position, pivot and scale, and are
    /// reparented under it when the tween is killed.
    /// </summary>
    [SerializeField] private RectTransform userProfileImageRT;

    /// <summary>
    /// Null when the header's score text is unassigned.
    /// </summary>
    public Transform UserScoreTransform
    {
        get { return userHeader.scoreText != null ? userHeader.scoreText.transform : null; }
    }
    public RectTransform UserProfileImageRT
    {
        get { return userProfileImageRT; }
    }

    [Space]
    [Header("OPPONENT_PANEL_REFERENCES")]
    [SerializeField] private ProfileHeaderGameboard opponentHeader;
    [SerializeField] private RectTransform oppProfileImageRT;

    public Transform OpponentScoreTransform
    {
        get { return opponentHeader.scoreText != null ? opponentHeader.scoreText.transform : null; }
    }
    public RectTransform OppProfileImageRT
    {
        get { return oppProfileImageRT; }
    }

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private GameboardTopHUDQuestCenterButton qcButton;
    [SerializeField] private ChatButton _chatButton;
    [SerializeField] private Button optionsButton;
    [SerializeField] private CanvasGroup _userProfilePanelCanvasGroup;
    [SerializeField] private CanvasGroup _opponentProfilePanelCanvasGroup;
    [SerializeField] private GameObject _backButtonObj;
    [SerializeField] private WELRERENImage _backButtonImage;
    [SerializeField] RectTransform thinkingUiRT;
    public RectTransform ThinkingUiRT { get { return thinkingUiRT; } }

    /// <summary>
    /// Set only in Init from the screen-initialized event. Handlers that read it before then throw
    /// a NullReferenceException.
    /// </summary>
    private MultiPlayerGame _mpGame;
    private ProfileData _userProfileData;
    private ProfileData _oppProfileData;

    private Color32 _activeProfileColor;
    private Color32 _inactiveProfileColor;

    private bool _thinkingAnimationPlayed = false;

    #region EVENTS
    /// <summary>
    /// The argument is true to target the opponent's header and false for the user's.
    /// </summary>
    public static event Action<bool> OnHighlightProfileHeader;

    public static void RaiseOnHighlightProfileHeader(bool opponent)
    {
        if (OnHighlightProfileHeader != null)
            OnHighlightProfileHeader(opponent);
    }

    public static event Action<bool> OnRemoveHighlightFromProfileHeader;

    public static void RaiseOnRemoveHighlightFromProfileHeader(bool opponent)
    {
        if (OnRemoveHighlightFromProfileHeader != null)
            OnRemoveHighlightFromProfileHeader(opponent);
    }

    /// <summary>
    /// Args are read as [bool playLocalPlayerAnim, int scoreIncrement]. With fewer than two
    /// entries, the opponent branch plays with an increment of zero.
    /// </summary>
    public static event Action<object[]> OnUpdateScoreWithAnimation;

    public static void RaiseOnUpdateScoreWithAnimation(params object[] args)
    {
        if (OnUpdateScoreWithAnimation != null)
            OnUpdateScoreWithAnimation(args);
    }

    /// <summary>
    /// Args are [user picture RectTransform, opponent picture RectTransform]. The animation is
    /// skipped unless both are present and non-null.
    /// </summary>
    public static event Action<object[]> OnPlayProfilePicsAnimation;

    public static void RaiseOnPlayProfilePicAnimation(params object[] args)
    {
        if (OnPlayProfilePicsAnimation != null)
            OnPlayProfilePicsAnimation(args);
    }

    /// <summary>
    /// This is a public delegate field, not an event, so any code can also assign or invoke it
    /// directly.
    /// </summary>
    public static Action<bool> OnUpdateHeaderColors;

    public static void RaiseOnUpdateHeaderColors(bool isOpponent)
    {
        if (OnUpdateHeaderColors != null)
            OnUpdateHeaderColors(isOpponent);
    }

    /// <summary>
    /// The bar only plays the tap sound and raises this; what leaving the board does is up to the
    /// subscribers.
    /// </summary>
    public static Action OnBackButtonClicked;

    private static void RaiseOnBackButtonClicked()
    {
        if (OnBackButtonClicked != null)
            OnBackButtonClicked();
    }
    #endregion

    private void Awake()
    {
        // A board opened from another (game over's random match) wakes before the earlier one is
        // destroyed at the frame's end.
        Instance = this;

        // Init runs when the board screen reports it finished initializing. Without this
        // subscription, _mpGame stays null.
        BaseGameboardScreen.onSuccessfullScreenInitialized += Init;

        OnUpdateScoreWithAnimation += UpdateScoreWithAnimation;
        OnUpdateHeaderColors += SetupHeaderColors;

        OnHighlightProfileHeader += HighlightProfileHeader;
        OnRemoveHighlightFromProfileHeader += RemoveHighlightFromHeader;

        OnPlayProfilePicsAnimation += PlayProfilePicsAnimation;
    }

    /// <summary>
    /// A payload whose first argument is not a MultiPlayerGame leaves the bar untouched.
    /// </summary>
    private void Init(params object[] args)
    {
        if (args.Length > 0 && args[0] is MultiPlayerGame)
        {
            _mpGame = (MultiPlayerGame)args[0];
            _userProfileData = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId, true);
            // The opponent profile may come back null; InitOpponentHeader then builds the picture
            // from the game's name and ids instead.
            _oppProfileData = ProfileManager.profileManager.GetProfile(_mpGame.GetOpponentRefId(), true);
            InitUI();

            // The quest center button initializes in four cases: the daily quest feedback
            // experiment is 0, a daily reset flow can show, the progress flow can't show, or this
            // is the first board shown this session with no reset pending.
            if (Experiments.DQFeedback == 0 || SytezoQuestsManager.CanShowDailyQuestResetFlow() || !QuestCenterController.CanShowDailyQuestProgressFlow()
                || (!SytezoQuestsManager.CanShowDailyQuestResetFlow() && LastScreenShownTimes.Instance.GetTotalShownCountForScreenInSession<BaseGameboardScreen>() == 1))
            {
                qcButton.Init();
            }

            CheckAndShowChatButton();
            CheckAndShowOptionsButton();
            CheckAndShowBackButton();
            CheckAndSetBackButtonColor();

            // OnSequenceComplete removes this subscription itself once a start or continue
            // sequence finishes.
            GameEvents.OnSequenceComplete += OnSequenceComplete;
        }
    }

    public void CheckAndShowOptionsButton()
    {
        // Options are hidden only in the FTUE game on grid Gb1 under the single-option onboarding
        // variant.
        if (Experiments.OnboardingOptsV3 == OnboardingOptsVariants.ONBOARD3_FOCUS_SINGLE_OPTION &&
            _mpGame.IsFTUEGame && _mpGame.GridType == MultiPlayerGame.GameboardGridType.Gb1)
            optionsButton.gameObject.SetActive(false);
        else
            optionsButton.gameObject.SetActive(true);
    }

    public void OptionsButtonClicked()
    {
        // Taps are ignored while any action sequence plays, so the popup can't open in the middle
        // of an animation.
        if (ActionSequenceManager.Instance.IsAnySequenceInPlay()) return;

        SoundController.instance.PlayTapSound();
        Track.TrackCounter("game", _mpGame.GetGameIdForTracking(), "more", "", "", "", _mpGame.GetOpponentRefIdForTracking(), "", "");
        PSScreenManager.ShowPopup<GameBoardOptionsPopupNew>(StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame);

        BaseGameboardScreen.ToggleActivityTracker(true);
    }
    
    public void CheckAndSetBackButtonColor()
    {
        // The back button is set to 30% alpha once the game is over and 80% while it runs;
        // OnThemedSetup is called after the change.
        if(_mpGame.GameOver)
        {
            _backButtonImage.themedColor.alphaPercent = 30;
        }
        else
        {
            _backButtonImage.themedColor.alphaPercent = 80;
        }

        _backButtonImage.OnThemedSetup();
    }

    private void CheckAndShowBackButton()
    {
        bool showBackButton = true;
        // Once the "ftueGamesCompleted" FTUE has been played, the back button always shows; before
        // that, the game's flag decides.
        if(!FTUEManager.Instance.isFTUEPlayed("ftueGamesCompleted"))
        {
            showBackButton = _mpGame.ShowBackButton;
        }
        _backButtonObj.SetActive(showBackButton);
    }

    private void CheckAndShowChatButton()
    {
        // The chat button is always hidden here, whatever the game.
        _chatButton.gameObject.SetActive(false);
    }

    private void OnSequenceComplete(string seqName)
    {
        // Under variant V1 the handler returns at once and stays subscribed.
        if (Experiments.DQFeedback == DQFeedbackVariant.V1) return;

        // Only the first of these three sequences to finish triggers the quest button shake,
        // because the handler then unsubscribes.
        if (seqName.Equals("GameStartSequence") ||
            seqName.Equals("ContinueGameSequence") ||
            seqName.Equals("ContinueGameSkipSequence"))
        {
            GameboardTopHUDQuestCenterButton.RaiseOnShakeAnimationPlayed();
            GameEvents.OnSequenceComplete -= OnSequenceComplete;
        }
    }

    private void InitUI()
    {
        InitUserHeader();
        InitOpponentHeader();

        // Passing false still dims the user panel when the current player is waiting for a turn or
        // the bot is on turn.
        SetupHeaderColors(false);
    }

    private void InitUserHeader()
    {
        userHeader.profileImage.Setup(_userProfileData);
        userHeader.scoreText.text = _mpGame.GetUserScore().ToString();
    }

    private void InitOpponentHeader()
    {
        if (_oppProfileData == null)
        {
            opponentHeader.profileImage.Setup(_mpGame.GetOpponentName(),
                        _mpGame.GetOpponentRefId(), _mpGame.GetOpponentFbId());
        }
        else
        {
            opponentHeader.profileImage.Setup(_oppProfileData);
        }

        // A finished game shows the opponent's full score. A running game may hold back the latest
        // round so the word-formed animation can count up to it.
        if (_mpGame.GameOver)
        {
            opponentHeader.scoreText.text = _mpGame.GetOpponentScore().ToString();
        }
        else
        {
            // Example: with PlayerRoundNo 3, the header shows the score through round 2, leaving
            // round 3 for the animation. With no opponent animation pending, it shows round 3 at
            // once. PlayerRoundNo 0 always stays 0.
            int round = _mpGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo == 0 ? 0 :
                _mpGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo - 1;

            if (!_mpGame.ShouldShowOpponentWordFormedAnimation() && _mpGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo != 0)
                round = _mpGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo;

            opponentHeader.scoreText.text = _mpGame.GetOpponentScore(round).ToString();
        }

        // This runs on every Init, but the simulation button is added only once.
        InitOpponentHeaderForSimulation();
    }

    public void PlayProfilePicsAnimation(params object[] args)
    {
        // The header's own picture objects are moved, not spawned ones. They are placed where the
        // spawned pictures sit and then fly back to their slots.
        RectTransform playerImageAnimStartPos = userHeader.profileImage.GetComponent<RectTransform>();
        RectTransform oppImageAnimStartPos = opponentHeader.profileImage.GetComponent<RectTransform>();

        RectTransform spawnedUserProfilePicImageRT = null;
        RectTransform spawnedOppProfilePicImageRT = null;
        if (args.Length > 1)
        {
            spawnedUserProfilePicImageRT = (RectTransform)args[0];
            spawnedOppProfilePicImageRT = (RectTransform)args[1];
        }

        if (spawnedUserProfilePicImageRT == null || spawnedOppProfilePicImageRT == null) return;

        // Reparenting to the animation canvas takes the pictures out of the header layout while
        // they travel.
        playerImageAnimStartPos.SetParent(ScreenManager.GetAnimationCanvasTransform());
        playerImageAnimStartPos.pivot = spawnedUserProfilePicImageRT.pivot;
        playerImageAnimStartPos.transform.position = spawnedUserProfilePicImageRT.position;
        playerImageAnimStartPos.localScale = spawnedUserProfilePicImageRT.localScale;

        oppImageAnimStartPos.SetParent(ScreenManager.GetAnimationCanvasTransform());
        oppImageAnimStartPos.pivot = spawnedOppProfilePicImageRT.pivot;
        oppImageAnimStartPos.position = spawnedOppProfilePicImageRT.position;
        oppImageAnimStartPos.localScale = spawnedOppProfilePicImageRT.localScale;

        _opponentProfilePanelCanvasGroup.alpha = ACTIVE_PLAYER_PIC_ALPHA;

        // Timeline: from 0 to 0.2 s each picture moves and pivots toward its slot. From 0.2 to 0.3
        // s it shrinks to 95% of the slot's scale and its pivot resets to center. From 0.3 to 0.4
        // s it grows back to full scale. At 0.4 s the opponent panel dims.
        Sequence seq = DOTween.Sequence();

        // The move and pivot tweens are created inside callbacks, so they are separate tweens that
        // run on their own rather than as children of this sequence.
        seq.InsertCallback(0, () =>
        {
            playerImageAnimStartPos.DOMove(new Vector3(userProfileImageRT.position.x, userProfileImageRT.position.y), 0.2f);
            playerImageAnimStartPos.DOPivot(userProfileImageRT.pivot, 0.2f);
        });
        seq.Insert(0.2f, playerImageAnimStartPos.DOScale(userProfileImageRT.localScale * 0.95f, 0.1f).OnComplete(() => playerImageAnimStartPos.pivot = Constants.VECTOR_CENTER));
        seq.Insert(0.3f, playerImageAnimStartPos.DOScale(userProfileImageRT.localScale, 0.1f));

        seq.InsertCallback(0, () =>
        {
            oppImageAnimStartPos.DOMove(new Vector3(oppProfileImageRT.position.x, oppProfileImageRT.position.y), 0.2f);
            oppImageAnimStartPos.DOPivot(oppProfileImageRT.pivot, 0.2f);
        });
        seq.Insert(0.2f, oppImageAnimStartPos.DOScale(oppProfileImageRT.localScale * 0.95f, 0.1f).OnComplete(() => oppImageAnimStartPos.pivot = Constants.VECTOR_CENTER));
        seq.Insert(0.3f, oppImageAnimStartPos.DOScale(oppProfileImageRT.localScale, 0.1f));

        seq.InsertCallback(0.4f, () =>
        {
            _opponentProfilePanelCanvasGroup.alpha = INACTIVE_PLAYER_PIC_ALPHA;
        });

        // When the sequence is killed, each picture is reparented under its header slot.
        seq.OnKill(() =>
        {
            playerImageAnimStartPos.SetParent(userProfileImageRT);
            oppImageAnimStartPos.SetParent(oppProfileImageRT);
        });
    }

    public void OpponentImageClicked()
    {
        // Solo bot games never open opponent stats.
        if (_mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT) return;

        Track.TrackCounter("game", _mpGame.GetGameIdForTracking(), "opp_stats_check", _mpGame.RoundNo.ToString(), "", "", _mpGame.GetOpponentRefIdForTracking(), "", "");
        
        // ProfileRevamp 0 selects the old popup. Any other value selects the V2 popup, which also
        // receives the opponent ref id.
        if(Experiments.ProfileRevamp == 0)
            PSScreenManager.ShowPopup<OpponentProfileStatsPopup>(_mpGame);
        else
            PSScreenManager.ShowPopup<OpponentProfileStatsPopupV2>(_mpGame, _mpGame.GetOpponentRefId());
    }

    public void UserImageClicked()
    {
        Track.TrackCounter("game", _mpGame.GetGameIdForTracking(), "profile", "", "", "", "", "", "");
    }

    void SetupHeaderColors(bool isOpponent = false)
    {
        // The game's turn state overrides the argument: while the user waits for a turn or the bot
        // is on turn, the opponent panel is highlighted.
        if (_mpGame.CurrentPlayer.GameStatus == GameStates.WaitForTurnState ||
            _mpGame.CurrentPlayer.GameStatus == GameStates.BotTurnState)
        {
            isOpponent = true;
        }

        if (!isOpponent)
        {
            _userProfilePanelCanvasGroup.alpha = 1;
            _opponentProfilePanelCanvasGroup.alpha = 0.5f;
        }
        else
        {
            _userProfilePanelCanvasGroup.alpha = 0.5f;
            _opponentProfilePanelCanvasGroup.alpha = 1;
        }
    }

    /// <summary>
    /// Updates only the side that played last, setting its full score with no animation.
    /// </summary>
    void UpdateScore(params object[] args)
    {
        if (_mpGame.LastPlayedBy == UserWrapper.Instance.SyncId)
        {
            userHeader.scoreText.text = _mpGame.GetUserScore().ToString();
        }
        else
        {
            opponentHeader.scoreText.text = _mpGame.GetOpponentScore().ToString();
        }
    }

    void UpdateScoreWithAnimation(params object[] args)
    {
        bool playLocalPlayerAnim = false;
        bool isSolver = false;
        int scoreIncrement = 0;
        if(args.Length > 1)
        {
            playLocalPlayerAnim = (bool)args[0];
            scoreIncrement = (int)args[1];
        }

        if (playLocalPlayerAnim)
        {
            int oldUserScore = 0;
            // The starting value is parsed from the text on screen; text that isn't a number
            // starts the count from 0.
            int.TryParse(userHeader.scoreText.text, out oldUserScore);

            StartCoroutine(PlayScoreAnim(userHeader.scoreText, oldUserScore, oldUserScore + scoreIncrement));
        }
        else
        {
            int oldOppScore = 0;
            int.TryParse(opponentHeader.scoreText.text, out oldOppScore);

            // A finished game adds the increment to the shown score. A running game ignores the
            // increment and counts up to the opponent's score for their last played round.
            if (_mpGame.GameOver)
            {
                StartCoroutine(PlayScoreAnim(opponentHeader.scoreText, oldOppScore, oldOppScore + scoreIncrement));
            }
            else
            {
                int currentOppRound = _mpGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo;

                StartCoroutine(PlayScoreAnim(opponentHeader.scoreText, oldOppScore, _mpGame.GetOpponentScore(currentOppRound)));
            }
        }
    }

    /// <summary>
    /// Counts the text from oldScore to maxScore over 0.5 s of frame time, truncating each frame.
    /// For example, 10 to 30 shows 20 at 0.25 s. The loop exits before progress reaches 1, so the
    /// last line writes maxScore exactly.
    /// </summary>
    IEnumerator PlayScoreAnim(TMP_Text textObj, int oldScore, int maxScore)
    {
        float duration = 0.5f;
        float timer = 0;

        while (timer < duration)
        {
            float progress = timer / duration;
            textObj.text = ((int)Mathf.Lerp(oldScore, maxScore, progress)).ToString();

            timer = timer + Time.deltaTime;
            yield return null;
        }

        textObj.text = maxScore.ToString();
    }

    public void BackButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        RaiseOnBackButtonClicked();
    }

    private void HighlightProfileHeader(bool opponent = false)
    {
        GameObject spawnedProfileHeader;

        // Starts with the user's panel; the opponent flag swaps it for the opponent's.
        spawnedProfileHeader = userHeader.panel;

        if (opponent)
        {
            spawnedProfileHeader = opponentHeader.panel;
        }

        spawnedProfileHeader.SetActive(false);
        // The panel is switched off while the Canvas is added and back on after. Override sorting
        // with order 1 lets the panel sort apart from its parent canvas.
        Canvas headerCanvas = spawnedProfileHeader.AddComponent<Canvas>();
        spawnedProfileHeader.SetActive(true);
        headerCanvas.overrideSorting = true;
        headerCanvas.sortingOrder = 1;
    }

    private void RemoveHighlightFromHeader(bool opponent = false)
    {
        GameObject spawnedProfileHeader;

        spawnedProfileHeader = userHeader.panel;

        if (opponent)
        {
            spawnedProfileHeader = opponentHeader.panel;
        }

        // Removing a highlight that was never added returns early.
        if (spawnedProfileHeader.GetComponent<Canvas>() == null)
            return;

        spawnedProfileHeader.SetActive(false);
        // Destroy takes effect at the end of the frame, so the Canvas component still exists until
        // then.
        Destroy(spawnedProfileHeader.GetComponent<Canvas>());
        spawnedProfileHeader.SetActive(true);
    }

    public void ShowChatPropmtWithPresetMessage()
    {
        _chatButton.ShowChatPromptWithPresetMessages();
    }

    private void OnDisable()
    {
        // Turns the board's thinking UI off whenever this bar is disabled, with an empty message.
        BaseGameboardScreen.RaiseOnThinkinUIToggle(false, string.Empty);
    }

    private void OnDestroy()
    {
        // Undoes each subscription made in Awake.
        BaseGameboardScreen.onSuccessfullScreenInitialized -= Init;

        OnUpdateScoreWithAnimation -= UpdateScoreWithAnimation;
        OnUpdateHeaderColors -= SetupHeaderColors;

        OnHighlightProfileHeader -= HighlightProfileHeader;
        OnRemoveHighlightFromProfileHeader -= RemoveHighlightFromHeader;

        OnPlayProfilePicsAnimation -= PlayProfilePicsAnimation;
    }

    #region SIMULATION
    /// <summary>
    /// Created lazily; the null check keeps a single listener across repeated Init calls.
    /// </summary>
    private Button _oppAreaButton;
    private void InitOpponentHeaderForSimulation()
    {
        // The header image must receive raycasts for the added Button to get taps.
        opponentHeader.headerImage.raycastTarget = true;
        
        if(_oppAreaButton == null)
        {
            _oppAreaButton = opponentHeader.headerImage.gameObject.AddComponent<Button>();
            _oppAreaButton.onClick.AddListener(SimulateBotMove);
        }
    }

    private void SimulateBotMove()
    {
        // A tap on the opponent header forces a move only in bot games, and only when it isn't the
        // player's turn.
        if (_mpGame.CurrentPlayer.GameStatus == GameStates.PlayerTurnState || !_mpGame.Bot)
        {
            return;
        }

        _mpGame.ForceBotMovePerGame = true;
        // The force flag is set before the game is assigned, so whatever the assignment triggers
        // already sees it.
        StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame = _mpGame;
    }
    #endregion
}
