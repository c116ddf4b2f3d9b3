#region Libraries
using common_infra.util.enums;
using PolyAndBlade;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Library;
using Facebook.Unity;
using System.Linq;
using com.adjust.sdk;
using Firebase.Analytics;
using Purchasing;
using Newtonsoft.Json;
#endregion

/*
 * This class handles a particular UserConfig for a user and persistence and transfer over network of this UserConfig.
 * It contains set of fields representing this user config. After receiving the data from server, the save function is called, and it
 * will save in the preferences, the same for load. (key is "UserData").
 * For profile viewing purpose, the load and save function should be written again for fetching the user data.
 */

public class UserWrapper : BaseGameDataManager
{
    #region Events & Queues

    private const string FLUTTER_USER_INFO = "userInfo";
    private const string KEY_TRACKING_ID = "tracking_id_new";

    private UserAction PreSync;
    private UserAction PostSync;
    private UserAction PostLoad;

    #endregion Events & Queues
     
    #region Constants

    public const char USER_SEPARATOR = '^';


    private delegate void UserAction(params object[] args);

    #endregion Constants

    #region Custom Variables

    public static bool loginDone = false;
    public static bool oldUser = false;

    public static string oldRefId = "";
    public static string oldSyncId = "";

    static UserWrapper _instance;

    public enum LoginTypeEnum
    {
        LOGIN_TYPE_GUEST,
        LOGIN_TYPE_FB,
        LOGIN_TYPE_FB_INSTANT,
        LOGIN_TYPE_APPLE,
        LOGIN_TYPE_GOOGLE,
        LOGIN_TYPE_PS_LOGIN
    };

    #endregion Custom Variables

    #region Local data constant strings

    public const string USER_ID = "uid";
    public const string GAME_ID = "gid";
    public const string REF_ID = "refId";
    public const string NAME = "name";
    public const string EMAIL = "email";
    public const string GENDER = "gender";
    public const string FACEBOOK_ID = "fbId";
    public const string DEVICE_ID = "deviceId";
    public const string INFO_HASH = "infoHash";
    public const string GAME_USER_INFOHASH = "gi";
    public const string XPROMO_HASH = "xh";
    public const string CREATED = "created";
    public const string CREATED_AT = "createdAt";
    public const string LAST_UPDATE = "lastUpdate";
    public const string DEVICE_HASH = "deviceHash";
    public const string ADVERTISER_ID = "advertiserId";
    public const string ADJUST_DEVICE_ID = "adjustDeviceId";
    public const string FBACCESS_TOKEN = "fbAccessToken";
    public const string CHOSEN_COUNTRY = "chosenCountry";
    public const string CHOSEN_MIN_AGE = "chosenMinAge";
    public const string CHOSEN_MAX_AGE = "chosenMaxAge";
    public const string XPROMO_ID = "xpromoId";
    public const string SYNC_ID = "syncId";
    public const string TRACKING_ID = "trackingRefId";
    public const string GPS_ID = "gpsid";
    public const string FACEBOOK_BID = "fbbid";
    public const string APPLE_ID = "appleid";
    public const string GOOGLE_ID = "googleid";
    public const string LOGIN_TYPE = "lt";
    public const string CLIENT_ID = "cli";
    public const string RESTORE_OLD_PROGRESS = "rop";
    public const string FIREBASE_APP_INS_ID = "firebaseAppInstanceId";

    public const string USER_DATA_PLAYER_PREF_KEY = "UserData";

    #endregion Local data constant strings

    #region Protected variables

    string refId = "";
    string name = "";
    string email = "";
    string gender = "";
    string fbId = "";
    string deviceId = "";
    string infoHash = "";
    string gameUserInfoHash = "";
    string xpromoHash = "";
    string created = "";
    string lastUpdate = "";
    string deviceHash = "";
    string advertiserId = "";
    string adjustDeviceId = "";
    string fbAccessToken = "";
    string oldFbId = "";
    string chosenCountry = "";
    string chosenMinAge = "";
    string chosenMaxAge = "";
    string xpromoId = "";
    string syncId = "";
    string trackingId = "";
    string gpsid = "";
    string fbbid = "";
    string appleid = ""; //For apple login id
    string googleid = ""; //For google login id
    string lt = ""; //Login type , default set to 0 for guest login
    string firebaseAppInstanceId="";
    string fbPermissions;
    #endregion Protected variables

    #region Private variables

    private long _reqId = 0;
    public bool loginInitiated = false;
    public bool LoginInProgress = false;

    #endregion Private variables

    #region Functions

    public UserWrapper(long syncDuration = 0) : base(syncDuration) { }

    public override string GetManagerName() { return "User"; }

    ~UserWrapper()
    {
        PSEngineEvents.OnSyncToServer -= RequestServerSync;
        PSEngineEvents.onAllEntititesRead -= InitUserConfigForFlutterEngine;
        PSEngineEvents.onLoginFlowComplete -= InitUserConfigForFlutterEngine;
        GameEvents.OnMultipleLoginPopupServerData -= ServerDataCallback;
    }

    public override void Initialize()
    {
        PreSync += OnPreSync;
        PostSync += OnPostSync;
        PostLoad += OnPostLoad;
        PSEngineEvents.OnSyncToServer += RequestServerSync;
        PSEngineEvents.onAllEntititesRead += InitUserConfigForFlutterEngine;
        PSEngineEvents.onLoginFlowComplete += InitUserConfigForFlutterEngine;
        GameEvents.OnMultipleLoginPopupServerData += ServerDataCallback;
        base.Initialize();
    }

    void ServerDataCallback(MultipleLoginPopupServerData data, bool isEmpty)
    {
        if(!isEmpty)
        {
            var popup = PSScreenManager.ShowPopup<MultipleLoginsPopup>(oldSyncId, SyncId);
            popup.cachedServerData = data;
            popup.PopulateServerData(data);
        }
        else
        {
            syncToServerUpdateIds(SyncId, oldSyncId);
            SyncId = oldSyncId;
            OnSuccesFullLoginComplete();
        }
    }

    void RequestServerSync(PSGameManager.IGameDataManager manager, bool forceSave = false, string actionController = "none")
    {
        if (manager == this && !forceSave)
        {
            PSGameUtil.RequestedSyncToServer(this, "none");
        }
    }

    public void OnPreSync(params object[] args)
    {
        PSGameUtil.LoggerUtil(GetManagerName(), "User Login start: " + LoginType);
        oldRefId = PsId;
        oldSyncId = SyncId;
    }

    public void OnSuccesFullLoginComplete(params object[] args)
    {
        bool isServerAllocation = false;

        if(args!= null && args.Length >= 1)
        {
            isServerAllocation = (bool)args[0];
        }

        base.HandleServerResponse(string.Empty);
        PSEngineEvents.RaiseOnLoginFlowComplete(EncodeDataForDeepLink(), true, isServerAllocation);
        PSEngineEvents.onAllEntitiesSynced -= OnSuccesFullLoginComplete;
    }

    public void ResetSyncAndFetchProgress()
    {
        PSEngineEvents.RaiseOnAllEntitiesReset();
        base.HandleServerResponse(string.Empty);
    }

    public void OnPostLoad(params object[] args)
    {

    }

    public void OnPostSync(params object[] args)
    {
        bool hasAllocatedNewIds = (bool)args[0];
        bool isServerAllocation = (bool)args[1];
        LoginTypeEnum loginTypeEnum = (LoginTypeEnum)args[2];

        if (hasAllocatedNewIds || isServerAllocation)
        {
            CheckAndFireDeviceTracking();
        }
        if (string.IsNullOrEmpty(oldRefId) || !PlayerPrefs.HasKey("INITIAL_DATA"))
            Util.FireFirstLaunchTracking("refid_allocation");


        switch (loginTypeEnum)
        {
            case LoginTypeEnum.LOGIN_TYPE_FB:
            case LoginTypeEnum.LOGIN_TYPE_APPLE:
                loginDone = true;
                break;
        }

        if (!String.IsNullOrEmpty(Name))
        {
            Game.GameInstance.Name = Name;
        }
        if (PSJobManager.JobManager != null)
        {
            if (loginDone && loginTypeEnum != LoginTypeEnum.LOGIN_TYPE_GUEST)
            {
                PSEngineEvents.onAllEntitiesSynced += OnSuccesFullLoginComplete;
                if (oldSyncId != SyncId)
                {
                    Game.SearchForLoginData(SyncId);
                }
                else
                {
                    OnSuccesFullLoginComplete();
                }
            }
            else
            {
                base.HandleServerResponse(string.Empty);
            }
        }

        CrashlyticsManager.SetUserId();
        FirebaseAnalyticsManager.SetFirebaseAnalyticsUserId();

        string loginTypeStr = "";
        switch (loginTypeEnum)
        {
            case LoginTypeEnum.LOGIN_TYPE_FB:
                loginTypeStr = "fb_connect";
                break;
            case LoginTypeEnum.LOGIN_TYPE_GUEST:
                loginTypeStr = "guest";
                break;
            case LoginTypeEnum.LOGIN_TYPE_APPLE:
                loginTypeStr = "apple_connect";
                break;
            default:
                PSGameUtil.LoggerError(GetManagerName(), "PostLoginResponse", "Wrong login type passed : " + loginTypeEnum);
                break;
        }
        Track.TrackCounter("user", loginTypeStr, "success");
        AdjustEventManager.FireAdjustEvent("sghrq5","login_successfull");

    }
    void CheckAndFireDeviceTracking()
    {
        string key = "install_" + PsId;
        if (!PlayerPrefs.HasKey(key))
        {
            string country = Game.GameInstance.Country;
            Track.TrackCounter("device", SystemInfo.operatingSystem, Screen.width.ToString(),
                Screen.height.ToString(), country, SystemInfo.deviceName,"","","");
            Track.TrackCounter("device_info", SystemInfo.deviceModel, SystemInfo.systemMemorySize.ToString(),
                SystemInfo.deviceType.ToString(), country);
            AdjustEventManager.FireAdjustEvent("81e1hu", "custom_install");
            PlayerPrefs.SetString(key, "true");
            PlayerPrefs.Save();
        }
    }

    public static string EncodeDataForDeepLink()
    {
        string name = Game.GameInstance.Name;
        if (string.IsNullOrEmpty(name))
            return "";

        StringBuilder myBuilder = new StringBuilder();

        //syncid
        myBuilder.Append(UserWrapper.Instance.SyncId);
        myBuilder.Append(":");
        //fbid
        myBuilder.Append(Instance.FbId);
        myBuilder.Append(":");
        myBuilder.Append(Util.GetFirstName(name));
        myBuilder.Append(":");
        //export type 
        myBuilder.Append(3);

        return myBuilder.ToString();
    }

    /// <summary>
    /// This function will give the instance of userwrapper. This is a singleton class, so no other instance can be created.
    /// </summary>
    public static UserWrapper Instance
    {
        get
        {
            if( _instance == null)
            {
                _instance = new UserWrapper(-1);
            }
            return _instance;
        }
    }

    /// <summary>
    /// reference id of the user.
    /// </summary>
    public string RefId { get => SyncId; set => SyncId = value; }
    public string PsId { get { return refId; } set { refId = value; } }
    public string SyncId { get { return syncId; } set { syncId = value; } }

    /// <summary>
    /// Name of player
    /// </summary>
    public string Name { get => name; set => name = value; }

    /// <summary>
    /// email
    /// </summary>
    public string Email { get => email; set => email = value; }

    /// <summary>
    /// Gender of user. Values can be male or female.
    /// </summary>
    public string Gender { get => gender; set => gender = value; }

    /// <summary>
    /// Facebook identity of this player
    /// </summary>
    public string FbId { get => fbId; set => fbId = value; }
    public string Fbbid { get => fbbid; set => fbbid = value; }

    /// <summary>
    /// device is of the device from which this player is coming
    /// </summary>
    public string DeviceId { get => deviceId; set => deviceId = value; }

    public string InfoHash { get => infoHash; set => infoHash = value; }
    public string GameUserInfoHash { get => gameUserInfoHash; set => gameUserInfoHash = value; }
    public string XpromoHash { get => xpromoHash; set => xpromoHash = value; }
    public string Created { get => created; set => created = value; }
    public string LastUpdate { get => lastUpdate; set => lastUpdate = value; }
    public string DeviceHash { get => deviceHash; set => deviceHash = value; }
    public string AdvertiserId { get => advertiserId; set => advertiserId = value; }
    public string AdjustDeviceId { get => adjustDeviceId; set => adjustDeviceId = value; }

    public string FbAccessToken
    {
        get
        {
            if (AccessToken.CurrentAccessToken != null)
                fbAccessToken = !string.IsNullOrEmpty(AccessToken.CurrentAccessToken.TokenString) ? AccessToken.CurrentAccessToken.TokenString : "";
            return fbAccessToken; }
    }

    public string OldFbId { get => oldFbId; set => oldFbId = value; }
    public string ChosenCountry { get => chosenCountry; set => chosenCountry = value; }
    public string ChosenMinAge { get => chosenMinAge; set => chosenMinAge = value; }
    public string ChosenMaxAge { get => chosenMaxAge; set => chosenMaxAge = value; }

    /// <summary>
    /// Important variable for maintaining progressive load for new users after facebook connect
    /// </summary>
    public string XpromoId { get => xpromoId; set => xpromoId = value; }
    public string TrackingId
    {
        get
        {
            if (string.IsNullOrEmpty(trackingId))
            {
                GenerateTrackingRefId();
            }
            return trackingId;
        }
        set => trackingId = value;
    }
    public string Gpsid { get => gpsid; set => gpsid = value; }
    public string FbbId { get => fbbid; set => fbbid = value; }
    public string Appleid { get => appleid; set => appleid = value; }

    public string Googleid { get => googleid; set => googleid = value; }

    public LoginTypeEnum LoginType { get => (LoginTypeEnum)((string.IsNullOrEmpty(lt) ) ? 0 : int.Parse(lt)); set => lt = ((int)value).ToString() ?? ""; }

    private string uid
    {
        get
        {
            switch (LoginType)
            {
                case LoginTypeEnum.LOGIN_TYPE_APPLE:
                    return appleid;
                case LoginTypeEnum.LOGIN_TYPE_FB:
                    return fbbid;
                case LoginTypeEnum.LOGIN_TYPE_GOOGLE:
                    return googleid;
                default:
                    return "";
            }
        }
    }

    public string UserId { get => uid; }
    public string FirebaseAppInstanceId { 
        get => firebaseAppInstanceId;
        set
        {
            firebaseAppInstanceId = value;
            PSGameUtil.RequestSaveContent(this);
        }
    }
    public string FbPermissions { get => fbPermissions; set => fbPermissions = value; }
    /// <summary>
    /// GetUserObject will give the current user configuration defined in this class. This contains following variables
    /// refId, name, email, gender, fbid, device, infoHash,created, lastUpdate,deviceHash, gameId, advertiser id, 
    /// </summary>
    /// <param name="jObj"></param>
    /// <returns></returns>
    public JSONObject GetUserObject(JSONObject jObj = null, bool localCopy = false)
    {
        if (jObj == null)
        {
            jObj = new JSONObject();
        }
        jObj.AddField(REF_ID, this.refId);
        jObj.AddField(NAME, this.name);
        jObj.AddField(EMAIL, this.email);
        jObj.AddField(GENDER, this.gender);
        jObj.AddField(FACEBOOK_ID, this.fbId);
        jObj.AddField(INFO_HASH, this.infoHash);
        jObj.AddField(GAME_USER_INFOHASH, this.gameUserInfoHash);
        jObj.AddField(CREATED, this.created);
        jObj.AddField(CREATED_AT, this.created);
        jObj.AddField(LAST_UPDATE, this.lastUpdate);
        jObj.AddField(DEVICE_HASH, this.deviceHash);
        if (this.advertiserId == "")
        {
            advertiserId = PSUtil.GetAdvertiserId();
        }
        jObj.AddField(ADVERTISER_ID, advertiserId);
        jObj.AddField(ADJUST_DEVICE_ID, this.adjustDeviceId);
        jObj.AddField(GAME_ID, "20");

        jObj.AddField(FBACCESS_TOKEN, (localCopy) ? "" : this.FbAccessToken);
        jObj.AddField(FACEBOOK_BID, this.fbbid);

        jObj.AddField(APPLE_ID, this.appleid);
        jObj.AddField(GOOGLE_ID, this.googleid);
        jObj.AddField(LOGIN_TYPE, this.lt);
        jObj.AddField(USER_ID, uid);

        if (this.deviceId == "")
        {
            this.deviceId = PSUtil.GetDeviceId();
            if (deviceId == "")
                deviceId = "unityexplorer";
        }
        jObj.AddField(DEVICE_ID, "");
        jObj.AddField(CHOSEN_COUNTRY, this.chosenCountry);
        jObj.AddField(CHOSEN_MIN_AGE, this.chosenMinAge);
        jObj.AddField(CHOSEN_MAX_AGE, this.chosenMaxAge);
        jObj.AddField(RESTORE_OLD_PROGRESS, true.ToString());
        jObj.AddField(XPROMO_ID, this.xpromoId);
        jObj.AddField(SYNC_ID, this.syncId);
        jObj.AddField(TRACKING_ID, this.trackingId);
        jObj.AddField(GPS_ID, this.gpsid);
        jObj.AddField(XPROMO_HASH, xpromoHash);
        jObj.AddField(CLIENT_ID, PSUtil.GetTrackingClient().ToString());
        jObj.AddField(FIREBASE_APP_INS_ID, firebaseAppInstanceId);
        return jObj;
    }

    /// <summary>
    /// This method will call server API to update Sync Ids of User according to Multiple Profile cases to keep the data unique.
    /// </summary>
    /// <param name="oldSyncId"></param>
    /// <param name="newSyncId"></param>
    public void syncToServerUpdateIds(string oldSyncId, string newSyncId)
    {
        var userObj = GetUserObject();
        userObj.AddField("oldSyncId", oldSyncId);
        userObj.AddField("newSyncId", newSyncId);
        ConnectionWrapper conn = ConnectionWrapper.Conn;
        conn.SendRequest(PSConstants.LOGIN_SERVER_LOGIN, "updateSyncId", "user", userObj, true);
    }

    /// <summary>
    /// This will Load the local user data from device
    /// </summary>
    /// <param name="jObj">object of user configuration</param>
    public virtual void LoadLocal(JSONObject jObj)
    {
        PsId = jObj.GetField(REF_ID).str;
        Name = jObj.GetField(NAME).str;
        Email = jObj.GetField(EMAIL).str;
        Gender = jObj.GetField(GENDER).str;
        FbId = jObj.GetField(FACEBOOK_ID).str;
        Created = jObj.GetField(CREATED).str;

        AdvertiserId = jObj.GetField(ADVERTISER_ID).str;
       
        if (AdvertiserId == "")
        {
            AdvertiserId = PSUtil.GetAdvertiserId();
        }
        InfoHash = jObj.GetField(INFO_HASH).str;
        DeviceHash = jObj.GetField(DEVICE_HASH).str;
        
        if (jObj.HasField(GAME_USER_INFOHASH))
            gameUserInfoHash = jObj.GetField(GAME_USER_INFOHASH).str;
        else
            gameUserInfoHash = "";
        if (jObj.HasField(XPROMO_HASH))
            xpromoHash = jObj.GetField(XPROMO_HASH).str;
        if (jObj.HasField(DEVICE_ID))
            deviceId = jObj.GetField(DEVICE_ID).str;
        else
            deviceId = jObj.GetField("curDevice").str;

        AdjustDeviceId = jObj.GetField(ADJUST_DEVICE_ID).str;

        if (string.IsNullOrEmpty(AdjustDeviceId))
        {
            AdjustDeviceId = Adjust.getAdid();
        }

        if (jObj.HasField(CHOSEN_COUNTRY))
            chosenCountry = jObj.GetField(CHOSEN_COUNTRY).str;

        if (jObj.HasField(CHOSEN_MIN_AGE))
            chosenMinAge = jObj.GetField(CHOSEN_MIN_AGE).str;

        if (jObj.HasField(CHOSEN_MAX_AGE))
            chosenMaxAge = jObj.GetField(CHOSEN_MAX_AGE).str;

        if (jObj.HasField(XPROMO_ID))
            xpromoId = jObj.GetField(XPROMO_ID).str;
        else
            xpromoId = refId; //This if is done to handle the case for old users, which have used the game before filters build

        if (jObj.HasField(SYNC_ID))
            syncId = jObj.GetField(SYNC_ID).str;
        else
            syncId = refId; //This if is done to handle the case for old users, which have used the game before filters build

        if (jObj.HasField(LAST_UPDATE))
            lastUpdate = jObj.GetField(LAST_UPDATE).str;

        if (jObj.HasField(TRACKING_ID))
        {
            //Handling case where tracking ID is overwritten
            string serverTrackingId = jObj.GetField(TRACKING_ID).str;
            if (!string.IsNullOrEmpty(trackingId) && !trackingId.Equals(serverTrackingId))
            {
                UnityEngine.PlayerPrefs.SetString(KEY_TRACKING_ID, serverTrackingId);
                UnityEngine.PlayerPrefs.Save();
            }

            trackingId = serverTrackingId;
        }
        else
            trackingId = PsId;   //This if is done to handle the case for old users, which have used the game before filters build
        
        if (jObj.HasField(GPS_ID))
            gpsid = jObj.GetField(GPS_ID).str;
        else
            gpsid = trackingId;   //This if is done to handle the case for old users, which have used the game before filters build

        if (jObj.HasField(FACEBOOK_BID))
            fbbid = jObj.GetField(FACEBOOK_BID).str;

        if (jObj.HasField(APPLE_ID))
            appleid = jObj.GetField(APPLE_ID).str;

        if (jObj.HasField(GOOGLE_ID))
            googleid = jObj.GetField(GOOGLE_ID).str;

        if (jObj.HasField(FIREBASE_APP_INS_ID))
            firebaseAppInstanceId = jObj.GetField(FIREBASE_APP_INS_ID).str;

        if (jObj.HasField(LOGIN_TYPE))
            lt = jObj.GetField(LOGIN_TYPE).str;

        common_infra.Unity.PSPrivacyHelper.Instance.SetOldPrivacyPolicyState(jObj);

        UnityEngine.Debug.Log("<color=red>IDRevamp - IDs loaded - PSID: " + refId + " SyncID: " + syncId + " XpromoID: " + xpromoId+ " TrackingRefId: " + trackingId + " GPSID: "+gpsid+"</color>");

        if (!PlayerPrefs.HasKey(USER_DATA_PLAYER_PREF_KEY))
        {
            SaveUserDataInPlayerPrefs();
        }
    }


    /// <summary>
    /// This is case of a new user, who has done the game before the xpromo release, so it will save the user object in preferences for the first time.
    /// 
    /// Note : The user data is a string in pref. PSID^CREATED^LAST_UPDATED^SYNC_ID^SYNC_ID(XPROMO ID)^FIREBASE_ID^LOGIN_TYPE^EMAIL^GUEST_FLAG^NAME^EMPTY^GENDER. 
    /// 
    /// </summary>
    /// <param name="data">User Config data from server</param>
    /// 
    private void LoadServerObj(string data)
    {
        string[] splitData = data.Split(USER_SEPARATOR);
        if (splitData.Length >= 12)
        {
            if (string.IsNullOrEmpty(splitData[0]) || string.IsNullOrEmpty(splitData[4]))
                return;
            //From login_server
            refId = splitData[0];
            created = splitData[1];
            lastUpdate = splitData[2];
            //Xpromo Id
            syncId = splitData[4];
            lt = splitData[6];
            if (!string.IsNullOrEmpty(splitData[5]))
            {
                if(LoginType == LoginTypeEnum.LOGIN_TYPE_FB)
                {
                    fbbid = splitData[5];
                }
                else if(LoginType == LoginTypeEnum.LOGIN_TYPE_APPLE)
                {
                    appleid = splitData[5];
                }
                else if (LoginType == LoginTypeEnum.LOGIN_TYPE_GOOGLE)
                {
                    googleid = splitData[5];
                }
            }
            email = splitData[7];
            name = splitData[9];
            gender = splitData[11];
           
            SaveUserDataInPlayerPrefs();
        }
    }

    /// <summary>
    /// This will give the essential configuration of user contractor data that is required to prepare event server from the input parameter jObj
    /// 
    /// Note: refID, GameID, name, createdAt, trackingRefId, infohash, additional agi, fbAcessID, dev, lastlaunch, email, uid
    /// </summary>
    /// <param name="jObj">Json object containing the request contractor</param>
    /// <returns>event server to be request to server</returns>
    public JSONObject GetUserInfo(JSONObject jObj)
    {
        if (jObj.HasField(REF_ID))
        {
            jObj.SetField(REF_ID, refId);
        }
        else
        {
            jObj.AddField(REF_ID, refId);
        }
        if (jObj.HasField(NAME))
        {
            jObj.SetField(NAME, name);
        }
        else
        {
            jObj.AddField(NAME, name);
        }
        if (jObj.HasField(EMAIL))
        {
            jObj.SetField(EMAIL, email);
        }
        else
        {
            jObj.AddField(EMAIL, email);
        }
        if (jObj.HasField(CREATED_AT))
        {
            jObj.SetField(CREATED_AT, created);
        }
        else
        {
            jObj.AddField(CREATED_AT, created);
        }
        if (jObj.HasField(GENDER))
        {
            jObj.SetField(GENDER, gender);
        }
        else
        {
            jObj.AddField(GENDER, gender);
        }
        if (jObj.HasField(INFO_HASH))
        {
            jObj.SetField(INFO_HASH, infoHash);
        }
        else
        {
            jObj.AddField(INFO_HASH, infoHash);
        }
        if (jObj.HasField(GAME_ID))
        {
            jObj.SetField(GAME_ID, "20");
        }
        else
        {
            jObj.AddField(GAME_ID, "20");
        }
        if (jObj.HasField(TRACKING_ID))
        {
            jObj.SetField(TRACKING_ID, trackingId);
        }
        else
        {
            jObj.AddField(TRACKING_ID, trackingId);
        }
        if (jObj.HasField(GAME_USER_INFOHASH))
        {
            jObj.SetField(GAME_USER_INFOHASH, gameUserInfoHash);
        }
        else
        {
            jObj.AddField(GAME_USER_INFOHASH, gameUserInfoHash);
        }
        if (jObj.HasField(CLIENT_ID))
        {
            jObj.SetField(CLIENT_ID, PSUtil.GetTrackingClient().ToString());
        }
        else
        {
            jObj.AddField(CLIENT_ID, PSUtil.GetTrackingClient().ToString());
        }
        if (jObj.HasField(SYNC_ID))
        {
            jObj.SetField(SYNC_ID, syncId);
        }
        else
        {
            jObj.AddField(SYNC_ID, syncId);
        }
        if (jObj.HasField(DEVICE_ID))
        {
            jObj.SetField(DEVICE_ID, deviceId);
        }
        else
        {
            jObj.AddField(DEVICE_ID, deviceId);
        }
        return jObj;
    }

    /// <summary>
    /// This will get the locally stored object from "USER_DATA" from Preferences and load it to instance varibales of this class. 
    /// </summary>
    /// <param name="jobj">jobject that was stored locally on device</param>
    /// <param name="index">Index can be ignored - used by base class to fetch the entity</param>
    public override void RestoreContent(JSONObject jobj, int index)
    {
        base.RestoreContent(jobj, index);

        if (PSUtil.IsJsonObjectNull(jobj))
        {
            GenerateTrackingRefId();
        }
        else
        {
            LoadLocal(jobj);
        }
        RegisterForDayChange();
        PostLoad?.Invoke();
    }

    public override JSONObject ResetContent()
    {
        if (GetIsSyncComplete())
        {
            JSONObject ret = new JSONObject();
            ResetUser();
            base.ResetContent();
            return ret;
        }
        return SaveContent(0);
    }

    /// <summary>
    /// This will prepare the event contractor data and returns that json object. Input param index is ignored. It prepares data from the class user config instance variables.
    /// </summary>
    /// <param name="index">Parameter can be ignored, used by base class to save specific object</param>
    /// <returns></returns>
    public override JSONObject SaveContent(int index)
    {
        UnityEngine.Debug.Log("<color=red>IDRevamp - IDs loaded - PSID: " + refId + " SyncID: " + syncId + " XpromoID: " + xpromoId + " TrackingRefId: " + trackingId + " GPSID: " + gpsid + "</color>");
        JSONObject jObj = base.SaveContent(index);
        jObj = GetUserObject(jObj, true);
        return jObj;
    }

    /// <summary>
    /// It will create the request contractor as per API structure requirement and call server with that.  Response for this particular request will be HandleServerResponse
    /// </summary>
    /// <param name="actionController">Parameter not in use</param>
    /// <param name="forceSync">Parameter not in use</param>
    public override void SyncToServer(string actionController, bool forceSync = false)
    {
        if(!loginInitiated)
        {
            base.HandleServerResponse("");
            return;
        }

        PreSync?.Invoke();
        if (string.IsNullOrEmpty(trackingId))
        {
            GenerateTrackingRefId();
        }
        FireLaunchInstallTracking();
        base.SyncToServer("none", false);
        JSONObject userObj = GetUserObject(new JSONObject(), false);
        userObj.AddField(RESTORE_OLD_PROGRESS, true.ToString());
        JSONObject jObj = new JSONObject();
        jObj.AddField("d", userObj);
        jObj.AddField("c", "user");
        jObj.AddField("a", "login2");

        _reqId = PSUtil.GetCurrentLocalTimestampInMs();
        userObj.AddField("reqId", _reqId.ToString() ?? "");
        
        LoginInProgress = true;
        ConnectionWrapper conn = ConnectionWrapper.Conn;

        conn.SendRequest(PSConstants.LOGIN_SERVER_LOGIN, jObj, true);
        Debug.Log("IDRevamp - synctoserver: " + jObj.Print());
    }

    /// <summary>
    /// Response handler for the specific event request sent.
    /// </summary>
    /// <param name="data">Response from Server. Contains two types json format or data in key values pairs.</param>
    public override void HandleServerResponse(string data)
    {
        JSONObject jObj = new JSONObject(data,-2,false,false);
        string action = jObj.GetField("a").str;
        bool hasAllocatedNewIds = false;
        bool isServerAllocation = false;
        JSONObject d = jObj.GetField("d");

        switch (action)
        {
            case "save":
                loginInitiated = false;
                if(d.HasField("reqId")){
                    long respReqId = 0;
                    Int64.TryParse(d.GetField("reqId").str, out respReqId);
                    if (respReqId != _reqId) return;
                }
                Debug.Log("<color=red>IDRevamp - respHandler: " + data + "</color>");
                if (!PlayerPrefs.HasKey("INITIAL_DATA"))
                {
                    PlayerPrefs.SetInt("INITIAL_DATA", 1);
                }
                xpromoId = d.GetField("xid").str;
                gpsid = d.GetField(GPS_ID).str;

                string user = d.GetField("user").str;
                LoadServerObj(user);
                if (d.GetField("additionalInfoHash").str != "")
                {
                    string additionalUser = d.GetField("additionalUser").str;
                    LoadServerObj(additionalUser);
                    isServerAllocation = true;
                }
                if (isServerAllocation)
                {
                    gameUserInfoHash = d.GetField("agi").str;
                    infoHash = d.GetField("additionalInfoHash").str;
                }
                else
                {
                    gameUserInfoHash = d.GetField(GAME_USER_INFOHASH).str;
                    infoHash = d.GetField(INFO_HASH).str;
                }
                xpromoHash = d.GetField(XPROMO_HASH).str;

                if (created == lastUpdate)
                {
                    hasAllocatedNewIds = true;
                }
                LoginInProgress = false;
                PostSync?.Invoke(hasAllocatedNewIds, isServerAllocation, LoginType);
                break;
            case "dailyPing2":
                if (d.HasField("user"))
                {
                    LoadServerObj(d.GetField("user").str);
                }
                if (d.HasField("adjId"))
                {
                    adjustDeviceId = d.GetField("adjId").str;
                }
                if (d.HasField(GAME_USER_INFOHASH))
                    gameUserInfoHash = d.GetField(GAME_USER_INFOHASH).str;
                if (d.HasField(XPROMO_HASH))
                    xpromoHash = d.GetField(XPROMO_HASH).str;
                break;
            case "privacy":
                common_infra.Unity.PSPrivacyHelper.Instance.HandleResponse(d);
                break;
        }
        PSGameUtil.RequestSaveContent(this, true);
    }

    /// <summary>
    /// This method will basically store the user config object in preferences for retrieval in next run of game.
    /// </summary>
    private void SaveUserDataInPlayerPrefs()
    {
        JSONObject jObj = SaveContent(0);

        if (!PSUtil.IsJsonObjectNull(jObj))
        {
            PlayerPrefs.SetString(USER_DATA_PLAYER_PREF_KEY, jObj.Print());
            PlayerPrefs.Save();
        }
        else
        {
            PSGameUtil.LogException(GetManagerName(), "SaveUserDataInPlayerPrefs", "Json Object was null while saving user object to player prefs",
                new NullReferenceException("JSON Object was null while saving User Object to Player prefs."));
        }
    }

    private void RegisterForDayChange()
    {
        PSEngineEvents.RegisterForDayChange(SendDailyActivityEvent);
    }

    /// <summary>
    /// This will send the daily user activity event to server that will be used by server to update valid account retention status.
    /// A new request contractor is created and sent in below subroutine
    /// </summary>
    /// <param name="daysLapsed">Total days lapsed can be ignored as of now</param>
    protected void SendDailyActivityEvent(int daysLapsed = 0)
    {
        JSONObject jObj = GetUserObject();
        jObj.AddField("v", "2");
        ConnectionWrapper con = ConnectionWrapper.Conn;
        con.SendRequest(PSConstants.LOGIN_SERVER_LOGIN, "dailyPing2", "user", jObj, true);
    }

    public void ResetUser()
    {
        refId = "";
        name = "";
        email = "";
        gender = "";
        fbId = "";
        created = "";
        deviceHash = "";
        appleid = "";
        googleid = "";
    }

    public void UpdateCountry(string country)
    {
        chosenCountry = country;

    }
    public void UpdateAgeRange(string minAge, string maxAge)
    {
        chosenMinAge = minAge;
        chosenMaxAge = maxAge;
    }

    public void RegisterFirstLaunchKey()
    {
        PlayerPrefs.SetInt("FIRST_LAUNCH", 1);
        PlayerPrefs.Save();
    }

    public bool IsExistingUser()
    {
        return PlayerPrefs.HasKey("FIRST_LAUNCH");
    }

    void GenerateTrackingRefId()
    {
        if (!string.IsNullOrEmpty(trackingId))
            return;

        if (PlayerPrefs.HasKey(KEY_TRACKING_ID))
        {
            trackingId = PlayerPrefs.GetString(KEY_TRACKING_ID);

        }
        //For those have played the game will have playerpref but not server stored value;
        if (string.IsNullOrEmpty(trackingId))
        {
            trackingId = Base62.ToBase62(PSUtil.GetRandomIntInRange(0, 916132831)) + '-' +
                            Base62.ToBase62(PSUtil.GetRandomIntInRange(0, 14776335));
            PlayerPrefs.SetString(KEY_TRACKING_ID, trackingId);
            PlayerPrefs.Save();
        }
    }

    public bool IsCurrentUser( string refid )
    {
        if (SyncId == refid)
            return true;
        return false; 
    }

    public bool IsFbLoggedIn()
    {
        if(!FB.IsLoggedIn)
        {
            if (!string.IsNullOrEmpty(FbId))
                return true;
        }
        return FB.IsLoggedIn;
    }

    public void UpdateUserInformationPostFbLogin(string fbId, string accessToken)
    {
        OldFbId = FbId;
        FbId = fbId;
        LoginType = LoginTypeEnum.LOGIN_TYPE_FB;
    }

    public bool DoesRequestContainUserInfo(string url, JSONObject jObj)
    {
        if (url == PSConstants.LOGIN_SERVER_LOGIN)
            return true;
        string[] userInfoFields = { REF_ID, EMAIL, CREATED_AT, GAME_ID, TRACKING_ID, GAME_USER_INFOHASH };

        return jObj.HasFields(userInfoFields);
    }

    private void FireLaunchInstallTracking()
    {

        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("library.InstallReferrer"))
        {
            cls_UnityPlayer.CallStatic("sendInstallTimeStampTracking");
        }
        Track.TrackCounter("device", UnityEngine.SystemInfo.operatingSystem, Screen.width.ToString(),
                           Screen.height.ToString(), PSUtil.GetCountry(), UnityEngine.SystemInfo.deviceModel, UnityEngine.SystemInfo.deviceUniqueIdentifier);
    }


    public void InitUserConfigForFlutterEngine(params object[] args)
    {
        var jsonObject = new JSONObject();
        // adding flutter specific configs to route engine.
        jsonObject.AddField("route", Constants.FLUTTER_ROUTE_TYPE.contacts.ToString());
        jsonObject.AddField("controller", Constants.FLUTTER_CONTROLLER_TYPE.contacts.ToString());
        jsonObject.AddField("action", "setUserConfig");

        var userConfig = PSUtil.StringifyInnerJson(GetUserConfigForFlutter());
        jsonObject.AddField(FLUTTER_USER_INFO, userConfig);

#if UNITY_ANDROID
        using (AndroidJavaClass playersiClass = new AndroidJavaClass("in.obsario.common.flutter.FlutterBridge"))
        {
            playersiClass.CallStatic("sendDataToFlutterModule", jsonObject.Print(), false, true );
        }
#endif
    }

    private JSONObject GetUserConfigForFlutter()
    {
        var jsonObject = new JSONObject();
        jsonObject.SetField(REF_ID, this.PsId);
        jsonObject.SetField(SYNC_ID, SyncId);
        jsonObject.SetField("trackingId",TrackingId);
        jsonObject.SetField(INFO_HASH, GameUserInfoHash);
        jsonObject.SetField(CREATED_AT, Created);

        jsonObject.SetField(EMAIL, Email);
        jsonObject.SetField("userName", Name);
        jsonObject.SetField(NAME, Name);

        jsonObject.SetField("country", PSUtil.GetCountry());
        jsonObject.SetField("picId", "");

        jsonObject.SetField("network", Util.IsFbLoggedIn() ? "1" : "0");
        jsonObject.SetField("score", "0");
        jsonObject.SetField("chatPassword", "");
       
        jsonObject.SetField(FACEBOOK_ID, Instance.FbId);
        jsonObject.SetField("fbPermissions", FbPermissions);
        jsonObject.SetField("connectPsIds", PsId);
        jsonObject.SetField(FBACCESS_TOKEN, FbAccessToken);
        jsonObject.SetField("connectNetworks", Util.IsFbLoggedIn() ? "1" : "0");

        return jsonObject;
    }

    public void SetFbPermissions(List<FbPermission> fbPermissionList)
    {
        var fbPermissionString = new StringBuilder();
        for (var fbPermissionIndex = 0; fbPermissionIndex < fbPermissionList.Count; fbPermissionIndex++)
        {
            var fbPermission = fbPermissionList[fbPermissionIndex];
            if (fbPermission.isPermissionGranted)
            {
                fbPermissionString.Append(fbPermission.permission);
                fbPermissionString.Append(",");
            }
        }

        FbPermissions = fbPermissionString.ToString();
    }

    public static bool DoesContainUserInfo(string url, JSONObject jObj)
    {
        if (url == PSConstants.LOGIN_SERVER_LOGIN)
            return true;

        string[] userInfoFields = { REF_ID, EMAIL, CREATED_AT, GAME_ID, TRACKING_ID };
        return jObj.HasFields(userInfoFields);
    }

    public static void InitSupportConfig(object[] args)
    {
        if (UserWrapper.Instance is UserWrapper userWrapper)
        {
            using (AndroidJavaClass playersiClass = new AndroidJavaClass("library.SupportUserInfo"))
            {
                playersiClass.CallStatic("InitSupportConfig",
                    userWrapper.TrackingId,
                    userWrapper.PsId,
                    userWrapper.Email,
                    userWrapper.GameUserInfoHash,
                    userWrapper.Created
                    );
            }
        }
    }
    #endregion
}
