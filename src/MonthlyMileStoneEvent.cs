/*
 * Milestone event built on ClassicEvent: every claim advances the streak by one, but coins are
 * granted only when the new streak day is listed in daysToGrantRewards, using the reward at that
 * day's position in the list. Remaining time counts calendar days from the start, whereas the
 * daily bonus counts claims. Lapsed days are judged from the active DailyBonusEvent's streak, and
 * activity and runtime coin values reuse the DailyBonus experiment.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MonthlyMileStoneEvent : ClassicEvent {
    public static bool IsEventActive () {
        if (IsFeatureExperimentOn()) {
            int daysSinceInstalled = Game.GameInstance.CalculateDaysSinceInstall();
            var screenShownCount = LastScreenShownTimes.Instance.GetTotalShownCountForScreen<HomeScreenV2>();
            var totalSessionsToday = EngagementMetrics.Instance.GetTotalSessionCountToday();

            if ((daysSinceInstalled > 0 || screenShownCount > 0) || totalSessionsToday > 1) {
                return true;
            }
        }
        return false;
    }

    public static Dictionary<string, int> GetRuntimeOverridenValue (string itemId) {
        Dictionary<string, int> consumablesValues = new Dictionary<string, int>();
        // Same lookup as the daily bonus, but the coin amounts come from monthlyMileStoneRewards
        // for the current DailyBonus value.
        if (EventsManager.Instance != null && EventsManager.Instance.AllEventsContexts.ContainsKey("MonthlyMileStoneEvent") && RuntimeWrapper.DailyBonusRuntimeValues.ContainsKey(Experiments.DailyBonus)) {
            ClassicEventContext dailyBonusContext = EventsManager.Instance.AllEventsContexts["MonthlyMileStoneEvent"];
            int commonIndex = dailyBonusContext.RewardsToGrant.IndexOf(itemId);
            if (commonIndex >= 0) {
                consumablesValues.Add("Coins", RuntimeWrapper.DailyBonusRuntimeValues[Experiments.DailyBonus].monthlyMileStoneRewards[commonIndex]);
            }
        }
        return consumablesValues;
    }

    public override bool OnDayChanged (int daysLapsed) {
        // Only the base duration check applies here; the result is then saved and synced every
        // time.
        bool ret = base.OnDayChanged(daysLapsed);
        PSGameUtil.RequestSaveContent(Game.GameInstance, false);
        PSGameUtil.RequestedSyncToServer(Game.GameInstance, "none");
        return ret;
    }

    public override int CheckForDaysLapsed () {
        // Reads the daily bonus event, not this one: started 5 days ago with streak 3 gives 5 - 3
        // + 1 = 3, which is returned, while a result of 1 or less returns 0.
        ClassicEvent dailyBonusEvent = EventsManager.Instance.GetActiveEvent("DailyBonusEvent");
        if (dailyBonusEvent != null) {
            int daysPassed = dailyBonusEvent.CalculateDaysSinceEventStart();
            int daysLapsed = daysPassed - dailyBonusEvent.EventServerData.ActiveStreakDay + 1;
            if (daysLapsed > 1) {
                return daysLapsed;
            }
        }
        return 0;
    }

    public override int GetDaysRemaining () {
        if (EventServerData != null && EventContextData != null) {
            int currDaysPassedFromStart = CalculateDaysSinceEventStart();
            // Calendar-based: Duration 30 and 12 whole days since the start gives 18.
            return EventContextData.Duration - currDaysPassedFromStart;
        }
        return base.GetDaysRemaining();
    }

    /// <summary>
    /// Time left until the event ends, Duration days after its start; zero once it has passed.
    /// </summary>
    public TimeSpan GetTimeRemainingForEvent () {
        if (EventServerData == null || EventContextData == null) {
            return TimeSpan.Zero;
        }
        DateTime eventEnd = PSUtil.ConvertTimestampToDateTime(EventServerData.EventStartedDateTimeStamp).AddDays(EventContextData.Duration);
        TimeSpan remaining = eventEnd - PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());
        return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
    }

    public override void GrantRewardForToday () {
        if (EventServerData != null && EventContextData != null && InventoryManager.Instance != null) {
            int streakDay = EventServerData.ActiveStreakDay;
            // Position of the next streak day among the reward days, or -1 when that day is not a
            // milestone; with days 7, 14 and 21 and streak 6 it is 0.
            int day = EventContextData.daysToGrantRewards.IndexOf(streakDay + 1);
            if (CanGrantRewardForToday()) {
                string item = EventContextData.RewardsToGrant[day];
                int qty = EventContextData.RewardToGrantAmount[day];
                InventoryManager.Instance.GrantItem(item, qty);
                int totalCash = Economy.instance.TotalCoins;
                IncrementProgress();
                Track.TrackCounter("cash", "earn", "daily_bonus_mbox", (streakDay + 1).ToString(), totalCash.ToString(), GetRewardValueForToday().ToString(), "", "", "");
            }
            else {
                // Whenever CanGrantRewardForToday is false, progress still advances by one without
                // a grant.
                IncrementProgress();
            }
        }
    }

    public override int GetCurrentProgress () {
        if (EventServerData != null) {
            return EventServerData.ActiveStreakDay;
        }
        return -1;
    }

    /// <summary>
    /// Returns the first listed day above the current streak, or -1 after the last one; streak 7
    /// with days 7 and 14 gives 14. This is the nearest day only when the list is in ascending
    /// order.
    /// </summary>
    public override int GetClosestRewardDay () {
        List<int> myDays = EventContextData.daysToGrantRewards;
        int currentDay = EventServerData.ActiveStreakDay;
        foreach(int day in myDays) {
            if (currentDay < day) {
                return day;
            }
        }
        return -1;
    }

    /// <summary>
    /// Called after IncrementProgress, when the streak equals the milestone just reached; that
    /// milestone's position selects the reward, and a non-milestone day returns 0.
    /// </summary>
    public override int GetRewardValueForToday () {
        List<int> myDays = EventContextData.daysToGrantRewards;
        int currentDay = EventServerData.ActiveStreakDay;
        for (int i = 0; i < myDays.Count; i++) {
            if (currentDay == myDays[i]) {
                List<ClassicEventReward> achievingRewards = GetAllMileStoneRewards();
                ClassicEventReward todaysReward = achievingRewards[i];
                return todaysReward.consumables["Coins"];
            }
        }
        return 0;
    }

    public static bool IsFeatureExperimentOn () {
        if (Experiments.DailyBonus > 0) {
            return true;
        }
        return false;
    }
}
