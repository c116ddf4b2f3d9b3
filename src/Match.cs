/// <summary>
/// One match entry whose three string fields serialize under the JSON keys "1", "2" and "3".
/// </summary>
public class Match
{
    [Newtonsoft.Json.JsonProperty("1")]
    public string userRefId { get; set; }

    [Newtonsoft.Json.JsonProperty("2")]
    public string BucketName { get; set; }

    [Newtonsoft.Json.JsonProperty("3")]
    public string matchInfo { get; set; }
}
