/*
 * Keeps the player's friend data: social-login friends fetched through a Flutter bridge, in-game
 * friends and the reverse "friended by" list fetched from the game server, the last few opponents
 * played, and when a jewel notification was last shown. Initialize registers the static instance
 * and subscribes to profile, sync and login-flow events; the login event can start a social fetch,
 * and MakeFriendsList later parses a friend payload, replaces the list, saves it and asks
 * ProfileManager to sync. SyncToServer routes by action name, and server replies come back through
 * HandleServerResponse. SaveContent and RestoreContent persist every list as one JSON object under
 * the key constants below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Share;
using UnityEngine;
using common_infra.Unity;

public class FriendsDataManager : BaseGameDataManager
{
    /// <summary>
    /// Keys of the fields written by SaveContent and read by RestoreContent; because RestoreContent
    /// checks each key with HasField, changing a value silently drops data saved under the old key.
    /// </summary>
    public const string PS_FRIENDS              = "psFriends";
    public const string LAST_PS_FRIENDS_FETCH   = "lastPsFriendsFetch";
    public const string LAST_RECENTLY_PLAYED_SYNC_IDS = "lrps";

    // in game friends values
    private const string PLAYER_SYNC_ID  = "playerSyncId";
    /// <summary>
    /// Request field names: the player's own sync id goes with both the fetch and the add request,
    /// the opponent's id only with addFriend.
    /// </summary>
    private const string OPPONENT_SYNC_ID = "oppSyncId";
    public const string FRIENDS_KEY     = "friends";
    public const string FRIENDED_BY_KEY = "friendedBy";
    public const string FRIEND_TO_TIMESTAMP_MAPPING = "friendToTimeStamp";
    public const string JEWEL_NOTIF_TIME = "jnt";
    /// <summary>
    /// Cap used by AddSyncIdInLastRecentlyPlayedList to trim the recent-opponent list.
    /// </summary>
    public const int MAX_SYNC_IDS_TO_SAVE = 3;

    // Singleton instance
    public static FriendsDataManager FriendsDataManagerInstance;
    /// <summary>
    /// Social friends, replaced as a whole by MakeFriendsList and stored by SaveContent under each
    /// friend's syncId.
    /// </summary>
    private List<Friend> _psFriendsList;

    /// <summary>
    /// Reset by Initialize, so the first GetPsFriends call while logged in only refreshes the token
    /// instead of requesting friends.
    /// </summary>
    private bool isTokenRefreshed;
    /// <summary>
    /// Newest opponent first; new ids are inserted at index 0 and the list is trimmed to
    /// MAX_SYNC_IDS_TO_SAVE.
    /// </summary>
    private List<string> _lastPlayedSyncIds; // This list only has 3 entries ( 0,1,2)
    /// <summary>
    /// This list and the next stay null after Initialize until restored, fetched, reset or added
    /// to, so most readers here check for null first.
    /// </summary>
    private List<string> _inGameFriendsList;
    private List<string> _friendedByList;
    /// <summary>
    /// Filled only by AddFriend with the time each in-game friend was added; ResetContent clears it
    /// in place.
    /// </summary>
    private Dictionary<string, long> _inGameFriendToAddedTimeStampMapping;
    /// <summary>
    /// Zero after Initialize, ResetContent and ResetJewelNotifTime; set only for friends added from
    /// the game-over screen.
    /// </summary>
    private long _lastJewelNotifShownTime;

    /// <summary>
    /// Stamped by MakeFriendsList and checked against a 24-hour span before SyncToServer requests
    /// social friends again.
    /// </summary>
    private long lastPsFriendsFetch = 0;

    /// <summary>
    /// Raised by AddFriend only after a new id was actually inserted.
    /// </summary>
    public static Action<AddedFriendSource> OnFriendAdded; //currently only calling for ingame friends
    public static Action OnFacebookFriendsFetched;

    public List<Friend> PSFriendsList => _psFriendsList;
    public List<string> FriendedByList => _friendedByList;
    public List<string> LastPlayedSyncIds => _lastPlayedSyncIds;
    public List<string> InGameFriendsList => _inGameFriendsList;
    public Dictionary<string, long> InGameFriendToAddedTimeStampMapping => _inGameFriendToAddedTimeStampMapping;
    public long LastJewelNotifShownTime => _lastJewelNotifShownTime;
    
    /// <summary>
    /// Public so other code can raise the same event with its own source.
    /// </summary>
    public static void RaiseOnFriendAdded(AddedFriendSource addedFriendSource)
    {
        OnFriendAdded?.Invoke(addedFriendSource);
    }
    
    private static void RaiseOnFacebookFriendsFetched()
    {
        OnFacebookFriendsFetched?.Invoke();
    }

    /// <summary>
    /// Sets the static instance that the save and sync calls below pass, creates the social and
    /// recent lists, then subscribes three engine events before the base setup runs.
    /// </summary>
    public override void Initialize()
    {
        FriendsDataManagerInstance = this;
        isTokenRefreshed = false;

        _psFriendsList         = new List<Friend>();
        _lastPlayedSyncIds     = new List<string>();
        _lastJewelNotifShownTime = 0;

        _inGameFriendToAddedTimeStampMapping = new Dictionary<string, long>();

        ProfileManager.addProfiles += AddRefidsForProfileSync;
        PSEngineEvents.OnSyncToServer += RequestServerSync;
        PSEngineEvents.onLoginFlowComplete += ForceSyncPsFriends;
        
        base.Initialize();
    }

    public FriendsDataManager(long syncDuration = 0) : base(syncDuration)
    {
    }

    /// <summary>
    /// Removes the three subscriptions added in Initialize.
    /// </summary>
    ~FriendsDataManager()
    {
        ProfileManager.addProfiles -= AddRefidsForProfileSync;
        PSEngineEvents.OnSyncToServer -= RequestServerSync;
        PSEngineEvents.onLoginFlowComplete -= ForceSyncPsFriends;
    }

    /*
     * ensure that the profilemanager is attempting to sync profiles of
     * the friends using the actual server
     */
    private void AddRefidsForProfileSync()
    {
        // Collects ids from social friends, then in-game friends, then friended-by into one set,
        // so an id that appears in several lists is queued for profile sync once; for example
        // social "a" plus in-game "a","b" gives {"a","b"}.
        var refIDsToAdd = new HashSet<string>();
        foreach (var friend in _psFriendsList)
        {
            var refId = friend.syncId;
            if (Util.IsStringEmptyOrPresentInHashSet(refId, refIDsToAdd)) continue;
            refIDsToAdd.Add(refId);
        }
        
        if (_inGameFriendsList != null)
        {
            foreach (var refIdToAdd in _inGameFriendsList)
            {
                var refId = refIdToAdd;
                if (Util.IsStringEmptyOrPresentInHashSet(refId, refIDsToAdd)) continue;
                refIDsToAdd.Add(refId);
            }
        }

        if (_friendedByList != null)
        {
            foreach (var friendIdToAdd in _friendedByList)
            {
                var refId = friendIdToAdd;
                if (Util.IsStringEmptyOrPresentInHashSet(refId, refIDsToAdd)) continue;
                refIDsToAdd.Add(refId);
            }
        }

        // The null-conditional skips the call when no ProfileManager instance exists yet.
        ProfileManager.profileManager?.AddToProfilesToSync(refIDsToAdd, ProfileManager.ProfilePriority.FRIENDS);
    }

    private void RequestServerSync(PSGameManager.IGameDataManager manager
        , bool forceSync=false
        , string actionController = nameof(Constants.ActionController.none))
    {
        // Reacts only to non-forced sync events addressed to this manager; forced requests and
        // events for other managers are ignored here.
        if (manager == this && !forceSync)
        {
            PSGameUtil.RequestedSyncToServer(this, Constants.ActionController.none.ToString());
        }
    }

    public static HashSet<string> GetTopFriends(int friendCount)
    {
        return null;
    }

    public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller, string action)
    {
        PSGameUtil.MapComponentToContent(this, fileNames, type, controller, action);
    }

    public override JSONObject SaveContent(int index)
    {
        // Social friends become a JSON object keyed by syncId, lists and the timestamp map are
        // flattened to strings by PSUtil, and the jewel time is written as a decimal string.
        JSONObject saveData = new JSONObject();

        JSONObject psFriends = new JSONObject();

        for (int i = 0, count = _psFriendsList.Count; i < count; i++)
        {
            Friend friend = _psFriendsList[i];
            psFriends.SetField(friend.syncId, friend.SaveContent());  // previoulsy psid was used as key, but now since client is using syncID, use that
        }

        saveData.SetField(PS_FRIENDS, psFriends);
        saveData.SetField(LAST_PS_FRIENDS_FETCH, lastPsFriendsFetch);
        saveData.SetField(LAST_RECENTLY_PLAYED_SYNC_IDS, PSUtil.ConvertStringListToString(_lastPlayedSyncIds));

        saveData.SetField(FRIENDS_KEY, PSUtil.ConvertStringListToString(_inGameFriendsList));
        saveData.SetField(FRIENDED_BY_KEY, PSUtil.ConvertStringListToString(_friendedByList));
        saveData.SetField(FRIEND_TO_TIMESTAMP_MAPPING, PSUtil.ConvertAnyDictToString(_inGameFriendToAddedTimeStampMapping));
        saveData.SetField(JEWEL_NOTIF_TIME, _lastJewelNotifShownTime.ToString());

        return saveData;
    }

    /// <summary>
    /// Each field is read only when its key exists, so missing keys leave the current values;
    /// restored social friends are appended to the current list rather than replacing it.
    /// </summary>
    public override void RestoreContent(JSONObject jObj, int index)
    {
        if (jObj.HasField(PS_FRIENDS))
        {
            JSONObject psFriends = jObj.GetField(PS_FRIENDS);
            Dictionary<string, JSONObject> psFriendsDictionary = psFriends.ToDictionaryJson();

            foreach (KeyValuePair<string, JSONObject> KeyVal in psFriendsDictionary)
            {
                Friend restoredFriend = new Friend();
                restoredFriend.RestoreContent(KeyVal.Value);
                _psFriendsList.Add(restoredFriend);
            }
        }

        if (jObj.HasField(LAST_PS_FRIENDS_FETCH))
        {
            // The fetch time is read back as the field's integer value.
            lastPsFriendsFetch = jObj.GetField(LAST_PS_FRIENDS_FETCH).i;
        }

        if (jObj.HasField(LAST_RECENTLY_PLAYED_SYNC_IDS))
        {
            // The saved string is turned back into a list by the PSUtil counterpart of the
            // converter used in SaveContent.
            _lastPlayedSyncIds = PSUtil.ConvertStringToStringList(jObj.GetField(LAST_RECENTLY_PLAYED_SYNC_IDS).str);
        }

        if (jObj.HasField(FRIENDS_KEY))
        {
            // The friended-by list is read whenever the friends key is present, since SaveContent
            // writes both together.
            _inGameFriendsList = PSUtil.ConvertStringToStringList(jObj.GetField(FRIENDS_KEY).str);
            _friendedByList = PSUtil.ConvertStringToStringList(jObj.GetField(FRIENDED_BY_KEY).str);
        }

        if (jObj.HasField(FRIEND_TO_TIMESTAMP_MAPPING))
        {
            _inGameFriendToAddedTimeStampMapping = PSUtil.ConvertStringToLongValDictionary(jObj.GetField(FRIEND_TO_TIMESTAMP_MAPPING).str);
        }

        if (jObj.HasField(JEWEL_NOTIF_TIME))
        {
            // If parsing fails, TryParse writes 0 into the field, so a corrupt value behaves like
            // "never shown".
            long.TryParse(jObj.GetField(JEWEL_NOTIF_TIME).str, out _lastJewelNotifShownTime);
        }
    }

    public override JSONObject ResetContent()
    {
        // Lists become new instances, so references obtained earlier through the properties keep
        // the old data, while the timestamp map is cleared in place; the recent-opponent list is
        // left as it is.
        JSONObject returnValue = new JSONObject();
        _psFriendsList     = new List<Friend>();
        _inGameFriendsList = new List<string>();
        _friendedByList    = new List<string>();
        _inGameFriendToAddedTimeStampMapping.Clear();

        lastPsFriendsFetch = 0;
        _lastJewelNotifShownTime = 0;

        return returnValue;
    }

    public void PostLoad()
    {
    }

    public void PreSave()
    {
    }

    public override void SyncToServer(string actionController, bool forceSync = false)
    {
        // Only fetchInGameFriends bypasses the timestamp; any other name, including "none", goes
        // through the 24-hour check before a social fetch.
        Constants.ActionController.TryParse(actionController, out Constants.ActionController action);
        switch (action)
        {
            case Constants.ActionController.fetchInGameFriends:
                // We need not check for time stamp
                this.FetchInGameFriends();
                break;
            default:
                if (PSUtil.PassesBasicSyncChecks(lastPsFriendsFetch, Constants.twentyFourHoursInSeconds))
                    this.GetPsFriends(forceSync);

                break;
        }
    }
    
    public override void HandleServerResponse(string data)
    {
        JSONObject json = new JSONObject(data);
        // Responses carry "s" as a success flag, "a" as the action name and "d" as the payload; a
        // failed status is dropped without logging.
        bool status = json.GetField("s").b;
        if (!status) return;

        string action  = json.GetField("a").str;
        JSONObject jsonObject = json.GetField("d");

        Constants.ActionController.TryParse(action, out Constants.ActionController response);
        switch (response)
        {
            case Constants.ActionController.fetchInGameFriends:
                this.HandleFetchInGameFriends(jsonObject);
                break;

            default:
                // Every action other than fetchInGameFriends is logged as an error.
                PSGameUtil.LoggerError(nameof(DbhDataManager), nameof(HandleServerResponse), "action not found. Please check the request..");
                break;
        }
    }

    private void HandleFetchInGameFriends(JSONObject serverData)
    {
        // The payload's "data" field holds JSON encoded as a string, so it is destringified before
        // being parsed.
        string data = serverData.GetField("data").str;

        data = PSUtil.DestringifyInnerJsonString(data);

        JSONObject serverJson = new JSONObject(data);

        // Each list is replaced only when its key is present in the reply; an existing list is
        // cleared and refilled in place, so references taken through the properties see the new
        // contents.
        if (serverJson.HasField(FRIENDED_BY_KEY))
        {
            JSONObject friendedByListJson = serverJson.GetField(FRIENDED_BY_KEY);
            if (_friendedByList == null)
            {
                _friendedByList = new List<string>();
            }
            _friendedByList.Clear();

            for (int i = 0; i < friendedByListJson.Count; i++)
            {
                string friendedBy = friendedByListJson[i].str;
                _friendedByList.Add(friendedBy);
            }
        }


        if (serverJson.HasField(FRIENDS_KEY))
        {
            if (_inGameFriendsList == null)
            {
                _inGameFriendsList = new List<string>();
            }
            _inGameFriendsList.Clear();

            JSONObject  friendsListJson = serverJson.GetField(FRIENDS_KEY);

            for (int i = 0; i < friendsListJson.Count; i++)
            {
                string friend = friendsListJson[i].str;
                _inGameFriendsList.Add(friend);
            }
        }

        // Saves once, after both lists have been applied.
        PSGameUtil.RequestSaveContent(this, true);
    }

    private void FetchInGameFriends()
    {
        JSONObject jsonForRequest = new JSONObject();
        // Only the player's own sync id is sent; the reply arrives through HandleServerResponse as
        // fetchInGameFriends.
        jsonForRequest.AddField(PLAYER_SYNC_ID, UserWrapper.Instance.SyncId);

        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER
                                           , Constants.ActionController.fetchInGameFriends.ToString()
                                           , Constants.NetworkController.friends.ToString()
                                           , jsonForRequest);
    }

    /// <summary>
    /// Null or empty ids are ignored; a new id is put at the front, so locally added friends run
    /// newest-first. The steps run in order: record, save, notify the server, raise OnFriendAdded,
    /// then the jewel timer. A duplicate is only logged and never sent.
    /// </summary>
    public void AddFriend(string oppSyncId, AddedFriendSource addedFriendSource = AddedFriendSource.None)
    {
        if (string.IsNullOrEmpty(oppSyncId)) return;

        if (_inGameFriendsList == null)
        {
            _inGameFriendsList = new List<string>();
        }
        if(!_inGameFriendsList.Contains(oppSyncId))
        {
            _inGameFriendsList.Insert(0, oppSyncId);
            _inGameFriendToAddedTimeStampMapping[oppSyncId] = PSUtil.GetCurrentTimestamp();
            PSGameUtil.RequestSaveContent(this, true);
            ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER
                                           , Constants.ActionController.addFriend.ToString()
                                           , Constants.NetworkController.friends.ToString()
                                           , GetJsonForRequest(oppSyncId));

            RaiseOnFriendAdded(addedFriendSource);
            CheckAndSetJewelNotifTimer(addedFriendSource);
        }
        else
        {
            PSGameUtil.LoggerError("FriendsDataManager", "AddFriend", "Trying to add already added friend");
        }
    }
    
    public bool CheckIfPlayerIsFriend(string syncId)
    {
        // In-game friends are checked first, then social friends by syncId.
        if (_inGameFriendsList != null && _inGameFriendsList.Contains(syncId)) return true;

        if (_psFriendsList != null && _psFriendsList.Count > 0)
        {
            foreach (Friend friend in _psFriendsList)
            {
                if (friend.syncId == syncId) return true;
            }
        }

        return false;
    }

    public List<string> GetPsFriendsRefIdList()
    {
        // Returns an empty list rather than null when there are no social friends.
        List<string> refIDList = new();
        if (this._psFriendsList == null)
            return refIDList;

        foreach (Friend friend in this._psFriendsList)
        {
            refIDList.Add(friend.syncId);
        }

        return refIDList;
    }

    public int GetTotalFriendsCount()
    {
        // Adds the two list sizes, so an id present in both lists is counted twice.
        int friendCount = 0;
        if (_psFriendsList != null)
        {
            friendCount += _psFriendsList.Count;
        }
        if (_inGameFriendsList != null)
        {
            friendCount += _inGameFriendsList.Count;
        }

        return friendCount;
    }

    /// <summary>
    /// Counts the social friends list only.
    /// </summary>
    public int GetFacebookFriendsCount()
    {
        int friendCount = 0;
        if (_psFriendsList != null)
        {
            friendCount += _psFriendsList.Count;
        }
        return friendCount;
    }

    public int GetIngameFriendsCount()
    {
        int friendCount = 0;
        if (_inGameFriendsList != null)
        {
            friendCount += _inGameFriendsList.Count;
        }
        return friendCount;
    }

    private JSONObject GetJsonForRequest(string oppSyncId)
    {
        JSONObject jsonForRequest = new JSONObject();
        jsonForRequest.AddField(PLAYER_SYNC_ID, UserWrapper.Instance.SyncId);
        jsonForRequest.AddField(OPPONENT_SYNC_ID, oppSyncId);
        return jsonForRequest;
    }

    /// <summary>
    /// Counts social friends with a non-empty syncId whose profile ProfileManager already holds;
    /// friends without a loaded profile are not counted.
    /// </summary>
    public int FriendsCountToShow()
    {
        int count = 0;

        foreach (Friend friend in _psFriendsList)
        {
            ProfileData profileData = ProfileManager.profileManager.GetProfile(friend.syncId);

            bool psIdValid = !string.IsNullOrEmpty(friend.syncId);
            bool profileAvailable = profileData != null;

            if (psIdValid && profileAvailable) // since opponent profile is required to show in list
                count++;
        }

        return count;
    }

    public string TypeOfFriend(string refid)
    {
        string type = string.Empty;

        // Checks run in order and the first match wins: "%SOLOBOT%" gives "solo", "%BOT%" gives
        // "multi_bot", a syncId in the social list gives "fb_friend", anything else "random".
        if (refid.Contains("%SOLOBOT%")) //solo
        {
            type = "solo";
        }
        else if (refid.Contains("%BOT%")) // multiplayer duel
        {
            type = "multi_bot";
        }
        else if (IsRefidInPsFriendsList(refid))//fb friend
        {
            type = "fb_friend";
        }
        else // random guy
        {
             type = "random";
        }

        return type;

    }

    public bool IsRefidInPsFriendsList(string refIdToMatch)
    {
        bool result = false;
        // Null or empty ids return false without scanning; otherwise the scan stops at the first
        // friend whose syncId matches.
        if (string.IsNullOrEmpty(refIdToMatch)) 
            return result;

        int length = _psFriendsList.Count;
        for (int i = 0; i < length; i++)
        {
            if (refIdToMatch.Equals(_psFriendsList[i].syncId))
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public bool CheckIfFriendBot(string refid)
    {
        string type = TypeOfFriend(refid);

        // True when TypeOfFriend reports a solo or multiplayer bot.
        return type.Equals("solo")
               || type.Equals("multi_bot")
               || type.Equals("broadcast_bot");
    }

    public void GetPsFriends(bool force = false)
    {
        // After Initialize, the first call while logged in refreshes the token and re-initialises
        // the user config without requesting friends; later calls, and every call while not logged
        // in, send the bridge request.
        if(!isTokenRefreshed && Util.IsFbLoggedIn() )
        {
            // this is in-case of rejoining session while the app wasn't open
            isTokenRefreshed = true;
            FacebookWrappper.Wrappper.RefreshAccessToken();
            UserWrapper.Instance.InitUserConfigForFlutterEngine(); // this to sync the regonised syncId of the post fcm token refresh
        }
        else
        {
            JSONObject data = new JSONObject();
            // this will signal flutter-end to GetFB friends and send byco msg of the list
            data.AddField("route", Constants.FLUTTER_ROUTE_TYPE.contacts.ToString());
            data.AddField("controller", Constants.FLUTTER_CONTROLLER_TYPE.contacts.ToString());
            // The message carries a route, a controller and the action "s" for the Flutter side to
            // dispatch on.
            data.AddField("action", "s");
            NativeCallbackHandler.FireBridgeCall("in.obsario.common.flutter.FlutterBridge"
                , "sendDataToFlutterModule", true, data.Print(), false, true);
            // make an infra track
            SendFbFriendsInfraTracking("request");
        }
    }

    public void MakeFriendsList(string data)
    {
        // Users are read from field "2"; each user gives "2" as psId, "4" as name, "6" as network
        // and "3" as syncId.
        JSONObject json = new JSONObject(data);
        List<JSONObject> users = json.GetField("2").list;
        int usercount = users.Count;
        
        List<Friend> updatedFriendsList = new List<Friend>();
        HashSet<string> psIDTracker = new HashSet<string>();
        
        for (var i=0; i < usercount; i++)
        {
            JSONObject user = users[i];
            Friend psFriend = new global::Friend();
            if (user.HasField("3") == false)
            {
                continue;
            }
            psFriend.psId = user.GetField("2").str;
            psFriend.name = user.GetField("4").str;
            psFriend.network = (int)user.GetField("6").i;
            psFriend.syncId = user.GetField("3").str;

            // Because of short-circuiting, the psId is added to the tracker before the syncId is
            // checked, so a user with an empty syncId still claims its psId and a later entry with
            // the same psId is skipped too.
            bool isDirtyUser = !psIDTracker.Add(psFriend.psId) || string.IsNullOrEmpty(psFriend.syncId);
            if (isDirtyUser)
            {
                continue;
            }
            
            updatedFriendsList.Add(psFriend);
        }
        // The new list replaces the old one, so friends missing from the payload are dropped; the
        // fetch time is then stamped, which restarts the 24-hour window.
        _psFriendsList = updatedFriendsList;
        this.lastPsFriendsFetch = PSUtil.GetCurrentTimestamp();

        // make tracks for our infra
        SendFbFriendsInfraTracking("success", updatedFriendsList.Count.ToString());
        PSGameUtil.RequestSaveContent(FriendsDataManagerInstance, true);
        // Raises a forced sync for ProfileManager so the new friends' profiles can be fetched.
        PSEngineEvents.RaiseSyncToServer(ProfileManager.profileManager, true, Constants.ActionController.none.ToString());
        
        RaiseOnFacebookFriendsFetched();
    }

    /// <summary>
    /// Takes params to match the login-flow event; it fetches only when logged in and the player
    /// has a sync id.
    /// </summary>
    private void ForceSyncPsFriends(params object[] args)
    {
        if (Util.IsFbLoggedIn() && !string.IsNullOrEmpty(UserWrapper.Instance.SyncId))
            GetPsFriends(true);
    }


    /*
     *
     * Some extra utility functions for manipulating friends list
     *
     */

    private void SendFbFriendsInfraTracking(string track_c = "", string track_o = "")
    {
        // Tracking is sent only while the runtime flag allows it.
        if (RuntimeWrapper.FriendsTracking.sendTracking)
        {
            Track.TrackCounter("fb_friends", "", track_c, track_o);
        }
    }

    public List<string> GetFacebookFriendsList()
    {
        // Returns distinct syncIds in first-seen order; the linear Contains check makes this
        // quadratic in the list size.
        List<string> result = new List<string>();

        foreach (var friend in this.PSFriendsList)
        {
            if (result.Contains(friend.syncId) == false)
            {
                result.Add(friend.syncId);
            }
        }

        return result;
    }

    public override void FetchProgress()
    {
        // Calls the base response handler with an empty string, then raises a forced sync naming
        // fetchInGameFriends, the branch of SyncToServer that skips the timestamp check.
        base.HandleServerResponse("");
        PSEngineEvents.RaiseSyncToServer(FriendsDataManagerInstance, true,
                Constants.ActionController.fetchInGameFriends.ToString());
    }

    /// <summary>
    /// Skips null games, bot and solo-bot games, and games whose last move was the opponent's.
    /// </summary>
    public void AddSyncIdInLastRecentlyPlayedList(MultiPlayerGame mpGame)
    {
        //check if we need to save sync id or return
        if (mpGame == null 
            || mpGame.Bot 
            || mpGame.LastPlayedBy.Equals(mpGame.GetOpponentRefId())
            || mpGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT
            ) return;

        string oppSyncId = mpGame.GetOpponentRefId();
        if (this._lastPlayedSyncIds == null)
        {
            this._lastPlayedSyncIds = new List<string>();
        }

        //order new entry in list
        if (!this._lastPlayedSyncIds.Contains(oppSyncId))
        {
            // An id already in the list keeps its position and is not moved to the front; for
            // example ["a","b","c"] plus "d" becomes ["d","a","b","c"], then is trimmed to
            // ["d","a","b"], while playing "b" leaves it unchanged.
            this._lastPlayedSyncIds.Insert(0, oppSyncId);
        }
        //cap list to 3
        if (this._lastPlayedSyncIds.Count > FriendsDataManager.MAX_SYNC_IDS_TO_SAVE)
        {
            this._lastPlayedSyncIds = this._lastPlayedSyncIds.GetRange(0, FriendsDataManager.MAX_SYNC_IDS_TO_SAVE);
        }

        // The versus stat is stamped only when it exists, and the possibly null result is still
        // passed to CheckAndAddEntryInVersusStatsMap.
        VersusStats versusStats = VersusStatsDataManager.instance.GetVersusStatForOpponentRefId(oppSyncId);
        if(versusStats != null) versusStats.UpdateLastPlayedWithTimeStamp();
        VersusStatsDataManager.instance.CheckAndAddEntryInVersusStatsMap(oppSyncId, versusStats);

        //save everything to server
        PSGameUtil.RequestSaveContent(FriendsDataManagerInstance, true);
    }

    /// <summary>
    /// Only friends added from the game-over screen stamp the jewel time; other sources leave it
    /// unchanged.
    /// </summary>
    private void CheckAndSetJewelNotifTimer(AddedFriendSource addedFriendSource)
    {
        if(addedFriendSource == AddedFriendSource.GameOverScreen)
        {
            _lastJewelNotifShownTime = PSUtil.GetCurrentTimestamp();
            PSGameUtil.RequestSaveContent(FriendsDataManagerInstance, false);
        }
    }
    
    /// <summary>
    /// Clears the stamp back to zero and saves, passing false as AddFriend's timer save does.
    /// </summary>
    public void ResetJewelNotifTime()
    {
        _lastJewelNotifShownTime = 0;
        PSGameUtil.RequestSaveContent(FriendsDataManagerInstance, false);
    }
}
