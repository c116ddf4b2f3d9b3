/*
 * Decides whether the unlimited-swap event may appear and is still running, grants its reward
 * item, and reports the minutes left. The experiment variant picks the turn and install-day
 * thresholds from runtime values. Whether the event is active depends on the first reward item:
 * before it is in inventory the event counts as active; once granted, it is active only within
 * DurationInSecs of the grant timestamp. Granting resets that timestamp and registers a
 * TimeManager callback that raises COMPLETED when the window ends.
 */
using System;
using System.Linq;
using UnityEngine;
using MonsterLove.StateMachine;
using Firebase.Analytics;
using GameEnums;
using Newtonsoft.Json;
using UnityConstants;
using static GameEnums.GUITileEnum;
using Obsario;
using Facebook.Unity;
using QuestSystemEnums;
using Engagement;
using GameAnalyticsEnums;
using Random = System.Random;
using ReferralCampaignEnums;
using ScriptableObjectScripts;
using ReferralCampaign;
using Room;
using Farm;
using TournamentEnums;
using Tournament;
using PowerupFlags;
using Phrase;
using PhraseEnums;
using Pvp;
using PvpEnums;
using UnityEngine.SceneManagement;
using UpgradedHelpPopup;
using ClaimRewardGameActionEnums;
using TreasureChestTaskProcessors;
using TreasureHunt;
using TreasureHuntEnums;
using UnityEngine.UI;
using I18NEnums;
using ProgressEntityEnum;
using ProgressRewardEnum;

public class FreeSwapEvent : ClassicEvent
{
    /// <summary>
    /// True only after the reward has been granted and while the timed window is still open.
    /// </summary>
    public bool IsFreeSwapAllowed()
    {
        if (EventContextData != null)
        {
            // The first RewardsToGrant entry is the event's reward item; its presence in inventory
            // marks the reward as already granted.
            string itemId = EventContextData.RewardsToGrant[0];
            if (IsEventActive())
            {
                if (InventoryManager.Instance.IsItemAddedToInventory(itemId))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Needs an active event, the fixed reward id not yet owned, and at least unlockTurn turns
    /// today, since &gt; unlockTurn-1 equals &gt;= unlockTurn (unlockTurn 5 needs 5 turns).
    /// </summary>
    public static bool CanShowUnlimitedSwapPopup()
    {
        var totalTurnPlayed = EngagementMetrics.Instance.GetTotalTurnsPlayedToday();
        var freeSwapEvent = EventsManager.Instance.GetActiveEvent("FreeSwapEvent");
        var unlockTurn = Runtime.UnlimitedSwapsUnlockMoves.variant2;
        // Variant 3 uses its own threshold; every other experiment value uses variant2.
        if (Experiments.UnlimitedSwaps == 3)
        {
            unlockTurn = Runtime.UnlimitedSwapsUnlockMoves.variant3;
        }
        if (freeSwapEvent != null &&
            !InventoryManager.Instance.IsItemAddedToInventory("UnlimitedSwap_Reward_1") &&
            totalTurnPlayed > unlockTurn-1)
        {
            return true;
        }

        return false;
    }

    public static bool IsEventActive()
    {
        // Experiment value 0 turns the event off entirely.
        if (Experiments.UnlimitedSwaps == 0)
        {
            return false;
        }

        var freeSwapEvent = EventsManager.Instance.GetActiveEvent("FreeSwapEvent");
        var totalTurnPlayed = EngagementMetrics.Instance.GetTotalTurnsPlayedToday();
        var unlockTurn = Runtime.UnlimitedSwapsUnlockMoves.variant2;
        if (Experiments.UnlimitedSwaps == 3)
        {
            unlockTurn = Runtime.UnlimitedSwapsUnlockMoves.variant3;
        }
        if (freeSwapEvent == null)
        {
            // With no event object yet, this is the start check; with unlockTurn 5, 4 turns today
            // already pass. Once the event is in AllCompletedEvents it never reports active again
            // through this branch.
            if (Game.GameInstance != null &&
                IsDaysPassedConditionMetForFreeSwap &&
                (totalTurnPlayed >= unlockTurn-1) && 
                !EventsManager.Instance.AllCompletedEvents.Contains("FreeSwapEvent") 
                )
            {   
                return true;
            }
        }
        else
        {
            if (freeSwapEvent.EventContextData != null && freeSwapEvent.EventServerData != null)
            {
                string itemId = freeSwapEvent.EventContextData.RewardsToGrant[0];
                // Reward not yet granted falls to the else branch and counts as active so it can
                // still be granted.
                if (InventoryManager.Instance.IsItemAddedToInventory(itemId))
                {
                    long now = PSUtil.GetCurrentTimestamp();
                    long time = freeSwapEvent.EventServerData.EventStartedDateTimeStamp;
                
                    // Example: started 1000, duration 600, now 1500 gives 500 <= 600, still
                    // active; at 1700, 700 > 600 ends it.
                    if (now - time <= freeSwapEvent.EventContextData.DurationInSecs)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            
        }

        return false;
    }

    /// <summary>
    /// Only variants 2 and 3 can pass; any other value yields false.
    /// </summary>
    static bool IsDaysPassedConditionMetForFreeSwap
    {
        get
        {
            return (Experiments.UnlimitedSwaps == 2 && Game.GameInstance.CalculateDaysSinceInstall() >= Runtime.UnlimitedSwapsUnlockDays.variant2)
                   || (Experiments.UnlimitedSwaps == 3 && Game.GameInstance.CalculateDaysSinceInstall() >= Runtime.UnlimitedSwapsUnlockDays.variant3);
        }
    }

    public override bool OnDayChanged(int daysLapsed)
    {
        return false;
    }

    public override void InitializeEvent()
    {
        base.InitializeEvent();
        
        if (TimeManager.Instance != null && this.EventServerData != null && this.EventContextData != null)
        {
            long eventExpirationTime = this.EventServerData.EventStartedDateTimeStamp + this.EventContextData.DurationInSecs;
            // Reschedules the expiry check from saved server data.
            TimeManager.Instance.RegisterForTimeComplete(eventExpirationTime, UpdateEventStatus);
        } 
    }

    void UpdateEventStatus()
    {
        // The STARTED check stops COMPLETED being raised again after the status has moved on.
        if (!IsEventActive() &&
        EventServerData.status == EventStatus.STARTED)
        {
            EventsManager.RaiseOnEventProgressUpdated(this, EventStatus.COMPLETED);
        }  
    }

    public override void StartEvent()
    {
        CheckAndOverrideEventRuntimeValues();
        this.EventServerData = new ClassicEventServerData();
        this.EventServerData.status = EventStatus.STARTED;
        EventServerData.ActiveStreakDay = 0;
    }

    public override bool CanGrantRewardForToday()
    {
        if (EventContextData != null)
        {
            string itemId = EventContextData.RewardsToGrant[0];
            if (IsEventActive())
            {
                if (!InventoryManager.Instance.IsItemAddedToInventory(itemId))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public override void GrantRewardForToday()
    {
        if (this.EventServerData != null &&
            this.EventContextData != null &&
            InventoryManager.Instance != null)
        {
            string itemId = EventContextData.RewardsToGrant[0];
            int amount = EventContextData.RewardToGrantAmount[0];
            InventoryManager.Instance.GrantItem(itemId, amount);
            // The window is measured from the grant moment, not from when the event began.
            EventServerData.EventStartedDateTimeStamp = PSUtil.GetCurrentTimestamp();
            TimeManager.Instance.RegisterForTimeComplete(EventServerData.EventStartedDateTimeStamp + EventContextData.DurationInSecs, UpdateEventStatus);
        }
       
        // Save and sync run even when the guard above skipped the grant.
        PSGameUtil.RequestSaveContent(Game.GameInstance, false);
        PSEngineEvents.RaiseSyncToServer(Game.GameInstance, false, "none");
    }

    public int GetRemainingTime()
    {
        long serverDate = EventServerData.EventStartedDateTimeStamp;
        long durationInSecs = EventContextData.DurationInSecs;
        // Example: start 1000, duration 600, now 1300 gives 300 seconds, 5 whole minutes, returned
        // as 6 unless the runtime timer is smaller.
        long time = ((serverDate + durationInSecs) - PSUtil.GetCurrentTimestamp());
        if (time > 0)
        {
            int minutes = (int)time / 60;
            if (minutes+1 > Runtime.UnlimitedSwapsTimer.time)
            {
                return Runtime.UnlimitedSwapsTimer.time;
            }
            else
            {
                return minutes+1;
            }
        }
        else
        {
            // Returns 1 once the window has passed.
            return 1;
        }
    }
    public override void SendEventEndTracking(string eventName)
    {

        if (eventName == "FreeSwapEvent")
        {
            // Sends the end counter only for this event's name.
            Track.TrackCounter("unlimited_swaps", "", "", "end", "", "", "", "", "");
        }
    }
    
    public static int GetDurationRuntimeOverridenValue()
    {
        return Runtime.UnlimitedSwapsTimer.time;
    }
}
