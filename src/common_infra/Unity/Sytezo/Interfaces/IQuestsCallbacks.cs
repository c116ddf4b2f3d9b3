/*
 * Every member returns void, so the caller gets nothing back through these calls, and any result
 * must travel another way. AddCash pairs an amount with a quest id. NotifyInitComplete takes a
 * bool, so an init that did not complete is reported through the same call. The interface sets no
 * order for the calls.
 */
using System.Collections.Generic;
using common_infra.Unity.Sytezo.DataModels;

namespace common_infra.Unity.Sytezo.Interfaces
{
    /// <summary>
    /// What the quest module asks of the game: show quests, grant rewards, report state changes.
    /// </summary>
    public interface IQuestsCallbacks
    {
        void UpdateQuestViewList(List<QuestViewData> listOfQuests);
        void AddCash(int cash, string questId);
        void ResetDailyQuests();
        void UpdateQuestCounts(QuestStatusCountsData questStatusCounts);
        void UpdateNewTag();
        void NotifyQuestComplete(QuestUpdateData questUpdateData);
        void NotifyQuestMilestone(QuestUpdateData questUpdateData);
        void NotifyQuestClaim(string questId);
        void UpdateQuestClaim(List<QuestViewData> updatedQuests);
        void ToastMessage(string msg);
        void NotifyLoadComplete();
        void NotifyInitComplete(bool initComplete);
        void UpdateEligibleGames(QuestEligibleGamesData questEligibleGamesData);
    }
}
