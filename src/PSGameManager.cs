/*
 * Drives the load, save and sync cycle for all registered game-data managers. The
 * all-entities-inited event starts the content-load job, and the all-entities-read event calls
 * InitializeGame, which sets AllEntitiesRead and starts repeating timers for progress restore,
 * local saves, cloud syncs and periodic updates. Local saves drain PSGameUtil's requested-save
 * queue and write each file as one JSON object whose scriptsData field holds every registered
 * manager using that file; GetPlayerContent reads that same layout back. Cloud syncs drain a queue
 * of manager and controller pairs, and saves and syncs wait for AllEntitiesRead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using PSAds;
using UnityEngine;
using static PSGameUtil;

public class PSGameManager : MonoBehaviour
{
    /// <summary>
    /// Contract for managers whose state is saved to files. The index passed to SaveContent and
    /// RestoreContent is the position of a file in the manager's registered FileNames.
    /// </summary>
    public interface IGameDataManager : PSJobManager.IManager
    {
        bool GetIsReadComplete();

        bool GetIsSyncComplete();

        bool GetIsSyncInProgress();

        JSONObject SaveContent(int index);

        void RestoreContent(JSONObject obj, int index);

        void SyncToServer(string actionController = "none", bool forceSync = false);

        void HandleServerResponse(string data);

        void FetchProgress();

        void PreSave();

        void PostLoad();

        void ResetSyncComplete();

        JSONObject ResetContent();

        void RegisterComponent(List<string> fileNames, LoadContentActionType type, string controller, string action);
    }

    public static PSGameManager gameManager;

    private bool _allEntitiesRead = false;
    /// <summary>
    /// Set in InitializeGame. Until then saves and syncs are refused, and afterwards
    /// RaiseOnAllEntitiesRead stops re-raising.
    /// </summary>
    public bool AllEntitiesRead { get => _allEntitiesRead; set => _allEntitiesRead = value; }

    /// <summary>
    /// True while the app is paused, and OR'd into forceOnMainThread for every local save.
    /// </summary>
    private bool _switchToForceSaves = false;
    /// <summary>
    /// These two flags keep DoLocalSync and DoCloudSync from draining their queues while a drain is
    /// already running.
    /// </summary>
    private bool _saveInProgress = false;
    private bool _cloudSyncInProgress = false;

    /// <summary>
    /// Set through the block-game-manager event, and checked by DoForceLocalSync, DoForceCloudSync
    /// and DoCloudSync.
    /// </summary>
    private bool _blockAllSaves = false;

    /// <summary>
    /// File names being written now. A second save to the same file is rejected until the first
    /// ends or fails.
    /// </summary>
    private HashSet<string> _localSaveInProgress;

    private void LogSetup()
    {
        // Unity logging is on only in staging or dev environments.
        if (PSUtil.IsStagingOrDevEnvironment())
        {
            Debug.unityLogger.logEnabled = true;
        }
        else
        {
            Debug.unityLogger.logEnabled = false;
        }
    }

    void Awake()
    {
        // The static reference is set first because RaiseOnAllEntitiesRead reads it.
        gameManager = this;
        _localSaveInProgress = new HashSet<string>();

        LogSetup();

        PSGameUtil.Initialize();

        this.gameObject.AddComponent<PSJobManager>();
        this.gameObject.AddComponent<PSEngineSpecificScripts>();
        common_infra.Unity.ThreadHelper.CreateInstance();

        // These subscriptions form the start-up chain: inited loads content, read initializes the
        // game, and synced stops the restore timer.
        PSEngineEvents.onAllEntitiesInited += LoadPlayerContent;
        PSEngineEvents.onAllEntititesRead += InitializeGame;
        PSEngineEvents.onAllEntitiesSynced += CancelRepeatingRestoreProgress;
        PSEngineEvents.onBlockGameManagerEvents += ToggleGameManagerEvents;

        PSEngineEvents.RegisterForDayChange(TrackDeviceDau);
    }

    void Start()
    {
        // Save and sync requests reach this object only from Start on.
        PSEngineEvents.OnSyncToServer += DoForceCloudSync;
        PSEngineEvents.OnForceSave += DoForceLocalSync;
        PSEngineEvents.onAllEntitiesReset += OnAllEntitiesReset;
    }

    private void DoPeriodicUpdate()
    {
        PSEngineEvents.RaiseOnPeriodicUpdate();
    }

    private void OnAllEntitiesReset(params object[] args)
    {
        try
        {
            // Each file gets the layout {"scriptsData": {...}} that GetPlayerContent expects, and
            // a manager with several files has ResetContent called once per file.
            JSONObject resetFileData = new JSONObject();
            JSONObject resetScriptsData = new JSONObject();

            var registeredManagers = PSGameUtil.RegisteredManagers;

            foreach (var manager in registeredManagers)
            {
                for (int i = 0; i < manager.Value.FileNames.Count; i++)
                {
                    string fileName = manager.Value.FileNames[i];
                    // The same resetScriptsData gathers entries from every manager, so each file
                    // written also holds reset data from the managers written before it.
                    resetScriptsData.AddField(manager.Key, manager.Value.GameDataManager.ResetContent());
                    resetFileData.AddField("scriptsData", resetScriptsData);

                    PSUtil.WriteTextToFile(fileName, resetFileData.Print(false));
                }
            }
        }
        catch (Exception exception)
        {
            PSGameUtil.LoggerUtil("LoadPlayerContent", "Error while loading player content" + exception);
        }
    }

    /// <summary>
    /// Collects SaveContent from every registered manager that lists fileName and has finished its
    /// first read, and writes only if something was collected. index is the position of fileName in
    /// the requesting manager's list and is passed unchanged to every manager written to this file.
    /// </summary>
    private async void SavePlayerContent(string fileName, int index, bool forceOnMainThread = false)
    {
        try
        {
            if (!AllEntitiesRead)
            {
                PSGameUtil.LoggerUtil("SavePlayerContent", "Allow save only after all reads are completed");
                return;
            }
            forceOnMainThread = forceOnMainThread || _switchToForceSaves;

            // Rejected rather than queued, so this call writes nothing for the file.
            if (_localSaveInProgress.Contains(fileName))
            {
                PSGameUtil.LoggerUtil("SavePlayerContent", "Rejecting duplicate save to the file while save in progress");
                return;
            }

            JSONObject _toSave = new JSONObject();
            JSONObject _toSaveValue = new JSONObject();
            var registeredManagers = PSGameUtil.RegisteredManagers;
            foreach (var manager in registeredManagers)
            {
                if (!manager.Value.FirstReadComplete)
                {
                    PSGameUtil.LoggerUtil("SavePlayerContent", "First read not yet complete for this script" + manager.Key);
                    continue;//Only save synced data
                }
                if (manager.Value.GameDataManager == null || manager.Value.FileNames == null)
                    continue;

                if (!manager.Value.FileNames.Contains(fileName))
                    continue;

                _toSaveValue.AddField(manager.Key, manager.Value.GameDataManager.SaveContent(index));
            }
            if (!PSUtil.IsJsonObjectNull(_toSaveValue))
            {
                // The file is marked busy before the write and unmarked afterwards, or in the
                // catch if the write throws.
                _localSaveInProgress.Add(fileName);
                _toSave.AddField("scriptsData", _toSaveValue);

                if (forceOnMainThread)
                {
                    PSUtil.WriteTextToFile(fileName, _toSave.Print(false));
                }
                else
                {
                    PSUtil.WriteTextToFile(fileName, _toSave.Print(false));
                }

                _localSaveInProgress.Remove(fileName);
            }
        }
        catch (Exception exception)
        {
            _localSaveInProgress.Remove(fileName);
            PSGameUtil.LoggerUtil("SavePlayerContent", "Error while Saving player content" + exception);
        }
    }

    /// <summary>
    /// Returns null when the file text is empty or lacks a scriptsData field, and JSONObject.nullJO
    /// when reading or parsing throws. Callers check the result with PSUtil.IsJsonObjectNull.
    /// </summary>
    public static async Task<JSONObject> GetPlayerContent(string fileName)
    {
        string jsonString = string.Empty;

        try
        {
            jsonString = await PSUtil.LoadTextFromFileAsync(fileName);

            if (string.IsNullOrEmpty(jsonString))
            {
                return null;
            }

            JSONObject saveData = new JSONObject(jsonString, -2, false, false);
            if (saveData.HasField("scriptsData"))
                return saveData.GetField("scriptsData");

            PSGameUtil.LoggerError("PSGameManager", "GetPlayerContent", "ScriptsData missing for file: " + fileName
                        + ": content: " + jsonString);
            return null;
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("PSGameManager", "GetPlayerContent", "Error in getting content for file : " + fileName + ": Content: " + jsonString, e);
            return JSONObject.nullJO;
        }
    }

    private void LoadPlayerContent(params object[] args)
    {
        LoadContentActionType action = LoadContentActionType.OnGameLoad;
        // Example: RaiseOnAllEntitiesInited() with no arguments loads for OnGameLoad, and passing
        // an action type as the first argument loads for that action.
        if (args.Length != 0)
        {
            action = (LoadContentActionType)args[0];
        }

        PSJobManager.RunJobLoadContent(action);
    }

    /// <summary>
    /// Four cases. A manager without forceSave does nothing, and a manager with forceSave writes
    /// that manager's files. No manager with forceSave writes every registered manager's files on
    /// the forced path, and neither drains the requested-save queue.
    /// </summary>
    private void DoForceLocalSync(IGameDataManager manager = null, bool forceSave = false)
    {
        if (_blockAllSaves)
            return;

        if (!AllEntitiesRead || _saveInProgress)
        {
            PSGameUtil.LoggerUtil("DoLocalSync", "Allow save & Sync only after all reads are completed, and if current save is not already in progress");
            return;
        }
        if (manager != null)
        {
            if (!forceSave)
                return;

            var type = PSGameUtil.GetRegisteredManager(manager);

            DoLocalSyncManager(type);

            return;
        }

        if (forceSave)
        {
            foreach (var item in PSGameUtil.RegisteredManagers)
            {
                DoLocalSyncManager(item.Value, forceSave);
            }
        }
        else
            DoLocalSync();
    }

    private void DoLocalSync()
    {
        if (!AllEntitiesRead || _saveInProgress)
        {
            PSGameUtil.LoggerUtil("DoLocalSync", "Allow save & Sync only after all reads are completed, and if current save is not already in progress");
            return;
        }

        // The loop relies on CompleteSaveContent removing one entry per pass and returning a
        // registered manager name.
        Queue<string> _toBeSaved = PSGameUtil.RequestedSaves;

        try
        {
            // The flag blocks overlapping drains while the queue is being saved; it is cleared
            // again if an exception is thrown.
            _saveInProgress = true;

            while (_toBeSaved.Count > 0)
            {
                string managerName = PSGameUtil.CompleteSaveContent();

                var type = PSGameUtil.RegisteredManagers[managerName];

                DoLocalSyncManager(type);
            }
            _saveInProgress = false;
        }
        catch (Exception)
        {
            _saveInProgress = false;
            PSGameUtil.LoggerUtil("DoLocalSync", "Error while saving content locally");
        }
    }

    /// <summary>
    /// Writes each of the manager's files, passing its position in FileNames as the index. A null
    /// registry does nothing.
    /// </summary>
    private void DoLocalSyncManager(ComponentTypeRegistry registeredManager, bool forceOnMainThread = false)
    {
        if (registeredManager != null)
        {
            List<string> fileNames = registeredManager.FileNames;

            for (int i = 0; i < fileNames.Count; i++)
            {
                SavePlayerContent(fileNames[i], i, forceOnMainThread);
            }
        }
    }

    /// <summary>
    /// With a manager, unforced requests are queued, and forced ones run at once when online and
    /// are queued when offline. Without a manager the queue is drained, whatever forceSave is.
    /// </summary>
    private void DoForceCloudSync(IGameDataManager managerToSync = null, bool forceSave = false, string actionController = "none")
    {
        if (_blockAllSaves)
        {
            return;
        }

        if (!AllEntitiesRead || _cloudSyncInProgress)
        {
            PSGameUtil.LoggerUtil("DoCloudSync", "Local save in progress, dont try to sync when local progress in progress");
            return;
        }

        if (managerToSync != null)
        {
            if (!forceSave)
            {
                PSGameUtil.RequestedSyncToServer(managerToSync, actionController);
            }
            else if (ConnectionWrapper.IsInternetConnected(false))
            {
                var type = PSGameUtil.GetRegisteredManager(managerToSync);

                DoCloudSyncManager(type, actionController, forceSave);
            }
            else
            {
                PSGameUtil.RequestedSyncToServer(managerToSync, actionController);
            }
            return;
        }

        DoCloudSync();
    }

    private void DoCloudSync()
    {
        if (_blockAllSaves)
        {
            return;
        }

        if (!AllEntitiesRead || _cloudSyncInProgress)
        {
            PSGameUtil.LoggerUtil("DoCloudSync", "Local save in progress, dont try to sync when local progress in progress");
            return;
        }

        // Offline runs return early and leave the queue for a later run.
        if (!ConnectionWrapper.IsInternetConnected(false))
        {
            PSGameUtil.LoggerUtil("DoCloudSync", "No internet");
            return;
        }

        Queue<KeyValuePair<string, string>> _toBeCopied = PSGameUtil.RequestedSyncs;
        try
        {
            // As with local saves, the flag blocks overlapping drains and is cleared again if an
            // exception is thrown.
            _cloudSyncInProgress = true;

            while (_toBeCopied.Count > 0)
            {
                // Each entry pairs a registered manager name with the action controller to send
                // with its sync.
                KeyValuePair<string, string> content = PSGameUtil.CompleteSyncContent();

                var type = PSGameUtil.RegisteredManagers[content.Key];

                string controller = content.Value;

                DoCloudSyncManager(type, controller);
            }
            _cloudSyncInProgress = false;
        }
        catch (Exception exception)
        {
            _cloudSyncInProgress = false;
            PSGameUtil.LoggerUtil("DoCloudSync", "Error while uploading content to server" + exception);
        }
    }

    private void DoCloudSyncManager(ComponentTypeRegistry manager, string actionController = "none", bool forceSave = false)
    {
        ConnectionWrapper conn = ConnectionWrapper.Conn;

        if (conn != null && manager != null && manager.GameDataManager != null)
        {
            string connectionType = conn.GetConnectionType(manager.GameDataManager);
            ConnectionWrapper.ControllerMapping controller = conn.GetControllerMapping(manager.GameDataManager);
            // A sync is skipped while the connection reports pagination in progress, unless
            // forced, and always when the connection type is "none".
            bool inPaginationInProgress = conn.GetConnectionStatus(manager.GameDataManager);

            if (forceSave)
            {
                inPaginationInProgress = false;
            }

            if (conn != null && !inPaginationInProgress && connectionType != "none")
                manager.GameDataManager.SyncToServer(actionController, forceSave);
        }
    }

    private void InitializeGame(params object[] args)
    {
        Track.TrackCounter("app_sync", "loadTimeIssue", "read_complete", "", "", "", "", "", "");
        AllEntitiesRead = true;
        // Timers: restore progress at 0 s then every 30 s, local save at 1 s then every 10 s,
        // cloud sync at 5 s then every 20 s, and periodic update at 0 s then every 120 s.
        InvokeRepeating(nameof(DoRestoreProgress), 0f, 30f);
        InvokeRepeating(nameof(DoLocalSync), 1f, 10f);
        InvokeRepeating(nameof(DoCloudSync), 5f, 20f);
        InvokeRepeating(nameof(DoPeriodicUpdate), 0f, 120f);//Call every 2 min
    }

    private void DoRestoreProgress()
    {
        // With no sync id, the restore is forced and the timer keeps running. With one, the timer
        // stops once PSJobManager reports all entities synced, or earlier on the synced event.
        bool forceSyncNow = string.IsNullOrEmpty(UserWrapper.Instance.SyncId);
        PSJobManager.RunJobRestoreProgress(forceSyncNow);

        if (!forceSyncNow && PSJobManager.AllEntitiesSynced)
        {
            CancelRepeatingRestoreProgress();
        }
    }

    private void CancelRepeatingRestoreProgress(params object[] args)
    {
        CancelInvoke(nameof(DoRestoreProgress));
    }

    private void ToggleGameManagerEvents(object[] args)
    {
        // args[0] must be a bool. True blocks forced local saves and all cloud syncs until a false
        // arrives.
        _blockAllSaves = (bool)args[0];
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Pausing drains the pending local saves at once, with writes marked forceOnMainThread
            // while paused.
            _switchToForceSaves = true;
            DoLocalSync();
        }
        else
        {
            _switchToForceSaves = false;
        }
    }

    private void TrackDeviceDau(int dayChanged)
    {
        // The day count is not sent. Each day change records the OS, screen size, country and
        // device model.
        Track.TrackCounter("device_dau"
        , SystemInfo.operatingSystem
        , Screen.width.ToString()
        , Screen.height.ToString()
        , PSUtil.GetCountry()
        , SystemInfo.deviceModel
        , "", "", "");
    }

}
