/*
 * Ties the game's lifecycle to the quest handler. The constructor subscribes to engine,
 * app-lifecycle, day-change and quest events. Through those subscriptions, initialisation, pause
 * and resume, daily resets and refreshes reach the handler. Initialisation waits for the
 * entity-read event for old users and for the login-flow event for everyone else. Each completed
 * daily reset is stored as a timestamp in PlayerPrefs. CanShowDailyQuestResetFlow compares that
 * timestamp with the time the reset flow was last marked seen.
 */
using System.Collections.Generic;
using common_infra.Unity.Sytezo;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Wraps one SytezoQuestsHandler built with this game's params and callbacks; every public method
/// forwards to it, so the handler holds the quest state.
/// </summary>
public class SytezoQuestsManager : BaseGameDataManager {
    private readonly SytezoQuestsHandler _handler;
    
    private static SytezoQuestsManager instance;
    private bool isQuestCenterInitialized = false;
    
    public SytezoQuestsManager(long syncDuration = 0) : base(syncDuration) {
        // The static field is set first, so Instance returns this object even when the manager is
        // constructed directly.
        instance = this;
        _handler = new SytezoQuestsHandler(
            new QuestInitParams(),
            new QuestGameStateParams(),
            new QuestGameProgressParams(),
            new QuestCallbacksImpl(),
            new AdwallInitParams(),
            new AdwallCallbacks()
        );
        PSUtil.GetAdvertiserId();
        // Only one of these two events triggers initialisation, chosen by isOldUser at
        // construction time.
        if (UIController.isOldUser) {
            PSEngineEvents.onAllEntititesRead += InitializeFlutterQuestCenter;
        } else {
            PSEngineEvents.onLoginFlowComplete += InitializeFlutterQuestCenter;
        }
        PSEngineEvents.onAllEntitiesReset += ResetInGameQuestData;
        PSAppLifecycleEvents.OnApplicationPaused += OnAppPaused;
        PSAppLifecycleEvents.OnApplicationResumed += OnAppResumed;
        QuestEvents.OnAnyQuestTaskActionDone += UpdateAllQuests;
        PSEngineEvents.RegisterForDayChange(ShouldResetDailyQuests);
        QuestEvents.OnResetDailyQuests += ResetDailyQuestsComplete;
    }
    
    public void UpdateExperimentsToBeSynced()
    {
        if (_handler != null)
        {
            _handler.UpdateExperimentInfo();
        }
    }

    /// <summary>
    /// Hands an empty response string to the base class's HandleServerResponse.
    /// </summary>
    public override void FetchProgress() => HandleServerResponse(string.Empty);

    ~SytezoQuestsManager() {
        PSEngineEvents.onAllEntitiesSynced -= InitializeFlutterQuestCenter;
        PSEngineEvents.onLoginFlowComplete -= InitializeFlutterQuestCenter;
        PSEngineEvents.onAllEntitiesReset -= ResetInGameQuestData;
        QuestEvents.OnAnyQuestTaskActionDone -= UpdateAllQuests;
        PSEngineEvents.UnregisterFromDayChange(ShouldResetDailyQuests);
        QuestEvents.OnResetDailyQuests -= ResetDailyQuestsComplete;
    }

    public void SetIsQuestCenterInitialised(bool val)
    {
        isQuestCenterInitialized = val;
    }
    
    public bool GetIsQuestCenterInitialised()
    {
        return isQuestCenterInitialized;
    }
    
    private void OnAppPaused() => _handler.OnAppPausedUnityThread(null);
    private void OnAppResumed()
    {
        // The handler is told about the resume before the quest list is requested again.
        _handler.OnAppResumedUnityThread(null);
        GetQuestList();
    }
    
    public static SytezoQuestsManager Instance {
        get {
            // The first access with no existing manager constructs one, which also runs every
            // subscription in the constructor.
            if(instance == null) {
                instance = new SytezoQuestsManager();
            }
            return instance;
        }
    }
    
    public void InitializeFlutterQuestCenter(params object[] args)
    {
        bool ftueToBeShownOnInit = false;
        // The event args are untyped. When at least three arrive and the third is a bool set to
        // true, this event skips initialisation. Fewer args, a non-bool third arg, or false all go
        // on to Initialize. For example, {a, b, true} returns early, while {a, b} initialises.
        if (null != args && args.Length >= 3)
        {
            if (args[2] is bool val)
            {
                ftueToBeShownOnInit = (bool)args[2];
                if (ftueToBeShownOnInit) return;
            }
        }
        _handler.Initialize();
    }

    public void ClaimQuests(List<string> questIds)
    {
        _handler.ClaimQuests(questIds);
    }

    public void GetQuestList()
    {
        _handler.GetQuestList();
    }

    public void ShowFlutterQuestCenter()
    {
        _handler.ShowQuestCenter();
    }
    
    public void IncrementActionForQuestType(string questType) {
        _handler.IncrementActionForQuestType(questType);
    }
    
    public void TryResetDailyQuests() {
        _handler.TryResetDailyQuests();
    }

    public void ResetInGameQuestData(params object[] args) {
        _handler.ResetInGameQuestData();
    }
    
    /// <summary>
    /// Runs on OnAnyQuestTaskActionDone. The list is requested only after the handler has updated
    /// all quests.
    /// </summary>
    public void UpdateAllQuests() {
        _handler.UpdateAllQuests();
        _handler.GetQuestList();
    }

    /// <summary>
    /// daysLapsed is not read, so every day change leads to TryResetDailyQuests.
    /// </summary>
    public void ShouldResetDailyQuests(int daysLapsed) {
        TryResetDailyQuests();
    }

    public void UpdateQuestStatusCounts() {
        _handler.UpdateQuestStatusCounts();
    }
    
    public void ResetDailyQuestsComplete() {
        // Runs on OnResetDailyQuests. The reset time is stored as a string so that
        // CanShowDailyQuestResetFlow can parse and compare it.
        _handler.ResetDailyQuestsComplete();
        PlayerPrefs.SetString(PREF_DQ_RESET_TS, PSUtil.GetCurrentTimestamp().ToString());
    }

    private const string PREF_DQ_RESET_TS = "dq_reset_ts";
    private const string PREF_DQ_RESET_FLOW_SEEN_TS = "dq_reset_flow_seen_ts";

    /// <summary>
    /// The daily quest reset flow is owed when the quests were reset after it was last seen.
    /// </summary>
    public static bool CanShowDailyQuestResetFlow() {
        // A missing key yields an empty string, which TryParse turns into 0. With no reset
        // recorded, resetTs is 0 and the method returns false. If the reset was at 1000 and the
        // last seen time was 900, the method returns true until
        // UpdateDailyQuestResetFlowSeenTimeStamp stores a later time.
        long.TryParse(PlayerPrefs.GetString(PREF_DQ_RESET_TS), out long resetTs);
        long.TryParse(PlayerPrefs.GetString(PREF_DQ_RESET_FLOW_SEEN_TS), out long seenTs);
        return resetTs > seenTs;
    }

    public void UpdateDailyQuestResetFlowSeenTimeStamp() {
        PlayerPrefs.SetString(PREF_DQ_RESET_FLOW_SEEN_TS, PSUtil.GetCurrentTimestamp().ToString());
    }

    public void XPromoQuestClicked(string questId) {
        _handler.ClickQuest(questId);
    }
    
    public void ViewQuestCenter() {
        _handler.ViewQuestCenter();
    }
    
    public void ViewQuests(List<string> questIds, string source) {
        _handler.ViewQuests(questIds, source);
    }
}
