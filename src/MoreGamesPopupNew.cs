/*
 * Builds the "more games" popup that opens over the game board. On PostShow it fills the scroll
 * content with cards: your-move and accept/decline games when any exist, otherwise best-match
 * opponents, plus message-of-the-day, daily bingo hunt, quick game and solo series cards. It then
 * indexes the cards, animates them in and logs what was shown. Experiment values pick between a
 * slide-in scroll animation and a hidden close button with a counted title and a capped motd card.
 * A one-time prompt may follow; while the static IsMoreGamesPromptEnabled is set, closing is
 * restricted and taps are logged. Static event subscriptions made in Awake are removed in
 * OnDestroy.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ZallaVan;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameActionType = Constants.GameActionType;

/// <summary>
/// Initialize must run before PostShow, because PostShow reads currentGame for its tracking calls.
/// </summary>
public class MoreGamesPopupNew : BaseNavigationalPopup
{
    /// <summary>
    /// These three caps drive CreateBestMatchList: there are 5 slots in all, 2 are reserved for
    /// instant bots, so at most 3 real players fit.
    /// </summary>
    private const int MIN_INSTANT_BOT_PROFILE_ALLOWED = 2;
    private const int MAX_BEST_MATCH_PROFILES_ALLOWED = 5;
    private const int MAX_REAL_PLAYERS_ALLOWED          = 3;
    private const string SIMILAR_WORD_SCORE         = "Similar Word Score";
    private const string SIMILAR_AVERAGE_SCORE = "Similar Average Score";
    private const string SIMILAR_BEST_WORD_SCORE       = "Similar Best Word Score";
    /// <summary>
    /// PostShow offers the one-time prompt only while the player's total turn count is below this
    /// value, that is at 25 turns or fewer.
    /// </summary>
    private const int MORE_GAMES_FTUE_PROMPT_TOTAL_TURN_COUNT_VALUE = 26;
    /// <summary>
    /// Update logs at most this many taps per popup instance while the prompt is on.
    /// </summary>
    private const int MAX_TOUCH_TRACKING_COUNT = 5;
    /// <summary>
    /// Each duration is its frame count at 60 frames per second, for example 9 / 60 = 0.15; the
    /// 10-frame value is rounded to 0.16.
    /// </summary>
    private const float ANIMATION_DURATION_9_FRAMES = 0.15f;
    private const float ANIMATION_DURATION_12_FRAMES = 0.20f;
    private const float ANIMATION_DURATION_10_FRAMES = 0.16f;
    private const float ANIMATION_DURATION_15_FRAMES = 0.25f;
    private const float ANIMATION_DURATION_18_FRAMES = 0.3f;
    private const float SCROLL_RECT_POSITION_DURATION = 0.8f;
    private const float ARROW_ANIMATION_START_TIME = 0.45f;
    private const float SCROLL_ANIMATION_START_TIME = 0.2f;
    
    [SerializeField]
    private AssetBundleReference<GameObject> _yourMovePanelPrefab;
    [SerializeField]
    private AssetBundleReference<GameObject> _acceptDeclinePanelPrefab;
    [SerializeField]
    private AssetBundleReference<GameObject> _bestMatchCardPrefab;
    [SerializeField]
    private AssetBundleReference<GameObject> _motdCardPrefab;
    [SerializeField]
    private AssetBundleReference<GameObject> _dailyShowdownPanelPrefab;
    [SerializeField]
    private AssetBundleReference<GameObject> _dailyShowdownSoloOptsPanelPrefab;
    [SerializeField]
    private AssetBundleReference<GameObject> _dbhPanelPrefab;
    [SerializeField]
    private AssetBundleReference<GameObject> _quickGamePanelPrefab;
    [SerializeField] 
    private AssetBundleReference<Sprite> moreGamesOwlSpriteReference;    
    [SerializeField]
    private RectTransform    _contentRectTransform;
    [SerializeField] 
    private Transform scrollContent;
    [SerializeField] 
    private GameObject        closeButton;
    [SerializeField]
    private WELRERENImage         moreGamesPromptOwlImage;
    [SerializeField]
    private CanvasGroup       moreGamesPrompt;
    [SerializeField]
    private CanvasGroup arrowImage;
    [SerializeField]   
    private RectTransform     scrollRectTransform;
    [SerializeField]
    private ScrollRect        ScrollRect;
    [SerializeField]
    private WELRERENText          titleText;

    [Header("FTUE Prompt")]
    [SerializeField]
    private CanvasGroup       promptCanvasGroup;
    [SerializeField]
    private RectTransform     promptRect;
    [SerializeField]
    private RectTransform     ftueArrowImageRect;
    [SerializeField]
    private WELRERENImage         ftueArrowImage;
    
    /// <summary>
    /// Working lists for CreateBestMatchList. PostShow allocates them, and that method clears or
    /// replaces them on each call.
    /// </summary>
    private List<ProfileData> _mpBotBestMatchList;
    private List<ProfileData> _realPlayersBestMatchList;
    private List<ProfileData> _instantBotBestMatchList;
    private List<BestMatchCardDataStruct> _bestMatchList;
    /// <summary>
    /// Counts every your-move game, including the ones MakeYourMovePanels skips. FirePanelTracking
    /// reports this raw count.
    /// </summary>
    private int _yourMoveListCount;
    
    private int _screenTouchTrackCount = 0;
    /// <summary>
    /// Set by SetMotdCardState and reported by FirePanelTracking, so SetMotdCardState must run
    /// first.
    /// </summary>
    private int _moreGamesPanelCardCount = 0;
    
    /// <summary>
    /// The prompt grows from 0.2 to a slight 1.03 overshoot before settling at 1 in
    /// ShowFtueIntroAnimation.
    /// </summary>
    private static readonly Vector3 POPUP_INITIAL_SCALE = new Vector3(0.2f, 0.2f, 1f);
    private static readonly Vector3 POPUP_UP_SCALE = new Vector3(1.03f, 1.03f, 1f);
    
    
    /// <summary>
    /// These flags are never cleared in CreateBestMatchList, so each of these two tags goes to at
    /// most one card for the life of this popup instance.
    /// </summary>
    private bool             _bestWordTagUsed = false;
    private bool             _averageWordTagUsed = false;
    public static System.Action OnInitializationComplete;
    /// <summary>
    /// Raised from MoreGamesAcceptDeclinePanelNew when a game is accepted; Awake routes it to
    /// HardwareBackButtonPressed.
    /// </summary>
    public static System.Action OnMoreGamesMovePanelClicked;

    private MultiPlayerGame currentGame;
    /// <summary>
    /// Stays null when no motd was available. SetMotdCardState and FirePanelTracking null-check it.
    /// </summary>
    private GameObject _motdPanel = null;
    private bool _isAutoPrompted = false;
    /// <summary>
    /// Static, so MoreGamesAcceptDeclinePanelNew can read it. PostShow sets it and DoBeforeHide
    /// clears it.
    /// </summary>
    public static bool IsMoreGamesPromptEnabled = false;
    private static void RaiseOnInitializationComplete()
    {
        OnInitializationComplete?.Invoke();
    }
    public static void RaiseOnMoreGamesMovePanelClicked()
    {
        OnMoreGamesMovePanelClicked?.Invoke();
    }
    
    /// <summary>
    /// Both subscriptions are to static events; OnDestroy removes them so that a destroyed popup is
    /// not called again.
    /// </summary>
    private void Awake()
    {
        OnMoreGamesMovePanelClicked += HardwareBackButtonPressed;
        MotdDataManager.OnNewMotdAssigned += FireNewMotdAssignTracking;
    }

    /// <summary>
    /// Sets the HUD flag that OnDestroy clears, and caches the current game before base
    /// initialization.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if(GameBoardBottomHudV2.Instance != null)
        {
            GameBoardBottomHudV2.Instance.isMoreGamesPopupShown = true;
        }
        _isAutoPrompted = false;
        if(parameters.Length > 0)
        {
            // The optional first parameter must be a bool. It only selects "auto_popup" or
            // "manual" in the view event.
            _isAutoPrompted = (bool)parameters[0];
        }
        currentGame = StateMachine.StateMachineManager.Instance
                                  .CurrentlyPlayedGame;
        // Later read by DismissPopup as the event name for tap-out closing.
        trackO = "next_game";
        if(Experiments.MoreGamesOpts != 0)
        {
            GameBoardBottomHudV2.RaiseSetGameBoardBottomHudHighlight(true);
        }
        return base.Initialize(parameters);
    }

    /// <summary>
    /// Card creation runs on every show with fresh lists. Indexing must follow creation, and the
    /// close-button and scroll steps each act for only one experiment value.
    /// </summary>
    public override void PostShow()
    {
        _mpBotBestMatchList      = new List<ProfileData>();
        _realPlayersBestMatchList = new List<ProfileData>();
        _instantBotBestMatchList  = new List<ProfileData>();
        _bestMatchList = new List<BestMatchCardDataStruct>();

        CreatePanels();
        PanelsCreationComplete();
        ShowScrollAnimation();
        CheckAndHideCloseButton();
        // Marking the FTUE as played right away means the prompt appears once, even if the popup
        // is closed before the 0.5 second delay ends.
        if(!FTUEManager.Instance.isFTUEPlayed("FTUE_More_Games_Prompt") && Game.GameInstance.TotalTurnCount<MORE_GAMES_FTUE_PROMPT_TOTAL_TURN_COUNT_VALUE)
        {
            IsMoreGamesPromptEnabled = true;
            Invoke(nameof(ShowMoreGamesPrompt), 0.5f);
            FTUEManager.Instance.SetFTUEPlayed("FTUE_More_Games_Prompt");
            if (Experiments.MoreGamesOpts != 0)
            {
                GameBoardBottomHudV2.Instance.HideChatAndHomeButton();
            }
            Track.TrackCounter("dialog", currentGame.GetGameIdForTracking(), "", "more_games_prompt", "view", "", (Game.GameInstance.TotalTurnCount).ToString(), "",
                "");
            // With the close button hidden, closing depends on DismissPopup or the back button,
            // and both are limited while the prompt flag is set.
            closeButton.SetActive(false);
        }
       
        RaiseOnInitializationComplete();
        Track.TrackCounter("dialog", currentGame.GetGameIdForTracking(), "", "next_game", "view", _isAutoPrompted ? "auto_popup" :"manual", "", "",
            "");
    }

    /// <summary>
    /// The close button stays visible only when MoreGamesOpts is 0.
    /// </summary>
    private void CheckAndHideCloseButton()
    {
        if (Experiments.MoreGamesOpts == 0)
        {
            return;
        }

        closeButton.SetActive(false);    
    }

    /// <summary>
    /// This is the counterpart of CheckAndHideCloseButton: it runs only when MoreGamesOpts is 0.
    /// </summary>
    private void ShowScrollAnimation()
    {
        if (Experiments.MoreGamesOpts != 0)
        {
            return;
        }
        
        Sequence scrollSequence = DOTween.Sequence();
        // Scrolling stays off until the slide ends. OnComplete belongs to the whole sequence,
        // which ends at 1.0 s (0.2 + 0.8), after the arrow fade (0.4 + 0.15).
        ScrollRect.enabled = false;

        arrowImage.alpha = 0f;
        
        Vector2 scrollingStartingPos = scrollRectTransform.anchoredPosition;
        // The list starts 74 units right of its laid-out position and eases back with an OutBack
        // overshoot.
        scrollRectTransform.anchoredPosition = new Vector2(scrollingStartingPos.x + 74f, scrollingStartingPos.y);
        
        scrollSequence.Insert(0.4f, arrowImage.DOFade(1f, ANIMATION_DURATION_9_FRAMES));
        scrollSequence.Insert(SCROLL_ANIMATION_START_TIME, 
                              scrollRectTransform.DOAnchorPos(scrollingStartingPos, SCROLL_RECT_POSITION_DURATION)
                                                 .SetEase(Ease.OutBack))
                      .OnComplete(() => ScrollRect.enabled = true);
    }
    
    private void ShowMoreGamesPrompt()
    {
        moreGamesPromptOwlImage.sprite = moreGamesOwlSpriteReference.GetAsset();
        moreGamesPrompt.gameObject.SetActive(true);
        // In-game notifications stay off while the prompt shows; DoBeforeHide turns them back on.
        GameEvents.RaiseOnToggleInGameNotifs(false);
        ShowFtueIntroAnimation();
    }
    
    /// <summary>
    /// Timeline: the prompt scales to 1.03 and fades in over 0 to 0.3 s, then settles to 1 from 0.3
    /// to 0.46 s. The arrow grows to 1.1 times its scale and fills over 0.45 to 0.7 s, then returns
    /// to its scale from 0.7 to 0.9 s.
    /// </summary>
    private void ShowFtueIntroAnimation()
    {
        Sequence ftueIntroSequence            = DOTween.Sequence();
        // The arrow's scale is captured before it is zeroed, so that the tweens can return to it.
        Vector3  scale                        = ftueArrowImageRect.localScale;
        promptCanvasGroup.alpha          = 0;
        promptRect.localScale            = POPUP_INITIAL_SCALE;
        // A pivot of (1,1) makes the arrow grow from its top-right corner.
        ftueArrowImageRect.pivot        = Vector2.one;
        ftueArrowImageRect.localScale   = Vector3.zero;
        ftueArrowImage.fillAmount   = 0;
        ftueIntroSequence.Insert(0, promptRect.DOScale(POPUP_UP_SCALE, ANIMATION_DURATION_18_FRAMES).SetEase(Ease.OutQuad));
        ftueIntroSequence.Insert(0, promptCanvasGroup.DOFade(1, ANIMATION_DURATION_18_FRAMES)); 
        ftueIntroSequence.Append(promptRect.DOScale(Constants.VECTOR3_ONE, ANIMATION_DURATION_10_FRAMES).SetEase(Ease.OutQuad));
        ftueIntroSequence.Insert(ARROW_ANIMATION_START_TIME, ftueArrowImageRect.DOScale(scale * 1.1f , ANIMATION_DURATION_15_FRAMES));
        ftueIntroSequence.Append(ftueArrowImageRect.DOScale(scale, ANIMATION_DURATION_12_FRAMES));
        ftueIntroSequence.Insert(ARROW_ANIMATION_START_TIME, ftueArrowImage.DOFillAmount(1, ANIMATION_DURATION_15_FRAMES));
    }

    /// <summary>
    /// The index is the child's sibling position, so hidden children and non-panel children still
    /// take up an index. For example, a hidden motd card at position 2 leaves the next card at
    /// index 3.
    /// </summary>
    private void PanelsCreationComplete()
    {
        int count = scrollContent.childCount;

        for (int i = 0; i < count; i++)
        {
            Transform child = scrollContent.transform.GetChild(i);
            IMoreGamesPopupPanel childMorePanel = child.GetComponent<IMoreGamesPopupPanel>();
            if (childMorePanel != null && child.gameObject.activeSelf)
            {
                childMorePanel.SetPanelIndex(i);
            }
        }
    }

    private void CreatePanels()
    {
        // The your-move count here is unfiltered, so V1 is chosen even when every your-move game
        // is later skipped in MakeYourMovePanels.
        if (MultiplayerGameDataManager.instance.GetYourMoveListCount() == 0)
        {
            MakePanelsWithOrderV2();
        }
        else
        {
            MakePanelsWithOrderV1();
        }
    }

    /// <summary>
    /// Final order: solo series (when CanShowSoloSeriesAtTop), quick game, motd, bingo hunt,
    /// best-match cards, then solo series if it was not moved to the top.
    /// </summary>
    private void MakePanelsWithOrderV2()
    {
        CheckAndShowMotdPanel();
        CheckAndShowDbhPanel();
        ShowBestMatchPanels();
        ShowQuickGamePanel(false);
        CheckAndShowSoloSeriesPanel();
        SetMotdCardState();
        FirePanelTracking("bm_cards", _bestMatchList.Count.ToString());
    }

    /// <summary>
    /// The trackO parameter hides the inherited trackO member inside this method. Each flag is "1"
    /// or "0", and the card count comes from SetMotdCardState.
    /// </summary>
    private void FirePanelTracking(string trackP, string trackO)
    {
        string showDbh = (DbhDataManager.instance != null && DbhDataManager.instance.IsDailyBingoHuntUnlocked() &&
                !DbhDataManager.instance.IsDailyBingoHuntCompletedForTheDay()) ? "1" : "0";
        
        string showSolo = (FTUEManager.Instance.isFTUEPlayed("FTUE_Solo_series_intro") &&
                           SoloSeriesManager.instance.IsSoloSeriesActive() &&
                           !SoloSeriesManager.instance.IsSoloSeriesComplete()) ? "1" : "0";

        string motdCardActive = "0";
        if (_motdPanel != null)
        {
            motdCardActive = _motdPanel.activeSelf ? "1" : "0";
        }
        
        Track.TrackCounter("next_game",
            trackP,
            _moreGamesPanelCardCount.ToString(),
            trackO,
            showDbh,
            showSolo,
            motdCardActive, "", "");
    }
    
    private void CheckAndShowDbhPanel()
    {
        // The panel shows only when the bingo hunt is unlocked and not yet completed today. This
        // is the same test that sets showDbh in FirePanelTracking.
        if (DbhDataManager.instance != null &&
            DbhDataManager.instance.IsDailyBingoHuntUnlocked() &&
            !DbhDataManager.instance.IsDailyBingoHuntCompletedForTheDay())
        {
            GameObject panel = Instantiate(_dbhPanelPrefab.GetAsset(), _contentRectTransform);
            MoreGamesDbhPanel dbhPanel = panel.GetComponent<MoreGamesDbhPanel>();
            dbhPanel.InitPanel();
        }
    }

    /// <summary>
    /// Order: your-move cards, motd, bingo hunt, quick game, then solo series last, or first when
    /// CanShowSoloSeriesAtTop.
    /// </summary>
    private void MakePanelsWithOrderV1()
    {
        MakeYourMovePanels();
        CheckAndShowMotdPanel();
        CheckAndShowDbhPanel();
        ShowQuickGamePanel(true);
        CheckAndShowSoloSeriesPanel();
        SetMotdCardState();
        FirePanelTracking("ym_cards", _yourMoveListCount.ToString());
    }
    
    private void SetMotdCardState()
    {
        // Counts every child of scrollContent, the quick game card included.
        _moreGamesPanelCardCount = scrollContent.childCount;
        if(Experiments.MoreGamesOpts != 0)
        {
            // With a cap of 4 and 5 cards, the motd card is hidden and the title reads "More Games
            // (4)". When MoreGamesOpts is 0, nothing is capped and the title is left as it was.
            if (_moreGamesPanelCardCount > RuntimeWrapper.MoreGamesPanelMotdSurfacing.motdSurfacingCap && _motdPanel != null)
            {
                _motdPanel.SetActive(false);
                _moreGamesPanelCardCount--;
            }
            titleText.text = string.Format("More Games ({0})", _moreGamesPanelCardCount);
        }
    }
    
    private void ShowQuickGamePanel(bool last = false)
    {
        GameObject panel = Instantiate(_quickGamePanelPrefab.GetAsset(), _contentRectTransform);
        if (last)
        {
            // The V1 order places it after every card created so far; the V2 order places it at
            // the top.
            panel.transform.SetAsLastSibling();
        }
        else
        {
            panel.transform.SetAsFirstSibling();
        }
    }

    private void CheckAndShowMotdPanel()
    {
        Motd motd = null;
        if (MotdDataManager.instance != null)
        {
            motd = MotdDataManager.instance.GetMotd();
        }

        if (motd != null)
        {
            CreateMotdPanel(motd);
        }
    }

    private void CreateMotdPanel(Motd motd)
    {
        _motdPanel = Instantiate(_motdCardPrefab.GetAsset(), _contentRectTransform);
        MotdCard motdCard = _motdPanel.GetComponent<MotdCard>();
        CarouselCardDataModel motdCardDataModel = new CarouselCardDataModel();
        motdCardDataModel.CarouselData = motd;
        motdCardDataModel.CarouselCardType = CarouselCardType.Motd;
        // The motd card is always given index 0.
        motdCard.Init(motdCardDataModel, 0);
    }

    private void ShowBestMatchPanels()
    {
        CreateBestMatchList();
        for (int i = 0; i < _bestMatchList.Count; i++)
        {
            GameObject panel = Instantiate(_bestMatchCardPrefab.GetAsset(), _contentRectTransform);
            BestMatchCard bestMatchCard = panel.GetComponent<BestMatchCard>();
            CarouselCardDataModel bestMatchCardDataModel = new CarouselCardDataModel();
            bestMatchCardDataModel.CarouselData = _bestMatchList[i];
            bestMatchCardDataModel.CarouselCardType = CarouselCardType.BestMatch;
            // The card index is the position in _bestMatchList, not the sibling position.
            bestMatchCard.Init(bestMatchCardDataModel, i);
        }
    }

    /// <summary>
    /// Shows the daily showdown card if the solo series is active and not complete
    /// </summary>
    private void CheckAndShowSoloSeriesPanel()
    {
        // Returns unless the solo intro FTUE has been played and the series is active and not
        // complete.
        if (!(FTUEManager.Instance.isFTUEPlayed("FTUE_Solo_series_intro") && !SoloSeriesManager.instance.IsSoloSeriesComplete())
            || !SoloSeriesManager.instance.IsSoloSeriesActive())
        {
            return;
        }

        GameObject panel = null;

        if(Experiments.SoloOpts == 0)
        {
            panel = Instantiate(_dailyShowdownPanelPrefab.GetAsset(), _contentRectTransform);
            panel.GetComponent<MoreGamesDailyShowdownPanel>().Init();
        }
        else
        {
            panel = Instantiate(_dailyShowdownSoloOptsPanelPrefab.GetAsset(), _contentRectTransform);
            panel.GetComponent<MoreGamesSoloOptsDailyShowdownPanel>().Init();
        }

        // A card moved to the top here goes above the quick game card, which was already moved to
        // first place.
        if (CanShowSoloSeriesAtTop())
        {
            panel.transform.SetAsFirstSibling();
        }
    }

    private bool CanShowSoloSeriesAtTop()
    {
        // Returns true only when the manager exists and its solo games list is null or empty. A
        // missing manager keeps the card in its appended place.
        if(MultiplayerGameDataManager.instance != null)
        {
            List<MultiPlayerGame> soloMpGames = MultiplayerGameDataManager.instance.GetSoloMpGames();
            if(soloMpGames == null || soloMpGames.Count == 0)
            {
                return true;
            }
        }
        
        return false;
    }
    /// <summary>
    /// Traces, as real/bot inputs to cards: 0 real and 0 bots asks for 5 instant bots and keeps
    /// indices 2 to 4, giving 3 cards. 1 real and 2 bots asks for 4 and yields 1+2+2=5 cards. 3 or
    /// more real players leave no bot slots, so the result is 3 cards.
    /// </summary>
    private void CreateBestMatchList()
    {
        _bestMatchList.Clear();
        _realPlayersBestMatchList.Clear();
        _mpBotBestMatchList.Clear();
        _instantBotBestMatchList.Clear();
        
        // Get Real Players
        _realPlayersBestMatchList = new List<ProfileData>(RandomPlayersDataManager.instance.GetRealPlayersFromBestMatch());
        int totalInstantBotAllocated = MIN_INSTANT_BOT_PROFILE_ALLOWED;
        int maxMpBotPanelCount = 0;
        int remainingSpots = MAX_BEST_MATCH_PROFILES_ALLOWED - totalInstantBotAllocated;
        int allottedRealPlayersCount = _realPlayersBestMatchList.Count;
        // Bot slots: 3 when there are no real players, 5 minus the real count for 1 or 2 real
        // players, and 0 once there are 3 or more.
        if (allottedRealPlayersCount == 0)
        {
            maxMpBotPanelCount = MAX_REAL_PLAYERS_ALLOWED;
        }
        else if (allottedRealPlayersCount < MAX_REAL_PLAYERS_ALLOWED)
        {
            maxMpBotPanelCount = MAX_BEST_MATCH_PROFILES_ALLOWED - allottedRealPlayersCount;
        }
        
        // Limit to the remaining spots or total real players count
        if (allottedRealPlayersCount > 0)
        {
            // remainingSpots is 3, so at most 3 real players are kept.
            _realPlayersBestMatchList = _realPlayersBestMatchList.GetRange(0, Mathf.Min(remainingSpots, allottedRealPlayersCount));
            allottedRealPlayersCount = _realPlayersBestMatchList.Count;
        }
        
        // Get Bot players from best match
        _mpBotBestMatchList = new List<ProfileData>(RandomPlayersDataManager.instance.GetBotPlayersFromBestMatch());
        
        // MpBot count cap validation
        int botPanelsAllottedCount = 0;
        botPanelsAllottedCount = Mathf.Min(maxMpBotPanelCount, _mpBotBestMatchList.Count);
        // When the allotment is 0, the bot list is left whole. All of its RefIds are then excluded
        // from instant bots, but no bot cards are added below.
        if (_mpBotBestMatchList.Count > 0 && _mpBotBestMatchList.Count >= botPanelsAllottedCount && botPanelsAllottedCount > 0)
        {
            _mpBotBestMatchList = _mpBotBestMatchList.GetRange(0, botPanelsAllottedCount);
        }
        int totalAllottedMpBotsCount = _mpBotBestMatchList.Count;
        
        
        // Instant Profile count    
        if (totalInstantBotAllocated > 0)
        {
            List<string> profilesSyncId = new List<string>();
            if(_mpBotBestMatchList.Count > 0)
            {
                for (int i = 0; i < totalAllottedMpBotsCount; i++)
                {
                    ProfileData profile = _mpBotBestMatchList[i];
                    profilesSyncId.Add(profile.RefId);
                }
            }

            totalAllottedMpBotsCount = _mpBotBestMatchList.Count;
            // Unfilled bot slots are passed to the instant-bot request on top of the reserved 2.
            // For example, 4 slots with 2 bots kept asks for 4 instant bots.
            int additionalBotSpotsCount = maxMpBotPanelCount - totalAllottedMpBotsCount;
            if (maxMpBotPanelCount > totalAllottedMpBotsCount)
            {
                totalInstantBotAllocated += additionalBotSpotsCount;
            }
            // The RefIds of the kept bots are passed so the instant bots can differ from them.
            _instantBotBestMatchList = RandomPlayersDataManager.instance.GetInstantBotListForBestMatch(totalInstantBotAllocated, profilesSyncId);
        }
        
        if (_realPlayersBestMatchList.Count > 0)
        {
            for (int i = 0; i < allottedRealPlayersCount; i++)
            {
                _bestMatchList.Add(new BestMatchCardDataStruct(_realPlayersBestMatchList[i], BestMatchCardType.RealPlayer, GetTitleTagBaseOnOppStats(_realPlayersBestMatchList[i])));
            }
        }
        
        for (int i = 0; i < botPanelsAllottedCount; i++)
        {
            _bestMatchList.Add(new BestMatchCardDataStruct(_mpBotBestMatchList[i], BestMatchCardType.MpBot, GetTitleTagBaseOnOppStats(_mpBotBestMatchList[i])));
        }
        
        
        int instantBotBestMatchListCount = _instantBotBestMatchList.Count;
        // Add padding from middle of list
        for (int i = 2; i < instantBotBestMatchListCount; i++)
        {
            _bestMatchList.Add(new BestMatchCardDataStruct(_instantBotBestMatchList[i], BestMatchCardType.MpBot, GetTitleTagBaseOnOppStats(_instantBotBestMatchList[i])));
        }
    }

    /// <summary>
    /// Compares the local player's own scores with the opponent's, using a symmetric range. For
    /// example, a best word score of 40 with a range of 10 matches opponents from 30 to 50
    /// inclusive.
    /// </summary>
    private string GetTitleTagBaseOnOppStats(ProfileData oppProfileData)
    {
        string titleTag = "";
        int oppWordScore = Game.GameInstance.BestWordScore;
        
        int lowerLimit = oppWordScore - RuntimeWrapper.ScoreRangeBestWord.range;
        int upperLimit = oppWordScore + RuntimeWrapper.ScoreRangeBestWord.range;
        // Similar Best word score
        if (!_bestWordTagUsed && lowerLimit<= oppProfileData.BestWordScore && oppProfileData.BestWordScore <= upperLimit)
        {
            titleTag = SIMILAR_BEST_WORD_SCORE;
            _bestWordTagUsed = true;
        }
        else if(!_averageWordTagUsed)
        {
            int oppAverageScore = Game.GameInstance.AvgWordScore;
            lowerLimit = oppAverageScore - RuntimeWrapper.ScoreRangeAverageWord.range;
            upperLimit = oppAverageScore + RuntimeWrapper.ScoreRangeAverageWord.range;
            // An average match yields SIMILAR_WORD_SCORE, which is only tried once the best-word
            // tag is used up or did not match.
            if (lowerLimit <= oppProfileData.AvgWordScore && oppProfileData.AvgWordScore <= upperLimit)
            {
                titleTag = SIMILAR_WORD_SCORE;
                _averageWordTagUsed = true;
            }
        }

        if (string.IsNullOrEmpty(titleTag))
        {
            // Every card left without a tag gets this fallback, so this text can appear on many
            // cards.
            titleTag = SIMILAR_AVERAGE_SCORE;
        }

        return titleTag;
    }
    
    private void MakeYourMovePanels()
    {
        // Your Move
        _yourMoveListCount = 0;
        // Iterates over a copy of the your-move list rather than the stored list.
        var mpGames = new List<MultiPlayerGame>
            (MultiplayerGameDataManager.instance
                                       .MpGameDictionary[MultiplayerGameDataManager.MpListType.YOUR_MOVE]);
        _yourMoveListCount = mpGames.Count;
        for (var i = 0; i < _yourMoveListCount; i++)
        {
            MultiPlayerGame mpGame = mpGames[i];
            // The game being played, games flagged offline, pseudo-declined games and finished
            // games get no card.
            if (MultiplayerGameDataManager.instance.IsGameOffline(mpGame)    ||
                mpGame.IsPseudoDecline                                       || 
                mpGame.GameOver                                              ||
                mpGame.GameId == StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame
                                             .GameId)
            {
                continue;
            }
            
            CreateYourMovePanel(mpGame);
        }
    }

    private void CreateYourMovePanel(MultiPlayerGame mpGame)
    {
        ActiveGamesPanelType panelType = ActiveGamesPanelType.YourMove;
        // A game gets an accept/decline card when IsPlayerAnOpponent is true and the current
        // player has not accepted; otherwise it gets a your-move card.
        if (mpGame.IsPlayerAnOpponent() && !mpGame.CurrentPlayer.AcceptedGame)
        {
            panelType = ActiveGamesPanelType.AcceptDecline;
        }

        AssetBundleReference<GameObject> panelReference = panelType == ActiveGamesPanelType.AcceptDecline ? _acceptDeclinePanelPrefab : _yourMovePanelPrefab;
        GameObject panel = Instantiate(panelReference.GetAsset(), _contentRectTransform);
        if (panelType == ActiveGamesPanelType.AcceptDecline)
        {
            AcceptDeclinePanelV2 panelScript = panel.GetComponent<AcceptDeclinePanelV2>();
            panelScript.Init(panelType, mpGame);
        }
        else
        {
            YourMovePanelV2 panelScript = panel.GetComponent<YourMovePanelV2>();
            panelScript.Init(panelType, mpGame);
        }
    }

    #region tracking

    /// <summary>
    /// Runs through the Awake subscription whenever a new motd is assigned while this popup exists,
    /// and is followed by a debug count event.
    /// </summary>
    private void FireNewMotdAssignTracking(Motd motd)
    {
        Track.TrackCounter("game", "motd", "assign", "next_game", FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(motd.SyncId), "", Util.SanitizeBotRefIdForTracking(motd.SyncId), "", "");
        SendMotdDebugTracking();
    }
    
    private void SendMotdDebugTracking()
    {
        // Missing lists count as 0, so the debug event is still sent.
        int countFriends = 0;
        if (FriendsDataManager.FriendsDataManagerInstance.PSFriendsList != null)
        {
            countFriends = FriendsDataManager.FriendsDataManagerInstance.PSFriendsList.Count;
        }
        int countRandomPlayers = 0;
        if(RandomPlayersDataManager.instance != null && 
           RandomPlayersDataManager.instance.GetRandomPlayersFromServer() != null)
        {
            countRandomPlayers = RandomPlayersDataManager.instance.GetRandomPlayersFromServer().Count;
        }
        Track.TrackCounter("debug", "motd", $"{countFriends}", "", $"{countRandomPlayers}", "", "", "", "");
    }
    #endregion
    /// <summary>
    /// Clears the static prompt flag so that accept panels and later popups do not see a stale
    /// value, and restores notifications.
    /// </summary>
    public override void DoBeforeHide()
    {
        IsMoreGamesPromptEnabled = false;
        GameEvents.RaiseOnToggleInGameNotifs(true);
    }

    public override void HardwareBackButtonPressed()
    {
        // While the prompt is on, both the back button and an accepted game leave the popup open.
        // The bingo hunt reset below runs either way.
        if(!IsMoreGamesPromptEnabled)
        {
            Track.TrackCounter("dialog", "", "", "next_game", "close", "", "", "", "");
            base.HardwareBackButtonPressed();
        }
        if(Experiments.DbhStreakFeedback == 1 && DbhDataManager.instance.DbhData.IsStreakBroken)
        {
            MoreGamesDbhPanel.isPanelClicked = false;
        }
    }

    //method called from the unity editor event system to check for scroll rect scrolls. 
    public void SendScrollRectScrollTracking()
    {
        GameBoardBottomHudV2.Instance.StopPulseAnimationOnMoreGamesButton();
        Track.TrackCounter("dialog", StateMachine.StateMachineManager.Instance
                                                                          .CurrentlyPlayedGame.GetGameIdForTracking(), "", "next_game", "scroll", "", "", "", "");
    }

    public override void DismissPopup()
    {
        // When OnBoardingOpts is 0, tap-out does nothing while the prompt is on. Otherwise a
        // prompt close event is logged before the general close.
        if (Experiments.OnBoardingOpts == 0 && IsMoreGamesPromptEnabled)
        {
            return;
        }
        if(IsMoreGamesPromptEnabled)
        {
            Track.TrackCounter("dialog", "", "", "more_games_prompt", "tap_out_close", "", "", "", "");
        }
        Track.TrackCounter("dialog", "", "", trackO, "tap_out_close", "", "", "", "");
        CheckHide();
        if(Experiments.DbhStreakFeedback == 1 && DbhDataManager.instance.DbhData.IsStreakBroken)
        {
            MoreGamesDbhPanel.isPanelClicked = false;
        }
    }
    
    void Update()
    {
        // Taps are logged only while the prompt is on, in the form "x_y" with the screen
        // resolution, up to MAX_TOUCH_TRACKING_COUNT per instance.
        if (!IsMoreGamesPromptEnabled)
        {
            return;
        }
        if(Input.GetMouseButtonDown(0) && _screenTouchTrackCount<MAX_TOUCH_TRACKING_COUNT)
        {
            Vector3 mousePosition        = Input.mousePosition;
            string  xForTracking         = mousePosition.x.ToString();
            string  yForTracking         = mousePosition.y.ToString();
            string  clickPos = xForTracking + "_" + yForTracking;
            string screenResolution = Screen.width.ToString() + "_" + Screen.height.ToString();                                                                                                                             
            Track.TrackCounter("dialog", "", "", "more_games_prompt", "click", clickPos,
                screenResolution, "", "");
            _screenTouchTrackCount++;
        }
    }
    void OnDestroy()
    {
        // The popup-closed game action is skipped when the solo-opts daily showdown panel was the
        // one clicked.
        if(!SoloSeriesUIController.MoreGamesSoloOptsPanelClicked)
        {
            GameEvents.RaiseGameActionComplete(GameActionType.OnMoreGamesPopupClosed);
        }
        GameBoardBottomHudV2.Instance.StopPulseAnimationOnMoreGamesButton();
        GameBoardBottomHudV2.RaiseSetGameBoardBottomHudHighlight(false);
        // Unsubscribing here balances Awake; without it the static events would keep calling this
        // destroyed popup.
        OnMoreGamesMovePanelClicked -= HardwareBackButtonPressed;
        MotdDataManager.OnNewMotdAssigned -= FireNewMotdAssignTracking;
        if(GameBoardBottomHudV2.Instance != null)
        {
            GameBoardBottomHudV2.Instance.isMoreGamesPopupShown = false;
        }
    }
}
