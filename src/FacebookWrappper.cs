/*
 * Connects the game to the Facebook SDK. One scene component starts the SDK, runs the
 * read-permission login, loads the user's profile and granted permissions into UserWrapper, and
 * refreshes the access token when the app resumes. A successful login makes AuthCallback start
 * both FetchUserPermissions and GetUserDetails. A parsed profile raises OnSuccessfullFbDataFetch,
 * and its PostFbDataFetch handler marks the login type, restarts progress restore, then waits for
 * onLoginFlowComplete to grant the one-time connect reward. Static members reach instance state
 * through Wrappper, so Awake must have run before Login or any callback fires.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FacebookWrappper : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance. The static Login and the static
    /// callbacks dereference it, so they need a live component.
    /// </summary>
    public static FacebookWrappper Wrappper;
    public Action OnSuccessfullFbDataFetch;
    /// <summary>
    /// Static event raised by AuthCallback when the login is cancelled or returns an error.
    /// </summary>
    public static Action OnFbLoginError;

    public void RaiseOnSuccessfullFbDataFetch()
    {
        OnSuccessfullFbDataFetch?.Invoke();
    }
    public static void RaiseOnFbLoginError()
    {
        OnFbLoginError?.Invoke();
    }

    /// <summary>
    /// Set by Login for the pending login and read and cleared by GrantCoinsPostSuccessfullLogin
    /// once the login flow completes.
    /// </summary>
    private bool grantCoins = false;

    public bool GrantCoins { get => grantCoins; }

    // Awake function from Unity's MonoBehavior
    void Awake()
    {
        Wrappper = this;

        if (!FB.IsInitialized)
        {
            // Init is asynchronous: InitCallback runs when it finishes, and OnHideUnity runs
            // whenever the SDK shows or hides its UI over the game.
            FB.Init(this.InitCallback, this.OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }

        // Both handlers are removed in OnDestroy, so each component adds them once for its
        // lifetime.
        OnSuccessfullFbDataFetch += PostFbDataFetch;
        PSAppLifecycleEvents.OnApplicationResumed += OnApplicationResume;
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
            FB.Mobile.ShareDialogMode = ShareDialogMode.AUTOMATIC;
            // The existing session can only be checked after a successful init.
            CheckAndFetchUserPermissions();
        }
        else
        {
            PSGameUtil.LoggerError("FacebookWrapper", "InitCallback", "Failed to Initialize the Facebook SDK");
        }
    }

    //Function to check user permissions post successfull facebook connect 
    private void CheckAndFetchUserPermissions()
    {
        if (Util.IsFbLoggedIn())
        {
            // With no stored token, the user gets a refresh attempt instead of a permission fetch.
            if (string.IsNullOrEmpty(UserWrapper.Instance.FbAccessToken))
            {
                CheckAndRefreshAccessToken();
            }
            else
            {
                FetchUserPermissions();
            }
        }
    }

    private void CheckAndRefreshAccessToken()
    {
        if (AccessToken.CurrentAccessToken == null)
            return;

        // Converted to the same timestamp scale as PSUtil.GetCurrentTimestamp so the two values
        // can be compared directly.
        long fbTokenExpiryTime = PSUtil.ConvertToTimestamp(AccessToken.CurrentAccessToken.ExpirationTime);

        // Refreshes only for a logged-in user who has a sync id, and only when the token has
        // expired or no token is stored. For example, an expiry of 100 against a current time of
        // 150 triggers a refresh.
        if (string.IsNullOrEmpty(UserWrapper.Instance.SyncId) == false &&
            Util.IsFbLoggedIn() &&
            (fbTokenExpiryTime < PSUtil.GetCurrentTimestamp() || string.IsNullOrEmpty(UserWrapper.Instance.FbAccessToken)))
        {
            // Passing null makes RefreshAccessToken use RefreshCallback as the completion handler.
            RefreshAccessToken(null);
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    public static void Login(bool grantCoins = false)
    {
        // An existing session returns early: grantCoins is left unchanged, no loading screen is
        // shown and no analytics event is fired.
        if (Util.IsFbLoggedIn())
        {
            return;
        }
        else
        {
            // Kept on the instance so the reward decision lasts until the later login-flow event.
            Wrappper.grantCoins = grantCoins;
            var perms = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(perms, AuthCallback);
            UIController.RaiseOnToggleLoadingScreen(true, "Loading");
            AdjustEventManager.FireAdjustEvent("YOUR_ADJUST_EVENT_TOKEN", "fb_login", null);
        }
    }

    private static void AuthCallback(ILoginResult result)
    {
        // Cancelled is checked before Error. A result that is neither but still has no session is
        // only logged and raises no error event.
        if (result.Cancelled)
        {
            PSGameUtil.LoggerError("FacebookWrapper", "AuthCallback", "Fb login cancelled");
            RaiseOnFbLoginError();
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            PSGameUtil.LoggerError("FacebookWrapper", "AuthCallback", "Fb Login Failure : " + result.Error);
            RaiseOnFbLoginError();
        }
        else
        {
            if (FB.IsLoggedIn)
            {
                // Both requests are sent together. Only the profile callback raises
                // OnSuccessfullFbDataFetch.
                Wrappper.FetchUserPermissions();
                GetUserDetails();
            }
            else
            {
                PSGameUtil.LoggerError("FacebookWrapper", "AuthCallback", "User cancelled login");
            }
        }
    }

    public static void GetUserDetails()
    {
        FB.API("/me?fields=id,name,email,gender,token_for_business", HttpMethod.GET, UserDetailCallback);
    }

    private static void UserDetailCallback(IGraphResult pResult)
    {
        if (pResult.Cancelled)
        {
            PSGameUtil.LoggerError("FacebookWrapper", "UserDetailCallback", "User detail fetch cancelled");
        }
        else if (!string.IsNullOrEmpty(pResult.Error))
        {
            PSGameUtil.LoggerError("FacebookWrapper", "UserDetailCallback", "User detail fetch failed" + pResult.Error);
        }
        else
        {
            // The null test is stricter than the empty check above. An empty-string error reaches
            // this branch but fails here, so nothing is parsed and no event is raised.
            if (pResult.RawResult != null && pResult.RawResult != "" && pResult.Error == null)
            {
                JSONObject userObj = new JSONObject(pResult.RawResult);
                string name = "";
                UserWrapper userWrapper = UserWrapper.Instance;
                // Fields are copied one at a time, so an exception partway through leaves the
                // earlier fields set. Unlike the other fields, name has no HasField guard.
                try
                {
                    if (userObj.HasField("id"))
                    {
                        userWrapper.FbId = userObj.GetField("id").str;
                    }
                    name = userObj.GetField("name").str;
                    userWrapper.Name = name;

                    if (userObj.HasField("email"))
                        userWrapper.Email = userObj.GetField("email").str;

                    if (userObj.HasField("gender"))
                        userWrapper.Gender = userObj.GetField("gender").str;
                    
                    if (userObj.HasField("token_for_business"))
                        userWrapper.Fbbid = userObj.GetField("token_for_business").str;
                }
                catch (Exception e)
                {
                    PSGameUtil.LogException("FacebookWrapper", "UserDetailCallback", "Error in data parsing " + pResult.RawResult, e);
                }
                // Sits after the catch, so it is raised even when parsing threw.
                Wrappper.RaiseOnSuccessfullFbDataFetch();
            }
        }
    }

    public void FetchFbId()
    {
        if (FB.IsInitialized)
        {
            FB.API("/me?fields=id", HttpMethod.GET, FBIdAPIcallback);
        }
        else
        {
            PSGameUtil.LoggerError("FacebookWrapper", "FetchFbId", "facebook not init, cannot fetch fbid");
        }
    }
    /// <summary>
    /// Shared list that OnSuccessfullPermissionFetch appends to and then passes to
    /// UserWrapper.SetFbPermissions.
    /// </summary>
    List<FbPermission> fbPermissionList = new List<FbPermission>();

    void FBIdAPIcallback(IGraphResult pResult)
    {
        if (pResult.RawResult != null && pResult.RawResult != "" &&
                     pResult.Error == null)
        {
            JSONObject userObj = new JSONObject(pResult.RawResult);
            var fbId = "";
            try
            {
                fbId = userObj.GetField("id").str;
            }
            catch (Exception e)
            {
                PSGameUtil.LogException("FacebookWrapper", "FBIdAPIcallback", "Exception in result parsing " + pResult.RawResult, e);
            }
            // If parsing threw, fbId is still empty, and that empty value is stored and saved.
            UserWrapper.Instance.FbId = fbId;
            PSGameUtil.RequestSaveContent(UserWrapper.Instance, true);
        }
        else
        {
            PSGameUtil.LoggerError("FacebookWrapper", "FBIdAPIcallback", "error while fetching data" +  pResult.Error);
        }
    }

    public void RefreshAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
    {
        // When no callback is given, RefreshCallback handles the result.
        if (callback == null)
            callback = RefreshCallback;

        if (Util.IsFbLoggedIn())
        {
            FB.Mobile.RefreshCurrentAccessToken(callback);
        }
        else
        {
            // When the user is not logged in, no refresh is attempted and the friends data sync is
            // requested straight away.
            PSGameUtil.RequestedSyncToServer(FriendsDataManager.FriendsDataManagerInstance, "none");
        }
    }

    private void RefreshCallback(IAccessTokenRefreshResult result)
    {
        try
        {
            if (result.Cancelled)
            {
                PSGameUtil.LoggerError("FacebookWrapper", "RefreshCallback", "token Refresh call is cancelled");
            }
            else
            {
                // The user data is saved only when a token is already stored. The refresh result's
                // own token is not read here.
                if (string.IsNullOrEmpty(UserWrapper.Instance.FbAccessToken) == false)
                {
                    PSGameUtil.RequestSaveContent(UserWrapper.Instance, false);
                }
            }
        }
        catch (Exception ex)
        {
            PSGameUtil.LogException("FacebookWrapper", "RefreshCallback", "Error in refreshing access token: ", ex);
        }
        finally
        {
            // Runs whatever the refresh outcome, so the friends sync is requested just as in the
            // not-logged-in branch of RefreshAccessToken.
            PSGameUtil.RequestedSyncToServer(FriendsDataManager.FriendsDataManagerInstance, "none");
        }
    }

    private void PostFbDataFetch()
    {
        UserWrapper.Instance.LoginType = UserWrapper.LoginTypeEnum.LOGIN_TYPE_FB;
        PSJobManager.ResetSyncComplete();
        PSJobManager.RunJobRestoreProgress(true);
        UserWrapper.Instance.RegisterFirstLaunchKey();

        // LAUNCH_TIME is written only when it is absent, so later logins keep the first stored
        // timestamp. Save flushes PlayerPrefs in either case.
        if (!PlayerPrefs.HasKey("LAUNCH_TIME"))
        {
            PlayerPrefs.SetString("LAUNCH_TIME", PSUtil.GetCurrentTimestamp().ToString());
        }
        PlayerPrefs.Save();

        // The reward handler unsubscribes itself on its first call, so it runs once for each data
        // fetch.
        PSEngineEvents.onLoginFlowComplete += GrantCoinsPostSuccessfullLogin;
    }

    private void FetchUserPermissions()
    {
        FB.API("me/permissions", HttpMethod.GET, OnSuccessfullPermissionFetch);
    }

    private void OnSuccessfullPermissionFetch(IGraphResult result)
    {
        // Only a non-empty body with a null error is parsed. Each entry under data becomes an
        // FbPermission that is appended to the shared list.
        if (!string.IsNullOrEmpty(result.RawResult) &&
            result.Error == null)
        {
            JSONObject dataObj = new JSONObject(result.RawResult);
            JSONObject permissionJsonData = dataObj.GetField("data");
            if (permissionJsonData.list != null && permissionJsonData.list.Count > 0)
            {
                foreach (var entry in permissionJsonData.list)
                {
                    FbPermission fbPermission = new FbPermission();
                    fbPermission.RestoreContent(entry);
                    fbPermissionList.Add(fbPermission);
                }
            }
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            PSGameUtil.LoggerError("FacebookWrapper", "OnSuccessfullPermissionFetch", "Error is  : " + result.Error);
        }
        // The list is passed on even when the request failed, so UserWrapper gets whatever the
        // list already holds.
        UserWrapper.Instance.SetFbPermissions(fbPermissionList);
    }

    private void GrantCoinsPostSuccessfullLogin(params object[] args)
    {
        PSEngineEvents.onLoginFlowComplete -= GrantCoinsPostSuccessfullLogin;
        // Coins are granted only if this login asked for them and the reward has never been
        // collected. Setting the collected flag and saving keeps the reward one-time across
        // sessions.
        if (grantCoins && !Game.GameInstance.FacebookConnectRewardCollected)
        {
            // The type name of the topmost screen is recorded as the source screen of the coin
            // grant.
            string triggerScreen = (PSScreenManager.GetTopMostTweenedScreen()).GetType().ToString();
            Economy.instance.AddCoins(Constants.FB_CONNECT_COINS_COUNT, "earn", "fb_connect", triggerScreen);
            grantCoins = false;
            Game.GameInstance.FacebookConnectRewardCollected = true;
            PSGameUtil.RequestSaveContent(Game.GameInstance, false);
        }
    }

    #region Share Functionality
    public void ShareOnFacebook(string url, string contentTitle = "", string contentDescription = "", string photoURL = "")
    {
        Uri ourURL = new Uri(url);
        // An empty photoURL sends the link without an image. A malformed url makes the Uri
        // constructor throw before anything is shared.
        Uri photoUri = string.IsNullOrEmpty(photoURL) ? null : new Uri(photoURL);
        FB.ShareLink(ourURL, contentTitle, contentDescription, photoUri, this.OnSuccessfullShareComplete);
    }

    private void OnSuccessfullShareComplete(IShareResult result)
    {
    }
    #endregion

#region Events
    private void OnApplicationResume()
    {
        // The token check on resume is skipped until the SDK has finished initializing.
        if (FB.IsInitialized)
        {
            CheckAndRefreshAccessToken();
        }
    }

    private void OnDestroy()
    {
        // Removing the handler from the static resume event stops it from calling a destroyed
        // component.
        OnSuccessfullFbDataFetch -= PostFbDataFetch;
        PSAppLifecycleEvents.OnApplicationResumed -= OnApplicationResume;
    }

#endregion
}
