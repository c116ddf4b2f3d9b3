/*
 * Keeps one player's leaderboard state: board definitions parsed from a downloaded config, the
 * current and next board, the player's score and bucket ids, a booster, and score maps for real
 * players, bots and friends. Initialize subscribes to engine and game events. Once saved data is
 * read and the leaderboard is unlocked, the config is downloaded, a next board is picked and an
 * allocate request can be sent. Server replies come back through HandleServerResponse and are
 * routed by their action name. State is saved in two slots, 0 for personal data and 1 for the raw
 * config. Finished multiplayer games add score, then save and sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Library.LocalNotifications;
using Newtonsoft.Json;
using StateMachine;
using UnityEngine;
using static PSGameUtil;

/// <summary>
/// Game data manager for leaderboards; the static Instance points at whichever object last ran
/// Initialize.
/// </summary>
public class LeaderBoardDataManager : BaseGameDataManager
{
    /// <summary>
    /// Assigned in Initialize and read by IsLeaderboardDay, so it is null until Initialize has run.
    /// </summary>
    public static LeaderBoardDataManager Instance;

    #region properties

    /// <summary>
    /// Cached reference to the state machine singleton; filled lazily by the StateManager getter.
    /// </summary>
    private StateMachine.LeaderBoardStateMachineManager stateManager;

    /// <summary>
    /// Looks up LeaderBoardStateMachineManager.Instance on first use and keeps it; while that
    /// singleton is still null, each read tries again and callers get null.
    /// </summary>
    public StateMachine.LeaderBoardStateMachineManager StateManager
    {
        get
        {
            if (stateManager == null)
            {
                stateManager = StateMachine.LeaderBoardStateMachineManager.Instance;
            }
            return stateManager;
        }
    }

    #region leaderboard_config_setting

    /// <summary>
    /// Short field names written into server request payloads; changing one changes the key the
    /// receiving side sees.
    /// </summary>
    public const string TAG_LEADERBOARD = "leaderboard";
    public const string REF_ID = "refId";
    public const string AVERAGE_GAME_SCORE = "ags";
    public const string AVERAGE_GAMES_IN_LAST_SEVEN_DAYS = "agppd";
    public const string REFID_SET = "refIdSet";
    public const string REFIDS = "refids";
    public const string LEADERBOARD_EVENT_ID = "lbeid";
    public const string LEADERBOARD_ID = "lbbid";
    public const string LEADEARBOARD_EXPIRY_TS = "expTs";

    public const string SCHEMA_SEPERATOR = "|-^";
    public const char CONFIG_SEPERATOR = ';';

    /// <summary>
    /// Server list replies are parsed as "refId:score" pairs joined by commas, so "u1:12,u2:7"
    /// gives two entries.
    /// </summary>
    public const string DELIMITER_COMMA = ",";
    public const string DELIMITER_COLON = ":";

    /// <summary>
    /// Board the player is currently in; set by SetCurrentLeaderBoard or RestoreContent, and null
    /// before the first board or after ResetLeaderboardData.
    /// </summary>
    public LeaderBoard CurrentLeaderBoard
    {
        get
        {
            return _currentLeaderBoard;
        }
        set
        {
            _currentLeaderBoard = value;
        }
    }


    /// <summary>
    /// Board that accepts allocation; chosen by CheckAndSetNextLeaderBoard and used by allocate
    /// replies to store the new bucket.
    /// </summary>
    public LeaderBoard NextLeaderBoard
    {
        get
        {
            return _nextLeaderBoard;
        }
        set
        {
            _nextLeaderBoard = value;
        }
    }

    /// <summary>
    /// Boards keyed by event id, filled by ParseLeaderBoardConfig; a newer config with the same
    /// event id replaces the entry.
    /// </summary>
    public Dictionary<int, LeaderBoard> LeaderBoardMap
    {
        get
        {
            return _leaderBoardMap;
        }
        set
        {
            _leaderBoardMap = value;
        }
    }

    /// <summary>
    /// refId to score for real players in the current bucket, filled from fetchAndUpdate replies
    /// and saved under REAL_PLAYERS.
    /// </summary>
    public Dictionary<string, int> LeaderBoardRealPlayers
    {
        get
        {
            return _leaderBoardRealPlayers;
        }
        set
        {
            _leaderBoardRealPlayers = value;
        }
    }

    /// <summary>
    /// refId to score for bots; these are made on the device by CreateBotListForLeaderBoard and
    /// raised by CheckAndUpdateLeaderboardBotScores, not fetched.
    /// </summary>
    public Dictionary<string, int> LeaderBoardBots
    {
        get
        {
            return _leaderBoardBots;
        }
        set
        {
            _leaderBoardBots = value;
        }
    }

    /// <summary>
    /// refId to score for friends, merged from fetchAllFriendsData replies; ids containing "%BOT%"
    /// are left out.
    /// </summary>
    public Dictionary<string, int> AllFriends
    {
        get
        {
            return _allFriends;
        }
        set
        {
            _allFriends = value;
        }
    }

    /// <summary>
    /// Key names for the fields of save slot 0; renaming one leaves older saves without that field
    /// on restore.
    /// </summary>
    public const string REAL_PLAYERS = "real";
    public const string BOTS = "bots";
    public const string FRIENDS = "friends";
    public const string LAST_PLAYERS_LIST_UPDATE = "llu";
    public const string LAST_BOTS_LIST_UPDATE = "lbsu";
    public const string LAST_FRIENDS_LIST_UPDATE = "laflu";
    public const string LAST_INTRO_POPUP_SHOWN_TIME = "llipst";
    public const string LAST_LEADERBOARD_SCREEN_OPENED = "llso";

    private LeaderBoard _currentLeaderBoard;
    private LeaderBoard _nextLeaderBoard;
    private Dictionary<int, LeaderBoard> _leaderBoardMap;
    private Dictionary<string, int> _leaderBoardRealPlayers;
    private Dictionary<string, int> _leaderBoardBots;
    private Dictionary<string, int> _allFriends;
    /// <summary>
    /// Set once HandleFetchGameData has run, so OnAllEntitiesRead stops asking the server for game
    /// data.
    /// </summary>
    public bool gameDataFetched = false;
    /// <summary>
    /// Timestamps of the last list refreshes, in the units of PSUtil.GetCurrentTimestamp; they are
    /// saved in slot 0 and zeroed by ResetLeaderboardData.
    /// </summary>
    private long lastPlayersListUpdate;
    private long lastBotsScoreUpdate;
    /// <summary>
    /// Starts at -1 so the first FetchAllFriendsLeaderboardData sees a gap wider than
    /// LIST_REFRESH_TIME and sends.
    /// </summary>
    private long lastAllFriendsListUpdate = -1;
    private long lastLeaderboardScreenOpened = 0;
    /// <summary>
    /// Guards against duplicate requests; each is set when its request goes out and cleared by its
    /// handler, and a failed server response clears all three.
    /// </summary>
    private bool isRealPlayersRequestInProgress = false;
    private bool isAllocateUserInProgress = false;
    private bool isGameDataFetchInProgress = false;

    /// <summary>
    /// Raw config JSON from the last ParseLeaderBoardConfig call with data, kept so SaveContent can
    /// write it to slot 1.
    /// </summary>
    private string leaderBoardConfigData;

    private const int ALLOCATION_INTERVAL_VALUE = 12;
    /// <summary>
    /// Minimum gap between real-player list fetches and between friend fetches; the notification
    /// code adds 24*60*60 for one day, so this is 300 seconds.
    /// </summary>
    private const int LIST_REFRESH_TIME = 300;
    private const int ALL_FRIENDS_DATA_UPDATE_INTETVAL = 5;

    public long LastPlayersListUpdate
    {
        get
        {
            return lastPlayersListUpdate;
        }
        set
        {
            lastPlayersListUpdate = value;
        }
    }

    public long LastBotsScoreUpdate
    {
        get
        {
            return lastBotsScoreUpdate;
        }
        set
        {
            lastBotsScoreUpdate = value;
        }
    }

    public long LastAllFriendsListUpdate
    {
        get
        {
            return lastAllFriendsListUpdate;
        }
        set
        {
            lastAllFriendsListUpdate = value;
        }
    }

    #endregion

    #region leaderboard_game_data_setting

    /// <summary>
    /// Key names for personal game data and for board snapshots inside save slot 0.
    /// </summary>
    public const string LEADERBOARD_PERSONAL_DATA = "lpd";
    public const string LEADERBOARD_CURRENT_CONFIG = "lbCurconfig";
    public const string LEADERBOARD_NEXT_CONFIG = "lbNextConfig";
    public const string LEADERBOARD_CONFIG = "lbconfig";
    public const string LEADERBOARD_VERSION = "lbconfigVersion";

    /// <summary>
    /// Field names inside the game data payload that is saved, synced and fetched.
    /// </summary>
    public const string LEADERBOARD_DATA = "lbData";
    public const string LEADERBOARD_SCORE = "lbscore";
    public const string BOOSTER_COUNT = "bcount";
    public const string LEADERBOARD_CURRENT_BUCKET_ID = "lbBucketId";
    public const string LEADERBOARD_NEXT_BUCKET_ID = "lbNextBucketId";
    public const string LEADERBOARD_CURRENT_EVENT_ID = "lbCurrentEvent";
    public const string LEADERBOARD_REALPLAYER_COUNT = "count";
    public const string IS_FTUE_PLAYED = "isFtuePlayed";
    public const string W2E_BOOSTER_PER_DAY_COUNT = "w2ebc";
    public const string W2E_PER_DAY_AVAILABLE_TIMESTAMP = "w2ebct";
    public const string BOOSTER_SPRITE_NAME_CONTROL = "Booster";
    public const string BOOSTER_SPRITE_NAME_1GEM = "Booster1Gem";
    public const string BOOSTER_SPRITE_NAME_2GEM = "Booster2Gem";

    /// <summary>
    /// Extra fields sent with allocate and fetchAndUpdate requests; VARIANT_1 and VARIANT_2 are
    /// matched against bucket ids.
    /// </summary>
    private const string LEADERBOARD_TUNING_EXP = "lbexp";
    private const string LEADERBOARD_AVG_GAMES_PLAYED_BUCKETS = "lbagpb";
    private const string LEADERBOARD_AVG_GAMES_BUCKET_SIZE = "lbagbl";
    private const string VARIANT_1 = "var1";
    private const string VARIANT_2 = "var2";
    private const string NEW_LB_MECHANIC_EXP_VAR = "nlbmev";
    /// <summary>
    /// Friend refIds per fetchAllFriendsData request; larger lists are sent in several requests.
    /// </summary>
    private const int PAGINATED_REQUST_BATCH_SIZE = 50;
    private const int LB_END_REMINDER_NOTIF_HOURS = 3;
    public const int MAX_NO_OF_FRIENDS_TO_SHOW = 39;

    private int _lastPlayerPositionInLeaderboard = -1;
    public int LastPlayerPositionInLeaderboard
    {
        get
        {
            return _lastPlayerPositionInLeaderboard;
        }
        set
        {
            _lastPlayerPositionInLeaderboard = value;
        }
    }

    /// <summary>
    /// Backing flag for HasInitialized; false means state machine content has not been loaded yet.
    /// </summary>
    private bool hasIntialized = false;
    /// <summary>
    /// The first read has a side effect: it loads state machine content for CurrentLeaderBoard, or
    /// for NextLeaderBoard when there is no current board, and then marks itself done. If
    /// StateManager is null nothing loads but the flag is still set. Setting true before the first
    /// read skips the load.
    /// </summary>
    public bool HasInitialized
    {
        get
        {
            if (!hasIntialized)
            {
                if (StateManager != null && CurrentLeaderBoard != null)
                {
                    StateManager.LoadExistingLeaderBoardContent(CurrentLeaderBoard);
                }

                if (StateManager != null && CurrentLeaderBoard == null && NextLeaderBoard != null)
                {
                    StateManager.LoadExistingLeaderBoardContent(NextLeaderBoard);
                }

                hasIntialized = true;
            }

            return hasIntialized;
        }
        set
        {
            hasIntialized = value;
        }
    }

    /// <summary>
    /// Player's own score in the current event; ResetLeaderboardGameData sets it to 0 when a new
    /// event starts.
    /// </summary>
    private int leaderboardScore = 0;
    public int LeaderboardScore
    {
        get
        {
            return leaderboardScore;
        }
        set
        {
            leaderboardScore = value;
        }
    }

    /// <summary>
    /// Older booster counter. It is only read from restored data, where RestoreLeaderBoardGameData
    /// turns it into a Booster and zeroes it. It is still sent in fetch requests.
    /// </summary>
    private int boosterCount = 0;

    /// <summary>
    /// Server-assigned bucket for the current board. IsNewLeaderboardEnabled reads its fourth '_'
    /// part, and the variant tags decide extra fetch fields.
    /// </summary>
    private string leaderboardCurrentBucketId = string.Empty;
    public string LeaderboardCurrentBucketId
    {
        get
        {
            return leaderboardCurrentBucketId;
        }
        set
        {
            leaderboardCurrentBucketId = value;
        }
    }

    /// <summary>
    /// Saved, synced and restored here; restore takes it whether or not the event ids match.
    /// </summary>
    private bool isFTUEPlayed = false;
    public bool IsFTUEPlayed
    {
        get
        {
            return isFTUEPlayed;
        }
        set
        {
            isFTUEPlayed = value;
        }
    }

    private long lastLeaderboardIntroPopupShownTime = 0;
    public long LastLeaderboardIntroPopupShownTime
    {
        get
        {
            return lastLeaderboardIntroPopupShownTime;
        }
        set
        {
            lastLeaderboardIntroPopupShownTime = value;
        }
    }

    /// <summary>
    /// Bucket from the latest allocate reply for the next board; SetCurrentLeaderBoard moves it
    /// into the current bucket id.
    /// </summary>
    private string leaderboardNextBucketId = string.Empty;
    /// <summary>
    /// Event id of the current board; 0 means no board yet, and RestoreLeaderBoardGameData then
    /// takes the incoming score and bucket data.
    /// </summary>
    private int leaderboardCurrentEventId = 0;
    public int LeaderboardCurrentEventId
    {
        get
        {
            return leaderboardCurrentEventId;
        }
        set
        {
            leaderboardCurrentEventId = value;
        }
    }

    private bool leaderboardRewardClaimed = false;
    /// <summary>
    /// Starts at -1 so the first config with any version of 0 or more is mapped.
    /// </summary>
    private int leaderBoardVersion = -1;
    /// <summary>
    /// Null until a purchase or a restore; IsBoosterActive also needs BoostedGames above 0.
    /// </summary>
    private Booster boosterInfo;
    public Booster BoosterInfo
    {
        get
        {
            return boosterInfo;
        }
    }

    /// <summary>
    /// Per-day counter that CheckAndUpdateW2EBoosterPerDayCountAvailableTimeStamp sets back to 0
    /// when a new day window opens.
    /// </summary>
    private int w2eBoosterPerDayCount;

    public int W2EBoosterPerDayCount
    {
        get
        {
            return w2eBoosterPerDayCount;
        }
        set
        {
            w2eBoosterPerDayCount = value;
        }
    }

    /// <summary>
    /// Moment at which the per-day counter next resets; it is one whole day step after the board's
    /// start time.
    /// </summary>
    private long w2EPerDayCountAvailableTimeStamp = 0;

    public long W2EPerDayCountAvailableTimeStamp
    {
        get
        {
            return w2EPerDayCountAvailableTimeStamp;
        }
    }

    #endregion

    #endregion

    #region game_data_manager_init
    /// <summary>
    /// syncDuration is passed unchanged to the base manager.
    /// </summary>
    public LeaderBoardDataManager(long syncDuration = 0) : base(syncDuration) { }

    /// <summary>
    /// Sets Instance, makes empty maps, then attaches handlers. RestoreContent calls Add on these
    /// maps, so they must exist before any restore. onMultiPlayerGameCompleted gets two handlers:
    /// one downloads the config, one adds score.
    /// </summary>
    public override void Initialize()
    {
        Instance = this;
        LeaderBoardMap = new Dictionary<int, LeaderBoard>();
        LeaderBoardRealPlayers = new Dictionary<string, int>();
        LeaderBoardBots = new Dictionary<string, int>();
        AllFriends = new Dictionary<string, int>();
        PSEngineEvents.OnSyncToServer += RequestServerSync;
        ProfileManager.addProfiles += AddRefidsForProfileSync;
        GameEvents.onMultiPlayerGameCompleted += PerformLeaderBoardTasks;
        GameEvents.OnLeaderboardStateChanged += LeaderboardStateChanged;
        PSEngineEvents.onLoginFlowComplete += PerformLeaderBoardTasks;
        PSEngineEvents.onAllEntititesRead += OnAllEntitiesRead;
        GameEvents.onMultiPlayerGameCompleted += UpdateGameCompleteParameters;
        LocalNotificationsV2.RegisterToScheduleNotifications(CheckAndScheduleLeaderboardNotifs);
        base.Initialize();
    }

    /// <summary>
    /// Detaches the static engine, game and profile event handlers when the object is finalized.
    /// </summary>
    ~LeaderBoardDataManager()
    {
        PSEngineEvents.OnSyncToServer -= RequestServerSync;
        PSEngineEvents.onAllEntititesRead -= OnAllEntitiesRead;
        PSEngineEvents.onPeriodicUpdate -= PerformLeaderBoardTasks;
        PSEngineEvents.onLoginFlowComplete -= PerformLeaderBoardTasks;
        GameEvents.onMultiPlayerGameCompleted -= PerformLeaderBoardTasks;
        GameEvents.OnLeaderboardStateChanged -= LeaderboardStateChanged;
        ProfileManager.addProfiles -= AddRefidsForProfileSync;
        GameEvents.onMultiPlayerGameCompleted -= UpdateGameCompleteParameters;
    }


    /// <summary>
    /// Runs after saved entities are read, and does nothing until the leaderboard unlocks. It asks
    /// for a forced fetchleaderboardData sync unless data was fetched or a fetch is in flight.
    /// Reading HasInitialized loads state machine content on first use. The config download needs a
    /// SyncId.
    /// </summary>
    private void OnAllEntitiesRead(params object[] args)
    {
        if (!IsLeaderBoardUnlocked())
            return;
        if (!gameDataFetched && !isGameDataFetchInProgress)
            PSEngineEvents.RaiseSyncToServer(this, true, Constants.ActionController.fetchleaderboardData.ToString());
        if (!HasInitialized) {
            HasInitialized = true;
        }

        if (!string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
            DownloadDashBoardData();
        
    }

    /// <summary>
    /// Handles only non-forced sync events aimed at this manager and passes them on with action
    /// "none". Events for other managers, and forced ones such as the fetch requests raised in this
    /// class, return here.
    /// </summary>
    void RequestServerSync(PSGameManager.IGameDataManager manager,
        bool forceSync = false, string actionController = "none")
    {
        if ((!ReferenceEquals(manager, this)) || forceSync)
            return;
        RequestedSyncToServer(this, "none");
    }

    /// <summary>
    /// Queues the refIds of every real player for profile sync at LEADERBOARD priority. Ids
    /// rejected by Util.IsStringEmptyOrPresentInHashSet and the player's own SyncId are skipped.
    /// </summary>
    public void AddRefidsForProfileSync()
    {
        HashSet<string> refIdsSet = new HashSet<string>();
        foreach (var leaderBoardRealPlayer in LeaderBoardRealPlayers)
        {
            string refId = leaderBoardRealPlayer.Key;
            if (Util.IsStringEmptyOrPresentInHashSet(refId, refIdsSet) || refId.Equals(UserWrapper.Instance.SyncId))
                continue;
            refIdsSet.Add(refId);
        }
        ProfileManager.profileManager.AddToProfilesToSync(refIdsSet, ProfileManager.ProfilePriority.LEADERBOARD);
    }

    /// <summary>
    /// Runs after login and after each multiplayer game. It downloads the config only once entities
    /// are read, the user has a SyncId and the leaderboard is unlocked.
    /// </summary>
    void PerformLeaderBoardTasks(params object[] args)
    {
        if (!PSGameManager.gameManager.AllEntitiesRead)
            return;
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
            return;
        if (!IsLeaderBoardUnlocked())
            return;
        DownloadDashBoardData();
    }

    /// <summary>
    /// Each board that can take allocation is assigned to NextLeaderBoard in turn, so the last one
    /// the dictionary yields wins. With no current board, Begin is fired for each such board.
    /// </summary>
    public void CheckAndSetNextLeaderBoard()
    {
        if (LeaderBoardMap.Count > 0)
        {
            foreach (KeyValuePair<int, LeaderBoard> enumerator in LeaderBoardMap)
            {
                LeaderBoard lb = enumerator.Value;
                if (lb.CanAllocateUser())
                {
                    NextLeaderBoard = lb;
                    if (CurrentLeaderBoard == null && StateManager != null)
                        StateManager.FireLeaderBoardEvent(NextLeaderBoard, StateMachine.LeaderBoardStateMachineManager.Events.Begin);
                }
            }
        }
    }

    /// <summary>
    /// True only when the next board still accepts allocation, a next bucket id is known and the
    /// board is flagged as allocated.
    /// </summary>
    public bool IsUserAllocated()
    {
        if (NextLeaderBoard != null && NextLeaderBoard.CanAllocateUser() && !string.IsNullOrEmpty(leaderboardNextBucketId) && NextLeaderBoard.IsUserAllocated)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The next bucket id is copied first because ResetLeaderboardGameData clears it; without the
    /// copy the new bucket would be lost. Reset runs only when an earlier event exists (event id
    /// not 0). CurrentLeaderBoard is set before the W2E call because that call reads its start
    /// time.
    /// </summary>
    public void SetCurrentLeaderBoard(LeaderBoard lb)
    {
        string newBucket = leaderboardNextBucketId;
        if (leaderboardCurrentEventId != 0)
        {
            ResetLeaderboardGameData();
            ResetLeaderboardData();
        }
        leaderboardCurrentBucketId = newBucket;
        CurrentLeaderBoard = lb;
        leaderboardCurrentEventId = lb.GetLeaderBoardEventID();
        CheckAndUpdateW2EBoosterPerDayCountAvailableTimeStamp(true);


        RequestSaveContent(this, false);

    }

    /// <summary>
    /// Finds the last board key, in enumeration order, whose board can take allocation. It sends an
    /// allocate request for it unless IsUserAllocated already holds. AllocateUser adds its own
    /// in-flight and user checks.
    /// </summary>
    public void CheckAndAllocateUser()
    {
        if (!IsLeaderBoardUnlocked())
            return;
        int    lastNextLeaderboardId       = -1;

        foreach (KeyValuePair<int, LeaderBoard> enumerator in LeaderBoardMap)
        {
            LeaderBoard lb = enumerator.Value;
            if (lb.CanAllocateUser()) {
                lastNextLeaderboardId = enumerator.Key;
            }
        }
        if (lastNextLeaderboardId==-1) {
            return;
        }
            
        LeaderBoard newLeaderBoard = LeaderBoardMap[lastNextLeaderboardId];
        if (newLeaderBoard == null)
        {
            return;
        }
        if (!IsUserAllocated())
        {
               AllocateUser(newLeaderBoard);
        }
        
    }

    #endregion

    #region loadsave_functions
    /// <summary>
    /// Slot 0 holds lists, timestamps, personal game data and snapshots of the current and next
    /// boards; slot 1 holds the raw config and its version. Numbers are written as strings. Any
    /// other index returns an empty object. An exception is logged and the partly filled object is
    /// still returned.
    /// </summary>
    public override JSONObject SaveContent(int index)
    {
        JSONObject gameData = new JSONObject();
        try
        {
            if (index == 0)
            {

                #region personal_data

                JSONObject realPlayersDict = new JSONObject();
                if (LeaderBoardRealPlayers.Count > 0)
                {
                    foreach (KeyValuePair<string, int> leaderBoardRealPlayer in LeaderBoardRealPlayers)
                    {
                        realPlayersDict.AddField(leaderBoardRealPlayer.Key, leaderBoardRealPlayer.Value.ToString());
                    }
                }

                gameData.AddField(REAL_PLAYERS, realPlayersDict);

                JSONObject botsDict = new JSONObject();
                if (LeaderBoardBots.Count > 0)
                {
                    foreach (KeyValuePair<string, int> leaderBoardBot in LeaderBoardBots)
                    {
                        botsDict.AddField(leaderBoardBot.Key, leaderBoardBot.Value.ToString());
                    }
                }
                gameData.AddField(BOTS, botsDict);

                JSONObject friendsDict = new JSONObject();
                if (AllFriends.Count > 0)
                {
                    foreach (KeyValuePair<string, int> friend in AllFriends)
                        friendsDict.AddField(friend.Key, friend.Value.ToString());
                }

                gameData.AddField(FRIENDS, friendsDict);
                gameData.AddField(LAST_PLAYERS_LIST_UPDATE, LastPlayersListUpdate.ToString());
                gameData.AddField(LAST_BOTS_LIST_UPDATE, LastBotsScoreUpdate.ToString());
                gameData.AddField(LAST_FRIENDS_LIST_UPDATE, LastAllFriendsListUpdate.ToString());
                gameData.AddField(LAST_INTRO_POPUP_SHOWN_TIME, lastLeaderboardIntroPopupShownTime.ToString());
                gameData.AddField(LAST_LEADERBOARD_SCREEN_OPENED, lastLeaderboardScreenOpened.ToString());

                gameData.AddField(LEADERBOARD_PERSONAL_DATA, SaveLeaderBoardGameData());

                if (CurrentLeaderBoard != null)
                {
                    gameData.AddField(LEADERBOARD_CURRENT_CONFIG, CurrentLeaderBoard.SaveContent());
                }

                if (NextLeaderBoard != null)
                {
                    gameData.AddField(LEADERBOARD_NEXT_CONFIG, NextLeaderBoard.SaveContent());
                }

                #endregion
            }
            else if (index == 1)
            {
                #region leaderboard_config
                
                // The stored config string is wrapped as nested JSON; RestoreContent prints it
                // back to a string before parsing.
                gameData.AddField(LEADERBOARD_CONFIG, new JSONObject(leaderBoardConfigData));
                gameData.AddField(LEADERBOARD_VERSION, leaderBoardVersion.ToString());

                #endregion
            }
        }
        catch (Exception e)
        {
            LogException("LeadearboardDataManager", "SaveContent", "Error in Saving content: ", e);
        }

        return gameData;
    }

    /// <summary>
    /// Rebuilds state from slot 0 or slot 1. Add throws if a key is already in a map, as it would
    /// on a second restore into filled maps. The catch then logs, and every field after that point
    /// stays unrestored.
    /// </summary>
    public override void RestoreContent(JSONObject obj, int index)
    {
        try
        {
            if (index == 0)
            {
                #region personal_data

                Dictionary<string, string> realPlayerDict = obj.GetField(REAL_PLAYERS).ToDictionary();
                if (realPlayerDict != null && realPlayerDict.Count > 0)
                {
                    foreach (KeyValuePair<string, string> keyValuePair in realPlayerDict)
                    {
                        LeaderBoardRealPlayers.Add(keyValuePair.Key, int.Parse(keyValuePair.Value));
                    }
                }

                Dictionary<string, string> botDict = obj.GetField(BOTS).ToDictionary();
                if (botDict != null && botDict.Count > 0)
                {
                    foreach (KeyValuePair<string, string> keyValuePair in botDict)
                    {
                        LeaderBoardBots.Add(keyValuePair.Key, int.Parse(keyValuePair.Value));
                    }
                }

                Dictionary<string, string> allFriendsDict = obj.GetField(FRIENDS).ToDictionary();
                if (allFriendsDict != null && allFriendsDict.Count > 0)
                {
                    foreach (KeyValuePair<string, string> friend in allFriendsDict)
                        AllFriends.Add(friend.Key, int.Parse(friend.Value));
                }

                LastPlayersListUpdate = long.Parse(obj.GetField(LAST_PLAYERS_LIST_UPDATE).str);
                LastBotsScoreUpdate = long.Parse(obj.GetField(LAST_BOTS_LIST_UPDATE).str);
                LastAllFriendsListUpdate = long.Parse(obj.GetField(LAST_FRIENDS_LIST_UPDATE).str);
                lastLeaderboardIntroPopupShownTime = long.Parse(obj.GetField(LAST_INTRO_POPUP_SHOWN_TIME).str);
                lastLeaderboardScreenOpened = long.Parse(obj.GetField(LAST_LEADERBOARD_SCREEN_OPENED).str);

                #endregion

                #region leaderboard_game_data

                // Game data is restored before the boards. The event id check inside it compares
                // against the current in-memory event id, which is 0 on a first restore, so saved
                // values are taken.
                RestoreLeaderBoardGameData(obj.GetField(LEADERBOARD_PERSONAL_DATA));

                LeaderBoard currentLeaderBoard = new LeaderBoard();

                if (obj.HasField(LEADERBOARD_CURRENT_CONFIG))
                {
                    currentLeaderBoard.RestoreContent(obj.GetField(LEADERBOARD_CURRENT_CONFIG));
                    // Boards restored with state NotSet are thrown away, so no current or next board
                    // is set from them.
                    if (currentLeaderBoard.LeaderBoardStatus != StateMachine.LeaderBoardStateMachineManager.LeaderBoardStates.NotSet)
                        CurrentLeaderBoard = currentLeaderBoard;
                }

                // A fresh object is needed here so the current and next boards never share one
                // instance.
                currentLeaderBoard = new LeaderBoard();

                if (obj.HasField(LEADERBOARD_NEXT_CONFIG))
                {
                    currentLeaderBoard.RestoreContent(obj.GetField(LEADERBOARD_NEXT_CONFIG));
                    if (currentLeaderBoard.LeaderBoardStatus != StateMachine.LeaderBoardStateMachineManager.LeaderBoardStates.NotSet)
                        NextLeaderBoard = currentLeaderBoard;
                }

                #endregion

            }
            else if (index == 1)
            {
                #region leaderboard_config
                // fileRead is true, so restoring the config does not pick a next board or save
                // again.
                if (obj.HasField(LEADERBOARD_CONFIG))
                {
                    JSONObject configWrapper = obj.GetField(LEADERBOARD_CONFIG);
                    string leaderboardConfig = configWrapper.Print();
                    ParseLeaderBoardConfig(leaderboardConfig, true);
                }
                #endregion
            }
        }
        catch (Exception e)
        {
            LogException("LeadearboardDataManager", "RestoreContent", "Error in RestoreContent: ", e);
        }
    }

    #endregion

    #region server_tasks

    /// <summary>
    /// Starts an asynchronous download of the config; the text arrives in HandleDownloadData.
    /// </summary>
    public void DownloadDashBoardData()
    {
        ConnectionWrapper connWrapper = ConnectionWrapper.Conn;
        connWrapper.DownloadSmallFile(Constants.LEADERBOARD_CONFIG_URL, HandleDownloadData);
    }

    /// <summary>
    /// Maps a sync action name to the request builder. The TryParse result is ignored, so a name
    /// that fails to parse leaves actionNumber at the enum's default value.
    /// </summary>
    public override void SyncToServer(string action, bool forceSync = false)
    {
        Constants.ActionController actionNumber;
        Enum.TryParse(action, out actionNumber);
        switch (actionNumber)
        {
            case Constants.ActionController.fetchleaderboardData:
                FetchLeaderBoardGameData();
                break;
            case Constants.ActionController.syncLeaderboardData:
                SyncLeaderBoardGameData();
                break;
            case Constants.ActionController.fetchAllFriendsData:
                FetchAllFriendsLeaderboardData();
                break;
            case Constants.ActionController.fetchAndUpdate:
                CheckAndFetchAndUpdateLeaderboardPlayers();
                break;
        }

    }

    

    /// <summary>
    /// Replies carry "s" for success, "a" for the action name and "d" for the data. A failure
    /// clears every in-progress flag, whichever request it belonged to.
    /// </summary>
    public override void HandleServerResponse(string data)
    {
        JSONObject response = new JSONObject(data);
        // Failed responses clear the in-progress flags, so the requests can be sent again.
        bool success = (response.GetField("s")).b;
        if (!success)
        {
            isAllocateUserInProgress = false;
            isRealPlayersRequestInProgress = false;
            isGameDataFetchInProgress = false;
            return;
        }
        string action = (response.GetField("a")).str;
        JSONObject serverData = response.GetField("d");
        Constants.ActionController actionNumber;
        Enum.TryParse(action, out actionNumber);
        switch (actionNumber)
        {
            case Constants.ActionController.allocate:
                HandleAllocateUser(serverData);
                break;
            case Constants.ActionController.fetchAndUpdate:
                HandleFetchAndUpdate(serverData);
                break;
            case Constants.ActionController.fetchAllFriendsData:
                HandleFetchAllFriendsData(serverData);
                break;
            case Constants.ActionController.fetchleaderboardData:
                HandleFetchGameData(serverData);
                break;
            // Sync replies need no local handling.
            case Constants.ActionController.syncLeaderboardData:
                break;
            case Constants.ActionController.multipleAllocate:
                // The multipleAllocate reply is only logged.
                Debug.LogError(serverData.Print());
                break;
            default:
                LoggerError("LeadearboardDataManager", "HandleServerResponse", "Wrong action passed : " + data);
                break;
        }
    }

    /// <summary>
    /// The "leaderboard" field is used only when it is a string; it holds JSON encoded as a string,
    /// which is decoded before restore. gameDataFetched is set even when nothing usable came back,
    /// so the fetch is not repeated.
    /// </summary>
    void HandleFetchGameData(JSONObject serverData)
    {
        JSONObject leaderBoardWrapper = serverData.GetField(TAG_LEADERBOARD);
        JSONObject leaderBoardGameData = null;
        if (leaderBoardWrapper.type == JSONObject.Type.STRING)
        {
            string data = PSUtil.DestringifyInnerJsons(leaderBoardWrapper.str);
            if (!string.IsNullOrEmpty(data))
            {
                leaderBoardGameData = new JSONObject(data);
            }
        }

        if (!PSUtil.IsJsonObjectNull(leaderBoardGameData))
        {
            RestoreLeaderBoardGameData(leaderBoardGameData);
        }
        gameDataFetched = true;
        isGameDataFetchInProgress = false;
        RequestSaveContent(this, false);
    }

    /// <summary>
    /// The flag is cleared first so every early return still allows another allocate request. The
    /// reply is applied only if NextLeaderBoard can still take allocation; otherwise the bucket is
    /// dropped. Firing PlayFTUE needs the board to be in its active period.
    /// </summary>
    private void HandleAllocateUser(JSONObject serverData)
    {
        isAllocateUserInProgress = false;
        if (PSUtil.IsJsonObjectNull(serverData) || !serverData.HasField("bucketId"))
        {
            return;
        }

        string allocatedBucket = serverData.GetField("bucketId").str;
        if (string.IsNullOrEmpty(allocatedBucket))
            return;
        if (NextLeaderBoard != null && NextLeaderBoard.CanAllocateUser())
        {
            leaderboardNextBucketId = allocatedBucket;
            NextLeaderBoard.IsUserAllocated = true;

            string bucket, variant;
            // The bucket id must have at least five '_' parts; the fifth is "variant:bucket", so
            // an id shaped p0_p1_p2_p3_v:b tracks variant v and bucket b.
            string bucketPostfix = allocatedBucket.Split('_')[4];
            bucket = bucketPostfix.Split(':')[1];
            variant = bucketPostfix.Split(':')[0]; 
            Track.TrackCounter(TAG_LEADERBOARD, string.Empty, "assign", NextLeaderBoard.GetLeaderBoardEventID().ToString(), variant, bucket, PSUtil.GetCurrentTimestamp().ToString()+"-"+ PSUtil.GetCurrentTimestamp().ToString(),string.Empty,string.Empty);

            if(NextLeaderBoard.IsLeaderBoardInActivePeriod())
                StateManager.FireLeaderBoardEvent(NextLeaderBoard, StateMachine.LeaderBoardStateMachineManager.Events.PlayFTUE);
        }
    }

    /// <summary>
    /// The refresh time is recorded before the data check, so an empty reply still delays the next
    /// fetch by LIST_REFRESH_TIME. Entries are merged into the real-player map. Afterwards a
    /// profile sync is raised so the new players' profiles can load.
    /// </summary>
    private void HandleFetchAndUpdate(JSONObject serverData)
    {
        isRealPlayersRequestInProgress = false;
        if (PSUtil.IsJsonObjectNull(serverData))
        {
            return;
        }
        LastPlayersListUpdate = PSUtil.GetCurrentTimestamp();
        string realPlayerData = serverData.GetField("data").str;
        if (string.IsNullOrEmpty(realPlayerData))
            return;
        string[] realPlayerStrings = realPlayerData.Split(new[] { DELIMITER_COMMA }, StringSplitOptions.RemoveEmptyEntries);
        for (int j = 0; j < realPlayerStrings.Length; j++)
        {
            string[] refIdStrings = realPlayerStrings[j].Split(new[] { DELIMITER_COLON }, StringSplitOptions.RemoveEmptyEntries);
            string refId = refIdStrings[0];

            if (string.IsNullOrEmpty(refId))
                continue;
            int score = System.Convert.ToInt32(refIdStrings[1]);
            AddOrUpdateList(REAL_PLAYERS, refId, score);
        }
        Track.TrackCounter("debug", TAG_LEADERBOARD, "assign", CurrentLeaderBoard.GetLeaderBoardEventID().ToString(), realPlayerStrings.Length.ToString(), "", "","","");
        PSEngineEvents.RaiseSyncToServer(ProfileManager.profileManager, true, "none");
        RequestSaveContent(this, false);
    }

    /// <summary>
    /// The time is recorded first, so the refresh gap counts even after an empty reply. Entries
    /// merge into AllFriends; a score that fails to parse becomes 0, and ids containing "%BOT%" are
    /// skipped. Each batch reply merges on its own.
    /// </summary>
    private void HandleFetchAllFriendsData(JSONObject serverData)
    {
        lastAllFriendsListUpdate = PSUtil.GetCurrentTimestamp();
        if (PSUtil.IsJsonObjectNull(serverData))
        {
            return;
        }
        string data = serverData.GetField("data").str;
        string[] scores = data.Split(new[] { DELIMITER_COMMA }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < scores.Length; i++)
        {
            string refId = string.Empty;
            string[] refIdString = scores[i].Split(new[] { DELIMITER_COLON }, StringSplitOptions.RemoveEmptyEntries);
            refId = refIdString[0];
            int.TryParse(refIdString[1], out int score);
            if (!refId.Contains("%BOT%"))
            {
                AddOrUpdateList(FRIENDS, refId, score);
            }
        }

        RequestSaveContent(this, false);
    }
    /// <summary>
    /// Needs a current board and a gap of LIST_REFRESH_TIME since the last reply, not the last
    /// send. Friends go in batches of 50: for 120 friends there are 120/50+1 = 3 passes of 50, 50
    /// and 20.
    /// </summary>
    private void FetchAllFriendsLeaderboardData()
    {
        long currentTimestamp = PSUtil.GetCurrentTimestamp();
        if (CurrentLeaderBoard == null || currentTimestamp - lastAllFriendsListUpdate < LIST_REFRESH_TIME) return;
        int requestCounter = 0;
        List<string> facebookFriendsList = FriendsDataManager.FriendsDataManagerInstance.GetFacebookFriendsList();
        if (facebookFriendsList == null) return;

        int totalFriends = facebookFriendsList.Count;
        if (totalFriends == 0) return;

        int totalBatches = (totalFriends / PAGINATED_REQUST_BATCH_SIZE) + 1;
        for (int i = 0; i < totalBatches; i++)
        {
            int loopBatchSize = PAGINATED_REQUST_BATCH_SIZE;
            // When the remaining count fits in one batch, the batch is cut to what is left. At an
            // exact multiple such as 100, the last pass asks for a zero-length range, and the
            // empty-string check returns before sending if that yields no ids.
            if ((requestCounter + PAGINATED_REQUST_BATCH_SIZE) >= totalFriends)
            {
                loopBatchSize = totalFriends - requestCounter;
            }
            string refidsSet = PSUtil.ConvertStringListToString(facebookFriendsList.GetRange(requestCounter, loopBatchSize), ",");
            if (string.IsNullOrEmpty(refidsSet))
                return;

            JSONObject obj = new JSONObject();
            obj.AddField(REFID_SET, refidsSet);
            obj.AddField(LEADERBOARD_EVENT_ID, CurrentLeaderBoard.GetLeaderBoardEventID().ToString());

            JSONObject sendData = new JSONObject();
            sendData.AddField("c", Constants.NetworkController.leaderboard.ToString());
            sendData.AddField("a", Constants.ActionController.fetchAllFriendsData.ToString());
            sendData.AddField("d", obj);

            ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, sendData, true);
            requestCounter += PAGINATED_REQUST_BATCH_SIZE;
        }
    }

    /// <summary>
    /// Gives callers the same payload that is saved as personal game data.
    /// </summary>
    public JSONObject GetLeaderBoardDataAsJson()
    {
        return SaveLeaderBoardGameData();
    }

    /// <summary>
    /// The booster is serialized with Newtonsoft and stored as an inner JSON string. The W2E fields
    /// are saved here but are not part of the sync payload.
    /// </summary>
    private JSONObject SaveLeaderBoardGameData()
    {
        JSONObject leaderboardData = new JSONObject();

        leaderboardData.AddField(LEADERBOARD_SCORE, leaderboardScore.ToString());
        leaderboardData.AddField(LEADERBOARD_CURRENT_BUCKET_ID, leaderboardCurrentBucketId);
        leaderboardData.AddField(LEADERBOARD_NEXT_BUCKET_ID, leaderboardNextBucketId);
        leaderboardData.AddField(LEADERBOARD_CURRENT_EVENT_ID, leaderboardCurrentEventId.ToString());
        leaderboardData.AddField(IS_FTUE_PLAYED, isFTUEPlayed.ToString());

        if (boosterInfo != null)
        {
            string boosterInfoString = JsonConvert.SerializeObject(boosterInfo);

            if (!string.IsNullOrEmpty(boosterInfoString))
            {
                JSONObject boosterInfoJson = new JSONObject(boosterInfoString);

                if (!PSUtil.IsJsonObjectNull(boosterInfoJson))
                {
                    //Stringify this json and send
                    leaderboardData.AddField("boosterInfo", PSUtil.StringifyInnerJson(boosterInfoJson));
                }
            }
        }

        leaderboardData.AddField(W2E_BOOSTER_PER_DAY_COUNT, w2eBoosterPerDayCount.ToString());
        leaderboardData.AddField(W2E_PER_DAY_AVAILABLE_TIMESTAMP, w2EPerDayCountAvailableTimeStamp.ToString());
        return leaderboardData;
    }
    /// <summary>
    /// Score and bucket fields are taken only when the incoming event id matches the local one or
    /// no event is set yet. With local event 7 and incoming 5, the local score stays. Booster, FTUE
    /// and W2E fields are applied whatever the event id.
    /// </summary>
    private void RestoreLeaderBoardGameData(JSONObject data)
    {
        int savedeventId = int.Parse(data.GetField(LEADERBOARD_CURRENT_EVENT_ID).str);
        if (leaderboardCurrentEventId == savedeventId || leaderboardCurrentEventId == 0)
        {
            leaderboardScore = int.Parse(data.GetField(LEADERBOARD_SCORE).str);
            leaderboardCurrentBucketId = data.GetField(LEADERBOARD_CURRENT_BUCKET_ID).str;
            leaderboardNextBucketId = data.GetField(LEADERBOARD_NEXT_BUCKET_ID).str;
            leaderboardCurrentEventId = int.Parse(data.GetField(LEADERBOARD_CURRENT_EVENT_ID).str);
        }
        if (data.HasField(BOOSTER_COUNT))
        {
            boosterCount = int.Parse(data.GetField(BOOSTER_COUNT).str);
        }
        if (data.HasField(IS_FTUE_PLAYED))
        {
            isFTUEPlayed = bool.Parse(data.GetField(IS_FTUE_PLAYED).str);
        }
        if (data.HasField("boosterInfo"))
        {
            string boosterInfoData = PSUtil.DestringifyInnerJsonString(data.GetField("boosterInfo").str);
            if (!string.IsNullOrEmpty(boosterInfoData))
            {
                boosterInfo = JsonConvert.DeserializeObject<Booster>(boosterInfoData);
            }
        }

        //Migration Flow , Convert Users with booster count
        if (boosterCount > 0)
        {
            boosterInfo = new Booster(Booster.BoosterType.PLUS_1_GEM, boosterCount);
            boosterCount = 0;
        }

        if (data.HasField(W2E_BOOSTER_PER_DAY_COUNT))
        {
            w2eBoosterPerDayCount = int.Parse(data.GetField(W2E_BOOSTER_PER_DAY_COUNT).str);
        }

        if (data.HasField(W2E_PER_DAY_AVAILABLE_TIMESTAMP))
        {
            long.TryParse(data.GetField(W2E_PER_DAY_AVAILABLE_TIMESTAMP).str, out w2EPerDayCountAvailableTimeStamp);
        }
    }

    /// <summary>
    /// Needs a current board and a SyncId. It sends score, bucket ids, event id, FTUE flag and
    /// booster, with the whole object stringified into LEADERBOARD_DATA.
    /// </summary>
    private void SyncLeaderBoardGameData()
    {
        if (CurrentLeaderBoard == null || UserWrapper.Instance == null ||
            string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
            return;

        JSONObject leaderboardGameData = new JSONObject();
        JSONObject finalData = new JSONObject();

        leaderboardGameData.AddField(LEADERBOARD_SCORE, leaderboardScore.ToString());
        leaderboardGameData.AddField(LEADERBOARD_CURRENT_BUCKET_ID, leaderboardCurrentBucketId);
        leaderboardGameData.AddField(LEADERBOARD_NEXT_BUCKET_ID, leaderboardNextBucketId);
        leaderboardGameData.AddField(LEADERBOARD_CURRENT_EVENT_ID, leaderboardCurrentEventId.ToString());
        leaderboardGameData.AddField(IS_FTUE_PLAYED, isFTUEPlayed.ToString());

        if (boosterInfo != null)
        {
            string boosterInfoString = JsonConvert.SerializeObject(boosterInfo);

            if (!string.IsNullOrEmpty(boosterInfoString))
            {
                JSONObject boosterInfoJson = new JSONObject(boosterInfoString);

                if (!PSUtil.IsJsonObjectNull(boosterInfoJson))
                {
                    //Stringify this json and send
                    leaderboardGameData.AddField("boosterInfo", PSUtil.StringifyInnerJson(boosterInfoJson));
                }
            }
        }

        finalData.AddField(LEADERBOARD_DATA, PSUtil.StringifyInnerJsons(leaderboardGameData));

        JSONObject obj = new JSONObject();
        obj.AddField("d", finalData);
        obj.AddField("c", Constants.NetworkController.leaderboard.ToString());
        obj.AddField("a", Constants.ActionController.syncLeaderboardData.ToString());

        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, obj, true);
    }

    /// <summary>
    /// Sends the local values, including the legacy boosterCount, and marks a fetch in flight; the
    /// reply goes to HandleFetchGameData. Unlike sync, it does not need a current board.
    /// </summary>
    private void FetchLeaderBoardGameData()
    {
        if (UserWrapper.Instance == null || string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
            return;
        isGameDataFetchInProgress = true;
        JSONObject leaderboardGameData = new JSONObject();
        JSONObject finalData = new JSONObject();

        leaderboardGameData.AddField(LEADERBOARD_SCORE, leaderboardScore.ToString());
        leaderboardGameData.AddField(LEADERBOARD_CURRENT_BUCKET_ID, leaderboardCurrentBucketId);
        leaderboardGameData.AddField(LEADERBOARD_NEXT_BUCKET_ID, leaderboardNextBucketId);
        leaderboardGameData.AddField(BOOSTER_COUNT, boosterCount.ToString());
        leaderboardGameData.AddField(LEADERBOARD_CURRENT_EVENT_ID, leaderboardCurrentEventId.ToString());
        leaderboardGameData.AddField(IS_FTUE_PLAYED, isFTUEPlayed.ToString());

        finalData.AddField(LEADERBOARD_DATA, PSUtil.StringifyInnerJsons(leaderboardGameData));

        JSONObject obj = new JSONObject();
        obj.AddField("d", finalData);
        obj.AddField("c", Constants.NetworkController.leaderboard.ToString());
        obj.AddField("a", Constants.ActionController.fetchleaderboardData.ToString());

        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, obj, true);
    }

    #endregion

    #region public_service_functions

    /// <summary>
    /// Clears score, booster games and bucket ids but keeps the event id; returns null.
    /// </summary>
    public override JSONObject ResetContent()
    {
        ResetLeaderboardGameData();
        return null;
    }

    /// <summary>
    /// Lets through only finished multiplayer games that are not SOLO_BOT.
    /// </summary>
    public void UpdateGameCompleteParameters(params object[] args)
    {
        if (args.Length == 0)
            return;
        if (!(args[0] is MultiPlayerGame))
            return;
        MultiPlayerGame mp = args[0] as MultiPlayerGame;
        if (mp == null || !mp.GameOver)
            return;
        if (mp.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
            return;
        UpdateGameCompleteParameters(mp);
    }

    /// <summary>
    /// Counts only accepted games while the board is unlocked and active. The old mechanic adds 3
    /// for a win, 2 for a draw and 1 for a loss; the new one adds the game's collected tickets.
    /// Other completion states add nothing. Saves and forces a sync afterwards.
    /// </summary>
    public void UpdateGameCompleteParameters(MultiPlayerGame mp)
    {
        if(!mp.IsAcceptedGame())
            return;
        bool isLeaderBoardActive = IsLeaderBoardUnlocked() && IsLeaderBoardActive();
        if (!isLeaderBoardActive)
            return;
        bool isBoosterConsumed = false;
        if (mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.WON)
        {
            if(!IsNewLeaderboardEnabled())
                LeaderboardScore += 3;
            else
                LeaderboardScore += mp.GetNewLbCollectedTickets();
            if (IsBoosterActive())
            {
                isBoosterConsumed = true;
            }
        }
        else if (mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.LOST)
        {
            if(!IsNewLeaderboardEnabled())
                LeaderboardScore += 1;
            else
                LeaderboardScore += mp.GetNewLbCollectedTickets();
            if (IsBoosterActive())
            {
                isBoosterConsumed = true;
            }
        }
        else if (mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.DRAW)
        {
            if(!IsNewLeaderboardEnabled())
                LeaderboardScore += 2;
            else
                LeaderboardScore += mp.GetNewLbCollectedTickets();
            if (IsBoosterActive())
            {
                isBoosterConsumed = true;
            }
        }

        // An active booster adds its GemsCount and uses up one game: a win under the old mechanic
        // with GemsCount 2 adds 3+2 = 5.
        if (isBoosterConsumed)
        {
            leaderboardScore += BoosterInfo.GemsCount;
            BoosterInfo.BoostedGames--;
            mp.BoosterUsed = true; //to set booster icon in war room before game start and in game
        }
        
        RequestSaveContent(this, false);
        PSEngineEvents.RaiseSyncToServer(this, true, Constants.ActionController.syncLeaderboardData.ToString());
    }
    /// <summary>
    /// Drops the current board and all player lists. The zeroed timestamps let the next fetch
    /// checks pass at once.
    /// </summary>
    private void ResetLeaderboardData()
    {
        CurrentLeaderBoard = null;
        LeaderBoardRealPlayers.Clear();
        LeaderBoardBots.Clear();
        AllFriends.Clear();
        lastPlayersListUpdate = 0L;
        lastBotsScoreUpdate = 0L;
        lastAllFriendsListUpdate = 0L;
        lastLeaderboardScreenOpened = 0L;
    }
    
    /// <summary>
    /// Keeps the booster object but sets its games to 0, so IsBoosterActive turns false.
    /// </summary>
    private void ResetLeaderboardGameData()
    {
        leaderboardScore = 0;
        if(boosterInfo != null)
        {
            boosterInfo.BoostedGames = 0;
        }
        leaderboardCurrentBucketId = string.Empty;
        leaderboardNextBucketId = string.Empty;
    }

    /// <summary>
    /// Passes the registration straight to MapComponentToContent with this manager as owner.
    /// </summary>
    public void RegisterComponent(List<string> fileNames, LoadContentActionType type,
        string controller, string action)
    {
        MapComponentToContent(this, fileNames, type, controller, action);
    }

    #endregion
    
    #region private_methods

    private void MultipleAllocateUser(LeaderBoard lb, string refidsSet)
    {
        JSONObject obj = new JSONObject();
        obj.AddField(REFID_SET, refidsSet);
        obj.AddField(LEADERBOARD_EVENT_ID, lb.GetLeaderBoardEventID().ToString());
        obj.AddField(LEADEARBOARD_EXPIRY_TS, lb.GetLeaderBoardEndTimeStamp().ToString());

        JSONObject sendData = new JSONObject();
        sendData.AddField("d", obj);
        sendData.AddField("c", Constants.NetworkController.leaderboard.ToString());
        sendData.AddField("a", Constants.ActionController.multipleAllocate.ToString());

        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, sendData, true);
    }

    private void AllocateUser(LeaderBoard lb)
    {
        // Only one allocate request may be outstanding at a time. The flag is set after the send
        // and cleared in HandleAllocateUser or on a failed response, so only a lost response
        // blocks any further allocation until the object is recreated.
        if (isAllocateUserInProgress)
            return;
        if (UserWrapper.Instance == null || Game.GameInstance == null)
            return;
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId) || lb == null)
            return;
        JSONObject obj = new JSONObject();
        // The allocate payload carries the player's average score, the board's event id and end
        // time, the tuning buckets, the average games per active day and the experiment value.
        obj.AddField(AVERAGE_GAME_SCORE, Game.GameInstance.AvgGameScore.ToString());
        obj.AddField(LEADERBOARD_EVENT_ID, lb.GetLeaderBoardEventID().ToString());
        obj.AddField(LEADEARBOARD_EXPIRY_TS, lb.GetLeaderBoardEndTimeStamp().ToString());
        obj.AddField(LEADERBOARD_TUNING_EXP, 1.ToString());
        obj.AddField(LEADERBOARD_AVG_GAMES_PLAYED_BUCKETS, RuntimeWrapper.LeaderboardTuning.avgGameBucketsString);
        obj.AddField(AVERAGE_GAMES_IN_LAST_SEVEN_DAYS, Game.GameInstance.GetAvgGamesPlayedPerActiveDayInSevenDays().ToString());
        obj.AddField(NEW_LB_MECHANIC_EXP_VAR, Experiments.NewLbMechanic.ToString());
        JSONObject sendData = new JSONObject();
        sendData.AddField("d", obj);
        sendData.AddField("c", Constants.NetworkController.leaderboard.ToString());
        sendData.AddField("a", Constants.ActionController.allocate.ToString());

        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, sendData, true);
        
        isAllocateUserInProgress = true;
    }

    /// <summary>
    /// Needs all three: a current board, the active state, and a time inside the board's active
    /// period.
    /// </summary>
    public bool IsLeaderBoardActive()
    {
        if (CurrentLeaderBoard != null && CurrentLeaderBoard.LeaderBoardStatus == StateMachine.LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardActiveState && CurrentLeaderBoard.IsLeaderBoardInActivePeriod())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Either threshold is enough: games played at or above
    /// RuntimeWrapper.LeaderboardUnlockGamesCount, or days since install at or above
    /// LeaderboardUnlockDays. With thresholds of 10 games and 3 days, a player with 4 games on day
    /// 5 is unlocked.
    /// </summary>
    public bool IsLeaderBoardUnlocked()
    {
        if(Game.GameInstance != null && (Game.GameInstance.TotalGamesPlayed >= RuntimeWrapper.LeaderboardUnlockGamesCount || Game.GameInstance.CalculateDaysSinceInstall() >= RuntimeWrapper.LeaderboardUnlockDays))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Joins the real-player refIds with commas and removes the trailing one, so {a, b} gives
    /// "a,b"; an empty map gives an empty string.
    /// </summary>
    private string GetLeaderboardPlayerRefids()
    {
        if (LeaderBoardRealPlayers.Count == 0)
            return string.Empty;
        StringBuilder refidsSet = new StringBuilder();
        foreach (KeyValuePair<string, int> realPlayer in LeaderBoardRealPlayers)
        {
            refidsSet.Append(realPlayer.Key);
            refidsSet.Append(",");
        }
        refidsSet.Remove(refidsSet.Length - 1, 1);
        return refidsSet.ToString();
    }

    /// <summary>
    /// Needs a current bucket and no request in flight, and makes bots first if none exist. It
    /// fetches while the board is active if the last refresh is more than LIST_REFRESH_TIME old.
    /// After the board ends, it fetches until one refresh is recorded after the end time.
    /// </summary>
    private void CheckAndFetchAndUpdateLeaderboardPlayers()
    {
        if (isRealPlayersRequestInProgress || CurrentLeaderBoard == null || string.IsNullOrEmpty(leaderboardCurrentBucketId))
            return;
        if (LeaderBoardBots.Count == 0)
            CreateBotListForLeaderBoard();
        long currentTimestamp = PSUtil.GetCurrentTimestamp();
        if ((IsLeaderBoardActive() && currentTimestamp - lastPlayersListUpdate > LIST_REFRESH_TIME) || (!IsLeaderBoardActive() && lastPlayersListUpdate <= CurrentLeaderBoard.GetLeaderBoardEndTimeStamp()))
        {
            // Integer math: with 30 total players and 40 percent bots, bots = 12 and the request
            // asks for 30-12-1 = 17 real players, the 1 being the player.
            int botsCount = ((CurrentLeaderBoard.GetLeaderBoardTotalPlayers() * CurrentLeaderBoard.GetLeaderBoardBotPercentage()) / 100);
            JSONObject obj = new JSONObject();
            obj.AddField(LEADERBOARD_REALPLAYER_COUNT, (CurrentLeaderBoard.GetLeaderBoardTotalPlayers() - botsCount - 1).ToString());
            obj.AddField(LEADERBOARD_ID, leaderboardCurrentBucketId);
            obj.AddField(REFIDS, GetLeaderboardPlayerRefids());
            if (leaderboardCurrentBucketId.Contains(VARIANT_1) || leaderboardCurrentBucketId.Contains(VARIANT_2))
            {
                obj.AddField(LEADERBOARD_TUNING_EXP, 1.ToString());
                obj.AddField(LEADERBOARD_AVG_GAMES_BUCKET_SIZE, RuntimeWrapper.LeaderboardTuning.avgGameBuckets.Length.ToString());
            }
            JSONObject sendData = new JSONObject();
            sendData.AddField("d", obj);
            sendData.AddField("c", Constants.NetworkController.leaderboard.ToString());
            sendData.AddField("a", Constants.ActionController.fetchAndUpdate.ToString());

            ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, sendData, true);
            isRealPlayersRequestInProgress = true;
        }
    }

    /// <summary>
    /// A downloaded config is parsed with fileRead false, so the next board is checked and state
    /// saved.
    /// </summary>
    void HandleDownloadData(string data)
    {
        ParseLeaderBoardConfig(data, false);
    }

    /// <summary>
    /// Stores the raw text before the version check, so slot 1 holds the last received config even
    /// when it is not newer. Boards are rebuilt only for a strictly higher dataVersion, and rows
    /// whose length differs from the schema are skipped. A download still re-checks the next board
    /// and saves when the version is unchanged. Errors are logged with the data.
    /// </summary>
    public void ParseLeaderBoardConfig(string data, bool fileRead)
    {
        try
        {
            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            leaderBoardConfigData = data;
            LeaderBoardConfig leaderBoardConfig = JsonConvert.DeserializeObject<LeaderBoardConfig>(data);
            if (leaderBoardConfig != null)
            {
                int newVersion = int.Parse(leaderBoardConfig.dataVersion);
                //If data has changed, map it again
                if (newVersion > leaderBoardVersion)
                {
                    leaderBoardVersion = newVersion;
                    string[] definedSchema = leaderBoardConfig.DefinedSchema.ToArray();
                    List<List<string>> configs = leaderBoardConfig.Configs;
                    if (definedSchema.Length != 0 && configs.Count > 0)
                    {
                        for (var index = 0; index < configs.Count; index++)
                        {
                            List<string> config = configs[index];
                            if (config.Count == definedSchema.Length)
                            {
                                LeaderBoard newLeaderBoard = new LeaderBoard(config.ToArray(), definedSchema);

                                int leaderBoardEventId = newLeaderBoard.GetLeaderBoardEventID();
                                if (LeaderBoardMap.ContainsKey(leaderBoardEventId))
                                {
                                    LeaderBoardMap[leaderBoardEventId] = newLeaderBoard;
                                }
                                else
                                {
                                    LeaderBoardMap.Add(leaderBoardEventId, newLeaderBoard);
                                }
                            }
                        }
                    }
                    
                }
                if (!fileRead)
                {
                    CheckAndSetNextLeaderBoard();
                    RequestSaveContent(this,false);
                }
                
            }
        }
        catch (Exception e)
        {
            LogException("LeadearboardDataManager", "ParseLeaderBoardConfig", "Error parsing dashboard data :" + data, e);
        }
    }

    #region leaderboard_score_update

    /// <summary>
    /// Runs only with a current board and an empty bot map. It picks bot profiles at random from
    /// BotStats, drawing again on a repeated refId. Start scores grow with the board's age: 2.5
    /// days in, daysSinceStart is 3 and each bot gets 3 times a random value from the 5..10 range.
    /// </summary>
    public void CreateBotListForLeaderBoard()
    {
        BotStats botStatsScriptableObject = WordOnAssetLoader.instance.BotStatsScriptableObject;
        if (CurrentLeaderBoard == null || LeaderBoardBots.Count > 0)
            return;
        int botsCount = ((CurrentLeaderBoard.GetLeaderBoardTotalPlayers() * CurrentLeaderBoard.GetLeaderBoardBotPercentage()) / 100);
        HashSet<string> refSet = new HashSet<string>();
        for (int i = 0; i < botsCount; i++)
        {
            int randomBot = PSUtil.GetRandomIntInRange(0, botStatsScriptableObject.stats.Count);
            ProfileData existingBot = ProfileManager.profileManager.GetProfile(botStatsScriptableObject.stats[randomBot].refId, false);
            while (refSet.Contains(existingBot.RefId))
            {
                randomBot = PSUtil.GetRandomIntInRange(0, botStatsScriptableObject.stats.Count);
                existingBot = ProfileManager.profileManager.GetProfile(botStatsScriptableObject.stats[randomBot].refId, false);
            }
            refSet.Add(existingBot.RefId);
        }
        int daysSinceStart = (int) ((PSUtil.GetCurrentTimestamp() - CurrentLeaderBoard.GetLeaderBoardStartTimeStamp()) / Constants.twentyFourHoursInSeconds) + 1;
        foreach (string refId in refSet)
        {
            int score = daysSinceStart * PSUtil.GetRandomIntInRange(5, 10);
            AddOrUpdateList(BOTS, refId, score);
        }
        LastBotsScoreUpdate = PSUtil.GetCurrentTimestamp();
    }

    /// <summary>
    /// Runs at most once an hour and only while the board is active. Rank 5 or better leaves bots
    /// alone; ranks 6 to 9 use multiplier 1, and 10 or worse use 2. Only bots below the player
    /// gain. At rank 12 with score 40, a bot at 30 gains 2 times a random value from 0..10, so it
    /// can pass the player.
    /// </summary>
    public void CheckAndUpdateLeaderboardBotScores()
    {
        if (LeaderBoardBots.Count == 0 || PSUtil.GetCurrentTimestamp() < (LastBotsScoreUpdate + Constants.SECONDS_IN_AN_HOUR) || !IsLeaderBoardActive())
            return;
        List<KeyValuePair<string, int>> leaderboardList = GetSortedLeaderboardList();
        KeyValuePair<string, int> playerEntry = new KeyValuePair<string, int>(UserWrapper.Instance.SyncId, leaderboardScore);
        int ourRank = leaderboardList.IndexOf(playerEntry) + 1;
        long timestampToKeep = PSUtil.GetCurrentTimestamp() - Constants.SECONDS_IN_AN_HOUR;
        Dictionary<string, int> botsDict = new Dictionary<string, int>();
        // Iterating a copy is needed because AddOrUpdateList writes into LeaderBoardBots, and
        // changing a dictionary during its own enumeration throws.
        botsDict = new Dictionary<string, int>(LeaderBoardBots);
        int multiplier = 0;
        if (ourRank <= 5)
        {
            multiplier = 0;
        }
        else if (ourRank < 10)
        {
            multiplier = 1;
        }
        else
        {
            multiplier = 2;
        }
        if (ourRank > 5)
        {
            foreach (KeyValuePair<string, int> botEntry in botsDict)
            {
                string refId = botEntry.Key;
                int score = botEntry.Value;
                if (score < leaderboardScore)
                {
                    score += multiplier * PSUtil.GetRandomIntInRange(0, (leaderboardScore - score));
                    AddOrUpdateList(BOTS, refId, score);
                    // Marks the bot's profile as synced an hour ago.
                    ProfileManager.profileManager.UpdateLastSyncForProfile(refId, timestampToKeep);
                }
            }
        }
        LastBotsScoreUpdate = PSUtil.GetCurrentTimestamp();
    }

    /// <summary>
    /// Returns the player's 1-based rank, or -1 if the SyncId is not in the list; pass a score to
    /// see the rank that score would give.
    /// </summary>
    public int GetPlayerPosInCurrentLeaderboard(int selfLeaderboardScoreOverride = -1)
    {
        List<KeyValuePair<string, int>> leaderboardSortedList = new List<KeyValuePair<string, int>>(GetSortedLeaderboardList(selfLeaderboardScoreOverride));
        for (int i = 0; i < leaderboardSortedList.Count; i++)
        {
            if (leaderboardSortedList[i].Key == UserWrapper.Instance.SyncId)
                return i + 1;
        }

        return -1;
    }

    /// <summary>
    /// Merges real players and bots, so a refId in both maps makes Add throw. Entries without
    /// profile data are dropped. The player is then inserted before the first entry whose score is
    /// at or below theirs, which assumes a highest-first order. For [50, 40, 30] and a player score
    /// of 40, the result is [50, self 40, 40, 30]. A negative override means the real score.
    /// </summary>
    public List<KeyValuePair<string, int>> GetSortedLeaderboardList(int selfLeaderboardScoreOverride = -1)
    {
        if (selfLeaderboardScoreOverride < 0)
            selfLeaderboardScoreOverride = leaderboardScore;

        Dictionary<string, int> combinedDict = new Dictionary<string, int>(LeaderBoardRealPlayers);
        foreach (KeyValuePair<string, int> bot in LeaderBoardBots)
        {
            combinedDict.Add(bot.Key, bot.Value);
        }
        List<KeyValuePair<string, int>> finalSortedList = Util.SortDictionaryByValue(combinedDict);
        finalSortedList = GetFinalListWithProfileData(finalSortedList);
        int indexToInsert = -1;
        
        for(int i = 0; i < finalSortedList.Count; i++)
        {
            if(selfLeaderboardScoreOverride >= finalSortedList[i].Value)
            {
                indexToInsert = i;
                break;
            }
        }

        if (indexToInsert == -1)
        {
            finalSortedList.Add(new KeyValuePair<string, int>(UserWrapper.Instance.SyncId, selfLeaderboardScoreOverride));
        }

        else
        {
            finalSortedList.Insert(indexToInsert, new KeyValuePair<string, int>(UserWrapper.Instance.SyncId, selfLeaderboardScoreOverride));
        }
        return finalSortedList;
    }

    /// <summary>
    /// The friends list is sorted, filtered to known profiles and cut to maxCount before the
    /// player's own score is set or added. The result can therefore hold maxCount+1 entries, or
    /// drop the player when returnSelf is false. It is sorted again at the end.
    /// </summary>
    public List<KeyValuePair<string, int>> GetSortedLeaderboardFriendsList(int maxCount, bool returnSelf = true)
    {

        Dictionary<string, int> allFriendsDict = new Dictionary<string, int>(AllFriends);
        List<KeyValuePair<string, int>> sortedList = Util.SortDictionaryByValue(allFriendsDict);
        sortedList = GetFinalListWithProfileData(sortedList);
        sortedList = (List<KeyValuePair<string, int>>)PSUtil.GetRange(sortedList, maxCount);
        allFriendsDict = sortedList.ToDictionary(t => t.Key, t => t.Value);
        if (allFriendsDict.ContainsKey(UserWrapper.Instance.SyncId))
        {
            allFriendsDict[UserWrapper.Instance.SyncId] = leaderboardScore;
        }
        else
        {
            allFriendsDict.Add(UserWrapper.Instance.SyncId, leaderboardScore); 
        }

        if (!returnSelf)
        {
            allFriendsDict.Remove(UserWrapper.Instance.SyncId);
        }

        sortedList = Util.SortDictionaryByValue(allFriendsDict);
        
        return sortedList;
    }

    /// <summary>
    /// Keeps the order and drops refIds that ProfileManager has no profile for.
    /// </summary>
    private List<KeyValuePair<string, int>> GetFinalListWithProfileData(List<KeyValuePair<string, int>> list)
    {
        List<KeyValuePair<string, int>> listWithProfileData = new List<KeyValuePair<string, int>>();
        var totalCountInList = list.Count;
        for (int i = 0; i < totalCountInList; i++)
        {
            if (ProfileManager.profileManager.CheckIfProfileExists(list[i].Key))
            {
                listWithProfileData.Add(list[i]);
            }
        }
        return listWithProfileData;
    }

    /// <summary>
    /// An unknown type leaves tempList as a new, unattached dictionary, so the write changes none
    /// of the maps.
    /// </summary>
    private void AddOrUpdateList(string type, string refId, int score)
    {
        Dictionary<string, int> tempList = new Dictionary<string, int>();

        switch (type)
        {
            case BOTS: tempList = LeaderBoardBots;
                break;
            case REAL_PLAYERS: tempList = LeaderBoardRealPlayers;
                break;
            case FRIENDS: tempList = AllFriends;
                break;
        }

        if (tempList.ContainsKey(refId))
        {
            tempList[refId] = score;
        }
        else
        {
            tempList.Add(refId, score);
        }
    }

    #endregion
    
    #endregion

    #region gems

    /// <summary>
    /// True only with a booster object that still has games left.
    /// </summary>
    public bool IsBoosterActive()
    {
        return boosterInfo != null && boosterInfo.BoostedGames > 0;
    }

    /// <summary>
    /// Replaces any existing booster. The games count comes from pricing map entry 1 under the new
    /// mechanic, else entry 0; then it syncs and saves.
    /// </summary>
    public void PurchaseBooster(Booster.BoosterType type = Booster.BoosterType.PLUS_1_GEM, bool isW2EBooster = false)
    {
        boosterInfo = new Booster(type, RuntimeWrapper.NewLeaderboardBoosterPricing.boosterPricingMap[IsNewLeaderboardEnabled() ? 1 : 0].boostedGames);
        PSEngineEvents.RaiseSyncToServer(this, true, Constants.ActionController.syncLeaderboardData.ToString());
        RequestSaveContent(this, false);
    }

    /// <summary>
    /// Expects BoosterInfo to be set. It adds GemsCount to the score and uses up one game, saving
    /// and syncing only when saveAndSync is true.
    /// </summary>
    public void GrantBoosterReward(bool saveAndSync = false)
    {
        LeaderboardScore += BoosterInfo.GemsCount;
        BoosterInfo.BoostedGames--;
        if (!saveAndSync)
        {
            return;
        }
        
        RequestSaveContent(this, false);
        PSEngineEvents.RaiseSyncToServer(this, true, Constants.ActionController.syncLeaderboardData.ToString());
    }
    #endregion

    #region leaderboard notifications related
    /// <summary>
    /// The reference time is the current board's end time, or now with no current board. It returns
    /// the start time of the board whose start is at or after that reference and nearest to it,
    /// skipping the current board. With an end of 1000 and starts of 900, 1200 and 1100, it returns
    /// 1100. Returns -1 when none qualifies.
    /// </summary>
    public long FetchStartTimeStampOfNextLeaderBoard()
    {
        if (LeaderBoardMap.Count > 0)
        {
            long lastEventTimestamp = CurrentLeaderBoard == null ? PSUtil.GetCurrentTimestamp() : CurrentLeaderBoard.GetLeaderBoardEndTimeStamp();
            long diffWithNextLeaderboard = long.MaxValue;
            int nextKey = -1;
            foreach (KeyValuePair<int, LeaderBoard> enumerator in LeaderBoardMap)
            {
                LeaderBoard leaderboard = enumerator.Value;
                if ((CurrentLeaderBoard != null && enumerator.Key == CurrentLeaderBoard.GetLeaderBoardEventID()))
                {
                    continue;
                }

                long leaderboardStartTime = leaderboard.GetLeaderBoardStartTimeStamp();
                if (leaderboardStartTime < lastEventTimestamp)
                    continue;
                if (leaderboardStartTime - lastEventTimestamp > diffWithNextLeaderboard)
                    continue;
                diffWithNextLeaderboard = leaderboardStartTime - lastEventTimestamp;
                nextKey = leaderboard.GetLeaderBoardEventID();
            }

            if (LeaderBoardMap.ContainsKey(nextKey))
            {
                return LeaderBoardMap[nextKey].GetLeaderBoardStartTimeStamp();
            } 
        }

        return -1;
    }

    /// <summary>
    /// The four leaderboard notification kinds, each scheduled at most once by
    /// GetNotificationsToSchedule.
    /// </summary>
    public enum LeaderboardNotifType
    {
        START,
        REMINDER,
        END_REMINDER,
        END,
    }

    /// <summary>
    /// Each kind takes its time from the first board, in enumeration order, whose matching time is
    /// still in the future. The reminder is start plus 24*60*60, and the end reminder is 43200
    /// before the active period ends. END is midnight of the day after the active end. The loop
    /// stops once all four are filled.
    /// </summary>
    public Dictionary<LeaderboardNotifType, DateTime> GetNotificationsToSchedule()
    {
        Dictionary<LeaderboardNotifType, DateTime> result = new Dictionary<LeaderboardNotifType, DateTime>();

        //Check if leaderboards are unlocked if not return empty result
        if (!IsLeaderBoardUnlocked() || LeaderBoardMap == null || LeaderBoardMap.Count == 0)
        {
            return result;
        }

        long currentTimestamp = PSUtil.GetCurrentTimestamp();

        bool pendingStart = false;
        bool pendingReminder = false;
        bool pendingEndReminder = false;
        bool pendingEnd = false;
        //Loop over all active leaderboards  to schedule notifications
        foreach (KeyValuePair<int, LeaderBoard> enumerator in _leaderBoardMap)
        {
            long leaderBoardStartTimeStamp = enumerator.Value.GetLeaderBoardStartTimeStamp();
            long leaderBoardReminderTimeStamp = leaderBoardStartTimeStamp + (24 * 60 * 60);
            long leaderboardEndReminderTimeStamp = enumerator.Value.GetLeaderboardActivePeriodEndTime() - (43200);
            long leaderboardEndTimeStamp =
                enumerator.Value.GetLeaderboardActivePeriodEndTime();
            //Check each leaderboard cycle to display maximum 4 notifications
            #region start leaderboard normal notif
            if (!result.ContainsKey(LeaderboardNotifType.START) &&
                leaderBoardStartTimeStamp > currentTimestamp)
            {
                pendingStart = true;
                DateTime date = PSUtil.ConvertTimestampToDateTime(leaderBoardStartTimeStamp);
                result.Add(LeaderboardNotifType.START, date);
            }
            #endregion

            #region reminder leaderboard  notif
            if (!result.ContainsKey(LeaderboardNotifType.REMINDER) &&
                leaderBoardReminderTimeStamp > currentTimestamp)
            {
                pendingReminder = true;

                DateTime date = PSUtil.ConvertTimestampToDateTime(leaderBoardReminderTimeStamp);
                result.Add(LeaderboardNotifType.REMINDER, date);
            }
            #endregion

            #region endReminder leaderboard  notif
            if (!result.ContainsKey(LeaderboardNotifType.END_REMINDER) &&
                leaderboardEndReminderTimeStamp > currentTimestamp)
            {
                pendingEndReminder = true;

                DateTime date = PSUtil.ConvertTimestampToDateTime(leaderboardEndReminderTimeStamp);
                result.Add(LeaderboardNotifType.END_REMINDER, date);
            }
            #endregion
            #region END leaderboard  notif
            if (!result.ContainsKey(LeaderboardNotifType.END) &&
                leaderboardEndTimeStamp >currentTimestamp)
            {
                pendingEnd = true;

                DateTime date = PSUtil.ConvertTimestampToDateTime(leaderboardEndTimeStamp).AddDays(1).Date;
                result.Add(LeaderboardNotifType.END, date);
            }
            #endregion
            if (pendingStart && pendingReminder && pendingEndReminder && pendingEnd)
            {
                break;
            }
        }
        return result;
    }
    #endregion
    
    /// <summary>
    /// Only the move from the active state to the reward state raises an in-game notice, and
    /// tapping it opens the leaderboard screen with source "notif".
    /// </summary>
    private void LeaderboardStateChanged(LeaderBoardStateMachineManager.LeaderBoardStates prevState, LeaderBoardStateMachineManager.LeaderBoardStates currentState)
    {
        if (prevState == LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardActiveState
            && currentState == LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardRewardState)
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.LeaderboardComplete,
                "Leaderboard completed! Check the final standings.",
                () =>
                {
                    UIController.instance.ShowLeaderboardScreen("notif");
                });
        }
    }

    /// <summary>
    /// Reads the map through the static Instance. It uses strict bounds, so a time equal to a
    /// board's start or end does not count.
    /// </summary>
    public bool IsLeaderboardDay(long notifTimeStamp)
    {
        bool isLeaderboardDay = false;
        foreach (var leaderBoardEvent in LeaderBoardDataManager.Instance.LeaderBoardMap)
        {
            if (notifTimeStamp > leaderBoardEvent.Value.GetLeaderBoardStartTimeStamp() && notifTimeStamp < leaderBoardEvent.Value.GetLeaderBoardEndTimeStamp())
            {
                isLeaderboardDay = true;
                break;
            }
        }

        return isLeaderboardDay;
    }

    #region W2E Specific
    /// <summary>
    /// Needs CurrentLeaderBoard. After the stored reset time, or when forced, it zeroes the daily
    /// count and moves the reset time to start plus (days elapsed + 1) days. The start's time of
    /// day is kept: a board starting on day D at 15:00, checked on D+2 at 10:00, resets at D+3
    /// 15:00.
    /// </summary>
    public void CheckAndUpdateW2EBoosterPerDayCountAvailableTimeStamp(bool force = false)
    {
        DateTime leaderboardStartDateTime = PSUtil.ConvertTimestampToDateTime(CurrentLeaderBoard.GetLeaderBoardStartTimeStamp());
        DateTime currentTimeStampDate = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());
        if (PSUtil.GetCurrentTimestamp() > w2EPerDayCountAvailableTimeStamp || force)
        {
            w2eBoosterPerDayCount = 0;
            //Calculate day count
            int diffInDays = (int)(currentTimeStampDate.Date - leaderboardStartDateTime.Date).TotalDays;

            //Get End of day time stamp increment to next day
            DateTime nextW2EPerDayAvailableTimestamp = leaderboardStartDateTime.AddDays(diffInDays+1);
            w2EPerDayCountAvailableTimeStamp = PSUtil.ConvertToTimestamp(nextW2EPerDayAvailableTimestamp);
        }
    }

    #endregion

    #region New Leaderboard Mechanic related

    /// <summary>
    /// With a current board and a bucket id, the new mechanic is on only when the id's fourth '_'
    /// part is "var2". With no board or an empty bucket id, it follows Experiments.NewLbMechanic
    /// being above 0.
    /// </summary>
    public bool IsNewLeaderboardEnabled()
    {
        string currentBucketId = CurrentLeaderBoard != null ? leaderboardCurrentBucketId : "";
        
        if (!string.IsNullOrEmpty(currentBucketId))
        {
            var variant = currentBucketId.Split('_')[3];
            if (variant.Equals(VARIANT_2)) return true;
        }
        else
        {
            return Experiments.NewLbMechanic > 0;
        }
        
        return false;
        
    }

    #endregion

    /// <summary>
    /// Calls the base class's HandleServerResponse directly with an empty string, so none of this
    /// class's reply parsing runs.
    /// </summary>
    public override void FetchProgress()
    {
        base.HandleServerResponse(string.Empty);
    }

    /// <summary>
    /// Callback registered with LocalNotificationsV2; it schedules the end and start notifications
    /// whose requirement checks pass.
    /// </summary>
    private void CheckAndScheduleLeaderboardNotifs()
    {
        var endNotif = new LeaderboardEndNotif();
        if (endNotif.CheckRequirements())
        {
            LocalNotificationsV2.Instance.ScheduleLocalNotif(endNotif, false);
        }
        
        var startNotif = new LeaderboardStartNotif();
        if (startNotif.CheckRequirements())
        {
            LocalNotificationsV2.Instance.ScheduleLocalNotif(startNotif, false);
        }
    }
}
