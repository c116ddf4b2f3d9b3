/*
 * Runs the login-time sync of managers in dependency order, keyed by manager id, with
 * _dependenciesFromTo listing the ids to try after each manager completes. ExecuteTask starts at
 * id 0. PerformSyncTask either starts a data manager's sync or passes a non-data or already
 * handled manager straight to ManagerSyncComplete. ManagerSyncComplete then starts each listed
 * dependent whose data-manager dependencies have all synced. When a manager with an empty list
 * completes and every data manager reports sync complete, the all-synced flag and event are
 * raised, once per ExecuteTask.
 */
using System.Collections.Generic;
using UnityEngine;

public class JobLoginSync
{
    private System.Collections.Generic.Dictionary<int, PSJobManager.IManager> _managers;
    private System.Collections.Generic.Dictionary<int, List<int>> _dependenciesFromTo;
    /// <summary>
    /// Guards the all-synced event so it fires only once; ExecuteTask resets it.
    /// </summary>
    private bool _syncTaskComplete;

    public JobLoginSync(System.Collections.Generic.Dictionary<int, PSJobManager.IManager> managers, Dictionary<int, List<int>> dependenciesFromTo)
    {
        _managers = managers;
        _dependenciesFromTo = dependenciesFromTo;
    }

    public void ExecuteTask()
    {
        _syncTaskComplete = false;
        // _managers must contain id 0, or the dictionary lookup throws.
        PerformSyncTask(0);
        return;
    }


    private async void PerformSyncTask(int id)
    {
        var manager = _managers[id];
        bool skipCurrentManager = (manager as PSGameManager.IGameDataManager) == null;

        if (skipCurrentManager)
        {
            Track.TrackCounter("debug", "loadTimeIssue", "manager_sync_skipped", manager.GetType().Name);
            PSGameUtil.LoggerUtil("JobLoginSync", "Sync Skipped for : " + manager.GetType().Name);
            ManagerSyncComplete(manager);
        }
        else
        {
            // Yielding lets the caller go on before this manager's sync starts.
            await System.Threading.Tasks.Task.Yield();
            var gameDataManager = manager as PSGameManager.IGameDataManager;

            if (!gameDataManager.GetIsSyncComplete() && !gameDataManager.GetIsSyncInProgress())
            {
                Track.TrackCounter("debug", "loadTimeIssue", "manager_sync_started", manager.GetType().Name);
                PSGameUtil.LoggerUtil("JobLoginSync",
                    "Sync Started for : " + manager.GetType().Name);

                // The sync is forced. Nothing in this branch calls ManagerSyncComplete, so
                // completion has to be reported from elsewhere once the sync finishes.
                gameDataManager.SyncToServer(PSConstants.ACTION_NONE, true);
                gameDataManager.FetchProgress();
            }
            else
            {
                ManagerSyncComplete(manager);
            }
        }
        return;
    }

    public void ManagerSyncComplete(PSJobManager.IManager manager)
    {
        PSGameManager.IGameDataManager dataManager;
        Track.TrackCounter("debug", "loadTimeIssue", "manager_sync_complete", manager.GetType().Name);

        PSGameUtil.LoggerUtil("JobLoginSync",
                   "Sync completed for : " + manager.GetType().Name);

        // Every manager id needs an entry here, even an empty list, or this lookup throws.
        if (_dependenciesFromTo[manager.GetId()].Count == 0)
        {
            bool response = true;

            foreach (var trackingManagers in _managers)
            {
                // All entities sync is based on all the managers having sync state completed.
                if (response && trackingManagers.Value as PSGameManager.IGameDataManager != null)
                {
                    dataManager = trackingManagers.Value as PSGameManager.IGameDataManager;
                    response = dataManager.GetIsSyncComplete() & response;
                    // Once response turns false the next pass breaks, so at most one incomplete
                    // manager is logged.
                    if (!dataManager.GetIsSyncComplete())
                    {
                        Debug.Log("MSP_DLOGS:" + dataManager.GetType().Name);
                    }
                }
                else if (!response)
                    break;
            }

            if (response && _syncTaskComplete == false)
            {
                _syncTaskComplete = true;
                Track.TrackCounter("app_sync", "loadTimeIssue", "sync_complete");
                PSGameUtil.LoggerUtil("JobLoginSync",
                    "Sync complete");
                PSJobManager.AllEntitiesSynced = true;
                PSEngineEvents.RaiseOnAllEntitiesSynced();
            }
        }
        else
        {
            foreach (int id in _dependenciesFromTo[manager.GetId()])
            {
                bool response = true;
                // GetDependency must return a list here, since foreach over null throws; only data
                // managers in it are checked.
                foreach (PSJobManager.IManager derivedManager in _managers[id].GetDependency())
                {
                    // A dependent manager syncs only once all its data managers have completed sync.
                    if (derivedManager as PSGameManager.IGameDataManager != null)
                    {
                        dataManager = derivedManager as PSGameManager.IGameDataManager;
                        if (!dataManager.GetIsSyncComplete())
                        {
                            response = false;
                            break;
                        }
                    }
                }

                if (response)
                {
                    Debug.Log("Syncing " + _managers[id].GetType().Name);
                    // A dependent that is reached again after its sync has started or finished
                    // goes from PerformSyncTask straight to ManagerSyncComplete instead of syncing
                    // twice.
                    PerformSyncTask(id);
                }
            }
        }
    }
}
