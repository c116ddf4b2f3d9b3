/*
 * Holds four lists of game ids, each starting empty, and formats them into one text line for
 * logging.
 */
using System.Collections.Generic;
using System.Text;

namespace common_infra.Unity.Sytezo.DataModels
{
    public class QuestEligibleGamesData
    {
        public List<int> eligibleGameIds = new List<int>();
        public List<int> completedGameIds = new List<int>();
        public List<int> claimedGameIds = new List<int>();
        public List<int> completeBeforeStartGameIds = new List<int>();

        /// <summary>
        /// Writes every id followed by a comma and keeps the trailing comma, while an empty list
        /// prints only its label. Example: eligible [3,7] with the other lists empty gives
        /// "Elibilbe Ids : 3,7,... Completed Ids : ... Claimed Ids : ... CompleteBeforeStart Ids :
        /// ".
        /// </summary>
        public override string ToString()
        {
            var str = new StringBuilder();

            str.Append("Elibilbe Ids : ");
            foreach (var item in eligibleGameIds)
            {
                str.Append(item);
                str.Append(",");
            }
            
            str.Append("... Completed Ids : ");
            foreach (var item in completedGameIds)
            {
                str.Append(item);
                str.Append(",");
            }
            
            str.Append("... Claimed Ids : ");
            foreach (var item in claimedGameIds)
            {
                str.Append(item);
                str.Append(",");
            }
            
            str.Append("... CompleteBeforeStart Ids : ");
            foreach (var item in completeBeforeStartGameIds)
            {
                str.Append(item);
                str.Append(",");
            }

            return str.ToString();
        }
    }
}
