/*
 * Unity component form of the game data manager, with the same read, load and sync state,
 * timestamp saving and sync steps as the plain-class base. SyncToServer stamps the start and marks
 * the sync in progress, and HandleServerResponse marks it complete and raises the sync-complete
 * event; subclasses supply the real server work. Unity creates components without constructor
 * arguments, so the sync duration arrives through a setter and the BaseManager holding id, init
 * flags and dependencies is created on first use. CheckForSync passes the stored start and
 * duration to PSUtil.PassesBasicSyncChecks.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseMonoGameDataManager : MonoBehaviour, PSGameManager.IGameDataManager
{
    private long _lastSync;
    private long _lastSyncStart;
    private bool _isSyncInProgress = false;
    private bool _isSyncComplete = false;
    private bool _isRead = false;
    private bool _isLoaded = false;
    /// <summary>
    /// Set only through SyncDuration; it stays 0 if nothing sets it before CheckForSync runs.
    /// </summary>
    private long _syncDuration;
    private BaseManager _baseManager;

    /// <summary>
    /// Empty hook for subclasses; it does no setup of its own.
    /// </summary>
    public virtual void Awake()
    {
    }

    public long SyncDuration { set => _syncDuration = value; }
    public bool IsSyncInProgress { get => _isSyncInProgress; set => _isSyncInProgress = value; }
    public bool IsSyncComplete { get => _isSyncComplete; set => _isSyncComplete = value; }
    public bool IsRead { get => _isRead; set => _isRead = value; }
    public bool IsLoaded { get => _isLoaded; set => _isLoaded = value; }
    public bool IsInitInProgress { get => Manager.IsInitInProgress; set => Manager.IsInitInProgress = value; }
    public bool IsInitComplete { get => Manager.IsInitComplete; set => _baseManager.IsInitComplete = value; }
    /// <summary>
    /// Creates the BaseManager on first access, so id, init and dependency calls work without a
    /// constructor.
    /// </summary>
    private BaseManager Manager => _baseManager ?? (_baseManager = new BaseManager());

    public int GetId()
    {
        return Manager.GetId();
    }
    public string GetManagerName()
    {
        return GetType().Name;
    }
    public void SetId(int id)
    {
        Manager.SetId(id);
    }
    public bool GetIsReadComplete()
    {
        return _isRead;
    }

    public bool GetIsSyncComplete()
    {
        return _isSyncComplete;
    }

    public bool GetIsSyncInProgress()
    {
        return _isSyncInProgress;
    }

    public virtual JSONObject SaveContent(int index)
    {
        JSONObject obj = new JSONObject();
        obj.AddField("lastSyncStart", _lastSyncStart.ToString());
        obj.AddField("lastSync", _lastSync.ToString());
        return obj;
    }

    public virtual void RestoreContent(JSONObject obj, int index)
    {
        // When obj is null only _isRead is set, which marks the read as finished with no saved
        // data.
        if (!PSUtil.IsJsonObjectNull(obj))
        {
            if (obj.HasField("lastSyncStart"))
            {
                // A missing field keeps the old value; text that does not parse leaves 0, so "abc"
                // restores 0 while "1700" restores 1700.
                long.TryParse(obj.GetField("lastSyncStart").str, out _lastSyncStart);
            }
            if (obj.HasField("lastSync"))
            {
                long.TryParse(obj.GetField("lastSync").str, out _lastSync);
            }
            _isLoaded = true;
        }
        _isRead = true;
    }

    public virtual void SyncToServer(string actionController = PSConstants.ACTION_NONE, bool forceSync = false)
    {
        _isSyncInProgress = true;
        _lastSyncStart = PSUtil.GetCurrentTimestamp();
        return;
    }

    /// <summary>
    /// data is unused here; the flags and _lastSync are set before the event, but _isLoaded only
    /// after it returns.
    /// </summary>
    public virtual void HandleServerResponse(string data)
    {
        _isSyncInProgress = false;
        _isSyncComplete = true;
        _lastSync = PSUtil.GetCurrentTimestamp();
        PSJobManager.RaiseManagerSyncComplete(this);
        _isLoaded = true;
        return;
    }

    public virtual void FetchProgress()
    {
        return;
    }

    public virtual void PreSave()
    {
        return;
    }

    public virtual void PostLoad()
    {
        return;
    }

    public virtual void ResetSyncComplete()
    {
        _isSyncComplete = false;
    }

    /// <summary>
    /// Clears sync and load state and both timestamps; the id, init flags and dependencies stay as
    /// they are. Returns null.
    /// </summary>
    public virtual JSONObject ResetContent()
    {
        _isLoaded = false;
        _isRead = false;
        _isSyncComplete = false;
        _isSyncInProgress = false;
        _lastSync = 0;
        _lastSyncStart = 0;
        return null;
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

    /// <summary>
    /// Reports init complete with this component rather than the inner BaseManager; repeated calls
    /// clear in-progress, log an error and raise nothing.
    /// </summary>
    public virtual void Initialize()
    {
        IsInitInProgress = false;
        if (IsInitComplete)
        {
            PSGameUtil.LoggerError("BaseMonoGameDataManager", "Initialize", "Call to reinitialize manager");
            return;
        }

        PSGameUtil.LoggerUtil("InitializeManager", "Inside Initialize of" + GetType());
        IsInitComplete = true;
        PSJobManager.RaiseManagerInitComplete(this);
        return;
    }

    public virtual List<PSJobManager.IManager> GetDependency()
    {
        return Manager.GetDependency();
    }
    public virtual void SetDependency(List<PSJobManager.IManager> dependencies)
    {
        Manager.SetDependency(dependencies);
    }

    public bool CheckForSync()
    {
        if (PSUtil.PassesBasicSyncChecks(_lastSyncStart, _syncDuration))
        {
            return true;
        }
        return false;
    }

    public virtual void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller, string actionController = PSConstants.ACTION_NONE)
    {
        PSGameUtil.MapComponentToContent(this, fileNames, type, controller, actionController);
    }
}
