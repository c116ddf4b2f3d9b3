/*
 * Holds shared constants: server and config addresses, storage folder names, gameplay limits, time
 * spans, experiment variant aliases, tracking words, colour maps, and the enums whose member names
 * are sent to the server as controller and action. Most members are compile-time constants.
 * GAME_SERVER is a property evaluated on every read, so it follows the environment check at that
 * moment. Because the enum names are sent as text, renaming a member changes what goes over the
 * network.
 */
using System.Collections.Generic;
using UnityEngine;

public class Constants
{
    /// <summary>
    /// The two environments' game server bases; GAME_SERVER chooses between them.
    /// </summary>
    public const string GAME_SERVER_STAGING = "https://staging.gameservice.example/wordon/rest";
    public const string GAME_SERVER_PROD = "https://prod.gameservice.example/wordon/rest";
    /// <summary>
    /// The game server follows the same environment check as the login server in PSConstants.
    /// </summary>
    public static string GAME_SERVER => PSUtil.IsStagingOrDevEnvironment()
        ? GAME_SERVER_STAGING
        : GAME_SERVER_PROD;

    public const string GAME_SERVER_UPLOAD = "https://storage.example/upload";
    public const string RUNTIME_DOWNLOAD_URL = "https://config.example/misc_web_server/wordon/configs/staging/runtime.json";
    /// <summary>
    /// The {SyncId} token marks where a user's sync id goes in the path, giving one config file per
    /// user.
    /// </summary>
    public const string RUNTIME_DOWNLOAD_USER_LEVEL_URL = "https://config.example/misc_web_server/wordon/configs/staging/userLevel/{SyncId}.json";
    public const string LEADERBOARD_CONFIG_URL = "https://config.example/misc_web_server/wordon/configs/staging/leaderboardConfig.json";

    /// <summary>
    /// Folder names for the kinds of stored content; WORD_ON_S3_BOT_STATS_FOLDER belongs to the
    /// same set despite its different prefix.
    /// </summary>
    public const string S3_PROFILE_PIC_FOLDER = "profile_pics";
    public const string S3_DBH_SCREENSHOT_FOLDER = "dbh_screenshots";
    public const string S3_VERSUS_STATS_FOLDER = "versus_stats";
    public const string WORD_ON_S3_BOT_STATS_FOLDER = "bot_stats";

    /// <summary>
    /// Firebase realtime database node under which each player's game updates are pushed.
    /// </summary>
    public const string MPGAME_DB = "mpGames";

    /// <summary>
    /// Public keys (lower-case hex) that the certificate check accepts.
    /// </summary>
    public static readonly List<string> SERVER_PUBLIC_KEYS = new List<string>()
    {
        "server_public_key_placeholder",
    };

    /// <summary>
    /// Lower-case words a player name may not contain.
    /// </summary>
    public static readonly HashSet<string> SWEAR_WORDS = new HashSet<string>
    {
        "arse", "ass", "asshole", "bastard", "bitch", "bollocks", "crap", "cunt", "damn", "dick", "fuck", "fucker",
        "fucking", "motherfucker", "piss", "prick", "shit", "slut", "twat", "wanker", "whore",
    };

    /// <summary>
    /// Shared read-only vectors; VECTOR_CENTER is the middle point in normalised 0..1 coordinates.
    /// </summary>
    public static readonly Vector3 VECTOR3_ZERO = Vector3.zero;
    public static readonly Vector3 VECTOR3_ONE = Vector3.one;
    public static readonly Vector2 VECTOR_CENTER = new Vector2(0.5f, 0.5f);

    /// <summary>
    /// Game limits: 5 rounds a game and up to 7 tiles in a row.
    /// </summary>
    public const int MAX_GAME_ROUNDS = 5;
    public const int MAX_ROW_LENGTH = 7;
    public const int FIVE_LETTER_WORD = 5;
    public const int TOP_N_WORDS = 5;
    public const int TOP_N_WORDS_FIVE_LETTER = 10;
    public const int FB_CONNECT_COINS_COUNT = 100;
    public const int PLAYABLE_WORD_PROMPT_SHOW_TURN_INTERVAL_1 = 10;
    public const int PLAYABLE_WORD_PROMPT_SHOW_TURN_INTERVAL_2 = 20;

    /// <summary>
    /// Time spans in seconds; twentyFourHoursInSeconds is a long (24 × 3600 = 86400), so sums with
    /// long timestamps stay in long arithmetic.
    /// </summary>
    public const int SECONDS_IN_A_MINUTE = 60;
    public const int SECONDS_IN_AN_HOUR = 3600;
    public const long twentyFourHoursInSeconds = 86400L;

    /// <summary>
    /// These alias the shared experiment variant values, so that a check can read as variant ==
    /// EXP_SOLO_CONTROL. Both control aliases hold the same value, EXP_VAR_CONTROL, and the popup
    /// interruptions alias is the first test variant.
    /// </summary>
    public const int EXP_MORE_GAMES_CONTROL = PSConstants.EXP_VAR_CONTROL;
    public const int EXP_SOLO_CONTROL = PSConstants.EXP_VAR_CONTROL;
    public const int EXP_POPUP_INTERRUPTIONS_TEST = PSConstants.EXP_VAR_1;

    /// <summary>
    /// Daily bingo hunt board (DbhSpGame): one row a round, the plain slots of
    /// DbhDataManager.GAMEBOARD_GRID.
    /// </summary>
    public const string DEFAULT_GRID_LAYOUT = DbhDataManager.GAMEBOARD_GRID;
    public const string SEMICOLON_STR = ";";
    public const string SINGLE_SPACE = " ";
    public const string ROUND = "Round";
    public const string OF = "of";
    public const string GAME_TYPE_DAILY_BINGO_HUNT = "dbh";
    public const string GAME_NO_GAME_ID = "noGameId";
    public const string GAMEBOARD_COMMON_ASSET_BUNDLE_NAME = "gameboardcommon";

    /// <summary>
    /// TIME_TOKEN is the token replaced inside MORE_VIDEOS_IN_TIME_MSG;
    /// CONTEXTUAL_PROMPT_MAX_WORD_LENGTH uses its own {length} token, which TIME_TOKEN does not
    /// cover.
    /// </summary>
    public const string TIME_TOKEN = "{time}";
    public const string MORE_VIDEOS_IN_TIME_MSG = "More videos in {time}";
    public const string CONTEXTUAL_PROMPT_MAX_WORD_LENGTH = "Words can be at most {length} letters long";

    /// <summary>
    /// Maps each no-ads package type to the text sent in tracking. A lookup through the indexer
    /// throws KeyNotFoundException for a type missing here, so a new NoAdsPackageType needs an
    /// entry.
    /// </summary>
    public static readonly Dictionary<NoAdsPackageType, string> PACKAGE_TYPE_TO_TRACK_C = new Dictionary<NoAdsPackageType, string>()
    {
        { NoAdsPackageType.None, "none" },
        { NoAdsPackageType.Basic, "basic" },
        { NoAdsPackageType.Discounted, "discounted" },
        { NoAdsPackageType.BasicPlusCoins, "basic_coins" },
        { NoAdsPackageType.DiscountedPlusCoins, "discounted_coins" },
    };

    /// <summary>
    /// Tile background colour per score multiplier: white for NONE, light blue for DL, deeper blue
    /// for TL, pink for DW and red for TW.
    /// </summary>
    public static readonly Dictionary<ScoreMultiplier, Color> smTileColorMap = new Dictionary<ScoreMultiplier, Color>()
    {
        { ScoreMultiplier.NONE, new Color(1f, 1f, 1f, 1f) },
        { ScoreMultiplier.DL, new Color(0.55f, 0.8f, 1f, 1f) },
        { ScoreMultiplier.TL, new Color(0.2f, 0.5f, 0.95f, 1f) },
        { ScoreMultiplier.DW, new Color(1f, 0.7f, 0.75f, 1f) },
        { ScoreMultiplier.TW, new Color(0.9f, 0.25f, 0.3f, 1f) },
    };

    /// <summary>
    /// Icon colour per multiplier: NONE has alpha 0, so its icon is fully transparent, and every
    /// other multiplier is opaque white.
    /// </summary>
    public static readonly Dictionary<ScoreMultiplier, Color> smIconColorMap = new Dictionary<ScoreMultiplier, Color>()
    {
        { ScoreMultiplier.NONE, new Color(1f, 1f, 1f, 0f) },
        { ScoreMultiplier.DL, new Color(1f, 1f, 1f, 1f) },
        { ScoreMultiplier.TL, new Color(1f, 1f, 1f, 1f) },
        { ScoreMultiplier.DW, new Color(1f, 1f, 1f, 1f) },
        { ScoreMultiplier.TW, new Color(1f, 1f, 1f, 1f) },
    };

    /// <summary>
    /// Server controllers ("c" of a request); the names are sent as they are.
    /// </summary>
    public enum NetworkController
    {
        user,
        game,
        mpGame,
        exp,
        runtime,
        /// <summary>
        /// runtime and Runtime are separate members, and since names are sent as they are, they
        /// send different text.
        /// </summary>
        Runtime,
        track,
        profileData,
        friends,
        leaderboard,
        dictionary,
        wotd,
        chat,
        dailyBingoHunt,
        inventory,
        support,
        search,
    }

    /// <summary>
    /// Server actions ("a" of a request); the names are sent as they are and replies are parsed
    /// back into them. none is first, so an unknown name parses to none.
    /// </summary>
    public enum ActionController
    {
        none,
        noop,
        start,
        startV2,
        save,
        sync,
        fetchAndUpdate,
        fetchGame,
        fetchGameV2,
        getGame,
        getGameV2,
        updateGame,
        updateGameV2,
        completeGame,
        completeGameV2,
        completedGames,
        openGames,
        openGamesV2,
        allocate,
        multipleAllocate,
        randomPlayers,
        nudge,
        gur,
        startSoloMpGame,
        updateSoloMpGame,
        completeSoloMpGame,
        fetchSoloMpGame,
        syncLeaderboardData,
        fetchleaderboardData,
        fetchAllFriendsData,
        fetchInGameFriends,
        addFriend,
        getProfilesFromRefIdSet,
        getLastSyncFromRefIdSet,
        getSingleOnlineStatus,
        searchUser,
        addUserOpenSearch,
        searchForLoginData,
        sendChatNotif,
        addMutedPlayers,
        removeMutedPlayers,
        fetchMutedPlayers,
        startDailyBingoHuntGame,
        updateDailyBingoHuntGame,
        fetchDailyBingoHuntGame,
        saveDailyBingoHuntData,
        fetchDailyBingoHuntData,
        downloadDailyBingoHuntConfig,
        fetchInventoryData,
        saveInventoryData,
        SupportMailV1,
    }

    /// <summary>
    /// Plain string counterparts used directly as text, separate from the ActionController enum.
    /// </summary>
    public static class NetworkAction
    {
        public const string none = "none";
        public const string sync = "sync";
        public const string update = "update";
        public const string no_update = "no_update";
    }

    /// <summary>
    /// Kinds of game action events; each member names what completed or was pressed, most of them a
    /// popup closing.
    /// </summary>
    public enum GameActionType
    {
        OnActionComplete,
        OnButtonPressed,
        OnAnimationComplete,
        OnGameBoardPopupShowComplete,
        OnGameboardOptionsPopupClosed,
        OnDbhStreakPopupClosed,
        OnMiniStorePopupClosed,
        OnNoAdsPopupShowComplete,
        OnOpponentProfilePopupClosed,
        OnAdShownOnGameBoard,
        OnBingoFtuePopupClosed,
        OnChatScreenClosed,
        OnDictionaryPopupClosed,
        OnLeaderboardGratificationPopupClosed,
        OnMoreGamesPopupClosed,
        OnRoundIndicatorFtuePopupClosed,
        UnityOnNotifDataReceived,
    }

    /// <summary>
    /// The screen on which a prioritised popup is shown.
    /// </summary>
    public enum ShowPrioritisedPopupScreen
    {
        Homescreen,
        Gameboard,
    }

    /// <summary>
    /// Kinds of swap contextual prompt, recorded when one is shown.
    /// </summary>
    public enum SwapContextualPromptTypeShown
    {
        NoLetterSelected,
        TypeCor,
        TypeEnglishTightwords,
        TypeWordHandtekst,
    }

    /// <summary>
    /// The controller and route types share member names, so a value of one can be matched to the
    /// other by name.
    /// </summary>
    public enum FLUTTER_CONTROLLER_TYPE
    {
        contacts,
        matchmaking,
    }

    public enum FLUTTER_ROUTE_TYPE
    {
        contacts,
        matchmaking,
    }

    /// <summary>
    /// Names of the two end-of-game action sequences, the normal end and the end by resignation.
    /// </summary>
    public static class ActionSequenceNameConstants
    {
        public const string END_GAME_SEQUENCE = "EndGameSequence";
        public const string END_GAME_RESIGN_SEQUENCE = "EndGameResignSequence";
    }

    /// <summary>
    /// Tracking words, each the text sent; empty is the blank field.
    /// </summary>
    public static class k
    {
        public const string empty = "";
        public const string main = "main";
        public const string footer = "footer";
        public const string game = "game";
        public const string store = "store";
        public const string no_ads = "no_ads";
        public const string promo_section = "promo_section";
        public const string view = "view";
        public const string click = "click";
        public const string close = "close";
        public const string tap_out_close = "tap_out_close";
        public const string buy = "buy";
        public const string dialog = "dialog";
        public const string earn = "earn";
        public const string free_coins = "free_coins";
        public const string ftue = "ftue";
        public const string screen_11 = "screen_11";
        public const string step_3 = "step_3";
    }

    /// <summary>
    /// Counter tracking words. Several of them repeat values found in k and TrackCounterActions, so
    /// changing one copy leaves the others still sending the old text.
    /// </summary>
    public static class NomenclatureCounter
    {
        public const string game = "game";
        public const string view = "view";
        public const string back = "back";
        public const string end = "end";
        public const string hint = "hint";
        public const string play = "play";
        public const string move = "move";
        public const string store = "store";
        public const string dialog = "dialog";
        public const string rack_assign = "rack_assign";
        public const string word_tap = "word_tap";
    }

    /// <summary>
    /// Type field of counter tracking events.
    /// </summary>
    public static class TrackCounterTypes
    {
        public const string COUNTER_TRACK_TYPE_GAME = "game";
        public const string COUNTER_TRACK_TYPE_DIALOG = "dialog";
        public const string COUNTER_TRACK_TYPE_FTUE = "ftue";
        public const string COUNTER_TRACK_TYPE_GRATIFICATION = "gratification";
    }

    /// <summary>
    /// Action field of counter tracking events.
    /// </summary>
    public static class TrackCounterActions
    {
        public const string COUNTER_TRACK_ACTION_VIEW = "view";
        public const string COUNTER_TRACK_ACTION_BACK = "back";
        public const string COUNTER_TRACK_ACTION_BINGO = "bingo";
        public const string COUNTER_TRACK_ACTION_GHOST_TILE = "ghost_tile";
        public const string COUNTER_TRACK_ACTION_HOW_TO_PLAY = "how_to_play";
        public const string COUNTER_TRACK_ACTION_MAX_LENGTH_PROMPT = "max_length_prompt";
        public const string COUNTER_TRACK_ACTION_OPPONENTS_BOARD = "opponents_board";
        public const string COUNTER_TRACK_ACTION_PLAY_PROMPT = "play_prompt";
        public const string COUNTER_TRACK_ACTION_POWERUP_USE = "powerup_use";
        public const string COUNTER_TRACK_ACTION_RECALL = "recall";
        public const string COUNTER_TRACK_ACTION_SCORE_PROMPT = "score_prompt";
        public const string COUNTER_TRACK_ACTION_SHUFFLE = "shuffle";
        public const string COUNTER_TRACK_ACTION_SPEND = "spend";
        public const string COUNTER_TRACK_ACTION_STEP_4 = "step_4";
        public const string COUNTER_TRACK_ACTION_WORD_TAP = "word_tap";
        public const string COUNTER_TRACK_LABEL_SWAP = "swap";
    }

    /// <summary>
    /// Label field of counter tracking events; the swap labels split swaps into free and paid ones.
    /// </summary>
    public static class TrackCounterLabels
    {
        public const string COUNTER_TRACK_LABEL_SWAP = "swap";
        public const string COUNTER_TRACK_LABEL_FREE_SWAP = "free_swap";
        public const string COUNTER_TRACK_LABEL_PAID_SWAP = "paid_swap";
        public const string COUNTER_TRACK_LABEL_SOLO_SERIES = "solo_series";
    }

    /// <summary>
    /// Page and value fields of counter tracking, each with a single entry.
    /// </summary>
    public static class TrackCounterPages
    {
        public const string COUNTER_TRACK_PAGE_GAME_VIEW = "game_view";
    }

    public static class TrackCounterValues
    {
        public const string COUNTER_TRACK_VALUE_SOLO = "solo";
    }

    /// <summary>
    /// Powerup type text; it is the same "swap" as the swap tracking label.
    /// </summary>
    public static class PowerupTypes
    {
        public const string POWERUP_TYPE_SWAP = "swap";
    }

    /// <summary>
    /// Analytics event fields grouped by field: category, action and label.
    /// </summary>
    public static class Analytics
    {
        public static class EventCategory
        {
            public const string DIALOG = "dialog";
        }

        public static class Action
        {
            public const string PU_SUGGEST = "pu_suggest";
            public const string TYPE_COR = "type_cor";
            public const string TYPE_ENGLISH = "type_english";
            public const string TYPE_WORD = "type_word";
        }

        public static class LabelVariant1
        {
            public const string View = "view";
        }
    }
}
