/*
 * Holds one quest record deserialized by Newtonsoft, with each short JSON key mapped to a field
 * through JsonProperty. Keys absent from the JSON leave a field at its default, null or 0.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace common_infra.Unity.Sytezo.DataModels
{
    public class AdwallQuestsData
    {
        [JsonProperty("qt")]
        public string questType;
        [JsonProperty("id")]
        public string questId;
        [JsonProperty("d")]
        public string description;
        [JsonProperty("gh")]
        public int gameHosted;
        [JsonProperty("pa")]
        public Dictionary<string,string> parameters;
        [JsonProperty("col")]
        public List<string> countries;
        [JsonProperty("creatives")]
        public Dictionary<string, string> creatives;
        [JsonProperty("cl")]
        public int client;
        [JsonProperty("r")]
        public List<string> relatedQuests;
        [JsonProperty("p")]
        public int priority;
        /// <summary>
        /// enabled is an int rather than a bool, so it holds whatever number the JSON carries.
        /// </summary>
        [JsonProperty("enabled")]
        public int enabled;
        [JsonProperty("min_build")]
        public int minBuild;
        [JsonProperty("re")]
        public string reward;
        [JsonProperty("custom")]
        public Dictionary<string, string> custom;
    }
}
