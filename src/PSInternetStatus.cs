/*
 * Tracks whether the device is online by polling, raises an event when connectivity comes back,
 * and acts as a registered game data manager whose server sync is a ping. Polling stops once every
 * entity has synced.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class PSInternetStatus : BaseMonoGameDataManager {

    public static PSInternetStatus instance;
    private bool internetAvailable = true;

    private void Awake() {
        instance = this;
        // First check after 5 seconds, then every 10 seconds, invoked by method name.
        InvokeRepeating("CheckForInternet", 5f, 10f);
    }

    public bool InternetAvailable {
        get {
            return internetAvailable;
        }
        set {
            // With value true this reads (!internetAvailable) == true, so the event fires only on
            // a change from offline to online, not on repeated true values.
            if (value && !internetAvailable == value) {
                PSEngineEvents.RaiseOnInternetConnected(true);
            }
            internetAvailable = value;
        }
    }

    public bool CheckForInternet() {

        if (PSJobManager.AllEntitiesSynced) {
            CancelInvoke("CheckForInternet");
            return true;
        } else {
            InternetAvailable = ConnectionWrapper.IsInternetConnected(false);
            return InternetAvailable;
        }

    }

    private IEnumerator CheckForInternetConnection(System.Action<bool> done) {
        UnityWebRequest webRequest = new UnityWebRequest("https://server.example/core_web/ping");
        yield return webRequest.SendWebRequest();
        if (webRequest.error != null) {
            Debug.LogWarning("IOS : NO internet" + webRequest.error);
            done(false);
        } else
            done(true);
    }

    public override void SyncToServer(string action, bool forceSync = false) {
        // Without a sync id and without forceSync no request is sent; the base handler gets an
        // empty string, skipping this class's JSON parsing.
        if (!forceSync && (UserWrapper.Instance == null || string.IsNullOrEmpty(UserWrapper.Instance.SyncId))) {
            base.HandleServerResponse(string.Empty);
        } else {

            JSONObject postJson = new JSONObject();
            postJson.AddField("d", new JSONObject());
            postJson.AddField("c", Constants.NetworkController.user.ToString());
            postJson.AddField("a", "ping");

            ConnectionWrapper.Conn.SendRequest(PSConstants.LOGIN_SERVER_REST, postJson,false);

        }
    }

    public override void HandleServerResponse(string data) {
        base.HandleServerResponse(data);
        JSONObject jsonData = new JSONObject(data);
        // Field "s" is read as a boolean; only success raises the server-time event.
        bool isSuccess = jsonData.GetField("s").b;

        if (isSuccess) {
            TimeManager.RaiseOnServerTimeFetched();
        }

    }

    public void RegisterComponent(List<string> fileNames, PSGameUtil.LoadContentActionType type, string controller, string actionController = "none") {
        PSGameUtil.MapComponentToContent(this, fileNames, type, controller, actionController);
    }
}
