/*
 * Reads saved player content into game-data managers in dependency order, starting at manager id 0
 * and fanning out through a map from each manager id to the ids that wait on it. Each manager's
 * read is an async pass over its registered files. When a read ends, or is skipped,
 * ManagerReadComplete starts every waiting manager whose game-data dependencies have all finished
 * their first read. A manager with no dependents triggers a scan of all registered game-data
 * managers. When all of them are read, the all-entities-read event is raised, after a server sync
 * if online with a sync id.
 */
using System.Collections.Generic;
using UnityEngine;

public class JobReadContent
{
    private PSGameUtil.LoadContentActionType _actionType;
    private Dictionary<int, PSJobManager.IManager> _managers;
    /// <summary>
    /// Maps a manager id to the ids of managers that depend on it. Every id reached by
    /// ManagerReadComplete needs an entry here, and an empty list marks the end of a chain.
    /// </summary>
    private Dictionary<int, List<int>> _dependenciesFromTo;
    /// <summary>
    /// Set once the all-entities-read event has been raised or handed to the server sync path, so
    /// later completions in this job do not raise it again.
    /// </summary>
    private bool _jobReadComplete;

    public JobReadContent(Dictionary<int, PSJobManager.IManager> managers
        , Dictionary<int, List<int>> dependenciesFromTo
        , PSGameUtil.LoadContentActionType actionType)
    {
        _managers = managers;
        _dependenciesFromTo = dependenciesFromTo;
        _actionType = actionType;
    }

    /// <summary>
    /// Begins the chain at key 0, which must exist in the managers map. The reads continue
    /// asynchronously after this returns.
    /// </summary>
    public void ExecuteTask()
    {
        _jobReadComplete = false;
        PerformReadTask(0);
    }

    async void PerformReadTask(int id, PSGameUtil.LoadContentActionType actionType = PSGameUtil.LoadContentActionType.OnGameLoad)
    {
        PSJobManager.IManager manager = _managers[id];
        bool skipCurrentManager = false;

        bool keyFound = PSGameUtil.RegisteredManagers.TryGetValue(manager.GetType().Name, out PSGameUtil.ComponentTypeRegistry componentManager);

        // A manager is read only if its type name is registered, it is an IGameDataManager and its
        // registry ActionType matches this job's. One whose first read already finished is skipped
        // too. When the key is missing the negated part is true, so the || never touches the null
        // registry.
        if (!(keyFound && manager is PSGameManager.IGameDataManager && componentManager.ActionType == _actionType) || componentManager.FirstReadComplete)
        {
            skipCurrentManager = true;
        }

        if (skipCurrentManager)
        {
            // Skipped managers still report completion so their dependents are not left waiting.
            ManagerReadComplete(manager);
            return;
        }

        for (int i = 0; i < componentManager.FileNames.Count; i++)
        {
            string fileName = componentManager.FileNames[i];

            // Files are read one at a time in FileNames order. The loop index is passed to
            // RestoreContent so the manager knows which of its files the data came from.
            JSONObject playerData = await PSGameManager.GetPlayerContent(fileName);

            if (PSUtil.IsJsonObjectNull(playerData) && componentManager.GameDataManager == UserWrapper.Instance) //Case of existing user with no save in local
            {
                // For the user manager, a missing file ends reading at once. The event is raised
                // here, and the flag blocks a second raise from ManagerReadComplete, which still
                // runs below.
                _jobReadComplete = true;

                PSEngineEvents.RaiseOnAllEntitiesRead();
                break;
            }

            // For other managers, a file with no data is simply passed over.
            if (PSUtil.IsJsonObjectNull(playerData))
                continue;

            JSONObject content = new JSONObject();
            // Content is keyed by the runtime type name first, falling back to GetManagerName()
            // when no field has that name.
            if (playerData.HasField(manager.GetType().Name))
            {
                content = playerData.GetField(manager.GetType().Name);
            }
            else
            {
                content = playerData.GetField(manager.GetManagerName());
            }

            // A failing restore is logged and the loop moves on to the next file, so one bad file
            // does not stop the chain.
            try
            {
                if (!PSUtil.IsJsonObjectNull(content))
                {
                    componentManager.GameDataManager.RestoreContent(content, i);
                }
            }
            catch (System.Exception exception)
            {
                PSGameUtil.LogException("PSJobManager", "PerformReadTask", "Issue in job read for manager : " + componentManager.GameDataManager.GetManagerName(), exception);
            }
        }

        // Marked after all files, even after the break or failed restores. Dependents and the
        // completion scan test this flag.
        componentManager.FirstReadComplete = true;

        ManagerReadComplete(manager);
    }

    public void ManagerReadComplete(PSJobManager.IManager manager)
    {
        // An empty dependents list means this manager ends a chain, so check whether every
        // registered game-data manager has finished its first read.
        if (_dependenciesFromTo[manager.GetId()].Count == 0)
        {
            bool readComplete = true;

            // The scan passes over managers that are not game-data managers or not registered, and
            // stops at the first one still unread.
            foreach (var managerItem in _managers)
            {
                if (readComplete && managerItem.Value is PSGameManager.IGameDataManager)
                {
                    if (!PSGameUtil.RegisteredManagers.ContainsKey(managerItem.Value.GetType().Name))
                        continue;

                    PSGameUtil.ComponentTypeRegistry type = PSGameUtil.RegisteredManagers[managerItem.Value.GetType().Name];

                    readComplete = type.FirstReadComplete && readComplete;
                }
                else if (!readComplete)
                    break;
            }

            if (readComplete && !_jobReadComplete)
            {
                _jobReadComplete = true;
                // When online with a non-empty sync id, the event is raised only once the server
                // time is fetched after a sync. Otherwise it is raised at once.
                if (PSInternetStatus.instance != null && PSInternetStatus.instance.CheckForInternet() && !string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
                {
                    Debug.Log("Read complete");
                    TimeManager.OnServerTimeFetched += () => { PSEngineEvents.RaiseOnAllEntitiesRead(); };
                    PSInternetStatus.instance.SyncToServer("none", false);
                }
                else
                {
                    Debug.Log("Read complete");
                    PSEngineEvents.RaiseOnAllEntitiesRead();
                }
            }
        }
        else
        {
            // Example: if 0 lists [1, 2] and manager 2 also depends on 1, finishing 0 starts 1 but
            // not 2. Manager 2 starts when 1 finishes, provided 1 lists 2 as a dependent.
            foreach (var managerToInit in _dependenciesFromTo[manager.GetId()])
            {
                bool dependencyComplete = true;

                // Only dependencies that are game-data managers are checked, and each must be
                // registered by type name.
                foreach (var dependency in _managers[managerToInit].GetDependency())
                {
                    if (dependency is PSGameManager.IGameDataManager)
                    {
                        PSGameUtil.ComponentTypeRegistry type = PSGameUtil.RegisteredManagers[dependency.GetType().Name];

                        if (!type.FirstReadComplete)
                        {
                            dependencyComplete = false;
                            break;
                        }
                    }
                }

                if (dependencyComplete)
                {
                    Debug.Log("Read " + _managers[managerToInit].GetType().Name);
                    PerformReadTask(managerToInit);
                }
            }
        }
    }
}
