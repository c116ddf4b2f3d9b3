/*
 * Minimal manager for PSJobManager that holds an id, a dependency list and two init flags.
 * Initialize sets the flags once and raises the init-complete event, and any later call only logs
 * an error.
 */
using System.Collections.Generic;

public class BaseManager : PSJobManager.IManager
{
    /// <summary>
    /// Null until SetDependency is called; GetDependency returns this same list, so callers share
    /// it.
    /// </summary>
    private System.Collections.Generic.List<PSJobManager.IManager> _dependencySet;
    private bool _isInitComplete = false;
    private bool _isInitInProgress = false;
    /// <summary>
    /// -1 until SetId assigns a value.
    /// </summary>
    private int _id = -1;

    public bool IsInitInProgress { get => _isInitInProgress; set => _isInitInProgress = value; }
    public bool IsInitComplete { get => _isInitComplete; set => _isInitComplete = value; }


    public int GetId()
    {
        return _id;
    }

    public string GetManagerName()
    {
        return GetType().Name;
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
    /// In-progress is cleared before the check, so a repeated call still ends with it false and
    /// does not raise the event again.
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
}
