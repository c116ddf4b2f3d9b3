/*
 * Keeps the local player's profile and lifetime statistics for a word game in one lazily created
 * instance, and turns them into and back from a flat JSON object for local saves and server sync.
 * GetGameData writes every stat and also asks several other managers to add their own fields.
 * SetGameData reads the object back, and its localCopy and syncAhead flags decide how much of it
 * replaces local values. Handlers attached in Initialize update turn counts, wins, losses, streaks
 * and level as turns are played and games end, then raise a server sync and a local save.
 * HandleServerResponse applies server sync replies and decodes login-search replies; bot stats are
 * uploaded on each local save and downloaded when the server copy is ahead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using GameSDK.AsyncJob;

public class Game : BaseGameDataManager
{
    /// <summary>
    /// Number of games flagged IsFTUEGame after which "ftueGamesCompleted" is marked in
    /// OnMultiplayerGameCompleted; SetGameData also assigns it directly when server data has no
    /// count.
    /// </summary>
    public const int MAX_FTUE_MP_GAMES_ALLOWED = 3;
    /// <summary>
    /// PlayerPrefs key that OnDayChangedEvent writes consecutiveDaysPlayed to on each day change;
    /// it is separate from the CONSECUTIVE_DAYS_PLAYED JSON field below.
    /// </summary>
    const string CONSECUTIVE_DAYS_PLAYED_PLAYER_PREFS_KEY = "CONSECUTIVE_DAYS_PLAYED";
    #region Fields

    private bool isPayer = false;
    private string refId;
    private int _totalTurnCount = 0;
    private string _name = "";
    private string _firstName;
    private string _lastName;
    private string _email;
    private string _gender;
    private string fbId;
    private string _details;
    private int _playerLevel = 1;
    private int _totalPlayingGames = 0;
    private int _totalGamesCreated = 0;
    private int _total_wins = 0;
    private int _total_losses = 0;
    private int _avgGameScore = 0;
    private int avg_word_score = 0;
    private long totalWordsScore = 0;
    private long totalGameScore = 0;
    private int total_tiles_used = 0;
    private int highestScore = 0;

    private string country;
    private string advertiserId;

    private string pushId;
    private long _created = 0;
    private long _lastSync = 0;
    /// <summary>
    /// Stays -1 until OnPhotoUploaded stamps a time or SetGameData restores a saved value.
    /// </summary>
    private long lastProfilePicSyncTime = -1;
    private int _instantTotalLosses = 0;
    private int _instantTotalWins = 0;

    private string _userName;

    private int _bingoGames = 0;

    private int highestWinMargin = 0;

    private int _bestWordId = 0;
    private int _bestWordScore = 0;

    private int _longestWordId = 0;
    private int _longestWordScore = 0;

    private int _bestWinStreak = 0;
    /// <summary>
    /// Signed run: positive counts consecutive wins and negative counts consecutive losses, as
    /// maintained by UpdateGameStreak.
    /// </summary>
    private int _curWinStreak = 0;
    /// <summary>
    /// Signed run within the current player level; UpdateGameStreak compares it with the promotion
    /// and relegation thresholds and resets it to zero when the level moves.
    /// </summary>
    private int _curWinStreakAtLevel = 0;

    /// <summary>
    /// GetGameData refreshes this from MultiplayerGameDataManager each time it builds the save
    /// object.
    /// </summary>
    private int _nonPlayingOpenGames;
    private ProfilePicType _profilePicType;

    public enum LEVEL
    {
        LEVEL1 = 0,
        LEVEL2 = 1,
        LEVEL3 = 2,
        LEVEL4 = 3,
        LEVEL5 = 4
    }

    public enum WowMomentType
    {
        WOW_MOMENT_50_PLUS,
        WOW_MOMEMT_100_PLUS,
        WOW_MOMEMT_200_PLUS
    }

    /// <summary>
    /// Count per moment type, written by EncodeWowMoments as "Name:Count;" pairs; Initialize
    /// replaces it with an empty dictionary.
    /// </summary>
    public Dictionary<WowMomentType, int> WowMoments = new Dictionary<WowMomentType, int>();
    /// <summary>
    /// Word ids, saved colon-separated by EncodeUniqueWords; DecodeUniqueWords adds only ids that
    /// are not already present.
    /// </summary>
    public List<int> UniqueWordsFormed = new List<int>();

    /// <summary>
    /// Backing field for GameInstance.
    /// </summary>
    private static Game _instance;
    private ProfileManager profileManager;

    /// <summary>
    /// JSON keys shared by GetGameData, SetGameData and GetMiniProfile; renaming one means data
    /// saved locally or held on the server under the old key is no longer read back.
    /// </summary>
    public const string REFID = "refId";
    public const string SYNCID = "syncId";
    public const string PUSH_ID = "pushid";
    public const string FB_ID = "fbid";
    public const string NAME = "nm";
    public const string FIRST_NAME = "fnm";
    public const string USER_NAME = "un";
    public const string PROFILE_PIC_ID = "pp";
    public const string PROFILE_PIC_TYPE_SET = "ppts";
    public const string LAST_SYNC = "ls";
    public const string NON_PLAYING_GAMES = "nopg";
    public const string AVERAGE_WORD_SCORE = "aws";
    public const string AVERAGE_GAME_SCORE = "ags";
    public const string AVERAGE_GAMES_PLAYED_PER_WEEK = "agppd";
    public const string TOTAL_GAME_SCORE = "tgs";
    public const string TOTAL_WORD_SCORE = "tws";
    public const string HIGHEST_SCORE = "hs";
    public const string TOTAL_LOSSES = "tl";
    public const string TOTAL_WINS = "tw";
    public const string TOTAL_TURN_COUNT = "ttc";
    public const string COUNTRY = "co";
    public const string GENDER = "gender";
    public const string CREATED = "c"; 
    public const string DETAILS = "details";
    public const string PLAYER_LEVEL = "pl";
    public const string TOTAL_TILES_USED = "ttu";
    public const string LOCAL_PROFILE_PIC_PATH = "localProfilePicPath";
    public const string IS_PAYER = "isPayer";
    public const string SERVER_TIME = "st";
    public const string LAST_PROFILE_PIC_SYNC = "lpps";
    public const string PROFILE_PIC_NAME = "pname";
    public const string MPGAME_BUILD_VERSION = "bv";
    public const string MULTIPLAYERGAME_PUSH_NOTIF_VERSION = "mpgpnv";
    public const string GB_VARIATION_EXP_VARIANT = "gbvev";
    public const string IS_NEW_ECONOMY_ENABLED = "newEconomy";
    public const string ADVERTISER_ID = "adid";
    public const string INSTANT_TOTAL_WINS = "itw";
    public const string INSTANT_TOTAL_LOSSES = "itl";
    public const string BINGO_GAMES = "bgames";
    public const string HIGHEST_WIN_MARGIN = "hwm";
    public const string BEST_WORD = "bw";
    public const string BEST_WORD_SCORE = "bws";
    public const string LONGEST_WORD = "lwi";
    public const string LONGEST_WORD_SCORE = "lws";
    public const string BEST_WIN_STREAK = "bwstk";
    public const string CURRENT_WIN_STREAK = "cwstk";
    public const string CURRENT_WIN_STREAK_LEVEL = "cwstkl";
    public const string WOW_MOMENTS = "wms";
    public const string UNIQUE_WORDS_FORMED = "uwf";
    public const string TOTAL_GAMES_CREATED = "tgc";
    public const string TOTAL_PLAYING_GAMES = "tpg";
    public const string LAST_IAP_PURCHASE_TS = "liappts";
    public const string FB_CONNECT_REWARD_COLLECTED = "fbcrc";
    public const string CONSECUTIVE_DAYS_PLAYED = "cdp";
    public const string TOTAL_SWAPS_USED = "tsu";
    public const string TOTAL_SKIPS_USED = "tsku";
    public const string TOTAL_IAP_PURCHASE_COMPLETED = "tiappc";
    public const string TOTAL_MOTD_COMPLETED_GAMES = "tmcg";
    public const string INSTANT_BOT_GAMES_STARTED_TODAY_FROM_GAMEOVER_SCREEN_COUNT = "ibsgct";
    public const string LAST_INSTANT_BOT_GAMES_STARTED_FROM_GAMEOVER_SCREEN_COUNT_UPDATED = "libsgcu";
    public const string CCPA_OPT_OUT_DIALOG_SEEN = "coods";
    public const string TIME_OFFSET = "timeoffset";
    public const string LAST_RATED_BUILD_VERSION = "lrbv";
    public const string GAME_OVER_INSTANT_BOT_OPT_APPLIED = "goiboa";
    public const string DISTINCT_REAL_PLAYERS_WITH_ONE_MOVE_MAP = "drpwomm";
    public const string FTUE_MP_GAMES_COUNT = "fmgc";
    public const string LAST_PROFILE_POPUP_SHOWN_TS = "lppsts";
    public const string PROFILE_POPUP_VIEW_COUNT = "ppvc";
    public const string PROFILE_PIC_CHOSEN_FROM_PROFILE_POPUP = "ppcfpp";
    public const string LATEST_BUILD_VERSION = "lbv";
    public const string PROFILE_PIC_FRAME_NAME = "ppfn";
    public const string DBH_TOTAL_GAMES_COMPLETED = "dtgc";
    #endregion

    #region Properties
    public string RefId
    {
        get
        {
            return refId;
        }
        set
        {
            refId = value;
        }
    }

    public int TotalTurnCount
    {
        get { return _totalTurnCount; }
        set
        {
            // Records whether the count is leaving exactly 10, 30 or 60 upward, so the best-match
            // refresh below runs on the increment after each of those values: 10 to 11 triggers
            // it, 9 to 10 does not.
            bool playTurnUnlockedOldTutorials = false;

            if (_totalTurnCount == 10 || _totalTurnCount == 30 || _totalTurnCount == 60)
            {
                if (value > _totalTurnCount)
                    playTurnUnlockedOldTutorials = true;
            }

            int prevTurnCount = _totalTurnCount;
            _totalTurnCount = value;

            // OnTurnPlayed is raised only for existing users once all entities are read and
            // synced, and only for an increase, so a larger count restored before loading finishes
            // raises nothing.
            if (UserWrapper.Instance.IsExistingUser() && PSGameManager.gameManager.AllEntitiesRead && PSJobManager.AllEntitiesSynced && value > prevTurnCount)
                GameEvents.RaiseOnTurnPlayed();

            if (playTurnUnlockedOldTutorials && _totalTurnCount > 0)
                RandomPlayersDataManager.instance.GetLocalBestMatchList(true);
        }
    }

    public bool IsPayer
    {
        get { return isPayer; }
        set { isPayer = value; }
    }


    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    public string FirstName
    {
        get { return _firstName; }
        set { _firstName = value; }
    }

    public string LastName
    {
        get { return _lastName; }
        set { _lastName = value; }
    }

    public string Email
    {
        get { return _email; }
        set { _email = value; }
    }

    public string Gender
    {
        get { return _gender; }
        set { _gender = value; }
    }

    public string FbId
    {
        get { return fbId; }
        set { fbId = value; }
    }

    public string UserDetails
    {
        get { return _details; }
        set { _details = value; }
    }

    public int PlayerLevel
    {
        get { return _playerLevel; }
        set { _playerLevel = value; }
    }

    public int TotalPlayingGames
    {
        get { return _totalPlayingGames; }
        set { _totalPlayingGames = value; }
    }

    public int TotalCreatedGames
    {
        get { return _totalGamesCreated; }
        set { _totalGamesCreated = value; }
    }

    public int TotalWins
    {
        get { return _total_wins; }
        set { _total_wins = value; }
    }

    public int TotalLosses
    {
        get { return _total_losses; }
        set { _total_losses = value; }
    }

    /// <summary>
    /// Sum of wins, losses and Dbh completions; instant bot results are already inside TotalWins
    /// and TotalLosses because UpdateGameCompleteParameters increments both the total and the
    /// instant counter.
    /// </summary>
    public int TotalGamesPlayed
    {
        get => TotalLosses + TotalWins + DbhTotalGamesCompleted;
    }

    public int AvgGameScore
    {
        get { return _avgGameScore; }
        set { _avgGameScore = value; }
    }

    public int AvgWordScore
    {
        get { return avg_word_score; }
        set { avg_word_score = value; }
    }

    public long TotalWordsScore
    {
        get { return totalWordsScore; }
        set { totalWordsScore = value; }
    }

    public long TotalGameScore
    {
        get { return totalGameScore; }
        set { totalGameScore = value; }
    }

    public int TotalTilesUsed
    {
        get { return total_tiles_used; }
        set { total_tiles_used = value; }
    }

    public int HighestScore
    {
        get { return highestScore; }
        set { highestScore = value; }
    }

    public string Country
    {
        // An empty stored country is filled in from the device lookup on first read.
        get
        {
            if (string.IsNullOrEmpty(country))
            {
                country = PSUtil.GetCountry();
            }
            return country;

        }
        set
        {
            // An empty incoming value, for example a missing country in server data, is replaced
            // by the device lookup instead of being stored.
            if (string.IsNullOrEmpty(value))
            {
                country = PSUtil.GetCountry();
            }else
            {
                country = value;
            }
        }
    }

    public string AdvertiserId
    {
        get { return advertiserId; }
        set { advertiserId = value; }
    }

    public string PushId
    {
        get
        {
            return pushId;
        }
        set
        {
            pushId = value;
        }
    }

    public long Created
    {
        get
        {
            return _created;
        }
        set
        {
            _created = value;
        }
    }

    public long LastSync
    {
        get
        {
            return _lastSync;
        }
        set
        {
            _lastSync = value;
        }
    }

    public int InstantTotalLosses
    {
        get { return _instantTotalLosses; }
        set { _instantTotalLosses = value; }
    }

    public int InstantTotalWins
    {
        get { return _instantTotalWins; }
        set { _instantTotalWins = value; }
    }

    public string UserName
    {
        get { return _userName; }
        set { _userName = value; }
    }

    public int BingoGames
    {
        get { return _bingoGames; }
        set { _bingoGames = value; }
    }

    public int HighestWinMargin
    {
        get { return highestWinMargin; }
        set { highestWinMargin = value; }
    }

    public int BestWordId
    {
        get { return _bestWordId; }
        set { _bestWordId = value; }
    }

    public int BestWordScore
    {
        get { return _bestWordScore; }
        set { _bestWordScore = value; }
    }

    public int LongestWordId
    {
        get { return _longestWordId; }
        set { _longestWordId = value; }
    }

    public int LongestWordScore
    {
        get { return _longestWordScore; }
        set { _longestWordScore = value; }
    }

    public int BestWinStreak
    {
        get { return _bestWinStreak; }
        set { _bestWinStreak = value; }
    }

    public int CurWinStreak
    {
        get { return _curWinStreak; }
        set { _curWinStreak = value; }
    }

    public int CurWinStreakAtLevel
    {
        get { return _curWinStreakAtLevel; }
        set { _curWinStreakAtLevel = value; }
    }

    public int NonPlayingOpenGames
    {
        get { return _nonPlayingOpenGames; }
        set { _nonPlayingOpenGames = value; }
    }

    public ProfilePicType ProfilePicTypeSet
    {
        get { return _profilePicType; }
        set { _profilePicType = value; }
    }

    public long LastProfilePicSyncTime
    {
        get { return lastProfilePicSyncTime; }
        set { lastProfilePicSyncTime = value; }
    }

    public string LocalProfilePicPath
    {
        get { return localProfilePicPath; }
        set { localProfilePicPath = value; }
    }

    public bool UploadPhoto
    {
        get { return uploadPhoto; }
        set { uploadPhoto = value; }
    }

    public long LastIapPurchaseTs
    {
        get { return lastIapPurchaseTs; }
        set { lastIapPurchaseTs = value; }
    }

    public bool FacebookConnectRewardCollected
    {
        get { return facebookConnectRewardCollected; }
        set { facebookConnectRewardCollected = value; }
    }

    /// <summary>
    /// Stamped by UploadBotStats each time an upload is issued; GetGameData does not write it.
    /// </summary>
    public long BotStatsLastSync
    {
        get { return botStatsLastSync; }
        set
        {
            botStatsLastSync = value;
        }
    }

    public int ConsecutiveDaysPlayed
    {
        get { return consecutiveDaysPlayed;  }
        set { consecutiveDaysPlayed = value; }
    }

    public int TotalSwapsUsed
    {
        get => totalSwapsUsed; 
        set => totalSwapsUsed = value;
    }

    public int TotalSkipsUsed
    {
        get { return totalSkipsUsed; }
        set
        {
            // Runs only when the count changes to exactly 5, for example the fifth
            // SetTotalSkipsUsed call; SetGameData writes totalSkipsUsed directly and so never
            // reaches this branch.
            if(value != totalSkipsUsed && value == 5)
            {
                D0TileRackData.InitialRacksIndex = RuntimeWrapper.EasyRackCount;
            }
            totalSkipsUsed = value;
        }
    }

    public int MotdCompletedGames
    {
        get { return motdCompletedGames; }
        set { motdCompletedGames = value; }
    }

    public int BotInstantCompletedGames
    {
        // Derived from the two instant counters rather than stored.
        get { return _instantTotalLosses + _instantTotalWins; }
    }

    public int TotalIapPurchaseCompleted
    {
        get { return totalIapPurchaseCompleted; }
        set { totalIapPurchaseCompleted = value; }
    }

    public int InstantBotGamesStartedFromGameOverScreenToday
    {
        get => instantBotGamesStartedFromGameOverScreenToday;
        set => instantBotGamesStartedFromGameOverScreenToday = value;
    }

    public long LastInstantBotStartedGamesFromGameOverScreenCountUpdated
    {
        get => lastInstantBotStartedGamesFromGameOverScreenCountUpdated;
        set => lastInstantBotStartedGamesFromGameOverScreenCountUpdated = value;
    }

    public bool CcpaOptOutDialogSeen
    {
        get => ccpaOptOutDialogSeen;
        set => ccpaOptOutDialogSeen = value;
    }

    public int LastRatedBuildVersion
    {
        get => _lastRatedBuildVersion;
        set => _lastRatedBuildVersion = value;
    }

    public int LatestBuildVersion
    {
        get => _latestBuildVersion;
        set => _latestBuildVersion = value;
    }

    public bool IsGameOverInstantBotOptApplied
    {
        get => isGameOverInstantBotOptApplied;
        set => isGameOverInstantBotOptApplied = value;
    }

    public string ProfilePicName
    {
        get => profilePicName;
        set => profilePicName = value;
    }

    //This is added in order to get updates based on on build version 
    public int MulitPlayerGameBuildVersion
    {
        get { return _mulitPlayerGameBuildVersion; }
        set { _mulitPlayerGameBuildVersion = value; }
    }

    public int MpGamePushNotifVersion
    {
        get { return _mpGamePushNotifVersion; }
        set { _mpGamePushNotifVersion = value; }
    }

    public int FTUEMpGamesCount
    {
        get { return _ftueMpGamesCount; }
        set { _ftueMpGamesCount = value; }
    }

    public long LastProfilePopupShownTs
    {
        get { return _lastProfilePopupShownTs; }
        set { _lastProfilePopupShownTs = value; }
    }

    public int ProfilePopupViewCount
    {
        get { return _profilePopupViewCount; }
        set { _profilePopupViewCount = value; }
    }

    public string ProfilePicChosenFromProfilePopup
    {
        get { return _profilePicChosenFromProfilePopup; }
        set { _profilePicChosenFromProfilePopup = value; }
    }

    public string ProfilePicFrameName
    {
        get => _profilePicFrameName;
        set => _profilePicFrameName = value;
    }

    public int DbhTotalGamesCompleted
    {
        get => _dbhTotalGamesCompleted; 
        set => _dbhTotalGamesCompleted = value;
    }

    public bool IsNewEconomyEnabled 
    { 
        get => _isNewEconomyEnabled;
        set => _isNewEconomyEnabled = value;
    }

    /// <summary>
    /// Builds "&lt;SyncId&gt;.jpg"; with an empty SyncId it logs the problem and still returns
    /// ".jpg".
    /// </summary>
    public string GetProfilePicName()
    {
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
        {
            PSGameUtil.LoggerUtil("GetCurrentProfilePicName", "SyncId is empty");
        }
        return UserWrapper.Instance.SyncId + ".jpg";
    }

    /// <summary>
    /// First access creates the instance with syncDuration 0; event handlers are attached only once
    /// Initialize is called on it.
    /// </summary>
    public static Game GameInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Game();
            }
            return _instance;
        }
    }

    public enum ProfilePicType
    {
        NONE = 0,
        FACEBOOK = 1,
        CUSTOM = 2,
        APP = 3
    }

    /// <summary>
    /// Ids seen today; OnDayChangedEvent replaces it with an empty set, and it is saved only in the
    /// local copy, joined with "[*]".
    /// </summary>
    public HashSet<string> DailyRealPlayersList = new HashSet<string>();
    #endregion

    private int _mulitPlayerGameBuildVersion;
    private int _mpGamePushNotifVersion;
    private bool uploadPhoto;
    private long botStatsLastSync;
    private int consecutiveDaysPlayed;
    private int totalSwapsUsed;
    private int totalSkipsUsed = 0;
    private int motdCompletedGames;
    private int botInstantGamesCompleted;
    private int totalIapPurchaseCompleted;
    private int instantBotGamesStartedFromGameOverScreenToday;
    private long lastInstantBotStartedGamesFromGameOverScreenCountUpdated;
    private bool ccpaOptOutDialogSeen;
    private int _lastRatedBuildVersion = 0;
    private int _latestBuildVersion = 0;
    private bool isGameOverInstantBotOptApplied = false;
    private string profilePicName;
    private int _ftueMpGamesCount;
    private long _lastProfilePopupShownTs = 0;
    private int _profilePopupViewCount = 0;
    private string _profilePicChosenFromProfilePopup = string.Empty;
    private string _profilePicFrameName;
    private int _dbhTotalGamesCompleted;
    private bool _isNewEconomyEnabled = false;
    private string localProfilePicPath = "";
    private long lastIapPurchaseTs = 0;
    public bool uploadPhotoInProgress = false;
    private bool facebookConnectRewardCollected = false;

    #region Constructor
    public Game(long syncDuration = 0) : base(syncDuration)
    {
    }
    /// <summary>
    /// Detaches the same handlers that Initialize attaches, so the two lists must be kept in step
    /// when adding a subscription.
    /// </summary>
    ~Game()
    {
        PSEngineEvents.OnSyncToServer -= RequestServerSync;
        PSEngineEvents.UnregisterFromDayChange(OnDayChangedEvent);
        GameEvents.onMultiPlayerGameCompleted -= OnMultiplayerGameCompleted;
        DbhSpGame.OnTurnPlayedInDbhSpGame -= OnTurnPlayedInDbhSpGame;
        DbhSpGame.OnDbhSpGameCompleted -= OnDbhSpGameCompleted;
        PSEngineEvents.onAllEntititesRead -= OnAllEntitiesRead;
        GameEvents.OnProfileDataChanged -= OnProfileDataChanged;
        PSEngineEvents.onLoginFlowComplete -= OnLoginflowComplete;
    }

    /// <summary>
    /// Attaches the sync, day-change, game-completion and Dbh handlers and clears WowMoments and
    /// UniqueWordsFormed before base.Initialize runs. OnAllEntitiesRead is attached only if the
    /// user is already existing at this point, while the login-complete and profile-change handlers
    /// are attached in every case.
    /// </summary>
    public override void Initialize()
    {
        PSEngineEvents.OnSyncToServer += RequestServerSync;
        PSEngineEvents.RegisterForDayChange(OnDayChangedEvent);
        GameEvents.onMultiPlayerGameCompleted += OnMultiplayerGameCompleted;
        WowMoments = new Dictionary<WowMomentType, int>();
        UniqueWordsFormed = new List<int>();
        profileManager = ProfileManager.profileManager;
        DbhSpGame.OnTurnPlayedInDbhSpGame += OnTurnPlayedInDbhSpGame;
        DbhSpGame.OnDbhSpGameCompleted += OnDbhSpGameCompleted;
        if (UserWrapper.Instance.IsExistingUser())
        {
            PSEngineEvents.onAllEntititesRead += OnAllEntitiesRead;
        }
        PSEngineEvents.onLoginFlowComplete += OnLoginflowComplete;
        GameEvents.OnProfileDataChanged += OnProfileDataChanged;

        base.Initialize();
    }

    /// <summary>
    /// Acts only on sync requests naming this manager and not marked forced;
    /// UpdateIapGameDataParams raises a forced sync, so this method returns without action for it.
    /// </summary>
    private void RequestServerSync(PSGameManager.IGameDataManager manager, bool forceSync = false, string actionController = "none")
    {
        if (manager == this && !forceSync)
            PSGameUtil.RequestedSyncToServer(this, actionController);

    }
    #endregion

    #region Save/Restore data
    /// <summary>
    /// The index is ignored; a local restore always uses localCopy true and syncAhead false, which
    /// restores the full stat block plus local-only fields.
    /// </summary>
    public override void RestoreContent(JSONObject obj, int index)
    {
        SetGameData(obj, true);
    }

    public override JSONObject ResetContent()
    {
        //method not required
        return new JSONObject();
    }

    //Sync game data to server, and receive a copy that may have been synced with another session in the mean time
    public override void SyncToServer(string actionController = "none", bool forceSync = false)
    {
        // While login is in progress no payload is built or sent.
        if (UserWrapper.Instance.LoginInProgress)
            return;

        // Built without localCopy, so local-only fields such as the profile pic path, notification
        // ids, the CCPA flag and the daily player list are left out of this payload.
        JSONObject gameData = GetGameData();
        JSONObject prepareData = new JSONObject();
        JSONObject jsonData = new JSONObject();
        // The game object is stringified into d.gameData and sent with controller "game" and
        // action "save".
        jsonData.AddField("gameData", PSUtil.StringifyInnerJsons(gameData));
        prepareData.AddField("d", jsonData);
        prepareData.AddField("c", Constants.NetworkController.game.ToString());
        prepareData.AddField("a", Constants.ActionController.save.ToString());
        ConnectionWrapper Conn = ConnectionWrapper.Conn;
        Conn.SendRequest(Constants.GAME_SERVER, prepareData, true);
    }

    public override JSONObject SaveContent(int index)
    {
        // The local copy includes every field, unlike the server payload.
        JSONObject toSave = GetGameData(true);

        // Uploads bot stats only when the profile manager has flagged them updated since the last
        // upload.
        UploadBotStats();
        return toSave;
    }

    public delegate void OnGameSyncComplete(params object[] args);
    /// <summary>
    /// Method called on OnGameSyncComplete.
    /// </summary>
    /// <param name="args"></param>
    public static void RaiseOnGameSyncComplete(params object[] args)
    {
        // Raised with no arguments after each server sync reply has been applied.
        if(onGameSyncComplete != null)
        {
            onGameSyncComplete(args);
        }
    }

    public static OnGameSyncComplete onGameSyncComplete;

    public const string SERVER_SYNC_ID = "serverSyncId";

    public override void HandleServerResponse(string data)
    {
        JSONObject respObject = new JSONObject(data);
        JSONObject statusField = respObject.GetField("s");
        // A failing status logs the raw response and returns before the action is read.
        if (!statusField.b)
        {
            PSGameUtil.LoggerError("Game", "HandleServerResponse",
                "Error in HandleServer Response : " + data);
            return;
        }
        try
        {
            Constants.ActionController actionController;
            string actionControllerString = respObject.GetField("a").str;
            // An unrecognized action string leaves actionController at its default value, and the
            // result of the parse is not checked.
            Enum.TryParse(actionControllerString, out actionController);
            JSONObject dataObject = new JSONObject();
            switch (actionController)
            {
                case Constants.ActionController.sync:
                    // The base handler processes the sync reply before the game payload is
                    // extracted from d.game.
                    base.HandleServerResponse(data);
                    JSONObject respData = respObject.GetField("d");
                    string preDeString = respData.GetField(Constants.NetworkController.game.ToString()).str;
                    // DestringifyInnerJsonString is applied twice to the payload before it is
                    // parsed into a JSONObject.
                    preDeString = PSUtil.DestringifyInnerJsonString(preDeString);
                    preDeString = PSUtil.DestringifyInnerJsonString(preDeString);
                    dataObject = new JSONObject(preDeString);

                    // Convert.ToBoolean treats a null string as false and throws on text other
                    // than "true" or "false" in any case; that exception is caught below and skips
                    // the rest of this branch.
                    var syncAhead =
                        Convert.ToBoolean(respData.GetField("syncAhead").str);

                    // With syncAhead false only identity fields, the build versions and a missing
                    // Created are taken from the server; with true the full stat block and the
                    // other managers' data replace local values.
                    SetGameData(dataObject, false, syncAhead);

                    RaiseOnGameSyncComplete();
                    // Bot stats are fetched only when the server copy is ahead of this device.
                    if (syncAhead)
                    {
                        DownloadBotStats();
                    }

                    // After the server data is applied, the login time is stamped and a local save
                    // is requested so the merged state persists.
                    EngagementMetrics.Instance.UpdateLastLoginTimeStamp(PSUtil.GetCurrentTimestamp());
                    PSGameUtil.RequestSaveContent(this);
                    break;

                case Constants.ActionController.searchForLoginData:
                    JSONObject respSearch = respObject.GetField("d");

                    var multipleLoginPopupServerData = default(MultipleLoginPopupServerData);

                    var userDataFromServer = respSearch.GetField("userData").str;
                    var isEmpty = bool.Parse(respSearch.GetField("isEmpty").str);

                    if (!isEmpty) {
                        // The userData field is colon-separated: 0 id, 1 name, 2 fbid, 4 cash, 5
                        // average game score, 6 pic type, 7 pic name; index 3 is not read. For
                        // "a:b:c:x:150:42:CUSTOM:p", Cash is 150, AverageGameScore 42 and the type
                        // CUSTOM; fewer than eight parts throw, and the catch below then skips the
                        // event.
                        var splitArray = userDataFromServer.Split(':');
                        multipleLoginPopupServerData.Id = splitArray[0];
                        multipleLoginPopupServerData.Name = splitArray[1];
                        multipleLoginPopupServerData.Fbid = splitArray[2];

                        if (string.IsNullOrEmpty(splitArray[4]))
                            multipleLoginPopupServerData.Cash = 0;
                        else
                            multipleLoginPopupServerData.Cash = int.Parse(splitArray[4]);

                        if (string.IsNullOrEmpty(splitArray[5]))
                            multipleLoginPopupServerData.AverageGameScore = 0;
                        else
                            multipleLoginPopupServerData.AverageGameScore = int.Parse(splitArray[5]);

                        ProfilePicType profilePic;
                        if (string.IsNullOrEmpty(splitArray[6]))
                            multipleLoginPopupServerData.profilePicType = ProfilePicType.NONE;
                        else {
                            // Accepts either the enum name or its number, so "CUSTOM" and "2" both
                            // give CUSTOM; an unparseable value gives NONE.
                            Enum.TryParse(splitArray[6], out profilePic);
                            multipleLoginPopupServerData.profilePicType = profilePic;
                        }

                        if (string.IsNullOrEmpty(splitArray[7]))
                            multipleLoginPopupServerData.profilePicName = "";
                        else
                            multipleLoginPopupServerData.profilePicName = splitArray[7];
                    }
                    // Raised for an empty result as well, carrying the default struct and isEmpty
                    // true.
                    GameEvents.RaiseMultipleLoginPopupServerData(multipleLoginPopupServerData, isEmpty);
                    break;
            }
        }
        catch (Exception ex)
        {
            // Any decoding failure in either branch is logged, and neither the sync-complete nor
            // the login-search event is raised.
            PSGameUtil.LogException("Game", "HandleServerResponse", "Error decoding response data", ex);
        }
    }

    /// <summary>
    /// Sends the given refId under serverSyncId with action searchForLoginData, the same action
    /// decoded by the second case of HandleServerResponse.
    /// </summary>
    public static void SearchForLoginData(string refId)
    {
        JSONObject data = new JSONObject();
        data.AddField(SERVER_SYNC_ID, refId);
        JSONObject prepareData = new JSONObject();
        prepareData.AddField("d", data);
        prepareData.AddField("c", Constants.NetworkController.game.ToString());
        prepareData.AddField("a", Constants.ActionController.searchForLoginData.ToString());
        ConnectionWrapper Conn = ConnectionWrapper.Conn;
        Conn.SendRequest(Constants.GAME_SERVER, prepareData, true);
    }

    public void PostLoad()
    {
    }

    public void PreSave()
    {
    }

    public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller)
    {
        // Maps the given file names to this manager through PSGameUtil for the given load action
        // type and controller.
        PSGameUtil.MapComponentToContent(this, fileNames, type, controller);
    }

    /// <summary>
    /// Builds the full state as string-valued fields; localCopy adds device-only data. An exception
    /// is logged and the object is returned holding only the fields added before the failure.
    /// </summary>
    public JSONObject GetGameData(bool localCopy = false)
    {
        JSONObject gameData = new JSONObject();
        try
        {
            // Both refId and syncId are written from the user's SyncId; the RefId property is not
            // used here.
            gameData.AddField(REFID, UserWrapper.Instance.SyncId);
            gameData.AddField(SYNCID, UserWrapper.Instance.SyncId);
            gameData.AddField(CLIENT, PSUtil.GetTrackingClient().ToString() ?? "");
            gameData.AddField(NAME, Name);
            // Derived again from Name on each save and lower-cased, not read from the _firstName
            // field.
            gameData.AddField(FIRST_NAME, Util.GetFirstName(Name).ToLower());
            gameData.AddField(TOTAL_TURN_COUNT, TotalTurnCount.ToString());
            gameData.AddField(PUSH_ID, PushId);
            gameData.AddField(LAST_SYNC, LastSync.ToString());
            gameData.AddField(LAST_PROFILE_PIC_SYNC, LastProfilePicSyncTime.ToString());
            gameData.AddField(CREATED, Created.ToString());
            // When the multiplayer manager is absent the non-playing count field is left out of
            // the object.
            if (MultiplayerGameDataManager.instance != null)
            {
                NonPlayingOpenGames = MultiplayerGameDataManager.instance.GetOpenGamesNotPlayed();
                gameData.AddField(NON_PLAYING_GAMES, NonPlayingOpenGames.ToString());
            }
            gameData.AddField(FB_ID, UserWrapper.Instance.FbId);
            gameData.AddField(DETAILS, UserDetails);
            gameData.AddField(PLAYER_LEVEL, PlayerLevel.ToString());
            gameData.AddField(TOTAL_PLAYING_GAMES, TotalPlayingGames.ToString());
            gameData.AddField(TOTAL_GAMES_CREATED, TotalCreatedGames.ToString());
            gameData.AddField(TOTAL_LOSSES, TotalLosses.ToString());
            gameData.AddField(TOTAL_WINS, TotalWins.ToString());
            gameData.AddField(TOTAL_TILES_USED, TotalTilesUsed.ToString());
            gameData.AddField(AVERAGE_GAME_SCORE, AvgGameScore.ToString());
            gameData.AddField(AVERAGE_WORD_SCORE, AvgWordScore.ToString());
            gameData.AddField(TOTAL_GAME_SCORE,TotalGameScore.ToString());
            gameData.AddField(TOTAL_WORD_SCORE, TotalWordsScore.ToString());
            gameData.AddField(ADVERTISER_ID, AdvertiserId);
            gameData.AddField(HIGHEST_SCORE, HighestScore.ToString());
            gameData.AddField(COUNTRY, Country);
            gameData.AddField(PROFILE_PIC_NAME, ProfilePicName);
            // Written as fixed values, not from MulitPlayerGameBuildVersion or
            // MpGamePushNotifVersion; SetGameData falls back to 2 and 1 when these fields are
            // missing.
            gameData.AddField(MPGAME_BUILD_VERSION, 3.ToString());
            gameData.AddField(MULTIPLAYERGAME_PUSH_NOTIF_VERSION, 1.ToString());
            //Instant bot total win and loss stat
            gameData.AddField(INSTANT_TOTAL_WINS, InstantTotalWins.ToString());
            gameData.AddField(INSTANT_TOTAL_LOSSES, InstantTotalLosses.ToString());

            gameData.AddField(USER_NAME, UserName);

            gameData.AddField(PROFILE_PIC_TYPE_SET, ProfilePicTypeSet.ToString());

            gameData.AddField(BINGO_GAMES, BingoGames.ToString());

            gameData.AddField(HIGHEST_WIN_MARGIN, HighestWinMargin.ToString());

            gameData.AddField(BEST_WORD, BestWordId.ToString());
            gameData.AddField(BEST_WORD_SCORE, BestWordScore.ToString());

            gameData.AddField(LONGEST_WORD, LongestWordId.ToString());
            gameData.AddField(LONGEST_WORD_SCORE, LongestWordScore.ToString());

            gameData.AddField(BEST_WIN_STREAK, BestWinStreak.ToString());
            gameData.AddField(CURRENT_WIN_STREAK, CurWinStreak.ToString());
            gameData.AddField(CURRENT_WIN_STREAK_LEVEL, CurWinStreakAtLevel.ToString());

            // FTUEManager encodes its seen flags under the literal "ftue" key, which SetGameData
            // decodes.
            string seenFTUE = FTUEManager.Instance.EncodeFTUESeenData();
            gameData.AddField("ftue", seenFTUE);


            string wowMoments = EncodeWowMoments();
            gameData.AddField(WOW_MOMENTS, wowMoments);

            string uniqueWordsFormed = EncodeUniqueWords();
            gameData.AddField(UNIQUE_WORDS_FORMED, uniqueWordsFormed);
            gameData.AddField(LAST_IAP_PURCHASE_TS, LastIapPurchaseTs.ToString());
            gameData.AddField(FB_CONNECT_REWARD_COLLECTED, FacebookConnectRewardCollected.ToString());
            gameData.AddField(IS_PAYER, IsPayer.ToString());

            // The other managers add their own fields to this same object, so their keys must not
            // collide with the constants above.
            Economy.Instance.AddEconomyFields(gameData);
            EngagementMetrics.Instance.SaveContent(gameData);
            EventsManager.Instance.SaveContent(gameData);
            InventoryManager.Instance.SaveContent(gameData);
            IAPManager.instance.SaveContent(gameData);
            NoAdsManager.Instance.SaveContent(gameData);
            gameData.AddField(CONSECUTIVE_DAYS_PLAYED, ConsecutiveDaysPlayed.ToString());
            gameData.AddField(TOTAL_SWAPS_USED, TotalSwapsUsed.ToString());
            gameData.AddField(TOTAL_SKIPS_USED, TotalSkipsUsed.ToString());
            gameData.AddField(TOTAL_IAP_PURCHASE_COMPLETED, TotalIapPurchaseCompleted.ToString());
            gameData.AddField(TOTAL_MOTD_COMPLETED_GAMES, MotdCompletedGames.ToString());
            // The rack data's static save writes into the same object as well.
            D0TileRackData.SaveContent(gameData);

            // SoloSeriesManager receives localCopy to pick its own subset of fields.
            SoloSeriesManager.instance.SaveContent(gameData, localCopy);

            gameData.AddField(LAST_RATED_BUILD_VERSION, LastRatedBuildVersion.ToString());

            gameData.AddField(FTUE_MP_GAMES_COUNT, FTUEMpGamesCount.ToString());

            gameData.AddField(GB_VARIATION_EXP_VARIANT, 2.ToString());

            gameData.AddField(LAST_PROFILE_POPUP_SHOWN_TS, LastProfilePopupShownTs.ToString());
            gameData.AddField(PROFILE_POPUP_VIEW_COUNT, ProfilePopupViewCount.ToString());
            gameData.AddField(PROFILE_PIC_CHOSEN_FROM_PROFILE_POPUP, ProfilePicChosenFromProfilePopup);
            gameData.AddField(PROFILE_PIC_FRAME_NAME, ProfilePicFrameName);
            // Uses the running build's version code rather than the LatestBuildVersion property.
            gameData.AddField(LATEST_BUILD_VERSION, Util.GetVersionCode().ToString());
            gameData.AddField(DBH_TOTAL_GAMES_COMPLETED, DbhTotalGamesCompleted.ToString());

            gameData.AddField(IS_NEW_ECONOMY_ENABLED, IsNewEconomyEnabled.ToString());

            // Fields kept on the device only; SyncToServer calls without localCopy, so none of
            // them reach the server.
            if (localCopy)
            {
                gameData.AddField(LOCAL_PROFILE_PIC_PATH, LocalProfilePicPath);

                NotifIdGenerator.Instance.AddLocalNotificationIdData(gameData);
                LastScreenShownTimes.Instance.SaveContent(gameData);

                gameData.AddField(INSTANT_BOT_GAMES_STARTED_TODAY_FROM_GAMEOVER_SCREEN_COUNT, InstantBotGamesStartedFromGameOverScreenToday.ToString());
                gameData.AddField(LAST_INSTANT_BOT_GAMES_STARTED_FROM_GAMEOVER_SCREEN_COUNT_UPDATED, LastInstantBotStartedGamesFromGameOverScreenCountUpdated.ToString());
                gameData.AddField(CCPA_OPT_OUT_DIALOG_SEEN, ccpaOptOutDialogSeen.ToString());
                gameData.AddField(DISTINCT_REAL_PLAYERS_WITH_ONE_MOVE_MAP, PSUtil.ConvertStringHashsetToString(DailyRealPlayersList, "[*]"));
                gameData.AddField(GAME_OVER_INSTANT_BOT_OPT_APPLIED, IsGameOverInstantBotOptApplied.ToString());
            }
            // Persistent screen times are written in both copies, unlike the LastScreenShownTimes
            // SaveContent call above.
            LastScreenShownTimes.Instance.SavePersistentContent(gameData);
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("Game", "GetGameData", "Error in getting game data ", e);
        }
        return gameData;
    }

    //Set game data
    private void SetGameData(JSONObject gameData, bool localCopy = false, bool syncAhead = false)
    {
        // Everything below shares one try block, so one missing or malformed field skips all later
        // fields, including the Created fallback at the end.
        try
        {
            RefId = gameData.GetField(REFID).str;
            // A name already held locally is kept; the stored name is used only when the local one
            // is empty.
            if (string.IsNullOrEmpty(Name))
            {
                Name = gameData.GetField(NAME).str;
            }

            FbId = gameData.GetField(FB_ID).str;
            UserDetails = gameData.GetField(DETAILS).str;
            AdvertiserId = gameData.GetField(ADVERTISER_ID).str;
            Country = gameData.GetField(COUNTRY).str;

            long savedLastSync;
            // A missing or non-numeric value leaves LastSync at 0, which makes CalculateDaysPassed
            // return 0.
            long.TryParse(gameData.GetField(LAST_SYNC).str, out savedLastSync);
            LastSync = savedLastSync;

            // A missing field falls back to 2; a present but non-numeric value throws and aborts
            // the rest of the restore.
            if (gameData.HasField(MPGAME_BUILD_VERSION))
            {
                MulitPlayerGameBuildVersion = int.Parse(gameData.GetField(MPGAME_BUILD_VERSION).str);
            }
            else
            {
                MulitPlayerGameBuildVersion = 2;
            }

            if (gameData.HasField(MULTIPLAYERGAME_PUSH_NOTIF_VERSION))
            {
                MpGamePushNotifVersion = int.Parse(gameData.GetField(MULTIPLAYERGAME_PUSH_NOTIF_VERSION).str);
            }
            else
            {
                MpGamePushNotifVersion = 1;
            }

            UserName = gameData.GetField(USER_NAME).str;

            // The full stat block is applied for local restores and for server data that is ahead;
            // an ordinary server sync stops after the identity fields above.
            if (localCopy || syncAhead)
            {
                //in case of login in with existing user
                FTUEManager.Instance.DecodeFTUESeen(gameData.GetField("ftue").str);
                // A player who has seen the first action sequence is also marked as having seen
                // OnboardingFtue.
                bool isFTUEAlreadyPlayed = FTUEManager.Instance.isFTUEPlayed("FTUE_Action_Sequence_1");
                if (isFTUEAlreadyPlayed)
                {
                    FTUEManager.Instance.SetFTUEPlayed("OnboardingFtue");
                }

                string pid = gameData.GetField(PUSH_ID).str;
                // A push id is taken only from the local copy and only if it is not empty, so
                // server data cannot replace it.
                if (!string.IsNullOrEmpty(pid) && localCopy)
                {
                    PushId = pid;
                }

                // Other managers restore their state from the same object before this class parses
                // its own stats.
                D0TileRackData.RestoreContent(gameData);
                EngagementMetrics.Instance.RestoreContent(gameData);
                EventsManager.Instance.RestoreContent(gameData);
                InventoryManager.Instance.RestoreContent(gameData);
                Economy.Instance.RestoreContent(gameData);
                IAPManager.instance.RestoreContent(gameData, syncAhead);
                LastScreenShownTimes.Instance.RestoreContent(gameData);
                NoAdsManager.Instance.RestoreContent(gameData);

                NonPlayingOpenGames = int.Parse(gameData.GetField(NON_PLAYING_GAMES).str);

                // Goes through the TotalTurnCount setter, so it can raise OnTurnPlayed or refresh
                // the best-match list when that setter's conditions hold.
                TotalTurnCount = int.Parse(gameData.GetField(TOTAL_TURN_COUNT).str);
                string createdTimeStamp = gameData.GetField(CREATED).str;
                // Created may be stored in exponent form, for example "1.6E+09", which
                // decimal.Parse with the invariant culture reads as 1600000000 before the cast to
                // long.
                if (createdTimeStamp.Contains('e') || createdTimeStamp.Contains('E'))
                {
                    Created = (long)decimal.Parse(createdTimeStamp, NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                else
                {
                    Created = long.Parse(gameData.GetField(CREATED).str);
                }

                PlayerLevel = int.Parse(gameData.GetField(PLAYER_LEVEL).str);
                TotalPlayingGames = int.Parse(gameData.GetField(TOTAL_PLAYING_GAMES).str);
                TotalCreatedGames = int.Parse(gameData.GetField(TOTAL_GAMES_CREATED).str);
                TotalLosses = int.Parse(gameData.GetField(TOTAL_LOSSES).str);
                TotalWins = int.Parse(gameData.GetField(TOTAL_WINS).str);
                TotalTilesUsed = int.Parse(gameData.GetField(TOTAL_TILES_USED).str);
                AvgGameScore = int.Parse(gameData.GetField(AVERAGE_GAME_SCORE).str);
                AvgWordScore = int.Parse(gameData.GetField(AVERAGE_WORD_SCORE).str);
                TotalGameScore = long.Parse(gameData.GetField(TOTAL_GAME_SCORE).str);
                TotalWordsScore = long.Parse(gameData.GetField(TOTAL_WORD_SCORE).str);
                HighestScore = int.Parse(gameData.GetField(HIGHEST_SCORE).str);
                InstantTotalWins = int.Parse(gameData.GetField(INSTANT_TOTAL_WINS).str);
                InstantTotalLosses = int.Parse(gameData.GetField(INSTANT_TOTAL_LOSSES).str);

                // A stored type replaces the current one, with NONE when it does not parse; when
                // the key is absent, a local copy with a Facebook id gets FACEBOOK and server data
                // leaves the type unchanged.
                if (gameData.HasField(PROFILE_PIC_TYPE_SET))
                {
                    //if profile pic is not set we would like to determine it initially
                    Enum.TryParse(gameData.GetField(PROFILE_PIC_TYPE_SET).str, out ProfilePicType picType);
                    ProfilePicTypeSet = picType;
                }
                else
                {
                    if (!gameData.HasField(PROFILE_PIC_TYPE_SET) && localCopy)
                    {
                        if (!string.IsNullOrEmpty(FbId))
                        {
                            ProfilePicTypeSet = ProfilePicType.FACEBOOK;
                        }
                    }
                }

                BingoGames = int.Parse(gameData.GetField(BINGO_GAMES).str);

                HighestWinMargin = int.Parse(gameData.GetField(HIGHEST_WIN_MARGIN).str);

                BestWordId = int.Parse(gameData.GetField(BEST_WORD).str);
                BestWordScore = int.Parse(gameData.GetField(BEST_WORD_SCORE).str);

                LongestWordId = int.Parse(gameData.GetField(LONGEST_WORD).str);
                LongestWordScore = int.Parse(gameData.GetField(LONGEST_WORD_SCORE).str);

                BestWinStreak = int.Parse(gameData.GetField(BEST_WIN_STREAK).str);
                CurWinStreak = int.Parse(gameData.GetField(CURRENT_WIN_STREAK).str);
                CurWinStreakAtLevel = int.Parse(gameData.GetField(CURRENT_WIN_STREAK_LEVEL).str);

                // TryParse writes straight into the backing fields and sets them to 0 or false
                // when the text does not parse, so a malformed value resets the stat rather than
                // keeping it.
                long.TryParse(gameData.GetField(LAST_IAP_PURCHASE_TS).str, out lastIapPurchaseTs);
                bool.TryParse(gameData.GetField(FB_CONNECT_REWARD_COLLECTED).str, out facebookConnectRewardCollected);
                bool.TryParse(gameData.GetField(IS_PAYER).str, out isPayer);

                // Optional fields: an absent key keeps the current value, while a present but
                // malformed one resets it to 0.
                if (gameData.HasField(CONSECUTIVE_DAYS_PLAYED))
                    int.TryParse(gameData.GetField(CONSECUTIVE_DAYS_PLAYED).str, out consecutiveDaysPlayed);

                if (gameData.HasField(TOTAL_SWAPS_USED))
                    int.TryParse(gameData.GetField(TOTAL_SWAPS_USED).str, out totalSwapsUsed);
                
                // Written to the backing field, so the rack index change in the TotalSkipsUsed
                // setter does not run during a restore.
                if (gameData.HasField(TOTAL_SKIPS_USED))
                    int.TryParse(gameData.GetField(TOTAL_SKIPS_USED).str, out totalSkipsUsed);

                if (gameData.HasField(TOTAL_IAP_PURCHASE_COMPLETED))
                    int.TryParse(gameData.GetField(TOTAL_IAP_PURCHASE_COMPLETED).str, out totalIapPurchaseCompleted);

                if (gameData.HasField(TOTAL_MOTD_COMPLETED_GAMES))
                    int.TryParse(gameData.GetField(TOTAL_MOTD_COMPLETED_GAMES).str, out motdCompletedGames);

                if(gameData.HasField(LAST_RATED_BUILD_VERSION))
                    int.TryParse(gameData.GetField(LAST_RATED_BUILD_VERSION).str, out _lastRatedBuildVersion);

                if (gameData.HasField(LAST_PROFILE_PIC_SYNC))
                    LastProfilePicSyncTime = int.Parse(gameData.GetField(LAST_PROFILE_PIC_SYNC).str);

                // SoloSeriesManager receives localCopy to choose which of its fields to restore.
                SoloSeriesManager.instance.RestoreContent(gameData, localCopy);

                // Server data without the count, for a player without "ftueGamesCompleted" but
                // with any of the three onboarding flags, jumps straight to the maximum; for
                // example, a player who saw FTUE_Action_Sequence_2 gets 3 and the completed flag.
                if (syncAhead && !gameData.HasField(FTUE_MP_GAMES_COUNT))
                {
                    //if ftue mp game count is not in server data we will set the ftue data accordingly
                    if (!FTUEManager.Instance.isFTUEPlayed("ftueGamesCompleted")
                        &&
                        (FTUEManager.Instance.isFTUEPlayed("FTUE_Action_Sequence_1") || FTUEManager.Instance.isFTUEPlayed("FTUE_Action_Sequence_2") ||
                        FTUEManager.Instance.isFTUEPlayed("OnboardingFtue")))
                    {
                        _ftueMpGamesCount = MAX_FTUE_MP_GAMES_ALLOWED;
                        FTUEManager.Instance.SetFTUEPlayed("ftueGamesCompleted");
                    }
                }
                else
                {
                    if (gameData.HasField(FTUE_MP_GAMES_COUNT))
                        int.TryParse(gameData.GetField(FTUE_MP_GAMES_COUNT).str, out _ftueMpGamesCount);
                }

                if (gameData.HasField(LAST_PROFILE_POPUP_SHOWN_TS))
                    long.TryParse(gameData.GetField(LAST_PROFILE_POPUP_SHOWN_TS).str, out _lastProfilePopupShownTs);

                if (gameData.HasField(PROFILE_POPUP_VIEW_COUNT))
                    int.TryParse(gameData.GetField(PROFILE_POPUP_VIEW_COUNT).str, out _profilePopupViewCount);

                if (gameData.HasField(PROFILE_PIC_CHOSEN_FROM_PROFILE_POPUP))
                    _profilePicChosenFromProfilePopup = gameData.GetField(PROFILE_PIC_CHOSEN_FROM_PROFILE_POPUP).str;

                if (gameData.HasField(PROFILE_PIC_NAME))
                    ProfilePicName = gameData.GetField(PROFILE_PIC_NAME).str;

                if (gameData.HasField(PROFILE_PIC_FRAME_NAME))
                    ProfilePicFrameName = gameData.GetField(PROFILE_PIC_FRAME_NAME).str;

                if (gameData.HasField(DBH_TOTAL_GAMES_COMPLETED))
                    int.TryParse(gameData.GetField(DBH_TOTAL_GAMES_COMPLETED).str, out _dbhTotalGamesCompleted);

                // Decoded entries are merged into the existing dictionary, not put in place of it.
                if (gameData.HasField(WOW_MOMENTS))
                    DecodeWowMoments(gameData.GetField(WOW_MOMENTS).str);

                if (gameData.HasField(UNIQUE_WORDS_FORMED))
                    DecodeUniqueWords(gameData.GetField(UNIQUE_WORDS_FORMED).str);

                if(gameData.HasField(IS_NEW_ECONOMY_ENABLED))
                {
                    bool.TryParse(gameData.GetField(IS_NEW_ECONOMY_ENABLED).str, out _isNewEconomyEnabled);
                }

                // A stored first name is lower-cased; without one it is derived from Name.
                if (gameData.HasField(FIRST_NAME))
                {
                    _firstName = gameData.GetField(FIRST_NAME).str.ToLower();
                }
                else
                {
                    _firstName = Util.GetFirstName(Name).ToLower();
                }

            }

            // Device-only fields, read only from a local copy.
            if (localCopy)
            {
                NotifIdGenerator.Instance.SetLocalNotificationsIdData(gameData);

                LocalProfilePicPath = gameData.GetField(LOCAL_PROFILE_PIC_PATH).str;
                // A pending PlayerPrefs flag replaces the path with "mypic.jpeg" once; the key is
                // then deleted and the prefs saved, so later restores keep the stored path.
                if (PlayerPrefs.HasKey("anonymousImageUpload"))
                {
                    LocalProfilePicPath = "mypic.jpeg";
                    PlayerPrefs.DeleteKey("anonymousImageUpload");
                    PlayerPrefs.Save();
                }

                // Any of these three keys makes GamesAdsDataManager read the fields from this
                // object.
                if (gameData.HasField("rvcst") || gameData.HasField("lisctt") || gameData.HasField("istc"))
                {
                    GamesAdsDataManager.Instance.RestoreOldContent(gameData);
                }

                // The count and its timestamp are read together, and then the count is zeroed if
                // the stored date is at least one calendar day old.
                if (gameData.HasField(INSTANT_BOT_GAMES_STARTED_TODAY_FROM_GAMEOVER_SCREEN_COUNT))
                {
                    int.TryParse(gameData.GetField(INSTANT_BOT_GAMES_STARTED_TODAY_FROM_GAMEOVER_SCREEN_COUNT).str, 
                        out instantBotGamesStartedFromGameOverScreenToday);

                    long.TryParse(gameData.GetField(LAST_INSTANT_BOT_GAMES_STARTED_FROM_GAMEOVER_SCREEN_COUNT_UPDATED).str,
                        out lastInstantBotStartedGamesFromGameOverScreenCountUpdated);

                    CheckAndResetGameOverScreenInstantBotGameStarts();
                }

                if (gameData.HasField(CCPA_OPT_OUT_DIALOG_SEEN))
                    bool.TryParse(gameData.GetField(CCPA_OPT_OUT_DIALOG_SEEN).str, out ccpaOptOutDialogSeen);

                // bool.Parse throws on a value other than true or false, which aborts the rest of
                // the restore through the catch.
                if (gameData.HasField(GAME_OVER_INSTANT_BOT_OPT_APPLIED))
                    IsGameOverInstantBotOptApplied = bool.Parse(gameData.GetField(GAME_OVER_INSTANT_BOT_OPT_APPLIED).str);

                if (gameData.HasField(DISTINCT_REAL_PLAYERS_WITH_ONE_MOVE_MAP))
                    DailyRealPlayersList = PSUtil.ConvertStringToStringHashset(gameData.GetField(DISTINCT_REAL_PLAYERS_WITH_ONE_MOVE_MAP).str
                        , "[*]");
            }

            // Runs in every mode, so even an ordinary server sync sets the install time when none
            // is known locally.
            if (Created == 0 && gameData.HasField(CREATED))
            {
                string createdTimeStamp = gameData.GetField(CREATED).str;
                if (createdTimeStamp.Contains('e') || createdTimeStamp.Contains('E'))
                {
                    Created = (long)decimal.Parse(createdTimeStamp, NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                else
                {
                    Created = long.Parse(gameData.GetField(CREATED).str);
                }
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("Game", "SetGameData", "Error in setting game data ", e);
        }
    }
    #endregion

    /// <summary>
    /// Compares calendar dates, not elapsed time: an update at 23:50 and a check at 00:10 the next
    /// day are one date apart, so the count resets after twenty minutes. It reads and writes
    /// through GameInstance rather than this.
    /// </summary>
    private void CheckAndResetGameOverScreenInstantBotGameStarts()
    {
        var lastInstantBotGameStartCountUpdated = PSUtil.ConvertTimestampToDateTime(GameInstance.LastInstantBotStartedGamesFromGameOverScreenCountUpdated).Date;
        var currentDate = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp()).Date;

        if ((currentDate - lastInstantBotGameStartCountUpdated).TotalDays >= 1)
            GameInstance.InstantBotGamesStartedFromGameOverScreenToday = 0;
    }

    /// <summary>
    /// Each id is followed by a colon, so ids 12 and 45 give "12:45:" and an empty list gives an
    /// empty string.
    /// </summary>
    private string EncodeUniqueWords()
    {
        string data = "";

        foreach (var val in UniqueWordsFormed)
        {
            data += val + ":";
        }

        return data;
    }

    private void DecodeUniqueWords(string encodedUniqueWords)
    {
        if (string.IsNullOrEmpty(encodedUniqueWords))
        {
            return;
        }

        // RemoveEmptyEntries drops the piece after the final colon; a non-numeric id throws and is
        // logged, and ids added before it are kept.
        List<string> list = encodedUniqueWords.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();

        try
        {
            foreach (string val in list)
            {
                int data = int.Parse(val);

                if (UniqueWordsFormed != null && !UniqueWordsFormed.Contains(data))
                    UniqueWordsFormed.Add(data);
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("Game", "DecodeUniqueWords", "Error in decoding unique words ", e);
        }
    }

    /// <summary>
    /// Pairs use the enum name, for example "WOW_MOMENT_50_PLUS:2;", and each pair ends with a
    /// semicolon.
    /// </summary>
    private string EncodeWowMoments()
    {
        string data = "";

        foreach (var val in WowMoments)
        {
            data += val.Key + ":" + val.Value + ";";
        }

        return data;
    }

    private void DecodeWowMoments(string wowMoments)
    {

        if (string.IsNullOrEmpty(wowMoments))
        {
            return;
        }

        List<string> list = wowMoments.Split(';').ToList<string>();

        try
        {
            foreach (string val in list)
            {
                string[] dataVals = val.Split(':');
                int data = int.Parse(dataVals[1]);
                // Parsing ignores case; a name that does not parse gives the first enum member.
                Enum.TryParse(dataVals[0], true, out WowMomentType momentType);

                if (WowMoments.ContainsKey(momentType))
                    WowMoments[momentType] = data;
                else
                    WowMoments.Add(momentType, data);
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("Game", "DecodeWowMoments", "Error in decoding wow moments ", e);
        }
    }

    /// <summary>
    /// Calculates and gets avg word score
    /// </summary>
    /// <returns>rounded average word score</returns>
    public int GetAverageWordScore()
    {
        // Rounds the two-decimal average up and stores it; for example 500 points over 120 turns
        // gives 4.17 and then 5.
        AvgWordScore = Mathf.CeilToInt(GetAverageWordScoreFloat());

        return AvgWordScore;
    }

    /// <summary>
    /// Calculates and gets avg games played in last 7 days.
    /// </summary>
    /// <returns>rounded average games played in last 7 days.</returns>
    public int GetAverageGamesPlayedInSevenDays()
    {
        if (EngagementMetrics.Instance == null)
            return 0;

        long z_totalGamesWon = EngagementMetrics.Instance.GetTotalGamesWonInLastNDays(7);
        long z_totalGamesLost = EngagementMetrics.Instance.GetTotalGamesLostInLastNDays(7);
        int z_totalGames = (int)(z_totalGamesWon + z_totalGamesLost);

        // Integer division over a fixed seven days rounds down, so 20 games gives 2.
        return (z_totalGames / 7);

    }

    /// <summary>
    /// Calculates and gets avg games played per active day.
    /// </summary>
    /// <returns>rounded average games played in per active day.</returns>
    public int GetAvgGamesPlayedPerActiveDayInSevenDays()
    {
        if (EngagementMetrics.Instance == null)
            return 0;

        long z_totalGamesWon = EngagementMetrics.Instance.GetTotalGamesWonInLastNDays(7);
        long z_totalGamesLost = EngagementMetrics.Instance.GetTotalGamesLostInLastNDays(7);
        int z_totalGames = (int)(z_totalGamesWon + z_totalGamesLost);
        int z_daysPlayed = EngagementMetrics.Instance.GetNumberOfDaysPlayedInLastNDays(7);

        // Divides by the days actually played in the window, so 20 games over 3 days gives 6; with
        // no days played it returns 0 instead of dividing by zero.
        return z_daysPlayed > 0 ? (z_totalGames / z_daysPlayed) : 0;

    }

    /// <summary>
    /// Calculates word score in float
    /// </summary>
    /// <returns>average word score</returns>
    public float GetAverageWordScoreFloat()
    {
        if (TotalTurnCount > 0)
        {
            // Uses the long word-score total; with no turns it returns 0.
            return (float)Math.Round(totalWordsScore/(float)TotalTurnCount,2);
        }
        return 0;
    }

    /// <summary>
    /// Call to update turn stats like total turn count, total words score
    /// and best played word.
    /// </summary>
    /// <param name="score"> Total score in a particular turn</param>
    /// <param name="word"> Played word </param>
    public void UpdateTurnParameters(int score,string word)
    {
        // The setter may raise OnTurnPlayed before the score is added, so handlers of that event
        // see the new turn count but the old total and average.
        TotalTurnCount++;
        EngagementMetrics.Instance.OnTurnPlayed();
        totalWordsScore += score;
        // Called for its side effect of refreshing AvgWordScore with the new total.
        GetAverageWordScore();
        UpdateBestPlayedWord(score,word);

        // Sync and save are requested before the analytics events, which read the count after the
        // increment: the first turn sends 1.
        PSEngineEvents.RaiseSyncToServer(this, false,"none");
        PSGameUtil.RequestSaveContent(this);

        SendAdjustEventsForTurnPlayed(_totalTurnCount);
        FireTurnPlayFirebaseEvent(word);

        //Update Quest
        QuestEvents.RaiseOnAnyQuestTaskActionDone();
    }

    #region Adjust Events

    private void SendAdjustEventsForTurnPlayed(int totalTurnCount)
    {
        // Only the exact counts 1, 3, 5, 10 and 20 send an event.
        switch (totalTurnCount)
        {
            case 1:
                AdjustEventManager.FireAdjustEvent("<ADJUST_TOKEN_FIRST_TURN_PLAY>", "first_turn_play", null);
                break;
            case 3:
                AdjustEventManager.FireAdjustEvent("<ADJUST_TOKEN_THIRD_TURN_PLAY>", "third_turn_play", null);
                break;
            case 5:
                AdjustEventManager.FireAdjustEvent("<ADJUST_TOKEN_FIFTH_TURN_PLAY>", "fifth_turn_play", null);
                break;
            case 10:
                AdjustEventManager.FireAdjustEvent("<ADJUST_TOKEN_TENTH_TURN_PLAY>", "tenth_turn_play", null);
                break;
            case 20:
                AdjustEventManager.FireAdjustEvent("<ADJUST_TOKEN_TWENTIETH_TURN_PLAY>", "twentieth_turn_play", null);
                break;
        }
    }

    #endregion

    private void UpdateBestPlayedWord(int score,string word)
    {
        // A strictly higher score is required, so a tie keeps the earlier word; the id comes from
        // WordListManager.
        if(_bestWordScore < score)
        {
            _bestWordScore = score;
            _bestWordId = WordListManager.GetWordId(word);
        }
    }

    /// <summary>
    /// Called during the time of match making.
    /// </summary>
    public void UpdateTotalPlayingGames()
    {
        // Counts games under way; UpdateGameStreak decrements it when one ends.
        TotalPlayingGames++;
    }
    /// <summary>
    /// Call to update total games created.
    /// </summary>
    public void UpdateGameCreated()
    {
        TotalCreatedGames++;
        FireGameStartedFirebaseEvent();
    }

    public void UpdateGameStreak(MultiPlayerGame mp, bool won)
    {
        // Games that were not accepted leave streaks, level and the playing count unchanged.
        if (!mp.IsAcceptedGame())
            return;

        int[] z_ratingChange = RuntimeWrapper.Bot_level_change[1];
        // Row 0 holds the thresholds: element 0 is the wins needed for promotion and element 1 the
        // losses that relegate.
        z_ratingChange = RuntimeWrapper.Bot_level_change[0];

        // A result in the opposite direction ends the run, so both counters start again from zero
        // before this game is counted.
        if ((won && CurWinStreak < 0) || (!won && CurWinStreak > 0))
        {
            //End of streak
            CurWinStreak = 0;
            CurWinStreakAtLevel = 0;
        }
        CurWinStreak = won ? CurWinStreak + 1 : CurWinStreak - 1;
        CurWinStreakAtLevel = won ? CurWinStreakAtLevel + 1 : CurWinStreakAtLevel - 1;

        // With thresholds {3, 2}, a third win in a row at one level reaches 3 and raises the
        // level, capped at 5; two losses from zero reach -2 and lower it, floored at 1. The
        // counter resets even when the cap or floor stops the level from moving.
        if (CurWinStreakAtLevel == z_ratingChange[0])
        {
            //Promoted
            CurWinStreakAtLevel = 0;
            if (PlayerLevel < 5)
            {
                PlayerLevel++;
            }
        }
        else if (CurWinStreakAtLevel == z_ratingChange[1] * -1)
        {
            //Relegated
            CurWinStreakAtLevel = 0;
            if (PlayerLevel > 1)
            {
                PlayerLevel--;
            }
        }

        if (CurWinStreak > BestWinStreak)
        {
            BestWinStreak = CurWinStreak;
        }

        if (TotalPlayingGames > 0)
        {
            // Decremented only while positive, so the count does not go below zero.
            TotalPlayingGames--;
        }

        PSEngineEvents.RaiseSyncToServer(this, false, "none");
        PSGameUtil.RequestSaveContent(this);
    }

    public void UpdateGameCompleteParameters(MultiPlayerGame mp)
    {
        if (mp == null || mp.CurrentPlayer == null || mp.OpponentPlayer == null)
            return;

        // Values before this game, passed to tracking as the before and after counts.
        int pre_totalWins = _total_wins;
        int pre_totalLosses = _total_losses;

        string isBingoGame = mp.isBingoGame(mp.CurrentPlayer) ? "1" : "0";

        MultiPlayerGame.LastPlayedMove lastPlayedMove = mp.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);
        // Score, wins and losses are counted only when the PLAYER side's last move has a round
        // number above zero.
        if (lastPlayedMove.PlayerRoundNo > 0) // Someone played atleast one move in the game
        {
            totalGameScore += mp.CalculateOverallScore(mp.CurrentPlayer);
        }

        // Any of the four winning statuses counts as a win; coin rewards below apply only to plain
        // WON and LOST.
        if (mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.WON ||
            mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.WON_BY_RESIGN ||
            mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.WON_BY_TIMEOUT ||
            mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.WON_BY_DECLINE)
        {
            if (lastPlayedMove.PlayerRoundNo > 0) // Someone played atleast one move in the game
            {
                _total_wins++;
                EngagementMetrics.Instance.OnGameWon();
                if (!mp.Bot)
                {
                    EngagementMetrics.Instance.OnRealPlayerGameWon();
                }

                ProfileData pdata = profileManager.GetProfile(mp.CurrentPlayer.PlayerId);
                if (pdata != null)
                    pdata.UpdateWinLoss(true);

                // The bot's profile gets the opposite result, and BotStatsUpdated makes the next
                // SaveContent upload bot stats.
                if (mp.Bot)
                {
                    ProfileData botdata = profileManager.GetProfile(mp.OpponentPlayer.PlayerId);
                    botdata.UpdateWinLoss(false);

                    profileManager.BotStatsUpdated = true;

                    // Instant bot wins go into both _total_wins and _instantTotalWins.
                    if (mp.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT)
                    {
                        _instantTotalWins++;
                    }
                }

                Track.TrackCounter("user_stats", mp.GetGameIdForTracking(), "won", pre_totalWins.ToString(), _total_wins.ToString(), isBingoGame, (mp.GetUserScore(true)).ToString(), "", "");
            }
        }
        else if (mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.LOST ||
                mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.LOSS_BY_RESIGN ||
                mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.LOSS_BY_TIMEOUT ||
                mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.LOSS_BY_DECLINE)
        {
            if (lastPlayedMove.PlayerRoundNo > 0) // Someone played atleast one move in the game
            {
                _total_losses++;
                EngagementMetrics.Instance.OnGameLost();
                if (!mp.Bot)
                {
                    EngagementMetrics.Instance.OnRealPlayerGameLost();
                }
                ProfileData pdata = profileManager.GetProfile(mp.CurrentPlayer.PlayerId);
                if (pdata != null)
                    pdata.UpdateWinLoss(false);

                if (mp.Bot)
                {
                    ProfileData botdata = profileManager.GetProfile(mp.OpponentPlayer.PlayerId);
                    botdata.UpdateWinLoss(true);

                    profileManager.BotStatsUpdated = true;

                    if (mp.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT)
                    {
                        _instantTotalLosses++;
                    }
                }

                Track.TrackCounter("user_stats", mp.GetGameIdForTracking(), "lost", pre_totalLosses.ToString(), _total_losses.ToString(), isBingoGame, (mp.GetUserScore(true)).ToString(), "", "");
            }
        }

        // Solo-series games carry their own labels in the coin tracking.
        string soloType = mp.GetGameType == MultiPlayerGame.GameType.SOLO_BOT ? "solo_series" : "";
        string earnAdjective = mp.GetGameType == MultiPlayerGame.GameType.SOLO_BOT ? "game_over_solo" : "game_over";

        // for winners
        if (mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.WON)
        {
            // The configured reward passes through the new-economy conversion before coins are
            // added.
            int reward = RuntimeWrapper.GameCompleteReward.won;
            reward = Economy.Instance.GetValueForNewEconomy(reward);
            Economy.instance.AddCoins(reward, "earn", earnAdjective, soloType);

            // Series rewards are granted only for a won solo game once SoloSeriesManager reports
            // the series complete.
            if (mp is SoloMultiPlayerGame
            && mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.WON
            && SoloSeriesManager.instance.IsSoloSeriesComplete())
                SoloSeriesManager.instance.GrantRewards();
        }
        // for loosers
        else if (mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.LOST)
        {
            int reward = RuntimeWrapper.GameCompleteReward.loss;
            reward = Economy.Instance.GetValueForNewEconomy(reward);
            Economy.instance.AddCoins(reward, "earn", earnAdjective, soloType);
        }

        // Counted whatever the completion status and whether or not a move was played.
        if (mp.isBingoGame(mp.CurrentPlayer))
        {
            BingoGames++;
        }

        if(mp.IsMultiPlayerGameMatchOfTheDay())
        {
            motdCompletedGames++;
        }

        // Integer average over all games counted, for example a total of 2450 over 7 games gives
        // 350.
        if (TotalGamesPlayed > 0)
        {
            AvgGameScore = (int)(totalGameScore / TotalGamesPlayed);
        }

        // Milestone events are considered only up to 30 games; the switches fire on exact counts.
        if (TotalGamesPlayed <= 30)
        {
            SendAdjustEventsForCompletedGames(TotalGamesPlayed);
            SendFirebaseEventsForCompletedGames(TotalGamesPlayed);
        }

        // Resigned, timed-out and declined endings are not reported here.
        if (mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.WON ||
            mp.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.LOST)
        {
            EngagementMetrics.Instance.OnSuccessfulWinLossGameCompleted();
        }

        PSEngineEvents.RaiseSyncToServer(this, false, "none");
        PSGameUtil.RequestSaveContent(this);
        QuestEvents.RaiseOnAnyQuestTaskActionDone();
    }

    #region Adjust Events

    private void SendAdjustEventsForCompletedGames(int noOfGamesCompleted)
    {
        // Sends an event only for counts 1 to 5, 10, 15, 20 and 30.
        switch (noOfGamesCompleted)
        {
            case 1:
                AdjustEventManager.FireAdjustEvent("<ADJUST_TOKEN_GAME_COMPLETE_1>", "game_complete_1", null);
                break;
            case 2:
                AdjustEventManager.FireAdjustEvent("<ADJUST_TOKEN_GAME_COMPLETE_2>", "game_complete_2", null);
                break;
            case 3:
                AdjustEventManager.FireAdjustEvent("<ADJUST_TOKEN_GAME_COMPLETE_3>", "game_complete_3", null);
                break;
            case 4:
                AdjustEventManager.FireAdjustEvent("<ADJUST_TOKEN_GAME_COMPLETE_4>", "game_complete_4", null);
                break;
            case 5:
                AdjustEventManager.FireAdjustEvent("<ADJUST_TOKEN_GAME_COMPLETE_5>", "game_complete_5", null);
                break;
            case 10:
                AdjustEventManager.FireAdjustEvent("<ADJUST_TOKEN_GAME_COMPLETE_10>", "game_complete_10", null);
                break;
            case 15:
                AdjustEventManager.FireAdjustEvent("<ADJUST_TOKEN_GAME_COMPLETE_15>", "game_complete_15", null);
                break;
            case 20:
                AdjustEventManager.FireAdjustEvent("<ADJUST_TOKEN_GAME_COMPLETE_20>", "game_complete_20", null);
                break;
            case 30:
                AdjustEventManager.FireAdjustEvent("<ADJUST_TOKEN_GAME_COMPLETE_30>", "game_complete_30", null);
                break;
        }
    }

    private void SendFirebaseEventsForCompletedGames(int noOfGamesCompleted)
    {
        // The same counts as the Adjust events, under matching event names.
        switch (noOfGamesCompleted)
        {
            case 1:
                FirebaseEvents.FireFirebaseEvent("game_complete_1");
                break;
            case 2:
                FirebaseEvents.FireFirebaseEvent("game_complete_2");
                break;
            case 3:
                FirebaseEvents.FireFirebaseEvent("game_complete_3");
                break;
            case 4:
                FirebaseEvents.FireFirebaseEvent("game_complete_4");
                break;
            case 5:
                FirebaseEvents.FireFirebaseEvent("game_complete_5");
                break;
            case 10:
                FirebaseEvents.FireFirebaseEvent("game_complete_10");
                break;
            case 15:
                FirebaseEvents.FireFirebaseEvent("game_complete_15");
                break;
            case 20:
                FirebaseEvents.FireFirebaseEvent("game_complete_20");
                break;
            case 30:
                FirebaseEvents.FireFirebaseEvent("game_complete_30");
                break;
        }
    }

    #endregion
    
    public void UpdateIapGameDataParams()
    {
        // Stamps the purchase time and counts the purchase before notifying quests.
        LastIapPurchaseTs = PSUtil.GetCurrentTimestamp();
        totalIapPurchaseCompleted++;

        SytezoQuestsManager.Instance.IncrementActionForQuestType(QuestTypes.purchaseCoins.ToString());

        //Update quest
        QuestEvents.RaiseOnAnyQuestTaskActionDone();
        // Both the save and the sync are marked forced; RequestServerSync in this class returns
        // early for forced requests.
        PSGameUtil.RequestSaveContent(GameInstance, true);
        PSEngineEvents.RaiseSyncToServer(GameInstance, true);
    }

    private const string NUDGE_DATA = "nudgeData";
    private const string GAME_ID = "gameId";
    private const string SENDER_REFID = "senderRefId";
    private const string FACEBOOK_ID = "fbId";
    private const string PLAYER_NAME = "name";
    /// <summary>
    /// Also used as the client key in GetGameData.
    /// </summary>
    private const string CLIENT = "cli";
    private const string RECEIVER_REFID = "receiverRefId";
    private const string MESSAGE = "message";

    /// <summary>
    /// Sends the nudge payload, stringified under nudgeData, with controller "game" and action
    /// "nudge".
    /// </summary>
    public void SendNudgeNotif(string gameId, string receiverRefId)
    {
        JSONObject prepareData = new JSONObject();
        JSONObject jsonData = new JSONObject();
        jsonData.SetField(NUDGE_DATA, PSUtil.StringifyInnerJson(GetNudgeData(gameId, receiverRefId)));
        prepareData.SetField("d", jsonData);
        prepareData.SetField("c", Constants.NetworkController.game.ToString());
        prepareData.SetField("a", Constants.ActionController.nudge.ToString());
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, prepareData, true);
    }

    private JSONObject GetNudgeData(string gameId, string receiverRefId)
    {
        // Sender details come from the local player's profile, looked up by SyncId.
        ProfileData profile = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId);
        JSONObject nudgeDataJson = new JSONObject();
        nudgeDataJson.SetField(GAME_ID, gameId);
        nudgeDataJson.SetField(SENDER_REFID, profile.RefId);
        nudgeDataJson.SetField(FACEBOOK_ID, profile.FbId);
        nudgeDataJson.SetField(PLAYER_NAME, Util.GetFirstName(profile.Name));
        nudgeDataJson.SetField(CLIENT, PSUtil.GetTrackingClient().ToString());
        nudgeDataJson.SetField(RECEIVER_REFID, receiverRefId);

        //Set Message
        StringBuilder message = new StringBuilder("%NAME% nudged you! Play your turn");

        // The %NAME% token in the message is replaced with the sender's first name.
        message.Replace("%NAME%", Util.GetFirstName(profile.Name));


        nudgeDataJson.SetField(MESSAGE, message.ToString());

        return nudgeDataJson;
    }

    /// <summary>
    /// Reassigned on each UploadBotStats call.
    /// </summary>
    private ConnectionWrapper conn;
    private UserWrapper user;

    private void UploadBotStats()
    {
        conn = ConnectionWrapper.Conn;
        user = UserWrapper.Instance;
        // Skips unless the profile manager flagged bot stats updated and a SyncId exists.
        if (user == null || conn == null || profileManager == null ||
            !profileManager.BotStatsUpdated || string.IsNullOrEmpty(user.SyncId))
            return;

        botStatsLastSync = PSUtil.GetCurrentTimestamp();

        string botStats = profileManager.GetBotStatsString();
        // The file name pairs with the one DownloadBotStats reads, "bstat_<SyncId>.txt".
        string fileName = "bstat_" + user.SyncId + ".txt";

        conn.UploadTextFileToS3(Constants.GAME_SERVER_UPLOAD, botStats, fileName, Constants.WORD_ON_S3_BOT_STATS_FOLDER);
        // The flag is cleared once the upload call has been made; the outcome of the upload is not
        // checked here.
        profileManager.BotStatsUpdated = false;
    }

    public void DownloadBotStats()
    {
        if (UserWrapper.Instance == null)
        {
            PSGameUtil.LoggerError("Game", "DownloadBotStats", "Error downloading bot stats, User is not yet initialized");
            return;
        }

        // Reads the same "bstat_<SyncId>.txt" file that UploadBotStats writes into the bot stats
        // folder.
        string filePathInS3 = "https://storage.example/" + Constants.WORD_ON_S3_BOT_STATS_FOLDER + "/bstat_" + UserWrapper.Instance.SyncId + ".txt";

        ConnectionWrapper conn = ConnectionWrapper.Conn;
        conn.downloadNormalFile(filePathInS3, "", DownloadBotStatsCallback);
    }

    public void DownloadBotStatsCallback(string botStatData, string version)
    {
        // Empty or missing data is ignored, and so is a call made before profileManager is set.
        if (!string.IsNullOrEmpty(botStatData))
        {
            if (profileManager != null)
            {
                profileManager.DecodeDownloadedBotStats(botStatData);
            }
        }
    }

    /// <summary>
    /// Whole days since the last server sync, truncated: 36 hours gives 1, and an unknown LastSync
    /// of 0 gives 0.
    /// </summary>
    public int CalculateDaysPassed()
    {
        if (LastSync == 0)
            return 0;

        System.DateTime lastSyncOnServer = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(LastSync);
        System.DateTime now = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(PSUtil.GetCurrentTimestamp());
        TimeSpan difference = now - lastSyncOnServer;
        return (int)difference.TotalDays;
    }

    public int CalculateDaysSinceInstall()
    {
        if (Created == 0)
            return 0;

        long current = PSUtil.GetCurrentTimestamp();
        // Floors elapsed seconds over 86400; for example 200000 seconds gives 2.31 and then 2.
        int daysSinceInstall = Mathf.FloorToInt((current - Created) / (24f * 3600f));
        return daysSinceInstall;

    }

    private void OnDayChangedEvent(int dayChange)
    {
        // Acts only when TimeManager flags an actual day change.
        if (TimeManager.Instance.DayChangeFlag)
        {
            SetGameOverInstantBotOptApplied(false);
            DailyRealPlayersList = new HashSet<string>();

            // A gap of more than one day restarts the run at 1, exactly one day extends it, so 4
            // becomes 5, and zero days leaves it unchanged.
            if (TimeManager.Instance.DaysLapsed > 1)
                consecutiveDaysPlayed = 1;
            else if (TimeManager.Instance.DaysLapsed == 1)
                consecutiveDaysPlayed++;

            // Mirrored into PlayerPrefs in addition to the JSON save.
            PlayerPrefs.SetInt(CONSECUTIVE_DAYS_PLAYED_PLAYER_PREFS_KEY, consecutiveDaysPlayed);
            PlayerPrefs.Save();
        }
    }

    public void SetGameOverInstantBotOptApplied(bool apply)
    {
        // Saves locally at once; no server sync is requested.
        IsGameOverInstantBotOptApplied = apply;
        PSGameUtil.RequestSaveContent(GameInstance);
    }

    private void FireTurnPlayFirebaseEvent(string word)
    {
        // A turn with an empty word sends no turn event.
        if (string.IsNullOrEmpty(word))
            return;

        FirebaseEvents.FireFirebaseEvent(FirebaseEvents.TURN_PLAY);
    }

    private void FireGameStartedFirebaseEvent()
    {
        FirebaseEvents.FireFirebaseEvent(FirebaseEvents.GAME_START);

    }

    public void SetTotalSwapUsed()
    {
        // Updates the backing field directly, then saves locally without a server sync.
        totalSwapsUsed++;
        EngagementMetrics.Instance.OnSwapUsed();

        //Fire Quest Events
        QuestEvents.RaiseOnAnyQuestTaskActionDone();

        PSGameUtil.RequestSaveContent(this);
    }

    public void SetTotalSkipsUsed()
    {
        // Goes through the setter, so the fifth skip also moves the initial rack index.
        TotalSkipsUsed++;
        PSGameUtil.RequestSaveContent(this);
    }

    /// <summary>
    /// Expects the finished game in args[0] and, optionally, whether it was won in args[1]. Totals
    /// are updated first, then the FTUE game count, and the streak only if the game is over and a
    /// bool was supplied.
    /// </summary>
    private void OnMultiplayerGameCompleted(params object[] args)
    {
        MultiPlayerGame mp = null;

        if (args.Length > 0 && args[0] is MultiPlayerGame)
        {
            mp = args[0] as MultiPlayerGame;
            UpdateGameCompleteParameters(mp);

            if(mp.IsFTUEGame)
            {
                _ftueMpGamesCount++;

                // When the count reaches the maximum, "ftueGamesCompleted" is set; counts above it
                // keep re-setting the same flag.
                if(_ftueMpGamesCount >= MAX_FTUE_MP_GAMES_ALLOWED)
                {
                    FTUEManager.Instance.SetFTUEPlayed("ftueGamesCompleted");
                }
            }
        }

        if (mp != null && mp.GameOver)
        {
            if (args.Length > 1 && args[1] is bool)
            {
                var withWon = (bool) args[1];
                UpdateGameStreak(mp, withWon);
            }
        }
    }

    public void OnPhotoUploaded(params object[] args)
    {
        // Expects path, picture type and a save flag; with fewer than three arguments nothing
        // changes.
        if(args.Length >=3) {
            string path = (string) args[0];
            Game.ProfilePicType type = (Game.ProfilePicType) args[1];
            bool shouldSave = (bool) args[2];

            uploadPhotoInProgress = false;
            UploadPhoto = false;
            // Non-custom types record the type and time at once; a custom picture is applied only
            // when shouldSave is true, which also tracks it, raises the profile change and marks
            // "ProfilePicUploadedOnce".
            if (type != Game.ProfilePicType.CUSTOM)
            {
                LastProfilePicSyncTime = PSUtil.GetCurrentTimestamp();
                ProfilePicTypeSet = type;
            }
            else if (shouldSave)
            {
                LocalProfilePicPath = path;
                LastProfilePicSyncTime = PSUtil.GetCurrentTimestamp();
                UploadPhoto = false;
                ProfilePicTypeSet = ProfilePicType.CUSTOM;

                Track.TrackCounter("dialog", "", "", "profile_pic_uploaded", "", "", "", "", "");
                Track.TrackCounter("dialog", "", "", "edit_profile", "gallery_pic", "success", "", "", "");
                ProfileData profile = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId);
                GameEvents.RaiseOnProfileDataChanged(profile);

                if (FTUEManager.Instance != null && !FTUEManager.Instance.isFTUEPlayed("ProfilePicUploadedOnce"))
                {
                    FTUEManager.Instance.SetFTUEPlayed("ProfilePicUploadedOnce");
                }
            }

            // Sync and save are requested in every branch, including a custom picture that was not
            // saved.
            PSGameUtil.RequestedSyncToServer(this);
            PSGameUtil.RequestSaveContent(this);
        }
    }

    private void OnTurnPlayedInDbhSpGame()
    {
        // Mirrors UpdateTurnParameters without the score, average, best word or Firebase turn
        // event.
        TotalTurnCount++;
        EngagementMetrics.Instance.OnTurnPlayed();

        PSEngineEvents.RaiseSyncToServer(this, false, "none");
        PSGameUtil.RequestSaveContent(this);

        SendAdjustEventsForTurnPlayed(_totalTurnCount);

        //Update Quest
        QuestEvents.RaiseOnAnyQuestTaskActionDone();
    }

    private void OnDbhSpGameCompleted()
    {
        // Each Dbh completion adds to TotalGamesPlayed through DbhTotalGamesCompleted and is also
        // counted as a bingo game.
        DbhTotalGamesCompleted++;

        BingoGames++;

        PSEngineEvents.RaiseSyncToServer(this, false, "none");
        PSGameUtil.RequestSaveContent(this);

        //Update Quest
        QuestEvents.RaiseOnAnyQuestTaskActionDone();
    }

    #region Open Search Data Operation
    private void OnAllEntitiesRead(params object[] args)
    {
        // Entity load, profile changes and login completion all send the same mini profile to the
        // server.
        AddOrUpdateDataInOpenSearch();
    }

    private void OnProfileDataChanged(ProfileData pd)
    {
        AddOrUpdateDataInOpenSearch();
    }

    private void OnLoginflowComplete(object[] args)
    {
        AddOrUpdateDataInOpenSearch();
    }

    private void AddOrUpdateDataInOpenSearch()
    {
        // Without a SyncId nothing is sent.
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId)) {
            return;
        }

        JSONObject prepareData = new JSONObject();
        JSONObject jsonData = new JSONObject();
        // The mini profile is stringified under miniProfile and sent with action
        // addUserOpenSearch.
        jsonData.AddField("miniProfile", PSUtil.StringifyInnerJson(GetMiniProfile()));
        prepareData.AddField("d", jsonData);
        prepareData.AddField("c", Constants.NetworkController.game.ToString());
        prepareData.AddField("a", Constants.ActionController.addUserOpenSearch.ToString());
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, prepareData, true);
    }

    public JSONObject GetMiniProfile()
    {
        JSONObject data = new JSONObject();

        // A public subset of the stats; numbers are added as numbers here, while GetGameData
        // writes strings.
        data.AddField(SYNCID, UserWrapper.Instance.SyncId);
        data.AddField(NAME, Name);
        data.AddField(FIRST_NAME, FirstName);
        data.AddField(FB_ID, FbId);
        data.AddField(LAST_SYNC, LastSync);
        data.AddField(PROFILE_PIC_NAME, ProfilePicName);
        data.AddField(Game.PROFILE_PIC_TYPE_SET, ProfilePicTypeSet.ToString());
        data.AddField(PROFILE_PIC_FRAME_NAME, ProfilePicFrameName);

        data.AddField(Game.AVERAGE_WORD_SCORE, AvgWordScore);
        data.AddField(Game.AVERAGE_GAME_SCORE, AvgGameScore);
        data.AddField(Game.TOTAL_LOSSES, TotalLosses);
        data.AddField(Game.TOTAL_WINS, TotalWins);
        data.AddField(Game.TOTAL_TURN_COUNT, TotalTurnCount);
        data.AddField(Game.BEST_WORD_SCORE, BestWordScore);
        // Reads the backing field directly, so the device-country fallback in the Country getter
        // is not applied.
        data.AddField(Game.COUNTRY, country);

        return data;
    }
    #endregion
}
