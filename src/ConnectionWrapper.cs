/*
 * Sends game requests to servers and hands each reply to the manager registered for it. It also
 * does plain downloads, uploads and an internet check, with the network work run as coroutines on
 * one persistent instance. Managers register a controller/action pair through the
 * registerConnection event. SendRequest picks the manager for a request and adds user info, build
 * version and, when encrypting, hash fields. PostRequest posts it, decrypts the reply with the
 * same timestamp and passes it to HandleResult. ConnStatus marks a manager busy from send until
 * its reply arrives. Awake must run before Conn or IsInternetConnected is used.
 */
using UnityEngine;
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using static PSGameManager;
using UnityEngine.PSProfiler;

/// <summary>
/// Manage the connection with Server
/// </summary>
public class ConnectionWrapper : MonoBehaviour
{
    /// <summary>
    /// Shared instance returned by Conn and used by IsInternetConnected; set in Awake, so it is
    /// null until then.
    /// </summary>
    private static ConnectionWrapper conn = null;  
    private bool requestErrorOccurred = false;
    /// <summary>
    /// Set false when a PostRequest starts and true once its reply arrives; being one field for all
    /// requests, with requests overlapping it reflects only the latest of these events.
    /// </summary>
    private bool requestFinished = false;

    /// <summary>
    /// Cached result of the last completed ping from CheckInternet; serialized, so it shows in the
    /// Inspector.
    /// </summary>
    [SerializeField]
    private bool isInternetConnected = false;
    /// <summary>
    /// Value of PSUtil.GetCurrentTimestamp when the last check was started, used by
    /// RefreshInternetStatus to limit how often it pings.
    /// </summary>
    private long lastInternetChecked = 0;
    /// <summary>
    /// Holds the body of the last successful GET; each GET overwrites it.
    /// </summary>
    private string results;

    /// <summary>
    /// Key for the handler registry: a controller name and an action name, where the action is
    /// "none" for a handler that covers the whole controller.
    /// </summary>
    public class ControllerMapping
    {
        private string _controller;
        private string _actionController;

        public ControllerMapping(string controller, string actionController)
        {
            _controller = controller;
            _actionController = actionController;
        }

        public string Controller { get => _controller; set => _controller = value; }
        public string ActionController { get => _actionController; set => _actionController = value; }
    }

    /// <summary>
    /// Needed because ControllerMapping does not override Equals or GetHashCode; without this
    /// comparer, a mapping built fresh for each request would never match a registered key, since
    /// class instances compare by reference.
    /// </summary>
    private class ControllerMappingComparer : IEqualityComparer<ControllerMapping>
    {
        public bool Equals(ControllerMapping x, ControllerMapping y)
        {
            // A null on either side, even on both, counts as unequal.
            if (x == null || y == null)
                return false;
            return (x.Controller == y.Controller) && (x.ActionController == y.ActionController);
        }

        public int GetHashCode(ControllerMapping obj)
        {
            // Equal mappings give equal strings and so equal hashes; e.g. ("user","login") hashes
            // the string "user:login".
            string combined = obj.Controller + ":" + obj.ActionController;
            return combined.GetHashCode();
        }
    }



    /// <summary>
    /// Static and built with the comparer above; Awake replaces it with an empty dictionary, so
    /// registrations made before Awake are dropped.
    /// </summary>
    public static Dictionary<ControllerMapping, IGameDataManager> ConnectionHandlers = new Dictionary<ControllerMapping, IGameDataManager>(new ControllerMappingComparer());
    /// <summary>
    /// Busy flag per manager: true while one of its requests is in flight. Keyed by manager, so a
    /// manager registered under several mappings shares one flag.
    /// </summary>
    public Dictionary<IGameDataManager, bool> ConnStatus = new Dictionary<IGameDataManager, bool>();

    /// <summary>
    /// Sets up the handler registry and starts the internet check.
    /// </summary>
    public void Awake()
    {
        conn = this;
        // Recreated on every Awake, which clears both registries.
        ConnectionHandlers = new Dictionary<ControllerMapping, IGameDataManager>(new ControllerMappingComparer());
        ConnStatus = new Dictionary<IGameDataManager, bool>();
        // From here on, each raised registerConnection event adds a mapping through
        // RegisterConnection.
        PSEngineEvents.registerConnection += RegisterConnection;
        // Forced check so isInternetConnected reflects a real ping soon after startup; the value
        // stays false until that ping returns.
        RefreshInternetStatus(true);

        // Keeps the wrapper, its running coroutines and its registries alive across scene loads.
        DontDestroyOnLoad(conn);
    }

    // Use this for initialization
    public void Start()
    {
        // Native network-change notices arrive in OnNativeNetworkRefresh, which re-pings only when
        // the reported state differs from the cached one.
        common_infra.Unity.NativeCallbackHandler.RegisterForNativeCallback("NetworkChange", OnNativeNetworkRefresh);
    }

    /// <summary>
    /// The first manager registered for a controller/action pair keeps it; a later call with the
    /// same pair leaves the mapping unchanged but still adds the new manager's busy flag as false.
    /// </summary>
    public void RegisterConnection(string controller, string actionController, IGameDataManager manager)
    {
        var controllerMapping = new ControllerMapping(controller, actionController);
        if (!ConnectionHandlers.ContainsKey(controllerMapping))
        {
            ConnectionHandlers.Add(controllerMapping, manager);
        }

        if (!ConnStatus.ContainsKey(manager))
        {
            ConnStatus.Add(manager, false);
        }
    }

    /// <summary>
    /// Managers with no entry read as not busy.
    /// </summary>
    public bool GetConnectionStatus(IGameDataManager connManager)
    {

        if (!ConnStatus.ContainsKey(connManager))
        {
            return false;
        }

        return ConnStatus[connManager];
    }

    /// <summary>
    /// Adds the manager if missing, so a status can be set for a manager that never registered.
    /// </summary>
    public void SetConnectionStatus(IGameDataManager connManager, bool status)
    {

        if (!ConnStatus.ContainsKey(connManager))
        {
            ConnStatus.Add(connManager, status);
        }
        else
            ConnStatus[connManager] = status;
    }

    /// <summary>
    /// Linear scan comparing managers by reference; returns the first key found for the manager, or
    /// null if it is not registered. With several mappings per manager, which one comes back
    /// depends on dictionary enumeration order.
    /// </summary>
    public ControllerMapping GetControllerMapping(IGameDataManager connManager)
    {
        foreach (var pair in ConnectionHandlers)
        {
            if (pair.Value == connManager)
            {
                return pair.Key;
            }
        }
        return null;
    }

    //to be used for tracking to send connection type of manager in tracking
    public string GetConnectionType(IGameDataManager connManager)
    {
        // Same scan as GetControllerMapping, but returns only the controller name, or "none" when
        // the manager is not registered.
        foreach (var pair in ConnectionHandlers)
        {
            if (pair.Value == connManager)
            {
                return pair.Key.Controller;
            }
        }
        return "none";
    }

    /// <summary>
    /// Get instance of the connection
    /// </summary>
    public static ConnectionWrapper Conn
    {
        get
        {
            return ConnectionWrapper.conn;
        }
    }

    /// <summary>
    /// Sends the get request.
    /// </summary>
    public void SendGetRequest(string url, Action<string> onComplete)
    {
        // Starts the GET coroutine and returns at once; onComplete runs later and only on success.
        StartCoroutine(GET(url, onComplete));
    }

    public IEnumerator GET(string url, Action<string> onComplete)
    {
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.Send();

        // On error only a log is written and onComplete is not called.
        if (www.error == null)
        {
            byte[] arr = www.downloadHandler.data;
            // The body is decoded as UTF-8 into the shared results field before being handed to
            // onComplete.
            results = Encoding.UTF8.GetString(arr);
            if (onComplete != null)
                onComplete(results);
        }
        else
        {
            PSGameUtil.LoggerError(this.GetType().ToString(), "GET", www.error);
        }

        www.Dispose();

    }

    /// <summary>
    /// Send Request Wrapper
    /// </summary>
    /// <param name="url">Server URL</param>
    /// <param name="action">Action requested from the server</param>
    /// <param name="controller">Controller to use</param>
    /// <param name="data">Data required for the request</param>
    public void SendRequest(string url, string action, string controller, JSONObject data, bool encrypt = true)
    {
        // While the privacy helper blocks gameplay, the request is dropped without notifying
        // anyone.
        if (common_infra.Unity.PSPrivacyHelper.Instance.BlockGameplay())
        {
            return;
        }
        JSONObject request = new JSONObject();
        // User info is merged into the data here; the inner SendRequest checks again and adds it
        // only if missing.
        data = UserWrapper.Instance.GetUserInfo(data);
        // Envelope keys: d for data, c for controller, a for action; GetManagerForRequest, the
        // logs and the error tracking read c and a back.
        request.AddField("d", data);
        request.AddField("c", controller);
        request.AddField("a", action);
        SendRequest(url, request, encrypt);
    }


    /// <summary>
    /// Send Request
    /// </summary>
    /// <param name="url">Server URL</param>
    /// <param name="request">JSON Object containing controller, action, data</param>
    public void SendRequest(string url, JSONObject request, bool encrypt = true)
    {
        if (common_infra.Unity.PSPrivacyHelper.Instance.BlockGameplay())
        {
            return;
        }

        // With no handler registered for the request's controller, no one could take the reply, so
        // the request is not sent.
        IGameDataManager gameDataManager = GetManagerForRequest(request);
        if (gameDataManager == null)
        {
            return;
        }
        //For dev environment, we are disabling encryption
        if (PSUtil.IsDevEnvironment())
        {
            encrypt = false;
        }

        JSONObject data = request.GetField("d");
        // This one timestamp is passed to AddHashInfoToRequest, to EncryptionUtil.Encrypt, into
        // the ts form field, and later to EncryptionUtil.DecryptData for the reply, so all of them
        // use the same value.
        long currTs = PSUtil.GetCurrentTimestamp();
        //add client side user info
        if (UserWrapper.Instance.DoesRequestContainUserInfo(url, data) == false
            && UserWrapper.Instance != null)
        {
            data = UserWrapper.Instance.GetUserInfo(data);
        }
        //Add client side Build version
        if (!data.HasField("cbv"))
        {
            // cbv is added only if the caller did not already set it.
            data.AddField("cbv", Application.version);
        }

        // Game-server requests (any URL not listed in CheckIfGameServerUrl) must carry refId and
        // gi. When either is empty, the code logs and then tries to rebuild user info from the
        // UserData JSON saved in PlayerPrefs.
        if(CheckIfGameServerUrl(url) && (String.IsNullOrEmpty(data.GetField("refId").str) 
            || String.IsNullOrEmpty(data.GetField("gi").str))) 
        {
            string controller = string.Empty;
            string action = string.Empty;
            string dataStr = string.Empty;
            if (request.HasField("c"))
            {
                controller = request.GetField("c").str;
            }
            if (request.HasField("a"))
            {
                action = request.GetField("a").str;
            }
            if (request.HasField("d"))
            {
                dataStr = request.GetField("d").Print();
            }
            PSGameUtil.LogException("ConnectionWrapper", "SendRequest", 
                "Game Server request contains empty user info, controller : " + controller + 
                "; action : " + action + "; data : " + dataStr, new System.Exception("Trying to send request with empty user info") );
            //Restore User Data Try
            JSONObject userData = null;
            if(PlayerPrefs.HasKey("UserData"))
            {
                userData = new JSONObject(PlayerPrefs.GetString("UserData"));
            }
            // With saved data, UserWrapper is restored from it and the request's user info is
            // rebuilt before sending.
            if(!PSUtil.IsJsonObjectNull(userData))
            {
                UserWrapper.Instance.RestoreContent(userData, 0);
                data = UserWrapper.Instance.GetUserInfo(data);
            }else {
                // Without saved data, the request is dropped after logging the sync and ref ids
                // available at this point.
                string syncId = string.Empty;
                if(UserWrapper.Instance != null)
                {
                    syncId = UserWrapper.Instance.SyncId;
                }
                string refId = string.Empty;
                if(Game.GameInstance != null)
                {
                    refId = Game.GameInstance.RefId;
                }
                PSGameUtil.LogException("ConnectionWrapper", "SendRequest",
                "Game Server request contains empty user info, cannot restore data from player prefs, controller : " + controller +
                "; action : " + action + "; data : " + dataStr + "; UserWrapper.syncId : " + syncId + "; Game.Refid : " + refId, 
                 new System.Exception("Cannot restore User Data from Player Prefs") );
                return;
            }
        }
        
        // d is replaced so the envelope carries the data as updated above; when encrypting, it
        // first gains the hash fields, which then end up inside the encrypted body.
        request.RemoveField("d");
        request.AddField("d", (encrypt) ? AddHashInfoToRequest(data, currTs) : data);

        string encryptedString = string.Empty;
        if (encrypt)
        {
            // If encryption fails this returns an empty string, and PostRequest then sends the
            // plain data= form instead.
            encryptedString = GetEncryptedBodyForRequest(url, request, currTs);
        }

        Debug.Log("Sending request " + request.Print());
        // Marked busy before the coroutine starts; PostRequest clears the flag as soon as a reply
        // or error arrives.
        SetConnectionStatus(gameDataManager, true);
        StartCoroutine(PostRequest(url, request, gameDataManager, currTs, encryptedString));
    }

    /// <summary>
    /// Returns false for the two login constants and the two fixed URLs below; every other URL
    /// counts as a game server. Matching is exact string equality, so a URL that differs only by a
    /// trailing slash counts as a game server.
    /// </summary>
    private bool CheckIfGameServerUrl(string url)
    {
        if (url == PSConstants.LOGIN_SERVER_REST
            || url == PSConstants.LOGIN_SERVER_LOGIN
            || url == "https://track.example/tracking/rest"
            || url == "https://track.example/tracking/pipeline")
            return false;
        else
            return true;
    }

    /// <summary>
    /// Post Request to server
    /// </summary>
    /// <param name="url">Server URL</param>
    /// <param name="jObj">JSON object containing controller, action and data</param>
    public IEnumerator PostRequest(string url, JSONObject jObj,  IGameDataManager gameDataManager,long currentTs, string encryptedBody)
    {
        requestFinished = false;
        // This local flag, not the class field of the same name, decides below whether the reply
        // is processed.
        bool requestErrorOccurred = false;
        UnityWebRequest request = new UnityWebRequest(url, "POST");
        bool encrypted = true;


        // An empty body means no encryption was done: the JSON is sent URL-escaped as a data form
        // field, and the reply is later read as plain text rather than decrypted.
        if(string.IsNullOrEmpty(encryptedBody))
        {
            encryptedBody = "data=" + WWW.EscapeURL(jObj.Print());
            encrypted = false;
        }

        byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(encryptedBody);

        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        
        yield return request.SendWebRequest();
        requestFinished = true;
        // The busy flag is cleared on every outcome, before any error check.
        SetConnectionStatus(gameDataManager, false);
        bool psProfilerValid = PSProfiler.Instance != null;
        if (psProfilerValid)
        {
            PSProfiler.Instance.IncrementRequests(request.uploadedBytes, request.downloadedBytes);
        }


        string responseData = System.Text.Encoding.UTF8.GetString(request.downloadHandler.data);
        Debug.Log("Response for request (" + jObj.GetField("c").str + "," + jObj.GetField("a").str + "): "
        + responseData);

        // Transport failures and, in Unity, status codes of 400 and above land here. They are
        // logged, tracked as network_error and counted by the profiler, and the manager's
        // HandleServerResponse is not called.
        if (request.isNetworkError || request.isHttpError)
        {
            PSGameUtil.LoggerError(this.GetType().ToString(), "PostRequest", "Network/HTTP error for request " +  jObj.Print());
            SendNetworkErrorTracking(jObj, request.responseCode, request.error);
            if(psProfilerValid)
                PSProfiler.Instance.IncrementErrors();
        }
        else
        {
            Debug.LogWarning("Response: " + request.downloadHandler.text);
            // Codes below 400 still pass through this check, which accepts only 201 and codes up
            // to 200. For example, 204 or 302 is treated as an error, while 200 goes on.
            if (!IsHTTPResponseSuccessful(request.responseCode))
            {
                PSGameUtil.LoggerError(this.GetType().ToString(), "PostRequest", "HTTP Error, responseCode:"+request.responseCode);
                requestErrorOccurred = true;
                SendNetworkErrorTracking(jObj, request.responseCode, request.error);
                if (psProfilerValid)
                    PSProfiler.Instance.IncrementErrors();
            }

            if (!requestErrorOccurred)
            {
                yield return null; //Wait for a frame or two to make sure db object is initialised if first request is this only.

                string dataFromServer = string.Empty;

                if(!encrypted)
                {
                    dataFromServer = System.Text.Encoding.UTF8.GetString(request.downloadHandler.data);
                }else
                {
                    string encryptedStringFromServer = request.downloadHandler.text;
                    if (!string.IsNullOrEmpty(encryptedStringFromServer))
                    {
                        try
                        {
                            // Encrypted replies are Base64 text and are decrypted with the
                            // timestamp the request was encrypted with. A decode or decrypt
                            // failure is logged and leaves dataFromServer empty, which the check
                            // below turns into a logged stop.
                            byte[] dataToDecrypt = Convert.FromBase64String(encryptedStringFromServer);
                            dataFromServer = EncryptionUtil.DecryptData(dataToDecrypt, currentTs);

                        }
                        catch (Exception ex)
                        {
                            PSGameUtil.LogException(this.GetType().ToString(), "PostRequest", "error in decrypting response for request" + jObj.Print(), ex);
                        }
                       
                    }

                }

                if (string.IsNullOrEmpty(dataFromServer))
                {
                    PSGameUtil.LoggerError(GetType().ToString(), "PostRequest", "Data is null or empty. Please check the request : " + jObj.Print());
                    // Ends the coroutine here, so the manager gets no reply for this request.
                    yield break;
                }

                HandleResult(gameDataManager, dataFromServer);
            }
        }

        request.Dispose();
    }

    /// <summary>
    /// Every successful reply passes through here. A ts field updates the server clock. On the
    /// first ts ever received, day-change checks start, and a daily login is registered for a user
    /// that IsExistingUser reports as not existing.
    /// </summary>
    void HandleResult(IGameDataManager gameDataManager,string data)
    {
        JSONObject jsonObject = new JSONObject(data, -2, false, false);
        if (jsonObject.HasField("ts") && TimeManager.Instance != null)
        {
            bool timeFetchedPreviously = TimeManager.Instance.IsServerTimeFetched;
            TimeManager.Instance.UpdateServerTime(jsonObject.GetField("ts").i);
            if(!timeFetchedPreviously)
            {
                TimeManager.Instance.CheckForDayChange();
                TimeManager.Instance.RegisterForDayChangeEvent();
                if(UserWrapper.Instance != null && !UserWrapper.Instance.IsExistingUser())
                {
                    EngagementMetrics.Instance.RegisterDailyLogin();
                }
            }
        }
        // The manager receives the raw reply string, not the parsed object.
        if (gameDataManager != null)
            gameDataManager.HandleServerResponse(data);
        else
        {
            PSGameUtil.LoggerError(GetType().ToString(), "HandleResult", "ConnectionManager instance not set");
        }
    }

    /// <summary>
    /// A request without a c field maps to ("none","none"), which matches only a handler registered
    /// under those names.
    /// </summary>
    private ControllerMapping GetControllerType(JSONObject jObj, bool emptyActionType = false)
    {
        if (!jObj.HasField("c"))
        {
            return new ControllerMapping("none", "none");
        }

        string controller = jObj.GetField("c").str;

        //When emptyActionType is true or there is no action, the action part of the mapping is "none", so the mapping covers the whole controller
        if (emptyActionType || !jObj.HasField("a"))
        {
            return new ControllerMapping(controller, "none");
        }

        //When emptyActionType is false, lot of services are going through a single controller. therefore using controller + action for controller mapping to differentiate such services
        string actionController = jObj.GetField("a").str;
        return new ControllerMapping(controller, actionController);
    }

    //Returns true for status codes up to 200 and for 201 (Created)
    private bool IsHTTPResponseSuccessful(long statusCode)
    {
        // For example, 201 and 200 return true and 204 returns false; any value at or below 200,
        // including 0 or a negative code, also returns true.
        return statusCode == (((int)System.Net.HttpStatusCode.Created)) || statusCode <= 200;
    }

    /// <summary>
    /// Example: c="shop", a="buy" first tries ("shop","buy"), then ("shop","none"). If neither is
    /// registered, the error is logged and null returned, and SendRequest then drops the request.
    /// </summary>
    private IGameDataManager GetManagerForRequest(JSONObject jObj)
    {
        //look for a handler registered for this controller and action
        ControllerMapping general_mapping = GetControllerType(jObj, false);

        //fall back on a handler registered for the whole controller when none is registered for the action
        ControllerMapping special_mapping = GetControllerType(jObj, true);
        IGameDataManager gameDataManager = null;

        if (ConnectionHandlers.ContainsKey(general_mapping))
        {
            gameDataManager = ConnectionHandlers[general_mapping];
        }
        else if (ConnectionHandlers.ContainsKey(special_mapping))
        {
            gameDataManager = ConnectionHandlers[special_mapping];
        }
        else
        {
            PSGameUtil.LoggerError(GetType().ToString(), "HandleResult", "Appropriate connection handler not present for c=" + general_mapping.Controller );
        }

        return gameDataManager;
    }


    void SendErrorTracking(JSONObject requestData, string responseData, long responseCode, string error)
    {

    }

    /// <summary>
    /// Encrypts the message
    /// </summary>
    /// <returns>The encrypted message.</returns>
    /// <param name="jObj">JSON Object report.</param>
    string GetEncryptedBodyForRequest(string url, JSONObject jObj, long currentTs)
    {
        // Body layout: msg=<URL-escaped Base64 ciphertext>&ts=<timestamp>&e=2, with the timestamp
        // sent in clear alongside the ciphertext.
        StringBuilder sb = new StringBuilder();
        String message = jObj.Print();
        
        byte [] dataToBeEncrypted = EncryptionUtil.Encrypt(message, currentTs);

        // Returns an empty string on failure, and PostRequest then falls back to the unencrypted
        // data= body.
        if(dataToBeEncrypted == null)
        {
            PSGameUtil.LoggerError(this.GetType().ToString(), "GetEncryptedBodyForRequest", "Encryption Failed for request " + url + jObj.Print());
            return "";
        }

        string encryptedString = Convert.ToBase64String(dataToBeEncrypted);
        sb.Append("msg=");
        sb.Append(WWW.EscapeURL(encryptedString));
        sb.Append("&");
        sb.Append("ts=");
        sb.Append(currentTs.ToString());
        sb.Append("&");
        sb.Append("e=");
        sb.Append("2");
        return sb.ToString();
        
    }

    JSONObject AddHashInfoToRequest(JSONObject request, long curTime)
    {
        // pi, g and tr are added before hashing, so they are covered by hInfo; hInfo, hTs and
        // hEngine are added after and are not part of the hashed text.
        request.AddField("pi", UserWrapper.Instance.PsId);
        request.AddField("g", "20");
        request.AddField("tr", UserWrapper.Instance.TrackingId);

        // The PrintHash output of the data so far, plus curTime, goes into PSUtil.HashHMACHex; hTs
        // then carries the same curTime as a string.
        string hardwareInfoHashString = PSUtil.HashHMACHex(request.PrintHash() , curTime);
        request.AddField("hInfo", hardwareInfoHashString);
        request.AddField("hTs", curTime.ToString());
        request.AddField("hEngine", "2");

        return request;
    }

    public void UploadTextFileToS3(string url, string content, string filename, string foldername)
    {
        // Like most other entry points here, this does nothing while the privacy helper blocks
        // gameplay.
        if (common_infra.Unity.PSPrivacyHelper.Instance.BlockGameplay())
        {
            return;
        }
        StartCoroutine(UploadTextFileToS3Internal(url, content, filename, foldername));
    }

    public IEnumerator UploadTextFileToS3Internal(string url, string content, string filename, string foldername)
    {

        WWWForm form = new WWWForm();
        // The content goes as ASCII bytes in the upload part, with folder and filename as plain
        // form fields.
        form.AddBinaryData("upload", System.Text.Encoding.ASCII.GetBytes(content));
        form.AddField("folder", foldername);
        form.AddField("filename", filename);
        WWW w = new WWW(url, form);
        yield return w;
        // Both outcomes are only logged; no caller is told of either.
        if (w.error != null)
        {
            PSGameUtil.LoggerError(this.GetType().ToString(), "UploadTextFileToS3Internal", "Error while uploading " + filename + ":" + w.error);
        }
        else
        {
            if (w.uploadProgress == 1.0f && w.isDone)
            {
                PSGameUtil.LoggerUtil(this.GetType().ToString(), filename + " successfully uploaded to S3");
            }
        }
    }

    public void UploadPhotoToS3(string url, string filenameOnDisk, string filenameToUploadWith, string foldername, Action<System.Object[]> OnPhotoUploaded, System.Object[] parameters)
    {

        if (common_infra.Unity.PSPrivacyHelper.Instance.BlockGameplay())
        {
            return;
        }
        StartCoroutine(UploadPhoto(url, filenameOnDisk, filenameToUploadWith, foldername, OnPhotoUploaded, parameters));
    }

    public IEnumerator UploadPhoto(string url, string filenameOnDisk, string fileNameToUploadWith, string folderName, Action<System.Object[]> OnPhotoUploaded, System.Object[] parameters)
    {
        // parameters[0] must be a bool remove flag and parameters[1] a value echoed back to the
        // callback. With fewer than two entries, the coroutine ends without calling
        // OnPhotoUploaded.
        if (parameters.Length < 2)
            yield break;
        bool toRemovePicture = (bool)parameters[0];
        WWWForm form = new WWWForm();
        Texture2D tex = PSUtil.LoadImageFromFile(filenameOnDisk);
        byte[] imageData = null;
        if (tex != null)
            imageData = tex.EncodeToJPG();

        // With nothing to upload and nothing to remove, it reports failure as {name,
        // parameters[1], false}.
        if (imageData == null && !toRemovePicture)
        {
            if (OnPhotoUploaded != null)
                OnPhotoUploaded(new object[] { fileNameToUploadWith, parameters[1], false });
            yield break;
        }

        // For a removal no image part is attached, and the server gets only filename, folder and
        // remove=True.
        if (!toRemovePicture)
            form.AddBinaryData("upload", tex.EncodeToJPG());
        form.AddField("filename", fileNameToUploadWith);
        form.AddField("folder", folderName);
        form.AddField("remove", toRemovePicture.ToString());
        WWW w = new WWW(url, form);
        yield return w;
        if (w.error != null)
        {
            PSGameUtil.LoggerError(this.GetType().ToString(), "UploadPhoto", "Error while Uploading");
            if (OnPhotoUploaded != null)
                OnPhotoUploaded(new object[] { fileNameToUploadWith, parameters[1], false });
        }
        else
        {
            // The callback receives {fileNameToUploadWith, parameters[1], success}; after a
            // finished upload without error it gets true.
            if (w.uploadProgress == 1.0f && w.isDone)
            {
                if (OnPhotoUploaded != null)
                    OnPhotoUploaded(new object[] { fileNameToUploadWith, parameters[1], true });
            }
        }
    }

    /// <summary>
    /// Downloads the normal file.
    /// </summary>
    /// <param name="URL">URL of file you want the download.</param>
    public void downloadNormalFile(string url,string version, System.Action<string, string> downloadCompleteCallback,Action<long,string> failureCallback=null)
    {
        if (common_infra.Unity.PSPrivacyHelper.Instance.BlockGameplay())
        {
            return;
        }
        StartCoroutine(downloadNormalFileInternal(url, version,downloadCompleteCallback,failureCallback));
    }

    private IEnumerator downloadNormalFileInternal(string request_url,string version, System.Action<string, string> successCallback,Action<long,string> failureCallback)
    {
        UnityWebRequest request = new UnityWebRequest(request_url,"GET");
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        yield return request.Send();


        // Network errors and Unity's HTTP errors (400 and up) go to failureCallback with the
        // response code and error text.
        if(request.isNetworkError || request.isHttpError)
        {
            PSGameUtil.LoggerError(this.GetType().ToString(), "downloadNormalFileInternal", "Something went wrong, and returned error: " + request.error);
            failureCallback?.Invoke(request.responseCode, request.error);            
        }
        else
        {
            // Only 200 and 201 count as success; successCallback gets the UTF-8 body and the
            // version argument passed through unchanged.
            if (request.responseCode == (long) System.Net.HttpStatusCode.Created || request.responseCode == (long) System.Net.HttpStatusCode.OK) {
                string data = System.Text.Encoding.UTF8.GetString(request.downloadHandler.data);
                successCallback(data, version);
            }
            else
            {
                // Any other code below 400, such as 204, is reported as a failure; request.error
                // may be null in this case.
                failureCallback?.Invoke(request.responseCode, request.error);
            }                               
        }
    }

    /// <summary>
    /// Downloads the small file. 
    /// </summary>
    /// <param name="URL">URL of file you want the download.</param>
    public void DownloadSmallFile(string URL, Action<string> OnSuccessfullFileDownload = null)
    {

        if (common_infra.Unity.PSPrivacyHelper.Instance.BlockGameplay())
        {
            return;
        }
        StartCoroutine(DownloadFile(URL, OnSuccessfullFileDownload));
    }

    /// <summary>
    /// Downloads the large file.
    /// </summary>
    /// <param name="URL">URL of file you want the download.</param>
    public void DownloadLargeFile(string URL, string fileName, Action OnSuccessfullFileDownload)
    {      
        // Unlike DownloadSmallFile, this has no privacy check and writes straight to the storage
        // path for fileName instead of returning text.
        StartCoroutine(DownloadFile(URL, fileName, OnSuccessfullFileDownload));
    }

    /// <summary>
    /// Download file at URL.
    /// </summary>
    private IEnumerator DownloadFile(string url, Action<string> OnSuccessfullFileDownload = null)
    {
        // The using block disposes the request once the body has been read.
        using (UnityWebRequest www = new UnityWebRequest(url))
        {
            www.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                PSGameUtil.LoggerError(GetType().ToString(), "DownloadFile", www.error);
            }
            else
            {
                byte[] results = www.downloadHandler.data;
                string data = System.Text.Encoding.UTF8.GetString(results);
                // Errors are only logged; the callback runs only on success.
                OnSuccessfullFileDownload?.Invoke(data);
            }
        }
        yield return null;
    }

    private IEnumerator DownloadFile(string URL, string fileName, Action OnSuccessfullFileDownload = null)
    {
        using (UnityWebRequest uwr = new UnityWebRequest(URL, "GET"))
        {
            // DownloadHandlerFile writes the body to
            // PSUtil.GetInternalFilePathForStorage(fileName) as data arrives, and the callback
            // gets no arguments.
            uwr.downloadHandler = new DownloadHandlerFile(PSUtil.GetInternalFilePathForStorage(fileName));
            yield return uwr.SendWebRequest();
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                PSGameUtil.LoggerError(this.GetType().ToString(), "DownloadFile", uwr.error);
            }
            else
            {
                OnSuccessfullFileDownload?.Invoke();
            }
        }
    }

    /// <summary>
    /// Check if Internet is connected.
    /// </summary>
    public static bool IsInternetConnected(bool force = false)
    {
        // Needs Awake to have set conn. Returns the cached value, and a check started by this call
        // updates it only when its ping finishes, so the result can lag by one check.
        conn.RefreshInternetStatus(force);
        return conn.isInternetConnected;
    }

    private void RefreshInternetStatus(bool force = false)
    {
        long now = PSUtil.GetCurrentTimestamp();
        // Pings when forced, when the cached state is offline, or when more than 60 timestamp
        // units have passed since the last check. Example: connected, force=false, 30 units since
        // the last check: no ping, and the cache is reused.
        if ((!force && isInternetConnected) == false || (now - lastInternetChecked > 60))
        {
            StartCoroutine(
                CheckInternet(
                    delegate(bool abc)
                    {
                        if (abc)
                        {
                            PSGameUtil.LoggerUtil("ConnectionWrapper", "Internet connected now");
                            isInternetConnected = true;
                        }
                        else
                        {
                            PSGameUtil.LoggerUtil("ConnectionWrapper", "Internet disconnected now");
                            isInternetConnected = false;
                        }
                    })
            );
            // Recorded when the ping starts, not when it ends, so calls in between start no new
            // ping unless forced or offline.
            lastInternetChecked = now;
        }
    }

    private IEnumerator CheckInternet(Action<bool> done)
    {
        UnityWebRequest webRequest = new UnityWebRequest("https://connectivity.example/core_web/ping");
        yield return webRequest.SendWebRequest();

        // Any error reported by the ping request counts as offline; otherwise the state becomes
        // online.
        if (webRequest.error != null)
        {
            PSGameUtil.LoggerError("ConnectionWrapper", "CheckInternet",
                "IOS : NO internet" + webRequest.error);
            done(false);
        }
        else
        {
            done(true);
        }
    }

    private void OnNativeNetworkRefresh(string data)
    {
        JSONObject dat = new JSONObject(data, -2, false, false);
        // b holds the connected flag reported by the native layer.
        bool nativeConnected = dat.GetField("data").b;
        // The native flag only triggers a forced ping; the cached state changes only from that
        // ping's result.
        if (isInternetConnected != nativeConnected)
        {
            RefreshInternetStatus(true);
        }
    }

    private void SendNetworkErrorTracking(JSONObject requestData, long responseCode = -1, string error = "")
    {
        // While the cached state is offline, errors are not tracked.
        if (!isInternetConnected)
        {
            return;
        }
        string action = "";
        string controller = "";
        if (requestData != null)
        {
            action = requestData.HasField("a") ? requestData.GetField("a").str : "";
            controller = requestData.HasField("c") ? requestData.GetField("c").str : "";
        }
        // Counter fields: controller, error text, action, response code and the internet source
        // reported by PSUtil.
        Track.TrackCounter("network_error", controller, error, action, responseCode.ToString(), PSUtil.GetInternetSource());
    }

    /// <summary>
    /// Returned as an enumerator and not started here, so the caller must run it as a coroutine.
    /// The texture is created readable.
    /// </summary>
    public IEnumerator DownloadTexture(string url, Action<UnityEngine.Texture2D> onTextureDownloadComplete)
    {
        using (var unityWebRequest = new UnityWebRequest(url))
        {
            DownloadHandlerTexture downloadHandlerTexture = new DownloadHandlerTexture(true);
            unityWebRequest.downloadHandler = downloadHandlerTexture;

            yield return unityWebRequest.SendWebRequest();

            if (unityWebRequest.isNetworkError || unityWebRequest.isHttpError)
            {               
                PSGameUtil.LoggerError(this.GetType().ToString(), "DownloadTexture", "Error while downloading the texture for url " + url);
            }
            else
            {
                Texture2D texture = downloadHandlerTexture.texture;
                onTextureDownloadComplete?.Invoke(texture);                
            }
        }
    }

    public void UploadScreenshot(Texture2D tex, string filename, string foldername, UnityAction callback)
    {
        // Not gated by the privacy check; posts a JPG of tex to Constants.GAME_SERVER_UPLOAD with
        // screenshotUpload=true.
        StartCoroutine(ScreenShotUploader(tex, filename, foldername, callback));
    }

    private IEnumerator ScreenShotUploader(Texture2D tex, string filename, string foldername, UnityAction callback)
    {
        WWWForm form = new WWWForm();


        form.AddBinaryData("upload", tex.EncodeToJPG());
        form.AddField("filename", filename);
        form.AddField("folder", foldername);
        form.AddField("screenshotUpload", "true");
        WWW w = new WWW(Constants.GAME_SERVER_UPLOAD, form);
        yield return w;
        if (w.error != null)
        {
            PSGameUtil.LoggerError(GetType().ToString(), "ScreenShotUploader", "Error in uploading screenshot " + filename + "_ " + foldername + " _ " + w.error);
        }
        else
        {
            // The callback runs only after an upload without error.
            if (callback != null)
            {
                callback.Invoke();
            }
        }
    }
}
