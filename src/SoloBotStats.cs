using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The solo series bots, one entry per weekday in SoloSeriesBot order.
/// </summary>
public class SoloBotStats : ScriptableObject
{
    public List<SoloStat> data;

    /// <summary>
    /// Profile of the bot at this index, or null when the index is out of the list.
    /// </summary>
    public static ProfileData GetSoloBotToPlay(int index)
    {
        SoloBotStats soloBotStats = WordOnAssetLoader.instance.SoloBotStatsScriptableObject;
        if (soloBotStats == null || soloBotStats.data == null || index < 0 || index >= soloBotStats.data.Count)
            return null;
        return ProfileManager.profileManager.GetProfile(soloBotStats.data[index].syncId);
    }
}
