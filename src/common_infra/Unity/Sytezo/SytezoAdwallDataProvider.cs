using System.Collections.Generic;
using common_infra.Unity.Sytezo.DataModels;

namespace common_infra.Unity.Sytezo
{
    /// <summary>
    /// Holds the offer-wall quests the quest module sent, per feature name and tab.
    /// </summary>
    public class SytezoAdwallDataProvider
    {
        private static SytezoAdwallDataProvider _instance;

        private readonly Dictionary<string, Dictionary<int, AdwallQuestsData>> _featureQuestData =
            new Dictionary<string, Dictionary<int, AdwallQuestsData>>();

        public static SytezoAdwallDataProvider Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SytezoAdwallDataProvider();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Replaces the quests kept for the feature.
        /// </summary>
        public void UpdateFeatureSpecificData(string featureName, Dictionary<int, AdwallQuestsData> featureQuestData)
        {
            _featureQuestData[featureName ?? ""] = featureQuestData ?? new Dictionary<int, AdwallQuestsData>();
        }
    }
}
