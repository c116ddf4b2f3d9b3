/*
 * Keeps daily and per-session engagement counters such as turns, swaps, wins, losses, games
 * created, logins and sessions, built on the generic wrapper base. The counters are fed by calls
 * from the game and by engine events. The constructor subscribes three handlers: reading all
 * entities triggers Init, a day change rolls the day period and records a login, and a session
 * change rolls the session period and adds to today's session count. Every successful set,
 * increment or decrement requests a game save. SaveContent and RestoreContent move the serialized
 * state into and out of the game data under one key.
 */
using UnityEngine;

public class EngagementMetrics : EngagementMetricsWrapper<EngagementMetricType>
{

    /// <summary>
    /// Key under which SaveContent writes, and RestoreContent reads, the serialized metrics string.
    /// </summary>
    public const string ENGAGEMENT_METRICS_DATA = "emd";

    /// <summary>
    /// Holds the first instance constructed; later instances leave it unchanged.
    /// </summary>
    public static EngagementMetrics Instance { get; private set; }

    /// <summary>
    /// Set when OnSessionChanged could not roll the session period; UpdateMetricsData clears it
    /// after applying the deferred roll.
    /// </summary>
    private bool sessionChangedFlag = false;

    public EngagementMetrics()
    {
        // Only the first construction claims Instance, but every instance registers its handlers
        // below, so each extra instance would also react to the same events.
        if (Instance == null)
        {
            Instance = this;
        }
        PSEngineEvents.onAllEntititesRead += OnAllEntitiesRead;
        PSEngineEvents.RegisterForDayChange(OnDayChanged);
        PSAppLifecycleEvents.SessionChangeEvent += OnSessionChanged;
    }

    /// <summary>
    /// Removes the three handlers added in the constructor.
    /// </summary>
    ~EngagementMetrics()
    {
        PSEngineEvents.onAllEntititesRead -= OnAllEntitiesRead;
        PSEngineEvents.UnregisterFromDayChange(OnDayChanged);
        PSAppLifecycleEvents.SessionChangeEvent -= OnSessionChanged;
    }

    private void OnAllEntitiesRead(params object[] args)
    {
        // Initialization waits until all entities have been read; the value 30 is passed to the
        // base Init unchanged.
        Init(30);
    }

    /// <summary>
    /// The daysLapsed argument is not used; the period is rolled with TimeManager's DaysLapsed, and
    /// nothing happens unless its DayChangeFlag is set.
    /// </summary>
    private void OnDayChanged(int daysLapsed)
    {
        if (TimeManager.Instance.DayChangeFlag)
        {
            OnPeriodChanged(EngagementMetricPeriodType.Day, TimeManager.Instance.DaysLapsed);
            // Runs after the day period has been rolled, so the login value is set in the newly
            // opened day.
            RegisterDailyLogin();
        }
    }

    private void OnSessionChanged()
    {
        // If the session period cannot be rolled now, the flag defers it to UpdateMetricsData,
        // which runs after game data is restored. Either path also adds to
        // DailySessionCount.
        if (!OnPeriodChanged(EngagementMetricPeriodType.Session))
        {
            sessionChangedFlag = true;
        }
        else
        {
            IncrementCurrentPeriodMetric(EngagementMetricType.DailySessionCount, 1, EngagementMetricPeriodType.Day);
        }
    }

    //
    // Day Play Related
    //

    public int GetTotalSessionCountToday()
    {
        return GetMetricValueForCurrentPeriod(EngagementMetricType.DailySessionCount);
    }

    public int GetTotalTurnsPlayedToday()
    {
        return GetMetricValueForCurrentPeriod(EngagementMetricType.DailyTurnCount);
    }
    
    public int GetTotalSwapsUsedToday()
    {
        return GetMetricValueForCurrentPeriod(EngagementMetricType.DailySwapsUsed);
    }

    public int GetTotalGamesWonToday()
    {
        return GetMetricValueForCurrentPeriod(EngagementMetricType.DailyWins);
    }

    public int GetTotalGamesLostToday()
    {
        return GetMetricValueForCurrentPeriod(EngagementMetricType.DailyLosses);
    }

    public int GetTotalGamesCompletedToday()
    {
        // A game counts as completed only if it was reported through OnGameWon or OnGameLost,
        // since this is just the sum of those two daily counters.
        return GetTotalGamesWonToday() + GetTotalGamesLostToday();
    }

    public int GetTotalRealPlayerGamesWonToday()
    {
        return GetMetricValueForCurrentPeriod(EngagementMetricType.DailyRealPlayerWins);
    }

    public int GetTotalRealPlayerGamesLostToday()
    {
        return GetMetricValueForCurrentPeriod(EngagementMetricType.DailyRealPlayerLosses);
    }

    public int GetTotalRealPlayerGamesCompletedToday()
    {
        return GetTotalRealPlayerGamesWonToday() + GetTotalRealPlayerGamesLostToday();
    }

    public int GetTotalDistinctRealPlayerGamesWithOneMovePlayed()
    {
        // This value is overwritten, not accumulated, by SetDistinctRealPlayersWithOneMoveCount.
        return GetMetricValueForCurrentPeriod(EngagementMetricType.DailyDistinctRealPlayersWithOneMove);
    }
    
    public int GetNumberOfDaysPlayedInLastNDays(int nDays, bool includeToday = false)
    {
        // Each day holds 0 or 1 logins, so the sum is a count of days played; for example, logins
        // on three of the last seven days gives 3 for nDays = 7.
        return GetTotalMetricValueForLastNTrackedValues(EngagementMetricType.DailyLogins, nDays, includeToday);
    }

    public int GetNumberOfSessionsForLast30Days(bool includeToday = false)
    {
        return GetTotalMetricValueForLastNTrackedValues(EngagementMetricType.DailySessionCount, 30, includeToday);
    }

    public int GetTotalTurnsPlayedInLastNDays(int nDays, bool includeToday = false)
    {
        return GetTotalMetricValueForLastNTrackedValues(EngagementMetricType.DailyTurnCount, nDays, includeToday);
    }
    
    public int GetTotalSwapsUsedInLastNDays(int nDays, bool includeToday = false)
    {
        return GetTotalMetricValueForLastNTrackedValues(EngagementMetricType.DailySwapsUsed, nDays, includeToday);
    }

    public int GetTotalGamesWonInLastNDays(int nDays, bool includeToday = false)
    {
        return GetTotalMetricValueForLastNTrackedValues(EngagementMetricType.DailyWins, nDays, includeToday);
    }

    public int GetTotalGamesLostInLastNDays(int nDays, bool includeToday = false)
    {
        return GetTotalMetricValueForLastNTrackedValues(EngagementMetricType.DailyLosses, nDays, includeToday);
    }

    public int GetTotalGamesCompletedInLastNDays(int nDays, bool includeToday = false)
    {
        return GetTotalGamesWonInLastNDays(nDays, includeToday) + GetTotalGamesLostInLastNDays(nDays, includeToday);
    }

    public int GetTotalGamesCreatedInLastNDays(int nDays, bool includeToday = false)
    {
        return GetTotalMetricValueForLastNTrackedValues(EngagementMetricType.DailyGamesCreated, nDays, includeToday);
    }

    public int GetTotalBotGamesCreatedInLastNDays(int nDays, bool includeToday = false)
    {
        return GetTotalMetricValueForLastNTrackedValues(EngagementMetricType.DailyBotGamesCreated, nDays, includeToday);
    }

    public int GetTotalEngagementOptGamesCreatedInLastNDays(int nDays, bool includeToday = false)
    {
        return GetTotalMetricValueForLastNTrackedValues(EngagementMetricType.DailyEngagementOptGamesCreated, nDays, includeToday);
    }
    
    public int GetTotalEngagementOptRealGamesCreatedInLastNDays(int nDays, bool includeToday = false)
    {
        return GetTotalMetricValueForLastNTrackedValues(EngagementMetricType.DailyEngagementOptRealGamesCreated, nDays, includeToday);
    }

    public int GetTodaysQuestCenterGameboardButtonInteractions(int nDays, bool includeToday = false)
    {
        // Sums the interactions counter over the last nDays tracked values, the same way the other
        // LastNDays getters do.
        return GetTotalMetricValueForLastNTrackedValues(EngagementMetricType.DailyQuestCenterGameboardButtonInteractions, nDays, includeToday);
    }


    //
    // Session Play related
    //

    /// <summary>
    /// returns the number of turns played in the current session
    /// </summary>
    public int GetTurnsPlayedInCurrentSession()
    {
        return GetMetricValueForCurrentPeriod(EngagementMetricType.SessionTurnCount);
    }

    public int GetTotalTurnsPlayedInLastNSessions(int sessions)
    {
        // Sums session-period values, so the window is counted in sessions, not days; includeToday
        // is left to the base default.
        return GetTotalMetricValueForLastNTrackedValues(EngagementMetricType.SessionTurnCount, sessions);
    }

    //
    // Event Handlers - Get called from the game as events happen
    //

    /// <summary>
    /// User did a move that can be "successfully evaluated to the next tile". Call this event even if the move resulted in the user losing
    /// </summary>
    public void OnTurnPlayed()
    {
        // The debug counter only fires when sync tracking is enabled; the metric updates below run
        // either way.
        if(RuntimeWrapper.GameDataSyncTracking > 0){
            Track.TrackCounter("debug", "", "TURN");
        }
        
        // One turn feeds both the day total and the current session total.
        IncrementCurrentPeriodMetric(EngagementMetricType.DailyTurnCount, 1, EngagementMetricPeriodType.Day);
        IncrementCurrentPeriodMetric(EngagementMetricType.SessionTurnCount, 1, EngagementMetricPeriodType.Session);
    }

    public int GetTotalSuccessfulWinLossGamesPlayedInCurrentSession()
    {
        return GetMetricValueForCurrentPeriod(EngagementMetricType.SessionSuccessfulWinLossGamesCount);
    }

    public void OnSwapUsed()
    {
        if(RuntimeWrapper.GameDataSyncTracking > 0){
            Track.TrackCounter("debug", "", "swap");
        }
        
        IncrementCurrentPeriodMetric(EngagementMetricType.DailySwapsUsed, 1, EngagementMetricPeriodType.Day);
    }
    
    public void OnGameWon()
    {
        IncrementCurrentPeriodMetric(EngagementMetricType.DailyWins, 1, EngagementMetricPeriodType.Day);
    }
    
    public void OnGameLost()
    {
        IncrementCurrentPeriodMetric(EngagementMetricType.DailyLosses, 1, EngagementMetricPeriodType.Day);
    }

    public void OnRealPlayerGameWon()
    {
        IncrementCurrentPeriodMetric(EngagementMetricType.DailyRealPlayerWins, 1, EngagementMetricPeriodType.Day);
    }
    
    public void OnRealPlayerGameLost()
    {
        IncrementCurrentPeriodMetric(EngagementMetricType.DailyRealPlayerLosses, 1, EngagementMetricPeriodType.Day);
    }

    public void OnGameCreated(bool nonBotStartedBotGame)
    {
        IncrementCurrentPeriodMetric(EngagementMetricType.DailyGamesCreated, 1, EngagementMetricPeriodType.Day);
        // Every created game adds to DailyGamesCreated, and the bot counter is bumped as well only
        // when the flag is true, so bot games are a subset of the total.
        if (nonBotStartedBotGame)
        {
            IncrementCurrentPeriodMetric(EngagementMetricType.DailyBotGamesCreated, 1, EngagementMetricPeriodType.Day);
        }
    }

    public void OnSuccessfulWinLossGameCompleted()
    {
        IncrementCurrentPeriodMetric(EngagementMetricType.SessionSuccessfulWinLossGamesCount, 1, EngagementMetricPeriodType.Session);
    }

    public void OnEngagementOptimizationGameCreated()
    {
        IncrementCurrentPeriodMetric(EngagementMetricType.DailyEngagementOptGamesCreated, 1, EngagementMetricPeriodType.Day);
    }
    
    public void OnEngagementOptRealGameCreated()
    {
        IncrementCurrentPeriodMetric(EngagementMetricType.DailyEngagementOptRealGamesCreated, 1, EngagementMetricPeriodType.Day);
    }

    public void SetDistinctRealPlayersWithOneMoveCount(int count)
    {
        SetCurrentMetricValue(EngagementMetricType.DailyDistinctRealPlayersWithOneMove, count, EngagementMetricPeriodType.Day);
    }

    public void OnQuestCenterGameboardButtonInteracted()
    {
        IncrementCurrentPeriodMetric(EngagementMetricType.DailyQuestCenterGameboardButtonInteractions, 1, EngagementMetricPeriodType.Day);
    }

    /// <summary>
    /// The three overrides share one pattern: apply the base change, then request a save only when
    /// the base reports success, so a failed update never triggers a save.
    /// </summary>
    protected override bool SetCurrentMetricValue(EngagementMetricType metricType, int value, 
        EngagementMetricPeriodType periodType = EngagementMetricPeriodType.Day)
    {
        bool isSuccess = base.SetCurrentMetricValue(metricType, value, periodType);
        if (isSuccess)
        {
            PSGameUtil.RequestSaveContent(Game.GameInstance, false);
        }

        return isSuccess;
    }

    protected override bool IncrementCurrentPeriodMetric(EngagementMetricType metricType, int valueToAdd, 
        EngagementMetricPeriodType periodType = EngagementMetricPeriodType.Day)
    {
        bool isSuccess = base.IncrementCurrentPeriodMetric(metricType, valueToAdd, periodType);
        if (isSuccess)
        {
            PSGameUtil.RequestSaveContent(Game.GameInstance, false);
        }

        return isSuccess;
    }

    protected override bool DecrementCurrentPeriodMetric(EngagementMetricType metricType, int valueToSubtract, 
        EngagementMetricPeriodType periodType = EngagementMetricPeriodType.Day)
    {
        bool isSuccess = base.DecrementCurrentPeriodMetric(metricType, valueToSubtract, periodType);
        if (isSuccess)
        {
            PSGameUtil.RequestSaveContent(Game.GameInstance, false);
        }

        return isSuccess;
    }
    
    //
    // Daily Login
    //

    public void RegisterDailyLogin(){
        if (RuntimeWrapper.GameDataSyncTracking > 0)
        {
            Track.TrackCounter("debug", "", "daily_login");
        }
        
        // Setting rather than incrementing keeps DailyLogins at 1 however many times this runs in
        // one day, which GetNumberOfDaysPlayedInLastNDays relies on.
        SetCurrentMetricValue(EngagementMetricType.DailyLogins, 1, EngagementMetricPeriodType.Day);
    }
    
    //
    // Save and load from game data
    //

    public void SaveContent(JSONObject data){
        string metaDataJson = Serialize();

        // An empty serialization writes nothing, so the key stays absent from data and
        // RestoreContent later skips this object entirely.
        if (string.IsNullOrEmpty(metaDataJson))
        {
            return;
        }

        // The serialized text is parsed into a JSONObject and stringified again so it is stored as
        // a string field; RestoreContent reverses this with DestringifyInnerJsonString.
        JSONObject metaDataObj = new JSONObject(metaDataJson, -2, false, false);

        string stringifyInnerJson = PSUtil.StringifyInnerJson(metaDataObj);
        
        data.AddField(ENGAGEMENT_METRICS_DATA, stringifyInnerJson);
    }

    public void RestoreContent(JSONObject gameData){
        // Without the key nothing is restored, and a deferred session change stays pending.
        if (gameData.HasField(ENGAGEMENT_METRICS_DATA))
        {
            string serializedData = gameData.GetField(ENGAGEMENT_METRICS_DATA).str;
            if (!string.IsNullOrEmpty(serializedData))
            {
                
                string destringifyInnerJsonString = PSUtil.DestringifyInnerJsonString(serializedData);
                Deserialize(destringifyInnerJsonString);
            }
            // Runs whenever the key exists, even if its string is empty, so a deferred session
            // roll is applied on top of the restored data.
            UpdateMetricsData();
        }
    }

    private void UpdateMetricsData(){
        // Replays what OnSessionChanged could not do earlier: roll the session period and add one
        // to today's session count, then clear the flag so this happens once; the roll's result is
        // not checked here.
        if (sessionChangedFlag) {
            OnPeriodChanged(EngagementMetricPeriodType.Session);
            IncrementCurrentPeriodMetric(EngagementMetricType.DailySessionCount, 1, EngagementMetricPeriodType.Day);
            sessionChangedFlag = false;
        }
    }

    // GETTERS

    public long GetLastLoginTimeStamp()
    {
        // Returns 0 when no end time for the day period has been recorded yet.
        if (LastPeriodEndTimeStamp.ContainsKey(EngagementMetricPeriodType.Day))
        {
            return LastPeriodEndTimeStamp[EngagementMetricPeriodType.Day];
        }
        return 0;
    }

    // SETTERS

    public void UpdateLastLoginTimeStamp(long timeStamp)
    {
        // Inserts or overwrites the day entry only; any other period's entry is untouched.
        if (LastPeriodEndTimeStamp.ContainsKey(EngagementMetricPeriodType.Day))
        {
            LastPeriodEndTimeStamp[EngagementMetricPeriodType.Day] = timeStamp;
        }
        else
        {
            LastPeriodEndTimeStamp.Add(EngagementMetricPeriodType.Day, timeStamp);
        }
    }
}
