/*
 * Builds and runs a scrolling "more games" popup that offers the player panels for starting or
 * resuming games. When the popup is shown, PostShow picks one of two layouts by the your-move game
 * count. Each layout calls the CheckAndShow helpers, which all route through CreateMpGamePanel;
 * that method picks a prefab from the argument's type, instantiates it under scrollContent and
 * passes the same arguments to MovePanel.Init. Panels close the popup by raising the static
 * OnMoreGamesMovePanelClicked event, which Awake wires to HardwareBackButtonPressed and OnDestroy
 * unwires. The static IsMoreGamesPromptEnabled flag is shared with the panels: PostShow sets it
 * for the first-time prompt and DoBeforeHide clears it.
 */
using DG.Tweening;
using Newtonsoft.Json;
using ZallaVan;
using WellaLor;
using WELREREN;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameboardMoreGamesPopup : PopupScreen
{
    #region Serialized Fields

    [Space, Header("FOR ANIMATION ")]
    [SerializeField] private Image backgroundImage;
    [SerializeField] private GameObject panel;

    [Space, Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private Transform scrollContent;
    /// <summary>
    /// An existing scene object, not a prefab. Every show reparents it into scrollContent: it goes
    /// first in the V1 layout and last in the other layout.
    /// </summary>
    [SerializeField] private GameObject instantGamePanel;
    [SerializeField] private WELRERENText instantGamePanelText;
    [SerializeField] private WELRERENText _titleText;
    [SerializeField] private CanvasGroup moreGamesPrompt;
    /// <summary>
    /// Hidden when Experiments.MoreGamesOpts is nonzero, and also while the first-time prompt is
    /// showing.
    /// </summary>
    [SerializeField] private GameObject closeButton;
    [SerializeField] private WELRERENImage moreGamesPromptOwlImage;

    [Space, Header("PREFAB REFERENCES")]
    private GameObject moreGamesYourPanelPrefab;
    private GameObject moreGamesAcceptDeclinePrefab;
    private GameObject moreGamesMotdPanelPrefab;
    private GameObject moreGamesBestMatchPanelPrefab;
    private GameObject moreGamesYourPanelExpPrefab;
    private GameObject moreGamesSoloSeriesPrefab;
    /// <summary>
    /// CreateMpGamePanel reads this through GetAsset each time it builds a DBH panel, rather than
    /// caching it like the lazily loaded prefabs.
    /// </summary>
    [SerializeField] private GameObjectBundleReference moreGamesDBHPanelPrefab = null;

    [SerializeField] private AssetBundleReference<Sprite> moreGamesOwlSpriteReference = null;

    /// <summary>
    /// Replaces the lazily loaded solo series prefab whenever Experiments.SoloOpts is nonzero.
    /// </summary>
    [SerializeField] private AssetBundleReference<GameObject> soloOptsSoloSeriesGameObject = null;

    #endregion Serialized Fields

    #region Debug Variables

    private const string TITLE_TEXT = "PEOPLE WAITING FOR YOU";
    private const string PLAY_WITH_OTHERS = "PLAY WITH OTHERS";

    /// <summary>
    /// Asset names passed to WordOnAssetLoader. All of them load from the "gameboard" bundle except
    /// the solo series panel, which loads from "soloseriesbundle".
    /// </summary>
    private readonly string YOUR_MOVE_PREFAB = "MoreGameYourMovePanel";
    private readonly string YOUR_MOVE_EXP_PREFAB = "MoreGameYourMovePanelExp";
    private readonly string ACCEPT_DECLINE_MOVE_PREFAB = "MoreGameAcceptDeclineMovePanel";
    private readonly string MOTD_PRFAB = "MoreGamesMotdPanel";
    private readonly string BEST_MATCH_PREFAB = "MoreGamesBestMatchPanel";
    private readonly string SOLO_SERIES_PREFAB = "MoreGameSoloSeriesPanel";

    /// <summary>
    /// Upper bound on best-match panels. ShowBestMatchPanels fills it with online profiles first,
    /// then offline ones.
    /// </summary>
    private const int MAX_BEST_MATCH_PANELS_ALLOWED = 4;
    /// <summary>
    /// The first-time prompt can only appear while Game.GameInstance.TotalTurnCount is below this
    /// value.
    /// </summary>
    private const int MORE_GAMES_FTUE_PROMPT_TOTAL_TURN_COUNT_VALUE = 26;

    #endregion DebugVariables

    #region Delegate Events Declarations

    /// <summary>
    /// This is static, so a panel can raise it without holding a reference to the popup. Each live
    /// popup subscribes its back-button close, so any panel click closes the popup.
    /// </summary>
    public static Action OnMoreGamesMovePanelClicked;
    /// <summary>
    /// Raised from the outro sequence's kill callback, just before the outro callback runs.
    /// </summary>
    public static Action OnMoreGamesPopupClosed;

    #endregion Delegate Events Declarations

    #region Private Variables

    private MultiplayerGameDataManager mpGameDataManager;
    private MultiPlayerGame currentGame;
    /// <summary>
    /// Caps how many taps Update tracks while the prompt is on. The cap is per popup instance,
    /// because the counter is an instance field starting at 0.
    /// </summary>
    private const int MAX_TOUCH_TRACKING_COUNT = 5;
    private int _screenTouchTrackCount = 0;
    /// <summary>
    /// Set by CreateMpGamePanel when it builds a MOTD panel, and stays null otherwise.
    /// SetMotdCardState may deactivate it, and FirePanelTracking reports whether it is still
    /// active.
    /// </summary>
    private GameObject _motdPanel;
    /// <summary>
    /// True only when Initialize receives true as its first parameter. PostShow uses it to label
    /// the view event "auto_popup" or "manual".
    /// </summary>
    private bool _isAutoPrompted;
    /// <summary>
    /// Count of scrollContent children, including the instant game panel, minus one when the MOTD
    /// panel is hidden. The title and the tracking both use it.
    /// </summary>
    private int _movePanelsListCount;
    /// <summary>
    /// Holds the full length of the YOUR_MOVE list, including games skipped as offline,
    /// pseudo-declined or over. It can therefore exceed the number of panels actually built.
    /// </summary>
    private int _yourMoveListCount;
    private int _bestMatchListCount;

    #endregion Private Variables

    #region Public Properties

    /// <summary>
    /// Lazy loader. While the backing field is null, it loads the prefab by name from the bundle
    /// and caches it, so later reads reuse the same object. The other getters below follow the same
    /// pattern.
    /// </summary>
    public GameObject MoreGamesYourPanelPrefabGetter
    {
        get
        {
            if (moreGamesYourPanelPrefab == null)
            {
                moreGamesYourPanelPrefab = (GameObject)WordOnAssetLoader.LoadAsset(moreGamesYourPanelPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, YOUR_MOVE_PREFAB, "gameboard");
            }
            return moreGamesYourPanelPrefab;
        }
    }

    public GameObject MoreGamesAcceptDeclinePrefabGetter
    {
        get
        {
            if (moreGamesAcceptDeclinePrefab == null)
            {
                moreGamesAcceptDeclinePrefab = (GameObject)WordOnAssetLoader.LoadAsset(moreGamesAcceptDeclinePrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, ACCEPT_DECLINE_MOVE_PREFAB, "gameboard");
            }
            return moreGamesAcceptDeclinePrefab;
        }
    }

    public GameObject MoreGamesMotdPrefabGetter
    {
        get
        {
            if (moreGamesMotdPanelPrefab == null)
            {
                moreGamesMotdPanelPrefab = (GameObject)WordOnAssetLoader.LoadAsset(moreGamesMotdPanelPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, MOTD_PRFAB, "gameboard");
            }
            return moreGamesMotdPanelPrefab;
        }
    }

    public GameObject MoreGamesBestMatchPanelPrefab
    {
        get
        {
            if (moreGamesBestMatchPanelPrefab == null)
            {
                moreGamesBestMatchPanelPrefab = (GameObject)WordOnAssetLoader.LoadAsset(moreGamesBestMatchPanelPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, BEST_MATCH_PREFAB, "gameboard");
            }
            return moreGamesBestMatchPanelPrefab;
        }
    }

    /// <summary>
    /// Same lazy pattern, but this prefab loads from the solo series bundle instead of "gameboard".
    /// </summary>
    public GameObject MoreGamesSoloSeriesPanelPrefabGetter
    {
        get
        {
            if (moreGamesSoloSeriesPrefab == null)
            {
                moreGamesSoloSeriesPrefab = (GameObject)WordOnAssetLoader.LoadAsset(moreGamesSoloSeriesPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, SOLO_SERIES_PREFAB, "soloseriesbundle");
            }
            return moreGamesSoloSeriesPrefab;
        }
    }

    /// <summary>
    /// Static, so it stays true across popup instances until DoBeforeHide clears it. Update, the
    /// close and click handlers, and the panels all read it to decide on prompt-specific tracking.
    /// </summary>
    public static bool IsMoreGamesPromptEnabled = false;

    #endregion Public Properties

    #region Monobehavior functions

    private void Awake()
    {
        // Cached here because CheckAndShowYourMoveGamePanels reads its game dictionary. Other
        // methods go through the instance property directly.
        mpGameDataManager = MultiplayerGameDataManager.instance;
        // Both subscriptions are removed in OnDestroy. Without that, the static events would keep
        // calling into a destroyed popup.
        OnMoreGamesMovePanelClicked += HardwareBackButtonPressed; // Hardware Back button is to Close any open window so MoreGamesPanel is just another window that needs to be closed before we move on to next window in queue
        MotdDataManager.OnNewMotdAssigned += FireNewMotdAssignTracking;
    }

    private void OnEnable()
    {
        // With the experiment off, the old bottom HUD is hidden while the popup is open, and
        // OutroAnimation shows it again. With it on, the V2 HUD is toggled on instead.
        if (Experiments.MoreGamesOpts == 0)
        {
            GameboardBottomHud.RaiseOnToggleGameboardBottomHud(false);
        }
        else
        {
            GameBoardBottomHudV2.RaiseOnToggleGameboardBottomHud(true);
        }
    }

    #endregion Monobehavior functions

    public static void RaiseOnMoreGamesMovePanelClicked() => OnMoreGamesMovePanelClicked?.Invoke();

    public static void RaiseOnMoreGamesPopupClosed() => OnMoreGamesPopupClosed?.Invoke();

    #region Overriden Functions

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Cleared again in OnDestroy, so the HUD can tell when the popup is open.
        if (GameBoardBottomHudV2.Instance != null)
        {
            GameBoardBottomHudV2.Instance.isMoreGamesPopupShown = true;
        }
        // [0] determines as to whether this call is from the automatic prompt or the manual one
        _isAutoPrompted = false;
        // An optional first parameter says whether the popup opened automatically. It must be a
        // bool when present, or the cast throws.
        if (parameters.Length != 0)
        {
            _isAutoPrompted = (bool)parameters[0];
        }
        // Stored for tracking calls. PostShow and InstantGamePanelClicked dereference it without a
        // null check.
        currentGame = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;

        if(Experiments.MoreGamesOpts != 0)
        {
            // The highlight is turned off again in OnDestroy.
            GameBoardBottomHudV2.RaiseSetGameBoardBottomHudHighlight(true);
        }
        
        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        base.IntroAnimation();
        AnimationManager.instance.AnimateSlideupPopupNew(panel, backgroundImage);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        Sequence mSequence = AnimationManager.instance.CloseSlideupPopupNew(panel, backgroundImage);
        if (Experiments.MoreGamesOpts == 0)
        {
            GameboardBottomHud.RaiseOnToggleGameboardBottomHud(true);
        }
        // The closed event and the callback run from OnKill rather than OnComplete, so they still
        // run if the sequence is killed before it finishes.
        mSequence.OnKill(() =>
        {
            //EVENTS
            RaiseOnMoreGamesPopupClosed();
            outroCallback?.Invoke();
        });
    }

    /// <summary>
    /// Order matters here. Panels are built first, then numbered, then the title is set from
    /// _movePanelsListCount, which SetMotdCardState fills while the panels are built.
    /// </summary>
    public override void PostShow()
    {
        base.PostShow();
        // With no your-move games the V1 layout is used, which leads with best-match cards.
        // Otherwise the your-move layout is used.
        if (MultiplayerGameDataManager.instance.GetYourMoveListCount() == 0)
        {
            MakePanelsV1();
        }
        else
        {
            MakePanels();
        }

        PanelsCreationComplete();
        CheckAndHideCloseButton();
        SetupTitleText();

        // The FTUE is marked played right away in this block, so the prompt shows at most once
        // even if the popup reopens.
        if (
            !FTUEManager.Instance.isFTUEPlayed("FTUE_More_Games_Prompt")
            && Game.GameInstance.TotalTurnCount < MORE_GAMES_FTUE_PROMPT_TOTAL_TURN_COUNT_VALUE
            ) // Conditions for showing more games FTUE prompt
        {
            IsMoreGamesPromptEnabled = true;
            // Invoke looks the method up by name, so renaming ShowMoreGamesPrompt silently stops
            // the prompt appearing. The 0.5 second delay lets the popup settle first.
            Invoke("ShowMoreGamesPrompt", 0.5f);
            FTUEManager.Instance.SetFTUEPlayed("FTUE_More_Games_Prompt");
            if (Experiments.MoreGamesOpts != 0)
            {
                GameBoardBottomHudV2.Instance.HideChatAndHomeButton();
            }
            Track.TrackCounter("dialog", currentGame.GetGameIdForTracking(), "", "more_games_prompt", "view", "",Game.GameInstance.TotalTurnCount.ToString(), "", "");

            //hiding close button while the prompt is showing
            closeButton.SetActive(false);
        }
        Track.TrackCounter("dialog", currentGame.GetGameIdForTracking(), "", "next_game", "view", _isAutoPrompted ? "auto_popup" : "manual", "", "", "");
    }

    /// <summary>
    /// Only acts when Experiments.MoreGamesOpts is nonzero. With the experiment at 0, the close
    /// button keeps whatever state it already has.
    /// </summary>
    private void CheckAndHideCloseButton()
    {
        if (Experiments.MoreGamesOpts == 0)
        {
            
        }
        else
        {
            closeButton.SetActive(false);
        }
        
    }

    private void ShowMoreGamesPrompt()
    {
        // The owl sprite is fetched only when the prompt is actually shown.
        moreGamesPromptOwlImage.sprite = moreGamesOwlSpriteReference.GetAsset();

        moreGamesPrompt.gameObject.SetActive(true);
        // Alpha is reset to 0 before the fade, so the prompt fades in from transparent over 0.1
        // seconds.
        moreGamesPrompt.alpha = 0;
        moreGamesPrompt.DOFade(1, 0.1f);

        // In-game notifications stay off until DoBeforeHide turns them back on.
        GameEvents.RaiseOnToggleInGameNotifs(false);
    }

    private void SetupTitleText()
    {
        if(Experiments.MoreGamesOpts != 0)
        {
            // Shows the count, not a fixed title. For example, five children with the MOTD panel
            // hidden give a count of 4 and the title "More Games (4)".
            _titleText.text = string.Format("More Games ({0})", _movePanelsListCount);
        } 
        else
        {
            string preText = TITLE_TEXT;
            int ym_list_count = MultiplayerGameDataManager.instance.GetYourMoveListCount();
            if (ym_list_count == 0)
            {
                preText = PLAY_WITH_OTHERS;
            }
            _titleText.text = preText;
        }
    }

    /// <summary>
    /// Used when there are no your-move games. Its order is MOTD, DBH, then best-match cards, and
    /// the instant game panel is moved to the top. The solo series panel is added after that, so
    /// when it goes first it sits above the instant game panel.
    /// </summary>
    private void MakePanelsV1()
    {
        string panelType = "";
        int ym_list_count = MultiplayerGameDataManager.instance.GetYourMoveListCount();
        CheckAndShowMotdPanel();
        CheckAndShowDBHPanel();

        if (ym_list_count == 0)
        {
            ShowBestMatchPanels();
            panelType = "bm_cards";
        }
        instantGamePanel.transform.SetParent(scrollContent, false);
        instantGamePanel.transform.SetAsFirstSibling();
        instantGamePanelText.text = "New Game";
        CheckAndShowSoloSeriesPanel();
        SetMotdCardState();
        // Always reports "bm_cards" with the best-match count, whatever the panelType local was
        // set to.
        FirePanelTracking("bm_cards", _bestMatchListCount.ToString());
    }

    /// <summary>
    /// Layout order: your-move panels, MOTD, best-match cards only when the your-move count is 0,
    /// DBH, solo series, and the instant game panel last. Tracking always reports "ym_cards" with
    /// the full your-move list length.
    /// </summary>
    private void MakePanels()
    {
        string panelType = "";
        int ym_list_count = MultiplayerGameDataManager.instance.GetYourMoveListCount();

        int instant_bot_count = MultiplayerGameDataManager.instance.GetInstantBotYourMoveGameCount();
        if (ym_list_count > 0)
        {
            CheckAndShowYourMoveGamePanels();
            panelType = "ym_cards";
        }
        CheckAndShowMotdPanel();
        if (ym_list_count == 0)
        {
            ShowBestMatchPanels();
            panelType = "bm_cards";
        }
        CheckAndShowDBHPanel();
        CheckAndShowSoloSeriesPanel();
        instantGamePanel.transform.SetParent(scrollContent, false);
        instantGamePanel.transform.SetAsLastSibling();
        instantGamePanelText.text = "New Game";
        SetMotdCardState();
        FirePanelTracking("ym_cards", _yourMoveListCount.ToString());
    }

    private void SetMotdCardState()
    {
        // The child count includes the instant game panel and any panel still present in the
        // hierarchy.
        _movePanelsListCount = scrollContent.childCount;

        if(Experiments.MoreGamesOpts != 0)
        {
            if(_motdPanel != null)
            {
                // The cap comes from RuntimeWrapper. For example, with a cap of 3 and 4 children,
                // the MOTD panel is deactivated and the count drops to 3. The panel stays in the
                // hierarchy, so child indices are unchanged.
                if (_movePanelsListCount > RuntimeWrapper.MoreGamesPanelMotdSurfacing.motdSurfacingCap)
                {
                    _motdPanel.SetActive(false);
                    _movePanelsListCount--;
                }
            }
        }
    }

    private void FirePanelTracking(string trackP, string trackO)
    {
        // This condition matches CheckAndShowDBHPanel, so the flag reports whether a DBH panel was
        // created, provided the manager state has not changed since.
        int hasDbh = (DbhDataManager.instance != null && DbhDataManager.instance.IsDailyBingoHuntUnlocked() && !DbhDataManager.instance.IsDailyBingoHuntCompletedForTheDay()) ? 1 : 0;
        // This condition matches CheckAndShowSoloSeriesPanel, so the flag mirrors whether a solo
        // series panel was built.
        int hasSoloSeries = (FTUEManager.Instance.isFTUEPlayed("FTUE_Solo_series_intro") && !SoloSeriesManager.instance.IsSoloSeriesComplete() && SoloSeriesManager.instance.IsSoloSeriesActive()) ? 1 : 0;
        int hasMotd = 0;
        if (_motdPanel != null)
        {
            // Reads activeSelf after SetMotdCardState has run, so a MOTD panel hidden by the cap
            // is reported as 0.
            hasMotd = _motdPanel.activeSelf ? 1 : 0;
        }
        Track.TrackCounter("next_game", trackP, _movePanelsListCount.ToString(), trackO, hasDbh.ToString(), hasSoloSeries.ToString(), hasMotd.ToString(), "", "");
    }

    private void CheckAndShowDBHPanel()
    {
        // The panel appears only when the manager exists, the hunt is unlocked and today's hunt is
        // not yet completed.
        if (DbhDataManager.instance != null && DbhDataManager.instance.IsDailyBingoHuntUnlocked() && !DbhDataManager.instance.IsDailyBingoHuntCompletedForTheDay())
        {
            // A null first argument tells CreateMpGamePanel to take the panel type from the second
            // argument.
            CreateMpGamePanel(null, MovePanelType.DBHPanel);
        }
    }

    private void CheckAndShowSoloSeriesPanel()
    {
        if (FTUEManager.Instance.isFTUEPlayed("FTUE_Solo_series_intro") && !SoloSeriesManager.instance.IsSoloSeriesComplete() && SoloSeriesManager.instance.IsSoloSeriesActive())
        {
            CreateMpGamePanel(null, MovePanelType.SoloSeriesPanel);
        }
    }

    private void CheckAndShowYourMoveGamePanels()
    {
        _yourMoveListCount = 0;
        // Copies the dictionary list before iterating, so the loop works on a snapshot of the
        // YOUR_MOVE games.
        List<MultiPlayerGame> mpGameYMList = new List<MultiPlayerGame>(mpGameDataManager.MpGameDictionary[MultiplayerGameDataManager.MpListType.YOUR_MOVE]);
        _yourMoveListCount = mpGameYMList.Count;

        for (int i = 0; i < _yourMoveListCount; i++)
        {
            MultiPlayerGame mpGame = mpGameYMList[i];
            // Offline, pseudo-declined and finished games get no panel, but they still count
            // toward _yourMoveListCount.
            if (MultiplayerGameDataManager.instance.IsGameOffline(mpGame) || mpGame.IsPseudoDecline || mpGame.GameOver)
            {
                continue; // Don't create panel of this game
            }
            CreateMpGamePanel(mpGame);
        }
    }

    private void CheckAndShowMotdPanel()
    {
        Motd motd = null;
        if (MotdDataManager.instance != null)
        {
            // A missing manager or a null MOTD means no MOTD panel, and _motdPanel stays null.
            motd = MotdDataManager.instance.GetMotd();
        }
        if (motd != null)
        {
            CreateMpGamePanel(motd);
        }
    }

    private void ShowBestMatchPanels()
    {
        List<ProfileData> onlineBMProfiles = RandomPlayersDataManager.instance.GetOnlinePlayersFromBestMatch();
        int maxBMPanelAllowed = MAX_BEST_MATCH_PANELS_ALLOWED;

        int onlineBMCount = onlineBMProfiles.Count;
        int bmPanelNumber = 0;
        _bestMatchListCount = 0;
        // Both loops stop at 4 panels in total. For example, 1 online and 5 offline profiles give
        // 1 online plus 3 offline panels.
        for (int i = 0; i < onlineBMCount && maxBMPanelAllowed > 0; i++)
        {
            ProfileData profData = onlineBMProfiles[i];
            CreateMpGamePanel(profData);
            maxBMPanelAllowed--;
            _bestMatchListCount++;
        }

        if (maxBMPanelAllowed > 0)
        {
            List<ProfileData> offlineBMProfiles = RandomPlayersDataManager.instance.GetOfflinePlayersFromBestMatch();
            int offlineBMCount = offlineBMProfiles.Count;

            for (int i = 0; i < offlineBMCount && maxBMPanelAllowed > 0; i++)
            {
                ProfileData profData = offlineBMProfiles[i];
                CreateMpGamePanel(profData);
                maxBMPanelAllowed--;
                _bestMatchListCount++;
            }
        }

        // A remaining budget means fewer than 4 profiles were available in total. For example, 2
        // online and 1 offline give 3 panels and log this error.
        if (maxBMPanelAllowed > 0)
        {
            PSGameUtil.LoggerError(nameof(GameboardMoreGamesPopup), nameof(ShowBestMatchPanels), "Something went wrong while selecting best match profiles for more games panel");
        }
    }

    /// <summary>
    /// args[0] is the Motd, MultiPlayerGame or ProfileData the panel is built for;
    /// when it is null, args[1] holds the MovePanelType
    /// </summary>
    /// <param name="args"></param>
    private void CreateMpGamePanel(params object[] args)
    {
        bool setAsFirstSibling = false;
        // This is the default type, used for Motd, game and profile arguments. The explicit-type
        // branch below overrides it.
        MovePanelType movePanelType = MultiPlayerGame.GetMovePanelTypeFromMpGame(args);
        GameObject panelPrefab = null;
        // The runtime type of args[0] selects the prefab: Motd gives the MOTD card,
        // MultiPlayerGame gives accept/decline or your-move by panel type, and ProfileData gives a
        // best-match card.
        if (args[0] is Motd)
        {
            panelPrefab = MoreGamesMotdPrefabGetter;
        }
        else if (args[0] is MultiPlayerGame)
        {
            switch (movePanelType)
            {
                case MovePanelType.AcceptDeclinePanel:
                    panelPrefab = MoreGamesAcceptDeclinePrefabGetter;
                    break;
                case MovePanelType.YourMovePanel:
                    panelPrefab = MoreGamesYourPanelPrefabGetter;
                    break;
            }
        }
        else if (args[0] is ProfileData)
        {
            panelPrefab = MoreGamesBestMatchPanelPrefab;
        }
        else if (args[0] == null && args[1] is MovePanelType)
        {
            movePanelType = (MovePanelType)args[1];
            if (movePanelType == MovePanelType.SoloSeriesPanel)
            {
                // Only the solo series branch can set this to true. It is true when no solo games
                // exist.
                setAsFirstSibling = CanShowSoloSeriesAtTop();
                if (Experiments.SoloOpts == 0)
                {
                    panelPrefab = MoreGamesSoloSeriesPanelPrefabGetter;
                }
                else
                {
                    panelPrefab = soloOptsSoloSeriesGameObject.GetAsset();
                }
            }
            else if (movePanelType == MovePanelType.DBHPanel)
            {
                panelPrefab = moreGamesDBHPanelPrefab.GetAsset();
            }
        }

        // Passing false keeps the prefab's local layout values under scrollContent. By default a
        // new child lands last, after the panels created before it.
        GameObject movePanelGO = Instantiate(panelPrefab, scrollContent, false);
        if (movePanelType == MovePanelType.SoloSeriesPanel && setAsFirstSibling)
        {
            movePanelGO.transform.SetAsFirstSibling();
        }
        else if (movePanelType == MovePanelType.MotdPanel && setAsFirstSibling)
        {
            movePanelGO.transform.SetAsFirstSibling();
        }

        if (movePanelType == MovePanelType.MotdPanel)
        {
            // Kept so SetMotdCardState can hide the panel and FirePanelTracking can report it.
            _motdPanel = movePanelGO;
        }
        MovePanel movePanel = movePanelGO.GetComponent<MovePanel>();

        // The panel receives the same argument array that chose its prefab, so each MovePanel
        // subclass reads its own data from args.
        movePanel.Init(args);
    }

    /// <summary>
    /// Returns true only when the manager exists and its solo game list is null or empty. If the
    /// manager is missing, it returns false.
    /// </summary>
    private bool CanShowSoloSeriesAtTop()
    {
        // show at top if we have no mp games
        if (MultiplayerGameDataManager.instance != null)
        {
            List<MultiPlayerGame> soloGames = MultiplayerGameDataManager.instance.GetSoloMpGames();
            if (soloGames == null || soloGames.Count == 0)
            {
                return true;
            }
        }
        return false;
    }

    #endregion Overriden Functions

    #region Public Functions

    /// <summary>
    /// Instant game new bot creation has been added here
    /// </summary>
    public void InstantGamePanelClicked()
    {
        // The new_game event is tracked even when no bot is available. In that case nothing else
        // happens.
        Track.TrackCounter("dialog", "", "", "next_game", "new_game", "", "", "", "");
        if(IsMoreGamesPromptEnabled)
        {
            Track.TrackCounter("dialog", "", "", "more_games_prompt", "continue", currentGame.GetGameTypeForTracking(), "", "", "");
        }

        MultiplayerGameDataManager mpGameDataManager = MultiplayerGameDataManager.instance;
        // Creates an instant bot game only if a bot profile is returned. The popup is not closed
        // here.
        ProfileData botProfile = mpGameDataManager.GetRandomBotToPlay();
        if (botProfile != null)
        {
            const string eventSource = "instant_game";
            const string expEvent = "next_game";
            string typeOfFriend = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(botProfile.RefId);

            MultiPlayerGame.CreateNewGame(botProfile, MultiPlayerGame.GameType.BOT, MultiPlayerGame.BotGameType.BOT_INSTANT, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, true, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, eventSource, expEvent, typeOfFriend);
        }
    }

    public void CloseMoreGamesPopup(bool isBgTapped)
    {
        // A background tap does nothing at all, not even tracking, while
        // Experiments.OnBoardingOpts is 0.
        if (isBgTapped)
        {
            if(Experiments.OnBoardingOpts == 0)
            {
                return;
            }
            if (IsMoreGamesPromptEnabled)
            {
                Track.TrackCounter("dialog", "", "", "FTUE_More_Games_Prompt", "tap_out_close", "", "", "", "");
            }
            Track.TrackCounter("dialog", "", "", "next_game", "tap_out_close", "", "", "", "");
        }
        else
        {
            // The close button's own event is skipped while the first-time prompt is on. Both
            // paths still close the popup below.
            if (!IsMoreGamesPromptEnabled)
            {
                Track.TrackCounter("dialog", "", "", "next_game", "close", "", "", "", "");
            }
        }
        
        // Every path that gets here closes through the same override as the hardware back button,
        // so the DBH reset below always applies.
        HardwareBackButtonPressed();
    }

    public override void HardwareBackButtonPressed()
    {
        base.HardwareBackButtonPressed();
        // Under the streak-feedback experiment with a broken streak, this clears the DBH panel's
        // static click flag when the popup closes.
        if (Experiments.DbhStreakFeedback == 1 && DbhDataManager.instance.DbhData.IsStreakBroken)
        {
            GameboardDBHPanel.isPanelClicked = false;
        }
    }

    private void FireNewMotdAssignTracking(Motd motd)
    {
        // Reports the friend type and the sanitized sync id of the newly assigned MOTD, then sends
        // the candidate-count debug event.
        Track.TrackCounter("game", "motd", "assign", "next_game", FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(motd.SyncId), "", Util.SanitizeBotRefIdForTracking(motd.SyncId));
        SendMotdDebugTracking();
    }

    private void SendMotdDebugTracking()
    {
        // Both counts stay 0 when their source list or manager is missing.
        int totalFriends = 0;
        if (FriendsDataManager.FriendsDataManagerInstance.PSFriendsList != null)
        {
            totalFriends = FriendsDataManager.FriendsDataManagerInstance.PSFriendsList.Count;
        }

        int totalMotdCandidates = 0;
        if (RandomPlayersDataManager.instance != null && RandomPlayersDataManager.instance.GetRandomPlayersFromServer() != null)
        {
            totalMotdCandidates = RandomPlayersDataManager.instance.GetRandomPlayersFromServer().Count;
        }

        Track.TrackCounter("debug", "motd", totalFriends.ToString(), "", totalMotdCandidates.ToString());
    }

    #endregion Public Function

    #region Handling Panel Touches

    private void OnDestroy()
    {
        // The action-complete event is not raised when the solo opts panel was clicked.
        if(!SoloSeriesUIController.MoreGamesSoloOptsPanelClicked)
        {
            GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnMoreGamesPopupClosed);
        }
        
        if (GameBoardBottomHudV2.Instance != null)
        {
            GameBoardBottomHudV2.Instance.StopPulseAnimationOnMoreGamesButton();
        }
        GameBoardBottomHudV2.RaiseSetGameBoardBottomHudHighlight(false);

        // Static events hold delegates to this instance. Unsubscribing here stops later raises
        // from reaching a destroyed popup.
        OnMoreGamesMovePanelClicked -= HardwareBackButtonPressed;
        MotdDataManager.OnNewMotdAssigned -= FireNewMotdAssignTracking;
        if (GameBoardBottomHudV2.Instance != null)
        {
            GameBoardBottomHudV2.Instance.isMoreGamesPopupShown = false;
        }
    }

    private void PanelsCreationComplete()
    {
        // Runs after both layouts finish, including the instant game panel move. Each active
        // MovePanel gets its sibling index, so an inactive child (such as a hidden MOTD panel)
        // still uses up an index.
        int childcount = scrollContent.childCount;
        for (int i = 0; i < childcount; i++)
        {
            Transform movePanel = scrollContent.transform.GetChild(i);
            MovePanel movePanelScript = movePanel.GetComponent<MovePanel>();
            if (movePanelScript != null && movePanelScript.gameObject.activeSelf)
            {
                movePanelScript.PanelNumber = i;
            }
        }
    }

    /**
     * To handle touches on move panels when prompt in activated
     * This handling needs to be done for all the active panels
     * Active panels count along with it is required
     **/

    private void Update()
    {
        // Only mouse-down events while the first-time prompt is on are tracked, up to
        // MAX_TOUCH_TRACKING_COUNT taps.
        if (IsMoreGamesPromptEnabled)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (_screenTouchTrackCount < MAX_TOUCH_TRACKING_COUNT)
                {
                    Vector3 pos = Input.mousePosition;
                    // For example, a tap at (540, 960) on a 1080 by 1920 screen sends "540_960"
                    // and "1080_1920".
                    string touchArea = pos.x.ToString() + "_" + pos.y.ToString(); //touch pos in x,y format
                    string moreGamesPromptArea = Screen.width.ToString() + "_" + Screen.height.ToString(); //popup width and height in x,y format
                    Track.TrackCounter("dialog", "", "", "more_games_prompt", "click", touchArea, moreGamesPromptArea);

                    _screenTouchTrackCount++; //Number of taps to be tracked if more than one
                }
            }
        }
    }

    #endregion Handling Panel Touches

    /**
     * This function will hide the more games prompt and unfreeze the game
     **/

    public override void DoBeforeHide()
    {
        // Clears the static prompt flag and restores the in-game notifications that
        // ShowMoreGamesPrompt turned off.
        IsMoreGamesPromptEnabled = false;
        GameEvents.RaiseOnToggleInGameNotifs(true);
    }

    public void SendScrollRectScrollTracking()
    {
        // Scrolling the list also stops the pulse on the HUD's more-games button before the scroll
        // event is tracked.
        GameBoardBottomHudV2.Instance.StopPulseAnimationOnMoreGamesButton();
        Track.TrackCounter("dialog", StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking(), "", "next_game", "scroll", "", "", "", "");
    }
}
