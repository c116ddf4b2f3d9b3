/*
 * Two base classes that save and restore JSON content for a manager: one is a Unity component and
 * the other is a plain object, with the same members. A manager registers its file names through
 * RegisterContentComponent. It then receives content through RestoreContent, gives content back
 * through SaveContent and clears its state with ResetContent. Init state, the id and dependencies
 * are not stored here but passed to a BaseManager. Initialize marks the manager initialized once
 * and raises the init-complete event through PSJobManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// MonoBehaviour form of BaseLocalDataManager. The flags below are excluded from JSON so saved
/// content holds only the data.
/// </summary>
public class BaseMonoLocalDataManager: MonoBehaviour, PSGameManager.IGameLoadManager
    {
        /// <summary>
        /// Only RestoreContent, ResetContent and the property setters change these two flags.
        /// </summary>
        private bool _isRead = false;
        private bool _isLoaded = false;
        /// <summary>
        /// This stays null until Manager is first read, so members should go through Manager and
        /// not read this field directly.
        /// </summary>
        private BaseManager _baseManager;

        public virtual void Awake()
        {
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsRead
        {
            get
            {
                return _isRead;
            }

            set
            {
                _isRead = value;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsLoaded
        {
            get
            {
                return _isLoaded;
            }

            set
            {
                _isLoaded = value;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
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

        [Newtonsoft.Json.JsonIgnore]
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

        /// <summary>
        /// Lazily created, so the properties above work however early they are first read.
        /// </summary>
        private BaseManager Manager
        {
            get { return _baseManager ?? (_baseManager = new BaseManager()); }
        }

        /// <summary>
        /// The id, dependency and init members keep no state of their own and only pass through to
        /// the BaseManager.
        /// </summary>
        public int GetId()
        {
            return Manager.GetId();
        }
        public void SetId(int id)
        {
            Manager.SetId(id);
        }
        /// <summary>
        /// Reading the IsInitComplete property also goes through Manager, so this call creates the
        /// BaseManager if it does not yet exist.
        /// </summary>
        public bool GetIsInitComplete()
        {
            return IsInitComplete;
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
            // This runs before the guard, so a rejected second call still leaves the in-progress
            // flag false.
            IsInitInProgress = false;
            // If the first call completed, a second call returns here without raising the event
            // again. A repeat event is possible only if something first sets IsInitComplete back
            // to false through its setter.
            if (IsInitComplete)
            {
                PSGameUtil.LoggerError("BaseGameDataManager", "Initialize", "Call to reinitialize manager");
                return;
            }
            PSGameUtil.LoggerUtil("InitializeManager", "Inside Initialize of" + this.GetType().ToString());
            // The flag is set before the event is raised, so a handler that calls
            // GetIsInitComplete already sees true.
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
            return this.GetType().Name;
        }

        /// <summary>
        /// This returns true after any RestoreContent call, including one given a null object, so
        /// it does not mean that data is present.
        /// </summary>
        public bool GetIsReadComplete()
        {
            return _isRead;
        }

        /// <summary>
        /// The base saves an empty object; subclasses return their own data for the given index.
        /// </summary>
        public virtual JSONObject SaveContent(int index)
        {
            return new JSONObject();
        }
        /// <summary>
        /// Read is set even for a null object, so a missing file still counts as read, but IsLoaded
        /// stays false.
        /// </summary>
        public virtual void RestoreContent(JSONObject obj, int index)
        {
            // A null object leaves _isLoaded unchanged and does not reset it. For example,
            // RestoreContent(data, 0) and then RestoreContent(null, 0) leaves IsLoaded true, and
            // only ResetContent clears it.
            if (!PSUtil.IsJsonObjectNull(obj))
            {
                _isLoaded = true;
            }
            _isRead = true;
        }
        /// <summary>
        /// PreSave and PostLoad are not virtual, so subclasses can hide them with new but cannot
        /// override them.
        /// </summary>
        public void PreSave()
        {
        }
        public void PostLoad()
        {
        }
        /// <summary>
        /// Clears both flags so the next RestoreContent starts again; the base has no content to
        /// return.
        /// </summary>
        public virtual JSONObject ResetContent()
        {
            _isLoaded = false;
            _isRead = false;
            // Callers of this base implementation get null, not an empty JSONObject, so they must
            // check for null before using the result.
            return null;
        }
        public void RegisterContentComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type)
        {
            // The given type is passed on with the file names, and PSGameUtil decides what is done
            // with them.
            PSGameUtil.MapComponentToContent(this, fileNames, type);
        }
    }
/// <summary>
/// Plain-object local data manager, whose BaseManager is made in the constructor.
/// </summary>
public class BaseLocalDataManager: PSGameManager.IGameLoadManager
    {
        private bool _isRead = false;
        private bool _isLoaded = false;
        private BaseManager _baseManager;

        /// <summary>
        /// Because the BaseManager is created here, the members below use the field directly and
        /// need no lazy wrapper.
        /// </summary>
        public BaseLocalDataManager()
        {
            _baseManager = new BaseManager();
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsRead
        {
            get
            {
                return _isRead;
            }

            set
            {
                _isRead = value;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsLoaded 
        {
            get
            {
                return _isLoaded;
            }

            set
            {
                _isLoaded = value;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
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

        [Newtonsoft.Json.JsonIgnore]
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
            // This reads the same BaseManager flag as the IsInitComplete property.
            return IsInitComplete;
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
        /// This behaves like the component version: it clears the in-progress flag first, logs an
        /// error and returns on a repeat call, and otherwise sets the flag before raising the
        /// event.
        /// </summary>
        public virtual void Initialize()
        {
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

        public bool GetIsReadComplete()
        {
            return _isRead;
        }

        public virtual JSONObject SaveContent(int index)
        {
            return new JSONObject();
        }
        /// <summary>
        /// IsLoaded means real data arrived; IsRead only means a load was tried.
        /// </summary>
        public virtual void RestoreContent(JSONObject obj, int index)
        {
            // As in the component version, a null object keeps any earlier true value of
            // _isLoaded, while _isRead becomes true either way.
            if (!PSUtil.IsJsonObjectNull(obj))
            {
                _isLoaded = true;
            }
            _isRead = true;
        }
        public void PreSave()
        {
        }
        public void PostLoad()
        {
        }
        /// <summary>
        /// This returns null instead of content, and it puts both flags back to their constructed
        /// state so the next RestoreContent is treated as a first read.
        /// </summary>
        public virtual JSONObject ResetContent()
        {
            _isLoaded = false;
            _isRead = false;
            return null;
        }
        public void RegisterContentComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type)
        {
            // This class passes itself as the component, so the content for these file names comes
            // back to this instance's RestoreContent.
            PSGameUtil.MapComponentToContent(this, fileNames, type);
        }
    }
