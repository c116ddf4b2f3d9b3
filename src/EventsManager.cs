/*
 * Tracks in-game events: each entry in a context table, keyed by a type name, becomes a live
 * ClassicEvent object once its requirements are met, and it stays in AllActiveEvents until it
 * completes. Awake loads the contexts and picks the engine signal that starts the first pass:
 * entity read for existing users, or login-flow completion for others, who also get a days-lapsed
 * pass after sync. Day changes and played turns trigger later passes. Completion reported through
 * RaiseOnEventProgressUpdated removes the event and, for non-repeating ones, records its id.
 * SaveContent and RestoreContent persist both id lists and rebuild event objects by reflection
 * from the ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[GenerateManager(occurence = EManagerOccurence.GAME, isSingleton = true)]
public class EventsManager : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Awake; the Instance getter reads it but never writes it.
    /// </summary>
    private static EventsManager instance;
    public static EventsManager Instance
    {
        get
        {
            // The getter returns whatever Awake stored in instance after the component is added,
            // so its result depends on Awake having run by then.
            if(instance == null)
            {
                GameManager.Instance.AddMonoBehaviour<EventsManager>();
            }
            
            return instance;
        }
    }

    /// <summary>
    /// Field names under which SaveContent writes, and RestoreContent reads, the active and
    /// completed id lists.
    /// </summary>
    public const string ALL_EVENTS_ID = "aeid";
    public const string ALL_COMPLETED_EVENTS = "ace";

    /// <summary>
    /// Static, so any ClassicEvent can report progress without holding the manager; Awake
    /// subscribes UpdateEventProgress to it and OnDestroy removes it.
    /// </summary>
    public static Action<ClassicEvent, EventStatus> OnUpdateEventProgress;

    public static void RaiseOnEventProgressUpdated(ClassicEvent classicEvent, EventStatus status)
    {
        OnUpdateEventProgress?.Invoke(classicEvent, status);
    }

    /// <summary>
    /// Keyed by the same string as AllEventsContexts, which is also the type name passed to
    /// Type.GetType when the event object is created.
    /// </summary>
    private Dictionary<string, ClassicEvent> _allActiveEvents;
    public Dictionary<string, ClassicEvent> AllActiveEvents
    {
        get => _allActiveEvents;
        set => _allActiveEvents = value;
    }

    /// <summary>
    /// Ids of non-repetitive events that finished; entries are appended and never removed in this
    /// class.
    /// </summary>
    private List<string> _allCompletedEvents = new List<string>();
    public List<string> AllCompletedEvents
    {
        get => _allCompletedEvents;
        set => _allCompletedEvents = value;
    }

    /// <summary>
    /// Filled from ClassicEventScriptableObject in Awake; each key must name a ClassicEvent
    /// subclass that Type.GetType can resolve, or creating the event fails.
    /// </summary>
    public Dictionary<string, ClassicEventContext> _AllEventsContexts;
    public Dictionary<string, ClassicEventContext> AllEventsContexts
    {
        get => _AllEventsContexts;
        set => _AllEventsContexts = value;
    }

    public void Awake()
    {
        // Set first, so Instance already returns this object to any handler that runs during the
        // subscriptions below.
        instance = this;

        AllEventsContexts = ClassicEventScriptableObject.ClassicEventsList;

        AllActiveEvents = new Dictionary<string, ClassicEvent>();

        // Only one of the two first-pass signals is hooked, so OnAllEntititiesRead runs once per
        // start-up for either kind of user.
        if (UserWrapper.Instance.IsExistingUser())
            PSEngineEvents.onAllEntititesRead += OnAllEntititiesRead;
        else
        {
            // For a new user the first pass waits for login to finish, and the days-lapsed
            // catch-up runs after entities are synced.
            PSEngineEvents.onLoginFlowComplete += OnAllEntititiesRead;
            PSEngineEvents.onAllEntitiesSynced += CheckForDaysLapsed;
        }

        PSEngineEvents.RegisterForDayChange(OnDayChanged);
        GameEvents.OnTurnPlayed += OnTurnPlayed;

        OnUpdateEventProgress += UpdateEventProgress;
    }

    private void OnTurnPlayed()
    {
        CheckEventRequirements();
    }

    /// <summary>
    /// Only a COMPLETED status changes the active table; for any other status, or an id that is not
    /// active, the method only saves and syncs. A completed repetitive event is removed but not
    /// recorded, so a later requirement pass can create it again.
    /// </summary>
    private void UpdateEventProgress(ClassicEvent updatedEvent, EventStatus status)
    {
        string eventId = updatedEvent.EventContextData.EventId;

        if (AllActiveEvents.ContainsKey(eventId))
        {
            if (status == EventStatus.COMPLETED)
            {
                ClassicEvent classicEvent = AllActiveEvents[eventId];

                // Reset happens before removal, while the event object is still reachable through
                // the table.
                classicEvent.ResetContent();

                if (!classicEvent.EventContextData.Repetitive)
                {
                    classicEvent.SendEventEndTracking(eventId);
                    AllCompletedEvents.Add(eventId);
                }

                AllActiveEvents.Remove(eventId);
            }
        }

        // Save and sync run after every progress report, whatever its status.
        PSGameUtil.RequestSaveContent(Game.GameInstance);
        PSGameUtil.RequestedSyncToServer(Game.GameInstance, "none");
    }

    /// <summary>
    /// Returns null when the id is not currently active.
    /// </summary>
    public ClassicEvent GetActiveEvent(string eventId)
    {
        if (AllActiveEvents.ContainsKey(eventId))
        {
            return AllActiveEvents[eventId];
        }

        return null;
    }

    /// <summary>
    /// Returns null for an id with no configured context.
    /// </summary>
    public ClassicEventContext GetEventContext(string eventId)
    {
        if (AllEventsContexts.ContainsKey(eventId))
        {
            return AllEventsContexts[eventId];
        }

        return null;
    }

    /// <summary>
    /// For each non-null context whose requirements pass and that is not yet active, creates an
    /// instance of the type named by the key, attaches the context, starts it and stores it. The
    /// arguments are ignored, so the method can be hooked to signals of any shape.
    /// </summary>
    public void CheckEventRequirements(params object[] args)
    {
        foreach (KeyValuePair<string, ClassicEventContext> entry in AllEventsContexts)
        {
            if (entry.Value != null)
            {
                if (entry.Value.CheckRequirements())
                {
                    if (!AllActiveEvents.ContainsKey(entry.Key))
                    {
                        ClassicEventContext eventContext = entry.Value;
                        var eventType = Type.GetType(entry.Key);

                        ClassicEvent createdEvent = (ClassicEvent)Activator.CreateInstance(eventType);

                        createdEvent.EventContextData = eventContext;
                        createdEvent.StartEvent();

                        // Checked again after StartEvent, so an entry added during StartEvent is
                        // kept and Add does not throw on a duplicate key.
                        if (!AllActiveEvents.ContainsKey(entry.Key))
                            AllActiveEvents.Add(entry.Key, createdEvent);
                    }
                }
            }
        }

        // One save and one sync for the whole pass, after all events have been started.
        PSGameUtil.RequestSaveContent(Game.GameInstance);
        PSEngineEvents.RaiseSyncToServer(Game.GameInstance, false, "none");
    }

    /// <summary>
    /// Runs in two phases because removing from a Dictionary while enumerating it throws. Each
    /// active event first handles the day change, then the ones now marked completed are removed.
    /// Example: with events A and B active, where B reports COMPLETED after OnDayChanged(1), only B
    /// is collected and removed afterwards.
    /// </summary>
    private void OnDayChanged(int daysLapsed)
    {
        List<string> completedEvents = new List<string>();

        foreach (KeyValuePair<string, ClassicEvent> entry in AllActiveEvents)
        {
            entry.Value.OnDayChanged(daysLapsed);

            // EventServerData may be null; such events stay active.
            if (entry.Value.EventServerData != null && entry.Value.EventServerData.status == EventStatus.COMPLETED)
            {
                completedEvents.Add(entry.Value.EventContextData.EventId);
            }
        }

        foreach (string eventId in completedEvents)
        {
            if (AllActiveEvents.ContainsKey(eventId))
            {
                AllActiveEvents.Remove(eventId);
            }
        }

        PSGameUtil.RequestSaveContent(Game.GameInstance);
        PSEngineEvents.RaiseSyncToServer(Game.GameInstance, false, "none");
    }

    /// <summary>
    /// For each context that has an active event, asks the event how many days have passed and
    /// replays OnDayChanged with that count when it is above zero. Nothing is removed here, even if
    /// the replay completes an event.
    /// </summary>
    private void CheckForDaysLapsed(params object[] args)
    {
        foreach (KeyValuePair<string, ClassicEventContext> entry in AllEventsContexts)
        {
            if (entry.Value != null)
            {
                if (AllActiveEvents.ContainsKey(entry.Key))
                {
                    ClassicEvent activeEvent = AllActiveEvents[entry.Key];

                    int daysLapsed = activeEvent.CheckForDaysLapsed();

                    if (activeEvent != null && daysLapsed > 0)
                    {
                        activeEvent.OnDayChanged(daysLapsed);
                    }
                }
            }
        }

        PSGameUtil.RequestSaveContent(Game.GameInstance);
        PSEngineEvents.RaiseSyncToServer(Game.GameInstance, false, "none");
    }

    /// <summary>
    /// First pass after data is read. Requirements met and not active: the event is created and
    /// started. Met and already active (for example restored from save): InitializeEvent is called
    /// on the existing object instead. Not met but active: the event is reset, and a non-repetitive
    /// one is tracked as ended and recorded as completed.
    /// </summary>
    private void OnAllEntititiesRead(params object[] args)
    {
        foreach (KeyValuePair<string, ClassicEventContext> entry in AllEventsContexts)
        {
            if (entry.Value != null)
            {
                bool reqMatched = entry.Value.CheckRequirements();

                if (reqMatched && !AllActiveEvents.ContainsKey(entry.Key))
                {
                    ClassicEventContext eventContext = entry.Value;
                    var eventType = Type.GetType(entry.Key);

                    ClassicEvent createdEvent = (ClassicEvent)Activator.CreateInstance(eventType);

                    createdEvent.EventContextData = eventContext;
                    createdEvent.StartEvent();

                    if (!AllActiveEvents.ContainsKey(entry.Key))
                        AllActiveEvents.Add(entry.Key, createdEvent);
                }
                else
                {
                    //Initialize event when conditions are already met
                    if (reqMatched)
                    {
                        if (AllActiveEvents.ContainsKey(entry.Key))
                        {
                            ClassicEvent activeEvent = AllActiveEvents[entry.Key];

                            activeEvent.InitializeEvent();
                        }
                    }
                }

                // Separate from the branch above and evaluated on the same reqMatched value, so an
                // event created in this iteration is never reset in it.
                if (!reqMatched && AllActiveEvents.ContainsKey(entry.Key))
                {
                    ClassicEvent activeEvent = AllActiveEvents[entry.Key];

                    activeEvent.ResetContent();

                    if (!activeEvent.EventContextData.Repetitive)
                    {
                        activeEvent.SendEventEndTracking(entry.Key);
                        AllCompletedEvents.Add(entry.Key);

                        // Even after being recorded as completed, the event stays in the active
                        // table unless its server status is COMPLETED.
                        if (activeEvent.EventServerData.status == EventStatus.COMPLETED)
                        {
                            AllActiveEvents.Remove(entry.Key);
                        }
                    }
                }
            }
        }

        // Saves only; unlike the other passes, this one does not raise a server sync.
        PSGameUtil.RequestSaveContent(Game.GameInstance);
    }

    public void OnDestroy()
    {
        PSEngineEvents.onAllEntititesRead -= OnAllEntititiesRead;
        PSEngineEvents.UnregisterFromDayChange(OnDayChanged);
        OnUpdateEventProgress -= UpdateEventProgress;
        GameEvents.OnTurnPlayed -= OnTurnPlayed;
        PSEngineEvents.onAllEntitiesSynced -= CheckForDaysLapsed;
    }

    //------------------------------------EVENT MANAGER SAVE RESTORE BEGIN---------------------------------------------

    public void SaveContent(JSONObject dataToSave)
    {
        // Each active event writes its own fields into the same dataToSave object; the manager
        // then adds the two id lists joined with "[*]".
        List<string> eventIdList = new List<string>();
        foreach (var evt in AllActiveEvents)
        {
            // Entries with no object or no context are left out of the id list, so RestoreContent
            // will not rebuild them.
            if (evt.Value != null && evt.Value.EventContextData != null)
            {
                eventIdList.Add(evt.Value.EventContextData.EventId);
                evt.Value.SaveContent(dataToSave);
            }
        }

        dataToSave.AddField(ALL_EVENTS_ID, PSUtil.ConvertStringListToString(eventIdList, "[*]"));
        dataToSave.AddField(ALL_COMPLETED_EVENTS, PSUtil.ConvertStringListToString(AllCompletedEvents, "[*]"));
    }



    public void RestoreContent(JSONObject data)
    {
        // Starts empty, so data without the active-ids field restores no events.
        List<string> eventIdList = new List<string>();

        if (data.HasField(ALL_EVENTS_ID))
        {
            eventIdList = PSUtil.ConvertStringToStringList(data.GetField(ALL_EVENTS_ID).str, "[*]");
        }

        if(data.HasField(ALL_COMPLETED_EVENTS))
        {
            // Replaced only when the field is present; otherwise the existing list is kept.
            AllCompletedEvents = PSUtil.ConvertStringToStringList(data.GetField(ALL_COMPLETED_EVENTS).str, "[*]");
        }

        foreach (string eventId in eventIdList)
        {
            // Ids whose context is no longer configured are skipped and dropped from the active
            // table.
            if (AllEventsContexts.ContainsKey(eventId))
            {
                ClassicEventContext eventContext = AllEventsContexts[eventId];
                var eventType = Type.GetType(eventId);

                ClassicEvent createdEvent = (ClassicEvent)Activator.CreateInstance(eventType);

                createdEvent.EventContextData = eventContext;

                // StartEvent is not called here; the event reads its own fields from the shared
                // data, and OnAllEntititiesRead later calls InitializeEvent if its requirements
                // still hold.
                createdEvent.RestoreContent(data);

                if (!AllActiveEvents.ContainsKey(eventId))
                {
                    AllActiveEvents.Add(eventId, createdEvent);
                }
                else
                {
                    // Overwrites any object already active under this id with the restored one.
                    AllActiveEvents[eventId] = createdEvent;
                }
            }
        }       
    }

    //------------------------------------EVENT MANAGER SAVE RESTORE END---------------------------------------------
}
