/*
 * Keeps the game's quest state in static fields and keeps it in step with a quests server, quest
 * definition files and other installed games. Load or RestoreContent runs first to restore
 * versions, timestamps and progress and to read the cached definition files. After that,
 * SyncToServer is called periodically and sends throttled requests, each an envelope of "d"
 * (data), "c" (controller) and "a" (action). RespHandler routes each successful answer by its "a"
 * value to a handler, and the handlers update the same static fields. Progress travels as
 * delimited strings built by EncodeGameProgress or encodeGameProgress and read back by
 * DecodeGameProgress.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Every field and most methods are static, so all instances share one state. The instance members
/// only satisfy the game-data and registry interfaces and forward to or mirror the static code.
/// </summary>
public class QuestsWrapper : PSGameManager.IGameData, PSGameManager.IRegistry
{
    /// <summary>
    /// Intervals are in seconds and go to PSUtil.passesBasicSyncChecks together with the matching
    /// last-fetch timestamp. Load overwrites all five, so these initial values apply only until
    /// Load runs.
    /// </summary>
    private static int VERSION_CHECK_INTERVAL = 60 * 60;                // 1 Hour
    private static int DOLLAR_SYNC_INTERVAL = 24 * 60 * 60;             // 1 Day
    private static int IN_GAME_SYNC_INTERVAL = 10 * 60;                 // 10 Mins
    private static int CROSS_GAME_SYNC_INTERVAL = 3 * 60;               // 3 Mins
    private static int RUNTIME_FETCH_INTERVAL = 60 * 60;                // 1 Hour

    /// <summary>
    /// These strings are sent as the "a" field of each request, and RespHandler's switch matches
    /// the "a" of each response against them. A renamed value must stay in step with both sides.
    /// </summary>
    private const string ACTION_CHECK_VERSION = "checkVersion";
    private const string ACTION_GET_DOLLAR = "getDollar";
    private const string ACTION_GET_IN_GAME_PROGRESS = "getInGameProgress";
    private const string ACTION_UPDATE_IN_GAME_PROGRESS = "updateInGameProgress";
    private const string ACTION_GET_CROSS_GAME_PROGRESS = "getCrossGameProgress";
    private const string ACTION_UPDATE_CROSS_GAME_PROGRESS = "updateCrossGameProgress";
    private const string ACTION_FETCH_RUNTIMES = "fetchRuntimes";

    /// <summary>
    /// CUR_QUESTS_FILE and ALL_QUESTS_FILE are the names of the files downloaded from the server.
    /// CUR_QUESTS_FILE is also the older local object file read as a fallback. CUR_QUESTS_FILE_2
    /// and ALL_QUESTS_FILE are the local text caches written after a download.
    /// </summary>
    private const string CUR_QUESTS_FILE = "cur_quests.json";
    private const string CUR_QUESTS_FILE_2 = "cur_quests2.json";
    private const string ALL_QUESTS_FILE = "all_quests.json";

    private const string CONTROLLER_NAME = "quests";

    /// <summary>
    /// Downloads use this base followed by "staging/v", the version, "/" and the file name.
    /// </summary>
    private const string QUESTS_BASE_URL_PROD = "https://quests.example/misc_web_server/quests/";
    private const string QUESTS_BASE_URL_STAGING = "https://quests-staging.example/misc_web_server/quests/";
    private const string QUESTS_BASE_URL = QUESTS_BASE_URL_STAGING;

    /// <summary>
    /// Symmetric map from a quest id to the ids linked to it through the "r" field.
    /// MakeRelatedQuests fills it lazily, and GetRelatedQuestsForQuestId reads it.
    /// </summary>
    protected static Dictionary<string, List<string>> crossGameRelatedQuests = new Dictionary<string, List<string>>();
    /// <summary>
    /// Quests in these two buckets, and related ids that point into them, are left out of the
    /// related-quest links.
    /// </summary>
    protected const int QUEST_BUCKET_BUY_SCREEN = 60;
    protected const int QUEST_HOME_SCREEN = 61;
    /// <summary>
    /// These are the values of DecodeGameProgress's src argument, and they choose which delimiter
    /// set and decoding steps it uses.
    /// </summary>
    protected const string IN_GAME_STR = "inGame";
    protected const string CROSS_GAME_STR = "crossGame";

    /// <summary>
    /// Status codes are stored as strings in each progress entry's "status" field and compared as
    /// strings. GetStatusOfQuest falls back to QUEST_NOT_STARTED when no entry exists.
    /// </summary>
    public const string QUEST_NOT_STARTED = "0";
    public const string QUEST_STARTED = "1";
    public const string QUEST_COMPLETED = "2";
    public const string QUEST_CLAIMED = "3";
    public const string QUEST_COMPLETED_BEFORE_START = "4";
    public const string QUEST_FAILED = "5";
    public const string MINI_GAME_PLAYED = "5";

    /// <summary>
    /// These stay "0" until Load restores them or a download completion handler sets them.
    /// HandleCheckVersion compares them with the server's "v" value.
    /// </summary>
    private static string curQuestsVersion = "0";
    private static string allQuestsVersion = "0";

    /// <summary>
    /// Timestamps come from PSUtil.GetCurrentTimestamp. SyncToServer sets each one when it sends a
    /// request, and the response handlers set it again when the answer arrives. All of them are
    /// persisted by Save and SaveContent.
    /// </summary>
    private static long lastVersionFetch = 0;

    /// <summary>
    /// HandleGetCrossGameProgress compares crossGameLastLocalUpdate with lastCrossGameUpdate. A
    /// local change newer than the last confirmed upload causes an immediate push.
    /// </summary>
    private static long lastCrossGameFetch = 0;
    private static long lastCrossGameUpdate = 0;
    protected static long crossGameLastLocalUpdate = 0;
    protected static long crossGameLastUpdate = 0;

	private static long lastDollarFetch = 0;

    /// <summary>
    /// inGameLastUpdate is sent as "lastUpdate" in GetInGameProgress. HandleGetInGameProgress
    /// compares inGameLastLocalUpdate with lastInGameUpdate, the same way as on the cross-game
    /// side.
    /// </summary>
    private static long lastInGameFetch = 0;
    private static long lastInGameUpdate = 0;
    protected static long inGameLastUpdate = 0;
    protected static long inGameLastLocalUpdate = 0;

    private static long lastRuntimeFetch = 0;

    /// <summary>
    /// Parsed from the "d" value of a getDollar response. int.TryParse writes 0 when the text is
    /// not a number, so a malformed answer resets the value to zero.
    /// </summary>
    protected static int dollarValue = 0;

    /// <summary>
    /// Both maps are keyed by quest id, and each value holds "id", "status" and an optional
    /// "params" list. Load and RestoreContent replace them with the saved objects, and ResetData
    /// replaces them with empty ones.
    /// </summary>
    protected static JSONObject inGameProgress = new JSONObject();
    protected static JSONObject crossGameProgress = new JSONObject();

    /// <summary>
    /// Both are null until a cache file is read or a download completes. SyncToServer requests
    /// progress only once both are set.
    /// </summary>
    protected static JSONObject curQuests;
    protected static JSONObject allQuests;
    /// <summary>
    /// Only the static Save writes this set, joined with "[*]", and only Load reads it back.
    /// SaveContent and RestoreContent leave it out.
    /// </summary>
    protected static HashSet<string> adjustTrackingsFiredMap = new HashSet<string>();

    /// <summary>
    /// HandleGetCrossGameProgress sets this to 1 after any successful cross-game fetch, and it is
    /// persisted across sessions.
    /// </summary>
    protected static int firstSyncHasHappened = 0;
    /// <summary>
    /// Every request builder sets this to "staging" before adding it as the "env" field.
    /// </summary>
    private static string env = string.Empty;
    private static bool clickedOnQuestCompleteNotif = false;

    protected static HashSet<int> adWallQuestsMap = new HashSet<int>();
    protected static Dictionary<int, JSONObject> adWallQuests = new Dictionary<int, JSONObject>();

    /// <summary>
    /// These are the key names used both in cross-game upload requests and in the JSON string
    /// handed back by ExecutingFunctionsAfterGettingSharedData.
    /// </summary>
    private const string ALL_GAMES_DATA = "allGamesData";
    private const string CROSS_GAME_PROGRESS = "crossGameProgress";

    /// <summary>
    /// Returns the live static object, which is null until the quest definitions are loaded.
    /// </summary>
    public static JSONObject CurQuests
    {
        get
        {
            return curQuests;
        }
    }

    /// <summary>
    /// Keyed by numeric game id. The arrays do not all have the same length: key 4 holds five
    /// strings and every other key holds four. The id "20" that this game sends in its own requests
    /// is not a key here.
    /// </summary>
    public static Dictionary<int, string[]> PSGAMES = new Dictionary<int, string[]>
	{
        { 11, new string[] { "in.obsario.tripcross", "fb<FACEBOOK_APP_ID_11>", "Crossword Jam" ,"<ADJUST_TOKEN_11>" } },
        { 9, new string[] { "in.obsario.wordtrip", "fb<FACEBOOK_APP_ID_9>", "Word Trip" ,"<ADJUST_TOKEN_9>" } },
        { 14, new string[] { "in.WordSearch.WordBliss", "fb<FACEBOOK_APP_ID_14>", "Word Bliss" ,"<ADJUST_TOKEN_14>" } },
        { 8, new string[] { "in.crossy.daily_crossword", "fb<FACEBOOK_APP_ID_8>", "Daily Themed Crossword" ,"<ADJUST_TOKEN_8>" } },
        { 10, new string[] { "com.eldavex.wordpal", "com.eldavex.wordpal", "Word Wars" ,"<ADJUST_TOKEN_10>" } },
        { 15, new string[] { "in.crossword.wordplanet", "fb<FACEBOOK_APP_ID_15>", "Word Planet" , "<ADJUST_TOKEN_15>" } },
        { 16, new string[] { "in.cardgame.solitaire", "fb<FACEBOOK_APP_ID_16>", "Solitaire", "<ADJUST_TOKEN_16>" } },
        { 4, new string[] { "in.obsario.word_up", "fb<FACEBOOK_APP_ID_4>", "Word Trek" , "<ADJUST_TOKEN_4>", "<ADJUST_TOKEN_4B>" } },
        { 12, new string[] { "in.obsario.guessup_emoji", "fb<FACEBOOK_APP_ID_12>", "Guess Up" , "<ADJUST_TOKEN_12>" } },
        { 17, new string[] { "in.daily_puzzle.crossword", "fb<FACEBOOK_APP_ID_17>", "Crossword Explorer", "<ADJUST_TOKEN_17>" } }
	};

    /// <summary>
    /// Uses the same keys as PSGAMES. Key 12 maps to an empty string, so callers have to handle an
    /// empty value.
    /// </summary>
    public static Dictionary<int, string> GAME_APP_STORE_ID = new Dictionary<int, string>
	{
		{ 11, "<APP_STORE_ID_11>"},
		{ 9, "<APP_STORE_ID_9>"},
		{ 14, "<APP_STORE_ID_14>"},
		{ 8, "<APP_STORE_ID_8>"},
		{ 10, "<APP_STORE_ID_10>"},
		{ 15, "<APP_STORE_ID_15>"},
		{ 16, "<APP_STORE_ID_16>"},
		{ 4, "<APP_STORE_ID_4>"},
		{ 12, ""},
		{ 17, "<APP_STORE_ID_17>" },
	};

    /// <summary>
    /// These are 0/1 flags. The get-progress handlers set them to 1, and they gate
    /// UpdateIngameProgress, UpdateCrossGameProgress, EncodeAllGameData and the status seeding in
    /// MakeRelatedQuests. While crossGameDataAvailable is 0, SyncToServer fetches cross-game
    /// progress on every call.
    /// </summary>
    private static int crossGameDataAvailable = 0;
    private static int inGameDataAvailable = 0;

    /// <summary>
    /// Restores the persisted state and then the quest definitions. If neither save file exists it
    /// returns before touching the definitions, so curQuests and allQuests stay null until a
    /// version check downloads them.
    /// </summary>
    public static void Load()
    {
        // These values replace the static defaults every time Load runs. DOLLAR_SYNC_INTERVAL
        // copies the new VERSION_CHECK_INTERVAL, so both become 15.
        VERSION_CHECK_INTERVAL = 15;
        IN_GAME_SYNC_INTERVAL = 30;
        CROSS_GAME_SYNC_INTERVAL = 30;
        DOLLAR_SYNC_INTERVAL = VERSION_CHECK_INTERVAL;
        RUNTIME_FETCH_INTERVAL = 30;

        // Prefers the text save written by Save and falls back to the older object file only when
        // the text file is empty or missing.
        string sharedData = Util.LoadTextFromFile("wp_quests2.json", true);
        JSONObject savedData;

        if (!String.IsNullOrEmpty(sharedData))
        {
            savedData = new JSONObject(sharedData);
        }
        else
        {
            // The cast requires the stored object to be a JSONObject. Any other type throws
            // InvalidCastException.
            object itemData = Util.LoadFromFile("wp_quests.json");
            if (itemData == null)
            {
                return;
            }

            savedData = (JSONObject)itemData;
        }

        // The flag is saved as bool.ToString(), which gives "True" or "False", and is read back
        // with bool.TryParse. TryParse accepts either case and writes false when parsing fails.
        if (savedData.HasField("optimizeAdIdForLimitAdTracking") && !IsJsonObjectNull(savedData.GetField("optimizeAdIdForLimitAdTracking")))
        {
            bool.TryParse(savedData.GetField("optimizeAdIdForLimitAdTracking").str, out optimizeAdIdForLimitAdTracking);
        }
        else
        {
            optimizeAdIdForLimitAdTracking = false;
        }

        // When the field is absent or null, the value already in memory is kept rather than
        // cleared.
        if (savedData.HasField("optimizedAdIdDataSharing") && !IsJsonObjectNull(savedData.GetField("optimizedAdIdDataSharing")))
        {
            optimizedAdIdDataSharing = savedData.GetField("optimizedAdIdDataSharing").str;
        }
        
		// These fields are read without HasField checks, so the save must contain every one of
		// them. Only firstSyncHasHappened and adjustTrackingsFiredMap below are optional.
		curQuestsVersion = savedData.GetField ("curQuestsVersion").str;
		allQuestsVersion = savedData.GetField ("allQuestsVersion").str;
		dollarValue = (int)savedData.GetField ("dollarValue").i;
        inGameProgress = savedData.GetField("inGameProgress");
        crossGameProgress = savedData.GetField("crossGameProgress");
		lastVersionFetch = savedData.GetField ("lastVersionFetch").i;
		lastDollarFetch = (int)savedData.GetField ("lastDollarFetch").i;
		lastInGameFetch = (int)savedData.GetField ("lastInGameFetch").i;
		lastInGameUpdate = (int)savedData.GetField ("lastInGameUpdate").i;
		lastCrossGameFetch = (int)savedData.GetField ("lastCrossGameFetch").i;
		lastCrossGameUpdate = (int)savedData.GetField ("lastCrossGameUpdate").i;
        inGameLastUpdate = (int)savedData.GetField("inGameLastUpdate").i;
        crossGameLastUpdate = savedData.GetField("crossGameLastUpdate").i;
        inGameLastLocalUpdate = (int)savedData.GetField("inGameLastLocalUpdate").i;
        crossGameLastLocalUpdate = (int)savedData.GetField("crossGameLastLocalUpdate").i;

        if (savedData.HasField("firstSyncHasHappened"))
        {
            firstSyncHasHappened = (int)savedData.GetField("firstSyncHasHappened").i;
        }

        if (savedData.HasField("adjustTrackingsFiredMap"))
        {
            adjustTrackingsFiredMap = PSUtil.ConvertStringToStringHashset(savedData.GetField("adjustTrackingsFiredMap").str, "[*]");
        }

		// Quests reads its own social-quest fields from the same saved object.
		// GetSocialQuestDataForSave writes them when saving.
		Quests.LoadSocialQuestData (savedData);

        // The cached text is sorted with force set, which adds an "id" to each quest and replaces
        // the cached "curQuests" list in sortedQuestsMap.
        string curQuestsData2 = Util.LoadTextFromFile(CUR_QUESTS_FILE_2, true);
        if (!string.IsNullOrEmpty(curQuestsData2))
        {
            curQuests = new JSONObject(curQuestsData2);
            SortQuests(curQuests, "curQuests", true);
        }
        else
        {
            // With no text cache, a version check is requested and the older object file is read
            // in the meantime. The check's response later downloads a fresh copy.
            CheckQuestsVersion();
            object itemData = Util.LoadFromFile(CUR_QUESTS_FILE);
            if (itemData != null) curQuests = (JSONObject)itemData;
        }

        // With no cache for allQuests, a second checkVersion request is sent. When both caches are
        // missing, Load therefore sends two version checks.
        string allQuestsData2 = Util.LoadTextFromFile(ALL_QUESTS_FILE, true);
        if (!string.IsNullOrEmpty(allQuestsData2))
        {
            allQuests = new JSONObject(allQuestsData2);
        }
        else
        {
            CheckQuestsVersion();
        }

		// Runs only after both definition sources have been handled, so the progress map is built
		// from whatever definitions are now loaded.
		Quests.MakeNewQuestProgressMap();
	}

	#region GameData IRegistry Methods

    public JSONObject ResetContent()
    {
        return new JSONObject();
    }

    /// <summary>
    /// Follows the same steps as Load, but reads from the object passed in by the registry instead
    /// of the save file. It does not restore adjustTrackingsFiredMap or the interval overrides.
    /// </summary>
    public void RestoreContent(JSONObject quests, int index)
    {
        if (quests.HasField("optimizeAdIdForLimitAdTracking") && !IsJsonObjectNull(quests.GetField("optimizeAdIdForLimitAdTracking")))
        {
            bool.TryParse(quests.GetField("optimizeAdIdForLimitAdTracking").str, out optimizeAdIdForLimitAdTracking);
        }
        else
        {
            optimizeAdIdForLimitAdTracking = false;
        }

        if (quests.HasField("optimizedAdIdDataSharing") && !IsJsonObjectNull(quests.GetField("optimizedAdIdDataSharing")))
        {
            optimizedAdIdDataSharing = quests.GetField("optimizedAdIdDataSharing").str;
        }
        
		curQuestsVersion = quests.GetField ("curQuestsVersion").str;
		allQuestsVersion = quests.GetField ("allQuestsVersion").str;
		dollarValue = (int)quests.GetField ("dollarValue").i;
        inGameProgress = quests.GetField("inGameProgress");
        crossGameProgress = quests.GetField("crossGameProgress");
		lastVersionFetch = quests.GetField ("lastVersionFetch").i;
        lastDollarFetch = (int)quests.GetField ("lastDollarFetch").i;
        lastInGameFetch = (int)quests.GetField ("lastInGameFetch").i;
        lastInGameUpdate = (int)quests.GetField ("lastInGameUpdate").i;
        lastCrossGameFetch = (int)quests.GetField ("lastCrossGameFetch").i;
        lastCrossGameUpdate = (int)quests.GetField ("lastCrossGameUpdate").i;
        inGameLastUpdate = (int)quests.GetField("inGameLastUpdate").i;
        crossGameLastUpdate = quests.GetField("crossGameLastUpdate").i;
        inGameLastLocalUpdate = (int)quests.GetField("inGameLastLocalUpdate").i;
        crossGameLastLocalUpdate = (int)quests.GetField("crossGameLastLocalUpdate").i;

        if (quests.HasField("firstSyncHasHappened"))
        {
            firstSyncHasHappened = (int)quests.GetField("firstSyncHasHappened").i;
        }


        Quests.LoadSocialQuestData(quests);

        string curQuestsData2 = Util.LoadTextFromFile(CUR_QUESTS_FILE_2, true);
            if (!string.IsNullOrEmpty(curQuestsData2))
            {
                curQuests = new JSONObject(curQuestsData2);
                SortQuests(curQuests, "curQuests", true);
            }
            else
            {
                CheckQuestsVersion();
            object itemData = Util.LoadFromFile(CUR_QUESTS_FILE);
            if (itemData != null) curQuests = (JSONObject)itemData;
            }

        string allQuestsData2 = Util.LoadTextFromFile(ALL_QUESTS_FILE, true);
        if (!string.IsNullOrEmpty(allQuestsData2))
        {
            allQuests = new JSONObject(allQuestsData2);
        }
        else
        {
            CheckQuestsVersion();
        }

        Quests.MakeNewQuestProgressMap();
    }

    /// <summary>
    /// Passes an argument so the call binds to the static SyncToServer(bool), not the empty
    /// instance overload. The action controller is ignored.
    /// </summary>
    void PSGameManager.IGameData.SyncToServer(PSConstants.ActionController actionController, bool forceSync)
    {
        SyncToServer(forceSync);
    }

    public virtual void PreSave()
    {
    }

    public virtual void PostLoad()
    {
    }

    /// <summary>
    /// Builds the same fields as the static Save minus adjustTrackingsFiredMap, and returns the
    /// object instead of writing a file. The index argument is not used.
    /// </summary>
    public JSONObject SaveContent(int index)
    {
        JSONObject savedData = new JSONObject();

        savedData.AddField ("curQuestsVersion", curQuestsVersion);
        savedData.AddField ("allQuestsVersion", allQuestsVersion);
        savedData.AddField ("dollarValue", dollarValue);
        savedData.AddField ("inGameProgress", inGameProgress);
        savedData.AddField ("crossGameProgress", crossGameProgress);
        savedData.AddField ("lastVersionFetch", lastVersionFetch);
        savedData.AddField ("lastDollarFetch", lastDollarFetch);
        savedData.AddField ("lastInGameFetch", lastInGameFetch);
        savedData.AddField ("lastInGameUpdate", lastInGameUpdate);
        savedData.AddField ("lastCrossGameFetch", lastCrossGameFetch);
        savedData.AddField ("lastCrossGameUpdate", lastCrossGameUpdate);
        savedData.AddField("inGameLastUpdate", inGameLastUpdate);
        savedData.AddField("crossGameLastUpdate", crossGameLastUpdate);
        savedData.AddField("inGameLastLocalUpdate", inGameLastLocalUpdate);
        savedData.AddField("crossGameLastLocalUpdate", crossGameLastLocalUpdate);
        savedData.AddField("firstSyncHasHappened", firstSyncHasHappened);
        savedData.AddField("optimizedAdIdDataSharing", optimizedAdIdDataSharing);
        // Stored as a string so that both loaders can read it with bool.TryParse.
        savedData.AddField("optimizeAdIdForLimitAdTracking", optimizeAdIdForLimitAdTracking.ToString());

        Quests.GetSocialQuestDataForSave(ref savedData);

        return savedData;
    }

    public void HandleServerResponse(string data)
    {
    }

    public void SyncToServer()
    {
    }

    /// <summary>
    /// Registers this instance for the given files, type and network controller. It always passes
    /// ActionController.NONE, whatever action controller it is given.
    /// </summary>
    public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, PSConstants.NetworkController controller, PSConstants.ActionController actionController)
    {
        PSGameUtil.MapComponentToContent(this, fileNames, type, controller, PSConstants.ActionController.NONE);
    }

	#endregion

	/// <summary>
	/// Writes the full state, including adjustTrackingsFiredMap, to the text file that Load tries
	/// first.
	/// </summary>
	public static void Save()
    {
        JSONObject savedData = new JSONObject();

        savedData.AddField ("curQuestsVersion", curQuestsVersion);
        savedData.AddField ("allQuestsVersion", allQuestsVersion);
        savedData.AddField ("dollarValue", dollarValue);
        savedData.AddField ("inGameProgress", inGameProgress);
        savedData.AddField ("crossGameProgress", crossGameProgress);
        savedData.AddField ("lastVersionFetch", lastVersionFetch);
        savedData.AddField ("lastDollarFetch", lastDollarFetch);
        savedData.AddField ("lastInGameFetch", lastInGameFetch);
        savedData.AddField ("lastInGameUpdate", lastInGameUpdate);
        savedData.AddField ("lastCrossGameFetch", lastCrossGameFetch);
        savedData.AddField ("lastCrossGameUpdate", lastCrossGameUpdate);
        savedData.AddField("inGameLastUpdate", inGameLastUpdate);
        savedData.AddField("crossGameLastUpdate", crossGameLastUpdate);
        savedData.AddField("inGameLastLocalUpdate", inGameLastLocalUpdate);
        savedData.AddField("crossGameLastLocalUpdate", crossGameLastLocalUpdate);
        savedData.AddField("firstSyncHasHappened", firstSyncHasHappened);
        savedData.AddField("optimizedAdIdDataSharing", optimizedAdIdDataSharing);
        savedData.AddField("optimizeAdIdForLimitAdTracking", optimizeAdIdForLimitAdTracking.ToString());
        // Joins the set with the "[*]" separator. Load splits the string on the same separator
        // through PSUtil.ConvertStringToStringHashset.
        savedData.AddField("adjustTrackingsFiredMap", PSUtil.ConvertStringHashsetToString(adjustTrackingsFiredMap, "[*]"));

		Quests.GetSocialQuestDataForSave (ref savedData);

        Util.WriteTextToFile("wp_quests2.json", savedData.Print());
    }

    /// <summary>
    /// Sends only the environment under the checkVersion action. The server's answer is expected to
    /// come back through RespHandler, which passes it to HandleCheckVersion.
    /// </summary>
    public static void CheckQuestsVersion ()
	{
		JSONObject requestData = new JSONObject ();

		env = "staging";
		requestData.AddField ("env", env);

		JSONObject requestMain = new JSONObject ();

		requestMain.AddField ("d", requestData);
		requestMain.AddField ("c", CONTROLLER_NAME);
		requestMain.AddField ("a", ACTION_CHECK_VERSION);
        ConnectionWrapper.Conn.SendRequest(PSConstants.LOGIN_SERVER_REST, requestMain, false, null, true);
	}

	/// <summary>
	/// Returns without doing anything until login completes. Each request type has its own last
	/// timestamp and interval, so a single call may send anywhere from none to all of the requests.
	/// </summary>
	public static void SyncToServer(bool force=false)
	{
		if (!User.LoginCompleted)
			return;

		// One timestamp is shared by every request sent in this call.
		long checkTime = PSUtil.GetCurrentTimestamp ();

		if (PSUtil.passesBasicSyncChecks (lastVersionFetch, VERSION_CHECK_INTERVAL)) 
		{
			CheckQuestsVersion ();
			// The timestamp is recorded when the request is sent, so calls within the interval do
			// not resend it even if no response arrives. The response handler records the time
			// again when the answer comes.
			lastVersionFetch = checkTime;
		}

		if (PSUtil.passesBasicSyncChecks (lastDollarFetch, DOLLAR_SYNC_INTERVAL)) 
		{
			CheckDollarValue ();
			lastDollarFetch = checkTime;
		}
        if(PSUtil.passesBasicSyncChecks(lastRuntimeFetch, RUNTIME_FETCH_INTERVAL))
        {
            FetchRuntimes();
            lastRuntimeFetch = checkTime;
        }
        // Progress fetches wait until both definition sets are in memory. The progress handlers
        // then merge progress and refresh quests against those definitions.
        if (curQuests != null && allQuests != null) 
		{
			if (PSUtil.passesBasicSyncChecks (lastInGameFetch, IN_GAME_SYNC_INTERVAL)) 
			{
				GetInGameProgress ();
				lastInGameFetch = checkTime;
			}

			// Also runs while crossGameDataAvailable is 0. Until a first successful
			// getCrossGameProgress response arrives, or after ResetCrossGameDataAvailable, the
			// fetch is sent on every call regardless of the interval.
			if (PSUtil.passesBasicSyncChecks (lastCrossGameFetch, CROSS_GAME_SYNC_INTERVAL) || crossGameDataAvailable == 0) 
			{
				GetCrossGameProgress ();
				lastCrossGameFetch = checkTime;
			}
		}
	}

    private static void CheckDollarValue ()
	{
        JSONObject requestData = new JSONObject();
        env = "staging";
        requestData.AddField("env", env);
        // "20" is this game's id in requests. The same value is matched against "gs" in
        // IsQuestShownInGame, against "gh" in MakeRelatedQuests and as the allGamesDataMap key.
        requestData.AddField("gid", "20");

        JSONObject requestMain = new JSONObject();
		requestMain.AddField("d", requestData);
		requestMain.AddField("c", CONTROLLER_NAME);
		requestMain.AddField("a", ACTION_GET_DOLLAR);
        ConnectionWrapper.Conn.SendRequest(PSConstants.LOGIN_SERVER_REST, requestMain, false, null, true);
	}

	private static void GetInGameProgress ()
	{
		JSONObject requestData = new JSONObject ();

		// Without a sync id nothing is sent. SyncToServer has already recorded lastInGameFetch by
		// this point, so the next try waits a full interval.
		if (string.IsNullOrEmpty (User.UserInstance.SyncId)) 
		{
			return;
		} 
		else 
		{
			env = "staging";
			requestData.AddField ("refId", User.UserInstance.SyncId);
		}

        requestData.AddField("env", env);
        requestData.AddField("gid", "20");
        requestData.AddField("lastUpdate", inGameLastUpdate.ToString());

        JSONObject requestMain = new JSONObject();
        requestMain.AddField("d", requestData);
        requestMain.AddField("c", CONTROLLER_NAME);
        requestMain.AddField("a", ACTION_GET_IN_GAME_PROGRESS);
        ConnectionWrapper.Conn.SendRequest(PSConstants.LOGIN_SERVER_REST, requestMain);
    }

    /// <summary>
    /// Fetches progress keyed by advertiser id. "lastUpdate" is always "0", unlike the in-game
    /// request, which sends inGameLastUpdate.
    /// </summary>
    public static void GetCrossGameProgress ()
	{
        if (!AllowCrossGameCalls())
        {
            return;
        }
        env = "staging";
        JSONObject requestData = new JSONObject ();

        requestData.AddField("env", env);
        requestData.AddField("lastUpdate", "0");
        string advertiserId = GetOptimizedAdvertiserId();
        // With no advertiser id the request is dropped. As with the in-game fetch, the send-time
        // timestamp set by SyncToServer stays in place.
        if (String.IsNullOrEmpty(advertiserId))
        {
            return;
        }
        requestData.AddField("advertiserId", advertiserId);

        JSONObject requestMain = new JSONObject ();

		requestMain.AddField ("d", requestData);
		requestMain.AddField ("c", CONTROLLER_NAME);
		requestMain.AddField ("a", ACTION_GET_CROSS_GAME_PROGRESS);
        ConnectionWrapper.Conn.SendRequest(PSConstants.LOGIN_SERVER_REST, requestMain, false, null, true);
	}

    /// <summary>
    /// Returns true unconditionally, so the checks in GetCrossGameProgress and
    /// UpdateCrossGameProgress never stop a call.
    /// </summary>
    public static bool AllowCrossGameCalls()
    {
        return true;
    }

    /// <summary>
    /// Uses the stored id only when the flag is set and the stored string is non-empty. Otherwise
    /// it asks PSUtil.getAdvertiserId each time.
    /// </summary>
    public static string GetOptimizedAdvertiserId()
    {
        if (optimizeAdIdForLimitAdTracking && !String.IsNullOrEmpty(optimizedAdIdDataSharing))
        {
            return optimizedAdIdDataSharing;
        }
        return PSUtil.getAdvertiserId();
    }

    /// <summary>
    /// Reads the sticky flag set by MarkSharedDataFetchedOnce, which stays 1 once set.
    /// </summary>
    private static bool IsSharedDataFetchedOnce()
    {
        return allDataRecievedOnce == 1;
    }

    private static void FetchRuntimes()
    {
    }

    /// <summary>
    /// Both values are restored by Load and RestoreContent and written by both save paths.
    /// </summary>
    private static bool optimizeAdIdForLimitAdTracking = false;
    protected static string optimizedAdIdDataSharing = string.Empty;

    #region Response Handling
    /// <summary>
    /// Parses the response, drops it unless "s" is true and routes the "d" payload by "a". A failed
    /// response changes nothing, so the timestamps set at send time stay and the request is retried
    /// after its interval.
    /// </summary>
    public static void RespHandler (String data)
	{
		JSONObject parsedData = new JSONObject (data);
		string action = parsedData.GetField ("a").str;
		bool success = parsedData.GetField ("s").b;
		if (!success) 
		{
			return;
		}

		long curTimestamp = PSUtil.GetCurrentTimestamp ();
		JSONObject actionData = parsedData.GetField ("d");
        switch (action) {
		case ACTION_CHECK_VERSION:
			HandleCheckVersion(curTimestamp, actionData);
			break;
		case ACTION_GET_DOLLAR:
			HandleDollarValueFetch (curTimestamp, actionData);
			break;
		case ACTION_GET_IN_GAME_PROGRESS:
			HandleGetInGameProgress (curTimestamp, actionData);
			break;
		case ACTION_UPDATE_IN_GAME_PROGRESS:
			HandleUpdateInGameProgress (curTimestamp, actionData);
			break;
		case ACTION_GET_CROSS_GAME_PROGRESS:
			HandleGetCrossGameProgress (curTimestamp, actionData);
			break;
		case ACTION_UPDATE_CROSS_GAME_PROGRESS:
			HandleUpdateCrossGameProgress (curTimestamp, actionData);
			break;
		case ACTION_FETCH_RUNTIMES:
			// The runtimes answer is handed to another object instead of being handled in this
			// class.
			XPromoQuestRuntimes.XPromoQuestRuntimesObj.HandleFetchRuntimes (curTimestamp, actionData);
			break;
            // An unknown action is only logged, and no state changes.
            default:
                Debug.LogError("Wrong action passed.. Please Fix the issue");
                break;
	    }
	}

    /// <summary>
    /// Only a response carrying "v" has an effect. For example, with curQuestsVersion "3" and
    /// allQuestsVersion "3" and a server "v" of "4", both files are downloaded from the v4 path.
    /// </summary>
    private static void HandleCheckVersion(long curTimestamp, JSONObject data)
    {
        string version = "-1";
        if (data.HasField("v"))
        {
            version = data.GetField("v").str;
            if (!string.Equals(version, curQuestsVersion) || IsJsonObjectNull(curQuests))
            {
                // The version is recorded in the completion handler, which reports the version
                // that was actually fetched.
                DownloadCurQuestsInfo(version);
            }

            // Checked independently of curQuests, so a single file is fetched again when only that
            // one is missing or out of date.
            if (!string.Equals(version, allQuestsVersion) || IsJsonObjectNull(allQuests))
            {
                DownloadAllQuestsInfo(version);
            }
        }
    }

    /// <summary>
    /// Builds the versioned path from the base URL. The version is passed through the download so
    /// the completion handler records the version that was actually fetched.
    /// </summary>
    private static void DownloadCurQuestsInfo(string version)
    {
        string url = QUESTS_BASE_URL + "staging/v" + version + "/" + CUR_QUESTS_FILE;
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        conn.downloadNormalFile(url, version, DownloadCurQuestsComplete);
    }

    private static void DownloadAllQuestsInfo(string version)
    {
        string url = QUESTS_BASE_URL + "staging/v" + version + "/" + ALL_QUESTS_FILE;
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        conn.downloadNormalFile(url, version, DownloadAllQuestsComplete);
    }

    /// <summary>
    /// Records the version, parses the data and sorts it with force so the cached "curQuests" order
    /// is replaced. It then writes the text cache that Load and RestoreContent read first.
    /// </summary>
    public static void DownloadCurQuestsComplete(string questsData, string version)
    {
        curQuestsVersion = version;
        
        curQuests = new JSONObject(questsData);
        SortQuests(curQuests, "curQuests", true);
        Util.WriteTextToFile(CUR_QUESTS_FILE_2, curQuests.Print());
    }

    /// <summary>
    /// After caching, recomputes the available quests and raises the quests-loaded event. Of the
    /// two download handlers, only this one raises it.
    /// </summary>
    private static void DownloadAllQuestsComplete(string questsdata, string version)
    {
        allQuestsVersion = version;

        allQuests = new JSONObject(questsdata);
        Util.WriteTextToFile(ALL_QUESTS_FILE, allQuests.Print());

        Quests.GetAvailableInGameQuests();
        Quests.GetAvailableCrossGameQuests();
        GameEvents.RaiseOnQuestsLoaded();
    }

    /// <summary>
    /// The dollar amount sits in a nested "d" inside the action data. TryParse writes it straight
    /// into dollarValue, so a bad value becomes 0.
    /// </summary>
    private static void HandleDollarValueFetch (long curTimestamp, JSONObject data)
	{
		lastDollarFetch = curTimestamp;
        int.TryParse(data.GetField("d").str, out dollarValue);

    }

    /// <summary>
    /// Marks in-game data as available even for a null payload, which unlocks UpdateIngameProgress.
    /// The "q" payload is a stringified JSON whose "i" must equal the current sync id, so progress
    /// for another id is ignored.
    /// </summary>
    private static void HandleGetInGameProgress (long curTimestamp, JSONObject data)
	{
		lastInGameFetch = curTimestamp;
        inGameDataAvailable = 1;

        if (!IsJsonObjectNull(data))
        {
            string inGameProgressData = PSUtil.DestringifyInnerJsonString(data.GetField("q").str);
            JSONObject progress = (new JSONObject(inGameProgressData));

            if (progress.GetField("i").str == User.UserInstance.SyncId)
            {
                // Passes the original "q" string, whereas the cross-game handler passes the
                // destringified text.
                Quests.MergeIngameProgress(data.GetField("q").str);
            }
        }

        UpdateAllQuests();

		// Pushes local progress when it is newer than the last confirmed upload. For example, a
		// local update at 1000 and a confirmed upload at 900 leads to UpdateIngameProgress(false),
		// which now passes because inGameDataAvailable was just set.
		if (inGameLastLocalUpdate > lastInGameUpdate) 
		{
			UpdateIngameProgress (false);
		}
	}

	/// <summary>
	/// Records the response time. The comparison in HandleGetInGameProgress then sees the local
	/// changes as uploaded.
	/// </summary>
	private static void HandleUpdateInGameProgress (long curTimestamp, JSONObject data)
	{
		lastInGameUpdate = curTimestamp;
	}

	/// <summary>
	/// Follows the same steps as the in-game handler, but matches "i" against
	/// User.UserInstance.AdvertiserId. The request itself was keyed by GetOptimizedAdvertiserId.
	/// </summary>
	private static void HandleGetCrossGameProgress (long curTimestamp, JSONObject data)
	{
		lastCrossGameFetch = curTimestamp;
		crossGameDataAvailable = 1;

        if (!IsJsonObjectNull(data))
        {
            string inGameProgressData = PSUtil.DestringifyInnerJsonString(data.GetField("q").str);
            JSONObject xpromoProgress = (new JSONObject(inGameProgressData));

            if (xpromoProgress.GetField("i").str == User.UserInstance.AdvertiserId)
            {
                Quests.MergeCrossGameProgress(inGameProgressData, false);
            }
        }

        UpdateAllQuests();
		// Set after every successful fetch, even one with a null payload.
		firstSyncHasHappened = 1;

		if (crossGameLastLocalUpdate > lastCrossGameUpdate) 
		{
			UpdateCrossGameProgress ();
		}
	}

	private static void HandleUpdateCrossGameProgress (long curTimestamp, JSONObject data)
	{
		lastCrossGameUpdate = curTimestamp;
	}
    #endregion

    /// <summary>
    /// Turns a progress string into a map keyed by quest id, holding "id", "status" and "params".
    /// In-game strings use '^' and '~' and are read as given. Cross-game strings use ';' and ':'
    /// and are first unescaped twice, URL-decoded and decompressed, which reverses the compression
    /// and escaping done by encodeGameProgress.
    /// </summary>
    public static JSONObject DecodeGameProgress (string progressData, string src=CROSS_GAME_STR)
	{
		string unescapedStr = string.Empty;
        JSONObject decodedProgress = new JSONObject();
        char questDelimiter = ';';
        char dataDelimiter = ':';

        if (src == IN_GAME_STR)
        {
            questDelimiter = '^';
            dataDelimiter = '~';

            unescapedStr = progressData;
        }
        else
        {
            unescapedStr = Regex.Unescape(progressData);
            unescapedStr = Regex.Unescape(unescapedStr);
            unescapedStr = Uri.UnescapeDataString(unescapedStr);
            unescapedStr = PSUtil.decompressText(unescapedStr);
        }

		if (string.IsNullOrEmpty (unescapedStr))
		{
			return decodedProgress;
		}

		// For example, the in-game string "q1~1~a~b^q2~2^" gives q1 with status "1" and params [a,
		// b], and q2 with status "2" and no params. The empty piece after the last '^' is skipped.
		var questArr = unescapedStr.Split(questDelimiter);

		if (questArr.Length == 0)
		{
			return decodedProgress;
		}

		foreach (string x in questArr)
		{
            if (!(x.Length > 0))
            {
                continue;
            }
			JSONObject questProgress = new JSONObject ();

			string[] dataArr = x.Split (dataDelimiter);

			// A piece with no status field, such as "q3", is skipped.
			if (dataArr.Length < 2) 
			{
				continue;
			}
			var questId = dataArr [0];

			JSONObject progressObj = new JSONObject ();
			progressObj.AddField ("id", questId);
			progressObj.AddField ("status", dataArr [1]);

			for (int i = 2; i < dataArr.Length; i++) 
			{
				questProgress.Add (dataArr[i]);
			}

			progressObj.SetField ("params", questProgress);
			decodedProgress.SetField (questId, progressObj);
		}

		return decodedProgress;
	}

    /// <summary>
    /// Caches sorted lists by the name the caller passes. The returned list is the cached object
    /// itself, so changes to it show up in later cached calls.
    /// </summary>
    private static Dictionary<string, List<JSONObject>> sortedQuestsMap = new Dictionary<string, List<JSONObject>>();
	/// <summary>
	/// Unless force is set, returns the list cached under the given name, even if unsortedQuests
	/// has changed. It writes each key into its quest as "id", which changes the input object. The
	/// last Sort decides the final order, ascending by "qp": {a:{qp:2}, b:{qp:1}} gives [b, a].
	/// </summary>
	public static List<JSONObject> SortQuests (JSONObject unsortedQuests, string unsortedQuestsStr, bool force=false)
	{
        if(sortedQuestsMap.ContainsKey(unsortedQuestsStr) && !force)
        {
            return sortedQuestsMap[unsortedQuestsStr];
        }

		// Push all quests into a list to sort them
		var sortedQuests = new List<JSONObject>();

		string currentKey = string.Empty;

		var keys = unsortedQuests.keys;
		var count = keys.Count;
		for (var i = 0; i < count; i++)
		{
			currentKey = keys[i];
			var currentQuest = unsortedQuests.GetField(currentKey);
			currentQuest.AddField("id", currentKey);
			sortedQuests.Add(currentQuest);
		}

		// Sort by priority first
		sortedQuests.Sort (SortQuestByPriority);

		// Sort by bucketId
		sortedQuests.Sort (SortQuestByBucketId);

		// Sort by Bucket Priority
		sortedQuests.Sort (SortQuestByBucketPriority);

        sortedQuestsMap[unsortedQuestsStr] = sortedQuests;

        return sortedQuests;
    }

	/// <summary>
	/// All comparators subtract two ints, so they sort in ascending order. For example, p values 3
	/// and 5 give -2, and x sorts first.
	/// </summary>
	private static int SortQuestByPriority (JSONObject x, JSONObject y) 
	{
		int priority1 = (int) x.GetField("p").i;
		int priority2 = (int) y.GetField("p").i;

		return priority1 - priority2;
	}

	/// <summary>
	/// Compares the bucket objects built by GetCandidateForBucket. Each one wraps a single quest
	/// under its bucket id, so keys[0] is that quest, and ordering is by its "qp".
	/// </summary>
	public static int SortCandidates (JSONObject x, JSONObject y) 
	{
		JSONObject xQuestData = x.GetField (x.keys[0]);
		JSONObject yQuestData = y.GetField (y.keys[0]);

		int priority1 = (int) xQuestData.GetField("qp").i;
		int priority2 = (int) yQuestData.GetField("qp").i;

		return priority1 - priority2;
	}

	private static int SortQuestByBucketId (JSONObject x, JSONObject y) 
	{
		int priority1 = (int) x.GetField("b").i;
		int priority2 = (int) y.GetField("b").i;

		return priority1 - priority2;
	}

	public static int SortQuestByBucketPriority (JSONObject x, JSONObject y) 
	{
		int priority1 = (int) x.GetField("qp").i;
		int priority2 = (int) y.GetField("qp").i;

		return priority1 - priority2;
	}

    #region QUest Updation
    /// <summary>
    /// Does nothing until curQuests is loaded, then recomputes the available quests before updating
    /// their progress.
    /// </summary>
    public static void UpdateAllQuests()
    {
        if (IsJsonObjectNull(curQuests))
        {
            return;
        }

        Quests.GetAvailableInGameQuests ();
        Quests.GetAvailableCrossGameQuests ();
        Quests.UpdateAllInGameQuests ();
        Quests.UpdateAllCrossGameQuests ();
    }

	/// <summary>
	/// Uploads in-game progress only after the first fetch has succeeded, unless force is set, and
	/// only with a sync id. An empty progress map is sent as an empty string.
	/// </summary>
	public static void UpdateIngameProgress (bool force=false)
	{
		if (inGameDataAvailable == 0 && !force)
		{
			return;
		}

        JSONObject requestData = new JSONObject ();

		if (String.IsNullOrEmpty(User.UserInstance.SyncId))
		{
			return;
		}

        env = "staging";
        requestData.AddField("refId", User.UserInstance.SyncId);

		string progressData = EncodeGameProgress (inGameProgress);

        requestData.AddField("progress", progressData);
        requestData.AddField("env", env);
        requestData.AddField("gid", "20");

        JSONObject requestMain = new JSONObject();
		requestMain.AddField("d", requestData);
		requestMain.AddField("c", CONTROLLER_NAME);
		requestMain.AddField("a", ACTION_UPDATE_IN_GAME_PROGRESS);
        ConnectionWrapper.Conn.SendRequest(PSConstants.LOGIN_SERVER_REST, requestMain);
	}

	/// <summary>
	/// Writes each quest as id~status~params followed by '^', stripping double quotes from the
	/// params, then applies PSUtil.SanitizeStringForRest. For example,
	/// {q1:{id:"q1",status:"1",params:["a","b"]}} gives "q1~1~a~b^" before sanitizing.
	/// </summary>
	private static string EncodeGameProgress (JSONObject progressData)
	{
        string  questDelimiter = "^";
        string  dataDelimiter = "~";
		var stringBuilder = new StringBuilder ();

		if (IsJsonObjectNull (progressData) || progressData.keys.Count == 0) 
		{
			return string.Empty;
		}

		foreach (string x in progressData.keys) 
		{
			var questObj = progressData.GetField (x);
			stringBuilder.Append (questObj.GetField("id").str);
			stringBuilder.Append (dataDelimiter);
			stringBuilder.Append (questObj.GetField("status").str);

			// A quest without params ends up as "id~status~^". DecodeGameProgress reads that
			// trailing '~' back as a single empty param.
			if (!questObj.HasField ("params") || IsJsonObjectNull(questObj.GetField("params"))) 
			{
				stringBuilder.Append (dataDelimiter);
			}
			else if (questObj.GetField ("params").list != null &&
			    questObj.GetField ("params").list.Count > 0) 
			{
                foreach (JSONObject item in questObj.GetField("params").list)
                {
                    stringBuilder.Append(dataDelimiter);
                    string item_str = item.str;
                    if(item_str.Contains("\""))
                    {
                        item_str = item_str.Replace("\"", "");
                    }

                    stringBuilder.Append(item_str);
                }
			}

			stringBuilder.Append (questDelimiter);
		}

        return PSUtil.SanitizeStringForRest(stringBuilder.ToString());
	}

	/// <summary>
	/// Chooses at most one quest per bucket, tracked through the bucket-id set, and wraps each as
	/// {bucketId: quest}. For example, bucket 3 holding only A, with no related quests, yields
	/// [{"3": A}].
	/// </summary>
	public static List<JSONObject> GetCandidateForBucket(Dictionary<int, List<JSONObject>> candidatesInBucket, bool storeSocialQuestId=false)
	{
		var finalCandidatesList = new List<JSONObject> ();

        HashSet<string> candidateHashSet = new HashSet<string>();

        bool added = false;
        if(candidatesInBucket == null || candidatesInBucket.Count == 0)
		{
			return finalCandidatesList;
		}
        try
        {
            foreach (var fields in candidatesInBucket)
            {
                int bucketId = fields.Key;

                if(fields.Value == null || fields.Value.Count == 0)
				{
					continue;
				}

                var currentCandidate = fields.Value;

                if(currentCandidate == null)
                {
                    continue;
                }

                if (currentCandidate.Count > 0)
                {
                    // Candidates are sorted by "p" in place, which reorders the caller's lists.
                    currentCandidate.Sort(SortQuestByPriority);
                    try
                    {
                        JSONObject bucketObject = new JSONObject();
                        foreach (JSONObject candidateObj in currentCandidate)
                        {
                            string candidateId = candidateObj.GetField("id").str;
                            List<string> relatedQuestsData = GetRelatedQuestsForQuestId(candidateId);

                            // When the current candidate has no related quests, the bucket gets
                            // currentCandidate[0], the lowest-"p" entry after sorting. Later
                            // candidates in the same bucket are then blocked by the bucket-id set.
                            if (relatedQuestsData == null)
                            {
                                bucketObject.SetField(bucketId.ToString(), currentCandidate[0]);

                                added = candidateHashSet.Add(bucketId.ToString());
                                if(added)
                                {
                                    finalCandidatesList.Add(bucketObject);
                                }
                                
                            }
                            else
                            {
                                bool breakFlag = false;
                                try
                                {
                                    foreach (string relatedQuestId in relatedQuestsData)
                                    {
                                        if (candidatesInBucket != null && CheckIfQuestPresentInCandidateForBucket(relatedQuestId, finalCandidatesList))
                                        {
                                            breakFlag = true;
                                            break;
                                        }
                                    }
                                }
                                catch (System.Exception)
                                {

                                }

                                // Break if any related quest is already available in the candidates in bucket
                                if (breakFlag)
                                {
                                    continue;
                                }
                                JSONObject bucketObject2 = new JSONObject();
                                bucketObject2.SetField(bucketId.ToString(), candidateObj);

                                added = candidateHashSet.Add(bucketId.ToString());
                                if (added)
                                {
                                    finalCandidatesList.Add(bucketObject2);
                                }
                                // The first linked candidate that is accepted ends the search for
                                // this bucket.
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {

                    }
                }
            }
        }
        catch (System.Exception)
        {

        }

        
        // Quests.SetSocialQuestId receives the final list and the storeSocialQuestId flag even
        // when the list is empty.
        Quests.SetSocialQuestId (finalCandidatesList, storeSocialQuestId);

		return finalCandidatesList;
	}

	/// <summary>
	/// Linear search on each entry's "id". Null entries are skipped, the search stops at the first
	/// match and an empty list gives false.
	/// </summary>
	public static bool CheckIfQuestObjIsPresent(List<JSONObject> availableQuests, string questId)
	{
		var isAvailable = false;
		int availableQuestCnt = availableQuests.Count;
		for (int i = 0; i < availableQuestCnt; i++)
		{
			JSONObject currentCandidate = availableQuests[i];
			if (IsJsonObjectNull (currentCandidate)) 
			{
				continue;
			}

			isAvailable = currentCandidate.GetField ("id").str == questId;
			if (isAvailable) 
			{
				break;
			}
		}

		return isAvailable;

	}

	/// <summary>
	/// Each entry is a {bucketId: quest} wrapper, so the id is read from its first value. An entry
	/// with no keys ends the search with false.
	/// </summary>
	public static bool CheckIfQuestPresentInCandidateForBucket(string relatedQuestId, List<JSONObject> candidateForBucket)
	{
		foreach (var currentBucketItem in candidateForBucket)
        {
            JSONObject currentCandidate = currentBucketItem;
            if (currentCandidate == null)
            {
                continue;
            }
            if (currentCandidate.keys == null || currentCandidate.keys.Count == 0)
            {
                return false;
            }

            string currentQuestId = currentCandidate[0].HasField("id") ? currentCandidate[0].GetField("id").str : string.Empty;
            if (currentQuestId.Equals(relatedQuestId))
            {
                return true;
            }
        }
		return false;
	}

	/// <summary>
	/// Builds the map on first use. Returns null when the map is still empty, for example before
	/// allQuests loads, or when the id has no links.
	/// </summary>
	public static List<string> GetRelatedQuestsForQuestId (string questId)
	{
        if(crossGameRelatedQuests == null || crossGameRelatedQuests.Count == 0)
        {
            MakeRelatedQuests();
            if (crossGameRelatedQuests == null || crossGameRelatedQuests.Count == 0)
            {
                return null;
            }
        }
		return (crossGameRelatedQuests.ContainsKey(questId)) ? crossGameRelatedQuests[questId] : null;
	}

    /// <summary>
    /// Links each quest to the colon-separated ids in its "r" field, in both directions. For
    /// example, A with "r" "B:C", where B and C exist outside buckets 60 and 61, gives A:[B,C],
    /// B:[A] and C:[A]. With force set it adds to the existing map, and the Contains checks keep
    /// lists free of duplicates.
    /// </summary>
    public static void MakeRelatedQuests(bool force = false)
    {
        if (crossGameRelatedQuests != null && crossGameRelatedQuests.Count > 0 && !force)
        {
            return;
        }
        List<JSONObject> tempList = new List<JSONObject>();

        if (allQuests == null)
        {
            return;
        }

        foreach (var questObj in allQuests.keys)
        {
            JSONObject tempQuestJSON = allQuests[questObj];
            // Install-type quests hosted by game "20" get cross-game progress seeded with status
            // "4" once cross-game data is available. The status is seeded when no entry exists
            // yet, or set on an existing entry when the quest is not in curQuests.
            if (tempQuestJSON.HasField("qt") && (tempQuestJSON.GetField("qt").str.IndexOf("installAnd") == 0 || tempQuestJSON.GetField("qt").str.IndexOf("installAction") == 0 || tempQuestJSON.GetField("qt").str.IndexOf("installTime") == 0) && tempQuestJSON.HasField("gh") && tempQuestJSON.GetField("gh").str == "20")
            {
                tempList.Add(tempQuestJSON.GetField("id"));

                if (!crossGameProgress.HasField(questObj) && crossGameDataAvailable == 1)
                {
                    JSONObject qData = new JSONObject();
                    qData.SetField("id", questObj);
                    qData.SetField("status", QUEST_COMPLETED_BEFORE_START);
                    crossGameProgress.SetField(questObj, qData);
                }
                else if (!curQuests.HasField(questObj) && crossGameDataAvailable == 1)
                {
                    // This branch requires crossGameDataAvailable to be 1 and the first test to
                    // have failed, so the progress entry exists here.
                    crossGameProgress.GetField(questObj).SetField("status", QUEST_COMPLETED_BEFORE_START);
                }
            }

            // Every quest in allQuests must have a "b" field, because it is read without a
            // HasField check.
            if (tempQuestJSON.GetField("b").i == QUEST_BUCKET_BUY_SCREEN || tempQuestJSON.GetField("b").i == QUEST_HOME_SCREEN)
            {
                continue;
            }
           
            if(!tempQuestJSON.HasField("r"))
            {
                continue;
            }

            var relatedQuestIds = tempQuestJSON.GetField("r").str;
            // A blank value or "0" means the quest has no links.
            if (String.IsNullOrWhiteSpace(relatedQuestIds) || String.IsNullOrEmpty(relatedQuestIds) || relatedQuestIds.Equals("0"))
            {
                continue;
            }

            var relatedQuestList = relatedQuestIds.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
            for (var i = 0; i < relatedQuestList.Length; i++)
            {

                if (!allQuests.HasField(relatedQuestList[i]) || allQuests.GetField(relatedQuestList[i]).GetField("b").i == QUEST_BUCKET_BUY_SCREEN
                    || allQuests.GetField(relatedQuestList[i]).GetField("b").i == QUEST_HOME_SCREEN)
                {
                    continue;
                }

                if (!crossGameRelatedQuests.ContainsKey(questObj))
                {
                    crossGameRelatedQuests.Add(questObj, new List<string>());
                }

                if (!crossGameRelatedQuests.ContainsKey(relatedQuestList[i]))
                {
                    crossGameRelatedQuests.Add(relatedQuestList[i], new List<string>());
                }

                List<string> tempList1 = crossGameRelatedQuests[questObj];

                if (!tempList1.Contains(relatedQuestList[i]))
                {
                    tempList1.Add(relatedQuestList[i]);
                    crossGameRelatedQuests[questObj] = tempList1;
                }
                tempList1 = crossGameRelatedQuests[relatedQuestList[i]];
                if (!tempList1.Contains(questObj))
                {
                    tempList1.Add(questObj);
                    crossGameRelatedQuests[relatedQuestList[i]] = tempList1;
                }
            }
        }
    }

    /// <summary>
    /// Uploads cross-game progress only after a successful fetch. It sends the compressed form
    /// built by encodeGameProgress, the uncompressed '^'/'~' form and the serialized data for all
    /// games, keyed by the optimized advertiser id.
    /// </summary>
    public static void UpdateCrossGameProgress ()
	{
		if (crossGameDataAvailable == 0) 
		{
			return;
		}

        if (!AllowCrossGameCalls())
        {
            return;
        }

        string allGameData = EncodeAllGameData (false);

        string progressData = encodeGameProgress (crossGameProgress);

        // Stops when the compressed encoding comes out empty, and nothing is sent in that case.
        if(progressData == "")
        {
            Debug.Log("Not updating update cross game, since crossgameprogress is empty");
            return;
        }
        JSONObject requestData = new JSONObject();

        requestData.SetField("env", "staging");
        requestData.SetField("progress", progressData);
        requestData.SetField("progressDecompressed", EncodeGameProgress(crossGameProgress));
        requestData.SetField(ALL_GAMES_DATA, allGameData);
        string advertiserId = GetOptimizedAdvertiserId();
        if (String.IsNullOrEmpty(advertiserId))
        {
            return;
        }
        requestData.SetField("advertiserId", advertiserId);

        JSONObject requestMain = new JSONObject();

		requestMain.AddField ("d", requestData);
		requestMain.AddField ("c", CONTROLLER_NAME);
		requestMain.AddField ("a", ACTION_UPDATE_CROSS_GAME_PROGRESS);
        ConnectionWrapper.Conn.SendRequest(PSConstants.LOGIN_SERVER_REST, requestMain, false, null, true);
	}

	/// <summary>
	/// Keyed by game id. In this class only key 20 is written, each time EncodeAllGameData runs.
	/// </summary>
	private static Dictionary<int, AllGamesDataModel> allGamesDataMap = new Dictionary<int, AllGamesDataModel>();
	/// <summary>
	/// Unless force is set, returns an empty string until cross-game data is available. Each
	/// serialized entry is followed by "_", so a single entry gives "&lt;data&gt;_".
	/// </summary>
	public static string EncodeAllGameData (bool force = false)
	{
		if (crossGameDataAvailable == 0 && !force) 
		{
			return string.Empty;
		}

		AllGamesDataModel curGameData = Quests.MergeAllGamesDataMap ();
        allGamesDataMap[20] = curGameData;

        StringBuilder allGamesDataStr = new StringBuilder();

		foreach (KeyValuePair<int, AllGamesDataModel> fields in allGamesDataMap)
		{
			AllGamesDataModel tempGameData = fields.Value;

			allGamesDataStr.Append (tempGameData.Serialize ());
			allGamesDataStr.Append ("_");
		}

		return allGamesDataStr.ToString ();
	}


    /// <summary>
    /// Marks the quest and each id in its "r" list as claimed. Empty ids and "0" are skipped, and
    /// nothing happens unless the quest is in allQuests.
    /// </summary>
    public static void MakeRelatedQuestsStatusClaimed(string questId)
    {
        if (allQuests != null && allQuests.HasField(questId))
        {
            Quests.UpdateCrossGameStatus(questId, QUEST_CLAIMED, 0, true);
            if (!allQuests.GetField(questId).HasField("r"))
            {
                return;
            }
            var relatedQuestsArr = allQuests.GetField(questId).GetField("r").str.Split(new char[] { ':' });
            for (int i = 0; i < relatedQuestsArr.Length; i++)
            {
                if (String.IsNullOrEmpty(relatedQuestsArr[i]) || relatedQuestsArr[i].Equals("0"))
                {
                    continue;
                }
                Quests.UpdateCrossGameStatus(relatedQuestsArr[i], QUEST_CLAIMED, 0, true);
            }
        }
    }

    /// <summary>
    /// Moves related quests to started only when they are missing or still at "0", so statuses
    /// never go backward. The quest must be in curQuests with an "r" field.
    /// </summary>
    public static void MakeRelatedQuestsStatusStarted(string questId)
    {
        if (curQuests != null && curQuests.HasField(questId))
        {
            var relatedQuestsArr = curQuests.GetField(questId).GetField("r").str.Split(new char[] { ':' });
            for (int i = 0; i < relatedQuestsArr.Length; i++)
            {
                string relatedQuestId = relatedQuestsArr[i];
                if (String.IsNullOrEmpty(relatedQuestId))
                {
                    continue;
                }
                if (!crossGameProgress.HasField(relatedQuestId) || crossGameProgress[relatedQuestId].GetField("status").str == QUEST_NOT_STARTED)
                {
                    Quests.UpdateCrossGameStatus(relatedQuestId, QUEST_STARTED, 0, true);
                }
            }
        }
    }

    /// <summary>
    /// Cross-game progress takes precedence over in-game progress, and a quest found in neither
    /// reads as "0".
    /// </summary>
    public static string GetStatusOfQuest(string questId)
    {
        if(crossGameProgress.HasField(questId) && crossGameProgress[questId].HasField("status"))
        {
            return crossGameProgress[questId].GetField("status").str;
        }
        else if (inGameProgress.HasField(questId) && inGameProgress[questId].HasField("status"))
        {
            return inGameProgress[questId].GetField("status").str;
        }
        return QUEST_NOT_STARTED;
    }
    #endregion

    /// <summary>
    /// Treats both a C# null and a JSON null object as null.
    /// </summary>
    public static bool IsJsonObjectNull(JSONObject obj)
    {
        if (obj == null || obj.IsNull)
        {
            return true;
        }
        return false;
    }

    #region Getting and Setting Data based on Google Analytics Data
    /// <summary>
    /// On platform 0, asks the Android side to gather shared data through a static Java call. The
    /// using block disposes the Java class handle afterward. On other platforms it only marks
    /// shared data as fetched once.
    /// </summary>
    public static void GettingSharedData()
    {
        if (PSUtil.Platform == 0)
        {
            using (AndroidJavaClass xpromoUtil = new AndroidJavaClass("com.eldavex.wordpal.sytezo.XPromoUtil"))
            {
                xpromoUtil.CallStatic("gettingSharedData", "", "");
            }
        }
        else
        {
            MarkSharedDataFetchedOnce();
        }
    }

    /// <summary>
    /// There are two flags. allDataRecieved is the current state, cleared by
    /// MarkSharedDataUnfetched and read by ShareDataBetweenGamesCalled. allDataRecievedOnce stays 1
    /// once it has been set.
    /// </summary>
    private static void MarkSharedDataFetchedOnce()
    {
        allDataRecievedOnce = 1;
    }

    public static void MarkSharedDataUnfetched()
    {
        allDataRecieved = 0;
    }

    private static int allDataRecieved = 0;
    private static int allDataRecievedOnce = 0;
    private static void MarkSharedDataFetched()
    {
        allDataRecieved = 1;
        MarkSharedDataFetchedOnce();
    }

    /// <summary>
    /// Makes the next SyncToServer fetch cross-game progress whatever its interval.
    /// </summary>
    public static void ResetCrossGameDataAvailable()
    {
        crossGameDataAvailable = 0;
    }

    /// <summary>
    /// Applies the shared-data JSON. When it contains allGamesData, that data is stored and shared
    /// data is marked fetched. A crossGameProgress value is merged with the shared flag set. A JSON
    /// string with only progress does not mark shared data as fetched.
    /// </summary>
    public static void ExecutingFunctionsAfterGettingSharedData(string sharedDataMap)
    {
        try
        {
            JSONObject obj = new JSONObject(sharedDataMap);
            if (IsJsonObjectNull(obj))
            {
                return;
            }
            if (obj.HasField(ALL_GAMES_DATA))
            {
                Quests.SetAllGamesData(obj.GetField(ALL_GAMES_DATA).str);
                MarkSharedDataFetched();
            }

            if (obj.HasField(CROSS_GAME_PROGRESS))
            {
                Quests.MergeCrossGameProgress(obj.GetField(CROSS_GAME_PROGRESS).str, true);
            }
        }
        catch (Exception)
        {
            MarkSharedDataFetched();
            GetCrossGameProgress();
        }
    }
    #endregion

    /// <summary>
    /// Counts the available in-game quests, plus one when a cross-game quest is available.
    /// </summary>
    public static int GetQuestCenterQuestsCount
    {
        get
        {
            List<JSONObject> inGameQuests = Quests.GetAvailableInGameQuests();
            JSONObject crossGameQuest = Quests.GetAvailableCrossGameQuests();
            if(!IsJsonObjectNull(crossGameQuest))
            {
                inGameQuests.Add(crossGameQuest);
            }
            return inGameQuests.Count;
        }
    }

	#region Cross Game Quests Functions

    /// <summary>
    /// Passes both encoded strings to the Java side on platform 0. On other platforms it does
    /// nothing.
    /// </summary>
    public static void ShareDataBetweenGames(string allGamesData, string crossGameProgress)
    {
        if (PSUtil.Platform == 0)
        {
            using (AndroidJavaClass xpromoUtil = new AndroidJavaClass("com.eldavex.wordpal.sytezo.XPromoUtil"))
            {
                xpromoUtil.CallStatic("shareDataBetweenGames", allGamesData, crossGameProgress);
            }
        }
    }

    private static bool IsSharedDataUnfetched()
    {
        return allDataRecieved == 0;
    }

    /// <summary>
    /// Shares data only while shared data is marked fetched. It forces the all-games encoding and
    /// sends the uncompressed '^'/'~' progress.
    /// </summary>
    public static void ShareDataBetweenGamesCalled()
    {
        if (IsSharedDataUnfetched())
        {
            return;
        }
        ShareDataBetweenGames(EncodeAllGameData(true), EncodeGameProgress(crossGameProgress));
    }

    /// <summary>
    /// An empty list means the quest is available on every client. Otherwise
    /// PSUtil.GetTrackingClient must equal one of the integer entries.
    /// </summary>
    public static bool IsQuestAvailableOnClient(JSONObject clients)
    {
        if (clients.Count == 0)
        {
            return true;
        }
        int client = PSUtil.GetTrackingClient();
        bool shouldRequestQuest = false;
        int clientCnt = clients.Count;
        for (int j = 0; j < clientCnt; j++)
        {
            if (client == clients[j].i)
            {
                shouldRequestQuest = true;
                break;
            }
        }

        return shouldRequestQuest;
    }

    /// <summary>
    /// Returns true for an empty list, an empty first entry, an exact country match or any "others"
    /// entry. For example, ["US","others"] with country "FR" gives true, and ["US"] with "FR" gives
    /// false.
    /// </summary>
    public static bool IsQuestAvailableInCountry(JSONObject countryList)
    {
        if (countryList.Count == 0 || countryList[0].str == "")
        {
            return true;
        }

        string currentCountry = Util.getCountry();

        bool countryMatchDone = false;
        bool othersMatchDone = false;
        bool noOtherMatchDone = false;
        int countryListCnt = countryList.Count;
        for (int j = 0; j < countryListCnt; j++)
        {
            if (countryList[j].str == currentCountry)
            {
                countryMatchDone = true;
                break;
            }
            else if (countryList[j].str == "others")
            {
                othersMatchDone = true;
            }
            else if (countryList[j].str == "others")
            {
                noOtherMatchDone = true;
                break;
            }
        }
        if (countryMatchDone || noOtherMatchDone)
        {
            return true;
        }
        else if (!countryMatchDone && othersMatchDone)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only when the quest is in curQuests and its "gs" list contains 20. Such a quest must
    /// have a "gs" field, because it is read without a check.
    /// </summary>
    public static bool IsQuestShownInGame(string questId)
    {
        if (curQuests != null)
        {
            if (curQuests.keys.Contains(questId))
            {
                var questData = curQuests[questId];
                int gamesShownInCnt = questData.GetField("gs").Count;
                for (int i = 0; i < gamesShownInCnt; i++)
                {
                    if (questData["gs"][i].i == 20)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        return false;
    }

    // Progress: <questId>:<status>:<params>:<params>;<questId>:<status>:<params>
    // ReturningPlayer1:1:Word Trip;LoadLevel:0
    public static string encodeGameProgress (JSONObject progressData)
	{
		string progressStr = "";

		var keys = progressData.list;

		foreach (var x in keys) 
		{
			progressStr = progressStr + x.GetField ("id").str + ":" + x.GetField ("status").str;

            if (x.HasField("params"))
            {
                var parameters = x.GetField("params").list;
                // A "params" field that is not a list writes a single ':' followed by the
                // trailing ';' for that quest.
                if (parameters == null)
                {
                    progressStr = progressStr + ":;";
                    continue;
                }
                int paramsCount = parameters.Count;
                for (var i = 0; i < paramsCount; i++)
                {
                    string paramsStr = x.GetField("params")[i].str;
                    if (paramsStr.Contains("\""))
                    {
                        paramsStr = paramsStr.Replace("\"", "");
                    }
                    progressStr = progressStr + ":" + paramsStr;
                }
            }
            progressStr += ";";
		}

		progressStr = PSUtil.compressText (progressStr);

        progressStr = PSUtil.SanitizeStringForRest (progressStr);

		return progressStr;
	}

	/// <summary>
	/// Lets other code set the availability flag directly, and this changes which calls
	/// SyncToServer and the upload methods allow.
	/// </summary>
	public static void SetCrossGameDataAvailableValue (int value)
	{
		crossGameDataAvailable = value;
	}

	/// <summary>
	/// A quest counts as in-game when it is in curQuests and "cg" is absent or 0. A nonzero "cg",
	/// or a quest not in curQuests, gives false.
	/// </summary>
	public static bool IsQuestInGame(string questId)
	{
		if(curQuests != null)
		{
			if (curQuests.HasField (questId))
			{
				var questData = curQuests.GetField (questId);
				if (!questData.HasField ("cg") || (questData.GetField ("cg").i) == 0) 
				{
					return true;
				}
				else 
				{
					return false;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// "ea" is a delay in days converted to seconds: ea 2 gives 172800. It goes through the same
	/// check SyncToServer uses for intervals, here measured from the game's creation time.
	/// </summary>
	public static bool CheckIfQuestIsEligibleToShow (JSONObject questData)
	{
		int delayedStart = (questData.HasField ("ea")) ? ((int)questData.GetField ("ea").i * 86400) : 0;
        long createTime = Game.GameInstance.Created;

		return PSUtil.passesBasicSyncChecks (createTime, delayedStart);
	}
	#endregion

    /// <summary>
    /// Clears both progress maps and the Quests state. Timestamps, versions, quest definitions and
    /// the related-quest map are kept.
    /// </summary>
    public static void ResetData()
    {
        inGameProgress = new JSONObject();
        crossGameProgress = new JSONObject();
        Quests.Reset();
    }
}
