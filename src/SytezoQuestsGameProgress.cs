/*
 * Builds a JSON object of lifetime game counters and today's counters. The values are read live on
 * every GetJson call and are never cached. Each private getter reads one counter from the shared
 * game instance or from the engagement metrics singleton. When that object is absent, the getter
 * falls back to 0, so the output always has every key.
 */
using System;

public class SytezoQuestsGameProgress
{
    
    private int GetTotalWordFormed()
    {
        return (Game.GameInstance != null) ? Game.GameInstance.TotalTurnCount : 0;
    }

    private int GetTotalGamesStarted()
    {
        return (Game.GameInstance != null) ? Game.GameInstance.TotalCreatedGames : 0;
    }

    private int GetTotalSwapUsed()
    {
        return (Game.GameInstance != null) ? Game.GameInstance.TotalSwapsUsed : 0;
    }

    private int GetTotalCompletedGames()
    {
        return (Game.GameInstance != null) ? Game.GameInstance.TotalGamesPlayed : 0;
    }

    private int GetTotalBingoGames()
    {
        return (Game.GameInstance != null) ? Game.GameInstance.BingoGames : 0;
    }

    private int GetTotalMotdCompletedGames()
    {
        return (Game.GameInstance != null) ? Game.GameInstance.MotdCompletedGames : 0;
    }

    private int GetTotalBotInstantCompletedGames()
    {
        return (Game.GameInstance != null) ? Game.GameInstance.BotInstantCompletedGames : 0;
    }

    private int GetTotalWonGames()
    {
        return (Game.GameInstance != null) ? Game.GameInstance.TotalWins : 0;
    }


    /// <summary>
    /// Daily values come from EngagementMetrics, a separate source from the lifetime totals, so
    /// either group can be missing and zeroed on its own.
    /// </summary>
    private int GetTotalMovesPlayedToday()
    {
        return (EngagementMetrics.Instance != null) ? (EngagementMetrics.Instance.GetTotalTurnsPlayedToday()) : 0;
    }

    private int GetTotalSwapsUsedToday()
    {
        return (EngagementMetrics.Instance != null) ? (EngagementMetrics.Instance.GetTotalSwapsUsedToday()) : 0;
    }

    private int GetTotalWinsToday()
    {
        return (EngagementMetrics.Instance != null) ? (EngagementMetrics.Instance.GetTotalGamesWonToday()) : 0;
    }

    /// <summary>
    /// Every getter runs at call time, so two calls can return different numbers as play goes on; a
    /// missing instance gives zeros, not an error.
    /// </summary>
    public JSONObject GetJson()
    {
        JSONObject json = new JSONObject();
        //Game Progress
        json.AddField("playMoves"                         , GetTotalWordFormed());
        json.AddField("gamesStarted"                      , GetTotalGamesStarted());
        json.AddField("gamesCompleted"                    , GetTotalCompletedGames());
        json.AddField("swapsUsed"                         , GetTotalSwapUsed());
        json.AddField("bingosAchieved"                    , GetTotalBingoGames());
        json.AddField("modGamesCompleted"                 , GetTotalMotdCompletedGames());
        json.AddField("quickGamesCompleted"               , GetTotalBotInstantCompletedGames());
        json.AddField("gamesWon"                          , GetTotalWonGames());
        json.AddField("dailyQuestsPlayMoves"              , GetTotalMovesPlayedToday());
        json.AddField("dailyQuestsUseSwaps"               , GetTotalSwapsUsedToday());
        json.AddField("dailyQuestsGamesWon"               , GetTotalWinsToday());
        return json;
    }
}
