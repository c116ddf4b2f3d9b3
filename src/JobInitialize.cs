using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static PSJobManager;
using UnityEngine;

public class JobInitialize
{
    private Dictionary<int, IManager> _managers;
    /// <summary>
    /// Maps a manager id to the ids that depend on it; every id needs an entry, even an empty list,
    /// or the lookups throw.
    /// </summary>
    private Dictionary<int, List<int>> _dependenciesFromTo; 
    
    public JobInitialize(Dictionary<int, IManager> managers, Dictionary<int, List<int>> dependenciesFromTo)
    {
        _managers = managers;
        _dependenciesFromTo = dependenciesFromTo;
    }

    //Start the Job here.
    public void ExecuteTask()
    {
        // Initialization starts only from id 0; other managers start when their dependencies
        // complete.
        PerformInitTask(0);
    }
    
    // The task to initialize manager from specific id. 
    async void PerformInitTask(int id)
    {
        _managers[id].SetIsInitInProgress(true);
        // Yielding defers Initialize so it doesn't run inside the caller's completion loop; with
        // async void, its exceptions can't be awaited by the caller.
        await Task.Yield();
        // Execute the initialization of the manager.
        _managers[id].Initialize();
    }

    // This will be called by every manager after the Init has been completed. 
    public void ManagerInitComplete(IManager manager)
    {
        if (!manager.GetIsInitComplete()) 
            return;
        
        Debug.LogWarning("ManagerInitComplete" + manager.GetType());

        // If no dependencies then we are done with this branch.
        if (_dependenciesFromTo[manager.GetId()].Count == 0)
        {
            var isAllCompleted = true;
            // Only managers with no dependents check whether everything is done, so the "all
            // ready" event is raised from a leaf.
            foreach (var managerKvp in _managers) 
                isAllCompleted = managerKvp.Value.GetIsInitComplete() & isAllCompleted;
            
            
            if (isAllCompleted)
            {
                PSEngineEvents.RaiseOnAllEntitiesInited();
            }
        }
        else
        {
            // Go through every manager that depends on the one just completed.
            foreach (var dependency in _dependenciesFromTo[manager.GetId()])
            {
                bool isAllDependenciesDone = true;
                
                // Get all the dependencies of the current node.
                foreach (var con in _managers[dependency].GetDependency())
                {
                    if (!con.GetIsInitComplete())
                    {
                        isAllDependenciesDone = false;
                        break;
                    }
                }

                // A manager with several dependencies is revisited each time one of them
                // completes, so the in-progress flag stops it from starting twice.
                if (isAllDependenciesDone && !_managers[dependency].GetIsInitInProgress())
                {
                    var type = _managers[dependency].GetType();
                    Debug.Log("Running new job " + type.Name);
                    PerformInitTask(dependency);
                }
            }
        }
    }
}
