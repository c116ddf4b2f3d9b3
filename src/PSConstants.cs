/*
 * Shared constants for the app: environment names and service endpoints, time spans, experiment
 * variant and client platform ids, game ids, local file names, request keys with controller and
 * action names, and tracking labels. Most are compile-time constants. The login endpoints are
 * static properties that choose staging or production through PSUtil.IsStagingOrDevEnvironment
 * each time they are read.
 */
using System.Collections.Generic;

public class PSConstants
{
    public const string STAGING = "staging";
    public const string PROD = "production";
    public const string DEV = "dev";

    /// <summary>
    /// Fixed at compile time to the staging name; a change needs a rebuild, since const values are
    /// copied into the code that uses them.
    /// </summary>
    public const string ENV = STAGING;

    public const string PING_URL = "https://site.example/ps_core_web/ping";

    public const string LOGIN_SERVER_LOGIN_STAGING = "https://staging.gameservice.example/id/login";
    public const string LOGIN_SERVER_LOGIN_PROD = "https://prod.gameservice.example/id/login";
    /// <summary>
    /// Evaluated on every read, so it follows PSUtil.IsStagingOrDevEnvironment at runtime; as a
    /// property it cannot be used where a const is required.
    /// </summary>
    public static string LOGIN_SERVER_LOGIN => PSUtil.IsStagingOrDevEnvironment()
        ? LOGIN_SERVER_LOGIN_STAGING
        : LOGIN_SERVER_LOGIN_PROD;

    public const string LOGIN_SERVER_REST_PROD = "https://prod.gameservice.example/login/rest";
    public const string LOGIN_SERVER_REST_STAGING = "https://staging.gameservice.example/login/rest";

    /// <summary>
    /// Same staging or production choice as LOGIN_SERVER_LOGIN, made on each read.
    /// </summary>
    public static string LOGIN_SERVER_REST => PSUtil.IsStagingOrDevEnvironment()
        ? LOGIN_SERVER_REST_STAGING
        : LOGIN_SERVER_REST_PROD;

    public const string TRACKING_SERVER = "https://track.gameservice.example/tracking/rest";

    public const string PIPELINE_SERVER = "https://track.gameservice.example/tracking/pipeline";

    /// <summary>
    /// Time spans in seconds: an hour is 3600, half an hour 1800 and half a day 43200.
    /// </summary>
    public const int SECONDS_IN_HOUR = 3600;
    public const int SECONDS_IN_DAY = 86400;
    /// <summary>
    /// Refers to DAYS_IN_WEEK, declared below, which const allows: 86400 × 7 = 604800.
    /// </summary>
    public const int SECONDS_IN_WEEK = SECONDS_IN_DAY * DAYS_IN_WEEK;
    public const int SECONDS_IN_HALF_HOUR = 1800;
    public const int SECONDS_IN_HALF_DAY = 43200;
    /// <summary>
    /// Three days: 3 × 86400 = 259200.
    /// </summary>
    public const int SECONDS_IN_THREE_DAYS = 259200;
    public const int SECONDS_IN_MINUTES = 60;

    /// <summary>
    /// 24 × 60 = 1440.
    /// </summary>
    public const int MINUTES_IN_DAY = 1440;

    public const int DAYS_IN_WEEK = 7;

    /// <summary>
    /// One minute in milliseconds: 60 × 1000.
    /// </summary>
    public const int TIME_MINUTE_MS = 60000;

    /// <summary>
    /// Variant numbers, with 0 as the control group and 1 through 8 as the variants.
    /// </summary>
    public const int EXP_VAR_CONTROL = 0;
    public const int EXP_VAR_1 = 1;
    public const int EXP_VAR_2 = 2;
    public const int EXP_VAR_3 = 3;
    public const int EXP_VAR_4 = 4;
    public const int EXP_VAR_5 = 5;
    public const int EXP_VAR_6 = 6;
    public const int EXP_VAR_7 = 7;
    public const int EXP_VAR_8 = 8;

    /// <summary>
    /// Platform ids: -1 for unknown, then 0 through 4.
    /// </summary>
    public const int CLIENT_UNKNOWN = -1;
    public const int CLIENT_ANDROID = 0;
    public const int CLIENT_IOS = 1;
    public const int CLIENT_AMAZON = 2;
    public const int CLIENT_FACEBOOK = 3;
    public const int CLIENT_MAC_OS = 4;

    public const string CLIENT_NAME_ANDROID = "Android";
    public const string CLIENT_NAME_IOS = "iOS";

    public const int WIDTH_HIGH_RES = 1080;
    public const int HEIGHT_HIGH_RES = 1280;
    public const int PROCESSOR_FREQUENCY_HIGH_RES = 1200;

    /// <summary>
    /// Numeric game ids; they are neither contiguous nor in declaration order, so refer to them by
    /// name.
    /// </summary>
    public const int WORD_WARS_GAME_ID = 10;
    public const int WORD_TREK_GAME_ID = 4;
    public const int WORD_TRIP_GAME_ID = 9;
    public const int CROSSWORD_JAM_GAME_ID = 11;
    public const int WORD_BLISS_GAME_ID = 14;
    public const int DTC_GAME_ID = 8;
    public const int SOLITAIRE_GAME_ID = 16;
    public const int GUESS_UP_GAME_ID = 12;
    public const int WORD_PLANET_GAME_ID = 15;
    public const int CROSSWORD_EXPLORER_GAME_ID = 17;

    /// <summary>
    /// Local data file names; all but the leaderboard config end in .dat.
    /// </summary>
    public const string FILE_USER_INFO = "playerInfo.dat";
    public const string FILE_GAME_DATA = "gameInfo.dat";
    public const string FILE_EXP_DATA = "expinfo.dat";
    public const string FILE_RUNTIME_DATA = "runtime.dat";
    public const string FILE_MP_GAME_DATA = "mpGameInfo.dat";
    public const string FILE_SOLO_MP_GAME_DATA = "solompGameInfo.dat";
    public const string FILE_BOT_NOTIF_DATA = "botNotifGameData.dat";
    public const string FILE_SCHEDULE_DATA = "scheduleNotifData.dat";
    public const string FILE_FRIENDS_DATA = "friendsData.dat";
    public const string PROFILE_DATA = "profileData.dat";
    public const string FILE_IMAGE_DATA = "imageData.dat";
    public const string FILE_DYNAMIC_LINKS = "dynamicLinks.dat";
    public const string FILE_VERSUS_STATS = "vsStats.dat";
    public const string FILE_TRACKING = "track.dat";
    public const string FILE_LEADERBOARD_DATA = "classicleaderboard.dat";
    public const string FILE_LEADERBOARD_CONFIG = "classiclbConfig.cfg";
    public const string FILE_MOTD_DATA = "motd.dat";
    public const string FILE_GAME_ICON_DATA = "gameIconData.dat";

    public const string PLAYERPREF_INTERNAL_PATH = "INTERNAL_PATH";

    public const string TRACK_DEVICE_DAU = "device_dau";

    /// <summary>
    /// Static readonly dictionary built once when the type initializes; lookups go by the key
    /// string.
    /// </summary>
    public static readonly Dictionary<string, string> ENCRYPTION_KEY_IV_MAP = new Dictionary<string, string>()
    {
        {"ENCRYPTION_KEY_PLACEHOLDER_1", "ENCRYPTION_IV_PLACEHOLDER_1"},
        {"ENCRYPTION_KEY_PLACEHOLDER_2", "ENCRYPTION_IV_PLACEHOLDER_2"},
        {"ENCRYPTION_KEY_PLACEHOLDER_3", "ENCRYPTION_IV_PLACEHOLDER_3"},
    };

    public const string UNITY_ENGINE_ENCRYPTION_CODE = "2";

    public const string ENTITLEMENT_FILE_PATH = "Entitlements.entitlements";

    public const int GENERIC_SYNC_INTERVAL = 10;

    /// <summary>
    /// Single-letter names for the action, controller, data and success fields.
    /// </summary>
    public const string ACTION = "a";
    public const string CONTROLLER = "c";
    public const string DATA = "d";
    public const string SUCCESS = "s";

    /// <summary>
    /// Controller names; CONTROLLER_NONE has the same text as ACTION_NONE.
    /// </summary>
    public const string CONTROLLER_NONE = "none";
    public const string CONTROLLER_USER = "user";
    public const string CONTROLLER_EXPERIMENT = "exp";
    public const string CONTROLLER_RUNTIME = "runtime";
    public const string CONTROLLER_TRACK = "track";
    public const string CONTROLLER_DAU_MAPPING = "dau_mapping";
    public const string CONTROLLER_IP = "ip";

    /// <summary>
    /// ACTION_NONE is the default actionController of SyncToServer and RegisterComponent in the
    /// data managers, and JobLoginSync passes it when forcing a sync.
    /// </summary>
    public const string ACTION_NONE = "none";
    public const string ACTION_SYNC = "sync";
    public const string ACTION_SAVE = "save";
    public const string ACTION_UPDATE = "update";
    public const string ACTION_FETCH = "fetch";
    public const string ACTION_FETCH_TIME = "fetchTime";
    public const string ACTION_UPDATE_SYNC_ID = "updateSyncId";
    public const string ACTION_DAILY_PING2 = "dailyPing2";
    public const string ACTION_LOGIN2 = "login2";
    public const string ACTION_PRIVACY = "privacy";
    public const string ACTION_PING = "ping";

    /// <summary>
    /// Key names for the first-launch flag and its time.
    /// </summary>
    public const string PLAYERPREF_KEY_USER_FIRST_LAUNCH = "FIRST_LAUNCH";
    public const string PLAYERPREF_KEY_USER_FIRST_LAUNCH_TIME = "LAUNCH_TIME";

    // TRACKING STRINGS
    public const string TRACK_ACCEPT = "accept";
    public const string TRACK_BACK_BUTTON = "back_btn";
    public const string TRACK_CASH = "cash";
    public const string TRACK_CLICK = "click";
    public const string TRACK_CLOSE = "close";
    public const string TRACK_COLLECT = "collect";
    public const string TRACK_DAU = "dau";
    /// <summary>
    /// Same text as the "debug" literal that JobLoginSync passes to Track.TrackCounter.
    /// </summary>
    public const string TRACK_DEBUG = "debug";
    public const string TRACK_DIALOG = "dialog";
    public const string TRACK_DEVICE = "device";
    public const string TRACK_EARN = "earn";
    public const string TRACK_END = "end";
    public const string TRACK_EXPERIMENT = "experiment";
    public const string TRACK_FAIL = "fail";
    public const string TRACK_FPS = "fps";
    public const string TRACK_GDPR = "gdpr";
    public const string TRACK_HOME = "home";
    public const string TRACK_LENGTH = "length";
    public const string TRACK_LOADTIME = "loadtime";
    public const string TRACK_MAIN = "main";
    public const string TRACK_MEMORY = "memory";
    public const string TRACK_NETWORK = "network";
    public const string TRACK_PERF = "perf";
    public const string TRACK_PLAY = "play";
    public const string TRACK_PRIVACY_POLICY = "privacy_policy";
    public const string TRACK_PURCHASE = "purchase";
    public const string TRACK_RESUME = "resume";
    public const string TRACK_SESSION = "session";
    public const string TRACK_SPEND = "spend";
    public const string TRACK_START = "start";
    public const string TRACK_SUCCESS = "success";
    public const string TRACK_TERMS_OF_SERVICE = "terms_of_service";
    public const string TRACK_VIEW = "view";
    public const string TRACK_NETWORK_ERROR = "network_error";
    public const string TRACK_RESPONSE_ERROR = "response_error";

    /// <summary>
    /// Aliases of the TRACK_ values above, so changing a TRACK_ value changes these too.
    /// </summary>
    public const string TRACKING_F_SESSION = TRACK_SESSION;
    public const string TRACKING_F_USER = "user";
    public const string TRACKING_F_PUSH = "push";
    public const string TRACKING_F_DEBUG = TRACK_DEBUG;
    public const string TRACKING_ACT_CLICK = TRACK_CLICK;
    public const string TRACKING_ACT_APP_LAUNCH = "app_launch";
    public const string TRACKING_ACT_APP_PAUSE = "app_pause";
    public const string TRACKING_ACT_APP_RESUME = "app_resume";
    public const string TRACKING_ATPN_INGAME = "ingame";
    public const string YOUR_TURN_LENGTH = "your_turn";
    public const string NEXT_GAME_LENGTH = "next_game";
    public const string FTUE_TRACKING_F = "ftue";
    public const string FTUE_STEP_4_ACT = "step_4";
    public const string FTUE_GAME_START_TRACK = "game_start";
    public const string FB_CONNECT_ACTION_TRACK = "fb_connect";
    // TRACKING STRINGS

    public const string EMPTY_STRING = "";
    public const string TRUE_STRING = "true";
    /// <summary>
    /// Alias of PING_URL, so both always hold the same address.
    /// </summary>
    public const string IOS_INTERNET_CHECK_URL = PING_URL;

    /// <summary>
    /// Fully qualified Java class name for the Android side.
    /// </summary>
    public const string ANDROID_CLASS_PSUTIL = "in.obsario.common.PSUtil";

    /// <summary>
    /// Marker names for loading stages, from start through entity init and read to completion.
    /// </summary>
    public const string PS_PROFILE_LOAD_START = "load_start";
    public const string PS_PROFILE_ENTITIES_INIT = "entities_init";
    public const string PS_PROFILE_ENTITIES_READ = "entities_read";
    public const string PS_PROFILE_LOAD_COMPLETE = "load_complete";
}
