/*
 * Keeps the player's experiment allocations in a map from experiment name to Experiment. The map
 * is filled from a built-in config once entities are read and from the server's fetch response,
 * and it is persisted through SaveContent and RestoreContent. SyncToServer requests the config and
 * the user's stored variants. HandleServerResponse merges them with the local map, choosing for
 * each experiment to keep, copy, reallocate or newly allocate a variant, drops experiments missing
 * from the config, and pushes the encoded allocations back through UpdateUserObject when something
 * changed. GetChosenVariant is the read path and returns 0 for anything unknown, unloaded or not
 * allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddLogScope]
[GenerateManager(AddManagerToJobManager = true, occurence = EManagerOccurence.GAME)]
public class ExperimentWrapper : BaseGameDataManager
{
    /// <summary>
    /// Hooks the post-sync and reset steps before base initialization.
    /// </summary>
    public override void Initialize()
    {
        PostExpSync += OnPostExpSync;
        RaiseResetExperiments += OnResetExperiments;

        base.Initialize();
    }

    private void OnResetExperiments()
    {
    }

    /// <summary>
    /// Runs at the end of each successful fetch response, so the quests, no-ads and notification
    /// settings see the freshly merged variants.
    /// </summary>
    private void OnPostExpSync(params object[] args)
    {
        SytezoQuestsManager.Instance.UpdateExperimentsToBeSynced();
        NoAdsManager.Instance.CheckAndSetFeatureUnlock();
        SetNotificationsBackgroundWorkerExpValue();
    }

    /// <summary>
    /// Hook points invoked after a fetch (PostExpSync), after restore or a changed fetch
    /// (PostExpLoad), after restore (PostExpRead) and on reset; each is invoked only if set.
    /// </summary>
    private delegate void ExperimentAction(params object[] args);
    private ExperimentAction PostExpRead;
    private ExperimentAction PostExpSync;
    private ExperimentAction PostExpLoad;
    private Action RaiseResetExperiments;

    private int _syncInterval;

    /// <summary>
    /// Passes the notification background-worker experiment value, as a string, to a static Java
    /// method in the Android notifications plugin. On any other platform it returns before touching
    /// Java.
    /// </summary>
    private void SetNotificationsBackgroundWorkerExpValue()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        AndroidJavaClass cls = new AndroidJavaClass("com.unity.androidnotifications.NotificationBackgroundWorker");
        bool success = cls.CallStatic<bool>("SetNotificationBackgroundWorkExperimentValue", Experiments.NotificationBackgroundWorkerExperiment.ToString());
    }

    static private ExperimentWrapper _instance = null;
    static public ExperimentWrapper Instance
    {
        get
        {
            if (_instance == null)
            {
                // Created lazily with 60 passed to the base as the sync duration; the constructor
                // is private, so code outside the class gets this object through Instance.
                _instance = new ExperimentWrapper(60);
            }

            return _instance;
        }
    }

    /// <summary>
    /// Chooses how the userExp field of a fetch response is read: Json strips escapes and takes its
    /// inner "Experiment" field, while Delimited uses the string as it is.
    /// </summary>
    enum FetchUserExpFormat
    {
        Json,
        Delimited
    };

    /// <summary>
    /// Minimum gap, in seconds, between non-forced pushes in UpdateUserObject.
    /// </summary>
    const int _EXPERIMENT_SYNC_INTERVAL = 60; //seconds

    //data state
    FetchUserExpFormat _fetchUserExpFormat = FetchUserExpFormat.Json;
    /// <summary>
    /// Keyed by experiment name, so only one version of each experiment is held at a time.
    /// </summary>
    private Dictionary<string, Experiment> _experimentsMap = new Dictionary<string, Experiment>();
    long _lastUpdate = 0;
    long _userExpUpdate = 0;
    /// <summary>
    /// Time of the last push of allocations to the server; set both when the push is sent and when
    /// the update response arrives.
    /// </summary>
    long _lastUserExperimentsSync = 0;
    /// <summary>
    /// SyncId of the user whose fetch was last merged; HandleServerResponse compares it with the
    /// response refId to tell a repeat fetch for the same user from a new one.
    /// </summary>
    string _lastSyncedUser = "";
    /// <summary>
    /// Names allocated or changed since start-up, tracked by TrackExperimentsSaved; entries are
    /// only appended.
    /// </summary>
    private List<string> _expAllocations = new List<string>();

    /// <summary>
    /// Built-in config with entries separated by '#', parsed by DecodeExperimentConfig in
    /// PerformHardCodedAllocations.
    /// </summary>
    private string _hardCodedExps = "Ads:1:3:3::2653:1#apples:1:3:3:Shuffle, Play,Do shuffle:2653:1#dev_exp:1:3:3:Shuffle, Play,Do play:2653:1#Shuffle_Logo_Effect:1::1:0=33;1=33;2=33;3=1:2554:1#Smart_Moves_v1_V1:1::3:1 - 12000 gems | 10000 gems:2031:1#strategybadge:1::10:1 - Texturised Logo | 2 - Shadowed Logo:2202:1#Color_Adjustment:1::12:1 - 0.6 | 2 - 0.9:2401:1#General_Letter_Badge_V3:1::4:0=50;1=50:2225:1#ftue_text_test:1::2:a - booster new | b - booster old:2002:1";

    /// <summary>
    /// Used instead of the list above when running on iOS.
    /// </summary>
    private string _hardCodedExpsIos = "Ads:1:3:3::2653:1#apples:1:3:3:Shuffle, Play,Do shuffle:2653:1#dev_exp:1:3:3:Shuffle, Play,Do play:2653:1#Shuffle_Logo_Effect:1::1:0=33;1=33;2=33;3=1:2554:1#Experiment_Control:1::1:0=50;1=50:2739:1#Smart_Moves_v1_V1:1::3:1 - 12000 gems | 10000 gems:2031:1#strategybadge:1::10:1 - Texturised Logo | 2 - Shadowed Logo:2202:1#Color_Adjustment:1::12:1 - 0.6 | 2 - 0.9:2401:1#General_Letter_Badge_V3:1::4:0=50;1=50:2225:1#ftue_text_test:1::2:a - booster new | b - booster old:2002:1";

    /// <summary>
    /// Makes PerformHardCodedAllocations run at most once per instance, whether it is triggered by
    /// entity read or by RestoreContent.
    /// </summary>
    private bool _hardCodedAllocationsDone = false;

    private ExperimentWrapper(long syncDuration) : base(syncDuration)
    {
        // The built-in allocations are applied as soon as the engine reports entities read.
        PSEngineEvents.onAllEntititesRead += PerformHardCodedAllocations;
    }

    ~ExperimentWrapper()
    {
    }

    /// <summary>
    /// For each built-in entry: no allowed local entry means a fresh allocation; a local entry with
    /// a different version means a reallocation based on it; the same version leaves the local one
    /// alone. Example: a stored entry at version 1 and a built-in one at version 2 is reallocated
    /// and queued for tracking, while 1 and 1 is skipped.
    /// </summary>
    private void PerformHardCodedAllocations(params object[] args)
    {
        if (_hardCodedAllocationsDone)
        {
            return;
        }

        _hardCodedAllocationsDone = true;

        string currentExps = _hardCodedExps;
    
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            currentExps = _hardCodedExpsIos;
        }

        List<Experiment> expList = DecodeExperimentConfig(currentExps, '#');

        for (int i = 0; i < expList.Count; i++)
        {
            Experiment exp = expList[i];

            string expName = exp.ExpName;
            int version = exp.Version;
            int dimension = exp.GaDim;

            // GetExperiment returns null both before load and when the stored entry is not
            // allowed, and both cases take the fresh-allocation path.
            var existingExp = GetExperiment(expName);

            if (existingExp == null || existingExp.Version != version)
            {
                if (existingExp == null)
                {
                    exp.AllocateVariant();
                }
                else
                {
                    exp.ReallocateVariant(existingExp);
                }

                _experimentsMap[expName] = exp;
                SaveExpAllocationForTracking(expName);
            }
        }

        // Tracks every experiment in the map, not only those changed here.
        TrackExpAllocation();
        PSGameUtil.RequestSaveContent(_instance);
    }

    //update user object on server , only when forced or after sync interval is passed
    private void UpdateUserObject(bool forceUpdate) //since someone else might also update the user object
    {
        // Without a SyncId there is no user to update, so nothing is sent.
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
        {
            return;
        }

        // The current timestamp, recorded below as the push time once the request is sent.
        long timeDiff = PSUtil.GetCurrentTimestamp();
        bool passSyncChecks = PSUtil.PassesBasicSyncChecks(_lastUserExperimentsSync, _EXPERIMENT_SYNC_INTERVAL);

        // A forced call bypasses the 60-second interval check.
        if (forceUpdate || passSyncChecks)
        {
            JSONObject dataObj = new JSONObject();
            dataObj.AddField("userExp", EncodeUserExperiment(_experimentsMap));

            _lastUserExperimentsSync = timeDiff;

            ConnectionWrapper conn = ConnectionWrapper.Conn;
            // Sends the whole map in the encoded user format, not only changed experiments.
            conn.SendRequest(Constants.GAME_SERVER, "update", "exp", dataObj, true);
        }
    }

    /// <summary>
    /// Forcefully reset all user data
    /// </summary>
    private void Reset()
    {
        // Clears only the sync timestamps; the experiment map and _lastSyncedUser are kept.
        _lastUpdate = 0;
        _userExpUpdate = 0;
        _lastUserExperimentsSync = 0;
    }

    /// <summary>
    /// Turns each experiment into its own string form so the map can be flattened in SaveContent;
    /// Deserialise reverses it.
    /// </summary>
    private static Dictionary<string, string> Serialise(Dictionary<string, Experiment> experimentsMap)
    {
        Dictionary<string, string> outMap = new Dictionary<string, string>();
        foreach (KeyValuePair<string, Experiment> kv in experimentsMap)
        {
            outMap.Add(kv.Key, kv.Value.Serialise());
        }
        return outMap;
    }

    private static Dictionary<string, Experiment> Deserialise(Dictionary<string, string> dict)
    {
        Dictionary<string, Experiment> outMap = new Dictionary<string, Experiment>();

        foreach (KeyValuePair<string, string> kv in dict)
        {
            Experiment exp = Experiment.Deserialise(kv.Value);
            outMap.Add(kv.Key, exp);
        }

        return outMap;
    }

    /**
     * Returns the experiment for a given key, checks if allowed to demo or not
     */
    private Experiment GetExperiment(string expName)
    {
        // Returns null until the instance reports it is loaded, so reads made before restore or
        // fetch fall back to defaults.
        if (Instance == null || !Instance.IsLoaded)
        {
            return null;
        }

        if (_experimentsMap.ContainsKey(expName))
        {
            Experiment exp = _experimentsMap[expName];

            // Stored experiments that fail CheckAllowed are treated as absent.
            if (exp.CheckAllowed())
            {
                return exp;
            }
        }

        return null;  
    }

    private void SaveExpAllocationForTracking(string expName)
    {
        _expAllocations.Add(expName);
    }

    /// <summary>
    /// Tracks only queued names that are still present and allowed; any others are passed over by
    /// the null-conditional call.
    /// </summary>
    private void TrackExperimentsSaved()
    {
        foreach (var expName in _expAllocations)
        {
            Experiment exp = GetExperiment(expName);
            exp?.TrackExperiment();
        }      
    }

    private void TrackExpAllocation()
    {
        foreach (KeyValuePair<string, Experiment> kv in _experimentsMap)
        {
            Experiment exp = kv.Value;
            exp?.TrackExperiment();
        }
    }

    public int GetChosenVariant(string expName)
    {
        // Example: an unknown name, a disallowed experiment or a call before load all give 0.
        Experiment exp = GetExperiment(expName);

        int value = 0;

        if (exp != null)
        {
            value = exp.GetChosenVariant();
        }

        return value;
    }

    /**
     * encoded string to user object 
     * format: <experiment_name>:<experiment_version>:<chosen_variant>,..............,
     */
    private static List<Experiment> DecodeUserExperiment(string encodedStr)
    {
        List<Experiment> expData = new List<Experiment>();
        if (!string.IsNullOrEmpty(encodedStr))
        {
            string[] completeExperimentsStringArr = encodedStr.Split(',');

            for (int i = 0; i < completeExperimentsStringArr.Length; i++)
            {
                string item = completeExperimentsStringArr[i];
                if(item == "")
                {
                    continue;
                }
                var exp = Experiment.DecodeFromUser(item);

                if (exp != null)
                {
                    expData.Add(exp);
                }
            }
        }
       
        return expData;
    }

    /**
     * user object to encoded string
     * format: <experiment_name>:<experiment_version>:<chosen_variant>,..............,
     */
    private static string EncodeUserExperiment(Dictionary<string, Experiment> map)
    {
        // Returns null, not an empty string, for an empty map. Example: x at version 2 with
        // variant 1 and y at version 1 with variant 0 give "x:2:1,y:1:0", in dictionary
        // enumeration order.
        string encodedStr = null;

        foreach (KeyValuePair<string, Experiment> entry in map)
        {
            Experiment exp = entry.Value;
            string item = exp.ExpName + ":" + Convert.ToString(exp.Version) + ":" + Convert.ToString(exp.GetChosenVariant());

            if (encodedStr == null)
            {
                encodedStr = item;
            }
            else
            {
                encodedStr = encodedStr + "," + item;
            }
        }

        return encodedStr;
    }

    /**
     * config to experiment object
     * format: <experiment_name>:<version>:<dimension>:<allocation_type>:<variant_keys>:<variant_weights>:<exp_id>:<tracking_id>;<experiment_name>:<version>
     * The server config separates entries with ';'; the built-in config uses '#', since its weights contain ';'.
     */
    private static List<Experiment> DecodeExperimentConfig(string encodedStr, char separator = ';')
    {
        List<Experiment> expData = new List<Experiment>();
        if (!string.IsNullOrEmpty(encodedStr))
        {
            string[] completeExperimentsStringArr = encodedStr.Split(separator);

            for (int i = 0; i < completeExperimentsStringArr.Length; i++)
            {
                string item = completeExperimentsStringArr[i];
                if (item == "")
                {
                    continue;
                }

                var exp = Experiment.DecodeFromConfig(item);

                if (exp != null)
                {
                    expData.Add(exp);
                }
            }
        }

        return expData;
    }

    private void TriggerNormalSync()
    {
        // Raises a forced sync of this manager through the engine.
        PSEngineEvents.RaiseSyncToServer(this, true, "none");
    }

    //saveddata management
    public override JSONObject SaveContent(int index)
    {
        // The map is stored as one string with "[:]" between name and serialised experiment and
        // "[*]" between entries; the timestamps are stored as strings.
        PreSave();
        var jObj  = base.SaveContent(index);

        jObj.AddField("arr", PSUtil.ConvertAnyDictToString(Serialise(_experimentsMap), "[:]", "[*]"));
        jObj.AddField("lastUpdate", _lastUpdate.ToString());
        jObj.AddField("userExpUpdate", _userExpUpdate.ToString());
        jObj.AddField("lastSyncedUser", _lastSyncedUser);
        jObj.AddField("lastUserExperimentsSync", _lastUserExperimentsSync.ToString());

        return jObj;
    }
    public override void RestoreContent(JSONObject obj, int index)
    {
        // The restore body runs only when obj has data; PostLoad and PostExpRead run in either
        // case.
        base.RestoreContent(obj, index);
        
        if (!PSUtil.IsJsonObjectNull(obj))
        {
            string mapStr = obj.GetField("arr").str;
            _experimentsMap = Deserialise(PSUtil.ConvertStringToStringDictionary(mapStr, "[:]", "[*]"));

            // Runs after the saved map is in place, so built-in versions are compared against the
            // saved entries; the flag stops it from repeating.
            PerformHardCodedAllocations();

            // TryParse leaves 0 when the stored text is missing or not a number, which lets the
            // next non-forced push pass the interval check.
            Int64.TryParse(obj.GetField("lastUserExperimentsSync").str, out _lastUserExperimentsSync);

            _lastSyncedUser = obj.GetField("lastSyncedUser").str;
            Int64.TryParse(obj.GetField("lastUpdate").str, out _lastUpdate);

            PostExpLoad?.Invoke();
        }

        PostLoad();
        PostExpRead?.Invoke();
    }


    public override JSONObject ResetContent()
    {
        var json = new JSONObject();

        // Returns a new empty object; the experiment map itself is not cleared here.
        base.ResetContent();
        Reset();
        RaiseResetExperiments?.Invoke();
        
        return json;
    }

    public override void SyncToServer(string actionController = Constants.NetworkAction.none, bool forceSync = false)
    {
        // An empty SyncId stops the fetch with an error log.
        if(UserWrapper.Instance.SyncId == "") //refid belongs to a different user, fetch new refid
        {
            PSGameUtil.LoggerError("ExperimentWrapper", "SyncToServer", "Cannot sync to server with empty refid");
            return;
        }

        // Skipped while login runs; the trailing comment expects a forced sync to follow.
        if (UserWrapper.Instance.LoginInProgress)   //discard sync, let it sync later in forceSync in LoginSuccessful
        {
            return;
        }

        bool syncStatus = CheckForSync();
        // A forced call bypasses the base interval check in CheckForSync.
        if (syncStatus || forceSync)
        {
            long timestampDifference = PSUtil.GetCurrentTimestamp();
            JSONObject param = new JSONObject();

            param.AddField("lastUpdate", _lastUpdate.ToString());
            param.AddField("userExpUpdate", _userExpUpdate.ToString());

            // Base sync bookkeeping runs before the fetch request is sent.
            base.SyncToServer(Constants.NetworkAction.none, forceSync);
            ConnectionWrapper conn = ConnectionWrapper.Conn;
            conn.SendRequest(Constants.GAME_SERVER, "fetch", "exp", param, true);
        }
        else
        {
            PSGameUtil.LoggerUtil("ExperimentWrapper", "Not syncing experiment, synced recently and not foce sync");
        }
    }

    /// <summary>
    /// Handles both fetch responses, which carry the config and the user's stored variants, and
    /// update acknowledgements. A fetch is rejected when it fails or its refId is no longer the
    /// current SyncId; otherwise it is merged into _experimentsMap, and then the map is saved and
    /// sync completion is signalled.
    /// </summary>
    override public void HandleServerResponse(string data)
    {
        JSONObject dataJson = new JSONObject(data);
        // Empty or unparsable responses are counted as debug events and ignored.
        if (dataJson == null || dataJson.IsNull || dataJson.Count <= 0)
        {
            Track.TrackCounter("debug", "", "", "response_error", "Experiment", "", data, "", "");
            return;
        }

        string responseAction = dataJson.GetField("a").str;//action
        bool responseSuccess = dataJson.GetField("s").b;//success
        if (responseAction == Constants.NetworkAction.sync)
        {
            if (!responseSuccess)
            {
                return;
            }

            // Captured before the base handler runs, so the first successful load can be told
            // apart below.
            bool wasLoaded = IsLoaded;
            base.HandleServerResponse(data);//update the lastSync
            JSONObject d = dataJson.GetField("d");
            string refId = d.GetField("refId").str;
            // The base handler has already run, but a response for an earlier user changes no
            // experiment data.
            if (refId != UserWrapper.Instance.SyncId)
            {
                PSGameUtil.LoggerUtil("ExperimentWrapper", "Response received for an old request, rejecting");
                return;//response for an old refId request
            }

            _lastUpdate = Convert.ToInt32(d.GetField("lastUpdate").str);
            _userExpUpdate = PSUtil.GetCurrentTimestamp();
            string balanced_exps = d.GetField("userExp").str;

            if (_fetchUserExpFormat == FetchUserExpFormat.Json)
            {
                // The user string arrives as escaped JSON; removing backslashes lets it be parsed,
                // and if parsing gives nothing the stripped string is used as it is.
                balanced_exps = balanced_exps.Replace("\\", "");
                JSONObject balanced_expsObj = new JSONObject(balanced_exps);
                if (!PSUtil.IsJsonObjectNull(balanced_expsObj))
                {
                    balanced_exps = balanced_expsObj.GetField("Experiment").str;
                }
            }

            Dictionary<string, int> user_exp_map = new Dictionary<string, int>();
            if (!string.IsNullOrEmpty(balanced_exps))
            {
                List<Experiment> user_exp = DecodeUserExperiment(balanced_exps);

                for (int i = 0; i < user_exp.Count; i++)
                {
                    Experiment exp = user_exp[i];
                    // Keys join name and version, for example "shuffle_2", so a stored variant
                    // applies only to the same version.
                    string mapKey = exp.ExpName + "_" + exp.Version.ToString();
                    user_exp_map.Add(mapKey, exp.ChosenVariant);
                }
            }
            string exp_config = d.GetField("exp").str;
            bool need_to_sync_user_obj = false;

            List<string> addedExpList = new List<string>();

            List<Experiment> exp_config_array = DecodeExperimentConfig(exp_config);

            for (int i = 0; i < exp_config_array.Count; i++)
            {
                Experiment serverExp = exp_config_array[i];
                string expName = serverExp.ExpName;
                int version = serverExp.Version;
                int dimension = serverExp.GaDim;

                addedExpList.Add(expName);

                bool userObjectSyncRequired = false;
                string mapKey = expName + "_" + Convert.ToString(version);

                Experiment existingUserExp = GetExperiment(expName);

                //if User Object has exp record
                if (user_exp_map.ContainsKey(mapKey))
                {
                    serverExp.AssignVariant(user_exp_map[mapKey]);
                }
                //user-object: matching experiment name and version exist in the user object, but does not match to the one from the server
                else if (existingUserExp != null && existingUserExp.Version == version)
                {
                    serverExp.AssignVariant(existingUserExp.GetChosenVariant());
                    userObjectSyncRequired = true;
                }
                else if (existingUserExp != null && existingUserExp.Version < 0)
                {
                    serverExp = existingUserExp;
                }
                else if (existingUserExp != null && existingUserExp.Version < version)//reallocate
                {
                    serverExp.ReallocateVariant(existingUserExp);
                    userObjectSyncRequired = true;
                }
                else //allocate variant
                {
                    serverExp.AllocateVariant();
                    userObjectSyncRequired = true;
                }

                // encountered new experiment/variant
                if (userObjectSyncRequired)
                {
                    SaveExpAllocationForTracking(expName);
                }

                // Defaults to true. It turns false only when this is the same user as last time,
                // the local entry has the same version and the server already holds the record.
                // Example: same user, local v2, server config v2 with a stored record gives false;
                // no stored record gives true.
                bool someExpAllocated = true;

                //check only if part of loaded state, if its not let the sync happen
                if (refId == _lastSyncedUser)
                {
                    if (_experimentsMap.ContainsKey(expName))
                    {
                        int existingVersion = _experimentsMap[expName].Version;
                        if (existingVersion == version)
                        {
                            someExpAllocated = false;
                        }

                        if (!user_exp_map.ContainsKey(mapKey))
                        {
                            someExpAllocated = true;
                        }
                    }
                }

                // One changed experiment is enough to push the whole map.
                need_to_sync_user_obj |= someExpAllocated;

                _experimentsMap[expName] = serverExp;
            }

            // Keys are copied first because removing from a Dictionary while enumerating it
            // throws; any experiment missing from this config is then removed.
            List<string> removeExpList = new List<string>();

            foreach (KeyValuePair<string, Experiment> entry in _experimentsMap)
            {
                removeExpList.Add(entry.Key);
            }

            foreach (var expName in removeExpList)
            {
                if (!addedExpList.Contains(expName))
                {
                    _experimentsMap.Remove(expName);
                }
            }

            // A forced push bypasses the interval, so changed allocations reach the server in this
            // response cycle.
            if (need_to_sync_user_obj)
            {
                TrackExpAllocation();
                UpdateUserObject(true);//user object needs to be synced
            }
            else
            {
                TrackExperimentsSaved();
            }

            // Load hooks fire on a change or on the first successful load.
            if (need_to_sync_user_obj || !wasLoaded)
            {
                PostExpLoad?.Invoke();
            }

            _lastSyncedUser = UserWrapper.Instance.SyncId;
            PSGameUtil.RequestSaveContent(this);

            // Sync completion is reported before the post-sync hook runs dependent updates.
            PSJobManager.RaiseManagerSyncComplete(this);
            PostExpSync?.Invoke();
        }
        else if (responseAction == Constants.NetworkAction.update)
        {
            // Acknowledgement of a push from UpdateUserObject; the push time is recorded again at
            // confirmation.
            _lastUserExperimentsSync = PSUtil.GetCurrentTimestamp();

            PSGameUtil.RequestSaveContent(this);
        }
        else if (responseAction == Constants.NetworkAction.no_update)
        {
        }
    }
}
