/*
 * Holds a day-based reward event as two objects: a ClassicEventContext with the fixed settings
 * (id, duration, reward days, items) and a ClassicEventServerData with the player's progress
 * (status, start timestamp, streak, today's claim flag). StartEvent sets up fresh progress, and
 * RestoreContent followed by InitializeEvent sets up saved progress. GrantRewardForToday advances
 * the progress through IncrementProgress. OnDayChanged clears the daily claim, or ends or restarts
 * the event once Duration days have passed. SaveContent and RestoreContent keep the progress as
 * JSON under the event id, and subclasses override the virtual hooks, several of which return 0 or
 * -1 here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class ClassicEvent
{
    private ClassicEventContext _eventContextData;
    private ClassicEventServerData _eventServerData;

    public ClassicEventContext EventContextData { get => _eventContextData; set => _eventContextData = value; }
    public ClassicEventServerData EventServerData { get => _eventServerData; set => _eventServerData = value; }

    public ClassicEvent () {}

    public ClassicEvent (ClassicEventContext contextualData) {
        EventContextData = contextualData;
    }

    /// <summary>
    /// Does nothing without context data; when no progress exists yet, the empty string is wrapped
    /// and stored under the event id.
    /// </summary>
    public void SaveContent (JSONObject dataToSave) {
        if (EventContextData != null) {
            string value = string.Empty;
            if (EventServerData != null) {
                value = JsonConvert.SerializeObject(EventServerData);
            }
            JSONObject serverJson = new JSONObject(value, -2, false, false);
            value = PSUtil.StringifyInnerJson(serverJson);
            dataToSave.AddField(EventContextData.EventId, value);
        }
    }

    /// <summary>
    /// Leaves EventServerData unchanged when the field is absent or empty, so a missing save keeps
    /// whatever progress the object already holds.
    /// </summary>
    public void RestoreContent (JSONObject jsonObject) {
        if (EventContextData != null) {
            if (jsonObject.HasField(EventContextData.EventId)) {
                string jsonString = jsonObject.GetField(EventContextData.EventId).str;
                if (!string.IsNullOrEmpty(jsonString)) {
                    string newJsonString = PSUtil.DestringifyInnerJsonString(jsonString);
                    EventServerData = JsonConvert.DeserializeObject<ClassicEventServerData>(newJsonString);
                }
            }
        }
    }

    /// <summary>
    /// Gives whole days between the start and now; TimeSpan.Days truncates, so 47 hours counts as
    /// 1. EventServerData must be set.
    /// </summary>
    public int CalculateDaysSinceEventStart () {
        long currTimeStamp = PSUtil.GetCurrentTimestamp();
        DateTime currTime = PSUtil.ConvertTimestampToDateTime(currTimeStamp);
        DateTime evnStartTime = PSUtil.ConvertTimestampToDateTime(EventServerData.EventStartedDateTimeStamp);
        return (currTime - evnStartTime).Days;
    }

    /// <summary>
    /// At Duration or more days since the start, the event is reset (restarted or completed) and
    /// true is returned. Otherwise only the claim flag is cleared, so one more reward can be
    /// claimed. With no progress it returns false.
    /// </summary>
    public virtual bool OnDayChanged (int daysLapsed) {
        bool state = false;
        if (EventServerData != null) {
            int daysPassed = CalculateDaysSinceEventStart();
            if (daysPassed >= EventContextData.Duration) {
                state = true;
                ResetContent();
            }
            else {
                EventServerData.ClaimedRewardForTheDay = false;
            }
        }
        return state;
    }

    /// <summary>
    /// Used for progress restored from a save: only NOT_STARTED is promoted, and an existing
    /// STARTED or COMPLETED status is kept. EventServerData must be set.
    /// </summary>
    public virtual void InitializeEvent () {
        if (EventServerData.status == EventStatus.NOT_STARTED) {
            EventServerData.status = EventStatus.STARTED;
        }
        CheckAndOverrideEventRuntimeValues();
    }

    /// <summary>
    /// The override runs before the fresh progress is built, so Duration is final when the event
    /// starts; any earlier progress is replaced.
    /// </summary>
    public virtual void StartEvent () {
        CheckAndOverrideEventRuntimeValues();
        EventServerData = new ClassicEventServerData();
        EventServerData.status = EventStatus.STARTED;
        EventServerData.EventStartedDateTimeStamp = PSUtil.GetCurrentTimestamp();
        EventServerData.ActiveStreakDay = 0;
    }

    /// <summary>
    /// A repetitive event starts a new run from now with streak 0; any other event keeps its data
    /// and is marked COMPLETED.
    /// </summary>
    public void ResetContent () {
        if (EventContextData.Repetitive) {
            EventServerData = new ClassicEventServerData();
            EventServerData.ActiveStreakDay = 0;
            EventServerData.ClaimedRewardForTheDay = false;
            EventServerData.EventStartedDateTimeStamp = PSUtil.GetCurrentTimestamp();
        }
        else {
            EventServerData.status = EventStatus.COMPLETED;
        }
    }

    public virtual void GrantRewardForToday () {
        IncrementProgress();
    }

    /// <summary>
    /// True when today's reward is unclaimed and the next streak day is both listed in
    /// daysToGrantRewards and within Duration; streak 2 with reward days 1 to 7 and Duration 7
    /// checks day 3 and returns true.
    /// </summary>
    public virtual bool CanGrantRewardForToday () {
        if (EventServerData != null && EventContextData != null && InventoryManager.Instance != null && !EventServerData.ClaimedRewardForTheDay) {
            int streakDay = EventServerData.ActiveStreakDay;
            if (EventContextData.daysToGrantRewards.Contains(streakDay + 1) && streakDay + 1 <= EventContextData.Duration) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// DurationOverrideRuntime holds a type name and a public static parameterless method name
    /// separated by a colon. The method is invoked through reflection, its result cast to int
    /// replaces Duration, and DurationInSecs becomes that value times
    /// Constants.SECONDS_IN_A_MINUTE.
    /// </summary>
    protected void CheckAndOverrideEventRuntimeValues () {
        if (!string.IsNullOrEmpty(EventContextData.DurationOverrideRuntime)) {
            string durationOverrideRuntime = EventContextData.DurationOverrideRuntime.Trim();
            string[] parts = durationOverrideRuntime.Split(':');
            Type type = Type.GetType(parts[0]);
            var methodInfo = type.GetMethod(parts[1], System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Static);
            EventContextData.Duration = (int)methodInfo.Invoke(null, new object[] { });
            EventContextData.DurationInSecs = EventContextData.Duration * Constants.SECONDS_IN_A_MINUTE;
        }
    }

    public virtual int GetDaysRemaining () {
        return 0;
    }

    public virtual int GetCurrentProgress () {
        return 0;
    }

    public virtual int CheckForDaysLapsed () {
        return 0;
    }

    /// <summary>
    /// The streak and claim flag change before the save and sync requests, so the stored state
    /// includes the new step.
    /// </summary>
    public virtual void IncrementProgress () {
        if (EventServerData != null) {
            EventServerData.ActiveStreakDay++;
            EventServerData.ClaimedRewardForTheDay = true;
        }
        PSGameUtil.RequestSaveContent(Game.GameInstance, false);
        PSEngineEvents.RaiseSyncToServer(Game.GameInstance, false, "none");
    }

    /// <summary>
    /// Returns null when no InventoryManager exists. Entry i pairs the consumables of
    /// RewardsToGrant[i] with daysToGrantRewards[i], so that list needs at least as many entries.
    /// </summary>
    public virtual List<ClassicEventReward> GetAllMileStoneRewards () {
        if (InventoryManager.Instance == null) {
            return null;
        }
        List<ClassicEventReward> allEventRewards = new List<ClassicEventReward>();
        for (int i = 0; i < EventContextData.RewardsToGrant.Count; i++) {
            Dictionary<string, int> consumableValues = new Dictionary<string, int>();
            InventoryItem inventoryItem = InventoryManager.Instance.GetInventoryItem(EventContextData.RewardsToGrant[i]);
            consumableValues = InventoryManager.Instance.GetAllConsumableValues(inventoryItem, consumableValues, inventoryItem.GetRuntimeOverrideValue());
            ClassicEventReward classicEventReward = new ClassicEventReward();
            classicEventReward.consumables = consumableValues;
            classicEventReward.day = EventContextData.daysToGrantRewards[i];
            allEventRewards.Add(classicEventReward);
        }
        return allEventRewards;
    }

    public bool IsRewardClaimedForToday () {
        return EventServerData.ClaimedRewardForTheDay;
    }

    /// <summary>
    /// Reads the entry at GetCurrentProgress() - 1 and its "Coins" value; when called after
    /// progress has moved on, this is the reward just granted.
    /// </summary>
    public virtual int GetRewardValueForToday () {
        List<ClassicEventReward> achievingRewards = GetAllMileStoneRewards();
        ClassicEventReward todaysReward = achievingRewards[GetCurrentProgress() - 1];
        return todaysReward.consumables["Coins"];
    }

    public virtual int GetClosestRewardDay () {
        return -1;
    }

    public virtual void SendEventEndTracking (string eventName) { }
}
