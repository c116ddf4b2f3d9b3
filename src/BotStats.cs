using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The multiplayer bots shipped with the game.
/// </summary>
public class BotStats : ScriptableObject
{
    public List<Stat> stats;

    /// <summary>
    /// Profile of a bot picked at random from the asset, or null when the asset has no bots.
    /// </summary>
    public static ProfileData GetRandomBotToPlay()
    {
        BotStats botStats = WordOnAssetLoader.instance.BotStatsScriptableObject;
        if (botStats == null || botStats.stats == null || botStats.stats.Count == 0)
            return null;
        int index = PSUtil.GetRandomIntInRange(0, botStats.stats.Count);
        return ProfileManager.profileManager.GetProfile(botStats.stats[index].refId, false);
    }
}
