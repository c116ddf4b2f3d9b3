/*
 * Holds debug values for one multiplayer game and renders them as indented JSON. The JsonProperty
 * attributes set the output key names, so most keys differ from the field names (for example,
 * Duration is written as "RetentionBotResponseDurationInSeconds").
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DebugMultiPlayerGameInfo
{
    [JsonProperty("RetentionBotThresholdValue")]
    public int ThresholdValue = 0;
    [JsonProperty("RetentionBotAvgMovesInLast7Sessions")]
    public float AvgMovesInLast7Sessions = 0;
    [JsonProperty("RetentionBotMovesPlayedInCurrentSession")]
    public int MovesPlayedInCurrentSession = 0;
    [JsonProperty("RetentionBotResponseDurationInSeconds")]
    public long Duration = 0;
    [JsonProperty("RetentionBotOpenGames")]
    public int OpenGames = 0;
    [JsonProperty("HighestScoreWord")]
    public string HighestScoreWord;
    [JsonProperty("AverageScoreWord")]
    public string AverageScoreWord;
    [JsonProperty("LowestScoreWord")]
    public string LowestScoreWord;
    
    public static string PrintCurrentDebugInfo(MultiPlayerGame game)
    {
        DebugMultiPlayerGameInfo info = game.DebugMultiPlayerGameInfo;
        // The game's own DebugMultiPlayerGameInfo object is serialized, so the text shows its
        // values at the moment of the call; if that object is null, Json.NET writes the text
        // "null".
        string info_string = JsonConvert.SerializeObject(info, Formatting.Indented);
        
        return info_string;
    }
}
