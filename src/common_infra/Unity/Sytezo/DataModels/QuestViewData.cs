/*
 * Holds one quest's display data as public mutable fields with no validation, and a ToString that
 * flattens every field into one " : "-separated string.
 */
namespace common_infra.Unity.Sytezo.DataModels
{
    public class QuestViewData
    {
        /// <summary>
        /// Values of status: 0 and 1 in progress, 2 completed and not claimed, 3 claimed.
        /// </summary>
        public enum CompositeStatus { NOT_STARTED = 0, IN_PROGRESS = 1, COMPLETED = 2, CLAIMED = 3 }

        public string questId;
        public string description;
        public string questType;
        public string custom;
        public string iconUrl;

        /// <summary>
        /// Plain int rather than the nested CompositeStatus enum, so any integer can be stored.
        /// </summary>
        public int status;
        public int bucket;
        public int reqProgress;
        public int curProgress;
        public int coinReward;
        public int expiry;
        public bool isDailyQuest;
        public bool isXpromoQuest;
        public string gameHosted;

        public string ToString()
        {
            // Field order differs from declaration order, with questType and custom after
            // coinReward, and bools print as True or False, e.g. "q1 : Win : u : 2 : 0 : 5 : 5 :
            // 10 : ...".
            return questId + " : " + description + " : " + iconUrl + " : " + status + " : " + bucket + " : " + reqProgress + " : " + curProgress + " : " + coinReward + " : " + questType + " : " + custom + " : " + expiry + " : " + isDailyQuest + " : " + isXpromoQuest + " : " + gameHosted;
        }
    }
}
