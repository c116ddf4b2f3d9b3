/*
 * Holds serializable data for one solo bot: its identity, weekday, picture and animation paths,
 * and image layout values. It also has a static lookup that finds a bot by sync ID. The lookup
 * maps each sync ID once to its index in the data list of the SoloBotStats asset from
 * WordOnAssetLoader, then reads entries from that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SoloStat
{
    public string name;
    public string syncId;
    public int dayOfWeek;
    public string profilePicName;
    public string animationPath;
    public ProfilePicData profilePicData;
    public SoloBotImageScreenData soloBotImageScreenData;

    [System.Serializable]
    public struct ProfilePicData
    {
        public float XPos;
        public float YPos;
        public float Scale;
        public bool UseNativeSize;
        public Color32 BgColor;
    }
    [System.Serializable]
    public struct SoloBotImageScreenData
    {
        public float XPos;
        public float YPos;
        public float Scale;
        public float BgScale;
        public float BgPosX;
        public float BgPosY;
        public float HappyPosX;
        public float HappyPosY;
        public float HappyScale;
        public float BgHappyPosX;
        public float BgHappyPosY;
        public float BgHappyScale;
        public float DimensionsInVariant;
    }
    public string[] soloBotTextArr;
    /// <summary>
    /// This map is filled only once and is never cleared, so it assumes the asset's data list does
    /// not change after first use.
    /// </summary>
    private static Dictionary<string, int> _soloBotSeriesMap = new Dictionary<string, int>();
    private static Dictionary<string, int> SoloBotSeriesMap
    {
        get
        {
            SoloBotStats botStatsSo = WordOnAssetLoader.instance.SoloBotStatsScriptableObject;
            if (_soloBotSeriesMap.Keys.Count == 0)
            {
                for (int i = 0; i < botStatsSo.data.Count; i++)
                {
                    // Sync IDs must be unique, because Dictionary.Add throws on a repeated key. If
                    // the data list is empty, the map stays empty and is retried on the next
                    // access.
                    _soloBotSeriesMap.Add(botStatsSo.data[i].syncId, i);
                }
            }
            return _soloBotSeriesMap;
        }
    }
    /// <summary>
    /// Returns null for an unknown ID. With the map {"a":0,"b":1}, passing "b" returns data[1].
    /// </summary>
    public static SoloStat GetSoloBotInfo(string syncId)
    {
        SoloBotStats botStatsSo = WordOnAssetLoader.instance.SoloBotStatsScriptableObject;
        if (SoloBotSeriesMap.ContainsKey(syncId))
            return botStatsSo.data[SoloBotSeriesMap[syncId]];
        return null;
    }
}
