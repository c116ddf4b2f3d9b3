// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the SDK initializes, but nobody is logged in: a login
// answers cancelled, and Graph API calls, token refreshes and shares answer an error. Callbacks come on the main
// thread in the engine's next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
    }

    public enum ShareDialogMode
    {
        AUTOMATIC,
    }

    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    public interface IAccessTokenRefreshResult : IResult
    {
    }

    public class AccessToken
    {
        /// <summary>Nobody is logged in, so there is no token.</summary>
        public static AccessToken CurrentAccessToken { get; private set; }

        public string TokenString { get; private set; }

        public DateTime ExpirationTime { get; private set; }
    }

    internal sealed class Result : ILoginResult, IGraphResult, IShareResult, IAccessTokenRefreshResult
    {
        public Result(string error, bool cancelled)
        {
            Error = error;
            Cancelled = cancelled;
        }

        public string Error { get; }

        public bool Cancelled { get; }

        public string RawResult
        {
            get { return null; }
        }
    }

    public static class FB
    {
        static FB()
        {
            SdkLoop.Restarted += () => IsInitialized = false;
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            var runner = SdkLoop.Runner;
            IsInitialized = true;
            Debug.Log("[Facebook] Init");
            if (onInitComplete != null)
            {
                runner.Post(() => onInitComplete());
            }
        }

        public static void ActivateApp()
        {
            Debug.Log("[Facebook] ActivateApp");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Answer(callback, new Result(null, true));
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Answer(callback, new Result("Facebook Graph API is not reachable: nobody is logged in (" + method + " " + query + ")", false));
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Answer(callback, new Result("Facebook sharing is not available: nobody is logged in", false));
        }

        internal static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null)
            {
                SdkLoop.Runner.Post(() => callback(result));
            }
        }

        public static class Mobile
        {
            public static ShareDialogMode ShareDialogMode { get; set; }

            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                Answer(callback, new Result("No access token to refresh: nobody is logged in", false));
            }
        }
    }
}
