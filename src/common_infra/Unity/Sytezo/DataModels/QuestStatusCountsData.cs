using System.Collections.Generic;

namespace common_infra.Unity.Sytezo.DataModels
{
    /// <summary>
    /// Counts and id lists are filled independently, so nothing here keeps completed equal to
    /// completedIds.Count. Because claimed quests are also counted as completed, claimed should
    /// never exceed completed.
    /// </summary>
    public class QuestStatusCountsData
    {
        /// <summary>
        /// The value of this digest is the number of quests that have been completed (May or may not be claimed)
        /// </summary>
        public int completed;
        
        /// <summary>
        /// The value in this digest is the number of quests that have still not been completed.
        /// </summary>
        public int active;
        
        /// <summary>
        /// The value in this digest is the number of quest that have been completed and also claimed.
        /// </summary>
        public int claimed;
        
        /// <summary>
        /// Quest IDs for all the completed quests
        /// </summary>
        public List<string> completedIds;
        
        /// <summary>
        /// Quest IDs for all the active quests
        /// </summary>
        public List<string> activeIds;
        
        /// <summary>
        /// Quest IDs for all the claimed quests
        /// </summary>
        public List<string> claimedIds;
    }
}
