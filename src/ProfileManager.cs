/*
 * Keeps an in-memory cache of player and bot profiles keyed by refId, fetches missing or stale
 * ones from the game server in comma-joined batches, and saves and restores the cache as JSON. A
 * sync pass first clears the wanted set, lets the addProfiles callback refill it through
 * AddToProfilesToSync, then evicts unwanted non-bot profiles and requests the rest. Server replies
 * arrive in HandleServerResponse and are merged through AddProfileToMap, which also records when
 * each profile was last stored. That record, together with the set of in-flight requests, decides
 * whether a profile is fetched again. Bot profiles are built locally from bot info, and their
 * wins, losses and online flags are simulated on day change and entity load.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using common_infra.Unity.lib;

/// <summary>
/// Engine events are subscribed in the constructor, and the last constructed instance is published
/// through the static profileManager field.
/// </summary>
public class ProfileManager : BaseGameDataManager
{
    public const string PROFILE_KEY = "profiles";

    public delegate void AddProfiles();

    private BotStats _botStats;

    /// <summary>
    /// Holds both fetched player profiles and locally built %BOT% profiles, keyed by refId.
    /// </summary>
    public Dictionary<string, ProfileData> profileMap = new Dictionary<string, ProfileData>();
    /// <summary>
    /// Holds refIds whose fetch has been sent but not yet answered. IsProfileRecentlySynced treats
    /// them as fresh so they are not requested twice. An entry leaves when its profile arrives or
    /// when SyncAllProfiles drops the whole set.
    /// </summary>
    private HashSet<string> profiles_requested_queue = new HashSet<string>();
    /// <summary>
    /// Holds the timestamp at which each profile was last stored by AddProfileToMap. It is compared
    /// against PROFILE_SYNC_INTERVAL to decide staleness.
    /// </summary>
    private Dictionary<string, long> lastSyncTimeForProfile = new Dictionary<string, long>();

    public enum ProfilePriority 
    {
        PERSONAL,
        MULTIPLAYER,
        BEST_MATCH,
        FRIENDS,
        LEADERBOARD
    }

    //required for batching to sync with server
    private HashSet<string> profilesToSync = new HashSet<string>();

    //required for loading in order of priority.
    private PriorityQueue<string, int> profilesToSyncQueue = new PriorityQueue<string, int>();

    /// <summary>
    /// Set after bot wins, losses or online flags change; only ResetContent and the public setter
    /// clear it.
    /// </summary>
    private bool botStatsUpdated = false;

    public bool BotStatsUpdated
    {
        get
        {
            return botStatsUpdated;
        }

        set
        {
            botStatsUpdated = value;
        }
    }

    /// <summary>
    /// This is 43200. A profile stored less than or exactly this many timestamp units ago is not
    /// fetched again.
    /// </summary>
    private const int PROFILE_SYNC_INTERVAL = 12 * 60 * 60;
    /// <summary>
    /// This is 240. It is the minimum gap between full sync passes and between last-sync refreshes.
    /// </summary>
    private const int PROFILE_REQUEST_INTERVAL = 4 * 60;

    private  long lastSyncTime = 0;
    private  long lastImpFieldsSyncTime = 0;
    public  const string RID = "rid";
    public  const string RIDS = "rids";
    public  const string LAST_SYNC_TIME = "lst";
    public  const string LAST_SYNC = "ls";
    public  const string LAST_IMP_FIELDS_SYNC = "lis";

    /// <summary>
    /// Invoked during SyncToServer after profilesToSync is cleared, so subscribers can re-add the
    /// refIds they still need. If it is null, CleanupProfiles sees an empty wanted set and evicts
    /// every non-bot profile.
    /// </summary>
    public static AddProfiles addProfiles = null;
    public static ProfileManager profileManager = null;

    /// <summary>
    /// Every construction subscribes these handlers again and replaces the static instance.
    /// </summary>
    public ProfileManager(long syncDuration = 0) : base(syncDuration)
    {
        profileManager = this;
        PSEngineEvents.OnSyncToServer += RequestServerSync;
        _botStats = WordOnAssetLoader.instance.BotStatsScriptableObject;
        PSEngineEvents.RegisterForDayChange(UpdateBotStats);
        PSEngineEvents.onAllEntititesRead += UpdateBotData;
        PSEngineEvents.onPeriodicUpdate += SyncAllProfiles;
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// Runs on each periodic update. If any fetches are still outstanding, it forgets them so they
    /// count as stale again and requests a full sync. It then tries the throttled last-sync
    /// refresh.
    /// </summary>
    void SyncAllProfiles(params object[] args)
    {
        if(profiles_requested_queue.Count > 0){
            profiles_requested_queue = new HashSet<string>();
            PSEngineEvents.RaiseSyncToServer(this);
        }
        SyncLastSyncForRefIds();
    }

    /// <summary>
    /// Only reacts to sync events raised for this manager without forceSave, and hands them to the
    /// shared sync scheduler.
    /// </summary>
    void RequestServerSync(PSGameManager.IGameDataManager manager, bool forceSave = false, string actionController = "none")
    {
        if (manager == this && !forceSave)
        {
            PSGameUtil.RequestedSyncToServer(this);
        }
    }

    /// <summary>
    /// Ignores refId and always returns a new, empty ProfileData.
    /// </summary>
    public static ProfileData GetProfileData(string refId)
    {
        return new ProfileData();
    }

    /// <summary>
    /// Lookup order is: the current user, rebuilt fresh from the running game on every call and
    /// never cached; then the map; then locally built bots. %BOT% profiles are cached in the map,
    /// while %SOLOBOT% profiles are rebuilt on every call. If nothing is found, null is returned
    /// and a fetch is started, so the caller has to look again once the server reply fills the map.
    /// </summary>
    public ProfileData GetProfile(string refid, bool syncAll = false)
    {
        ProfileData profile = null;

        if (UserWrapper.Instance != null && UserWrapper.Instance.IsCurrentUser(refid) && Game.GameInstance != null)
        {
            profile = new ProfileData();
            profile.LoadFromCurrentGameCollection(Game.GameInstance);
        }
        else if (profileMap.ContainsKey(refid))
        {
            profile = profileMap[refid];
        }
        else
        {
            if (refid.Contains("%BOT%"))
            {
                profile = new ProfileData();
                var botProfile = Stat.GetMultiBotInfo(refid);
                if (botProfile != null)
                {
                    profile.InitializeBotProfile(botProfile);
                }

                // Safe from duplicate keys because this branch only runs when the map lacks refid.
                profileMap.Add(refid, profile);
            }

            if (refid.Contains("%SOLOBOT%"))
            {
                profile = new ProfileData();
                var botProfile = SoloStat.GetSoloBotInfo(refid);
                if (botProfile != null)
                {
                    profile.InitializeBotProfile(botProfile);
                }
            }
        }

        if( profile == null ){
            if(syncAll){
                // With syncAll the request goes through the throttled full-pass path rather than a
                // single-profile fetch.
                PSEngineEvents.RaiseSyncToServer(this);
            }
            else{
                SyncSingleProfile(refid);
            }
        }

        return profile;
    }

    public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller, string actionController)
    {
        PSGameUtil.MapComponentToContent(this, fileNames, type, controller, actionController);
    }

    /// <summary>
    /// Writes every cached profile plus the three timestamp records. If an exception occurs, the
    /// partly filled object is still returned after logging.
    /// </summary>
    public override JSONObject SaveContent(int index)
    {
        var jObj = new JSONObject();

        try
        {
            var profilesObj = new JSONObject();
            var mapKeys = new List<string>();

            foreach (var profile in profileMap)
            {
                profilesObj.AddField(profile.Key, profile.Value.SaveContent(true));
            }

            jObj.AddField(PROFILE_KEY, profilesObj);
            jObj.AddField(LAST_SYNC_TIME, PSUtil.ConvertAnyDictToString(lastSyncTimeForProfile));
            jObj.AddField(LAST_SYNC, lastSyncTime.ToString());
            jObj.AddField(LAST_IMP_FIELDS_SYNC, lastImpFieldsSyncTime.ToString());
        }
        catch (Exception ex)
        {
            PSGameUtil.LogException("ProfileManager", "SaveContent", "Error in Saving content for syncId " , ex);
        }
 
        return jObj;
    }

    /// <summary>
    /// Cached %BOT% entries are first built from bot info through GetProfile, then overlaid with
    /// the saved fields. Other entries start from an empty ProfileData.
    /// </summary>
    public override void RestoreContent(JSONObject jObj, int index)
    {
        try
        {
            if (jObj.HasField(PROFILE_KEY))
            {
                var profilesObj = jObj.GetField(PROFILE_KEY);

                var listOfProfilesJson = profilesObj.ToDictionaryJson();
                foreach (var profile in listOfProfilesJson)
                {
                    ProfileData profileData = new ProfileData();
                    if(profile.Value != null && profile.Value.HasField("refId")){
                        var refId = profile.Value.GetField("refId").str;
                        if(refId.Contains("%BOT%"))
                        {
                            profileData = GetProfile(refId);
                        }
                    }

                    profileData.RestoreContent(profile.Value, true);

                    AddProfileToMap(profileData, true);
                }

                lastSyncTimeForProfile = PSUtil.ConvertStringToLongValDictionary(jObj.GetField(LAST_SYNC_TIME).str);
                lastSyncTime = Convert.ToInt64(jObj.GetField(LAST_SYNC).str);
                lastImpFieldsSyncTime = Convert.ToInt64(jObj.GetField(LAST_IMP_FIELDS_SYNC).str);
            }
        }
        catch (Exception ex)
        {
            PSGameUtil.LogException("ProfileManager", "RestoreContent", "Profile Data Load Exception for Rid : " + UserWrapper.Instance.SyncId + " is : " + jObj.Print(false), ex);
        }
    }

    /// <summary>
    /// Drops all cached profiles, queues and timestamps and returns an empty object. Event
    /// subscriptions and the bot stats asset are left in place.
    /// </summary>
    public override JSONObject ResetContent()
    {
        JSONObject jObj = new JSONObject();
        profileMap = new Dictionary<string, ProfileData>();
        profilesToSync = new HashSet<string>();
        lastSyncTime = 0;
        botStatsUpdated = false;
        lastImpFieldsSyncTime = 0;
        lastSyncTimeForProfile = new Dictionary<string, long>();
        profiles_requested_queue =  new HashSet<string>();
        profilesToSyncQueue = new PriorityQueue<string, int>();
        return jObj;
    }

    /// <summary>
    /// Null or empty ids and ids fetched recently or still in flight are skipped. Marking the id as
    /// in flight stops repeated GetProfile misses from sending duplicate requests.
    /// </summary>
    public void SyncSingleProfile(string refId)
    {
        if (!string.IsNullOrEmpty(refId))
        {
            if(!IsProfileRecentlySynced(refId)){
                var infoObj = new JSONObject();
                infoObj.AddField(RIDS, refId);

                var requestObj = new JSONObject();
                requestObj.AddField("d", infoObj);
                requestObj.AddField("c", Constants.NetworkController.profileData.ToString());
                requestObj.AddField("a", Constants.ActionController.getProfilesFromRefIdSet.ToString());

                var conn = ConnectionWrapper.Conn;
                conn.SendRequest(Constants.GAME_SERVER, requestObj);
                profiles_requested_queue.Add(refId);
            }
        }
    }

    /// <summary>
    /// Skips the pass unless forced, or unless at least 240 units have passed since the last one. A
    /// current time earlier than the stored one also skips. Example: lastSyncTime 1000 skips at
    /// 1100 and proceeds at 1240.
    /// </summary>
    public override void SyncToServer(string actionController, bool forceSync = false)
    {
        var currTime = PSUtil.GetCurrentTimestamp();
        if (!forceSync && (currTime < lastSyncTime || (currTime - lastSyncTime) < PROFILE_REQUEST_INTERVAL))
        {
            return;
        }

        lastSyncTime = PSUtil.GetCurrentTimestamp();
        
        profilesToSync.Clear();
        // The queue is rebuilt for each pass. Requests below are sent in profilesToSync order, and
        // the queue is only exposed through GetPriorityQueue.
        profilesToSyncQueue  = new PriorityQueue<string, int>();

        if(addProfiles != null){
            addProfiles();
        }

        // Must run after addProfiles so that eviction sees this pass's wanted set, and before bots
        // are filtered out of it.
        CleanupProfiles();

        FilterProfilesToSync();
        if (profilesToSync.Count > 0)
        {
            SendMultipleProfilesSyncRequests(profilesToSync);
        }
    }

    /// <summary>
    /// Throttled like SyncToServer. It asks the server only for the last-sync times of cached
    /// non-bot profiles, in comma-joined batches of 50 plus a final remainder. Example: 120 non-bot
    /// profiles give batches of 50, 50 and 20.
    /// </summary>
    private void SyncLastSyncForRefIds(){

        var currTime = PSUtil.GetCurrentTimestamp();
        if (currTime < lastImpFieldsSyncTime || (currTime - lastImpFieldsSyncTime) < PROFILE_REQUEST_INTERVAL)
        {
            return;
        }

        lastImpFieldsSyncTime = PSUtil.GetCurrentTimestamp();

        string refIds = null;
        int count = 0, i = 0;

        foreach (var profile in profileMap)
        {
            i++;

            var refId = profile.Key;
            if(!Util.IsBotRefid(refId)){
                if(refIds == null){
                    refIds = refId;
                }
                else{
                    refIds = string.Concat(refIds, ",", refId);
                }
                count++;
            }

            // When leading entries are bots, count stays 0 and this condition fires with refIds
            // still null, so nothing is sent.
            if((count % 50 == 0 || i==profileMap.Count)){
                if(refIds != null){

                    var infoObj = new JSONObject();
                    infoObj.SetField(RIDS, refIds);

                    var requestObj = new JSONObject();
                    requestObj.AddField("d", infoObj);
                    requestObj.AddField("c", Constants.NetworkController.profileData.ToString());
                    requestObj.AddField("a", Constants.ActionController.getLastSyncFromRefIdSet.ToString());

                    var conn = ConnectionWrapper.Conn;
                    conn.SendRequest(Constants.GAME_SERVER, requestObj);
                }
                refIds = null;
            }
        }
    }

    /// <summary>
    /// Builds comma-joined batches of ids that are not fresh and marks each one as in flight. count
    /// includes skipped ids. Because of the +1, the first batch closes after 19 ids and the later
    /// ones after every 20. Example: 45 ids give batches of 19, 20 and 6.
    /// </summary>
    public void SendMultipleProfilesSyncRequests(HashSet<string> ridArr)
    {
        string refIds = null;
        int count = 0;

        for (var i = 0; i < ridArr.Count; i++)
        {
            // ElementAt walks the set from its start each time, so the order depends on the
            // HashSet enumeration.
            var refId = ridArr.ElementAt(i);
            count++;
            if(!IsProfileRecentlySynced(refId)){
                if(refIds == null){
                    refIds = refId;
                }
                else{
                    refIds = string.Concat(refIds, ",", refId);
                }

                profiles_requested_queue.Add(refId);
            }

            //sync request
            if ((count+1) % 20 == 0 || i == ridArr.Count - 1)
            {
                if(refIds != null){
                    var infoObj = new JSONObject();
                    infoObj.SetField(RIDS, refIds);

                    var requestObj = new JSONObject();
                    requestObj.AddField("d", infoObj);
                    requestObj.AddField("c", Constants.NetworkController.profileData.ToString());
                    requestObj.AddField("a", Constants.ActionController.getProfilesFromRefIdSet.ToString());

                    var conn = ConnectionWrapper.Conn;
                    conn.SendRequest(Constants.GAME_SERVER, requestObj);
                }
             
                Debug.LogWarning("Syncing refids: " + refIds);
                refIds = null;
            }
        }
    }

    /// <summary>
    /// Only acts when the boolean "s" is true. The "a" string picks the handler. An early return on
    /// an empty payload skips the save request at the end.
    /// </summary>
    public override void HandleServerResponse(string data)
    {
        var jObj = new JSONObject(data);
        var success = jObj.GetField("s").b;

        if (success){
            try
            {
                Constants.ActionController actionCntrl = Constants.ActionController.noop;
                var actionControllerString = jObj.GetField("a").str;

                Enum.TryParse(actionControllerString, out actionCntrl);
                var _response = new JSONObject();
                var dataObj = jObj.GetField("d");
                switch (actionCntrl)
                {
                    case Constants.ActionController.getProfilesFromRefIdSet:

                        // The payload is a ';'-separated list of profile JSON strings. Backslashes
                        // are stripped from each one before parsing.
                        var profilesString = dataObj.GetField("games").str;
                        var lastSyncTimeString = dataObj.GetField(LAST_SYNC_TIME).str;

                        if (string.IsNullOrEmpty(profilesString)){
                            return;
                        }

                        var profilesDataArr = profilesString.Split(';').ToList();

                        foreach (var profile in profilesDataArr)
                        {
                            var profileData = new ProfileData();
                            var profileDataObj = new JSONObject(profile.Replace("\\", ""));
                            profileData.SetProfileData(profileDataObj);

                            // Receiving a profile ends its in-flight state, and AddProfileToMap
                            // then stamps it as freshly synced.
                            if(profiles_requested_queue.Contains(profileData.RefId)){
                                profiles_requested_queue.Remove(profileData.RefId);
                            }

                            AddProfileToMap(profileData, true);
                        }

                        PSGameUtil.RequestSaveContent(Game.GameInstance, true);
                        break;

                    case Constants.ActionController.getSingleOnlineStatus:
                        var profileStringOnline = dataObj.GetField("game");
                        if (string.IsNullOrEmpty(profileStringOnline.str)){
                            return;
                        }

                        var profileDataOnlineObj = new JSONObject(profileStringOnline.str.Replace("\\", ""));
                        var profileDataOnline = new ProfileData();

                        profileDataOnline.SetProfileData(profileDataOnlineObj);

                        AddProfileToMap(profileDataOnline);
                        break;

                    // The payload has the form "refId:lastSync;refId:lastSync", for example
                    // "p1:500;p2:620". Only profiles already cached are updated. A bad entry is
                    // logged and the loop continues with the next one.
                    case Constants.ActionController.getLastSyncFromRefIdSet:

                        var profileLastSync = dataObj.GetField("games").str;

                        if (string.IsNullOrEmpty(profileLastSync)){
                            return;
                        }

                        var syncDatastr= profileLastSync.Split(';');

                        for(int i = 0; i < syncDatastr.Length; i++){
                            var profile = syncDatastr[i].Split(':');
                            if(profile.Length > 1){
                                try{
                                    var refId = profile[0];
                                    if(profileMap.ContainsKey(refId)){
                                        profileMap[refId].LastSync = Convert.ToInt64(profile[1]);
                                    }
                                }
                                catch(Exception ex)
                                {
                                    PSGameUtil.LogException("ProfileManager", "HandleServerResponse", "Exception when getting lastSync from server data :" + data, ex);
                                }
                            }
                        }
                        break;
                }

                PSGameUtil.RequestSaveContent(this);
            }
            catch (Exception ex)
            {
                PSGameUtil.LogException("ProfileManager", "HandleServerResponse", "Error decoding response data : " + data, ex);
            }
        }
        else{
            PSGameUtil.LoggerError("ProfileManager", "HandleServerResponse", "Error in HandleServer Response : " + data);
        }
    }

    /// <summary>
    /// Checks the current user, the cache, and the friend bots of FriendsDataManager, in that
    /// order.
    /// </summary>
    public bool CheckIfProfileExists(string refid)
    {
        if (UserWrapper.Instance.IsCurrentUser(refid))
        {
            return true;
        }
        if(profileMap.ContainsKey(refid)){
            return true;
        }
        if (FriendsDataManager.FriendsDataManagerInstance.CheckIfFriendBot(refid))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Both the set and the priority queue get each refId at most once per sync pass; the first
    /// priority given to it wins.
    /// </summary>
    public void AddToProfilesToSync(HashSet<string> refidsSet, ProfilePriority priority)
    {
        foreach (var refid in refidsSet)
        {
            if (!profilesToSync.Contains(refid))
            {
                profilesToSync.Add(refid);
                profilesToSyncQueue.Enqueue(refid, (int)priority);
            }
        }
    }

    /// <summary>
    /// Bypasses profilesToSync, so this id is neither deduplicated nor sent by SyncToServer.
    /// </summary>
    public void AddPersonalProfileToQueue(){
        profilesToSyncQueue.Enqueue(UserWrapper.Instance.SyncId, (int)ProfilePriority.PERSONAL);
    }

    /// <summary>
    /// Bot ids are collected first and removed afterwards, because a HashSet cannot be changed
    /// while it is being enumerated.
    /// </summary>
    public void FilterProfilesToSync()
    {
        //remove bot refids
        var botRefIdList = new List<string>();
        foreach (var refid in profilesToSync)
        {
            if (Util.IsBotRefid(refid))
            {
                botRefIdList.Add(refid);
            }
        }

        foreach (var refId in botRefIdList)
        {
            profilesToSync.Remove(refId);
        }
    }

    /// <summary>
    /// Evicts every non-bot profile not wanted in the current pass, along with its sync stamp and
    /// cached images. Bot profiles always survive.
    /// </summary>
    public void CleanupProfiles()
    {
        var profilesToRemove = new List<string>();
        foreach (var refId in profileMap)
        {
            if (!Util.IsBotRefid(refId.Key) && !profilesToSync.Contains(refId.Key))
            {
                profilesToRemove.Add(refId.Key);
            }
        }

        foreach (var key in profilesToRemove)
        {
            profileMap.Remove(key);
            if(lastSyncTimeForProfile.ContainsKey(key)){
                lastSyncTimeForProfile.Remove(key);
            }
        }

        ImageDataSet.imageDataSet.CleanUpImageFromSpriteMapAndDictionary(profilesToRemove);
    }

    /// <summary>
    /// Fresh means the profile is in flight, or was stored no more than 43200 units ago. Example:
    /// stored at 1000, it is fresh at 44200 and stale at 44201.
    /// </summary>
    public bool IsProfileRecentlySynced(string refId){
        if(profiles_requested_queue.Contains(refId)){
            return true;
        }

        if(lastSyncTimeForProfile != null && lastSyncTimeForProfile.ContainsKey(refId)){
            var currTime = PSUtil.GetCurrentTimestamp();
            if(!(currTime - lastSyncTimeForProfile[refId] > PROFILE_SYNC_INTERVAL)){
                return true;
            }
        }
        return false;
    }

    //WARNING : Use this carefully. So that profiles sync map doesnt get populated
    public void AddProfileToMap(ProfileData profile, bool storeInLastSyncMap = true)
    {
        if(profile == null || string.IsNullOrEmpty(profile.RefId)){
            return;
        }

        if (!profileMap.ContainsKey(profile.RefId))
        {
            profileMap.Add(profile.RefId, profile);
        }
        else
        {
            var refId = profile.RefId;
            var prevLastSync = profileMap[refId].LastSync;
            var prevProfilePicTimestamp = profileMap[refId].LastProfilePicSyncTime;
            profileMap[refId] = profile;
            if(prevLastSync < profile.LastSync){
                GameEvents.RaiseOnOnlineStatusChanged(refId);
            }

            if(prevProfilePicTimestamp != profile.LastProfilePicSyncTime){
                //Remove this profile's image from spritemaps and also from mainDictionary
                if(ImageDataSet.imageDataSet != null){
                    ImageDataSet.imageDataSet.CleanUpImageFromSpriteMapAndDictionary(profile.RefId);
                    GameEvents.RaiseOnProfileDataChanged(profile);
                }
            }
        }

        if(storeInLastSyncMap){   
            if(!lastSyncTimeForProfile.ContainsKey(profile.RefId)){
                lastSyncTimeForProfile.Add(profile.RefId, PSUtil.GetCurrentTimestamp());
            }
            else{
                lastSyncTimeForProfile[profile.RefId] = PSUtil.GetCurrentTimestamp();
            }
        }
    }

    /// <summary>
    /// Produces "refId:wins:losses" entries joined by commas, for %BOT% profiles only.
    /// DecodeDownloadedBotStats parses this format.
    /// </summary>
    public string GetBotStatsString()
    {
        var botStatsString = "";
        foreach (var profileRefId in profileMap.Keys.ToList())
        {
            if (profileRefId.Contains("%BOT%"))
            {
                var profile = profileMap[profileRefId];

                if (botStatsString != "")
                {
                    botStatsString += ",";
                }
                botStatsString = (botStatsString + profile.RefId) + ":" + profile.TotalWins + ":" + profile.TotalLosses;
            }
        }
        return botStatsString;
    }

    /// <summary>
    /// Each comma-separated entry needs at least three colon-separated parts, the last two being
    /// integers. Bots missing from the cache are created from bot info before their totals are
    /// overwritten.
    /// </summary>
    public void DecodeDownloadedBotStats( string botStatsString)
    {
        var botStats = botStatsString.Split(',');
        foreach (var botStat in botStats)
        {
            var botStatDetails = botStat.Split(':');
            var refId = botStatDetails[0];
            var wins = Convert.ToInt32(botStatDetails[1]);
            var losses = Convert.ToInt32(botStatDetails[2]);

            if (!profileMap.ContainsKey(refId))
            {
                var profileData = new ProfileData();
                var botProfile = Stat.GetMultiBotInfo(refId);
                if (botProfile != null)
                {
                    profileData.InitializeBotProfile(botProfile);
                }

                profileMap.Add(refId, profileData);
            }

            profileMap[refId].TotalWins = wins;
            profileMap[refId].TotalLosses = losses;
        }
        
        PSGameUtil.RequestSaveContent(this);
    }

    /// <summary>
    /// Runs on day change. For each bot, it adds daysPassed games split by the bot's win
    /// percentage, using integer division. Example: 3 days at 60% gives 180/100 = 1 win and 2
    /// losses. With 10 wins and 10 losses before, (11*100)/23 = 47 is below 55, so one loss becomes
    /// a win, giving 2 wins and 1 loss.
    /// </summary>
    private void UpdateBotStats(int dayChange)
    {
        if(profileMap == null || !(profileMap.Count > 0)){
            return;
        }

        var daysPassed = Game.GameInstance.CalculateDaysPassed();
        if(!(daysPassed > 0)){
            return;
        }

        // The loop runs over a snapshot of the keys so that entries can be written during it.
        var profilesCopy = new List<string>(profileMap.Keys);

        int winPercentage, winsToAdd, lossesToAdd, actWinPercentage;

        foreach (var profileRefId in profilesCopy)
        {   
            if(Util.IsBotRefid(profileRefId)){

                var profile = GetProfile(profileRefId);
                var botProfile = Stat.GetMultiBotInfo(profileRefId);

                winPercentage = Convert.ToInt32(botProfile.winPercentage);
                winsToAdd = (daysPassed * winPercentage) / 100;
                lossesToAdd = daysPassed - winsToAdd;

                if (profile != null)
                {
                    actWinPercentage = ((profile.TotalWins + winsToAdd) * 100) / (profile.TotalWins + profile.TotalLosses + daysPassed);
                    if (actWinPercentage < (winPercentage - 5))
                    {
                        winsToAdd++;
                        lossesToAdd--;
                    }
                    profile.TotalWins += winsToAdd;
                    profile.TotalLosses += lossesToAdd;

                    profileMap[profileRefId] = profile;
                }
            }
        }
        botStatsUpdated = true;
        PSGameUtil.RequestSaveContent(this);
    }

    /// <summary>
    /// Runs once all entities are read, and rerolls online status for every bot.
    /// </summary>
    private void UpdateBotData(params object[] args)
    {
        UpdateBotOnlineStatus(null);
    }

    /// <summary>
    /// An empty cache is first seeded with the ids from the bot stats asset through GetProfile. A
    /// null or empty refId rolls PSUtil.GetRandomIntInRange(0, 100) for each %BOT% profile and
    /// marks it online when the roll is below BotOnlinePercentage. A given refId is marked online
    /// directly. Nothing here sets a bot offline.
    /// </summary>
    public void UpdateBotOnlineStatus(string refId)
    {
        //directly populate profileData for updating Online status
        if(profileMap == null || !(profileMap.Count > 0)){
            foreach (var botStat in _botStats.stats)
            {
                GetProfile(botStat.refId);
            }
        }

        if (string.IsNullOrEmpty(refId))
        {
            var botOnlinePercentage = RuntimeWrapper.BotOnlinePercentage;

            var profilesCopy = new Dictionary<string, ProfileData>(profileMap);
            foreach (var profileRefId in profilesCopy.Keys)
            {
                if (profileRefId.Contains("%BOT%"))
                {
                    var percentAChanceForBot = PSUtil.GetRandomIntInRange(0, 100);
                    var profile = profileMap[profileRefId];

                    if (percentAChanceForBot < botOnlinePercentage)
                    {
                        profile.IsBotOnline = true;
                    }

                    profileMap[profileRefId] = profile;
                }
            }
        }
        else{
            if (profileMap.ContainsKey(refId) && refId.Contains("%BOT%"))
            {
                var profile = profileMap[refId];
                profile.IsBotOnline = true;
                profileMap[refId] = profile;
            }
        }

        botStatsUpdated = true;

        PSGameUtil.RequestSaveContent(this);
    }

    /// <summary>
    /// GetProfile is tried first so that a bot or current-user entry can be created. LastSync only
    /// moves forward, but the save and the event fire whenever the profile is cached.
    /// </summary>
    public void UpdateLastSyncForProfile(string refId, long lastPlayed)
    {
        if(profileMap == null || profileMap.Count == 0 || !profileMap.ContainsKey(refId)){
           GetProfile(refId);
        }

        if (profileMap.ContainsKey(refId))
        {
            var profile = profileMap[refId];
            if(lastPlayed > profile.LastSync){
                profile.LastSync = lastPlayed;
            }
            profileMap[refId] = profile;

            PSGameUtil.RequestSaveContent(this, true);
            GameEvents.RaiseOnOnlineStatusChanged(refId);
        }
    }

    /// <summary>
    /// Returns the live queue. SyncToServer and ResetContent replace it, so a reference held
    /// earlier goes stale.
    /// </summary>
    public PriorityQueue<string, int> GetPriorityQueue(){
        return profilesToSyncQueue;
    }

    /// <summary>
    /// Passes an empty response to the base class handler rather than to this class's own handler.
    /// </summary>
    public override void FetchProgress()
    {
        base.HandleServerResponse(string.Empty);
    }

    /// <summary>
    /// An existing entry is overwritten only when the mini profile has a newer LastSync; otherwise
    /// nothing changes. Unlike AddProfileToMap, this updates no sync stamp and raises no events.
    /// </summary>
    public void CheckAndSetProfileDataFromMiniProfile(ProfileData.MiniProfile miniProfile)
    {
        ProfileData profileData;

        var profileRefId = miniProfile.SyncId;
        var updateLastSync = false;
        //if profile does not exists in map, create new
        if (profileMap.ContainsKey(profileRefId))
        {
            profileData = GetProfile(profileRefId);
            var prevLastSync = profileData.LastSync;
            if (prevLastSync < miniProfile.LastSync)
            {
                updateLastSync = true;
            }
            else
            {
                return;
            }
        }
        else
        {
            profileData = new ProfileData();
        }

        //from each field
        profileData.RefId = miniProfile.SyncId;
        profileData.Name = miniProfile.Name;
        profileData.FbId = miniProfile.FbId;
        profileData.LastSync = miniProfile.LastSync;
        Game.ProfilePicType profilePicSync;
        // If the name cannot be parsed, TryParse leaves the enum at its default value.
        Enum.TryParse<Game.ProfilePicType>(miniProfile.ProfilePicTypeSet, out profilePicSync);
        profileData.ProfilePicTypeSet = profilePicSync;
        profileData.ProfilePicName = miniProfile.ProfilePicName;
        
        profileData.AvgWordScore = miniProfile.AverageWordScore;
        profileData.AvgGameScore = miniProfile.AverageGameScore;
        profileData.TotalLosses = miniProfile.TotalLosses;
        profileData.TotalWins = miniProfile.TotalWins;
        profileData.TotalTurnCount = miniProfile.TotalTurnCount;
        profileData.BestWordScore = miniProfile.BestWordScore;
        profileData.Country = miniProfile.Country;
        
        // The cache is checked again so that an existing entry is replaced only on the
        // newer-LastSync path, and a new one is added only when absent.
        var contains = profileMap.ContainsKey(profileRefId);
        //set this profile data to our profilesMap
        if (updateLastSync && contains)
        {
            profileMap[profileRefId] = profileData;
        }
        else if(!contains)
        {
            profileMap.Add(profileRefId, profileData);
        }
    }
}
