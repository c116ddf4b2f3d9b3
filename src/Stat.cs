using System.Collections.Generic;

/// <summary>
/// One multiplayer bot as stored in the BotStats asset.
/// </summary>
[System.Serializable]
public class Stat
{
    public string name;
    public string refId;
    public string gender;
    public string profilePicPath;
    public string botImageBase64String;
    public int averageGameScore;
    public int averageWordScore;
    public int totalGames;
    public int winPercentage;
    public string highestScoringWord;
    public string highestScore;

    /// <summary>
    /// Returns null when no bot has this ref id.
    /// </summary>
    public static Stat GetMultiBotInfo(string refId)
    {
        BotStats botStats = WordOnAssetLoader.instance.BotStatsScriptableObject;
        if (botStats == null || botStats.stats == null || string.IsNullOrEmpty(refId))
            return null;
        foreach (Stat stat in botStats.stats)
        {
            if (stat.refId == refId)
                return stat;
        }
        return null;
    }
}
