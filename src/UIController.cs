/*
 * Acts as the app's central UI coordinator. On Awake it stores itself in a static instance and
 * attaches its handlers to screen, login, sync, network, dynamic-link, game and lifecycle events;
 * OnDestroy detaches the same handlers. When login or sync finishes, CheckAndShowFirstScreen leads
 * into ShowPostSplashScreen, which chooses between the login screen, onboarding sequences, a
 * pending notification or link, and the home screen. Every time a screen opens, the top header and
 * bottom navigation HUDs are created once and then re-initialised for that screen. Internet state
 * lives in shared fields that a coroutine probe refreshes, and lifecycle events feed tracking
 * counters.
 */
using System.Collections;
using common_infra.Firebase;
using common_infra.Unity;
using UnityEngine;
using UnityEngine.UI;
using System;
using Facebook.Unity;
using MoreMountains.NiceVibrations;
using System.Collections.Generic;
using CielaSpike;
using DG.Tweening;
using MonsterLove.StateMachine;
using Newtonsoft.Json.Linq;
using Obsario.Ads.ObsaRio.Scripts;
using ZallaVan;
using SetSynaxis;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using WellaLor;
using ServiceResponse;
using TMPro;
using StateMachine;
using StateMachine.GameStates;

/// <summary>
/// Meant to exist once in the scene, because the static instance is overwritten by whichever copy
/// runs Awake last.
/// </summary>
public class UIController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is null for any caller that runs before this component has awoken.
    /// </summary>
    public static UIController instance;

    [Space(order = 0)]
    [Header("GAMEOBJECT REFERENCES", order = 1)]

    [SerializeField]
    private Transform bottomNavBarParent;

    /// <summary>
    /// Parent under which ShowToaster instantiates each new toaster.
    /// </summary>
    [SerializeField] private Transform toasterCanvas;

    /// <summary>
    /// Disabling this blocks ContinueGame. A null reference is tolerated by both
    /// IsEventSystemDisabled and ToggleEventSystem.
    /// </summary>
    [SerializeField]
    private EventSystem eventSystem;
    /// <summary>
    /// ToggleAdBanner does nothing while this is unassigned.
    /// </summary>
    [SerializeField] private GameObject adBanner;
    public GameObject ADBanner { get => adBanner; }
    /// <summary>
    /// Copied into _topProfileHeaderParent before the header HUD is instantiated.
    /// </summary>
    [SerializeField]
    private Transform _topProfileHeaderParentV2;


    /// <summary>
    /// Created lazily by the first opened screen that is neither splash nor login. The bottom-nav
    /// getters below read it without a null check, so they need such a screen to have opened first.
    /// </summary>
    private BottomNavHud _bottomNavHud;
    private TopNavHud _topNavHud;

    /// <summary>
    /// Bundle references whose GetAsset supplies the HUD prefabs that are instantiated on first
    /// use.
    /// </summary>
    [SerializeField] private GameObjectBundleReference _bottomNavHudPrefabReference;
    [SerializeField] private GameObjectBundleReference _topNavHudPrefabReference;

    /// <summary>
    /// Supplies the toaster prefab; a fresh instance is created for each ShowToaster call.
    /// </summary>
    [SerializeField] private AssetBundleReference<GameObject> _toasterPrefabReference;


    // GameObjects copied from prefabs
    private GameObject bottomNavBar = null;
    private GameObject topProfileHeader = null;

    /// <summary>
    /// Set only by CheckAndSetTopProfileHeaderParentTransform, which runs before each header
    /// instantiation.
    /// </summary>
    private Transform _topProfileHeaderParent;


    /// <summary>
    /// internetAvailable holds the result of the last coroutine probe, and networkAvailable holds
    /// the last OS network-change report. Awake sets both to true, so the app treats itself as
    /// online until a probe or report says otherwise.
    /// </summary>
    bool internetAvailable = false;
    bool networkAvailable = false;

    /// <summary>
    /// Starts at -1 so that the first CheckForInternet call always starts a probe.
    /// </summary>
    long lastInternetChecked = -1;

    bool launchStuffDone = false;

    /// <summary>
    /// Becomes true only at the end of Start, after the splash step has run.
    /// </summary>
    private static bool appLoaded = false;
    public static bool AppLoaded { get => appLoaded; }

    /// <summary>
    /// Awake reads this to choose which event triggers the first screen, so SetOldUserBool must run
    /// before this component awakes for the value to take effect.
    /// </summary>
    public static bool isOldUser = false;

    // Delegates
    public delegate void OnToggleLoadingScreen(bool showScreen, string loadingText);

    /// <summary>
    /// Static, so RaiseOnToggleLoadingScreen can reach ToggleLoadingScreen without a reference to
    /// the instance; Awake subscribes it.
    /// </summary>
    public static OnToggleLoadingScreen onToggleLoadingScreen;

    /// <summary>
    /// Every subscription made here has a matching removal in OnDestroy, so a new handler needs a
    /// matching removal there too.
    /// </summary>
    void Awake()
    {
        instance = this;

        // Starts optimistic; the fields are lowered only by a failed probe or a network-off
        // report.
        internetAvailable = true;
        networkAvailable = true;
        // Both HUD handlers run for every opened screen, in the order they are subscribed.
        PSScreenManager.OnScreenManagerScreenOpened += CheckAndShowBottomNavBar;
        PSScreenManager.OnScreenManagerScreenOpened += CheckAndShowTopProfileHeader;

        onToggleLoadingScreen += ToggleLoadingScreen;
        // Login completion always triggers the first screen. On top of that, old users also
        // trigger it when all entities are read, and new users when game sync completes, so
        // CheckAndShowFirstScreen can run more than once.
        PSEngineEvents.onLoginFlowComplete += CheckAndShowFirstScreen;
        if(isOldUser) {
            PSEngineEvents.onAllEntititesRead += CheckAndShowFirstScreen;
        } else {
            Game.onGameSyncComplete += CheckAndShowFirstScreen;
        }
        
        // Support configuration is initialised whenever all entities finish syncing.
        PSEngineEvents.onAllEntitiesSynced += UserWrapper.InitSupportConfig;

        FirebaseDynamicLinks.OnSuccessfullDynamicLinkReceived += ParseDataForDynamicLink;

        GameEvents.OnNetworkChangeDetected += InternetConnectivityChangeDetected;
        GameEvents.onSuccessfullMpgameUpdate += CheckAndShowMoveInGameNotif;
        GameEvents.OnMultiplayerGameClicked += ContinueGame;
        PSAppLifecycleEvents.OnApplicationPaused += FireAppPauseTracking;
        PSAppLifecycleEvents.OnApplicationResumed += FireAppResumeTracking;
        PSAppLifecycleEvents.OnApplicationStarted += FireAppLaunchTracking;
        PSAppLifecycleEvents.SessionChangeEvent += FireSessionChangedTracking;
        FacebookWrappper.OnFbLoginError += ShowScreenPostFbLoginError;
        GameAppleSignIn.OnAppleLoginError += ShowScreenPostFbLoginError;
        GameEvents.OnToggleEventSystem += ToggleEventSystem;
        PSAppLifecycleEvents.OnApplicationPaused += AdjustEventManager.FireRetentionEvents;
        // TimeManager.Instance has to exist already when this component awakes, because its method
        // is bound here.
        PSAppLifecycleEvents.OnApplicationResumed += TimeManager.Instance.CheckForDayChange;
        PSAppLifecycleEvents.OnApplicationResumed += QuestEvents.RaiseOnAnyQuestTaskActionDone;
        PSEngineEvents.RegisterForDayChange(FirebaseEvents.FireFirebaseRetentionEvents);

        // Attaches the internet-source tracking to start, resume, pause and network-change events.
        AssignInternetSourceTrackingCalls();
        DisableMultiTouchInGame();
    }

    private void Start()
    {

        // The probe coroutine reports only after its request completes, so the value read here is
        // the flags as they stand at this moment.
        if (!CheckForInternet())
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");

        // appLoaded is set after the splash step, so code that checks AppLoaded sees true only
        // once a screen has been shown or re-initialised.
        ShowSplashScreen();
        appLoaded = true;
    }

    private void ShowSplashScreen()
    {
        // If a tweened screen is already on top, it is re-initialised rather than covered by a new
        // splash screen.
        var topMostScreen = PSScreenManager.GetTopMostTweenedScreen();

        if (topMostScreen == null)
        {
            PSScreenManager.ShowScreen<SplashScreen>();
        }
        else
        {
            topMostScreen.Initialize();
        }
    }

    public static void RaiseOnToggleLoadingScreen(bool showScreen, string loadingText)
    {
        // Does nothing when no handler is subscribed.
        onToggleLoadingScreen?.Invoke(showScreen, loadingText);
    }

    /// <summary>
    /// Showing pushes a LoadingScreen popup. Hiding calls CheckHide on whatever base screen is on
    /// top, so callers such as ShowFbLoginScreen first check that the top screen is the loading
    /// screen.
    /// </summary>
    public void ToggleLoadingScreen(bool showScreen = false, string loadingText = "")
    {
        if (showScreen)
        { 
            PSScreenManager.ShowPopup<LoadingScreen>(showScreen, loadingText);
        }
        else
        {
            PSScreenManager.GetTopMostBaseScreen().CheckHide();
        }
    }

    private void DisableMultiTouchInGame()
    {
        // With multi-touch off, only the first finger is processed.
        Input.multiTouchEnabled = false;
    }
    
    /// <summary>
    /// Runs once login or sync completes. It proceeds only when SyncId differs from the empty
    /// string; otherwise it logs an exception and shows nothing.
    /// </summary>
    public void CheckAndShowFirstScreen(params object[] args)
    {
        // Sets the session time before the post-splash navigation starts.
        PSAppLifecycleEvents.instance.SetSessionTime(300);

        if (UserWrapper.Instance.SyncId != string.Empty)
        {
            // Privacy flows and pending native notification callbacks are processed before the
            // first screen is chosen.
            GameManager.Instance.InitializePrivacyFlows();
            ((GameNativeCallbackHandler)common_infra.Unity.NativeCallbackHandler.Instance).ProcessPendingNotifCallbacks();
             
            ShowPostSplashScreen();

            // Detaches from game sync so that later syncs do not re-run first-screen navigation.
            // The login-flow and entities-read subscriptions stay in place.
            if (Game.onGameSyncComplete != null)
                Game.onGameSyncComplete -= CheckAndShowFirstScreen;
        }
        else
        {
            PSGameUtil.LogException("UIController", "CheckAndShowFirstScreen", "Not able to proceed as sync id is null",
                new Exception("First Screen Show Issue"));
        }
    }

   

    /// <summary>
    /// A user counts as old when the FIRST_LAUNCH key already exists in PlayerPrefs.
    /// </summary>
    public static void SetOldUserBool()
    {
        isOldUser = PlayerPrefs.HasKey("FIRST_LAUNCH");
    }
    private void CheckAndSetTopProfileHeaderParentTransform()
    {   
        _topProfileHeaderParent = _topProfileHeaderParentV2;
    }

    /// <summary>
    /// Decision tree for the first real screen, checked in this order: login, onboarding sequence,
    /// a running sequence (wait), the second FTUE sequence, a return from the profile or friends
    /// flow, a stored local notification click, a push notification click, a dynamic-link game, and
    /// finally the home screen. OnSequenceComplete calls this again once the second sequence ends.
    /// </summary>
    private void ShowPostSplashScreen()
    {
        // The login screen appears only when the Facebook wrapper exists, login has not finished,
        // and the user is not old.
        if (FacebookWrappper.Wrappper != null && !UserWrapper.loginDone && !isOldUser)
        {
            ShowFbLoginScreen();
        }
        else
        {
            // Onboarding runs only when neither the first sequence nor the onboarding sequence has
            // been marked as played.
            if (!FTUEManager.Instance.isFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_1) && !FTUEManager.Instance.isFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_ONBOARDING))
            {
                CheckAndShowGamePlayFTUE();
            }
            else
            {
                // Leaves early while any sequence is playing, which also skips the logging setup
                // at the end of this method.
                if (ActionSequenceManager.Instance != null && ActionSequenceManager.Instance.IsAnySequenceInPlay())
                {
                    return;
                }
                // When the second sequence is unplayed, it is run and this method is re-entered
                // from OnSequenceComplete once it completes.
                if (!FTUEManager.Instance.isFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_2))
                {
                    CreateFTUEGames();
                }
                else
                {
                    // A return from the profile popup with a local login clears the flag, hides
                    // the loading popup and re-shows the current top screen.
                    if (EditProfileDummyPopup.ComingFromProfilePopup && MultipleLoginsPopup.ServerLoginType == ServerLoginType.LOCAL)
                    {
                        EditProfileDummyPopup.ComingFromProfilePopup = false;
                        ToggleLoadingScreen(false);
                        CheckAndShowFirstScreenPostFbLogin();
                    }
                    else if (PSScreenManager.ScreenHistory[PSScreenManager.ScreenHistory.Count - 1].ScreenType == typeof(FriendsScreenV2))
                    {
                        ToggleLoadingScreen(false);
                        CheckAndShowFirstScreenPostFbLogin();
                    }
                    else
                    {
                        // A stored local notification click takes priority over a push click, and
                        // both take priority over a dynamic link. The home screen is shown only
                        // when the link call starts no game.
                        if (LocalNotifs.Instance.IsLocalNotifClickToBeProcessed)
                        {
                            LocalNotifs.Instance.ProcessStoredLocalNotifClickInfoAndShowScreen();
                        }
                        else if (FirebaseNotificationInitializer.instance.IsPushNotifClickToBeProcessed) {
                            FirebaseNotificationInitializer.RaiseOnPostProcessPushNotifClick();
                        }
                        else if (!ParseDataAndStartDynamicLinkGame())
                        {
                            ShowHomeScreen();
                        }
                    }
                }

            }
        }
        // Turns Unity logging on and writes a load-time timestamp on every path except the early
        // return for a running sequence.
        Debug.unityLogger.logEnabled = true;
        Debug.Log("Game Load Time Log:" + PSUtil.GetCurrentTimestamp());
        WordOnAssetLoader.instance.SetupLogsForEnvironment();
    }

    /// <summary>
    /// Re-shows whichever of the profile, home or friends screens is currently on top. Any other
    /// top screen is left as it is, although the popup flag is still set.
    /// </summary>
    private void CheckAndShowFirstScreenPostFbLogin()
    {

        Type currentTopScreen = PSScreenManager.ScreenHistory[PSScreenManager.ScreenHistory.Count - 1].ScreenType;
        EditProfileDummyPopup.ShowPopup = true;
        if (currentTopScreen == typeof(ProfileScreen))
        {
            // Removes the existing ProfileScreen history entry before showing that screen again.
            PSScreenManager.ScreenHistory.RemoveAt(PSScreenManager.ScreenHistory.Count - 1);
            PSScreenManager.ShowScreen<ProfileScreen>();
        }
        else if (currentTopScreen == typeof(HomeScreenV2))
            ShowHomeScreen();
        else if(currentTopScreen == typeof(FriendsScreenV2))
            FriendsUIController.instance.ShowFriendsScreen();


    }

    void ShowFbLoginScreen()
    {
        // Hides the loading popup only when it is the top base screen, because
        // ToggleLoadingScreen(false) hides whatever is on top.
        if (PSScreenManager.GetTopMostBaseScreen() is LoadingScreen)
        {
            ToggleLoadingScreen(false);
        }
        PSScreenManager.ShowScreen<LoginScreen>();
    }

    void CreateFTUEGames()
    {
        // Does nothing when either manager is missing.
        if (FTUEManager.Instance != null && ActionSequenceManager.Instance != null)
        {
            if (!FTUEManager.Instance.isFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_2))
            {
                // The completion handler is attached before the sequence starts, so its completion
                // event is caught. The sequence is marked as played as soon as it starts.
                GameEvents.OnSequenceComplete += OnSequenceComplete;
                ActionSequenceManager.Instance.ExecuteSequence(FTUEManager.ACTION_SEQ_NAME_2);
                FTUEManager.Instance.SetFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_2);
            }
        }
    }

    /// <summary>
    /// Makes sure the art bundle is loaded, then starts the onboarding sequence with the completion
    /// handler attached, marks the economy-change sequence as played, and fires the FTUE start
    /// event. Nothing happens if either manager is missing.
    /// </summary>
    private void CheckAndShowGamePlayFTUE()
    {
        if (FTUEManager.Instance != null && ActionSequenceManager.Instance != null)
        {
            if (WordOnAssetLoader.ArtAssetBundle == null)
            {
                WordOnAssetLoader.ArtAssetBundle = AssetLoader.LoadAssetBundle(WordOnAssetLoader.ART_BUNDLE);
            }
            GameEvents.OnSequenceComplete += OnSequenceComplete;
            ActionSequenceManager.Instance.ExecuteSequence(FTUEManager.ACTION_SEQ_NAME_ONBOARDING);
            FTUEManager.Instance.SetFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_ECONOMY_CHANGE);
            AdjustEventManager.FireAdjustEvent(AdjustEventManager.FTUE_START, AdjustEventManager.NAME_FTUE_START, null);
        }
        
    }
    /// <summary>
    /// Forwards every completion to OnboardingFtueManager. It detaches itself when the first
    /// sequence or its exit sequence, or the second sequence, reports as completed; other sequence
    /// names leave it attached.
    /// </summary>
    void OnSequenceComplete(string seqName)
    {
		OnboardingFtueManager.OnSequenceComplete(seqName);
		
        if ((seqName.Equals(FTUEManager.ACTION_SEQ_NAME_1) || seqName.Equals(FTUEManager.ACTION_SEQ_NAME_1_EXIT)) && ActionSequenceManager.Instance.IsSequenceCompleted(seqName))
        {
            if (seqName.Equals(FTUEManager.ACTION_SEQ_NAME_1))
            {
                FTUEManager.Instance.SetFTUEPlayed(
                    "FTUE_HowToPlay"); // Fix for onboarding FTUE's not marking FTUE_HowToPlay as done, hence resulting in onboarding popup not being shown
            }

            GameEvents.OnSequenceComplete -= OnSequenceComplete;
        }

        // Once the second sequence completes, it is marked as played and ShowPostSplashScreen runs
        // again if no other sequence is active. That call now skips the FTUE branches and goes on
        // to links, notifications or home.
        if (seqName.Equals(FTUEManager.ACTION_SEQ_NAME_2) &&
            ActionSequenceManager.Instance.IsSequenceCompleted(seqName))
        {
            GameEvents.OnSequenceComplete -= OnSequenceComplete;
            FTUEManager.Instance.SetFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_2);
            if (!ActionSequenceManager.Instance.IsAnySequenceInPlay())
            {
                ShowPostSplashScreen();
            }

            Track.TrackCounter(PSConstants.FTUE_TRACKING_F, PSConstants.FTUE_STEP_4_ACT,
                PSConstants.FTUE_GAME_START_TRACK);
        }
    }
    public BaseGameboardScreen SpawnGameBoard(params object[] args)
    {
        // The common gameboard bundle is loaded before the gameboard screen is created from it.
        WordOnAssetLoader.CheckAndLoadAssetBundle(Constants.GAMEBOARD_COMMON_ASSET_BUNDLE_NAME);
        return PSScreenManager.ShowScreen<GameboardScreen>(args);
    }

    // Loads popup prefab and spawns it in the scene according to the type of gameover condition
    public void ShowExitUI(MultiPlayerGame.GameCompletionType type, MultiPlayerGame mpGame)
    {      
        // Solo-bot games show GameOverScreen under the control solo experiment and
        // SoloSeriesGameOverScreen otherwise. All other game types show GameOverScreenV2. The
        // completion type is passed on only in the control case.
        if (mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
        {
            if (Experiments.SoloOpts == Constants.EXP_SOLO_CONTROL)
                PSScreenManager.ShowPopup<GameOverScreen>(type, mpGame);
            else
                PSScreenManager.ShowPopup<SoloSeriesGameOverScreen>(mpGame);
        }
        else
        {
            PSScreenManager.ShowPopup<GameOverScreenV2>(mpGame);
        }
    }

    public void ShowToaster(string message, Toaster.Type type, float hideTime = 2f, Transform targetTransform = null)
    {
        // Any toaster still waiting to hide is removed first, so only the newest one remains.
        HideToasterImmediate();
        
        GameObject toaster = Instantiate(_toasterPrefabReference.GetAsset(), toasterCanvas);
        toaster.SetActive(true);

        if (targetTransform != null)
        {
            // When a target is given, the toaster takes that transform's world position; otherwise
            // it keeps the prefab's placement under the canvas.
            toaster.transform.position = targetTransform.position;
        }

        toaster.GetComponent<ToasterV2>().ShowToaster(message, type, hideTime);
    }

    public void HideToasterImmediate()
    {
      
        // Removes the panel only while a HideToaster invoke is still pending, meaning the current
        // toaster is still on screen.
        if (ToasterV2.instance != null && ToasterV2.instance.IsInvoking("HideToaster"))
        {
            ToasterV2.instance.CancelInvoke("HideToaster");
            ToasterV2.instance.DestroyPanel();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        //Detect Escape
        if (Input.GetKeyDown(KeyCode.Escape))
            HardwareBackButtonClicked();
        // The space key also refreshes the quest view list with an empty payload and requests a
        // save of chat content.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            common_infra.Unity.Sytezo.SytezoFlutterBridge.Instance.HandleUpdateQuestViewList("");

            PSGameUtil.RequestSaveContent(ChatManager.instance, true);
        }
    }

    void ParseDataForDynamicLink(FirebaseDynamicLinkUser firebaseDynamicLinkUser)
    {
        // Links that arrive before all entities are read are ignored here. Nothing here clears the
        // received flag, so the later call from ShowPostSplashScreen can still pick the link up.
        if (!PSGameManager.gameManager.AllEntitiesRead)
            return;

        ParseDataAndStartDynamicLinkGame(firebaseDynamicLinkUser);
    }

    /// <summary>
    /// Returns null unless all of these hold: a sync id exists, login is done or the user is old, a
    /// link has been received, and the second FTUE sequence has been played. The argument, when
    /// given, takes precedence over the stored link user.
    /// </summary>
    public ProfileData ParseDynamicLinkData(FirebaseDynamicLinkUser dynamicLinkUser = null)
    {
        if (UserWrapper.Instance == null || string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
            return null;

        if (!UserWrapper.loginDone && !isOldUser)
            return null;

        if (!FirebaseDynamicLinks.LinkReceived)
            return null;

        if (FTUEManager.Instance == null || !FTUEManager.Instance.isFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_2))
            return null;

        // The link is recorded before the self-link check, so it is recorded even when no profile
        // is returned.
        FirebaseDynamicLinks.instance.AddReceivedLinkToList();

        FirebaseDynamicLinkUser firebaseDynamicLinkUser = null;
        if (dynamicLinkUser != null)
        {
            firebaseDynamicLinkUser = dynamicLinkUser;
        }
        else
        {
            firebaseDynamicLinkUser = FirebaseDynamicLinks.instance.GetFirebaseDynamicLinkUser(PSConstants.EMPTY_STRING);
        }

        // A link created from the user's own sync id yields no profile, so no game is started
        // against oneself.
        if (firebaseDynamicLinkUser == null || firebaseDynamicLinkUser.SyncId.Equals(UserWrapper.Instance.SyncId))
            return null;

        ProfileData profileData = null;
        if (firebaseDynamicLinkUser != null)
        {
            // A cached profile is preferred; otherwise a minimal profile is built from the link's
            // sync id, Facebook id, name and game version.
            profileData = ProfileManager.profileManager.GetProfile(firebaseDynamicLinkUser.SyncId);
            if (profileData == null)
            {
                profileData = new ProfileData(firebaseDynamicLinkUser.SyncId, firebaseDynamicLinkUser.FbId,
                    firebaseDynamicLinkUser.Name, firebaseDynamicLinkUser.MpGameVersion);
            }
        }

        return profileData;
    }

    // Starts Dynamic Link Game, if Dynamic Link parameters are present
    public bool ParseDataAndStartDynamicLinkGame(params object[] args)
    {
        // Uses the first argument only when it is a FirebaseDynamicLinkUser; otherwise the stored
        // link is parsed.
        FirebaseDynamicLinkUser firebaseDynamicLinkUser = null;
        if (args.Length > 0 && args[0] is FirebaseDynamicLinkUser)
        {
            firebaseDynamicLinkUser = (FirebaseDynamicLinkUser)args[0];
        }

        var profile = ParseDynamicLinkData(firebaseDynamicLinkUser);
        if (profile != null)
        {
            // Both tracking fields are tagged as deep_link, and the friend type of the linked
            // profile goes with them into the new real game.
            string linkAtpn = "deep_link";
            string linkF = "deep_link";
            string friendType = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(profile.RefId);
            MultiPlayerGame.CreateNewGame(profile, MultiPlayerGame.GameType.REAL, MultiPlayerGame.BotGameType.NONE, true,
                MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, true,
                MultiPlayerGame.GameboardGridType.GbDefault, false, false,linkAtpn, linkF,friendType);
            // Clears the received flag after the game is created, so the same link does not start
            // a second game.
            FirebaseDynamicLinks.instance.SetLinkReceived(false);
            return true;
        }
        return false;
    }

    void HardwareBackButtonClicked()
    {
        // Tracking is recorded before the back action, so it captures the screens that were on top
        // when the button was pressed.
        CheckAndFireNativeBackButtonTracking();
        PSScreenManager.BackActionOnFocus();
    }

    private void CheckAndFireNativeBackButtonTracking()
    {
        var baseScreen = PSScreenManager.GetTopMostBaseScreen();
        var tweenedScreen = PSScreenManager.GetTopMostTweenedScreen();
        // Calls GetType on both the top base screen and the top tweened screen, so both must exist
        // when back is pressed.
        Track.TrackCounter("main", "", "", "native_back",baseScreen.GetType().ToString(), tweenedScreen.GetType().ToString());
    }

    /// <summary>
    /// Skipped for the splash and login screens. The header HUD is instantiated on first use under
    /// the resolved parent, then Init is called with each newly opened screen and its arguments.
    /// </summary>
    public void CheckAndShowTopProfileHeader(WellaLor.BaseScreen baseScreen, params object[] args)
    {
        if (baseScreen is SplashScreen || baseScreen is LoginScreen)
            return;

        CheckAndSetTopProfileHeaderParentTransform();

        // Destroy existing Profile Block Header if any
        if (topProfileHeader != null)
        {
            topProfileHeader.SetActive(false);
            Destroy(topProfileHeader);
        }

        // Created only once; later screens reuse the same HUD through Init.
        if (_topNavHud == null)
        {
            var latestHeader = Instantiate(_topNavHudPrefabReference.GetAsset(), _topProfileHeaderParent);
            _topNavHud = latestHeader.GetComponent<TopNavHud>();
        }

        _topNavHud.Init(baseScreen, args);
    }

    public void StartFirstGame()
    {
        bool gameStarted = false;

        MultiplayerGameDataManager multiplayerGameDataManagerInstace = MultiplayerGameDataManager.instance;

        if (multiplayerGameDataManagerInstace != null)
        {
            // The your-move list is read before the second null check, so a missing
            // StateMachineManager still leaves gameStarted false and falls through to the home
            // screen.
            List<MultiPlayerGame> yourMoveGames = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();

            if (multiplayerGameDataManagerInstace != null
                && StateMachineManager.Instance != null )
            {
                // Starts the first your-move game unless a dynamic link is pending, in which case
                // the link is tried instead; gameStarted is true only when that parse starts
                // a game.
                if (yourMoveGames.Count > 0)
                {
                    if (yourMoveGames[0] != null && !FirebaseDynamicLinks.LinkReceived)
                    {
                        gameStarted = true;
                        GameEvents.RaiseOnMultiplayerGameClicked(yourMoveGames[0]);
                    }
                    else
                    {
                        gameStarted = ParseDataAndStartDynamicLinkGame();
                    }
                }
            }
        }

        // The home screen is the fallback whenever no game and no dynamic-link game was started,
        // including when the your-move list is empty.
        if(!gameStarted)
            ShowHomeScreen();
    }

    public void ShowHomeScreen(params object[] args)
    {
        // The home screen type is set before the screen is shown; the arguments are not used.
        ScreenManager.Instance.SetHomeScreenType();
        PSScreenManager.ShowScreen<HomeScreenV2>();
    }

    void CheckAndShowBottomNavBar(WellaLor.BaseScreen baseScreenType, params object[] args)
    {
        // Mirrors the header logic: skipped for splash and login, instantiated once, and
        // re-initialised for each opened screen.
        if (baseScreenType is SplashScreen || baseScreenType is LoginScreen)
            return;

        // Destory existing Bottom Block Header if any
        if (bottomNavBar != null)
        {
            bottomNavBar.SetActive(false);
            Destroy(bottomNavBar);
        }

        if (_bottomNavHud == null)
        {
            var latestBottomNav = Instantiate(_bottomNavHudPrefabReference.GetAsset(), bottomNavBarParent);
            _bottomNavHud = latestBottomNav.GetComponent<BottomNavHud>();
        }

        _bottomNavHud.Init(baseScreenType, args);
    }

    /// <summary>
    /// Check for Internet after every 60 seconds. The Value returned at any point is based on the last checked result
    /// </summary>
    /// <param name="force">True - Immediate/Force Check for internet</param>
    /// <returns>Returns whether Internet is available/was available, when it was checked last time</returns>
	public bool CheckForInternet(bool force = false)
	{
        // Example: with the last check at 1000, a call at 1050 returns the cached value without
        // probing, while a call at 1061 starts a probe. Platforms other than iOS and Android start
        // no probe, but the timestamp is still updated.
        long timestamp = PSUtil.GetCurrentTimestamp();

        if (force || (timestamp - lastInternetChecked > 60))
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // The coroutine sets internetAvailable only after its request finishes, so the
                // value returned on this call is the earlier one.
                StartCoroutine(CheckInternetIos((bool abc) => {
                    if (abc)
                    {
                        internetAvailable = true;
                    }
                    else
                    {
                        internetAvailable = false;
                    }
                }));
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                // Android uses the same probe coroutine as iOS.
                StartCoroutine(CheckInternetIos((bool abc) => {
                    if (abc)
                    {
                        internetAvailable = true;
                    }
                    else
                    {
                        internetAvailable = false;
                    }
                }));
            }
            lastInternetChecked = timestamp;
        }

        // On iOS, either the network report or the probe saying online counts as online; elsewhere
        // only the probe result counts.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return networkAvailable || internetAvailable;
        }
        else
        {
            return internetAvailable;
        }

	}

    IEnumerator CheckInternetIos(System.Action<bool> done)
    {
        // Requests a fixed check URL. Any non-null error counts as offline, and any completed
        // response counts as online.
        WWW www = new WWW(PSConstants.IOS_INTERNET_CHECK_URL);

        yield return www;

        if (www.error != null)
        {
            Debug.LogWarning("IOS : NO internet" + www.error);
            done(false);
        }
        else
        {
            done(true);
        }
    }

    void InternetConnectivityChangeDetected(string param)
    {
        bool oldNetworkAvailable = networkAvailable;
        // Only a parameter equal to TRUE_STRING counts as connected; any other value means
        // disconnected.
        if (param == PSConstants.TRUE_STRING)
        {
            networkAvailable = true;
        }
        else
        {
            networkAvailable = false;
        }
        // A probe is forced only when the state flips. For example, true followed by a
        // disconnected report forces a probe, while a repeated report waits for the 60-unit
        // interval.
        bool force = !(networkAvailable == oldNetworkAvailable);
        CheckForInternet(force);
    }

    /// <summary>
    /// Handles a game click and ignores it when any of these is true: the game is null, a
    /// force-upgrade popup is on top, the current player has not accepted, input is disabled, or
    /// the same game is already on the board.
    /// </summary>
    void ContinueGame(MultiPlayerGame mpGame)
	{
	    if (mpGame == null)
            return;
             
	    if(PSScreenManager.GetTopMostBaseScreen() is ForceUpgradePopup) 
            return;
        
	    if (mpGame != null &&
            (mpGame.CurrentPlayer != null && !mpGame.CurrentPlayer.AcceptedGame))
                return;

        if (IsEventSystemDisabled())
            return;

        if (PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen && StateMachineManager.Instance.CurrentlyPlayedGame != null && StateMachineManager.Instance.CurrentlyPlayedGame.GameId.Equals(mpGame.GameId))
            return;

        // Running sequences are stopped before the game is switched.
        if (ActionSequenceManager.Instance != null)
            ActionSequenceManager.Instance.KillAllSequences();

        SoundController.instance.PlayTapSound();
        // Assigning the game to the state machine manager is the only step taken here to open it.
        StateMachineManager.Instance.CurrentlyPlayedGame = mpGame;
    }

    
    /// <summary>
    /// Expects args[0] to be a list type and args[1] to be the updated game. Any other first
    /// argument produces no notification.
    /// </summary>
    void CheckAndShowMoveInGameNotif(object[] args)
    {
        WellaLor.BaseScreen topBaseScreen = PSScreenManager.GetTopMostBaseScreen();
        WellaLor.TweenedScreen topTweenedScreen = PSScreenManager.GetTopMostTweenedScreen();
        if (args[0] is MultiplayerGameDataManager.MpListType)
        {
            MultiplayerGameDataManager.MpListType mpListType = (MultiplayerGameDataManager.MpListType)args[0];
            MultiPlayerGame mpGame = (MultiPlayerGame)args[1];

            if (Experiments.MoreGamesOpts == Constants.EXP_MORE_GAMES_CONTROL)
            {
                // Suppresses the notice when a splash, loading or login screen is on top, when the
                // same game is on the board, when the opponent's round is not ahead, or when the
                // game is complete. Example: opponent round 3 against current round 3 is skipped;
                // 4 against 3 goes on.
                if ((mpGame == null) || (PSScreenManager.IsTopBaseScreenOfType(typeof(SplashScreen)))
                                     || (PSScreenManager.IsTopBaseScreenOfType(typeof(LoadingScreen)))
                                     || (PSScreenManager.IsTopTweenedScreenOfType(typeof(LoginScreen)))
                                     || ((PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen)
                                         && StateMachineManager.Instance.CurrentlyPlayedGame != null
                                         && StateMachineManager.Instance.CurrentlyPlayedGame.GameId.Equals(
                                             mpGame.GameId))
                                     || (mpGame.OpponentPlayer.LastPlayedMove.PlayerRoundNo <=
                                         mpGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo)
                                     || (mpGame.CurrentPlayer.GameStatus ==
                                         StateMachineManager.GameStates.CompletedState))
                {
                    return;
                }
            }
            else //EXP_MORE_GAMES_TEST_1
            {
                // Because && binds tighter than ||, the last term suppresses a same-game notice
                // only when the gameboard is on top without a more-games popup. With such a popup
                // open over that board, the notice still shows.
                if ((mpGame == null) || (PSScreenManager.IsTopBaseScreenOfType(typeof(SplashScreen)))
                                     || (PSScreenManager.IsTopBaseScreenOfType(typeof(LoadingScreen)))
                                     || (PSScreenManager.IsTopTweenedScreenOfType(typeof(LoginScreen)))
                                     || (mpGame.OpponentPlayer.LastPlayedMove.PlayerRoundNo <=
                                         mpGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo)
                                     || (mpGame.CurrentPlayer.GameStatus ==
                                         StateMachineManager.GameStates.CompletedState)
                                     || !((topBaseScreen is MoreGamesPopupNew)
                                        || (topBaseScreen is GameboardMoreGamesPopup))
                                        && topTweenedScreen is GameboardScreen
                                        && StateMachineManager.Instance.CurrentlyPlayedGame != null
                                        && StateMachineManager.Instance.CurrentlyPlayedGame.GameId.Equals(
                                            mpGame.GameId))
                {
                    return;
                }
            }



            // Only the your-move, won and lost lists produce a notice; other list types fall
            // through with nothing shown.
            switch (mpListType)
            {
                case MultiplayerGameDataManager.MpListType.YOUR_MOVE:
                case MultiplayerGameDataManager.MpListType.WON_GAMES:
                case MultiplayerGameDataManager.MpListType.LOST_GAMES:
                    // Notifies only when the opponent made the last move.
                    if (mpGame.LastPlayedBy == mpGame.GetOpponentRefId())
                    {
                        ProfileData player = ProfileManager.profileManager.GetProfile(mpGame.GetOpponentRefId());
                        if (player == null)
                        {
                            player = new ProfileData(mpGame.GetOpponentRefId(), mpGame.GetOpponentFbId(),
                                mpGame.GetOpponentName());
                        }

                        // A current-player round of 0 means the opponent has just started the
                        // game, which selects the "started a game" text; any other round selects
                        // the move text.
                        string text = mpGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo == 0
                            ? "%OPPONENT% has started a game with you".Replace("%OPPONENT%",
                                Util.GetFirstName(player.Name))
                            : "%OPPONENT% played their move.".Replace("%OPPONENT%", Util.GetFirstName(player.Name));
                        bool showCtaPluseOnNextGameButton = false;
                        // When the updated game is the one already on the board, the next-game
                        // button pulse is registered and the notice is told to show it.
                        if ((PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen)
                            && StateMachineManager.Instance.CurrentlyPlayedGame != null
                            && StateMachineManager.Instance.CurrentlyPlayedGame.GameId.Equals(mpGame.GameId))
                        {
                            GameBoardBottomHudV2.RaiseRegisterForMoreGamesPulseAnimation(RuntimeWrapper.MoreGamesCtaPulse.ctaPulseTime);
                            showCtaPluseOnNextGameButton = true;
                        }

                        GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Move, text, delegate
                        {
                            // The condition is checked again at tap time. If the game is on the
                            // board with a more-games popup open, the popup is closed through its
                            // back handler; otherwise the game is opened through the click event,
                            // which reaches ContinueGame.
                            if ((PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen)
                                      && StateMachineManager.Instance.CurrentlyPlayedGame != null
                                      && StateMachineManager.Instance.CurrentlyPlayedGame.GameId.Equals(mpGame.GameId))
                            {
                                WellaLor.BaseScreen topScreen = PSScreenManager.GetTopMostBaseScreen();
                                if (topScreen is MoreGamesPopupNew || topScreen is GameboardMoreGamesPopup)
                                {
                                    topScreen.HardwareBackButtonPressed();
                                    Track.TrackCounter(PSConstants.TRACKING_F_PUSH, PSConstants.TRACKING_ACT_CLICK,
                                        PSConstants.TRACKING_ATPN_INGAME, PSConstants.YOUR_TURN_LENGTH, PSConstants.NEXT_GAME_LENGTH);
                                }
                            }
                            else
                            {
                                GameEvents.RaiseOnMultiplayerGameClicked(mpGame);
                                Track.TrackCounter(PSConstants.TRACKING_F_PUSH, PSConstants.TRACKING_ACT_CLICK,
                                    PSConstants.TRACKING_ATPN_INGAME, PSConstants.YOUR_TURN_LENGTH);
                            }
                        }, player, showCtaPluseOnNextGameButton);
                    }

                    break;
            }
        }

    }

    void FireAppPauseTracking()
    {
        // Reports the local time elapsed since the last resume timestamp.
        Track.TrackCounterImmediate(PSConstants.TRACKING_F_SESSION, PSConstants.TRACKING_ACT_APP_PAUSE,
            (PSUtil.GetCurrentLocalTimestamp() -
             PSAppLifecycleEvents.instance.GetAppResumeTimeStamp()).ToString());
    }

    void FireAppResumeTracking()
    {
        // Time spent in the background is the current local timestamp minus the last pause
        // timestamp.
        string timeInBackground =
            (PSUtil.GetCurrentLocalTimestamp() - PSAppLifecycleEvents.instance.GetLastPauseTimeStamp()).ToString();
        string mygamesplayer = string.Empty;
        string opponentgamesplayer = string.Empty;
        string mygamesbot = string.Empty;
        string opponentgamesbot = string.Empty;

        if (MultiplayerGameDataManager.instance != null &&
            MultiplayerGameDataManager.instance.MpGameDictionary.ContainsKey(MultiplayerGameDataManager.MpListType.YOUR_MOVE))
        {
            // The list is copied before counting. Missing lists leave their four count fields as
            // empty strings.
            List<MultiPlayerGame> yourMoveMpGames =
                new List<MultiPlayerGame>(
                    MultiplayerGameDataManager.instance.MpGameDictionary[MultiplayerGameDataManager.MpListType.YOUR_MOVE]);
            int yourMoveCount = yourMoveMpGames.Count;
            int botGames = 0;
            int playerGames = 0;
            for (int i = 0; i < yourMoveCount; i++)
            {
                MultiPlayerGame game = yourMoveMpGames[i];

                if (game.Bot)
                {
                    botGames++;
                }
                else
                {
                    playerGames++;
                }
            }

            mygamesplayer = playerGames.ToString();
            mygamesbot = botGames.ToString();
        }

        if (MultiplayerGameDataManager.instance != null &&
            MultiplayerGameDataManager.instance.MpGameDictionary.ContainsKey(MultiplayerGameDataManager.MpListType.THIER_MOVE))
        {
            // Same split into bot and human games as above, applied to the their-move list.
            List<MultiPlayerGame> theirMoveMpGames =
                new List<MultiPlayerGame>(
                    MultiplayerGameDataManager.instance.MpGameDictionary[MultiplayerGameDataManager.MpListType.THIER_MOVE]);

            int theirMoveCount = theirMoveMpGames.Count;
            int botGames = 0;
            int playerGames = 0;
            for (int i = 0; i < theirMoveCount; i++)
            {
                MultiPlayerGame game = theirMoveMpGames[i];
                if (game.Bot)
                {
                    botGames++;
                }
                else
                {
                    playerGames++;
                }
            }

            opponentgamesplayer = playerGames.ToString();
            opponentgamesbot = botGames.ToString();
        }

        Track.TrackCounter(PSConstants.TRACKING_F_SESSION, PSConstants.TRACKING_ACT_APP_RESUME, timeInBackground,
            mygamesplayer,opponentgamesplayer,mygamesbot,opponentgamesbot);
    }

    void FireAppLaunchTracking()
    {
        string dateTime = "";
        // Builds zero-padded "year-month-day hour:minute:second" text. For example, month 3, day 7
        // and 9:05:03 become "03", "07" and "09:05:03".
        DateTime currentDateTime = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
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
        dateTime = sb.ToString();

        Track.TrackCounter(PSConstants.TRACKING_F_SESSION, PSConstants.TRACKING_ACT_APP_LAUNCH, dateTime);
    }

    private void FireSessionChangedTracking()
    {
        Track.TrackCounter(PSConstants.TRACKING_F_SESSION, "new_session");
    }

    /// <summary>
    /// Shared by the Facebook and Apple login errors. It tracks the failure against the top tweened
    /// screen type and hides the loading popup only if that popup is on top.
    /// </summary>
    private void ShowScreenPostFbLoginError()
    {
        string topMostTweenedScreenType =
            PSScreenManager.GetTopMostTweenedScreen().GetType().ToString();
        Track.TrackCounter(PSConstants.TRACKING_F_USER, PSConstants.FB_CONNECT_ACTION_TRACK,
            "failed", topMostTweenedScreenType);
        if (PSScreenManager.GetTopMostBaseScreen() is LoadingScreen)
            ToggleLoadingScreen(false);
    }

    public bool IsEventSystemDisabled()
    {
        // An unassigned event system counts as enabled, so it never blocks ContinueGame.
        if (eventSystem != null)
        {
            if (eventSystem.enabled == false)
            {
                return true;
            }
        }

        return false;
    }
    void ToggleEventSystem(bool enableEventSystem)
    {
        if (eventSystem != null)
        {
            eventSystem.enabled = enableEventSystem;
        }
    }

    /// <summary>
    /// The parameterless overload matches the lifecycle events, and the string overload matches the
    /// network-change event.
    /// </summary>
    void AssignInternetSourceTrackingCalls()
    {
        PSAppLifecycleEvents.OnApplicationStarted += SendInternetSourceTracking;
        PSAppLifecycleEvents.OnApplicationResumed += SendInternetSourceTracking;
        PSAppLifecycleEvents.OnApplicationPaused += SendInternetSourceTracking;
        GameEvents.OnNetworkChangeDetected += SendInternetSourceTracking;
    }

    /// <summary>
    /// Detaches exactly the four handlers attached in AssignInternetSourceTrackingCalls.
    /// </summary>
    void RemovedInternetSourceTrackingCalls()
    {
        PSAppLifecycleEvents.OnApplicationStarted -= SendInternetSourceTracking;
        PSAppLifecycleEvents.OnApplicationResumed -= SendInternetSourceTracking;
        PSAppLifecycleEvents.OnApplicationPaused -= SendInternetSourceTracking;
        GameEvents.OnNetworkChangeDetected -= SendInternetSourceTracking;
    }

    void SendInternetSourceTracking()
    {
        Track.TrackCounter(PSConstants.TRACKING_F_DEBUG, "", "", PSUtil.GetInternetSource());
    }

    void SendInternetSourceTracking(string param = "")
    {
        Track.TrackCounter(PSConstants.TRACKING_F_DEBUG, "", "", PSUtil.GetInternetSource());
    }
    public void ToggleAdBanner(bool showAdBanner)
    {
        if (adBanner == null)
            return;

        adBanner.SetActive(showAdBanner);
    }

    public bool CheckAndShowOptOutPopup()
    {
        // Returns false without showing anything until both the user and the game instance exist.
        if ((UserWrapper.Instance == null) || (Game.GameInstance == null))
            return false;

        // Shown at most once: only after consent was rejected, and it marks the dialog as seen
        // once shown.
        if (PSPrivacyHelper.Instance.ConsentStatus == PSPrivacyHelper.ConsentType.Rejected &&
            Game.GameInstance.CcpaOptOutDialogSeen == false)
        {
            PSScreenManager.ShowPopup<CCPAv3DataSharingPopup>();
            Game.GameInstance.CcpaOptOutDialogSeen = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false in either of two cases: under the popup-interruption test while a Dbh
    /// gameboard is on top, or during a solo-bot game on the board. Otherwise it delegates to the
    /// state object for the current leaderboard status.
    /// </summary>
    public bool CheckAndShowLeaderboardPopup(LeaderBoardStateMachineManager.LeaderBoardStates? lbStatus = null)
    {
        bool statePopupObtained = false;

        if (Experiments.PopupInterruptionsExp == Constants.EXP_POPUP_INTERRUPTIONS_TEST && (PSScreenManager.GetTopMostTweenedScreen() is DbhGameboardScreen))
        {
            return false;
        }

        if (PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen)
        {
            MultiPlayerGame currentPlayedGame = StateMachineManager.Instance.CurrentlyPlayedGame;
            if (currentPlayedGame != null)
            {
                if (currentPlayedGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
                {
                    return false;
                }
            }
        }

        if (LeaderBoardDataManager.Instance != null &&
            LeaderBoardDataManager.Instance.CurrentLeaderBoard != null &&
            LeaderBoardStateMachineManager.Instance != null &&
            LeaderBoardDataManager.Instance.HasInitialized &&
            LeaderBoardStateMachineManager.Instance.AllStates.Count > 0)
        {
            // The state is looked up by the current leaderboard status. A requested status that
            // differs from the current one shows nothing and returns false.
            LeaderBoardGenericState state = LeaderBoardStateMachineManager.Instance.AllStates[
                LeaderBoardDataManager.Instance.CurrentLeaderBoard.LeaderBoardStatus];
            // A popup is checked only when the requested status, if any, matches the current
            // leaderboard status.
            if (state != null && (lbStatus == null || lbStatus == LeaderBoardDataManager.Instance.CurrentLeaderBoard.LeaderBoardStatus))
            {
                statePopupObtained = state.CheckAndShowStatePopup();
            }
        }

        return statePopupObtained;
    }

    public void ShowLeaderboardScreen(string trackF = PSConstants.EMPTY_STRING)
    {
        // The leaderboard receives showHUD as true when it is opened from a gameboard.
        bool showHUD = PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen;

        if (LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled())
        {
            PSScreenManager.ShowScreen<LeaderboardScreenV3>(showHUD, trackF);
        }
        else
        {
            PSScreenManager.ShowScreen<LeaderboardScreenV2>(showHUD, trackF);
        }
    }

    public bool CheckAndShowForceUpgradePopup()
    {
        int currentVersion = Util.GetVersionCode();

        // Example: a minimum build of 120 against a current build of 118 shows the popup and
        // returns true; 118 against 118 returns false.
        if (RuntimeWrapper.ForceUpgrade.minBuildVersion > currentVersion)
        {
            PSScreenManager.ShowPopup<ForceUpgradePopup>();
            return true;
        }
        else
        {
            return false;
        }
    }

    public void ShowStoreScreen(params object[] args)
    {
        PSScreenManager.ShowScreen<StoreScreenV2>(args);
    }

    public void ShowMiniStorePopup(params object[] args)
    {
        PSScreenManager.ShowPopup<MiniStorePoupV2>(args);
    }

    public Vector3 GetBottomNavQuestButtonTransform()
    {
        // Requires _bottomNavHud to exist, which happens after the first non-splash, non-login
        // screen opens.
        return _bottomNavHud.getQuestButtonTransform();
    }

    public Transform GetBottomNavFriendsButtonTransform()
    {
        return _bottomNavHud.GetFriendsButtonTransform();
    }
    
    /// <summary>
    /// Removes every handler added in Awake, including both first-screen events whatever isOldUser
    /// is; removing a handler that was never added has no effect on a C# event.
    /// TimeManager.Instance must still exist at this point.
    /// </summary>
    void OnDestroy()
    {
        PSScreenManager.OnScreenManagerScreenOpened -= CheckAndShowBottomNavBar;
        PSScreenManager.OnScreenManagerScreenOpened -= CheckAndShowTopProfileHeader;

        onToggleLoadingScreen -= ToggleLoadingScreen;
        PSEngineEvents.onAllEntitiesSynced -= UserWrapper.InitSupportConfig;
        Game.onGameSyncComplete -= CheckAndShowFirstScreen;
        PSEngineEvents.onLoginFlowComplete -= CheckAndShowFirstScreen;
        PSEngineEvents.onAllEntititesRead -= CheckAndShowFirstScreen;
        FirebaseDynamicLinks.OnSuccessfullDynamicLinkReceived -= ParseDataForDynamicLink;

        GameEvents.OnNetworkChangeDetected -= InternetConnectivityChangeDetected;
        GameEvents.onSuccessfullMpgameUpdate -= CheckAndShowMoveInGameNotif;
        GameEvents.OnMultiplayerGameClicked -= ContinueGame;
        PSAppLifecycleEvents.OnApplicationPaused -= FireAppPauseTracking;
        PSAppLifecycleEvents.OnApplicationResumed -= FireAppResumeTracking;
        PSAppLifecycleEvents.OnApplicationStarted -= FireAppLaunchTracking;
        PSAppLifecycleEvents.SessionChangeEvent -= FireSessionChangedTracking;
        FacebookWrappper.OnFbLoginError -= ShowScreenPostFbLoginError;
        GameAppleSignIn.OnAppleLoginError -= ShowScreenPostFbLoginError;
        GameEvents.OnToggleEventSystem -= ToggleEventSystem;
        PSAppLifecycleEvents.OnApplicationPaused -= AdjustEventManager.FireRetentionEvents;
        PSAppLifecycleEvents.OnApplicationResumed -= QuestEvents.RaiseOnAnyQuestTaskActionDone;
        PSAppLifecycleEvents.OnApplicationResumed -= TimeManager.Instance.CheckForDayChange;
        PSEngineEvents.UnregisterFromDayChange(FirebaseEvents.FireFirebaseRetentionEvents);

        RemovedInternetSourceTrackingCalls();
    }
}
