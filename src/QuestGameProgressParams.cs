/*
 * Supplies the quest library with the player's progress counters and per-type unlock flags. Every
 * value is read fresh on each call from Game.GameInstance, EngagementMetrics or
 * QuestCenterController. Lifetime totals come from the game instance and daily totals from
 * EngagementMetrics. Each counter getter falls back to 0 when its source singleton is null.
 */
using System.Collections.Generic;
using common_infra.Unity.Sytezo.Interfaces;

public class QuestGameProgressParams : IQuestsGameProgressParams {
    public Dictionary<string, int> GetGameProgress() {
        // The string keys are used as they stand; dailyQuestsGamesWon, for example, is not a
        // QuestTypes name. Before the game instance and metrics exist, every counter in the map is
        // 0. playMoves is filled from TotalTurnCount, and gamesCompleted from TotalGamesPlayed.
        Dictionary<string, int> progressMap = new Dictionary<string, int>() {
            { "playMoves", GetTotalWordFormed() },
            { "gamesStarted", GetTotalGamesStarted() },
            { "gamesCompleted", GetTotalCompletedGames() },
            { "swapsUsed", GetTotalSwapUsed() },
            { "bingosAchieved", GetTotalBingoGames() },
            { "modGamesCompleted", GetTotalMotdCompletedGames() },
            { "quickGamesCompleted", GetTotalBotInstantCompletedGames() },
            { "gamesWon", GetTotalWonGames() },
            { "dailyQuestsPlayMoves", GetTotalMovesPlayedToday() },
            { "dailyQuestsUseSwaps", GetTotalSwapsUsedToday() },
            { "dailyQuestsGamesWon", GetTotalWinsToday() },
            { "playConsecutiveDays", GetConsecutiveLoginCount() },
        };
        return progressMap;
    }
    
    public Dictionary<string, bool> GetQuestUnlockStateByType()  {
        // The flag is read once and shared by the three daily quest types. fbConnect's flag is the
        // inverse of the Facebook login state, so it is true only while the player is not logged
        // in.
        bool isDailyQuestsUnlocked = QuestCenterController.instance.IsDailyQuestUnlocked();
        Dictionary<string, bool> map = new Dictionary<string, bool>() {
            { QuestTypes.dailyQuestsPlayMoves.ToString(), isDailyQuestsUnlocked },
            { QuestTypes.dailyQuestsUseSwaps.ToString(), isDailyQuestsUnlocked },
            { QuestTypes.dailyQuestsWinGames.ToString(), isDailyQuestsUnlocked },
            { QuestTypes.fbConnect.ToString(), !Util.IsFbLoggedIn() }
        };
        return map;
    }

    /// <summary>
    /// Both override maps are returned as null rather than as empty dictionaries.
    /// </summary>
    public Dictionary<string, string> GetQuestDescOverridesByType() => null;
    public Dictionary<string, int> GetQuestRewardOverridesByType() => null;

    private int GetTotalWordFormed() => Game.GameInstance != null ? Game.GameInstance.TotalTurnCount : 0;
    private int GetTotalGamesStarted() => Game.GameInstance != null ? Game.GameInstance.TotalCreatedGames : 0;
    private int GetTotalSwapUsed() => Game.GameInstance != null ? Game.GameInstance.TotalSwapsUsed : 0;
    private int GetTotalCompletedGames() => Game.GameInstance != null ? Game.GameInstance.TotalGamesPlayed : 0;
    private int GetTotalBingoGames() => Game.GameInstance != null ? Game.GameInstance.BingoGames : 0;
    private int GetTotalMotdCompletedGames() => Game.GameInstance != null ? Game.GameInstance.MotdCompletedGames : 0;
    private int GetTotalBotInstantCompletedGames() => Game.GameInstance != null ? Game.GameInstance.BotInstantCompletedGames : 0;
    private int GetTotalWonGames() => Game.GameInstance != null ? Game.GameInstance.TotalWins : 0;
    private int GetTotalMovesPlayedToday() => EngagementMetrics.Instance != null ? EngagementMetrics.Instance.GetTotalTurnsPlayedToday() : 0;
    private int GetTotalSwapsUsedToday() => EngagementMetrics.Instance != null ? EngagementMetrics.Instance.GetTotalSwapsUsedToday() : 0;
    private int GetTotalWinsToday() => EngagementMetrics.Instance != null ? EngagementMetrics.Instance.GetTotalGamesWonToday() : 0;
    /// <summary>
    /// This is the only public counter getter. Its lookup matches
    /// QuestGameStateParams.GetConsecutiveLoginCount.
    /// </summary>
    public int GetConsecutiveLoginCount() => Game.GameInstance != null ? Game.GameInstance.ConsecutiveDaysPlayed : 0;
}
