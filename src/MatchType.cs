/*
 * Holds several match lists plus an integer fetch time, serialized under the JSON keys "1" and
 * "2".
 */
using System.Collections.Generic;

public class MatchType
{
    [Newtonsoft.Json.JsonProperty("1")]
    public int lastFetchAt;

    [Newtonsoft.Json.JsonProperty("2")]
    public List<MatchList> matchlists;
}
