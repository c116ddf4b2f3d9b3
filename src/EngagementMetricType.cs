/// <summary>
/// Metrics tracked by EngagementMetrics: the daily ones of DailyEngagementMetricType (same names,
/// so saved data converts by name) plus the session metrics.
/// </summary>
public enum EngagementMetricType
{
    DailyLogins,
    DailyTurnCount,
    DailySwapsUsed,
    DailyWins,
    DailyLosses,
    DailyRealPlayerWins,
    DailyRealPlayerLosses,
    DailyGamesCreated,
    DailyBotGamesCreated,
    DailyEngagementOptGamesCreated,
    DailyEngagementOptRealGamesCreated,
    DailyDistinctRealPlayersWithOneMove,
    DailyQuestCenterGameboardButtonInteractions,
    DailySessionCount,
    SessionTurnCount,
    SessionSuccessfulWinLossGamesCount
}
