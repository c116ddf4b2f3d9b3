/*
 * Receives the quest library's callbacks through IQuestsCallbacks and turns most of them into
 * QuestEvents broadcasts for the game to observe. A claim credits coins through Economy and then
 * announces the claim. Toasts go straight to UIController, and several callbacks have empty
 * bodies.
 */
using System.Collections.Generic;
using common_infra.Unity.Sytezo.DataModels;
using common_infra.Unity.Sytezo.Interfaces;

public class QuestCallbacksImpl : IQuestsCallbacks {
    public void UpdateQuestViewList(List<QuestViewData> listOfQuests) {
        QuestEvents.RaiseOnQuestViewDataFetched(listOfQuests);
    }
    
    public void AddCash(int cash, string questId) {
        // The coins are credited first, and only then is the claim raised with the same quest id.
        Economy.Instance.AddCoins(cash, "earn", "quest_center", questId);
        QuestEvents.RaiseOnQuestClaimed(questId);
    }
    
    public void ResetDailyQuests() {
        QuestEvents.RaiseOnResetDailyQuests();
    }
    
    public void UpdateQuestCounts(QuestStatusCountsData questStatusCounts) {
        QuestEvents.RaiseOnQuestCountUpdated(questStatusCounts);
    }
    
    public void UpdateNewTag() { }
    
    public void NotifyQuestComplete(QuestUpdateData questUpdateData) {
        QuestEvents.RaiseOnQuestComplete(questUpdateData);
    }
    
    public void NotifyQuestMilestone(QuestUpdateData questUpdateData) { }
    public void NotifyQuestClaim(string questId) { }

    public void UpdateQuestClaim(List<QuestViewData> updatedQuests) {
        // A null or empty list returns early. Otherwise each quest is raised on its own through
        // OnNewQuestDataFetched, in list order, so a listener sees one event per updated quest.
        if (null == updatedQuests || updatedQuests.Count == 0) return;
        int length = updatedQuests.Count;
        for (int i = 0; i < length; i++) {
            QuestEvents.RaiseOnNewQuestDataFetched(updatedQuests[i]);
        }
    }

    public void ToastMessage(string msg) {
        UIController.instance.ShowToaster(msg, Toaster.Type.INFO);
    }

    public void NotifyLoadComplete() {
        QuestEvents.RaiseOnQuestCenterReady();
    }

    public void NotifyInitComplete(bool initComplete) { }
    public void UpdateEligibleGames(QuestEligibleGamesData questEligibleGamesData) { }
}
