/*
 * Turns incoming Firebase dynamic links into FirebaseDynamicLinkUser objects and builds shortened
 * share links for the player, one per share source. Start runs the Firebase dependency check, and
 * on success Update waits until all entities are inited before calling InitializeFirebase. That
 * method subscribes to incoming links and starts the other Firebase-dependent systems. Short links
 * are built on task continuations and queued under a lock, and Update moves them into PlayerPrefs
 * keyed by share source, one per frame. URLs already handled are kept in dynamicLinkList, which is
 * saved and restored through the game-data methods, so a reused link is rejected.
 */
using System;
using System.Collections.Generic;
using Firebase;
using Firebase.DynamicLinks;
using UnityEngine;
using System.Text;
using PlayerPrefs = UnityEngine.PlayerPrefs;
using Object = UnityEngine.Object;

public class FirebaseDynamicLinks : BaseMonoGameDataManager
{
    /// <summary>
    /// Set in Awake; AddReceivedLinkToList passes it to the save request.
    /// </summary>
    public static FirebaseDynamicLinks instance;
    /// <summary>
    /// Delay in seconds between Update seeing entities ready and InitializeFirebase running.
    /// </summary>
    private const float TIME_TO_INVOKE_INIT_METHOD = 0.5f;
    private const string FIELD_DYNAMIC_LINK = "dynamicLinks";
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
    /// <summary>
    /// Starts true so Update cannot start initialization until ExecuteUpdateTasks clears it after a
    /// successful dependency check.
    /// </summary>
    private bool firebaseInitUpdateExecuted = true;
    /// <summary>
    /// Shared with the link continuations and read by Update, so it is only touched inside
    /// lock(generatedDLs).
    /// </summary>
    private bool deepLinksGenerated = false;
    /// <summary>
    /// Template whose %DATA%, %TRACKER% and %CAMPAIGN% placeholders are filled in by
    /// CreateDynamicLinkComponents.
    /// </summary>
    private const string DEEP_LINK_SHARE_URL = "https://share.wordgame.example/misc_web_server/wordon/WebPages/wobi.html?data=%DATA%&tracker=%TRACKER%&campaign=%CAMPAIGN%";
    private const string FIREBASE_DYNAMIC_LINK_DOMAIN = "https://links.wordgame.example";
    public const string DEEP_LINK_ARGUMENT_KEY_DATA = "data";
    public const string DEEP_LINK_ARGUEMNT_KEY_TRACKER = "tracker";
    public const string DEEP_LINK_ARGUMENT_KEY_CAMPAIGN = "campaign";
    /// <summary>
    /// One short link is built per entry, and each entry is also the PlayerPrefs key under which
    /// its saved link is stored.
    /// </summary>
    private static readonly string[] DEEP_LINK_SHARE_SOURCES = new string[] { "home_screen", "create_screen", "friends_screen", "gameover_screen", "leaderboard_screen", "questcenter_screen" , "dicitionary" , "dbh"};

    private static bool linkReceived = false;
    public static bool LinkReceived => linkReceived;

    private string dummyURL = "https://share.wordgame.example/misc_web_server/wordon/WebPages/wobi.html?data=3rm571j::Player:3&tracker=bt4yfly&campaign=friends_screen_staging";
    private string receivedURL = string.Empty;

    //This is used to check if the url has been already received in a previous session
    private List<string> dynamicLinkList = new List<string>();
    /// <summary>
    /// Filled by short-link continuations and drained by Update, always under a lock on this queue.
    /// </summary>
    private Queue<KeyValuePair<string, string>> generatedDLs;

    /// <summary>
    /// Set by InitializeFirebase; until then short links are refused and analytics events are
    /// queued in FirebaseEvents.
    /// </summary>
    public static bool firebaseInitialized = false;

    public static Action<FirebaseDynamicLinkUser> OnSuccessfullDynamicLinkReceived;

    #region Init_Methods
    public static void RaiseOnSuccessfullDynamicLinkReceived(FirebaseDynamicLinkUser firebaseDynamicLinkUser) => OnSuccessfullDynamicLinkReceived?.Invoke(firebaseDynamicLinkUser);

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        List<string> fileNames = new List<string>();
        fileNames.Add("dynamicLinks.dat");
        RegisterComponent(fileNames, PSGameUtil.LoadContentActionType.OnGameLoad, "none");

        instance = this;

        generatedDLs = new Queue<KeyValuePair<string, string>>();

        // onLoginFlowComplete has two handlers, so both the caller-supplied links and the
        // per-source regeneration run on that event.
        PSEngineEvents.onLoginFlowComplete += CreateShortLink;
        PSEngineEvents.onAllEntitiesSynced += CheckAndRegenerateGeneralDeepLink;
        PSEngineEvents.onLoginFlowComplete += CheckAndRegenerateGeneralDeepLink;
    }

    // Use this for initialization
    void Start()
    {
        CheckAndFixFirebaseDependencies();
    }

    private void OnLinkReceived(string url)
    {
        receivedURL = url;
        // A URL already in the persisted list gets the "Link Expired" notice and no user event;
        // URLs are only added to the list by AddReceivedLinkToList.
        if (dynamicLinkList.Contains(receivedURL))
        {
            GameEvents.onInGameNotifTrigger(InGameNotifType.Error, "Link Expired", null, null, false);
            return;
        }

        PSGameUtil.LoggerUtil("FirebaseDynamicLink","Link received is:" + url);

        linkReceived = true;

        FirebaseDynamicLinkUser firebaseDynamicLinkUser = GetFirebaseDynamicLinkUser(receivedURL);
        RaiseOnSuccessfullDynamicLinkReceived(firebaseDynamicLinkUser);
    }

    /// <summary>
    /// With no argument it parses the last received URL, and returns null if there is none or the
    /// URL yields no user. Parse errors from Uri or the split are caught and logged, and null is
    /// returned.
    /// </summary>
    public FirebaseDynamicLinkUser GetFirebaseDynamicLinkUser(string receivedUrlOnClient = "")
    {
        FirebaseDynamicLinkUser firebaseDynamicLinkUser = null;

        if (string.IsNullOrEmpty(receivedUrlOnClient)) { receivedUrlOnClient = receivedURL; }
        if (string.IsNullOrEmpty(receivedUrlOnClient)) { return null; }

        try
        {
            Uri uri = new Uri(receivedUrlOnClient);
            string query = uri.Query;

            // Without a query string, the text between the first and second "=" is taken, e.g.
            // "x=id:src:name" gives "id:src:name" for the colon-separated branch of
            // CreateFirebaseDynamicLinkUser.
            if (string.IsNullOrEmpty(query))
            {
                string dataString = receivedUrlOnClient.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries)[1];
                firebaseDynamicLinkUser = CreateFirebaseDynamicLinkUser(dataString);
            }
            else
            {
                // Uri.Query keeps its leading "?", which sends CreateFirebaseDynamicLinkUser into
                // its key=value branch.
                firebaseDynamicLinkUser = CreateFirebaseDynamicLinkUser(query);
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("FirebaseDynamicLink","GetDataFromReceivedURL", "Exception while getting data from deep link url : " + receivedUrlOnClient, e);
        }

        return firebaseDynamicLinkUser;
    }
    
    private void ExecuteUpdateTasks()
    {
        firebaseInitUpdateExecuted = false;
    }

    /// <summary>
    /// The continuation only records the status and clears the Update flag; InitializeFirebase
    /// itself runs later from Update through Invoke.
    /// </summary>
    private void CheckAndFixFirebaseDependencies()
    {
        PSGameUtil.LoggerUtil("FirebaseDynamicLink","Firebase init start");
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
            dependencyStatus = task.Result;
            PSGameUtil.LoggerUtil("FirebaseDynamicLink","Checking dependencies");
            if (dependencyStatus == DependencyStatus.Available)
            {
                ExecuteUpdateTasks();
            }
            else
            {
                PSGameUtil.LoggerError("FirebaseDynamicLink", "CheckAndFixFirebaseDependencies", String.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            } 
        });  
    }

    /// <summary>
    /// Setting firebaseInitialized before FireEventsPostInitialization matters: FireFirebaseEvent
    /// queues again while the flag is false, so the replayed events would just be queued again.
    /// </summary>
    private void InitializeFirebase()
    {
        firebaseInitialized = true;

        DynamicLinks.DynamicLinkReceived += OnDynamicLink;

        if (FirebaseDB.initializationNeeded)
        {
            FirebaseDB.InitializeDBRefs();
        }

        if (FirebaseNotificationInitializer.instance != null)
        {
            FirebaseNotificationInitializer.instance.InitializeFirebaseNotifs();
        }

        FirebaseEvents.FireEventsPostInitialization();
        
        CrashlyticsManager.SetUserId();

        FirebaseAnalyticsManager.FetchFirebaseAppInstanceId();
    }

    private void OnDynamicLink(object sender, ReceivedDynamicLinkEventArgs e)
    {
        PSGameUtil.LoggerUtil("FirebaseDynamicLink","Dynamic Link Received");
        string url = e.ReceivedDynamicLink.Url.OriginalString;

        PSGameUtil.LoggerUtil("FirebaseDynamicLink", "Received url : " + url);
        OnLinkReceived(url);
    }
    #endregion


    #region Deep_Links_Implementation
    /// <summary>
    /// Event handler: args[0] must be a non-empty string of link data, and an optional bool args[1]
    /// asks for the results to be queued for PlayerPrefs. Any other shape of arguments does
    /// nothing.
    /// </summary>
    public void CreateShortLink(params object[] args)
    {
        if (args.Length == 0)
        {
            return;
        }

        if (args[0] is string)
        {
            bool saveLink = false;

            if (args.Length > 1 && args[1] != null && args[1] is bool)
            {
                saveLink = (bool)args[1];
            }

            string data = (string)args[0];
            if (!string.IsNullOrEmpty(data))
            {
                for (int i = 0; i < DEEP_LINK_SHARE_SOURCES.Length; i++)
                {
                    string campaignName = DEEP_LINK_SHARE_SOURCES[i];

                    if (string.IsNullOrEmpty(campaignName)) { continue; }

                    CreateShortDynamicLink(data, campaignName, saveLink);
                }
            }
        }
    }

    /// <summary>
    /// Fills the share template and wraps it for Firebase, using the same long URL as the iOS, iPad
    /// and Android fallback.
    /// </summary>
    private DynamicLinkComponents CreateDynamicLinkComponents(string data, string campaignName)
    {
        StringBuilder dynamicLink = new StringBuilder(DEEP_LINK_SHARE_URL);

        dynamicLink = dynamicLink.Replace("%DATA%", data);
        dynamicLink = dynamicLink.Replace("%TRACKER%", "bt4yfly");

        // Only the "dbh" source uses an image URL taken from the player's profile; every other
        // source uses the fixed banner.
        string socialImageURL = campaignName.Equals("dbh") ? Util.GetS3DBhImageURL(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId, false)) : "https://cdn.wordgame.example/misc_web_server/wordon/ArtAssets/FbBanner.png";

        // The suffix changes only this local copy used in the URL; the caller's campaign name,
        // used as the PlayerPrefs key, stays unsuffixed.
        campaignName += "_staging";
        dynamicLink = dynamicLink.Replace("%CAMPAIGN%", campaignName);

        DynamicLinkComponents dynamicLinkComponents = new DynamicLinkComponents(
            new Uri(dynamicLink.ToString()),
            FIREBASE_DYNAMIC_LINK_DOMAIN
        )
        {
            IOSParameters = new IOSParameters("com.example.wordbingo")
            {
                FallbackUrl = new Uri(dynamicLink.ToString()),
                IPadFallbackUrl = new Uri(dynamicLink.ToString())
            },
            AndroidParameters = new AndroidParameters("in.example.wordbingo")
            {
                FallbackUrl = new Uri(dynamicLink.ToString())
            },
            SocialMetaTagParameters = new SocialMetaTagParameters()
            {
                Title = "Word Bingo - Fun Word Game",
                Description = "Play the best online word game & join the fun in the biggest word game community",
                ImageUrl = new Uri(socialImageURL)
            }
        };

        return dynamicLinkComponents;
    }

    /// <summary>
    /// Links asked for before InitializeFirebase has run are dropped with an error, not queued for
    /// later.
    /// </summary>
    private void CreateShortDynamicLink(string data, string campaignName, bool saveDL = false)
    {
        if (!firebaseInitialized)
        {
            PSGameUtil.LoggerError("FirebaseDynamicLink", "CreateShortDynamicLink", "Firebase is not initialised.  Hence returning");
            return;
        }

        if (string.IsNullOrEmpty(data))
        {
            PSGameUtil.LoggerError("FirebaseDynamicLink", "CreateShortDynamicLink", "Will not create deep link as data sent is empty");
            return;
        }

        DynamicLinkOptions options = new DynamicLinkOptions()
        {
            PathLength = DynamicLinkPathLength.Short
        };
        DynamicLinkComponents dynamicLinkComp = CreateDynamicLinkComponents(data, campaignName);

        // The continuation can run off the main thread, so it only enqueues under the lock and
        // leaves the PlayerPrefs writes to Update.
        DynamicLinks.GetShortLinkAsync(dynamicLinkComp, options).ContinueWith(task => {
            if (task.IsCanceled)
            {
                PSGameUtil.LoggerError("FirebaseDynamicLink", "CreateShortDynamicLink", "GetShortLinkAsync was canceled.");
            }
            else if (task.IsFaulted)
            {
                PSGameUtil.LoggerError("FirebaseDynamicLink", "CreateShortDynamicLink", "GetShortLinkAsync encountered an error: " + task.Exception);
            }
            else
            {
                ShortDynamicLink link = task.Result;
                PSGameUtil.LoggerUtil("FirebaseDynamicLink", "Generated short link " + link.Url);

                if (saveDL)
                {
                    PSGameUtil.LoggerUtil("FirebaseDynamicLink", "Short link is: " + link.Url.OriginalString);
                    lock (generatedDLs)
                    {
                        // Keyed by the unsuffixed campaign name, e.g. "home_screen", which
                        // CheckAndRegenerateGeneralDeepLink later looks up.
                        generatedDLs.Enqueue(new KeyValuePair<string, string>(campaignName, link.Url.OriginalString));
                        deepLinksGenerated = true;
                    }
                }

                // Log warnings received
                List<string> warnings = new List<string>(link.Warnings);
                if (warnings.Count > 0)
                {
                    foreach (string warning in warnings)
                    {
                        Debug.LogWarning(warning);
                    }
                }
            }
        });
    }
    #endregion Deep_Links_Implementation
    

    void Update()
    {
        // Runs at most once per successful dependency check, because the flag is set back to true
        // before the delayed call.
        if (!firebaseInitUpdateExecuted && PSJobManager.AllEntitiesInited)
        {
            firebaseInitUpdateExecuted = true;
            Invoke("InitializeFirebase", TIME_TO_INVOKE_INIT_METHOD);
        }

        lock (generatedDLs)
        {
        if (deepLinksGenerated && generatedDLs.Count > 0)
        {
            // Only one link is written per frame; the flag stays set until the queue is empty.
            KeyValuePair<string, string> deeplink = generatedDLs.Dequeue();

            // A default pair, with null key and value, is not written and clears the flag.
            if (!deeplink.Equals(default(KeyValuePair<string, string>)))
            {
                PlayerPrefs.SetString(deeplink.Key, deeplink.Value);
                PlayerPrefs.Save();
            }
            else
            {
                deepLinksGenerated = false;
            }

            if (generatedDLs.Count == 0)
            {
                deepLinksGenerated = false;
            }
        }
        }
    }

    public void SetLinkReceived(bool status)
    {
        linkReceived = status;
    }


    #region IGameData_Methods
    public override JSONObject SaveContent(int index)
    {
        JSONObject obj = new JSONObject();

        // The URL list is stored as one string joined with "[*]", and RestoreContent splits it
        // with the same separator.
        obj.AddField(FIELD_DYNAMIC_LINK, PSUtil.ConvertStringListToString(dynamicLinkList, "[*]"));

        return obj;
    }

    public override void RestoreContent(JSONObject obj, int index)
    {
        try
        {
            // If the field is missing or parsing throws, the error is logged and the current list
            // is kept.
            dynamicLinkList = PSUtil.ConvertStringToStringList(obj.GetField(FIELD_DYNAMIC_LINK).str, "[*]");
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("FirebaseDynamicLink", "RestoreContent", "Exception while restoring the dynamic links: ", e);
        }
    }

    public override JSONObject ResetContent()
    {
        return new JSONObject();
    }

    /// <summary>
    /// Maps this component to its data files through PSGameUtil with the OnGameLoad load type.
    /// </summary>
    public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller, string actionController = "none")
    {
        PSGameUtil.MapComponentToContent(this, fileNames, PSGameUtil.LoadContentActionType.OnGameLoad, controller, actionController);
    }

    /// <summary>
    /// Records the last received URL only once, then asks for a save so OnLinkReceived rejects it
    /// in later sessions.
    /// </summary>
    public void AddReceivedLinkToList()
    {
        if (!dynamicLinkList.Contains(receivedURL))
        {
            dynamicLinkList.Add(receivedURL);
        }

        PSGameUtil.RequestSaveContent(instance, false);
    }

    /// <summary>
    /// Builds and saves a short link for each share source that has no link in PlayerPrefs yet.
    /// Sources already stored are skipped, so only missing ones cost a network call.
    /// </summary>
    private void CheckAndRegenerateGeneralDeepLink(params object[] args)
    {
        string dataForReferral = UserWrapper.EncodeDataForDeepLink();

        if (!string.IsNullOrEmpty(dataForReferral))
        {
            for (int i = 0; i < DEEP_LINK_SHARE_SOURCES.Length; i++)
            {
                string campaignName = DEEP_LINK_SHARE_SOURCES[i];

                string shortLink = PlayerPrefs.GetString(campaignName);
                if (string.IsNullOrEmpty(shortLink))
                {
                    CreateShortDynamicLink(dataForReferral, campaignName, true);
                }
            }
        }
    }

    /// <summary>
    /// A string starting with "?" is read as key=value pairs whose "data" value is
    /// syncId:source:name[:level]. Any other string is read as syncId:source:name with no tracker,
    /// campaign or level. Returns null unless both name and sync id are non-empty.
    /// </summary>
    private FirebaseDynamicLinkUser CreateFirebaseDynamicLinkUser(string dataString)
    {
        if (string.IsNullOrEmpty(dataString))
        {
            return null;
        }

        FirebaseDynamicLinkUser FirebaseDynamicLinkUser = null;

        string[] datalList;
        string username = "";
        string userSyncId = "";
        // Default level, kept when the data has no fourth part.
        int userLevel = 2;
        string userSource = "";
        string tracker = "";
        string campaign = "";

        // The check is for "?" anywhere, but only the first character is stripped.
        if(dataString.IndexOf("?") != -1)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();
            dataString = dataString.Substring(1);
            datalList = dataString.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < datalList.Length; i++)
            {
                string[] paramList = datalList[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                if (paramList.Length < 2)
                {
                    // A pair with no value stops parsing, so every later pair is ignored; a
                    // repeated key keeps the last value.
                    break;
                }
                else
                {
                    if (!args.ContainsKey(paramList[0]))
                    {
                        args.Add(paramList[0], paramList[1]);
                    }
                    else
                    {
                        args[paramList[0]] = paramList[1];
                    }
                }
            }

            string dataArgument;
            if (!args.TryGetValue(DEEP_LINK_ARGUMENT_KEY_DATA, out dataArgument) || string.IsNullOrEmpty(dataArgument))
            {
                return null;
            }

            // At least three colon parts are assumed here; fewer make the index throw, which the
            // caller catches and logs. Example: "id:src:name:5" gives syncId "id", source "src",
            // name "name", level 5.
            string[] argDataList = dataArgument.Split(':');
            userSyncId = argDataList[0];
            userSource = argDataList[1];
            username = argDataList[2];
            if (argDataList.Length >= 4)
            {
                // A fourth part that does not parse makes TryParse set the level to 0.
                int.TryParse(argDataList[3], out userLevel);
            }

            args.TryGetValue(DEEP_LINK_ARGUEMNT_KEY_TRACKER, out tracker);
            args.TryGetValue(DEEP_LINK_ARGUMENT_KEY_CAMPAIGN, out campaign);
        }
        else
        {
            // Empty parts are dropped, so "id::name" has only two parts and gives a null user.
            datalList = dataString.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
            if(datalList.Length >= 3)
            {
                userSyncId = datalList[0];
                userSource = datalList[1];
                username = datalList[2];
            }
        }

        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(userSyncId))
        {
            return null;
        }
        
        FirebaseDynamicLinkUser = new FirebaseDynamicLinkUser(username, userSource, userSyncId, userLevel, tracker, campaign);
        return FirebaseDynamicLinkUser;
    }

    private void OnDestroy()
    {
        DynamicLinks.DynamicLinkReceived -= OnDynamicLink;

        PSEngineEvents.onLoginFlowComplete -= CreateShortLink;


        PSEngineEvents.onAllEntitiesSynced -= CheckAndRegenerateGeneralDeepLink;
        PSEngineEvents.onLoginFlowComplete -= CheckAndRegenerateGeneralDeepLink;
    }

    public override void FetchProgress()
    {
        // No server data is fetched; an empty response is passed to the base handler.
        base.HandleServerResponse(string.Empty);
    }
    #endregion IGameData_Methods
}
