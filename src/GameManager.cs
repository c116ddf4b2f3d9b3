/*
 * Bootstraps the game's runtime services on the GameObject this component sits on. Awake publishes
 * the static Instance, adds service components, and registers each data manager with its local
 * file names, a load type and a network controller name, listing with PSJobManager the managers
 * each one depends on. When a job manager exists, Awake ends by calling
 * PSJobManager.InitializeManagers. The handler subscribed to PSEngineEvents.onAllEntititesRead
 * then adds UI and gameplay components, instantiates the purchase and sound prefabs and registers
 * the search data manager, so those pieces appear only after that event fires. OnDestroy removes
 * the subscription.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ZallaVan;
using Playsimple.Ads;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// Awake assigns Instance with no check, so a second GameManager that wakes replaces the static
/// reference and adds its own full set of components to its own GameObject.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Asset bundle references resolved with GetAsset and instantiated. The purchase and sound
    /// prefabs are created after all entities are read, and the ads manager prefab at the end of
    /// Awake.
    /// </summary>
    [Space]
    [Header("PREFAB REFERENCES")]
    [SerializeField]
    private AssetBundleReference<GameObject> _adjustPurchasePrefab;
    [SerializeField]
    private AssetBundleReference<GameObject> _soundControllerPrefab;
    [SerializeField]
    private AssetBundleReference<GameObject> _gamesAdsManagerPreab;

    /// <summary>
    /// Null until the first GameManager wakes, then overwritten by every later one.
    /// </summary>
    public static GameManager Instance;

    void Awake()
    {
        UIController.SetOldUserBool();
        // Subscribed at the start of Awake, so the handler is attached before InitializeManagers
        // runs at the end. OnDestroy removes it again; otherwise the event would keep holding a
        // delegate to this destroyed component.
        PSEngineEvents.onAllEntititesRead += this.AddPostReadIsComplete;
        Instance = this;
        NewtonsoftHelper.EnsureDataStructures();
        Library.LocalNotifications.LocalNotificationsV2 localNotificationsV2 = Library.LocalNotifications.LocalNotificationsV2.Instance;
        LocalNotifs localNotifs = LocalNotifs.Instance;
        // The privacy helper and popup manager are installed as the shared instances here.
        // InitializePrivacyFlows relies on PSPrivacyHelper.Instance having been set by this line.
        common_infra.Unity.PSPrivacyHelper.Instance = new GamePrivacyHelper();
        PopupManager.Instance = gameObject.AddComponent<GamePopupManager>();
        gameObject.AddComponent<ConnectionWrapper>();

        PSInternetStatus psInternetStatus = gameObject.AddComponent<PSInternetStatus>();
        // Registered with no files, the user controller and the "ping" action, and with an empty
        // dependency list. The check is then started at once through the static
        // PSInternetStatus.instance.
        psInternetStatus.RegisterComponent(new List<string>(), PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.user.ToString(), "ping");
        PSJobManager.AddDependency(psInternetStatus, new List<PSJobManager.IManager>());
        PSInternetStatus.instance.CheckForInternet();
        FirebaseDynamicLinks firebaseDynamicLinks = gameObject.AddComponent<FirebaseDynamicLinks>();
        PSJobManager.AddDependency(firebaseDynamicLinks, new List<PSJobManager.IManager>());
        this.gameObject.AddComponent<BotGameManager>();
        this.gameObject.AddComponent<ImageDownloader>();
        this.gameObject.AddComponent<IAPManager>();
        this.gameObject.AddComponent<QuestCenterController>();
        this.gameObject.AddComponent<NotificationPermissionHandler>();


        UserWrapper userWrapper = UserWrapper.Instance;
        // Each RegisterComponent call passes the manager's local file names, OnGameLoad, the
        // network controller name and, in some calls, an action name. userWrapper gets an empty
        // dependency list, and later managers list it as a prerequisite.
        userWrapper.RegisterComponent(new List<string>() { "playerInfo.dat" }, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.user.ToString());
        PSJobManager.AddDependency(userWrapper, new List<PSJobManager.IManager>());

        GamesAdsDataManager gamesAdsDataManager = GamesAdsDataManager.Instance;
        // Uses PSConstants.CONTROLLER_NONE rather than a NetworkController name, and lists no
        // dependencies.
        gamesAdsDataManager.RegisterComponent(new List<string>() { "gamesAdsData.dat" }, PSGameUtil.LoadContentActionType.OnGameLoad, PSConstants.CONTROLLER_NONE);
        PSJobManager.AddDependency(gamesAdsDataManager, new List<PSJobManager.IManager>());

        Game gameInfo = Game.GameInstance;
        gameInfo.RegisterComponent(new List<string>() { "gameInfo.dat" }, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.game.ToString());
        // gameInfo depends on userWrapper, and most managers below list gameInfo, so these two
        // form the base of the dependency chain.
        PSJobManager.AddDependency(gameInfo, new List<PSJobManager.IManager> { userWrapper });


        Track track = this.gameObject.AddComponent<Track>();
        track.RegisterComponent(new List<string>() { "track.dat" }, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.track.ToString());
        PSJobManager.AddDependency(track, new List<PSJobManager.IManager> { gameInfo });

        ExperimentWrapper experimentWrapper = ExperimentWrapper.Instance;
        experimentWrapper.RegisterComponent(new List<string>() { "expinfo.dat" }, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.exp.ToString());
        PSJobManager.AddDependency(experimentWrapper, new List<PSJobManager.IManager>() { userWrapper, gameInfo });

        // Second registration of the same PSInternetStatus component, this time with the game
        // controller and the "fetchTime" action. It lists gameInfo as a dependency, whereas the
        // "ping" registration above lists none.
        psInternetStatus.RegisterComponent(new List<string>(), PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.game.ToString(), "fetchTime");
        PSJobManager.AddDependency(psInternetStatus, new List<PSJobManager.IManager>() { gameInfo });

        RuntimeWrapper runtimeWrapper = RuntimeWrapper.Instance;
        runtimeWrapper.RegisterComponent(new List<string>() { "runtime.dat" }, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.Runtime.ToString());
        PSJobManager.AddDependency(runtimeWrapper, new List<PSJobManager.IManager> { gameInfo });

        ProfileManager profileManager = new ProfileManager(0);
        profileManager.RegisterComponent(new List<string>() { "profileData.dat" }, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.profileData.ToString());
        PSJobManager.AddDependency(profileManager, new List<PSJobManager.IManager> { gameInfo });

        FriendsDataManager friendsDataManager = new FriendsDataManager(0);
        friendsDataManager.RegisterComponent(new List<string>() { "friendsData.dat" }, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.friends.ToString());
        PSJobManager.AddDependency(friendsDataManager, new List<PSJobManager.IManager> { gameInfo });

        VersusStatsDataManager versusStatsDataManager = new VersusStatsDataManager(0);
        // Passes CONTROLLER_NONE and ACTION_NONE, unlike the neighbouring managers that name a
        // controller.
        versusStatsDataManager.RegisterComponent(new List<string>() { "vsStats.dat" }, PSGameUtil.LoadContentActionType.OnGameLoad, PSConstants.CONTROLLER_NONE, PSConstants.ACTION_NONE);
        PSJobManager.AddDependency(versusStatsDataManager, new List<PSJobManager.IManager> { gameInfo });

        RandomPlayersDataManager randomPlayersDataManager = new RandomPlayersDataManager(0);
        randomPlayersDataManager.RegisterComponent(new List<string>() { "randomplayers.dat" }, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.game.ToString(), Constants.ActionController.randomPlayers.ToString());
        PSJobManager.AddDependency(randomPlayersDataManager, new List<PSJobManager.IManager> { gameInfo });


        MultiplayerGameDataManager multiplayerGameDataManager = this.gameObject.AddComponent<MultiplayerGameDataManager>();
        // One manager owns two files. The notification data manager below lists this one as a
        // dependency.
        multiplayerGameDataManager.RegisterComponent(new List<string>() { "mpGameInfo.dat", "solompGameInfo.dat" },
            PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.mpGame.ToString());
        PSJobManager.AddDependency(multiplayerGameDataManager, new List<PSJobManager.IManager> { userWrapper, gameInfo });

        MultiPlayerGameNotifDataManager multipPlayerGameNotifDataManager = this.gameObject.AddComponent<MultiPlayerGameNotifDataManager>();
        multipPlayerGameNotifDataManager.RegisterComponent(new List<string>() { "botNotifGameData.dat", "scheduleNotifData.dat" },
            PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.mpGame.ToString());
        PSJobManager.AddDependency(multipPlayerGameNotifDataManager, new List<PSJobManager.IManager> { multiplayerGameDataManager, gameInfo });

        ImageDataSet imageDataSet = new ImageDataSet(0);
        imageDataSet.RegisterComponent(new List<string>() { "imageData.dat", "gameIconData.dat" }, PSGameUtil.LoadContentActionType.OnGameLoad);
        PSJobManager.AddDependency(imageDataSet, new List<PSJobManager.IManager> { gameInfo });

        FirebaseNotificationInitializer firebaseNotificationInitializer = this.gameObject.AddComponent<FirebaseNotificationInitializer>();
        FirebaseDB firebaseDB = this.gameObject.AddComponent<FirebaseDB>();

        // Both Firebase components are added before their dependencies are declared. Each lists
        // gameInfo and multiplayerGameDataManager.
        PSJobManager.AddDependency(firebaseNotificationInitializer, new List<PSJobManager.IManager> { gameInfo, multiplayerGameDataManager });
        PSJobManager.AddDependency(firebaseDB, new List<PSJobManager.IManager> { gameInfo, multiplayerGameDataManager });

        // This manager gets only a dependency entry and no RegisterComponent call, so no file
        // names or controller are given for it. It lists four managers as prerequisites.
        SytezoQuestsManager sytezoQuestsManager = new SytezoQuestsManager(0);
        PSJobManager.AddDependency(sytezoQuestsManager, new List<PSJobManager.IManager> { runtimeWrapper, userWrapper, gameInfo, experimentWrapper });

        LeaderBoardDataManager leaderBoardDataManager = new LeaderBoardDataManager(0);
        leaderBoardDataManager.RegisterComponent(new List<string>() { "classicleaderboard.dat", "classiclbConfig.cfg" }, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.leaderboard.ToString());
        PSJobManager.AddDependency(leaderBoardDataManager, new List<PSJobManager.IManager> { userWrapper, gameInfo, experimentWrapper, runtimeWrapper });

        MotdDataManager motdDataManager = new MotdDataManager(0);
        motdDataManager.RegisterComponent(new List<string>() { "motd.dat" }, PSGameUtil.LoadContentActionType.OnGameLoad);
        // Has the longest prerequisite list here: five managers, including
        // randomPlayersDataManager.
        PSJobManager.AddDependency(motdDataManager, new List<PSJobManager.IManager> { runtimeWrapper, experimentWrapper, gameInfo, multiplayerGameDataManager, randomPlayersDataManager });

        EngagementMetrics engagementMetrics = new EngagementMetrics();

        MpGameEngagementOptimization mpGameEngagementOptimization = new MpGameEngagementOptimization();

        CrashlyticsManager crashlyticsManager = new CrashlyticsManager();

        DictionaryManager dictionaryManager = new DictionaryManager(0);
        dictionaryManager.RegisterComponent(new List<string>() { ".dictonary.txt" }, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.dictionary.ToString());
        PSJobManager.AddDependency(dictionaryManager, new List<PSJobManager.IManager> { gameInfo });

        WotdDataManager wotdDataManager = new WotdDataManager(0);
        wotdDataManager.RegisterComponent(new List<string>() { "wotdConfig.json" }, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.wotd.ToString());
        PSJobManager.AddDependency(wotdDataManager, new List<PSJobManager.IManager> { gameInfo });

        SoloSeriesManager soloSeriesManager = new SoloSeriesManager();

        ChatManager chatManager = new ChatManager(0);
        chatManager.RegisterComponent(new List<string>() { "chatsManager.dat" }, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.chat.ToString());
        PSJobManager.AddDependency(chatManager, new List<PSJobManager.IManager> { experimentWrapper, gameInfo, multiplayerGameDataManager, runtimeWrapper });

        DbhDataManager dbhDataManager = new DbhDataManager(0);
        dbhDataManager.RegisterComponent(new List<string>() { "dailyBingohunt.dat", "dailyBingoHuntConfig.json" }, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.dailyBingoHunt.ToString());
        PSJobManager.AddDependency(dbhDataManager, new List<PSJobManager.IManager> { gameInfo, experimentWrapper, runtimeWrapper });

        InventoryDataManager inventoryDataManager = new InventoryDataManager(0);
        inventoryDataManager.RegisterComponent(new List<string>() { "inventory.dat" }, PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.inventory.ToString());
        // Lists only userWrapper, not gameInfo.
        PSJobManager.AddDependency(inventoryDataManager, new List<PSJobManager.IManager> { userWrapper });

        FreshdeskSupportMailManager freshdeskSupportMailManager = new FreshdeskSupportMailManager(0);
        // Registered with no files and an empty dependency list.
        freshdeskSupportMailManager.RegisterComponent(new List<string>(), PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.support.ToString());
        PSJobManager.AddDependency(freshdeskSupportMailManager, new List<PSJobManager.IManager>());

        // The ads manager prefab is instantiated during Awake, unlike the purchase and sound
        // prefabs, which wait for the entities-read event.
        GameObject.Instantiate(_gamesAdsManagerPreab.GetAsset());

        // InitializeManagers runs only when PSJobManager.JobManager is non-null. Otherwise Awake
        // returns having only registered the managers.
        if (PSJobManager.JobManager != null)
        {
            PSJobManager.InitializeManagers();
        }
    }



    private void UpdateInternalStoragePath()
    {
        bool isInternalPathValid = false;
        if (PlayerPrefs.HasKey("INTERNAL_PATH"))
        {
            if (Directory.Exists(PlayerPrefs.GetString("INTERNAL_PATH")))
                isInternalPathValid = true;
        }

        if (!isInternalPathValid)
            UpdateInternalStoragePlayerPrefs();
    }

    private void UpdateInternalStoragePlayerPrefs()
    {
        string internalPath = Util.GetInternalPath();

        if (!string.IsNullOrEmpty(internalPath))
        {
            PlayerPrefs.SetString("INTERNAL_PATH", internalPath);
            PlayerPrefs.Save();
        }
    }

    public void InitializePrivacyFlows()
    {
        // Passes the helper's own HidePrivacyPolicy, then HandleLockedScreen twice, to Initialize.
        // Calling this before Awake has set PSPrivacyHelper.Instance would dereference a helper
        // this class has not yet installed.
        common_infra.Unity.PSPrivacyHelper.Instance.Initialize(common_infra.Unity.PSPrivacyHelper.Instance.HidePrivacyPolicy, common_infra.Unity.PSPrivacyHelper.Instance.HandleLockedScreen, common_infra.Unity.PSPrivacyHelper.Instance.HandleLockedScreen);
    }

    /// <summary>
    /// Handler for onAllEntititesRead; the args array is not read. Components added here exist only
    /// after that event, so lookups made earlier find none. If the event is raised more than once,
    /// each call adds another set of components and another copy of each prefab.
    /// </summary>
    private void AddPostReadIsComplete(object[] args)
    {
        this.gameObject.AddComponent<LocalNotificationManager>();
        this.gameObject.AddComponent<FacebookWrappper>();
        this.gameObject.AddComponent<StateMachine.LeaderBoardStateMachineManager>();
        this.gameObject.AddComponent<ActionSequenceManager>();
        this.gameObject.AddComponent<MoveManager>();
        this.gameObject.AddComponent<AnimationManager>();
        this.gameObject.AddComponent<SoloSeriesUIController>();
        this.gameObject.AddComponent<ChatUIController>();
        gameObject.AddComponent<IdleTimeManager>();
        gameObject.AddComponent<FriendsUIController>();
        AttachAdjustPurchase();
        AttachSoundControllerPrefab();
        RegisterDataManagerPostReadComplete();
    }
    private void RegisterDataManagerPostReadComplete()
    {
        // The search manager is created and registered after Awake's InitializeManagers call, and
        // it gets no PSJobManager dependency entry.
        SearchDataManager searchDataManager = new SearchDataManager(0);

        searchDataManager.RegisterComponent(new List<string>(), PSGameUtil.LoadContentActionType.OnGameLoad, Constants.NetworkController.search.ToString());
    }
    private void OnDestroy()
    {
        // Matches the subscription made in Awake.
        PSEngineEvents.onAllEntititesRead -= this.AddPostReadIsComplete;
    }

    /// <summary>
    /// Each call adds a new T to this GameObject, even when one is already present, unless T
    /// disallows multiple components.
    /// </summary>
    public void AddMonoBehaviour<T>() where T : MonoBehaviour
    {
        this.gameObject.AddComponent<T>();
    }

    private void AttachAdjustPurchase()
    {
        // GetAsset must yield a loaded prefab by the time the entities-read event fires.
        GameObject.Instantiate(_adjustPurchasePrefab.GetAsset());
    }
    private void AttachSoundControllerPrefab()
    {
        GameObject.Instantiate(_soundControllerPrefab.GetAsset());
    }
}
