/*
 * Unity component form of BaseManager. It stores an id, a dependency list and init flags for
 * PSJobManager, and Initialize marks init complete once and raises the event with this component.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseMonoManager : MonoBehaviour, PSJobManager.IManager
{
    /// <summary>
    /// Null until SetDependency is called; GetDependency hands back this same list.
    /// </summary>
    private System.Collections.Generic.List<PSJobManager.IManager> _dependencySet;
    private bool _isInitComplete = false;
    private bool _isInitInProgress = false;
    /// <summary>
    /// -1 until SetId is called.
    /// </summary>
    private int _id = -1;
    private string _managerId = string.Empty;

    public bool IsInitInProgress { get => _isInitInProgress; set => _isInitInProgress = value; }
    public bool IsInitComplete { get => _isInitComplete; set => _isInitComplete = value; }

    public int GetId()
    {
        return _id;
    }

    public void SetId(int id)
    {
        _id = id;
    }

    public bool GetIsInitComplete()
    {
        return _isInitComplete;
    }

    public bool GetIsInitInProgress()
    {
        return _isInitInProgress;
    }

    public void SetIsInitInProgress(bool isInitInProgress)
    {
        _isInitInProgress = isInitInProgress;
    }

    /// <summary>
    /// Clears in-progress before the check, so a repeated call ends with it false and raises
    /// nothing; the error log carries the BaseManager tag.
    /// </summary>
    public virtual void Initialize()
    {
        IsInitInProgress = false;
        if (IsInitComplete)
        {
            PSGameUtil.LoggerError("BaseManager", "Initialize", "Call to reinitialize manager");
            return;
        }

        PSGameUtil.LoggerUtil("InitializeManager", "Inside Initialize of" + GetType());
        IsInitComplete = true;
        PSJobManager.RaiseManagerInitComplete(this);
        return;
    }

    public List<PSJobManager.IManager> GetDependency()
    {
        return _dependencySet;
    }

    public void SetDependency(System.Collections.Generic.List<PSJobManager.IManager> dependencies)
    {
        _dependencySet = dependencies;
    }

    public string GetManagerName()
    {
        return GetType().Name;
    }
}
