/*
 * Json.NET model of a leaderboard configuration: string rows, schema field names, a generation
 * timestamp and a version, each read from its attributed key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class LeaderBoardConfig
{
    [JsonProperty("config")]
    public List<List<string>> Configs { get; set; }

    [JsonProperty("generatedTs")]
    public string GeneratedTimeStamp { get; set; }

    [JsonProperty("schema")]
    public List<string> DefinedSchema { get; set; }

    [JsonProperty("version")]
    public string dataVersion { get; set; }
}
