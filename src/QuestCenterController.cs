/*
 * Keeps a client-side copy of the quest list and answers quest and daily-quest questions for the
 * rest of the game. Awake publishes the component as the static instance and subscribes to
 * QuestEvents; OnDestroy removes the same handlers. Each fetched list replaces the cache, is split
 * into daily and lifetime lists, and then raises OnDailyQuestDataUpdated. The daily checks, popup
 * checks and progress totals all read those cached lists. A completed quest fires a notification,
 * may show the first-task popup, and sends tracking. It also sets a static flag that the next
 * CanShowDailyQuestAutoPopup call reads and clears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using common_infra.Unity.Client.DataUpdate;
using common_infra.Unity.Client.Notifications;
using common_infra.Unity.Sytezo.DataModels;
using WellaLor;
using PSofa;

/// <summary>
/// 1. This Controller class acts as the main way to interface with the Quests V2 System, both Daily and Lifetime, for other classes/structs in Word On
/// 2. It also handles all QC related Track calls again for the Daily and Lifetime Sections and doesn't need input from the SytezoQuestsManager or any FluttherView call functions
/// </summary>
public class QuestCenterController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no guard, so whichever instance wakes last is the one the static helpers
    /// reach.
    /// </summary>
    public static QuestCenterController instance;
    
    //Task Section
    private const string DQ = "DQ";

    public static event Action OnDailyQuestDataUpdated;
    /// <summary>
    /// Static, so it outlives any single controller; set by OnDailyQuestComplete and cleared only
    /// when CanShowDailyQuestAutoPopup reads it.
    /// </summary>
    private static bool dailyQuestTaskCompleted = false;

    /// <summary>
    /// Turns played today must reach at least this count before the first-task popup may show while
    /// PopupInterruptionsExp is 1.
    /// </summary>
    const int MIN_MOVE_TO_SHOW_QC_FIRST_TASK_FTUE = 5;
    
    private void RaiseOnDailyQuestDataUpdated()
    {
        OnDailyQuestDataUpdated?.Invoke();
    }
    
    private int _completedQuestCount = 0;
    public int CompletedQuestCount { get => _completedQuestCount; }
    
    /// <summary>
    /// The getter hands out this field itself, but each fetch assigns a new list, so a caller
    /// holding an older reference keeps seeing the older data.
    /// </summary>
    private List<QuestViewData> _questList = new List<QuestViewData>();
    public List<QuestViewData> QuestList { get => _questList; }
    private List<QuestViewData> _lifeTimeQuestList = new List<QuestViewData>();
    public List<QuestViewData> LifeTimeQuestList { get => _lifeTimeQuestList; }

    /// <summary>
    /// Unlike the full list, the daily and lifetime lists are cleared and refilled in place, so
    /// references handed out earlier stay current.
    /// </summary>
    private List<QuestViewData> _dailyQuestList = new List<QuestViewData>();
    public List<QuestViewData> DailyQuestList { get => _dailyQuestList; }

    private void Awake()
    {
        instance = this;
        // Each handler added here must have a matching removal in OnDestroy, or the static events
        // keep a destroyed component alive as a target.
        QuestEvents.OnQuestComplete += OnQuestComplete;
        QuestEvents.OnQuestCenterReady += OnQuestCenterReady;
        QuestEvents.OnQuestCountUpdated += OnQuestCountUpdated;
        QuestEvents.OnQuestViewDataFetched += OnQuestViewDataFetched;
        QuestEvents.OnQuestClaimed += OnQuestClaimed;
    }

    private void OnQuestClaimed(string questId) {
        // Only under PopupInterruptionsExp 1: a claim made while the quest center screen is
        // top-most marks the first-task FTUE as played, which makes
        // CanShowQCFirstTaskCompletePopup return false from then on.
        if(Experiments.PopupInterruptionsExp == 1) {
            if(PSScreenManager.GetTopMostTweenedScreen() is QuestCenterScreenV2) {
                FTUEManager.Instance.SetFTUEPlayed("QC_FIRST_TASK_COMPLETE");
            }
        }
}

    private void OnQuestViewDataFetched(List<QuestViewData> questList)
    {
        // Copied so that later changes to the caller's list do not reach the cache.
        _questList = new List<QuestViewData>(questList);

        int totalQuestsCount = _questList.Count;

        // Cleared before the split so quests from the previous fetch do not pile up; every quest
        // lands in exactly one of the two lists by its isDailyQuest flag.
        _dailyQuestList.Clear();
        _lifeTimeQuestList.Clear();

        for (int questIterator = 0; questIterator < totalQuestsCount; questIterator++)
        {
            QuestViewData questViewData = _questList[questIterator];

            if(questViewData.isDailyQuest)
            {
                _dailyQuestList.Add(questViewData);
            }
            else
            {
                _lifeTimeQuestList.Add(questViewData);
            }
        }
        // Raised only after both lists are rebuilt, so listeners always see a complete split.
        RaiseOnDailyQuestDataUpdated();
    }

    private void OnQuestCountUpdated(QuestStatusCountsData questStatusCountsData)
    {
        _completedQuestCount = questStatusCountsData.completed;
    }

    private void OnQuestComplete(QuestUpdateData questUpdateData)
    {
        TriggerQuestCompleteInGameNotif(questUpdateData);
        ShowQCFirstTaskCompletePopup(questUpdateData);
        // The second argument is ignored; the daily or lifetime label comes from the section
        // instead.
        SendTaskCompleteTracking(questUpdateData,false);

        // Only quests whose section equals "DQ" set the static daily-complete flag.
        if(questUpdateData.section.Equals(DQ)) {
            OnDailyQuestComplete(questUpdateData);
        }

        SytezoQuestsManager.Instance.GetQuestList(); // MAKES SURE ALL QUESTS ARE UP TO DATE
    }

    private void OnQuestCenterReady()
    {
        SytezoQuestsManager.Instance.UpdateAllQuests();
    }

    private void OnDailyQuestComplete(QuestUpdateData questUpdateData)
    {
        dailyQuestTaskCompleted = true;
    }

    #region InGameNotif
    public void TriggerQuestCompleteInGameNotif(QuestUpdateData questsData)
    {
        string description = "Quest task completed! Claim reward now!";

        if(!FTUEManager.Instance.isFTUEPlayed("qcftcftns")) {
            description = "Well done! Collect rewards for completing your first goal!";
            FTUEManager.Instance.SetFTUEPlayed("qcftcftns");
        }

        description = "Quest completed! Claim reward now!";
        GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.QCTaskComplete, description);
    }
    #endregion

    public void ShowQCFirstTaskCompletePopup(QuestUpdateData questUpdateData)
    {
        if (CanShowQCFirstTaskCompletePopup())
        {
            PSScreenManager.ShowPopup<QCFirstTaskCompletePopup>();
        }
    }

    /// <summary>
    /// This check also writes state: whenever the FTUE is unplayed it sets both popup classes'
    /// showPopup flags to true, even on the paths that then return false.
    /// </summary>
    public bool CanShowQCFirstTaskCompletePopup()
    {
        if (!FTUEManager.Instance.isFTUEPlayed("QC_FIRST_TASK_COMPLETE"))
        {
            QCFirstTaskCompletePopup.showPopup = true;
            QcFirstTaskCompletedPopupNew.showPopup = true;

            if(Experiments.PopupInterruptionsExp == 1) {
                int daysSinceIntall = Game.GameInstance.CalculateDaysSinceInstall();

                // Under the experiment it returns false on install day, when no cached quest has
                // status 2, or when fewer than 5 turns were played today. Example: day 3 with a
                // status-2 quest and 4 turns gives false, and 5 turns lets it continue.
                if(!(daysSinceIntall != 0 && IsClaimableQuestAvailable()) || EngagementMetrics.Instance.GetTotalTurnsPlayedToday() < MIN_MOVE_TO_SHOW_QC_FIRST_TASK_FTUE) {
                    return false;
                }
            }

            // The cast yields null unless the top-most screen is HomeScreenV2, so the popup can
            // only show over the home screen, and only when that screen has no open popups.
            WellaLor.TweenedScreen topMostScreen = PSScreenManager.GetTopMostTweenedScreen() as HomeScreenV2;

            if (topMostScreen != null)
            {
                int totalOpenPopuCount = topMostScreen.Popups.Count;

                if(totalOpenPopuCount == 0)
                {                   
                    return true;          
                }
            }
        }

        return false;
    }

    private bool IsClaimableQuestAvailable() {
        if(_questList == null || _questList.Count == 0) {
            return false;
        }

        foreach(QuestViewData questViewData in _questList) {
            // Status 2 is the value the completed and claimable checks count; status 3 is the
            // value the claimed check counts.
            if(questViewData.status == 2) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Opening the quest center marks the first-task FTUE as played and clears both showPopup
    /// flags, so the first-task popup cannot appear afterwards.
    /// </summary>
    public void OpenQuestCenter(string track_f = "")
    {
        SytezoQuestsManager.Instance.UpdateQuestStatusCounts();
        BottomNavHud.RaiseOnResetBottomNavBarButton(BottomNavHudButtonType.Quests, false);
        SytezoQuestsManager.Instance.ShowFlutterQuestCenter();

        if (!FTUEManager.Instance.isFTUEPlayed("QC_FIRST_TASK_COMPLETE"))
        {
            QCFirstTaskCompletePopup.showPopup = false;
            QcFirstTaskCompletedPopupNew.showPopup = false;
            FTUEManager.Instance.SetFTUEPlayed("QC_FIRST_TASK_COMPLETE");
        }

        Track.TrackCounter("main", "footer", "quest_center", "view", track_f, "", "", "", "");
    }

    private void SendTaskCompleteTracking(QuestUpdateData questUpdateData, bool isDailyQuest)
    {
        // A null update sends nothing. Otherwise the section picks the "dq_completed" or
        // "lq_completed" detail, and the coin reward is sent as a string.
        if (questUpdateData == null) return;

        string details = (questUpdateData.section.Equals(DQ)) ? "dq_completed" : "lq_completed";

        Track.TrackCounter("main", "footer", "quest_center", details, questUpdateData.section, questUpdateData.questId, questUpdateData.coinReward + "", "", "");
    }

    #region Daily Quest Basic Functions

    public bool IsDailyQuestUnlocked()
    {
        // On install day, quests unlock only when the unlock day is configured as 0 and either the
        // FTUE is already played or the gameboard has been shown at least 3 times. The FTUE is
        // marked on first success so later calls skip the count. Later days compare elapsed days
        // with the unlock day. Example: unlock day 2, day 1 gives false, day 2 gives true. A null
        // game instance always gives false.
        if (Game.GameInstance != null && Game.GameInstance.CalculateDaysSinceInstall() == 0)
        {
            if (RuntimeWrapper.DailyQuestUnlockDay == 0 && (FTUEManager.Instance.isFTUEPlayed("DQ_UNLOCKED") || LastScreenShownTimes.Instance.GetTotalShownCountForScreen<BaseGameboardScreen>() >= 3))
            {
                if(!FTUEManager.Instance.isFTUEPlayed("DQ_UNLOCKED"))
                {
                    FTUEManager.Instance.SetFTUEPlayed("DQ_UNLOCKED");
                }
                return true;
            }
        }
        else if(Game.GameInstance != null && Game.GameInstance.CalculateDaysSinceInstall() >= RuntimeWrapper.DailyQuestUnlockDay)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The count is compared with the list size, so an empty daily list returns true; the same
    /// holds for the claimed and completed-or-claimed checks.
    /// </summary>
    public bool AreAllDailyQuestsForTodayCompleted()
    {
        bool areAllDailyQuestsForTodayCompleted = false;

        if (_dailyQuestList != null)
        {
            int totalDailyQuestsCount = _dailyQuestList.Count;
            int totalQuestsCompleted = 0;

            for (int questIterator = 0; questIterator < totalDailyQuestsCount; questIterator++)
            {
                QuestViewData questViewData = _dailyQuestList[questIterator];

                if(questViewData.status == 2)
                {
                    totalQuestsCompleted++;
                }
            }

            if(totalQuestsCompleted == totalDailyQuestsCount)
            {
                areAllDailyQuestsForTodayCompleted = true;
            }
        }

        return areAllDailyQuestsForTodayCompleted;
    }

    public bool AreAllDailyQuestsForTodayClaimed()
    {
        bool areAllDailyQuestsForTodayClaimed = false;

        if (_dailyQuestList != null)
        {
            int totalDailyQuestsCount = _dailyQuestList.Count;
            int totalQuestsClaimed = 0;

            for (int questIterator = 0; questIterator < totalDailyQuestsCount; questIterator++)
            {
                QuestViewData questViewData = _dailyQuestList[questIterator];

                if (questViewData.status == 3)
                {
                    totalQuestsClaimed++;
                }
            }

            if (totalQuestsClaimed == totalDailyQuestsCount)
            {
                areAllDailyQuestsForTodayClaimed = true;
            }
        }

        return areAllDailyQuestsForTodayClaimed;
    }

    /// <summary>
    /// Statuses 2 and 3 both count. Example: three quests with statuses 2, 3 and 1 give 2 of 3,
    /// which is false.
    /// </summary>
    public bool AreAllDailyQuestsForTodayCompletedOrClaimed()
    {
        bool areAllDailyQuestsForTodayCompletedOrClaimed = false;

        if (_dailyQuestList != null)
        {
            int totalDailyQuestsCount = _dailyQuestList.Count;
            int totalQuestsCompletedOrClaimed = 0;

            for (int questIterator = 0; questIterator < totalDailyQuestsCount; questIterator++)
            {
                QuestViewData questViewData = _dailyQuestList[questIterator];

                if (questViewData.status == 2 || questViewData.status == 3)
                {
                    totalQuestsCompletedOrClaimed++;
                }
            }

            if (totalQuestsCompletedOrClaimed == totalDailyQuestsCount)
            {
                areAllDailyQuestsForTodayCompletedOrClaimed = true;
            }
        }

        return areAllDailyQuestsForTodayCompletedOrClaimed;
    }

    /// <summary>
    /// Daily quest progress can be shown while the quests are unlocked and some are still open.
    /// </summary>
    public static bool CanShowDailyQuestProgressFlow()
    {
        // An empty daily list counts as all done, so this returns false until quests are cached.
        return instance != null && instance.IsDailyQuestUnlocked() && !instance.AreAllDailyQuestsForTodayCompletedOrClaimed();
    }

    public bool IsAnyDailyQuestRewardClaimable()
    {
        if (_dailyQuestList != null)
        {
            int totalDailyQuestsCount = _dailyQuestList.Count;

            for (int questIterator = 0; questIterator < totalDailyQuestsCount; questIterator++)
            {
                QuestViewData questViewData = _dailyQuestList[questIterator];

                if (questViewData.status == 2)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public int GetTotalDailyQuestsToday()
    {
        if (_dailyQuestList != null)
        {
            return _dailyQuestList.Count;
        }

        return 0;
    }

    /// <summary>
    /// Counts statuses 2 and 3 together, matching AreAllDailyQuestsForTodayCompletedOrClaimed
    /// rather than the status-2-only check.
    /// </summary>
    public int GetTotalDailyQuestsCompletedToday()
    {
        int totalDailyQuestsCompletedToday = 0;

        if (_dailyQuestList != null)
        {
            int totalDailyQuestsCount = _dailyQuestList.Count;

            for (int questIterator = 0; questIterator < totalDailyQuestsCount; questIterator++)
            {
                QuestViewData questViewData = _dailyQuestList[questIterator];

                if (questViewData.status == 2 || questViewData.status == 3)
                {
                    totalDailyQuestsCompletedToday++;
                }
            }
        }

        return totalDailyQuestsCompletedToday;
    }

    public bool CanShowDailyQuestAutoPopup()
    {
        // The flag is consumed on read, so a completion allows at most one auto-popup decision.
        // Under the experiment, that decision also needs a claimable daily quest.
        if(dailyQuestTaskCompleted) {
            dailyQuestTaskCompleted = false;

            if(Experiments.PopupInterruptionsExp == 1) {
                if(IsAnyDailyQuestRewardClaimable()) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else {
                return true;
            }
        }
        else {
            // With no pending completion, auto-popups are considered only after install day, using
            // the progress-based rule.
            if (Game.GameInstance != null && Game.GameInstance.CalculateDaysSinceInstall() > 0)
            {
                return CanAutoPopDailyQuestVar2();
            } 
        }

        return false;
    }

    /// <summary>
    /// Returns true when the quest center gameboard button has not been used today and some open
    /// daily quest, one whose status is neither 2 nor 3, is at least 80% done. Under
    /// PopupInterruptionsExp 1, a quest center view on the same day blocks it; otherwise that check
    /// is dropped.
    /// </summary>
    bool CanAutoPopDailyQuestVar2()
    {
        bool hasUserRecentlySeenTheSameDailyQuestPopup = false;

        long lastShowTimestamp = LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<QuestCenterScreenV2>();
        if (PSUtil.GetDaysDiffBetweenTimestamps(lastShowTimestamp, PSUtil.GetCurrentTimestamp(), true) == 0)
        {
            hasUserRecentlySeenTheSameDailyQuestPopup = true;
        }

        if(Experiments.PopupInterruptionsExp == 0) {
            hasUserRecentlySeenTheSameDailyQuestPopup = false;
        }

        if (EngagementMetrics.Instance.GetTodaysQuestCenterGameboardButtonInteractions(1, true) == 0 && _dailyQuestList != null && _dailyQuestList.Count > 0)
        {
            int totalDailyQuestsCount = _dailyQuestList.Count;

            for (int questIterator = 0; questIterator < totalDailyQuestsCount; questIterator++)
            {
                QuestViewData questViewData = _dailyQuestList[questIterator];

                if(questViewData.status != 2 && questViewData.status != 3 && !hasUserRecentlySeenTheSameDailyQuestPopup)
                {
                    // Casting to float avoids integer division, which would give 0 for any partial
                    // progress. Example: 8 of 10 gives 0.8, which meets the threshold, while 7 of
                    // 10 does not.
                    float fillPercent = ((float)questViewData.curProgress / (float)questViewData.reqProgress);

                    if(fillPercent >= 0.8f)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }
    #endregion

    private void OnDestroy()
    {
        QuestEvents.OnQuestComplete -= OnQuestComplete;
        QuestEvents.OnQuestCenterReady -= OnQuestCenterReady;
        QuestEvents.OnQuestCountUpdated -= OnQuestCountUpdated;
        QuestEvents.OnQuestViewDataFetched -= OnQuestViewDataFetched;
        QuestEvents.OnQuestClaimed -= OnQuestClaimed;
    }

    #region Daily Quest
    /// <summary>
    /// Needs the unlock rule and at least one cached daily quest; ShowDailyQuestPopup returns
    /// silently when this fails.
    /// </summary>
    public bool CanShowDailyQuestsGameboardPopup()
    {
        return IsDailyQuestUnlocked() && _dailyQuestList != null && _dailyQuestList.Count > 0;
    }

    public void ShowDailyQuestPopup(bool autoPopupVersion = false, string trackS = "")
    {
        if(!CanShowDailyQuestsGameboardPopup()) {
            return;
        }

        // The arguments go to the popup as an object array in this order: auto-popup flag first,
        // then the tracking string.
        PSScreenManager.ShowPopup<DailyQuestPopupV2>(new object[] { autoPopupVersion, trackS });
    }

    /// <summary>
    /// Sums reqProgress across daily quests. Example: targets 5 and 10 give 15;
    /// GetDailyQuestTotalCurrentProgress sums curProgress the same way for a matching fraction.
    /// </summary>
    public int GetTotalDailyQuestTarget()
    {
        int totalQuestTarget = 0;

        if (_dailyQuestList != null)
        {
            int totalDailyQuests = _dailyQuestList.Count;

            for (int questIterator = 0; questIterator < totalDailyQuests; questIterator++)
            {
                QuestViewData questViewData = _dailyQuestList[questIterator];
                totalQuestTarget += questViewData.reqProgress;
            }
        }

        return totalQuestTarget;
    }

    public int GetDailyQuestTotalCurrentProgress()
    {
        int totalCurProgress = 0;

        if (_dailyQuestList != null)
        {
            int totalDailyQuests = _dailyQuestList.Count;

            for (int questIterator = 0; questIterator < totalDailyQuests; questIterator++)
            {
                QuestViewData questViewData = _dailyQuestList[questIterator];
                totalCurProgress += questViewData.curProgress;
            }
        }

        return totalCurProgress;
    }
    #endregion

    #region Quest_Center_screen

    public void ShowQuestCenterScreen()
    {
        // An empty cache, before any fetch or after one with no quests, shows an info toaster
        // instead of the screen.
        if(_questList.Count == 0)
        {
            UIController.instance.ShowToaster("Quests Center will be ready soon", Toaster.Type.INFO);
        }
        else
        {
            PSScreenManager.ShowScreen<QuestCenterScreenV2>();
        }
    }

    #endregion
}
