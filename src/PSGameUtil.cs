/*
 * Static helpers for logging, and for a registry tying game data managers to the save files they
 * own and to queues of pending save and sync requests. Initialize must run first because it
 * creates the dictionary, file list and queues that MapComponentToContent and the request methods
 * use. Managers are registered under their runtime type name, looked up by reference, and queued
 * by that type name; consumers take requests back out with CompleteSaveContent and
 * CompleteSyncContent. Forced saves skip the queue and are announced through PSEngineEvents
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Random = System.Random;
using _Deprecated;
using UnityEngine.UI;
using UnityEngine;

public class PSGameUtil {

    public static void LoggerUtil(string LogType, string LogMessage) {
        CrashlyticsManager.Log(LogType, LogMessage, true);
    }

    /// <summary>
    /// Builds one "Type::method =&gt; message" line and sends the same text to the Unity error log
    /// and to Crashlytics.
    /// </summary>
    public static void LoggerError(string LogType, string methodName, string LogMessage) {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(LogType);
        stringBuilder.Append("::");
        stringBuilder.Append(methodName);
        stringBuilder.Append(" => ");
        stringBuilder.Append(LogMessage);
        Debug.LogError(stringBuilder.ToString());
        CrashlyticsManager.Log(LogType, stringBuilder.ToString(), false);
    }

    /// <summary>
    /// Appends the exception message, stack trace and, when present, one level of inner exception,
    /// then hands the text to LoggerError and also records the exception object itself.
    /// </summary>
    public static void LogException(string logType, string methodName, string logMessage, Exception e) {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(logType);
        stringBuilder.Append("::");
        stringBuilder.Append(methodName);
        stringBuilder.Append(" => ");
        stringBuilder.Append(logMessage);
        stringBuilder.Append(" Message : ");
        stringBuilder.Append(e.Message);
        stringBuilder.Append(" StackTrace: ");
        stringBuilder.Append(e.StackTrace);

        if (e.InnerException != null) {

            stringBuilder.Append(" InnerExceptionMessage: ");
            stringBuilder.Append(e.InnerException.Message);

            stringBuilder.Append(" InnerExceptionStackTrace: ");
            stringBuilder.Append(e.InnerException.StackTrace);

        }

        LoggerError(logType, methodName, stringBuilder.ToString());
        CrashlyticsManager.LogException(e);
    }

    /// <summary>
    /// Keyed by manager type name, so only one instance per class can be registered.
    /// </summary>
    public static Dictionary<string, ComponentTypeRegistry> RegisteredManagers;
    public static List<string> registeredFilesToRead;

    public static Queue<string> RequestedSaves;
    public static Queue<KeyValuePair<string, string>> RequestedSyncs;
    
 
    public static bool forceSaveAll = false;

    /// <summary>
    /// Per-manager record of its files, when its content is loaded, and whether its first read has
    /// finished; that flag starts false.
    /// </summary>
    public class ComponentTypeRegistry {
        private PSGameManager.IGameDataManager _gameDataManager;
        private LoadContentActionType _actionType;
        private List<string> _fileNames;
        private bool _firstReadComplete;

        public LoadContentActionType ActionType {
            get { return _actionType; }
            set { _actionType = value; }
        }

        public PSGameManager.IGameDataManager GameDataManager {
            get { return _gameDataManager; }
            set { _gameDataManager = value; }
        }

        public List<string> FileNames {
            get { return _fileNames; }
            set { _fileNames = value; }
        }

        public bool FirstReadComplete {
            get {
                return _firstReadComplete;
            }

            set {
                _firstReadComplete = value;
            }
        }

        public ComponentTypeRegistry(PSGameManager.IGameDataManager _manager, List<string> fileNames, LoadContentActionType actionType = LoadContentActionType.OnGameLoad) {
            _fileNames = fileNames;
            _gameDataManager = _manager;
            _actionType = actionType;
            _firstReadComplete = false;
        }

    }

    public static void Initialize() {

        RegisteredManagers = new Dictionary<string, ComponentTypeRegistry>();
        registeredFilesToRead = new List<string>();
        RequestedSaves = new Queue<string>();
        RequestedSyncs = new Queue<KeyValuePair<string, string>>();
        forceSaveAll = false;

    }

    public static void MapComponentToContent(PSGameManager.IGameDataManager manager, List<string> fileNames, LoadContentActionType actionType = LoadContentActionType.OnGameLoad, string controller = "none", string actionController = "none") {
        // Two instances of the same class share this key, so the second is not added below, though
        // its connection and file names are still registered before that check.
        string key = manager.GetType().Name;

        if (ConnectionWrapper.Conn != null) {
            ConnectionWrapper.Conn.RegisterConnection(controller, actionController, manager);
        }
        foreach (string fileName in fileNames) {
            if (!registeredFilesToRead.Contains(fileName)) {
                registeredFilesToRead.Add(fileName);
            }
        }

        ComponentTypeRegistry registry = new ComponentTypeRegistry(manager, fileNames, actionType);
        if (!RegisteredManagers.ContainsKey(key)) {
            RegisteredManagers.Add(key, registry);
        } else {
            LoggerUtil("MapComponentToContent", "Trying to add managers again?");
        }
    }

    /// <summary>
    /// Linear scan comparing by reference; returns null for a manager never passed to
    /// MapComponentToContent.
    /// </summary>
    public static ComponentTypeRegistry GetRegisteredManager(PSGameManager.IGameDataManager manager) {
        foreach (KeyValuePair<string, ComponentTypeRegistry> regItems in RegisteredManagers) {
            if (regItems.Value.GameDataManager == manager) {
                return regItems.Value;
            }
        }
        return null;
    }

    public static void RequestedSyncToServer(PSGameManager.IGameDataManager gameDataManager, string actionController = "none") {
        // Only registered managers are queued, and each pair of type name and action is queued
        // once until dequeued, since KeyValuePair equality compares both key and value.
        if (GetRegisteredManager(gameDataManager) != null && !RequestedSyncs.Contains(new KeyValuePair<string, string>(gameDataManager.GetType().Name, actionController))) {
            RequestedSyncs.Enqueue(new KeyValuePair<string, string>(gameDataManager.GetType().Name, actionController));
        }
    }

    public static KeyValuePair<string, string> CompleteSyncContent() {
        // Throws InvalidOperationException when nothing is queued, so callers must know a request
        // is pending.
        return RequestedSyncs.Dequeue();
    }

    public static void RequestSaveContent(PSGameManager.IGameDataManager gameDataManager, bool forceSave = false) {
        
            // A forced save bypasses both the registration check and the queue; the event carries
            // the manager directly.
            if (forceSave) {
            PSEngineEvents.RaiseForceSave(gameDataManager, forceSave);
        } else if (GetRegisteredManager(gameDataManager) != null && !RequestedSaves.Contains(gameDataManager.GetType().Name)) {
            RequestedSaves.Enqueue(gameDataManager.GetType().Name);
        }
    }

    public static void RequestForceSaveAll() {
            // The flag is set before the event is raised, so handlers already see it as true; a
            // null manager is passed with it.
            forceSaveAll = true;
            PSEngineEvents.RaiseForceSave(null, true);
    }

    public static string CompleteSaveContent() {
        return RequestedSaves.Dequeue();
    }

    public enum LoadContentActionType {
        OnGameLoad,
        OnClick,
        OnAnimationComplete
    }

    public enum ProfileType {
        LoadOnStart, LoadOnClick
    }

    public static List<string> BuildFileListPerScript(int maxNoOfFiles, string filePrefixName) {
        List<string> fileNames = new List<string>();
        // Example: maxNoOfFiles 3 and prefix "slot" give slot0.dat, slot1.dat, slot2.dat; zero or
        // a negative count gives an empty list.
        for (int i = 0; i < maxNoOfFiles; i = i + 1) {
            fileNames.Add(filePrefixName + i + ".dat");
        }
        return fileNames;
    }


    public static List<Dictionary<string, string>> GetImageDictionarySplit(Dictionary<string, string> imageDictionary, int maxGrouping) {
        int count = 0;
        // count++ numbers entries in enumeration order and integer division turns that into a
        // group index: 5 entries with maxGrouping 2 give indexes 0,0,1,1,2, so groups of 2, 2 and
        // 1. A maxGrouping of 0 throws DivideByZeroException for a non-empty dictionary.
        List<Dictionary<string, string>> curretInfos = imageDictionary.GroupBy(x => count++ / maxGrouping).Select(g => g.ToDictionary(h => h.Key, h => h.Value)).ToList();
        return curretInfos;
    }


}
