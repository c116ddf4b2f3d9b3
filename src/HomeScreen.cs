/*
 * Builds and maintains the main lobby list of multiplayer game panels: it groups games into
 * result, your-move, their-move and completed containers, and places the banner carousel,
 * message-of-the-day panel, best-match section, button panel and solo series panel around them.
 * PostShow builds the containers with MakePanels on the first show or after an engine reset, and
 * rebuilds the visible order on later shows. RepopulateContent parks every child of the scroll
 * content in a hidden holder, then FillContent re-parents the sections in display order. Static
 * events and engine subscriptions made in Awake feed new games, removals, highlights and refreshes
 * back into this same path. A shared map from panel type to container, plus the view counters,
 * decides headers, visibility and cleanup.
 */
using Newtonsoft.Json.Linq;
using I2.Loc;
using WellaLor;
using System;
using System.Collections;
using System.Collections.Generic;
using Com.ObsaRio.Ads.Scripts;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using MpListType = MultiplayerGameDataManager.MpListType;

/// <summary>
/// Scroll-list screen for the home lobby. It keeps one static instance, set in Awake and used by
/// other code through the Raise helpers and public queries.
/// </summary>
public class HomeScreen : TweenedScreen
{
    //*******************************************
    //**          Constant Strings             **
    //*******************************************


    private readonly string MOVES_PANEL_CONTAINER = "MovesPanelContainer";
    private readonly string YOUR_MOVE_PANEL = "YourMovePanel";
    private readonly string THEIR_MOVE_PANEL = "TheirMovePanel";
    private readonly string RESULT_GAME_PANEL = "ResultGamePanel";
    private readonly string COMPLETED_GAME_PANEL = "CompletedGamePanel";
    private readonly string ACCEPT_DECLINE_GAME_PANEL = "AcceptDeclineGamePanel";
    private readonly string BEST_MATCH_CONTAINER = "BestMatchContainer";
    private readonly string MOTD_PANEL = "MotdPanel";
    private readonly string YOUR_MOVE_PANEL_EXP = "YourMovePanelExp";

    //*******************************************
    //**          Private Variables            **
    //*******************************************

    private Dictionary<MovePanelType, GameObject> movepanelTypeMovePanelContainerMap = new Dictionary<MovePanelType, GameObject>();
    /// <summary>
    /// Number of ordinary PostShow passes since creation. A value of 0 means the panels have never
    /// been built, 1 is the first view, and 2 or more are revisits; the your-move FTUE header and
    /// the solo series placement both read it.
    /// </summary>
    private int screenViewCount = 0;
    /// <summary>
    /// Set by ResetHomeScreen so that the next PostShow rebuilds every container through MakePanels
    /// instead of only repopulating.
    /// </summary>
    private bool isReset = false;
    //Flag set on Ondisble()
    private bool screenChanged = false;
    /// <summary>
    /// Minutes between forced refreshes.
    /// </summary>
    private const int SCREEN_REFRESH_INTERVAL_IN_MINUTES = 10;
    /// <summary>
    /// Timestamp of the last ForceRefreshScreen pass. It starts at 0, and the time check decides
    /// whether a resume may refresh again.
    /// </summary>
    private long _lastForceRefreshTs = 0;

    //*******************************************
    //**          Public Methods               **
    //*******************************************

    public static HomeScreen instance { get; private set; }

    //*******************************************
    //**          Private Methods              **
    //*******************************************
                
    private GameObject MovesPanelContainerPrefabGetter
    {
        get
        {
            // Loads the prefab from the "homescreenbundle" bundle on first use and then caches it
            // in the field, so later containers reuse the same reference.
            if (movesPanelContainerPrefab == null)
            {
                movesPanelContainerPrefab = (GameObject)WordOnAssetLoader.LoadAsset(movesPanelContainerPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, MOVES_PANEL_CONTAINER, "homescreenbundle", false);
            }
            return movesPanelContainerPrefab;
        }
    }

    private GameObject BestMatchContainerPrefabGetter
    {
        get
        {
            // Same lazy load as the moves prefab, but from the "bestmatch" bundle. Only one
            // best-match container is ever instantiated from it.
            if (bestMatchContainerPrefab == null)
            {

                bestMatchContainerPrefab = (GameObject)WordOnAssetLoader.LoadAsset(bestMatchContainerPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, BEST_MATCH_CONTAINER, "bestmatch", false);
              
            }
            return bestMatchContainerPrefab;
        }
    }

    /// <summary>
    /// Entry point for panel code to report that a panel was removed. The first argument is
    /// expected to be the MovePanelType, which RemoveEntrtyFromPanelContainerMap uses to refresh or
    /// hide its container.
    /// </summary>
    public static void RaiseOnSuccessfullPanelRemoval(params object[] args)
    {
        onSuccessfullPanelRemoval?.Invoke(args);
    }

    /// <summary>
    /// Fired after each completed RepopulateContent pass. It is not fired when the pass returns
    /// early because the home screen is not on top.
    /// </summary>
    private static void RaiseOnListRepopulationComplete()
    {
        OnListRepopulationComplete?.Invoke();
    }

    public static void RaiseOnGamesCreatedFtueComplete()
    {
        OnGamesCreatedFtueComplete?.Invoke();
    }

    /// <summary>
    /// Routes highlight requests to HighLightYourMovePanel through the static event. Nothing
    /// happens unless a your-move container exists.
    /// </summary>
    public static void RaiseOnHighlightYourMovePanel(string id, bool enable , bool showPanelOnly)
    {
        OnHighlightYourMovePanel?.Invoke(id, enable, showPanelOnly);
    }

    /// <summary>
    /// Lets other code trigger the same flow as the random-opponent button, through
    /// RandomOpponentButtonClicked.
    /// </summary>
    public static void RaiseOnQuickGameButtonClicked()
    {
        OnQuickGameButtonClicked?.Invoke();
    }

    //*******************************************
    //**          Private Methods              **
    //*******************************************
    private void Awake()
    {
        // Every subscription below is undone in OnDestroy, except the message-of-the-day tracking
        // one, which OnDisable removes.
        instance = this;
        // A game update arrives as (MpListType, MultiPlayerGame) arguments and is turned into a
        // panel by CreateMpGamePanel.
        GameEvents.onSuccessfullMpgameUpdate += CreateMpGamePanel;
        GameEvents.OnBestMatchListRefresh += CheckAndShowBestMatchSection;
        onSuccessfullPanelRemoval += RemoveEntrtyFromPanelContainerMap;
        // An engine-wide reset only drops references here. The rebuild happens on the next
        // PostShow.
        PSEngineEvents.onAllEntitiesReset += ResetHomeScreen;
        PSAppLifecycleEvents.OnApplicationResumed += OnApplicationResumed;
        OnHighlightYourMovePanel += HighLightYourMovePanel;
        SoloSeriesManager.OnSoloSeriesSetupComplete += CheckAndRefreshSoloSeriesPanel;
        // A day change forces a full repopulate through OnDayChangeEvent.
        PSEngineEvents.RegisterForDayChange(OnDayChangeEvent);
        SoloSeriesFTUEPopup.OnSoloSeriesFtuePopupShown += CheckAndAdjustHomeScreenScroll;
        MotdDataManager.OnNewMotdAssigned += FireNewMotdAssignTracking;
        OnQuickGameButtonClicked += RandomOpponentButtonClicked;
        QuickGameButtonFtuePopup.onQuickGameButtonPositionRequested += QuickGameButtonPositionRequested;
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Runs every time the screen is shown. It registers the view, chooses between building and
    /// repopulating, then handles scroll, tracking and the toaster. The base PostShow runs one
    /// frame later.
    /// </summary>
    public override void PostShow()
    {
        mpGameDataManager = MultiplayerGameDataManager.instance;
        // Reset on each show so that button placement is decided only by the current state of the
        // quick-game FTUE.
        _showButtonPanelAboveYourMove = false;
        
        if (LastScreenShownTimes.Instance != null)
        {
            LastScreenShownTimes.Instance.IncrementTotalShownCountForScreen<HomeScreen>();
        }

        // The first-view FTUE is marked as played once the screen has been shown more than once.
        // Until then, ReArrangeYourMoveListNew can keep new games hidden under an action-required
        // header.
        if (!FTUEManager.Instance.isFTUEPlayed("FTUE_HOME_SCREEN_FIRST_VIEW") && LastScreenShownTimes.Instance.GetTotalShownCountForScreen<HomeScreen>() > 1)
        {
            FTUEManager.Instance.SetFTUEPlayed("FTUE_HOME_SCREEN_FIRST_VIEW");
        }

        if (QuickGameButtonFtuePopup.CheckPopupRequirements())
        {
            _showButtonPanelAboveYourMove = true;
        }
        
        // After a reset the containers are recreated. MakePanels already ends with
        // RepopulateContent, and screenViewCount is not incremented on this path.
        if (isReset)
        {
            isReset = false;
            MakePanels();
            CheckAndSetResultMpGameViewCount();
        }
        else
        {
            // On the very first show the containers are built once, and screenChanged stays false,
            // so the repopulate below does not destroy result panels or pseudo-declined games.
            if (screenViewCount == 0)
            {
                MakePanels();
                screenChanged = false;
            }
            else
            {
                //Screen is being repopulated
                screenChanged = true;
            }
        
            // Each show counts one more view on every won and lost game, including views that
            // follow a reset.
            CheckAndSetResultMpGameViewCount();
            screenViewCount++;
            // With screenChanged true on revisits, this pass also clears result panels, re-sorts
            // completed games and refreshes the message of the day.
            RepopulateContent();
        }

        if (EventsManager.Instance != null)
        {
            EventsManager.Instance.CheckEventRequirements();
        }

        SetScroll();
        SendHomeScreenGamesTracking();
        CheckAndShowDbhToaster();
            
        // Deferred to the end of the frame, so the base class's post-show work, including any
        // automatic popups, runs after layout is rebuilt.
        StartCoroutine(TriggerPostShowAutoPopups());
    }

    private void SetScroll()
    {
        // 1 is the top of a Unity ScrollRect, so every show starts scrolled to the top.
        _scrollRect.verticalNormalizedPosition = 1;
    }

    private IEnumerator TriggerPostShowAutoPopups()
    {
        yield return new WaitForEndOfFrame();
        base.PostShow();
    }

    private void SendHomeScreenGamesTracking()
    {
        // Tracking reads the counts of the panels currently in the containers, so it must run
        // after the repopulate above.
        CalculateTrackingParams();
        // Only a 1 or 0 flag is sent, however many message-of-the-day panels or tags were counted.
        int motdTag = _trackingParams.motdGames > 0 ? 1: 0; 
        Track.TrackCounter("main", "footer", "game", "view", _trackingParams.YourMoveGames.ToString(), _trackingParams.TheirMoveGames.ToString(), _trackingParams.ResultsGames.ToString());
        Track.TrackCounter("your_move", "", "games_split", _trackingParams.realPlayerGames.ToString(),
            _trackingParams.instantBotGames.ToString(), _trackingParams.shortBotGames.ToString(), _trackingParams.longBotGames.ToString());
        // The third value is the remainder of your-move games. For example, with 6 counted games,
        // 2 new requests and 1 automatic start, it is 6 - (2 + 1) = 3.
        Track.TrackCounter("your_move", "", "status_split",
            _trackingParams.newGameRequests.ToString(), _trackingParams.autoGameStarts.ToString(), (_trackingParams.YourMoveGames - (_trackingParams.newGameRequests + _trackingParams.autoGameStarts)).ToString(), motdTag.ToString());
    }

    /// <summary>
    /// Gathers won and lost games from the data manager and bumps each game's
    /// ResultPanelHomeScreenViewCount by one. A list type with no dictionary key adds nothing.
    /// </summary>
    private void CheckAndSetResultMpGameViewCount()
    {
        List<MultiPlayerGame> resultedGames = new List<MultiPlayerGame>();
        if (mpGameDataManager.MpGameDictionary.ContainsKey(MpListType.WON_GAMES))
        {
            resultedGames.AddRange(mpGameDataManager.MpGameDictionary[MpListType.WON_GAMES]);
        }

        if (mpGameDataManager.MpGameDictionary.ContainsKey(MpListType.LOST_GAMES))
        {
            resultedGames.AddRange(mpGameDataManager.MpGameDictionary[MpListType.LOST_GAMES]);
        }

        int count = resultedGames.Count;
        for (int i = 0; i < count; i++)
        {
            MultiPlayerGame mpGame = resultedGames[i];
            mpGame.ResultPanelHomeScreenViewCount++;
        }
    }
    /// <summary>
    /// True only if every check passes. The RateUsPopup was last shown at least 72 hours ago
    /// according to PSUtil's sync check. Today at least one game was won and one turn was played.
    /// The last rated build is older than the current version code. At least one day has passed
    /// since install. It returns false if the engagement metrics or game instance is missing.
    /// </summary>
    private bool CanShowRateUsPopup()
    {
        if (LastScreenShownTimes.Instance == null)
        {
            return false;
        }

        long lastRateUsPopupShownTs = LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<RateUsPopup>();

        return
            EngagementMetrics.Instance != null && Game.GameInstance != null &&
            EngagementMetrics.Instance.GetTotalGamesWonToday() >= 1 &&
            EngagementMetrics.Instance.GetTotalTurnsPlayedToday() >= 1 &&
            PSUtil.PassesBasicSyncChecks(lastRateUsPopupShownTs, 72 * Constants.SECONDS_IN_AN_HOUR) && Game.GameInstance.LastRatedBuildVersion < Util.GetVersionCode() && Game.GameInstance.CalculateDaysSinceInstall() >= 1;
    }

    /// <summary>
    /// Creates containers and panels in data order. The final on-screen order is set later by
    /// FillContent, and each CreateMpGamePanel call repopulates only while the home screen is on
    /// top.
    /// </summary>
    private void MakePanels()
    {
        // The carousel is a fixed serialized object, so this call only re-parents it into the
        // scroll content.
        CheckAndShowHomeBannerCarousel();

        CreateMovePanels(MpListType.WON_GAMES);
        CreateMovePanels(MpListType.LOST_GAMES);
        CreateMovePanels(MpListType.YOUR_MOVE);
        CheckAndShowMotdPanel();
        CheckAndShowBestMatchSection();
        CheckAndShowButtonPanel();
        CreateMovePanels(MpListType.THIER_MOVE);
        CreateMovePanels(MpListType.COMPLETED_GAMES);
        CheckAndShowSoloSeriesPanel();
        // Ensures one full repopulate even when none of the calls above created a panel.
        RepopulateContent();
    }

    /// <summary>
    /// Moves the button panel into the scroll content and picks which button it shows. When Daily
    /// Bingo Hunt is unlocked, its button replaces the Facebook button; otherwise the Facebook
    /// button is shown with the two tracking callbacks.
    /// </summary>
    private void CheckAndShowButtonPanel()
    {
        buttonPanel.transform.SetParent(scrollContentTransform, false);
        buttonPanel.SetActive(true);
        if (DbhDataManager.instance.IsDailyBingoHuntUnlocked())
        {
            dbhHomeScreenButton.gameObject.SetActive(true);
            dbhHomeScreenButton.Init();
            facebookButton.gameObject.SetActive(false);
        }
        else
        {
            dbhHomeScreenButton.gameObject.SetActive(false);
            facebookButton.gameObject.SetActive(true);
            facebookButton.Init(OnFbClickTracking, OnFriendsClickTracking);
        }
        // The random-opponent button is initialised on every call, whichever branch ran.
        randomOpponentButton.Init();
    }

    private void OnFbClickTracking()
    {
        Track.TrackCounter("main", "footer", "game", "fb_connect");
    }

    private void OnFriendsClickTracking()
    {
        Track.TrackCounter("main", "footer", "game", "friends");
    }

    /// <summary>
    /// Creates a your-move panel for the current message of the day. It does nothing if the manager
    /// or the message is missing.
    /// </summary>
    private void CheckAndShowMotdPanel()
    {
        Motd motd = null;
        if (MotdDataManager.instance != null)
        {
            motd = MotdDataManager.instance.GetMotd();
        }

        if (motd == null)
        {
            return;
        }

        CreateMpGamePanel(motd);
    }

    /// <summary>
    /// Sends the sizes of the friends list and the server random-player list. Each count is 0 when
    /// its source is null.
    /// </summary>
    private void SendMotdDebugTracking()
    {
        var friendsCount = 0;
        if (FriendsDataManager.FriendsDataManagerInstance.PSFriendsList != null)
        {
            friendsCount = FriendsDataManager.FriendsDataManagerInstance.PSFriendsList.Count;
        }

        var randomCount = 0;
        if (RandomPlayersDataManager.instance != null && RandomPlayersDataManager.instance.GetRandomPlayersFromServer() != null)
        {
            randomCount = RandomPlayersDataManager.instance.GetRandomPlayersFromServer().Count;
        }

        Track.TrackCounter("debug", "motd", friendsCount.ToString(), "", randomCount.ToString());
    }
    
    /// <summary>
    /// Creates one panel per game of the given list type. A missing manager, id dictionary or list
    /// key means no panels.
    /// </summary>
    private void CreateMovePanels(MpListType mpListType)
    {
        if (mpGameDataManager == null || mpGameDataManager.MpGameIdDictionary == null || !mpGameDataManager.MpGameIdDictionary.ContainsKey(mpListType))
        {
            return;
        }

        // Iterates over a copy, so panel creation can change the manager's list without disturbing
        // this loop.
        List<MultiPlayerGame> mpGameList = new List<MultiPlayerGame>(mpGameDataManager.MpGameDictionary[mpListType]);
        int count = mpGameList.Count;
        for (int i = 0; i < count; i++)
        {
            CreateMpGamePanel(mpListType, mpGameList[i]);
        }
    }

    /// <summary>
    /// Adds the solo series panel when its FTUE can still be shown. After the intro FTUE has been
    /// played, it adds the panel only while the series is active.
    /// </summary>
    private void CheckAndShowSoloSeriesPanel()
    {
        bool createSoloSeriesYourMovePanel = false;
        if (SoloSeriesManager.instance.CanShowFtue())
        {
            createSoloSeriesYourMovePanel = true;
        }
        else if (FTUEManager.Instance.isFTUEPlayed("FTUE_Solo_series_intro") && SoloSeriesManager.instance.IsSoloSeriesActive())//when feature enabled second time
        {
            createSoloSeriesYourMovePanel = true;
        }

        if (createSoloSeriesYourMovePanel)
        {
            CreateMpGamePanel(MpListType.SOLO_BOT_GAMES);
        }
    }

    /// <summary>
    /// Shared dispatcher for direct calls and for game-update events. (MpListType, game) picks a
    /// container by list type, and a lone Motd goes to the your-move container. Any panel created
    /// here triggers a repopulate.
    /// </summary>
    private void CreateMpGamePanel(params object[] args)
    {
        bool repopulateNeeded = false;
        if (args[0] is MpListType)
        {
            MpListType mpListType = (MpListType)args[0];
            MultiPlayerGame mpGame = null;
            // The game argument is optional. Solo series calls pass only the list type, so mpGame
            // stays null.
            if (args.Length >= 2 && args[1] != null && args[1] is MultiPlayerGame)
            {
                mpGame = (MultiPlayerGame)args[1];
            }

            // Solo series panels skip the offline check, because they have no game object to test.
            if (mpListType != MpListType.SOLO_BOT_GAMES && MultiplayerGameDataManager.instance.IsGameOffline(mpGame))
            {
                //Game is offline, dont create panel
                return;
            }

            // List types not named here create nothing and cause no repopulate.
            switch (mpListType)
            {
                case MpListType.YOUR_MOVE:
                    CreateYourMoveGamePanel(mpGame);
                    repopulateNeeded = true;
                    break;
                case MpListType.THIER_MOVE:
                    CreateTheirMoveGamePanel(mpGame);
                    repopulateNeeded = true;
                    break;
                case MpListType.WON_GAMES:
                case MpListType.LOST_GAMES:
                    CreateResultGamePanel(mpGame);
                    repopulateNeeded = true;
                    break;

                case MpListType.COMPLETED_GAMES:
                    CreateCompletedGamePanel(mpGame);
                    repopulateNeeded = true;
                    break;
                // The (null, SoloSeriesPanel) pair is the form CreateSoloSeriesGamePanel needs to
                // read the panel type from its second argument.
                case MpListType.SOLO_BOT_GAMES:
                    CreateSoloSeriesGamePanel(null, MovePanelType.SoloSeriesPanel);
                    repopulateNeeded = true;
                    break;
                
            }
        }

        else if (args[0] is Motd)
        {
            Motd motd = (Motd)args[0];
            CreateYourMoveGamePanel(motd);
            repopulateNeeded = true;
        }

        // RepopulateContent still returns early unless the home screen is the top screen.
        if (repopulateNeeded)
        {
            RepopulateContent();
        }
    }

    /// <summary>
    /// Shows the best-match section when the local best-match list has players. The container is
    /// created once and then re-parented and re-initialised with the fresh list on every call.
    /// </summary>
    private void CheckAndShowBestMatchSection()
    {
        // The list is copied, so the count check below works on a snapshot and never sees null.
        List<ProfileData> bestMatchRandomPlayerList = new List<ProfileData>(RandomPlayersDataManager.instance.GetLocalBestMatchList(false));

        if (bestMatchRandomPlayerList == null || bestMatchRandomPlayerList.Count == 0)
        {
            return;
        }

        // Instantiated without a parent; the SetParent below places it in the scroll content at
        // the end of the current children.
        if (bestMatchContainer == null)
        {
            bestMatchContainer = Instantiate(BestMatchContainerPrefabGetter);
        }

        bestMatchContainer.transform.SetParent(scrollContentTransform, false);
        bestMatchContainer.SetActive(true);
        bestMatchContainer.GetComponent<BestMatchContainer>().Init(bestMatchRandomPlayerList);

    }

    /// <summary>
    /// Rebuilds the visible order of the scroll content. It is skipped entirely when another
    /// tweened screen is on top, so updates that arrive while hidden wait for the next PostShow or
    /// a forced refresh.
    /// </summary>
    private void RepopulateContent()
    {
        if (!PSScreenManager.IsTopTweenedScreenOfType(typeof(HomeScreen)))
        {
            return;
        }

        // Every child is parked first, so FillContent can append sections one by one in a fixed
        // order; SetParent adds each as the last child.
        EmptyContent();
        FillContent();
        // Listeners run after the new order is in place but before the layout rebuild below.
        RaiseOnListRepopulationComplete();
        ToggleBorderLine();

        // Forces sizes and positions to update within this frame, so the scroll and FTUE position
        // checks that follow see the new layout.
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollContentTransform.GetComponent<RectTransform>());

    }

    /// <summary>
    /// Moves children from the last index down to the first into the hidden holder. Each SetParent
    /// removes the child from the scroll content, so index contentCount - 1 is always the current
    /// last child.
    /// </summary>
    private void EmptyContent()
    {
        int contentCount = scrollContentTransform.childCount;
        while (contentCount > 0)
        {
            GameObject child = scrollContentTransform.transform.GetChild(contentCount - 1).gameObject;
            if (child != null)
            {
                child.SetActive(false);
                child.transform.SetParent(hiddenGameObjectCollection, false);
                contentCount--;
            }
        }
    }

    /// <summary>
    /// Appends sections in display order: carousel, results, optional button panel, your move,
    /// optional button panel, best match, optional button panel, their move, completed, and the
    /// empty panel. The three button-panel conditions are chosen so that exactly one of them is
    /// true.
    /// </summary>
    private void FillContent()
    {
        // A runtime value of 1 puts the button panel above the your-move section once Daily Bingo
        // Hunt is unlocked.
        bool isDbhHomescreenRuntime = RuntimeWrapper.DailyBingoHuntRuntimes.dbhHomeScreen == 1;
        
        // These run before any section is placed, because they destroy or re-order panels inside
        // the result, completed and your-move containers.
        ReArrangeResultAndCompletedSection();

        CheckAndRefreshSoloSeriesPanel();
        ReArrangeYourMoveListNew();
        CheckAndShowHomeBannerCarousel();
        CheckAndShowResultSection();
        // The quick-game FTUE flag wins on its own. With the flag off, unlocked Daily Bingo Hunt
        // with runtime 1 also places the button panel above your move.
        if ((DbhDataManager.instance.IsDailyBingoHuntUnlocked() && isDbhHomescreenRuntime) || _showButtonPanelAboveYourMove)
        {
            CheckAndShowButtonPanel();
        }
        CheckAndShowYourMoveSection();
        CheckAndRefreshMotd();
        // Unlocked Daily Bingo Hunt with runtime 0 and no flag places the button panel between
        // your move and best match.
        if (DbhDataManager.instance.IsDailyBingoHuntUnlocked() && !isDbhHomescreenRuntime && !_showButtonPanelAboveYourMove)
        {
            CheckAndShowButtonPanel();
        }
        CheckAndShowBestMatchSection();
        // Locked Daily Bingo Hunt with no flag places the button panel after best match.
        if (!DbhDataManager.instance.IsDailyBingoHuntUnlocked() && !_showButtonPanelAboveYourMove)
        {
            CheckAndShowButtonPanel();
        }
        CheckAndShowTheirMoveSection();
        CheckAndShowCompletedSection();

        // The empty panel is always re-added and moved last, so it sits at the bottom of the list.
        emptyPanel.transform.SetParent(scrollContentTransform, false);
        emptyPanel.transform.SetAsLastSibling();
        emptyPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the result container only when it holds at least one child. An empty container stays
    /// parked in the hidden holder, because EmptyContent already moved it there.
    /// </summary>
    private void CheckAndShowResultSection()
    {
        if (resultGamePanelContainer != null)
        {
            MovePanelContainer resultPanelContainer = resultGamePanelContainer.GetComponent<MovePanelContainer>();
            // childCount counts hidden panels too, so a container whose panels are all inactive is
            // still shown.
            if (resultPanelContainer == null || resultPanelContainer.PanelContainer.childCount == 0)
            {
                resultGamePanelContainer.SetActive(false);
            }
            else
            {
                resultGamePanelContainer.transform.SetParent(scrollContentTransform, false);
                resultGamePanelContainer.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Same rule as the result section, applied to the your-move container.
    /// </summary>
    private void CheckAndShowYourMoveSection()
    {
        if (yourMovePanelContainer != null)
        {
            MovePanelContainer yourMovePanelContainerScript = yourMovePanelContainer.GetComponent<MovePanelContainer>();
            if (yourMovePanelContainerScript == null || yourMovePanelContainerScript.PanelContainer.childCount == 0)
            {
                yourMovePanelContainer.SetActive(false);
            }
            else
            {
                yourMovePanelContainer.transform.SetParent(scrollContentTransform, false);
                yourMovePanelContainer.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Same rule as the result section, applied to the their-move container.
    /// </summary>
    private void CheckAndShowTheirMoveSection()
    {
        if (theirMovePanelContainer != null)
        {
            MovePanelContainer theirMovePanelContainerScript = theirMovePanelContainer.GetComponent<MovePanelContainer>();
            if (theirMovePanelContainerScript == null || theirMovePanelContainerScript.PanelContainer.childCount == 0)
            {
                theirMovePanelContainer.SetActive(false);
            }
            else
            {
                theirMovePanelContainer.transform.SetParent(scrollContentTransform, false);
                theirMovePanelContainer.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Same rule as the result section, applied to the completed container.
    /// </summary>
    private void CheckAndShowCompletedSection()
    {
        if (completedGamePanelContainer != null)
        {
            MovePanelContainer completedPanelContainer = completedGamePanelContainer.GetComponent<MovePanelContainer>();
            if (completedPanelContainer == null || completedPanelContainer.PanelContainer.childCount == 0)
            {
                completedGamePanelContainer.SetActive(false);
            }
            else
            {
                completedGamePanelContainer.transform.SetParent(scrollContentTransform, false);
                completedGamePanelContainer.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The carousel has no empty check and is always shown.
    /// </summary>
    private void CheckAndShowHomeBannerCarousel()
    {
        homeBannerCarousel.transform.SetParent(scrollContentTransform, false);
        homeBannerCarousel.SetActive(true);
    }

    /// <summary>
    /// Adds a your-move game or message-of-the-day panel, creating the container on first use. The
    /// container is named because ToggleBorderLine uses names to tell containers apart.
    /// </summary>
    private void CreateYourMoveGamePanel(params object[] args)
    {
        if (yourMovePanelContainer == null)
        {
            CreateMpGamePanelContainer(ref yourMovePanelContainer);
            yourMovePanelContainer.name = "YourMoveContainer";
        }

        // The panel type comes from the arguments as given. A result of None creates no panel, but
        // the container created above stays.
        MovePanelType movePanelType = MultiPlayerGame.GetMovePanelTypeFromMpGame(args);

        if (movePanelType == MovePanelType.None)
        {
            return;
        }

        // Only the first container recorded for a type is kept, so later calls for the same type
        // do not move the mapping.
        AddEntryInPanelTypePanelConatinerMap(movePanelType, yourMovePanelContainer);
        yourMovePanelContainer.GetComponent<MovePanelContainer>().CreateYourMovePanel(args[0], movePanelType);

    }

    /// <summary>
    /// Like CreateYourMoveGamePanel, but the panel type is passed explicitly as (null, type). Any
    /// other argument shape leaves the type as None.
    /// </summary>
    private void CreateSoloSeriesGamePanel(params object[] args)
    {
        if (yourMovePanelContainer == null)
        {
            CreateMpGamePanelContainer(ref yourMovePanelContainer);
            yourMovePanelContainer.name = "YourMoveContainer";
        }

        MovePanelType movePanelType = MovePanelType.None;
        // Only the exact two-argument form with a null first argument is accepted.
        if (args.Length == 2 && args[0] == null)
        {
            movePanelType = (MovePanelType)args[1];
        }

        AddEntryInPanelTypePanelConatinerMap(movePanelType, yourMovePanelContainer);
        yourMovePanelContainer.GetComponent<MovePanelContainer>().CreateYourMovePanel(args[0], movePanelType);
        // The recorded creation time is what CheckAndRefreshSoloSeriesPanel compares against the
        // current day.
        SoloSeriesManager.instance.SetSoloSeriesYourMovePanelCreationTs();

    }

    /// <summary>
    /// Adds a their-move panel for the game, creating and naming the container on first use.
    /// </summary>
    private void CreateTheirMoveGamePanel(MultiPlayerGame mpGame)
    {
        if (theirMovePanelContainer == null)
        {
            CreateMpGamePanelContainer(ref theirMovePanelContainer);
            theirMovePanelContainer.name = "TheirMoveContainer";
        }

        // The map entry lets a later removal event find this container, and lets
        // GetPanelContainerChildCount count its panels.
        AddEntryInPanelTypePanelConatinerMap(MovePanelType.TheirMovePanel, theirMovePanelContainer);
        theirMovePanelContainer.GetComponent<MovePanelContainer>().CreateTheirMovePanel(mpGame);
    }

    /// <summary>
    /// Won and lost games share this one result container.
    /// </summary>
    private void CreateResultGamePanel(MultiPlayerGame mpGame)
    {
        if (resultGamePanelContainer == null)
        {
            CreateMpGamePanelContainer(ref resultGamePanelContainer);
            resultGamePanelContainer.name = "ResultContainer";
        }

        AddEntryInPanelTypePanelConatinerMap(MovePanelType.ResultPanel, resultGamePanelContainer);
        resultGamePanelContainer.GetComponent<MovePanelContainer>().CreateResultGamePanel(mpGame);
    }

    /// <summary>
    /// Adds a completed-game panel, creating and naming the container on first use.
    /// </summary>
    private void CreateCompletedGamePanel(MultiPlayerGame mpGame)
    {
        if (completedGamePanelContainer == null)
        {
            CreateMpGamePanelContainer(ref completedGamePanelContainer);
            completedGamePanelContainer.name = "CompletedContainer";
        }

        AddEntryInPanelTypePanelConatinerMap(MovePanelType.CompletedPanel, completedGamePanelContainer);
        completedGamePanelContainer.GetComponent<MovePanelContainer>().CreateCompletedGamePanel(mpGame);
    }

    /// <summary>
    /// Records which container holds panels of a given type. Duplicate types are ignored, so the
    /// first container wins until the entry is removed.
    /// </summary>
    private void AddEntryInPanelTypePanelConatinerMap(MovePanelType movePanelType, GameObject movePanelContainer)
    {
        if (!movepanelTypeMovePanelContainerMap.ContainsKey(movePanelType))
        {
            movepanelTypeMovePanelContainerMap[movePanelType] = movePanelContainer;
        }
    }

    /// <summary>
    /// Static hooks shared across the app. The private ones are reached only through the Raise
    /// methods above; the public ones can be invoked or subscribed to directly.
    /// </summary>
    private delegate void OnSuccessfullPanelRemoval(params object[] args);
    private static OnSuccessfullPanelRemoval onSuccessfullPanelRemoval;
    public static System.Action OnListRepopulationComplete;
    private static System.Action OnGamesCreatedFtueComplete;
    public static System.Action<string, bool, bool> OnHighlightYourMovePanel;
    private static System.Action OnQuickGameButtonClicked;

    /// <summary>
    /// Handles a removal event. If the recorded container was destroyed, its stale entry is
    /// dropped. Otherwise the header text is refreshed, and once no children remain the entry is
    /// removed and the container is hidden.
    /// </summary>
    private void RemoveEntrtyFromPanelContainerMap(params object[] args)
    {
        // Events whose first argument is not a MovePanelType are ignored.
        if (args[0] is MovePanelType)
        {
            MovePanelType movePanelType = (MovePanelType)args[0];
            if (movepanelTypeMovePanelContainerMap.ContainsKey(movePanelType))
            {
                GameObject movePanelContainer = null;
                movepanelTypeMovePanelContainerMap.TryGetValue(movePanelType, out movePanelContainer);
                // A destroyed Unity object compares equal to null, so this also catches containers
                // destroyed elsewhere.
                if (movePanelContainer == null)
                {
                    movepanelTypeMovePanelContainerMap.Remove(movePanelType);
                    return;
                }
                MovePanelContainer movePanelConatiner = movePanelContainer.GetComponent<MovePanelContainer>();
                if (movePanelConatiner != null)
                {
                    movePanelConatiner.InitHeaderText(movePanelType);
                    // Removing the entry means the next panel of this type records its container
                    // again through AddEntryInPanelTypePanelConatinerMap.
                    if (movePanelConatiner.PanelContainer.childCount == 0)
                    {
                        movepanelTypeMovePanelContainerMap.Remove(movePanelType);
                        movePanelContainer.SetActive(false);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Instantiates the shared prefab under the scroll content and writes it back through ref into
    /// whichever container field the caller passed.
    /// </summary>
    private void CreateMpGamePanelContainer(ref GameObject panelContainer)
    {
        panelContainer = Instantiate(MovesPanelContainerPrefabGetter, scrollContentTransform, false);
        panelContainer.SetActive(true);
    }

    /// <summary>
    /// Orders your-move panels to match the data manager's your-move list. It then applies FTUE
    /// visibility, places the message-of-the-day and solo series panels, sets the header, and on
    /// revisits removes pseudo-declined games. It needs the your-move container and the home screen
    /// on top.
    /// </summary>
    private void ReArrangeYourMoveListNew()
    {

        if (yourMovePanelContainer == null || !PSScreenManager.IsTopTweenedScreenOfType(typeof(HomeScreen)))
        {
            return;
        }

        MovePanelContainer yourMovePanelContainerScript = yourMovePanelContainer.GetComponent<MovePanelContainer>();
        List<MultiPlayerGame> yourMoveGameList = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();
        List<MultiPlayerGame> pseudoDeclineList = new List<MultiPlayerGame>();
        bool ftueAlreadyPlayed = FTUEManager.Instance.isFTUEPlayed("FTUE_HOME_SCREEN_FIRST_VIEW");
        bool addActionRequiredHeader = false;

        // Pseudo-declined games are collected before re-ordering, and handled at the end of the
        // method.
        foreach (MultiPlayerGame game in yourMoveGameList)
        {
            if (game.IsPseudoDecline)
            {
                pseudoDeclineList.Add(game);
            }
        }


        // listPosition advances only for games that have a live panel, so indices stay contiguous.
        // For example, with list [A, B, C] and no panel for B, A goes to index 0 and C to index 1.
        int listPosition = 0;
        for (int i = 0; i < yourMoveGameList.Count; i++)
        {
            MultiPlayerGame mpGame = yourMoveGameList[i];
            if (MovePanelContainer.GameIdPanelMap.TryGetValue(mpGame.GameId, out var movePanel))
            {
                if (movePanel != null)
                {
                    movePanel.transform.SetSiblingIndex(listPosition);
                    // A hidden game is revealed for good once the first-view FTUE has been played
                    // or the screen has been viewed more than once.
                    if (!mpGame.ShowMPGamePanel && (ftueAlreadyPlayed || screenViewCount > 1))
                    {
                        mpGame.ShowMPGamePanel = true;
                    }
                    movePanel.SetActive(mpGame.ShowMPGamePanel);
                    // Any game still hidden means the header should show the action-required
                    // count.
                    if (!mpGame.ShowMPGamePanel)
                    {
                        addActionRequiredHeader = true;
                    }
                    listPosition++;
                }
            }
        }


        // The message-of-the-day panel is looked up by its SyncId in the shared id-to-panel map,
        // the same map that holds game ids.
        Motd motd = MotdDataManager.instance.GetMotd();
        bool isFriend = false;
        
        if (motd != null)
        {
            if (MovePanelContainer.GameIdPanelMap.TryGetValue(motd.SyncId, out var movePanel))
            {
                if (movePanel != null)
                {
                    MotdPanel motdPanel = movePanel.GetComponent<MotdPanel>();
                    if (isFriend)
                    {
                        movePanel.transform.SetAsFirstSibling();
                        motdPanel.ToggleBorderLine(true);

                    }
                    else
                    {
                        movePanel.transform.SetAsLastSibling();
                        motdPanel.ToggleBorderLine(false);
                    }

                    if (ftueAlreadyPlayed || screenViewCount > 1)
                    {
                        movePanel.SetActive(true);
                    }
                    else
                    {
                        movePanel.SetActive(false);
                    }
                }
            }
        }

        // The solo series panel is found by the bot profile's RefId and pinned to the top or
        // bottom as ShouldShowSoloSeriesAtTop decides.
        if (SoloSeriesManager.instance.IsSoloSeriesActive())
        {
            bool showSoloSeriesAtTop = ShouldShowSoloSeriesAtTop();
            ProfileData botProfile = SoloSeriesManager.instance.GetSoloBotProfile(-1);
            // An empty RefId means no bot is assigned, so no placement is done.
            if (!String.IsNullOrEmpty(botProfile.RefId))
            {
                if (MovePanelContainer.GameIdPanelMap.TryGetValue(botProfile.RefId, out var movePanel))
                {
                    if (movePanel != null)
                    {
                        if (showSoloSeriesAtTop)
                        {
                            movePanel.transform.SetAsFirstSibling();
                        }
                        else
                        {
                            movePanel.transform.SetAsLastSibling();
                        }
                    }
                }
            }
        }

        // Before the first-view FTUE is played, the header is forced to show a count of 1 whenever
        // a game is hidden. The header is recomputed normally only when the view count is exactly
        // 2.
        if (!ftueAlreadyPlayed && addActionRequiredHeader)
        {
            yourMovePanelContainerScript.SetHardCodedHeaderCount(MovePanelType.YourMovePanel, 1);
        }
        else if (screenViewCount == 2)
        {
            yourMovePanelContainerScript.InitHeaderText(MovePanelType.YourMovePanel);
        }

        // Pseudo-declined games are removed only on revisits. On the very first build they stay
        // visible.
        if (screenChanged || screenViewCount > 1)
        {
            for (int i = pseudoDeclineList.Count, j = 0; j < i; j++)
            {
                MultiPlayerGame mpGame = pseudoDeclineList[j];
                // Each pseudo-declined game is marked as lost by decline before its panel is
                // removed and its state calls are made.
                mpGame.CurrentPlayer.GameCompletionStatus = MultiPlayerGame.GameCompletionType.LOSS_BY_DECLINE;

                if (MovePanelContainer.GameIdPanelMap.TryGetValue(mpGame.GameId, out var movePanel))
                {
                    if (movePanel != null)
                    {
                        // The panel is unparented first, because Destroy takes effect only at the
                        // end of the frame. Without that, container child counts taken later in
                        // this same pass would still include it.
                        movePanel.transform.SetParent(null);
                        Destroy(movePanel);
                    }
                }

                // Both calls pass false; their effect lives in MultiPlayerGame.
                mpGame.SetCurrentGameAsAccepted(false);
                mpGame.SetCurrentGameAsCompleted(false);
            }
        }
    }

    /// <summary>
    /// On revisits, empties the result container and re-orders the completed container by
    /// MultiPlayerGame.CompareToDecreasing. The first build, a missing result container, or another
    /// screen on top skips the whole method, completed sorting included.
    /// </summary>
    private void ReArrangeResultAndCompletedSection()
    {
        // A missing result container also skips the completed re-sort below.
        if (!screenChanged || resultGamePanelContainer == null || !PSScreenManager.IsTopTweenedScreenOfType(typeof(HomeScreen)))
        {
            return;
        }

        //Clear Result Panel GameObject List sync
        List<MovePanel> resultPanelList = new List<MovePanel>(resultGamePanelContainer.GetComponent<MovePanelContainer>().PanelContainer.GetComponentsInChildren<MovePanel>());
        // GetComponentsInChildren without arguments returns only active panels, so inactive result
        // panels are not touched here.
        int count = resultPanelList.Count;
        for (int i = 0; i < count; i++)
        {
            MultiPlayerGame mpGame = resultPanelList[i].MpGame;
            GameObject movePanel = resultPanelList[i].gameObject;
            movePanel.transform.SetParent(null);
            // Each game is passed to SetCurrentGameAsCompleted(false) before its result panel is
            // destroyed.
            mpGame.SetCurrentGameAsCompleted(false);

            Destroy(movePanel);
        }

        //Re arrange completed games
        if (completedGamePanelContainer != null)
        {
            // Completed panels are detached, sorted by their games, then re-attached. Re-parenting
            // appends each one as the last child, so sibling order follows the sorted list.
            resultPanelList = new List<MovePanel>(completedGamePanelContainer.GetComponent<MovePanelContainer>().PanelContainer.GetComponentsInChildren<MovePanel>());

            List<MultiPlayerGame> multiPlayerGames = new List<MultiPlayerGame>();
            // 1) move games from game panel to local data structures
            Dictionary<string, GameObject> gameIdGameObjectMap = new Dictionary<string, GameObject>();
            // Detaching every panel first lets the re-attach loop rebuild the order from an empty
            // container.
            for (int i = 0; i < resultPanelList.Count; i++)
            {
                MultiPlayerGame mpGame = resultPanelList[i].MpGame;
                GameObject movePanel = resultPanelList[i].gameObject;
                movePanel.transform.SetParent(null);

                if (mpGame != null)
                {
                    // The map is keyed by GameId. The sorted games are matched back to their panel
                    // objects through it.
                    gameIdGameObjectMap.Add(mpGame.GameId, movePanel);
                }

                multiPlayerGames.Add(mpGame);
            }

            //2) sort game panels
            multiPlayerGames.Sort(MultiPlayerGame.CompareToDecreasing);
            
            //3) re position game panels in sorted order
            for (int i = 0; i < multiPlayerGames.Count; i++)
            {
                // Each lookup puts the panel at the end. For example, games sorted as [C, A, B]
                // end up as children 0, 1 and 2 in that order.
                GameObject movePanel = gameIdGameObjectMap[multiPlayerGames[i].GameId];
                movePanel.transform.SetParent(completedGamePanelContainer.GetComponent<MovePanelContainer>().PanelContainer.transform);
            }
        }
    }

    /// <summary>
    /// Engine reset handler. It drops container references and the type map without destroying any
    /// objects, and sets isReset so the next PostShow recreates everything through MakePanels.
    /// </summary>
    private void ResetHomeScreen(params object[] args)
    {
        yourMovePanelContainer = null;
        theirMovePanelContainer = null;
        resultGamePanelContainer = null;
        completedGamePanelContainer = null;
        movepanelTypeMovePanelContainerMap = new Dictionary<MovePanelType, GameObject>();

        isReset = true;
    }

    /// <summary>
    /// Starts a new instant bot game from a random bot profile. Under the onboarding experiment, if
    /// the first your-move game is the FTUE game, that game is opened instead and no game is
    /// created.
    /// </summary>
    public void RandomOpponentButtonClicked()
    {
        Track.TrackCounter("main", "footer", "game", "instant_game");
        string source = "random";
        string type = "main";
        string deeplinkData = string.Empty;
        MultiplayerGameDataManager mpGameDataManager = MultiplayerGameDataManager.instance;
        List<MultiPlayerGame> yourMoveMpGames = mpGameDataManager.GetYourMoveMpGamesList();
        // Only index 0 of the your-move list is checked for the FTUE game.
        if (Experiments.OnboardingChanges > 0 && yourMoveMpGames.Count > 0 && yourMoveMpGames[0].IsFTUEGame)
        {
            GameEvents.RaiseOnMultiplayerGameClicked(yourMoveMpGames[0]);
            return;
        }
        // No bot available means the click only sends tracking.
        ProfileData randomInstantBotPd = mpGameDataManager.GetRandomBotToPlay();

        if (randomInstantBotPd == null)
        {
            return;
        }
        
        MultiPlayerGame.BotGameType botGameType = MultiPlayerGame.BotGameType.BOT_INSTANT;
        // A BotResponse value of 2 creates the game with bot type NONE instead of BOT_INSTANT.
        if (Experiments.BotResponse == 2)
        {
            botGameType = MultiPlayerGame.BotGameType.NONE;
        }
        MultiPlayerGame.CreateNewGame(randomInstantBotPd, MultiPlayerGame.GameType.BOT, botGameType, true,
            MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, true, false,
            MultiPlayerGame.GameboardGridType.GbDefault, false, false, source, type, deeplinkData);
    }

    /// <summary>
    /// Toggles the border line once per distinct container. Several panel types can map to the same
    /// your-move container, and those repeats are skipped by container name.
    /// </summary>
    private void ToggleBorderLine()
    {
        List<string> containerList = new List<string>();
        // Each map value is assumed to be a live object, because its name and component are read
        // without a null check.
        foreach (KeyValuePair<MovePanelType, GameObject> pair in movepanelTypeMovePanelContainerMap)
        {
            if (containerList.Contains(pair.Value.name))
            {

                continue;
            }

            containerList.Add(pair.Value.name);
            MovePanelContainer movePanelContainer = pair.Value.GetComponent<MovePanelContainer>();
            movePanelContainer.ToggleBorderLine();
        }
    }

    /// <summary>
    /// Returns the child count of the your-move or their-move container. Any other list type, or a
    /// container not yet created, gives 0.
    /// </summary>
    private int GetPanelsCountFromListType(MpListType listType)
    {
        int count = 0;
        GameObject movePanelContainer = null;
        switch (listType)
        {
            case MpListType.YOUR_MOVE:
                movePanelContainer = yourMovePanelContainer;
                break;
            case MpListType.THIER_MOVE:
                movePanelContainer = theirMovePanelContainer;
                break;
        }

        // childCount includes inactive panels.
        if (movePanelContainer != null)
        {
            count = movePanelContainer.GetComponent<MovePanelContainer>().PanelContainer.childCount;
        }

        return count;
    }

    /// <summary>
    /// Counters for one tracking snapshot. They are rebuilt from scratch on every
    /// CalculateTrackingParams call.
    /// </summary>
    private struct TrackingParams
    {
        public int realPlayerGames;
        public int instantBotGames;
        public int shortBotGames;
        public int longBotGames;
        public int newGameRequests;
        public int autoGameStarts;
        public int YourMoveGames;
        public int TheirMoveGames;
        public int ResultsGames;
        public int motdGames;
    }

    /// <summary>
    /// Counts panels per section, then classifies the active your-move panels by opponent, bot
    /// speed, creation type and acceptance. Solo series and message-of-the-day panels are taken out
    /// of the your-move total.
    /// </summary>
    private void CalculateTrackingParams()
    {
        // A new struct zeroes every counter, so nothing carries over from the previous show.
        _trackingParams = new TrackingParams();
        if (theirMovePanelContainer != null)
        {
            _trackingParams.TheirMoveGames = theirMovePanelContainer.GetComponent<MovePanelContainer>().PanelContainer.childCount;
        }
        if (resultGamePanelContainer != null)
        {
            _trackingParams.ResultsGames = resultGamePanelContainer.GetComponent<MovePanelContainer>().PanelContainer.childCount;
        }
        if (yourMovePanelContainer != null)
        {
            _trackingParams.YourMoveGames = yourMovePanelContainer.GetComponent<MovePanelContainer>().PanelContainer.childCount;
            
            // childCount above includes hidden panels, but this list only has active ones, so
            // subtractions and splits cover only the visible panels.
            List<MovePanel> yourMovePanelList = new List<MovePanel>(yourMovePanelContainer.GetComponent<MovePanelContainer>().PanelContainer.GetComponentsInChildren<MovePanel>());
            foreach (MovePanel mp in yourMovePanelList)
            {
                // The solo series panel is still examined below if it carries a game.
                if (mp is SoloSeriesPanel)
                {
                    _trackingParams.YourMoveGames -= 1;
                }
                // A message-of-the-day panel both adds to motdGames and leaves the your-move
                // total. For example, 5 children with one solo series and one message-of-the-day
                // panel give YourMoveGames = 3.
                if (mp is MotdPanel)
                {
                    _trackingParams.motdGames++;
                    _trackingParams.YourMoveGames -= 1;
                }
                MultiPlayerGame mpGame = mp.MpGame;
                if (mpGame != null)
                {
                    if (MultiplayerGameDataManager.IsRealPlayerGame(mpGame.GetGameType))
                    {
                        _trackingParams.realPlayerGames++;
                    }
                    // A game panel with the message-of-the-day tag is counted as well, so
                    // motdGames can exceed the number of message-of-the-day panels.
                    if (mp.CanShowMOTDTag())
                    {
                        _trackingParams.motdGames++;
                    }
                    if (mpGame.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT)
                    {
                        _trackingParams.instantBotGames++;
                    }
                    if (mpGame.GetBotGameType == MultiPlayerGame.BotGameType.BOT_SHORT)
                    {
                        _trackingParams.shortBotGames++;
                    }
                    if (mpGame.GetBotGameType == MultiPlayerGame.BotGameType.BOT_LONG)
                    {
                        _trackingParams.longBotGames++;
                    }
                    // Counted as automatic only when it was started in the background and created
                    // by the current user's SyncId.
                    if (mpGame.CreationType == MultiPlayerGame.GameCreationType.SELF_STARTED_AUTOMATIC_IN_BACKGROUND && mpGame.CreatedBy == UserWrapper.Instance.SyncId)
                    {
                        _trackingParams.autoGameStarts++;
                    }
                    // A game the current player has not yet accepted counts as a new request.
                    if (!mpGame.CurrentPlayer.AcceptedGame)
                    {
                        _trackingParams.newGameRequests++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Snapshot filled by CalculateTrackingParams and read right after by
    /// SendHomeScreenGamesTracking.
    /// </summary>
    private TrackingParams _trackingParams;

    /// <summary>
    /// Repopulates when forced or when the sync check passes for the last refresh time with 600.
    /// Resume calls use the check, and day-change calls force the refresh.
    /// </summary>
    private void ForceRefreshScreen(bool forceRefresh = false)
    {
        // The OR means a forced call ignores the time check.
        if (PSUtil.PassesBasicSyncChecks(_lastForceRefreshTs, 600) || forceRefresh)
        {
            RepopulateContent();
            // The timestamp is updated even when RepopulateContent returned early because another
            // screen was on top.
            _lastForceRefreshTs = PSUtil.GetCurrentTimestamp();
        }
    }

    /// <summary>
    /// On revisits, brings the message-of-the-day panel in line with the manager. A changed SyncId
    /// re-keys the existing panel and re-initialises it; a container without a panel gets a new
    /// one; a missing container falls back to full creation.
    /// </summary>
    private void CheckAndRefreshMotd()
    {
        // On the first build, the panel was already made from the current message by MakePanels.
        if (!screenChanged || screenViewCount == 0)
        {
            return;
        }
        
        Motd newMotd = MotdDataManager.instance.GetMotd();
        if (newMotd == null)
        {
            return;
        }

        // The container is found through the type map, so it exists here only if a
        // message-of-the-day panel was recorded and not removed.
        movepanelTypeMovePanelContainerMap.TryGetValue(MovePanelType.MotdPanel, out var movePanelContainer);
        
        if (movePanelContainer != null)
        {
            MovePanelContainer movePanelConatiner = movePanelContainer.GetComponent<MovePanelContainer>();
            if (movePanelConatiner != null)
            {
                if (newMotd != null)
                {
                    // GetComponentInChildren without arguments finds only active panels.
                    MotdPanel motdPanel = movePanelContainer.GetComponentInChildren<MotdPanel>();
                    if (motdPanel != null)
                    {
                        string oldId = motdPanel.Motd.SyncId;
                        // An unchanged SyncId needs no work. The panel keeps its old data.
                        if (!newMotd.SyncId.Equals(oldId))
                        {
                            // Re-keying happens before Init, so the shared id map already points
                            // the new SyncId at this panel.
                            movePanelConatiner.ManuallyUpdateGameIdPanelMap(oldId, newMotd.SyncId, motdPanel.gameObject);
                            motdPanel.Init(newMotd);
                        }
                    }
                    else
                    {
                        movePanelConatiner.CreateYourMovePanel(newMotd);
                    }
                }
            }
        }
        else
        {
            // Without a container, this goes through CreateMpGamePanel, which also repopulates.
            CheckAndShowMotdPanel();
        }
    }
    

    /// <summary>
    /// Highlights or un-highlights the your-move panel with the given id. It does nothing when the
    /// your-move container or the solo series manager is missing.
    /// </summary>
    public void HighLightYourMovePanel(string id, bool enable, bool showPanelOnly)
    {
        if (yourMovePanelContainer != null && SoloSeriesManager.instance != null)
        {
            if (enable)
            {
                yourMovePanelContainer.GetComponent<MovePanelContainer>().HighlightGamePanel(id, showPanelOnly);
            }
            else
            {
                yourMovePanelContainer.GetComponent<MovePanelContainer>().RemoveHighlightPanel(id, showPanelOnly);
            }
            
        }
    }

    /// <summary>
    /// Keeps the solo series panel current while the series is active: it creates the panel if
    /// missing, otherwise re-keys it when the bot changed or a new day began, then re-initialises
    /// it.
    /// </summary>
    private void CheckAndRefreshSoloSeriesPanel()
    {
        if (!SoloSeriesManager.instance.IsSoloSeriesActive()) { return; }
        // A missing container counts the same as a missing panel.
        GameObject movePanel = yourMovePanelContainer != null ? yourMovePanelContainer.GetComponent<MovePanelContainer>().GetSoloSeriesPanel() : null;
        if (movePanel == null)
        {
            CheckAndShowSoloSeriesPanel();
        }
        else
        {
            MovePanel movePanelScript = movePanel.GetComponent<MovePanel>();
            if (movePanelScript != null)
            {
                string oldId = movePanelScript.OppProfileData.RefId;
                string newId = SoloSeriesManager.instance.GetSoloBotProfile(-1).RefId;
                DateTime soloBotPanelDateTime = PSUtil.ConvertTimestampToDateTime(SoloSeriesManager.instance.GetSoloSeriesYourMovePanelCreatedTs());
                DateTime currentDateTime = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());

                // Compares DayOfYear of the recorded creation time and now. For example, a panel
                // created on day 40 and checked on day 41 is re-keyed even if the bot RefId is the
                // same.
                if (!newId.Equals(oldId) || currentDateTime.DayOfYear != soloBotPanelDateTime.DayOfYear)
                {
                    //bot changed or day has surpassed while home screen was loaded
                    yourMovePanelContainer.GetComponent<MovePanelContainer>().ManuallyUpdateGameIdPanelMap(oldId, newId, movePanel);
                }
                // Init runs whether or not the id changed.
                movePanelScript.Init();
            }
        }

    }

    /// <summary>
    /// The solo series panel goes to the top while the series is incomplete and either the view
    /// count is within the runtime's main-screen view count or the your-move list has no more than
    /// MIN_REAL_PLAYER_GAMES_TO_SHOW_SOLO_SERIES_PANEL_AT_TOP non-bot games. It also goes to the
    /// top whenever the solo series FTUE popup is the topmost screen.
    /// </summary>
    public bool ShouldShowSoloSeriesAtTop()
    {
        bool soloSeriesAtTop = false;
        // For example, with a runtime count of 3 and screenViewCount 4, one real game keeps the
        // panel at the bottom, while zero real games put it on top.
        if (!SoloSeriesManager.instance.IsSoloSeriesComplete())
        {
            List<MultiPlayerGame> yourMoveList = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();
            int yourMoveCount = yourMoveList.Count;
            int yourMoveRealPlayerGamesCount = 0;
            for (int i = 0; i < yourMoveCount; i++)
            {
                MultiPlayerGame mpGame = yourMoveList[i];
                if (!mpGame.Bot)
                {
                    yourMoveRealPlayerGamesCount++;
                }
            }
            // View counts start at 1 on the first show, so a runtime value of 3 keeps the panel on
            // top for the first three views.
            if (screenViewCount <= RuntimeWrapper.SoloSeriesRuntime.mainScreenViewCount)
            {
                soloSeriesAtTop = true;
            }
            else if(yourMoveRealPlayerGamesCount <= MIN_REAL_PLAYER_GAMES_TO_SHOW_SOLO_SERIES_PANEL_AT_TOP)
            {
                soloSeriesAtTop = true;
            }
        }
        // This check runs even for a completed series, so the popup can always point at the panel.
        if (PSScreenManager.GetTopMostBaseScreen() is SoloSeriesFTUEPopup)
        {
            soloSeriesAtTop = true;
        }
        
        return soloSeriesAtTop;
    }

    /// <summary>
    /// The day-change argument is ignored; any day change forces a repopulate.
    /// </summary>
    private void OnDayChangeEvent(int dayChange)
    {
        ForceRefreshScreen(true);
    }

    /// <summary>
    /// Resume goes through the time check in ForceRefreshScreen.
    /// </summary>
    private void OnApplicationResumed()
    {
        ForceRefreshScreen();
    }

    /// <summary>
    /// Returns the solo series panel from the your-move container, or null when there is no
    /// container or no such panel.
    /// </summary>
    public GameObject GetSoloSeriesPanel()
    {
        GameObject soloSeriesPanel = null;
        if (yourMovePanelContainer != null)
        {
            soloSeriesPanel = yourMovePanelContainer.GetComponent<MovePanelContainer>().GetSoloSeriesPanel();
        }
        return soloSeriesPanel;
    }

    /// <summary>
    /// Tracks a newly assigned message of the day with the friend type and sanitised bot id of its
    /// SyncId, then sends the debug counts.
    /// </summary>
    private void FireNewMotdAssignTracking(Motd motd)
    {
        Track.TrackCounter("game", "motd", "assign", "main", FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(motd.SyncId), "", Util.SanitizeBotRefIdForTracking(motd.SyncId));
        SendMotdDebugTracking();
    }

    /// <summary>
    /// Clearing screenChanged means the next repopulate that is not part of a PostShow, such as a
    /// forced refresh, skips the revisit-only steps.
    /// </summary>
    private void OnDisable()
    {
        screenChanged = false;
        // This subscription is removed here rather than in OnDestroy.
        MotdDataManager.OnNewMotdAssigned -= FireNewMotdAssignTracking;
        base.OnDisable();
    }
    
    /// <summary>
    /// Mirrors the subscriptions made in Awake, so static events do not keep calling a destroyed
    /// screen.
    /// </summary>
    private void OnDestroy()
    {
        GameEvents.onSuccessfullMpgameUpdate -= CreateMpGamePanel;
        GameEvents.OnBestMatchListRefresh -= CheckAndShowBestMatchSection;
        onSuccessfullPanelRemoval -= RemoveEntrtyFromPanelContainerMap;
        PSEngineEvents.onAllEntitiesReset -= ResetHomeScreen;
        PSAppLifecycleEvents.OnApplicationResumed -= OnApplicationResumed;
        OnHighlightYourMovePanel -= HighLightYourMovePanel;
        SoloSeriesManager.OnSoloSeriesSetupComplete -= CheckAndRefreshSoloSeriesPanel;
        PSEngineEvents.UnregisterFromDayChange(OnDayChangeEvent);
        SoloSeriesFTUEPopup.OnSoloSeriesFtuePopupShown -= CheckAndAdjustHomeScreenScroll;
        OnQuickGameButtonClicked -= RandomOpponentButtonClicked;
        QuickGameButtonFtuePopup.onQuickGameButtonPositionRequested -= QuickGameButtonPositionRequested;
    }

    /// <summary>
    /// Gives the quick-game FTUE popup the world position of the random-opponent button.
    /// </summary>
    private Vector3 QuickGameButtonPositionRequested()
    {
        return randomOpponentButton.transform.position;
    }
    
    
    /// <summary>
    /// Runs the scroll adjustment in a coroutine, so it waits until the popup has been laid out.
    /// </summary>
    private void CheckAndAdjustHomeScreenScroll(GameObject popup)
    {
        StartCoroutine(CheckAndAdjustHomeScreenScrollForSoloSeriesFtue(popup));
    }

    /// <summary>
    /// After a frame, scrolls down if the solo series FTUE popup overlaps the solo series panel.
    /// The panel is assumed to exist at that point.
    /// </summary>
    private IEnumerator CheckAndAdjustHomeScreenScrollForSoloSeriesFtue(GameObject popup)
    {
        // Waiting for the end of the frame lets both rect transforms reach their final positions
        // before the overlap test.
        yield return new WaitForEndOfFrame();
        GameObject ftuePopup = popup;
        GameObject soloSeriesPanelObj = GetSoloSeriesPanel();
        RectTransform rect1 = ftuePopup.GetComponent<RectTransform>();
        RectTransform rect2 = soloSeriesPanelObj.GetComponent<RectTransform>();
        bool overlaps = ExtensionMethod.RectOverlaps(rect1, rect2);
        if (overlaps)
        {
            float currentNormalisedPos = _scrollRect.verticalNormalizedPosition;
            // Moves 0.2 toward the bottom (0) and clamps at 0. For example, 0.15 becomes -0.05,
            // which is clamped to 0.
            currentNormalisedPos -= 0.2f;
            if (currentNormalisedPos < 0)
            {
                currentNormalisedPos = 0;
            }
            _scrollRect.verticalNormalizedPosition = currentNormalisedPos;
        }
    }

    /// <summary>
    /// Counts the children of the container recorded for a panel type, inactive ones included. An
    /// unmapped type or a missing component gives 0.
    /// </summary>
    public int GetPanelContainerChildCount(MovePanelType movePanelType)
    {
        int count = 0;
        if (movepanelTypeMovePanelContainerMap.ContainsKey(movePanelType))
        {
            MovePanelContainer movePanelContainer = movepanelTypeMovePanelContainerMap[movePanelType].GetComponent<MovePanelContainer>();
            if (movePanelContainer != null && movePanelContainer.PanelContainer != null)
            {
                count = movePanelContainer.PanelContainer.transform.childCount;
            }
        }
        return count;
    }

    /// <summary>
    /// Shows the Daily Bingo Hunt toaster at most once per stored message, and only while the
    /// experiment is not 0.
    /// </summary>
    private void CheckAndShowDbhToaster()
    {
        if (Experiments.DailyBingoHunt == 0)
        {
            return;
        }

        // Clearing the string after showing it stops the toaster from appearing again on the next
        // show.
        if (!string.IsNullOrEmpty(DbhDataManager.toasterText))
        {
            UIController.instance.ShowToaster(DbhDataManager.toasterText, Toaster.Type.INFO, 1f);
            DbhDataManager.SetToasterString("");
        }
    }

    /// <summary>
    /// Parent of all visible sections. EmptyContent and FillContent move objects in and out of it
    /// on every repopulate.
    /// </summary>
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private Transform scrollContentTransform;
    [SerializeField]
    private GameObject homeBannerCarousel;
    /// <summary>
    /// Trailing filler that FillContent always puts last.
    /// </summary>
    [SerializeField]
    private GameObject emptyPanel;
    /// <summary>
    /// Parking parent for sections that are not shown. Empty containers stay here, inactive,
    /// between repopulates.
    /// </summary>
    [SerializeField]
    private Transform hiddenGameObjectCollection;
    /// <summary>
    /// Placed in one of three positions by FillContent, depending on Daily Bingo Hunt and the
    /// quick-game FTUE.
    /// </summary>
    [SerializeField]
    private GameObject buttonPanel;
    [SerializeField]
    private FacebookButton facebookButton;
    /// <summary>
    /// Reset to the top on each show, and nudged down for the solo series FTUE.
    /// </summary>
    [SerializeField] 
    private ScrollRect _scrollRect;
    /// <summary>
    /// Its position is also reported to the quick-game FTUE popup.
    /// </summary>
    [SerializeField]
    private RandomOpponentButton randomOpponentButton;
    [SerializeField]
    private DbhHomeScreenButton dbhHomeScreenButton;

    [Space]
    [Header("PREFAB REFERENCES")]
    private GameObject movesPanelContainerPrefab;

    /// <summary>
    /// With a value of 0, the real-game rule in ShouldShowSoloSeriesAtTop applies only when no
    /// non-bot your-move games exist.
    /// </summary>
    private const int MIN_REAL_PLAYER_GAMES_TO_SHOW_SOLO_SERIES_PANEL_AT_TOP = 0;
    private const int SHOW_BUTTON_PANEL_ABOVE_YOUR_MOVE = 1;
    /// <summary>
    /// Cached by BestMatchContainerPrefabGetter after its first load.
    /// </summary>
    private GameObject bestMatchContainerPrefab;

    //*******************************************
    //**          Private Variables            **
    //*******************************************

    private MultiplayerGameDataManager mpGameDataManager;

    /// <summary>
    /// Each container is created lazily by its Create method, named for ToggleBorderLine, and set
    /// back to null by ResetHomeScreen.
    /// </summary>
    private GameObject yourMovePanelContainer;
    private GameObject theirMovePanelContainer;
    private GameObject resultGamePanelContainer;
    private GameObject completedGamePanelContainer;
    /// <summary>
    /// Instantiated once from the best-match prefab, and re-initialised whenever the section is
    /// shown.
    /// </summary>
    private GameObject bestMatchContainer;
    //***********************************************
    //**            Private Variables              **
    //***********************************************

    [SerializeField]
    private RectTransform buttonPanelRectTransform;

    /// <summary>
    /// Set in PostShow when the quick-game FTUE popup's requirements pass. It then overrides the
    /// Daily Bingo Hunt rules and puts the button panel above the your-move section.
    /// </summary>
    private bool _showButtonPanelAboveYourMove = false;

}
