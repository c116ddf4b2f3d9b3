/*
 * Plain-class base for a game data manager: it tracks read, load and sync state, saves the last
 * sync start and finish timestamps as JSON strings, and hands id, init flags and dependencies to
 * an owned BaseManager. A sync begins when SyncToServer marks it in progress and stamps its start.
 * It ends when HandleServerResponse clears that flag, marks completion and raises the
 * sync-complete event. The base versions send and parse nothing, so subclasses override them.
 * SaveContent, RestoreContent and ResetContent write, read and clear the same timestamp fields,
 * and CheckForSync passes the stored start and the constructor's duration to
 * PSUtil.PassesBasicSyncChecks.
 */
using System.Collections.Generic;

public class BaseGameDataManager : PSGameManager.IGameDataManager
{
    /// <summary>
    /// Values come from PSUtil.GetCurrentTimestamp, set at sync start and at server response; both
    /// are saved, restored and zeroed together.
    /// </summary>
    private long _lastSync;
    private long _lastSyncStart;
    private bool _isSyncInProgress = false;
    private bool _isSyncComplete = false;
    private bool _isRead = false;
    private bool _isLoaded = false;
    private long _syncDuration;
    /// <summary>
    /// Created in the constructor, so it is never null here; it holds the id, init flags and
    /// dependency list.
    /// </summary>
    private BaseManager _baseManager;

    public BaseGameDataManager(long syncDuration)
    {
        _baseManager = new BaseManager();
        _syncDuration = syncDuration;
    }

    public bool IsSyncInProgress { get => _isSyncInProgress; set => _isSyncInProgress = value; }
    public bool IsSyncComplete { get => _isSyncComplete; set => _isSyncComplete = value; }
    public bool IsRead { get => _isRead; set => _isRead = value; }
    public bool IsLoaded { get => _isLoaded; set => _isLoaded = value; }
    public bool IsInitInProgress { get => _baseManager.IsInitInProgress; set => _baseManager.IsInitInProgress = value; }
    public bool IsInitComplete { get => _baseManager.IsInitComplete; set => _baseManager.IsInitComplete = value; }

    public int GetId()
    {
        return _baseManager.GetId();
    }

    public void SetId(int id)
    {
        _baseManager.SetId(id);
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

    /// <summary>
    /// Both timestamps are written as strings, so RestoreContent must parse them back; the base
    /// version ignores index.
    /// </summary>
    public virtual JSONObject SaveContent(int index)
    {
        JSONObject obj = new JSONObject();
        obj.AddField("lastSyncStart", _lastSyncStart.ToString());
        obj.AddField("lastSync", _lastSync.ToString());
        return obj;
    }

    public virtual void RestoreContent(JSONObject obj, int index)
    {
        // A null obj sets only _isRead, so IsRead true with IsLoaded false means reading finished
        // with no saved data.
        if (!PSUtil.IsJsonObjectNull(obj))
        {
            if (obj.HasField("lastSyncStart"))
            {
                // A missing field keeps the current value; TryParse writes 0 on bad text, so
                // "1700" restores 1700 while "abc" restores 0.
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
    /// data is ignored here. The flags and _lastSync are set before the event so listeners see a
    /// finished sync, but _isLoaded is only set after the event returns.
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
    /// Clears sync and load state and both timestamps but keeps the id, init flags and
    /// dependencies; the base version returns null.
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

    public virtual string GetManagerName()
    {
        return GetType().Name;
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

    /// <summary>
    /// Raises init complete with this wrapper, not the inner BaseManager. In-progress is cleared
    /// first, so even a repeated call leaves it false; a second call logs an error and raises
    /// nothing.
    /// </summary>
    public virtual void Initialize()
    {
        IsInitInProgress = false;
        if (IsInitComplete)
        {
            PSGameUtil.LoggerError("BaseGameDataManager", "Initialize", "Call to reinitialize manager");
            return;
        }

        PSGameUtil.LoggerUtil("InitializeManager", "Inside Initialize of" + GetType());
        IsInitComplete = true;
        PSJobManager.RaiseManagerInitComplete(this);
        return;
    }

    public virtual List<PSJobManager.IManager> GetDependency()
    {
        return _baseManager.GetDependency();
    }
    public virtual void SetDependency(List<PSJobManager.IManager> dependencies)
    {
        _baseManager.SetDependency(dependencies);
    }

    public bool CheckForSync()
    {
        if (PSUtil.PassesBasicSyncChecks(_lastSyncStart, _syncDuration))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Passes this manager with its file names, load type and controller to
    /// PSGameUtil.MapComponentToContent; actionController defaults to ACTION_NONE.
    /// </summary>
    public virtual void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller, string actionController = PSConstants.ACTION_NONE)
    {
        PSGameUtil.MapComponentToContent(this, fileNames, type, controller, actionController);
    }
}
