/*
 * Acts as a static event hub for quest updates. Each public Action field is a multicast delegate
 * that listeners attach to, and each Raise method invokes its matching field through the
 * null-conditional operator, so raising an event with no subscribers does nothing. The fields are
 * public and static, so any code can add, remove or replace handlers, and a subscription lasts
 * until it is removed.
 */
using System;
using System.Collections.Generic;
using common_infra.Unity.Sytezo.DataModels;

public class QuestEvents {
    public static Action<string> OnQuestClaimed;
    public static Action<QuestViewData> OnNewQuestDataFetched;
    public static Action<QuestStatusCountsData> OnQuestCountUpdated;
    public static Action<QuestUpdateData> OnQuestComplete;
    public static Action OnQuestCenterReady;
    public static Action<List<QuestViewData>> OnQuestViewDataFetched;
    public static Action OnResetDailyQuests;
    public static Action OnAnyQuestTaskActionDone;
    
    /// <summary>
    /// Handlers run synchronously on the raising thread in subscription order. An exception thrown
    /// by one handler stops the handlers after it.
    /// </summary>
    public static void RaiseOnQuestClaimed(string questId) { OnQuestClaimed?.Invoke(questId); }
    public static void RaiseOnNewQuestDataFetched(QuestViewData questViewData) { OnNewQuestDataFetched?.Invoke(questViewData); }
    public static void RaiseOnQuestCountUpdated(QuestStatusCountsData questStatusCountsData) { OnQuestCountUpdated?.Invoke(questStatusCountsData); }
    public static void RaiseOnQuestComplete(QuestUpdateData questUpdateData) { OnQuestComplete?.Invoke(questUpdateData); }
    public static void RaiseOnQuestCenterReady() { OnQuestCenterReady?.Invoke(); }
    public static void RaiseOnQuestViewDataFetched(List<QuestViewData> questViewList) { OnQuestViewDataFetched?.Invoke(questViewList); }
    public static void RaiseOnResetDailyQuests() { OnResetDailyQuests?.Invoke(); }
    public static void RaiseOnAnyQuestTaskActionDone() { OnAnyQuestTaskActionDone?.Invoke(); }
}
