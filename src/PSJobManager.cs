/*
 * Holds the registry of managers, gives each a numeric id, and turns their declared dependencies
 * into a graph that the initialization, read and login-sync jobs walk. Call order matters: Awake
 * creates the dictionaries, AddDependency registers each manager with the managers it needs, and
 * InitializeManagers then builds the edges and starts initialization from root id 0. The static
 * Raise methods forward per-manager completion to whichever job is currently subscribed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;


public class PSJobManager : MonoBehaviour {
    public static bool AllEntitiesSynced = false;
    public static bool AllEntitiesInited = false;
    public static JobComplete OnManagerSyncComplete;
    public static JobComplete OnManagerInitComplete;
    public static JobComplete OnManagerReadComplete;
    public static PSJobManager JobManager;
    private static JobInitialize _jobInitialize;
    private static JobReadContent _jobReadContent;
    private static JobLoginSync _jobLoginSync;

    /// <summary>
    /// Starts at 1 because 0 is JOB_ROOT; the post-increment in ManagerIndex hands out 1, 2, 3 and
    /// so on.
    /// </summary>
    private static int _managerIndex = 1;

    public const int JOB_ROOT = 0;

    private static Dictionary<int, IManager> _managers;
    private static Dictionary<int, List<int>> _dependenciesFromTo;

    public static void RaiseManagerInitComplete(IManager manager) {
        // A null manager is ignored rather than forwarded.
        if (manager != null) {
            OnManagerInitComplete?.Invoke(manager);
        }
    }

    public static void RaiseManagerSyncComplete(IManager manager) {
        if (manager != null) {
            OnManagerSyncComplete?.Invoke(manager);
        }
    }

    public static void RaiseManagerReadComplete(IManager manager) {
        if (manager != null) {
            OnManagerReadComplete?.Invoke(manager);
        }
    }



    private void Awake() {
        JobManager = this;
        _managers = new Dictionary<int, IManager>();
        _dependenciesFromTo = new Dictionary<int, List<int>>();

        PSEngineEvents.OnInternetConnected += OnInternetConnected;
    }

    private static int ManagerIndex {
        get {
            return _managerIndex++;
        }
    }

    public static void AddDependency(IManager manager, List<IManager> dependencies) {
        // Each call consumes a new id.
        manager.SetId(ManagerIndex);
        manager.SetDependency(dependencies);

        _managers[manager.GetId()] = manager;
        _dependenciesFromTo[manager.GetId()] = new List<int>();
    }

    public static void InitializeManagers() {

        // Maps a manager id to the ids of managers that depend on it.
        _dependenciesFromTo[JOB_ROOT] = new List<int>();

        foreach (KeyValuePair<int, IManager> item in _managers) {

            List<IManager> dependencies = item.Value.GetDependency();
            //loop dependencies and update to dependencie uniqueid releated list item to current manager id
            foreach (IManager dependency in dependencies) {
                // Edges point from dependency to dependent; the indexer throws
                // KeyNotFoundException if a dependency was never passed to AddDependency. Example:
                // A (id 1) with no dependencies and B (id 2) needing A give {0: [1], 1: [2], 2:
                // []}.
                _dependenciesFromTo[dependency.GetId()].Add(item.Key);
            }

            //if managers depedencies not found then register manager under root
            if (dependencies.Count == 0) {
                _dependenciesFromTo[PSJobManager.JOB_ROOT].Add(item.Key);
            }
        }

        //also add root manager
        PSDummyManager dummyRoot = JobManager.gameObject.AddComponent<PSDummyManager>();
        dummyRoot.SetId(PSJobManager.JOB_ROOT);
        _managers[PSJobManager.JOB_ROOT] = dummyRoot;
        dummyRoot.RegisterComponent(new List<string>(), PSGameUtil.LoadContentActionType.OnGameLoad, PSConstants.CONTROLLER_NONE);

        Debug.Log("Starting Initialization");
        _jobInitialize = new JobInitialize(_managers, _dependenciesFromTo);
        // The job is subscribed before ExecuteTask so completions raised during execution reach
        // it.
        PSJobManager.OnManagerInitComplete += _jobInitialize.ManagerInitComplete;
        _jobInitialize.ExecuteTask();  
    }

    public static void RunJobLoadContent(PSGameUtil.LoadContentActionType actionType) {

        _jobReadContent = new JobReadContent(_managers, _dependenciesFromTo, actionType);
        PSJobManager.OnManagerReadComplete += _jobReadContent.ManagerReadComplete;
        common_infra.Unity.ThreadHelper.ScheduleActionOnUnityThread(_jobReadContent.ExecuteTask);
    }


    private static void OnInternetConnected(bool internetConnected) {


        // Restores only once all entities are read and no sync id exists yet; the handler removes
        // itself so this happens once.
        if (PSGameManager.gameManager.AllEntitiesRead && string.IsNullOrEmpty(UserWrapper.Instance.SyncId)) {
            PSEngineEvents.OnInternetConnected -= OnInternetConnected;
            RunJobRestoreProgress(true);
        }
    }

    public static void RunJobRestoreProgress(bool loginInitiated = false) {
        if (!ConnectionWrapper.IsInternetConnected(false)) {
            return;
        }

        _jobLoginSync = new JobLoginSync(_managers, _dependenciesFromTo);
        PSJobManager.OnManagerSyncComplete += _jobLoginSync.ManagerSyncComplete;
        // The lambda reads the static _jobLoginSync when it fires, so it detaches whichever login
        // job is current at that time.
        PSEngineEvents.onAllEntitiesSynced += (object[] args) => {
            OnManagerSyncComplete -= _jobLoginSync.ManagerSyncComplete;

        };

            if (loginInitiated) {
                UserWrapper.Instance.loginInitiated = true;
            }
            
        // ExecuteTask is scheduled onto the Unity main thread rather than run directly.
        common_infra.Unity.ThreadHelper.ScheduleActionOnUnityThread(_jobLoginSync.ExecuteTask);
    }

    public static void ResetSyncComplete() {
        AllEntitiesSynced = false;
        foreach (KeyValuePair<int, IManager> item in _managers) {
            if ((item.Value) is PSGameManager.IGameDataManager) {
                PSGameManager.IGameDataManager dataManager = (item.Value) as PSGameManager.IGameDataManager;
                dataManager.ResetSyncComplete();
            }
        }
    }

    public interface IManager {
        int GetId();
        void SetId(int id);

        bool GetIsInitComplete();

        bool GetIsInitInProgress();
        void SetIsInitInProgress(bool isInitInProgress);

        void Initialize();

        List<IManager> GetDependency();
        void SetDependency(List<IManager> dependencies);

        string GetManagerName();

    }

    public delegate void JobComplete(IManager manager);

    /// <summary>
    /// Depth-first topological sort in which every item appears after everything it depends on; for
    /// example, A depending on B gives [B, A].
    /// </summary>
    public static IList<T> Sort<T>(
        IEnumerable<T> source,
         Func<T, IEnumerable<T>> getDependencies) {
        var sorted = new List<T>();
        var visited = new Dictionary<T, bool>();

        foreach (var item in source) {
            Visit(item, getDependencies, sorted, visited);
        }

        return sorted;
    }

    public static void Visit<T>(T item, Func<T, IEnumerable<T>> getDependencies,
        List<T> sorted, Dictionary<T, bool> visited) {
        // visited holds true while an item's dependencies are being walked and false once it is
        // added; reaching an item still marked true means a cycle.
        bool inProcess;
        var alreadyVisited = visited.TryGetValue(item, out inProcess);

        if (alreadyVisited) {
            if (inProcess) {
                throw new ArgumentException("Cyclic dependency found.");
            }
        } else {
            visited[item] = true;

            var dependencies = getDependencies(item);
            if (dependencies != null) {
                foreach (var dependency in dependencies) {
                    Visit(dependency, getDependencies, sorted, visited);
                }
            }

            visited[item] = false;
            sorted.Add(item);
        }
    }

}
