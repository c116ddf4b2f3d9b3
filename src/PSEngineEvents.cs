/*
 * Static event hub: each public delegate field is invoked by a matching Raise method, and a raise
 * with no subscribers does nothing. PSGameManager and the read job connect through it. For
 * example, the all-entities-inited event starts content loading, and the all-entities-read event
 * starts the save timers.
 */
using System;
using UnityEngine;

public class PSEngineEvents
{
    public static LoadContentOnAction loadContentOnAction;
    public static RegisterConnection registerConnection;
    public static SyncToServer OnSyncToServer;
    public static ForceSave OnForceSave;
    public static OnAllEntitiesInited onAllEntitiesInited;
    public static OnAllEntitiesSynced onAllEntitiesSynced;
    public static OnLoginFlowComplete onLoginFlowComplete;
    public static OnAllEntititesRead onAllEntititesRead;
    public static OnAllEntitiesSynced onAllEntitiesReset;
    public static OnPeriodicUpdate onPeriodicUpdate;
    public static OnBlockGameManagerEvents onBlockGameManagerEvents;
    /// <summary>
    /// Private so that day-change handlers are added and removed only through RegisterForDayChange
    /// and UnregisterFromDayChange.
    /// </summary>
    private static DayChange _onDayChange;
    public static Action<bool> OnInternetConnected;
    public static Action<TweenedScreenState> OnQueuePopups;

    public static void RaiseLoadContent(PSGameUtil.LoadContentActionType action)
    {
        loadContentOnAction?.Invoke(action);
    }

    public static void RaiseAddConnection(string controller, string actionController, PSGameManager.IGameDataManager manager)
    {
        registerConnection?.Invoke(controller, actionController, manager);
    }

    public static void RaiseSyncToServer(PSGameManager.IGameDataManager manager, bool forceSave = false, string actionController = "none")
    {
        // The non-short-circuit | still means: invoke when a manager is given or a save is forced.
        // A null manager without force does nothing.
        if (manager != null | forceSave)
            OnSyncToServer?.Invoke(manager, forceSave, actionController);
    }

    public static void RaiseForceSave(PSGameManager.IGameDataManager manager, bool forceSave = false)
    {
        if (manager != null | forceSave)
            OnForceSave?.Invoke(manager, forceSave);
    }

    public static void RaiseOnAllEntitiesInited(params object[] args)
    {
        // Set before invoking so handlers already see the flag.
        PSJobManager.AllEntitiesInited = true;
        onAllEntitiesInited?.Invoke(args);
    }

    public static void RaiseOnAllEntitiesSynced(params object[] args)
    {
        onAllEntitiesSynced?.Invoke(args);
    }

    public static void RaiseOnLoginFlowComplete(params object[] args)
    {
        onLoginFlowComplete?.Invoke(args);
    }

    public static void RaiseOnAllEntitiesRead(params object[] args)
    {
        // The guard reads PSGameManager.gameManager, so a PSGameManager must have run Awake. Once
        // AllEntitiesRead is true, the event is no longer raised.
        if (!PSGameManager.gameManager.AllEntitiesRead)//To prevent duplicate invokes
            onAllEntititesRead?.Invoke(args);
    }

    public static void RaiseOnAllEntitiesReset(params object[] args)
    {
        onAllEntitiesReset?.Invoke(args);
    }

    public static void RaiseOnPeriodicUpdate(params object[] args)
    {
        onPeriodicUpdate?.Invoke(args);
    }

    public static void RaiseOnBlockGameManagerEvents(params object[] args)
    {
        onBlockGameManagerEvents?.Invoke(args);
    }

    public static void RaiseDayChange(int dayChange)
    {
        _onDayChange?.Invoke(dayChange);
    }

    public static void RegisterForDayChange(DayChange dayChange)
    {
        _onDayChange += dayChange;
    }

    public static void UnregisterFromDayChange(DayChange dayChange)
    {
        _onDayChange -= dayChange;
    }

    public static void RaiseOnInternetConnected(bool internetConnected)
    {
        OnInternetConnected?.Invoke(internetConnected);
    }

    public static void RaiseOnQueuePopups(TweenedScreenState state)
    {
        OnQueuePopups?.Invoke(state);
    }

    public delegate void LoadContentOnAction(PSGameUtil.LoadContentActionType action);

    public delegate void RegisterConnection(string controller, string actionController, PSGameManager.IGameDataManager manager);

    public delegate void SyncToServer(PSGameManager.IGameDataManager manager, bool forceSave, string actionController);

    public delegate void ForceSave(PSGameManager.IGameDataManager manager, bool forceSave);

    /// <summary>
    /// Subscribers such as PSGameManager.LoadPlayerContent read a LoadContentActionType from
    /// args[0] when one is passed, and default to OnGameLoad.
    /// </summary>
    public delegate void OnAllEntitiesInited(params object[] args);

    public delegate void OnAllEntitiesSynced(params object[] args);

    public delegate void OnLoginFlowComplete(params object[] args);

    public delegate void OnAllEntititesRead(params object[] args);

    public delegate void OnAllEntitiesReset(params object[] args);

    public delegate void OnPeriodicUpdate(params object[] args);

    /// <summary>
    /// PSGameManager expects args[0] to be a bool that blocks or unblocks its saves and syncs.
    /// </summary>
    public delegate void OnBlockGameManagerEvents(params object[] args);

    public delegate void DayChange(int dayChangeCount);
}
