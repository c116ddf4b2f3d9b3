/*
 * Two base classes implement PSGameManager.IGameSyncManager with the same logic: one is a Unity
 * component and the other a plain class built with a sync duration. Each keeps its own sync flags
 * and timestamps, and hands id, init flags and dependencies to a BaseManager. Initialize runs
 * once: it marks init complete and raises PSJobManager's init-complete event, and any later call
 * logs an error and returns. SyncToServer marks a sync as started. HandleServerResponse marks it
 * done, stamps the time and raises the sync-complete event, so an override that skips the base
 * call leaves these flags unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Component variant: it gets its BaseManager lazily through Manager rather than in a constructor.
/// </summary>
public class BaseMonoGameSyncManager : MonoBehaviour, PSGameManager.IGameSyncManager
{
    private bool _isSyncInProgress = false;
    private bool _isSyncComplete = false;
    /// <summary>
    /// Both timestamps come from PSUtil.GetCurrentTimestamp. One is taken when a sync starts and
    /// the other when the server response is handled.
    /// </summary>
    private long _lastSync;
    private long _lastSyncStart;
    private long _syncDuration;
    private BaseManager _baseManager;

    public virtual void Awake()
    {
    }

    public bool IsSyncInProgress
    {
        get
        {
            return _isSyncInProgress;
        }

        set
        {
            _isSyncInProgress = value;
        }
    }

    public bool IsSyncComplete
    {
        get
        {
            return _isSyncComplete;
        }

        set
        {
            _isSyncComplete = value;
        }
    }

    /// <summary>
    /// These two properties go through Manager, so the BaseManager is created on first use.
    /// </summary>
    public bool IsInitInProgress
    {
        get
        {
            return Manager.IsInitInProgress;
        }

        set
        {
            Manager.IsInitInProgress = value;
        }
    }

    public bool IsInitComplete
    {
        get
        {
            return Manager.IsInitComplete;
        }

        set
        {
            Manager.IsInitComplete = value;
        }
    }

    private BaseManager Manager
    {
        get
        {
            // Later calls reuse the instance created by the first call, so every forwarding member
            // talks to the same BaseManager.
            return _baseManager ?? (_baseManager = new BaseManager());
        }
    }

    public int GetId()
    {
        return Manager.GetId();
    }
    public void SetId(int id)
    {
        Manager.SetId(id);
    }
    public bool GetIsInitComplete()
    {
        return Manager.GetIsInitComplete();
    }

    public bool GetIsInitInProgress()
    {
        return Manager.GetIsInitInProgress();
    }
    public void SetIsInitInProgress(bool isInitInProgress)
    {
        Manager.SetIsInitInProgress(isInitInProgress);
    }
    public virtual void Initialize()
    {
        // The in-progress flag is cleared before the reinit check, so a rejected second call still
        // leaves it false.
        IsInitInProgress = false;
        if (IsInitComplete)
        {
            PSGameUtil.LoggerError("BaseGameDataManager", "Initialize", "Call to reinitialize manager");
            return;
        }
        PSGameUtil.LoggerUtil("InitializeManager", "Inside Initialize of" + this.GetType().ToString());
        // The flag is set before the event is raised, so handlers that query this manager already
        // see it as initialized.
        IsInitComplete = true;
        PSJobManager.RaiseManagerInitComplete(this);
    }
    public List<PSJobManager.IManager> GetDependency()
    {
        return Manager.GetDependency();
    }
    public void SetDependency(List<PSJobManager.IManager> dependencies)
    {
        Manager.SetDependency(dependencies);
    }
    public string GetManagerName()
    {
        // Uses the runtime type, so each subclass reports its own class name, not the base name.
        return this.GetType().Name;
    }

    public bool GetIsSyncComplete()
    {
        return _isSyncComplete;
    }

    public bool GetIsSyncInProgress()
    {
        return _isSyncInProgress;
    }

    public virtual void SyncToServer(string actionController = "none", bool forceSync = false)
    {
        // The base version sends no request; it only records that a sync started and when.
        _isSyncInProgress = true;
        _lastSyncStart = PSUtil.GetCurrentTimestamp();
    }

    public virtual void HandleServerResponse(string data)
    {
        _isSyncInProgress = false;
        // The base version ignores data and only closes out the sync, which lets the job manager
        // continue once the event fires.
        _isSyncComplete = true;
        _lastSync = PSUtil.GetCurrentTimestamp();
        PSJobManager.RaiseManagerSyncComplete(this);
    }

    public virtual void FetchProgress()
    {
    }

    public void ResetSyncComplete()
    {
        // After this, the completion flag reads false until HandleServerResponse runs again.
        _isSyncComplete = false;
    }

    public void RegisterSyncComponent(string controller, string action)
    {
        // Links this instance to the given controller and action pair, so the connection layer can
        // find it.
        PSGameUtil.MapComponentToConnection(this, controller, action);
    }

    public virtual bool IsInitialSyncRequired()
    {
        // Defaults to true; subclasses override this to opt out of a sync at startup.
        return true;
    }
}

/// <summary>
/// Plain-class variant, usable without a GameObject. Its BaseManager is created eagerly and the
/// sync duration comes from the caller.
/// </summary>
public class BaseGameSyncManager : PSGameManager.IGameSyncManager
{
    private bool _isSyncInProgress = false;
    private bool _isSyncComplete = false;
    private long _lastSync;
    private long _lastSyncStart;
    private long _syncDuration;
    private BaseManager _baseManager;

    public BaseGameSyncManager(long syncDuration)
    {
        _baseManager = new BaseManager();
        _syncDuration = syncDuration;
    }

    public bool IsSyncInProgress
    {
        get
        {
            return _isSyncInProgress;
        }

        set
        {
            _isSyncInProgress = value;
        }
    }

    public bool IsSyncComplete
    {
        get
        {
            return _isSyncComplete;
        }

        set
        {
            _isSyncComplete = value;
        }
    }

    public bool IsInitInProgress
    {
        get
        {
            return _baseManager.IsInitInProgress;
        }

        set
        {
            _baseManager.IsInitInProgress = value;
        }
    }

    public bool IsInitComplete
    {
        get
        {
            return _baseManager.IsInitComplete;
        }

        set
        {
            _baseManager.IsInitComplete = value;
        }
    }

    public int GetId()
    {
        return _baseManager.GetId();
    }
    public void SetId(int id)
    {
        _baseManager.SetId(id);
    }
    public bool GetIsInitComplete()
    {
        return _baseManager.GetIsInitComplete();
    }

    public bool GetIsInitInProgress()
    {
        return _baseManager.GetIsInitInProgress();
    }
    public void SetIsInitInProgress(bool isInitInProgress)
    {
        _baseManager.SetIsInitInProgress(isInitInProgress);
    }
    public virtual void Initialize()
    {
        // Same once-only init sequence as the component variant.
        IsInitInProgress = false;
        if (IsInitComplete)
        {
            PSGameUtil.LoggerError("BaseGameDataManager", "Initialize", "Call to reinitialize manager");
            return;
        }
        PSGameUtil.LoggerUtil("InitializeManager", "Inside Initialize of" + this.GetType().ToString());
        IsInitComplete = true;
        PSJobManager.RaiseManagerInitComplete(this);
    }
    public List<PSJobManager.IManager> GetDependency()
    {
        return _baseManager.GetDependency();
    }
    public void SetDependency(List<PSJobManager.IManager> dependencies)
    {
        _baseManager.SetDependency(dependencies);
    }
    public string GetManagerName()
    {
        return this.GetType().Name;
    }

    public bool GetIsSyncComplete()
    {
        return _isSyncComplete;
    }

    public bool GetIsSyncInProgress()
    {
        return _isSyncInProgress;
    }

    public virtual void SyncToServer(string actionController = "none", bool forceSync = false)
    {
        _isSyncInProgress = true;
        _lastSyncStart = PSUtil.GetCurrentTimestamp();
    }

    public virtual void HandleServerResponse(string data)
    {
        _isSyncInProgress = false;
        _isSyncComplete = true;
        _lastSync = PSUtil.GetCurrentTimestamp();
        PSJobManager.RaiseManagerSyncComplete(this);
    }

    public virtual void FetchProgress()
    {
    }

    public void ResetSyncComplete()
    {
        _isSyncComplete = false;
    }

    public void RegisterSyncComponent(string controller, string action)
    {
        PSGameUtil.MapComponentToConnection(this, controller, action);
    }

    public virtual bool IsInitialSyncRequired()
    {
        return true;
    }
}
