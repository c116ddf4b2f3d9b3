/*
 * Runs a consecutive-day login bonus on top of ClassicEvent: each claim grants the reward at the
 * current streak position, and a missed day or a finished run resets the streak at the next day
 * change. The static checks gate the feature on the DailyBonus experiment and on signs that the
 * player is past the first session. GetRuntimeOverridenValue maps a reward item to its
 * experiment-specific coin amount.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DailyBonusEvent : ClassicEvent {
    public static bool IsEventActive () {
        if (IsFeatureExperimentOn()) {
            int daysSinceInstalled = Game.GameInstance.CalculateDaysSinceInstall();
            var screenShownCount = LastScreenShownTimes.Instance.GetTotalShownCountForScreen<HomeScreenV2>();
            var totalSessionsToday = EngagementMetrics.Instance.GetTotalSessionCountToday();

            // Active when the game was installed before today, the home screen has been shown, or
            // there was more than one session today.
            if ((daysSinceInstalled > 0 || screenShownCount > 0) || totalSessionsToday > 1) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Needs an active instance that can grant today, plus the same activity test but with the home
    /// screen shown more than once, or a session count of -1.
    /// </summary>
    public static bool CanClaimDailyLoginReward () {
        if (IsFeatureExperimentOn()) {
            DailyBonusEvent dailyBonusEvent = (DailyBonusEvent)EventsManager.Instance.GetActiveEvent("DailyBonusEvent");
            var screenShownCount = LastScreenShownTimes.Instance.GetTotalShownCountForScreen<HomeScreenV2>();
            int daysSinceInstalled = Game.GameInstance.CalculateDaysSinceInstall();
            var totalSessionsToday = EngagementMetrics.Instance.GetTotalSessionCountToday();
            if (dailyBonusEvent != null && dailyBonusEvent.CanGrantRewardForToday() &&
                (((daysSinceInstalled > 0 || screenShownCount > 1) || totalSessionsToday > 1) ||
                totalSessionsToday == -1)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Days since start minus streak plus one. With a claim on every day so far, day 3 (streak 3)
    /// gives 3 - 3 + 1 = 1; skipping a day leaves streak 3 on day 4 and gives 2.
    /// </summary>
    public override int CheckForDaysLapsed () {
        ClassicEvent dailyBonusEvent = EventsManager.Instance.GetActiveEvent("DailyBonusEvent");
        if (dailyBonusEvent != null) {
            int daysPassed = dailyBonusEvent.CalculateDaysSinceEventStart();
            return daysPassed - dailyBonusEvent.EventServerData.ActiveStreakDay + 1;
        }
        return 0;
    }

    /// <summary>
    /// Finds the item's position in RewardsToGrant and returns the coin amount at the same position
    /// in dailyBonusRewards for the current DailyBonus value; empty when any lookup fails.
    /// </summary>
    public static Dictionary<string, int> GetRuntimeOverridenValue (string itemId) {
        Dictionary<string, int> consumablesValues = new Dictionary<string, int>();
        if (EventsManager.Instance != null && EventsManager.Instance.AllEventsContexts.ContainsKey("DailyBonusEvent") && RuntimeWrapper.DailyBonusRuntimeValues.ContainsKey(Experiments.DailyBonus)) {
            ClassicEventContext dailyBonusContext = EventsManager.Instance.AllEventsContexts["DailyBonusEvent"];
            int commonIndex = dailyBonusContext.RewardsToGrant.IndexOf(itemId);
            if (commonIndex >= 0) {
                consumablesValues.Add("Coins", RuntimeWrapper.DailyBonusRuntimeValues[Experiments.DailyBonus].dailyBonusRewards[commonIndex]);
            }
        }
        return consumablesValues;
    }

    /// <summary>
    /// Resets when the caller reports more than one lapsed day, the streak computation shows a
    /// missed day, or the base already ended the run. The result is saved and synced in every case.
    /// </summary>
    public override bool OnDayChanged (int daysLapsed) {
        bool ret = base.OnDayChanged(daysLapsed);
        int daysPassed = CalculateDaysSinceEventStart();
        int computedDaysLapsed = daysPassed - EventServerData.ActiveStreakDay + 1;
        if ((daysLapsed > 1 || computedDaysLapsed > 1) || ret) {
            ret = true;
            ResetContent();
        }
        PSGameUtil.RequestSaveContent(Game.GameInstance, false);
        PSGameUtil.RequestedSyncToServer(Game.GameInstance, "none");
        return ret;
    }

    /// <summary>
    /// Counts remaining claims, not calendar days.
    /// </summary>
    public override int GetDaysRemaining () {
        if (EventServerData != null && EventContextData != null) {
            return (EventContextData.Duration - EventServerData.ActiveStreakDay);
        }
        return base.GetDaysRemaining();
    }

    public override void GrantRewardForToday () {
        if (EventServerData != null && EventContextData != null && InventoryManager.Instance != null) {
            int streakDay = EventServerData.ActiveStreakDay;
            if (CanGrantRewardForToday()) {
                // Reward lists are indexed by streak position, so entry streakDay is the reward
                // for claim number streakDay + 1.
                string item = EventContextData.RewardsToGrant[streakDay];
                int qty = EventContextData.RewardToGrantAmount[streakDay];
                InventoryManager.Instance.GrantItem(item, qty);
                int totalCash = Economy.instance.TotalCoins;
                // Increments the streak, so GetRewardValueForToday below reads index streakDay,
                // the reward just granted.
                base.GrantRewardForToday();
                Track.TrackCounter("cash", "earn", "daily_bonus", (streakDay + 1).ToString(), totalCash.ToString(), GetRewardValueForToday().ToString(), "", "", "");
            }
        }
    }

    public override int GetCurrentProgress () {
        if (EventServerData != null) {
            return EventServerData.ActiveStreakDay;
        }
        return -1;
    }

    public static bool IsFeatureExperimentOn () {
        if (Experiments.DailyBonus > 0) {
            return true;
        }
        return false;
    }
}
