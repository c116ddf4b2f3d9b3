/*
 * Keeps the signed-in user's identity and session flow, and carries messages from native code into
 * the game. PreSync stores the current ref and sync ids. PostLoginResponse then compares the
 * stored sync id with the new one to decide between finishing the login at once and searching for
 * existing login data. OnSuccesFullLoginComplete raises the login-flow-complete event with an
 * encoded deep-link string and then stops listening for entity sync. NativeCallbackManager takes
 * single-string calls from the native side: it buffers notification payloads until all entities
 * have synced, turns "bool$reason" consent strings into the shared consent event, and calls
 * methods by name through reflection for strings shaped "Class.Method:args".
 */
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Firebase.Analytics;



/// <summary>
/// A user-data manager that also listens for engine events. Its static fields carry login state
/// between the calls of one login flow.
/// </summary>
public class User : UserWrapper
{
    /// <summary>
    /// Set by the most recently built User. EncodeDataForDeepLink and GetUserConfigForFlutter read
    /// SyncId and FbId through it, so a User must be built before either is called.
    /// </summary>
    public static User UserInstance;
 
    public User()
    {
        UserInstance = this;
        // Each User built adds its own handler to these events, so the same handler can be reached
        // through UserInstance and through the events.
        PSEngineEvents.OnSyncToServer += RequestServerSync;
        PSEngineEvents.onAllEntititesRead += InitUserConfigForFlutterEngine;
        PSEngineEvents.onLoginFlowComplete += InitUserConfigForFlutterEngine;
        common_infra.Unity.PSPrivacyHelper.OnUserConsentUpdated += UpdateUserConsent;
        GameEvents.OnMultipleLoginPopupServerData += ServerDataCallback;
        
    }

    /// <summary>
    /// Removes the same five handlers that the constructor added.
    /// </summary>
    ~User()
    {
        PSEngineEvents.OnSyncToServer -= RequestServerSync;
        PSEngineEvents.onAllEntititesRead -= InitUserConfigForFlutterEngine;
        PSEngineEvents.onLoginFlowComplete -= InitUserConfigForFlutterEngine;
        common_infra.Unity.PSPrivacyHelper.OnUserConsentUpdated -= UpdateUserConsent;
        GameEvents.OnMultipleLoginPopupServerData -= ServerDataCallback;
        
    }
    /// <summary>
    /// Set true only by an FB or Apple login in PostLoginResponse. Nothing in this class sets it
    /// back to false, so later calls with the same login types still take the linked-login path.
    /// </summary>
    public static bool loginDone = false;
    public static bool oldUser = false;
    /// <summary>
    /// PreSync fills this field and oldSyncId with the ids from before the login.
    /// PostLoginResponse, ServerDataCallback and ResetSyncIdToOld compare against them or restore
    /// them.
    /// </summary>
    public static string oldRefId = "";
    public static string oldSyncId = "";

    /// <summary>
    /// Only its initializer ever assigns it, so LoginCompleted reports true.
    /// </summary>
    private static bool triggerDone = true;

    private static int loginCheckCount = 0;

    /// <summary>
    /// When the server returns data, this shows the multiple-logins popup with the old and new sync
    /// ids and gives the popup the data as both its cache and its content. With no data, it updates
    /// the server ids from the current value to the old one, switches SyncId back to the old id,
    /// and finishes the login directly.
    /// </summary>
    private void ServerDataCallback(MultipleLoginPopupServerData data, bool isEmpty)
    {
        if (!isEmpty)
        {
            var view = PSScreenManager.ShowScreen<MultipleLoginsPopup>(oldSyncId, SyncId);
            view.cachedServerData = data;
            view.PopulateServerData(data);
        }
        else
        {
            syncToServerUpdateIds(SyncId, oldSyncId);
            SyncId = oldSyncId;
            OnSuccesFullLoginComplete();
        }
    }

    /// <summary>
    /// Acts only when the sync broadcast names this object and is not forced. Forced saves are left
    /// to other listeners.
    /// </summary>
    private void RequestServerSync(PSGameManager.IGameDataManager manager, bool forceSave = false, string actionController = PSConstants.ACTION_NONE)
    {
        if (manager == this && !forceSave)
            PSGameUtil.RequestedSyncToServer(this);
    }

    /// <summary>
    /// Must run before the login request. PostLoginResponse tells a changed account from an
    /// unchanged one by comparing oldSyncId, captured here, with the SyncId that the login set.
    /// </summary>
    public void PreSync()
    {
        PSGameUtil.LoggerUtil("User", "User Login start: " + LoginType);
        oldRefId = PsId;
        oldSyncId = SyncId;
    }

    /// <summary>
    /// Any first argument is cast to bool, so the event caller must pass a bool there; with no
    /// arguments the fallback flag stays false. The handler removes itself after raising the event,
    /// so the subscription made in PostLoginResponse fires once. Removing a handler that was never
    /// added does nothing.
    /// </summary>
    public void OnSuccesFullLoginComplete(params object[] args){
        bool isLegitFallback = false;
        if (args != null && args.Length >= 1){
            isLegitFallback = (bool)args[0];
        }
        PSEngineEvents.RaiseOnLoginFlowComplete(EncodeDataForDeepLink(), true, isLegitFallback);
        PSEngineEvents.onAllEntitiesSynced  -= OnSuccesFullLoginComplete;
    }
    /// <summary>
    /// Clears the sync-complete state and announces the reset. It restores progress only when every
    /// entity has been read but not yet synced.
    /// </summary>
    public void ResetSyncAndFetchProgress()
    {
        var jm = PSJobManager.JobManager;
        PSJobManager.ResetSyncComplete();
        PSEngineEvents.RaiseOnAllEntitiesReset();
        if (PSGameManager.gameManager.AllEntitiesRead && !PSJobManager.AllEntitiesSynced)
        {
            PSJobManager.RunJobRestoreProgress();
        }
    }

    /// <summary>
    /// Runs after the server answers a login and drives the rest of the flow. Device tracking fires
    /// only for created or updated users, and the linked-login branch runs only when a job manager
    /// exists.
    /// </summary>
    public void PostLoginResponse(bool userCreated, bool userUpdated, UserWrapper.LoginTypeEnum loginType)
    {
        if (userCreated || userUpdated)
        {
            CheckAndFireDeviceTracking();
        }
        
        // Counts as a first ref-id allocation when PreSync captured no earlier ref id, or when the
        // INITIAL_DATA preference is missing.
        if (string.IsNullOrEmpty(oldRefId) || !PlayerPrefs.HasKey("INITIAL_DATA")){
            Util.FireFirstLaunchTracking("refid_allocation");
        }

        // Only FB and Apple set loginDone. A guest login leaves it as it was.
        switch (loginType)
        {
            case UserWrapper.LoginTypeEnum.LOGIN_TYPE_FB:
            case UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE:
                loginDone = true;
                break;
        }

        if (PSJobManager.JobManager != null)
        {
            if (loginDone && loginType != UserWrapper.LoginTypeEnum.LOGIN_TYPE_GUEST)
            {
                // The subscription is made before branching. If the search path later syncs all
                // entities, the login completes then; the direct call below removes the
                // subscription again.
                PSEngineEvents.onAllEntitiesSynced += OnSuccesFullLoginComplete;
                // A changed sync id means another account's data may exist, so that id is searched
                // for. An unchanged id completes the login at once.
                if(oldSyncId != SyncId)
                    Game.SearchForLoginData(SyncId);
                else{
                    OnSuccesFullLoginComplete();
                }
            }
            

            // Same condition as in ResetSyncAndFetchProgress: progress is restored only after a
            // full read with no sync yet.
            if (PSGameManager.gameManager.AllEntitiesRead && !PSJobManager.AllEntitiesSynced)
            {
                PSJobManager.RunJobRestoreProgress();
            }
        }

        CrashlyticsManager.SetUserId();

        // Unknown login types are logged as errors and still tracked, with an empty type label.
        var loginTypeStr = "";
        switch (loginType)
        {
            case UserWrapper.LoginTypeEnum.LOGIN_TYPE_FB:
                loginTypeStr = "fb_connect";
                break;

            case UserWrapper.LoginTypeEnum.LOGIN_TYPE_GUEST:
                loginTypeStr = "guest";
                break;

            case UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE:
                loginTypeStr = "apple_connect";
                break;

            default:
                PSGameUtil.LoggerError("User", "PostLoginResponse", "Wrong login type passed : " + loginType);
                break;
        }

        Track.TrackCounter("user", loginTypeStr, "success");
        AdjustEventManager.FireAdjustEvent("sghrq5", "login_successfull");
    }

    
    
    /// <summary>
    /// Fires the device and install tracking once per ref id on this device. The marker key is
    /// "install_" followed by PsId, for example "install_123", and it is saved at once so a restart
    /// does not fire it again.
    /// </summary>
    private void CheckAndFireDeviceTracking()
    {
        string key = "install_" + PsId;
        if (!PlayerPrefs.HasKey(key))
        {
            string country = Game.GameInstance.Country;

            Track.TrackCounter("device",
                SystemInfo.operatingSystem,
                Screen.width.ToString(),
                Screen.height.ToString(),
                country,
                SystemInfo.deviceName
                );

            Track.TrackCounter("device_info",
                SystemInfo.deviceModel,
                SystemInfo.systemMemorySize.ToString(),
                SystemInfo.deviceType.ToString(),
                country);

            AdjustEventManager.FireAdjustEvent("81e1hu", "custom_install");
            PlayerPrefs.SetString(key, "true");
            PlayerPrefs.Save();
        }
    }

    public static bool LoginCompleted
    {
        get
        {
            return triggerDone;
        }
    }

    public static void TriggerNextSync()
    {

    }

    /// <summary>
    /// Builds "SyncId:FbId:FirstName:3" from the singleton's ids and the game's player name. If
    /// GetFirstName returns "Ann" for SyncId "s1" and FbId "f2", the result is "s1:f2:Ann:3". With
    /// no player name the result is empty.
    /// </summary>
    public static string EncodeDataForDeepLink()
    {
        string userName = Game.GameInstance.Name;
        if (string.IsNullOrEmpty(userName))
        {
            return "";
        }

        StringBuilder result = new StringBuilder();
        result.Append(UserInstance.SyncId);
        result.Append(":");
        result.Append(UserInstance.FbId);
        result.Append(":");
        result.Append(Util.GetFirstName(userName));
        result.Append(":");
        result.Append(3);
        return result.ToString();
    }

    public static bool checkAndShowFTUE()
    {
        return false;
    }

    public static void CheckLoginStatus()
    {
    }

    /// <summary>
    /// Undoes a sync-id switch by restoring the id captured in PreSync, then asks for the content
    /// to be saved.
    /// </summary>
    public void ResetSyncIdToOld()
    {
        SyncId = oldSyncId;
        PSGameUtil.RequestSaveContent(this);
    }

    public void ProceedWithSuccessfulNewFbLogin()
    {
        SendDailyActivityEvent();
        TriggerNextSync();
    }

    /// <summary>
    /// Runs after all entities are read and again when the login flow completes. It wraps the user
    /// info, as a stringified inner JSON under "userInfo", in a route, controller and action
    /// envelope and passes it to a static method of an Android Java class. The using block disposes
    /// the Java class handle.
    /// </summary>
    public void InitUserConfigForFlutterEngine(params object[] args){
        JSONObject data = new JSONObject();
        data.AddField("route", Constants.FLUTTER_ROUTE_TYPE.contacts.ToString());
        data.AddField("controller", Constants.FLUTTER_CONTROLLER_TYPE.contacts.ToString());
        data.AddField("action", "setUserConfig");
        
        string userConfig = PSUtil.StringifyInnerJson(GetUserConfigForFlutter());
        data.AddField(FLUTTER_USER_INFO, userConfig);
        using (AndroidJavaClass flutterBridge = new AndroidJavaClass("in.obsario.common.flutter.FlutterBridge")) {
            flutterBridge.CallStatic("sendDataToFlutterModule", data.Print(), false, true);
        }
    }
    private const string FLUTTER_USER_INFO = "userInfo";

    /// <summary>
    /// Several fields hold fixed values (picId, score, chatPassword). network and connectNetworks
    /// both follow the current FB login state, and connectPsIds carries only this user's PsId.
    /// </summary>
    private JSONObject GetUserConfigForFlutter() {
        JSONObject userInfoObject = new JSONObject();
        userInfoObject.SetField(REF_ID, PsId);
        userInfoObject.SetField(SYNC_ID, SyncId);
        userInfoObject.SetField("trackingId", TrackingId);
        userInfoObject.SetField(INFO_HASH, GameUserInfoHash);
        userInfoObject.SetField(CREATED_AT, Created);
        userInfoObject.SetField(EMAIL, Email);
        userInfoObject.SetField("userName", Name);
        userInfoObject.SetField(NAME, Name);
        userInfoObject.SetField("country", Util.getCountry());
        userInfoObject.SetField("picId", "");
        userInfoObject.SetField("network", Util.IsFbLoggedIn() ? "1" : "0");
        userInfoObject.SetField("score", "0");
        userInfoObject.SetField("chatPassword", "");
        userInfoObject.SetField(FACEBOOK_ID, UserInstance.FbId);
        userInfoObject.SetField("fbPermissions", FbPermissions);
        userInfoObject.SetField("connectPsIds", PsId);
        userInfoObject.SetField(FBACCESS_TOKEN, FbAccessToken);
        userInfoObject.SetField("connectNetworks", Util.IsFbLoggedIn() ? "1" : "0");
        return userInfoObject;
    }

    /// <summary>
    /// Joins the names of granted permissions, each followed by a comma, so a trailing comma
    /// remains. For [email granted, friends denied, profile granted] the result is
    /// "email,profile,". An empty list, or one with nothing granted, gives an empty string.
    /// </summary>
    public void SetFbPermissions(List<FbPermission> fbPermissionList)
    {
        var finalPermistion = new StringBuilder();
        var permissionListCount = fbPermissionList.Count;
        for (int i = 0; i < permissionListCount; i++)
        {
            var permissionGranted = fbPermissionList[i];
            if (permissionGranted.isPermissionGranted)
            {
                finalPermistion.Append(permissionGranted.permission);
                finalPermistion.Append(",");
            }
        }

        FbPermissions = finalPermistion.ToString();
    }

    /// <summary>
    /// The user's consent as the name of a UserConsentStatus value; empty until a choice is made.
    /// </summary>
    public string ConsentStatus { get; set; }

    /// <summary>
    /// The privacy policy state of an older client ("accepted" once accepted).
    /// </summary>
    public string PrivacyPolicyState { get; set; }

    /// <summary>
    /// ConsentStatus stores these names as text, for example "Consented", not as their numbers.
    /// </summary>
    public enum UserConsentStatus{
        Unknown = 0, Consented = 1, Denied = 2, 
    }

    /// <summary>
    /// Reached through the consent event, including consent strings from native code. The reason is
    /// not stored, and the save is requested with its second argument set to true.
    /// </summary>
    private void UpdateUserConsent(bool consentGranted, string chosenReason = ""){
        if(consentGranted){
            ConsentStatus = UserConsentStatus.Consented.ToString();
        }else{
            ConsentStatus = UserConsentStatus.Denied.ToString();
        }
        PSGameUtil.RequestSaveContent(this, true);
    }

    /// <summary>
    /// The login endpoint always counts as carrying user info. For other URLs the answer comes from
    /// jObj.HasFields over the five identity keys.
    /// </summary>
    public static bool DoesContainUserInfo(string url, JSONObject jObj)
    {
        if (url == PSConstants.LOGIN_SERVER_LOGIN)
            return true;
        string[] fields = { REF_ID, EMAIL, CREATED_AT, GAME_ID, TRACKING_ID };
        return jObj.HasFields(fields);
    }

}

/// <summary>
/// A MonoBehaviour whose public single-string methods serve as entry points for messages from
/// native code.
/// </summary>
public class NativeCallbackManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. HandleNativeCallback calls the reflected methods on this object.
    /// </summary>
    public static NativeCallbackManager instance;
    public static Action<bool, string> OnUserImageSelectedFromGallery;

    /// <summary>
    /// Awake subscribes to the sync event and OnDestroy removes the handler, so pending
    /// notifications are released once all entities have synced.
    /// </summary>
    void Awake() {
        instance = this;
        PSEngineEvents.onAllEntitiesSynced += ProcessPendingActions;
    }
    public void ProfilePicChosen(string filename)
    {
        // Does nothing when no image downloader exists yet.
        if (ImageDownloader.instance != null)
        {
	        ImageDownloader.instance.SaveUserProfileImageInSpriteMap("");
        }
    }
    public void InternetConnectivityChangeDetected(string param)
    {
        GameEvents.RaiseOnNetworkChangeDetected(param);
    }
    /// <summary>
    /// Holds notification payloads until the game has loaded. ResetData empties it once a receiver
    /// has taken the payloads.
    /// </summary>
    List<string> notifData = new List<string>();

    /// <summary>
    /// Set true only by ProcessPendingActions, after all entities have synced.
    /// </summary>
    bool appLoaded = false;

    /// <summary>
    /// First adds any payloads saved to disk, then this one. Before the app has loaded, payloads
    /// only pile up here and ProcessPendingActions releases them all together.
    /// </summary>
    public void NotifDataReceiver(string data)
    {
        LoadSilentDataReceived();
        notifData.Add(data);
        if (appLoaded)
        {
            FirebaseNotificationInitializer.RaiseOnNotifDataReceived(notifData, ResetData);
        }
    }

    /// <summary>
    /// Unlike push payloads, local notification data that arrives before loading is not buffered,
    /// and it is dropped.
    /// </summary>
    public void LocalNotifDataReceiver(string data)
    {
        if (appLoaded)
        {
            LocalNotifs.Instance.HandleLocalNotifFromNative(data);
        }
    }

    void ResetData()
    {
        notifData.Clear();
    }

    /// <summary>
    /// Reads payloads saved on the native side from two places: the folder stored under the
    /// INTERNAL_PATH preference and persistentDataPath. Each line becomes one entry, and each file
    /// is deleted after reading so its lines are not added twice.
    /// </summary>
    void LoadSilentDataReceived()
    {
        if (PlayerPrefs.HasKey("INTERNAL_PATH"))
        {
            string path = PlayerPrefs.GetString("INTERNAL_PATH") + "/firebaseInfo.dat";
            if (System.IO.File.Exists(path))
            {
                System.IO.StreamReader reader = new System.IO.StreamReader(path);
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    notifData.Add(line);
                }

                reader.Close();
                System.IO.File.Delete(path);
            }
        }
        if (System.IO.File.Exists(Application.persistentDataPath + "/firebaseInfo.dat"))
        {
            System.IO.StreamReader reader =
                    new System.IO.StreamReader(Application.persistentDataPath + "/firebaseInfo.dat");
            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine();
                notifData.Add(line);
            }

            reader.Close();
            System.IO.File.Delete(Application.persistentDataPath + "/firebaseInfo.dat");
        }
    }

    /// <summary>
    /// Marks the app as loaded and hands over the buffer, even an empty one, with ResetData so the
    /// receiver can clear it.
    /// </summary>
    void ProcessPendingActions(params object[] args){
        appLoaded = true;
        FirebaseNotificationInitializer.RaiseOnNotifDataReceived(notifData, ResetData);
    }

    public void GetNotificationPermission(string data)
    {
        bool status;
        // TryParse ignores case and surrounding whitespace, and it leaves status false on failure,
        // so any text other than "true" is tracked as no_permission.
        Boolean.TryParse(data, out status);
        string permissionStatus = status ? "permission" : "no_permission";
        Track.TrackCounter("local", permissionStatus);
    }

    public void HandleDynamicLinkReceivedFromIntent(string data)
    {
    }

    public void SetLocalNotificationData(String data)
    {
        LocalNotifs.Instance.HandleNotifClick(data);
    }

    public void SaveContactsData(string contactsData)
    {
        FriendsDataManager.FriendsDataManagerInstance.MakeFriendsList(contactsData);
    }

    public void SaveMatchMakingData(string matchMakingData){
        if(RandomPlayersDataManager.instance != null){
            RandomPlayersDataManager.instance.CreateBestMatchList(matchMakingData);
        }
    }

    /// <summary>
    /// Expects a JSON object with a "type" field. The three known types go to the privacy-policy
    /// helpers, and other types or a missing field are ignored.
    /// </summary>
    public void CapturePrivacyPolicyEvents(string eventInfo){
        var data = new JSONObject(eventInfo);
        if (data.HasField("type")){
            string info = data.GetField("type").str;
            if (info.Equals("updateCountry")){
                Library.PrivacyPolicy.UpdateCountry(data);
            }else if (info.Equals("updateAgeRange")){
                Library.PrivacyPolicy.UpdateAgeRange(data);
            }else if (info.Equals("acceptPrivacyPolicy")){
                Library.PrivacyPolicy.AcceptPrivacyPolicy();
            }
        }
    }

    public void SendDataToCCPAv3(string data){
        commonInfra.Unity.CCPAv3.UIControllerDataCallback(data);
    }

    public void TriggerLocalNotifsAndDismiss(string data){
        if (LocalNotificationManager.instance != null){
            LocalNotificationManager.instance.TriggerLocalNotifsAndDismiss(data);
        }
    }

    void OnDestroy(){
        PSEngineEvents.onAllEntitiesSynced -= ProcessPendingActions;
    }

    /// <summary>
    /// Returns early while the QuestCenter experiment is 0. Otherwise it looks up a public method
    /// on the quests manager by name and calls it with the one string argument. An unknown name
    /// leaves mInfo null, so Invoke throws; HandleFunctionCallFromNative catches and logs that
    /// exception.
    /// </summary>
    public void HandleSYTEZOCallBack(String methodName , String arguments) {
        if (Experiments.QuestCenter == 0) { return; }
        // Get the Type for the class
        Type calledType = typeof(SytezoQuestsManager);

        System.Reflection.MethodInfo mInfo = calledType.GetMethod(methodName);

        var instance = SytezoQuestsManager.Instance;
        var parametersArray = new object[] { arguments };
        if (instance!=null && parametersArray!=null) {
            var result = mInfo.Invoke(instance, parametersArray);
        }
    }
    /// <summary>
    /// Works the same way against this class, calling the method on the static instance. Any public
    /// method here that takes one string, such as SendTracking, can therefore be reached by name.
    /// </summary>
    public void HandleNativeCallback(String methodName , String arguments) {
        // Get the Type for the class
        Type calledType = typeof(NativeCallbackManager);

        System.Reflection.MethodInfo mInfo = calledType.GetMethod(methodName);

        var parametersArray = new object[] { arguments };
        if (instance!=null && parametersArray!=null) {
            var result = mInfo.Invoke(instance, parametersArray);
        }
    }

    /// <summary>
    /// Splits the stored text on '_' and builds a WriteableCallBackInfo for each part. The loop
    /// keeps no reference to the new objects; the list comes afterwards from getListOfCallbacks.
    /// The finally block clears the handled ids from the queue even when dispatch throws.
    /// </summary>
    public void ParseInfoFromStorageAndExecuteCallBacks(string stringListOfCallBackInfo) {

        try {
            int i;
            string[] splitString = (stringListOfCallBackInfo).Split('_');
            WriteableCallBackInfo.InitialiseListOfCallBacks();
            for (i= 0;i< splitString.Length;i++) {
                var writableCallBack = new WriteableCallBackInfo(splitString[i]);
            }
            List<WriteableCallBackInfo> listOfCallBacks = WriteableCallBackInfo.getListOfCallbacks();
            if (listOfCallBacks != null && listOfCallBacks.Count != 0) {
                for (i=0;i <listOfCallBacks.Count;i++) {
                    // Each entry is rebuilt as "method:arguments" for the dispatcher, which splits
                    // it again on ':'.
                    HandleFunctionCallFromNative(listOfCallBacks[i].methodName + ":" + listOfCallBacks[i].arguments);
                }
            }
        }
         
        catch (Exception e)
        {
            PSGameUtil.LogException("NativeCallbackManager", "ParseInfoFromStorageAndExecuteCallBacks", "Exception in ParseInfoFromStorageAndExecuteCallBacks ", e);
        }
        finally {
            WriteableCallBackInfo.removeGivenCallBackIdsFromQueue();
        }
    }

    /// <summary>
    /// Expects "Class.Method:args". Input without a ':' or a '.' is skipped. Only the second ':'
    /// piece is used, so "NativeCallbackManager.SendTracking:a:b" ends as SendTracking("a"), while
    /// "NativeCallbackManager.SendTracking:abc" calls SendTracking("abc").
    /// </summary>
    void HandleFunctionCallFromNative(String data)
    {
        try
        {
            if (!String.IsNullOrEmpty(data))
            {
                String[] receivedData = data.Split(':');
                if (receivedData.Length > 1)
                {
                    string[] classNameAndMethodName = receivedData[0].Split('.');
                    try
                    {
                        if (classNameAndMethodName.Length > 1)
                        {
                            string className = classNameAndMethodName[0];
                            string methodName = classNameAndMethodName[1];
                            string arguments = receivedData[1];
                            // Only the "sytezo" and "NativeCallbackManager" prefixes are dispatched;
                            // any other class name is silently ignored.
                            switch (classNameAndMethodName[0]) {
                                case "sytezo":
                                    HandleSYTEZOCallBack(methodName,arguments);
                                    break;
                                case "NativeCallbackManager":
                                    HandleNativeCallback(methodName,arguments);
                                    break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        PSGameUtil.LogException("NativeCallbackManager", "HandleFunctionCallFromNative", "Exception Caused while getting class and method name", e);
                    } 
                }
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("NativeCallbackManager", "HandleFunctionCallFromNative", "Overall exception", e);
        }
    }

    /// <summary>
    /// Sends the parsed consent to the privacy helper's event. User.UpdateUserConsent listens to
    /// that event, so a native consent string ends with ConsentStatus set to Consented or Denied
    /// and a save requested.
    /// </summary>
    public void UpdateUserConsent(string consentParams)
    {
        if (string.IsNullOrEmpty(consentParams))
            return;

        // Expects "bool$reason"; empty entries are dropped, so input with no reason part leaves
        // data with one element and the reason is left empty.
        string[] data = consentParams.Split(new[] {"$"}, StringSplitOptions.RemoveEmptyEntries);
 
        bool success;
        // A first part that does not parse leaves success false, so the choice is recorded as
        // Denied.
        bool.TryParse(data[0], out success);
        var reason = data.Length > 1 ? data[1] : "";

        common_infra.Unity.PSPrivacyHelper.RaiseOnUserConsentUpdated(success, reason);
        
    }

    public void SendTracking(string trackingData){
       if (Track.instance != null) {
            Track.instance.SendTracking(trackingData);
        }
    }

    /// <summary>
    /// Listeners are optional. With none attached, the result is dropped.
    /// </summary>
    void RaiseOnUserImageSelectedFromGallery(bool success, string fileName){
        OnUserImageSelectedFromGallery?.Invoke(success, fileName);
    }

    /// <summary>
    /// A failure is reported with an empty file name.
    /// </summary>
    public void OnImageSelectionFailure(){
        RaiseOnUserImageSelectedFromGallery(false, "");
    }

    public void OnImageSelectionSuccess(string fileName){
        RaiseOnUserImageSelectedFromGallery(true, fileName);
    }
}
