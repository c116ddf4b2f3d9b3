/*
 * Holds the quest feature's fixed values: environment names, quest status codes, and lookup tables
 * keyed by quest type. Two tables give each type an icon sprite name, and a third gives its
 * ordered click-action keys. A fourth table turns each action key into a PascalCase action name.
 * The dictionaries are public static fields, not constants, so any code can change their contents
 * at run time.
 */
using System.Collections.Generic;

public class QuestConstants
{
    public const string QUEST_PROD = "prod";
    public const string QUEST_STAGING = "staging";
    
    public const int MINIMUM_QUEST_PAYOUT = -1;
    public const int QUEST_ROUND_OFF = -1;
    public const string BASE_QUEST_FILE = "wordon_quests.json";
    public const string QUEST_RUNTIME = "sytezo_qc_ab_";
    public const string QUEST_EXPERIMENT_VARIANT = "qc_ab";
    public const string USE_SWAP_QUEST = "useSwap";
    
    /// <summary>
    /// The six quest states are plain ints numbered 0 through 5, not an enum, so a status
    /// comparison has to use these constants to stay consistent.
    /// </summary>
    public const int QUEST_NOT_STARTED = 0;
    public const int QUEST_STARTED = 1;
    public const int QUEST_COMPLETED = 2;
    public const int QUEST_CLAIMED = 3;
    public const int QUEST_COMPLETED_BEFORE_START = 4;
    public const int QUEST_FAILED = 5;
    
    /// <summary>
    /// Has one entry for each of the 17 quest types. installGame maps to an empty string. Each
    /// daily type shares the sprite of its lifetime counterpart: dailyQuestsPlayMoves and playMoves
    /// both use qc_8, dailyQuestsUseSwaps and useSwap both use qc_7, and dailyQuestsWinGames and
    /// winGame both use qc_6.
    /// </summary>
    public static Dictionary<QuestTypes, string> QUEST_TYPE_TO_SPRITE_MAP = new Dictionary<QuestTypes, string> {
        { QuestTypes.achieveBingo, "qc_5" },
        { QuestTypes.fbConnect, "fb" },
        { QuestTypes.installGame, "" },
        { QuestTypes.playMoves, "qc_8" },
        { QuestTypes.purchaseCoins, "qc_9" },
        { QuestTypes.useSwap, "qc_7" },
        { QuestTypes.winGame, "qc_6" },
        { QuestTypes.chatWithFriend, "qc_4" },
        { QuestTypes.completeModGame, "qc_11" },
        { QuestTypes.completeQuickGame, "qc_10" },
        { QuestTypes.inviteFbMessenger, "messenger" },
        { QuestTypes.playConsecutiveDays, "qc_1" },
        { QuestTypes.completeGameInTime, "qc_3" },
        { QuestTypes.dailyQuestsPlayMoves, "qc_8" },
        { QuestTypes.dailyQuestsUseSwaps, "qc_7" },
        { QuestTypes.dailyQuestsWinGames, "qc_6" },
        { QuestTypes.startGameInTime, "qc_2" },
    };
    
    /// <summary>
    /// Uses the same 17 keys as the first table but the Quest_Icon_ names. The two exceptions are
    /// installGame, which is still empty, and chatWithFriend, which keeps the first table's qc_4
    /// name. Daily types again share icons with their lifetime counterparts.
    /// </summary>
    public static Dictionary<QuestTypes, string> QUEST_TYPE_TO_SPRITE_MAP_V2 = new Dictionary<QuestTypes, string> {
        { QuestTypes.achieveBingo, "Quest_Icon_07" },
        { QuestTypes.fbConnect, "Quest_Icon_11" },
        { QuestTypes.installGame, "" },
        { QuestTypes.playMoves, "Quest_Icon_05" },
        { QuestTypes.purchaseCoins, "Quest_Icon_08" },
        { QuestTypes.useSwap, "Quest_Icon_01" },
        { QuestTypes.winGame, "Quest_Icon_02" },
        { QuestTypes.chatWithFriend, "qc_4" },
        { QuestTypes.completeModGame, "Quest_Icon_06" },
        { QuestTypes.completeQuickGame, "Quest_Icon_03" },
        { QuestTypes.inviteFbMessenger, "Quest_Icon_12" },
        { QuestTypes.playConsecutiveDays, "Quest_Icon_09" },
        { QuestTypes.completeGameInTime, "Quest_Icon_10" },
        { QuestTypes.dailyQuestsPlayMoves, "Quest_Icon_05" },
        { QuestTypes.dailyQuestsUseSwaps, "Quest_Icon_01" },
        { QuestTypes.dailyQuestsWinGames, "Quest_Icon_02" },
        { QuestTypes.startGameInTime, "Quest_Icon_04" },
    };

    /// <summary>
    /// Each list holds action keys in order. Most game-play types list openFirstGame before
    /// startQuickGame. dailyQuestsWinGames lists only startQuickGame, while chatWithFriend and
    /// playConsecutiveDays have empty lists. Every key used here has an entry in QUEST_ACTION_MAP.
    /// </summary>
    public static Dictionary<QuestTypes, List<string>> QUEST_TYPE_TO_CLICK_ACTION_MAP = new Dictionary<QuestTypes, List<string>> {
        { QuestTypes.achieveBingo, new List<string>(){ "openFirstGame", "startQuickGame" } },
        { QuestTypes.fbConnect, new List<string>(){ "openFb" } },
        { QuestTypes.installGame, new List<string>(){ "openPlaystore" } },
        { QuestTypes.playMoves, new List<string>(){ "openFirstGame", "startQuickGame" } },
        { QuestTypes.purchaseCoins, new List<string>{ "openStoreScreen" } },
        { QuestTypes.useSwap, new List<string>(){ "openFirstGame", "startQuickGame" } },
        { QuestTypes.winGame, new List<string>(){ "openFirstGame", "startQuickGame" } },
        { QuestTypes.chatWithFriend, new List<string>() },
        { QuestTypes.completeModGame, new List<string>(){ "openHomeScreen" } },
        { QuestTypes.completeQuickGame, new List<string>(){ "openFirstGame", "startQuickGame" } },
        { QuestTypes.inviteFbMessenger, new List<string>(){ "openFbMessenger" } },
        { QuestTypes.playConsecutiveDays, new List<string>() },
        { QuestTypes.completeGameInTime, new List<string>(){ "openFirstGame", "startQuickGame" } },
        { QuestTypes.startGameInTime, new List<string>(){ "openFirstGame", "startQuickGame" } },
        { QuestTypes.dailyQuestsPlayMoves, new List<string>(){ "openFirstGame", "startQuickGame" } },
        { QuestTypes.dailyQuestsUseSwaps, new List<string>(){ "openFirstGame", "startQuickGame" } },
        { QuestTypes.dailyQuestsWinGames, new List<string>(){ "startQuickGame" } },
    };

    /// <summary>
    /// For example, openFb translates to OpenFacebook. Looking up an unlisted key with the indexer
    /// throws KeyNotFoundException, while TryGetValue returns false instead.
    /// </summary>
    public static Dictionary<string, string> QUEST_ACTION_MAP = new Dictionary<string, string> {
        { "openFirstGame", "OpenFirstGame" },
        { "startQuickGame", "StartQuickGame" },
        { "openFb", "OpenFacebook" },
        { "openPlaystore", "OpenPlaystore" },
        { "openStoreScreen", "OpenStoreScreen" },
        { "openHomeScreen", "OpenHomeScreen" },
        { "openFbMessenger", "OpenFbMessenger" },
    };
    
    private const string QUEST_BASE_URL_STAGING = "https://quests-staging.example/misc_web_server/quests/";
    private const string QUEST_BASE_URL_PROD = "https://quests.example/misc_web_server/quests/";
    /// <summary>
    /// The public base is bound to the staging constant. Because it is a const, its value is
    /// compiled into every caller, so changing it means rebuilding the code that uses it.
    /// </summary>
    public const string QUEST_BASE_URL = QUEST_BASE_URL_STAGING;
    public const string GAME_ICON_DOWNLOAD_PREFIX = "images/icons/icon_";
    public const string GAME_ICON_DOWNLOAD_SUFFIX = ".png";
    public const string IN_GAME_NOTIF_TEXT = "Quest completed! Claim reward now!";
    public const int DEFAULT_DOLLAR_VALUE_QUESTS_REWARD = 150;
}
