/*
 * Holds matches plus an integer refresh time, serialized under the JSON keys "1" and "2".
 */
using System.Collections.Generic;

public class MatchList
{
    [Newtonsoft.Json.JsonProperty("1")]
    public int lastRefreshAt;

    [Newtonsoft.Json.JsonProperty("2")]
    public List<Match> matches;
}
