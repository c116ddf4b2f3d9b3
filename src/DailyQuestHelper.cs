/*
 * Plain object that Json.NET fills from one quest entry, with each JsonProperty naming the JSON
 * key for its property.
 */
using Newtonsoft.Json;

public class DailyQuestHelper
{
    [JsonProperty("questId")]
    public string ID { get; set; }
    
    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("iconUrl")]
    public string IconURL { get; set; }
    
    [JsonProperty("status")]
    public int Status { get; set; }
    
    /// <summary>
    /// The required amount, reqProgress, goes into Target, and the current amount, curProgress,
    /// goes into Progress.
    /// </summary>
    [JsonProperty("reqProgress")]
    public int Target { get; set; }
    
    [JsonProperty("curProgress")]
    public int Progress { get; set; }
    
    [JsonProperty("coinReward")]
    public int Reward { get; set; }
    
    [JsonProperty("questType")]
    public string QuestType { get; set; }
}
