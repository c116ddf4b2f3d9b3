/*
 * Holds one quest's update as deserialized by Newtonsoft, using the field names as the JSON keys.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace common_infra.Unity.Sytezo.DataModels
{
    public class QuestUpdateData
    {
        public int status;
        public string questId;
        public string description;
        public string questType;
        public int coinReward;
        public string section;
        public int curProgress;
        public int reqProgress;
        public string custom;

        /// <summary>
        /// When the JSON omits milestone, Populate fills it with 100 on deserialization; an
        /// explicit value is kept as given.
        /// </summary>
        [DefaultValue(100)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public double milestone;
    }
}
