/*
 * Exposes each live experiment as a static int property that passes a fixed string key to
 * GetExperimentVariant. That method picks the source on each call: the DebugExperiments mapping
 * when DebugExperimentsLoaded is true, otherwise ExperimentWrapper.Instance. Callers compare the
 * returned int against the small constant sets nested in this class, where 0 marks the control or
 * unchanged variant. Adding an experiment takes a key constant plus a property that passes that
 * key through.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Read-only accessors for the variant of each live experiment the player is in. Every property
/// access looks the variant up again; nothing is cached.
/// </summary>
public class Experiments
{

    /// <summary>
    /// These strings are the experiment keys. Changing a value changes which experiment is read,
    /// not just the name.
    /// </summary>
    private const string SYTEZO_QC_AB = "qc_ab";
    private const string EXP_BANNER_ADS = "banner_ads";
    private const string EXP_INTERSTITIAL_ADS = "interstitial_ads";
    private const string EXP_W2E_ADS = "w2e_ads";
    private const string EXP_DAILY_BONUS = "daily_bonus";
    /// <summary>
    /// The key text differs from the constant name, and AdMediationIronsourceSegment reads it.
    /// Search by key value, not by name, when matching this experiment elsewhere.
    /// </summary>
    private const string EXP_IRONSOURCE_SEGMENTATION = "admon_is";
    private const string EXP_NOTIFICATIONS_OPTS = "notif_opts";

    private const string EXP_LIVE_TESTING = "live_testing";
    /// <summary>
    /// AndroidNotifPermission reads this key; the key itself carries the platform prefix.
    /// </summary>
    private const string EXP_NOTIF_PERMISSION = "android_notif_perm";
    /// <summary>
    /// These two keys are public so other code can query the same experiments by name.
    /// </summary>
    public const string EXP_SYTEZO_SK_AD = "sytezoSKAdNetwork";
    /// <summary>
    /// A separate experiment from EXP_SYTEZO_SK_AD, read by SytezoSKAdNetworkRedirect. A player can
    /// be in different variants of the two.
    /// </summary>
    public const string EXP_SYTEZO_SK_AD_REDIRECT = "sytezoSKAdRedirect";
    /// <summary>
    /// A different key from EXP_NOTIFICATIONS_OPTS, so NotificationsOpts and NotificationsOptsV2
    /// return independent variants.
    /// </summary>
    private const string EXP_NOTIFICATIONS_OPTS_v2 = "notif_opts_v2";
    private const string EXP_POPUP_INTERRUPTIONS = "popup_intr";
    private const string EXP_W2ESwap = "w2e_swap";
    private const string EXP_SOLO_OPTS = "solo_opts";
    private const string EXP_MP_BOT_TURN_FREQUENCY = "mp_bot_turn_frequency";
    private const string EXP_DBH_STREAK_FEEDBACK = "dbh_streak_feedback";
    private const string EXP_NO_ADS = "no_ads";
    private const string EXP_POPUP_UI = "pop_up_ui";
    private const string EXP_LB_MECH = "lb_mech";
    private const string EXP_ONBOARDING_OPTS = "onboarding_opts";
    private const string EXP_NOTIF_BACKGROUND = "notif_background";
    private const string EXP_FRIENDS = "add_friends";
    /// <summary>
    /// The key ends in "_v1" while the property MoreGamesOpts has no suffix.
    /// </summary>
    private const string EXP_MORE_GAMES_OPTS = "mg_panel_opts_v1";
    private const string EXP_REFLECTION_OPTS = "reflection_opts";
    private const string EXP_W2E_OPTS = "w2e_opts";
    /// <summary>
    /// IapPricing reads this "_v2" key; no property reads an unsuffixed pricing key.
    /// </summary>
    private const string EXP_IAP_PRICING = "iap_pricing_v2";
    private const string EXP_HOME_SCREEN_REVAMP = "home_screen_revamp";
    private const string EXP_UNLIMITED_SWAPS = "unlimited_swaps";
    /// <summary>
    /// Distinct from EXP_ONBOARDING_OPTS, which OnBoardingOpts reads, so the two onboarding
    /// properties can disagree.
    /// </summary>
    private const string EXP_ONBOARDING_OPTS_V3 = "onboarding_opts_v3";
    private const string EXP_IAP_OPTIMISATIONS = "iap_optimisations";
    private const string EXP_ADD_FRIEND_OPTS = "add_friend_opts";
    private const string EXP_GAMEBOARD_VARIATION = "gameboard_variation";
    private const string EXP_WOTD = "wotd";
    private const string EXP_LOGIN_FLOW_OPT = "login_flow_opt";
    private const string EXP_LOGIN_FLOW_V2 = "login_flow_v2";
    private const string EXP_ONBOARDING_CHANGES = "onboarding_changes";
    private const string EXP_BOT_RESPONSE = "bot_response";
    private const string EXP_MORE_GAMES_POPUP_UI = "more_games_popup_ui";
    private const string EXP_CCPA = "ccpa";
    private const string EXP_DQ_FEEDBACK = "dq_feedback";
    private const string EXP_DAILY_BINGO_HUNT = "daily_bingo_hunt";
    private const string EXP_DBH_OPTS_V2 = "dbh_opts_v2";
    private const string EXP_DLR_OPTS = "dlr_opts";
    private const string EXP_IN_GAME_NOTIFS = "in_game_notifs";
    private const string EXP_PROFILE_REVAMP = "profile_revamp";
    private const string EXP_QUEST_CENTER = "quest_center";
    private const string EXP_REFILL_COINS_POPUP = "refill_coins_popup";
    private const string EXP_W2E_SURFACING = "w2e_surfacing";
    private const string EXP_SWAP_PRICING = "swap_pricing";

    // Variant values that callers compare the experiments above against.
    public static class SoloOptsData { public const int CONTROL = 0; }
    /// <summary>
    /// SoloOptsData.CONTROL and SoloOptionsValues.NONE are both 0, so a SoloOpts value of 0 matches
    /// either comparison.
    /// </summary>
    public enum SoloOptionsValues { NONE = 0 }
    public static class PopupUiState { public const int NoChange = 0; }
    /// <summary>
    /// PopupUiTypes.Control and PopupUiState.NoChange are both 0; a PopupUi of 1 matches
    /// BasicPopupRefactor and neither zero value.
    /// </summary>
    public enum PopupUiTypes { Control = 0, BasicPopupRefactor = 1 }


    /// <summary>
    /// Public, so any caller can pass its own name, e.g. EXP_SYTEZO_SK_AD, and get the same result
    /// as the matching property.
    /// </summary>
    public static int GetExperimentVariant(string expName)
    {
        // When debug experiments are loaded, the debug mapping replaces the live assignment for
        // every experiment, with no per-name fallback to ExperimentWrapper.
        if (DebugExperiments.DebugExperimentsLoaded)
        {
            // expName is used unchanged as the key, so debug mapping keys must match these
            // constants exactly, e.g. "qc_ab" and not "SYTEZO_QC_AB".
            return DebugExperiments.ExperimentToChosenVariantMapping[expName];
        }
        // Live path, taken only when no debug experiments are loaded. The wrapper instance is
        // fetched on every call, so a variant it changes is seen on the next property read.
        return ExperimentWrapper.Instance.GetChosenVariant(expName);
    }

    // QC Personlization
    public static int SYTEZOQuestVariant => GetExperimentVariant(SYTEZO_QC_AB);

    // Ads Monetization
    public static int BannerAds => GetExperimentVariant(EXP_BANNER_ADS);
    /// <summary>
    /// Each property here is an expression-bodied getter, so reading it twice runs two lookups.
    /// </summary>
    public static int InterstitialAds => GetExperimentVariant(EXP_INTERSTITIAL_ADS);
    public static int W2EAds => GetExperimentVariant(EXP_W2E_ADS);
    public static int DailyBonus => GetExperimentVariant(EXP_DAILY_BONUS);
    /// <summary>
    /// Reads the "admon_is" key declared above.
    /// </summary>
    public static int AdMediationIronsourceSegment => GetExperimentVariant(EXP_IRONSOURCE_SEGMENTATION);
    
    //Generic ab
    public static int NotificationsOpts => GetExperimentVariant(EXP_NOTIFICATIONS_OPTS);

    //Live Testing
    public static int LiveTesting => GetExperimentVariant(EXP_LIVE_TESTING);

    //Test new Android notif permission
    public static int AndroidNotifPermission => GetExperimentVariant(EXP_NOTIF_PERMISSION);

    //Test SYTEZO SK NETWORK
    public static int SytezoSKAdNetwork => GetExperimentVariant(EXP_SYTEZO_SK_AD);
    /// <summary>
    /// Uses the public redirect key, so other code querying that name directly gets the same value.
    /// </summary>
    public static int SytezoSKAdNetworkRedirect => GetExperimentVariant(EXP_SYTEZO_SK_AD_REDIRECT);

    //NEW NOTIFICATIONS OPTIMISATIONS
    public static int NotificationsOptsV2 => GetExperimentVariant(EXP_NOTIFICATIONS_OPTS_v2);
    
    //Popup Interruptions
    public static int PopupInterruptionsExp => GetExperimentVariant(EXP_POPUP_INTERRUPTIONS);

    //W2E x Swap
    public static int W2ESwap => GetExperimentVariant(EXP_W2ESwap);

    //Solo optimizations
    public static int SoloOpts => GetExperimentVariant(EXP_SOLO_OPTS);

    //Bot Turn Frequency
    public static int DbhStreakFeedback => GetExperimentVariant(EXP_DBH_STREAK_FEEDBACK);
    /// <summary>
    /// Reads its own key; DbhStreakFeedback just above reads a separate key despite sharing the
    /// heading.
    /// </summary>
    public static int MpBotTurnFrequency => GetExperimentVariant(EXP_MP_BOT_TURN_FREQUENCY);

    public static int NoAds => GetExperimentVariant(EXP_NO_ADS);
    
    /// <summary>
    /// Compare this value against PopupUiTypes or PopupUiState, where 0 is the control.
    /// </summary>
    public static int PopupUi => GetExperimentVariant(EXP_POPUP_UI);
    
    public static int NewLbMechanic => GetExperimentVariant(EXP_LB_MECH);

    public static int OnBoardingOpts => GetExperimentVariant(EXP_ONBOARDING_OPTS);

    /// <summary>
    /// Reads "notif_background", a key separate from both notification-options experiments.
    /// </summary>
    public static int NotificationBackgroundWorkerExperiment => GetExperimentVariant(EXP_NOTIF_BACKGROUND);
    
    public static int Friends => GetExperimentVariant(EXP_FRIENDS);
    
    public static int MoreGamesOpts => GetExperimentVariant(EXP_MORE_GAMES_OPTS);
    
    public static int ReflectionOpts => GetExperimentVariant(EXP_REFLECTION_OPTS);
    public static int W2EOpts => GetExperimentVariant(EXP_W2E_OPTS);

    public static int IapPricing => GetExperimentVariant(EXP_IAP_PRICING);

    public static int HomeScreenRevamp => GetExperimentVariant(EXP_HOME_SCREEN_REVAMP);
    public static int UnlimitedSwaps => GetExperimentVariant(EXP_UNLIMITED_SWAPS);
    /// <summary>
    /// Reads the "_v3" onboarding key; OnBoardingOpts and OnboardingChanges each read their own
    /// key.
    /// </summary>
    public static int OnboardingOptsV3 => GetExperimentVariant(EXP_ONBOARDING_OPTS_V3);
    public static int IAPOptimisations => GetExperimentVariant(EXP_IAP_OPTIMISATIONS);
    public static int AddFriendOpts => GetExperimentVariant(EXP_ADD_FRIEND_OPTS);
    public static int GameboardVariation => GetExperimentVariant(EXP_GAMEBOARD_VARIATION);
    public static int Wotd => GetExperimentVariant(EXP_WOTD);
    public static int LoginFlowOpt => GetExperimentVariant(EXP_LOGIN_FLOW_OPT);
    /// <summary>
    /// Separate from LoginFlowOpt; each login property resolves its own key.
    /// </summary>
    public static int LoginFlowV2 => GetExperimentVariant(EXP_LOGIN_FLOW_V2);
    public static int OnboardingChanges => GetExperimentVariant(EXP_ONBOARDING_CHANGES);
    public static int BotResponse => GetExperimentVariant(EXP_BOT_RESPONSE);
    public static int MoreGamesPopupUi => GetExperimentVariant(EXP_MORE_GAMES_POPUP_UI);
    public static int CCPA => GetExperimentVariant(EXP_CCPA);
    public static int DQFeedback => GetExperimentVariant(EXP_DQ_FEEDBACK);
    public static int DailyBingoHunt => GetExperimentVariant(EXP_DAILY_BINGO_HUNT);
    /// <summary>
    /// Reads "dbh_opts_v2", independent of DailyBingoHunt and DbhStreakFeedback.
    /// </summary>
    public static int DbhOptsV2 => GetExperimentVariant(EXP_DBH_OPTS_V2);
    public static int DlrOpts => GetExperimentVariant(EXP_DLR_OPTS);
    public static int InGameNotifs => GetExperimentVariant(EXP_IN_GAME_NOTIFS);
    public static int ProfileRevamp => GetExperimentVariant(EXP_PROFILE_REVAMP);
    public static int QuestCenter => GetExperimentVariant(EXP_QUEST_CENTER);
    public static int RefillCoinsPopup => GetExperimentVariant(EXP_REFILL_COINS_POPUP);
    /// <summary>
    /// Unlike its neighbours this property keeps the upper-case underscored form; callers must use
    /// W2E_SURFACING as written.
    /// </summary>
    public static int W2E_SURFACING => GetExperimentVariant(EXP_W2E_SURFACING);
    /// <summary>
    /// Like every property above, it gives no default of its own; the int comes straight from
    /// GetExperimentVariant.
    /// </summary>
    public static int SwapPricing => GetExperimentVariant(EXP_SWAP_PRICING);

}
