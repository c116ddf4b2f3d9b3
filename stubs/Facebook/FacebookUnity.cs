// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the SDK initializes, but nobody is logged in: a login
// answers cancelled, and Graph API calls, token refreshes and shares answer an error. Only a test's own call to
// FacebookTestHooks.LogInNextAs makes the next login succeed as that user; the Graph API then answers the user's
// fields (/me), the permissions asked at login (me/permissions) and the user's friends that FacebookTestHooks.SetFriends
// gave them (me/friends), and the token refreshes. Callbacks come on the main thread in the
// engine's next frame.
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
        /// <summary>The logged-in user's token; none while nobody is logged in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; internal set; }

        public DateTime ExpirationTime { get; internal set; }
    }

    internal sealed class Result : ILoginResult, IGraphResult, IShareResult, IAccessTokenRefreshResult
    {
        public Result(string error, bool cancelled, string rawResult = null)
        {
            Error = error;
            Cancelled = cancelled;
            RawResult = rawResult;
        }

        public string Error { get; }

        public bool Cancelled { get; }

        public string RawResult { get; }
    }

    public static class FB
    {
        static FB()
        {
            SdkLoop.Restarted += () =>
            {
                IsInitialized = false;
                user = null;
                AccessToken.CurrentAccessToken = null;
            };
        }

        /// <summary>The logged-in user (id, name, email) and the permissions granted at login; null while nobody is.</summary>
        private static Dictionary<string, string> user;
        private static List<string> granted;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return user != null; }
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
            Dictionary<string, string> next = FacebookTestHooks.TakeNext();
            if (next == null)
            {
                Answer(callback, new Result(null, true));
                return;
            }
            user = next;
            granted = new List<string>(permissions ?? new string[0]);
            AccessToken.CurrentAccessToken = new AccessToken { TokenString = Guid.NewGuid().ToString("N"), ExpirationTime = DateTime.UtcNow.AddDays(60) };
            Answer(callback, new Result(null, false));
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            if (user == null)
            {
                Answer(callback, new Result("Facebook Graph API is not reachable: nobody is logged in (" + method + " " + query + ")", false));
                return;
            }
            string path = query.TrimStart('/');
            var answer = new Dictionary<string, object>();
            if (path == "me/permissions")
            {
                answer["data"] = granted.ConvertAll(p => (object)new Dictionary<string, object> { ["permission"] = p, ["status"] = "granted" });
            }
            else if (path == "me/friends")
            {
                answer["data"] = FacebookTestHooks.FriendsOf(user["id"]).ConvertAll(id => (object)new Dictionary<string, object> { ["id"] = id });
            }
            else if (path.StartsWith("me?fields="))
            {
                // The fields asked for that the user has.
                foreach (string field in path.Substring("me?fields=".Length).Split(','))
                {
                    if (user.ContainsKey(field))
                    {
                        answer[field] = user[field];
                    }
                }
            }
            else
            {
                Answer(callback, new Result("Facebook Graph API: unknown query " + query, false));
                return;
            }
            Answer(callback, new Result(null, false, Newtonsoft.Json.JsonConvert.SerializeObject(answer)));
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
                Answer(callback, new Result(user == null ? "No access token to refresh: nobody is logged in" : null, false));
            }
        }
    }

    /// <summary>For tests only: the Facebook stand-in answers every login cancelled unless a test sets its user here; a test sets the users' friends here too.</summary>
    public static class FacebookTestHooks
    {
        private static Dictionary<string, string> next;

        /// <summary>Lets the next login succeed as this Facebook user (once).</summary>
        public static void LogInNextAs(string id, string name, string email)
        {
            next = new Dictionary<string, string> { ["id"] = id, ["name"] = name, ["email"] = email };
        }

        private static readonly Dictionary<string, List<string>> friends = new Dictionary<string, List<string>>();

        /// <summary>Makes these Facebook users (by id) the friends of the user with this id; none has any friends until then.</summary>
        public static void SetFriends(string id, params string[] friendIds)
        {
            friends[id] = new List<string>(friendIds);
        }

        internal static List<string> FriendsOf(string id)
        {
            return friends.TryGetValue(id, out List<string> ids) ? ids : new List<string>();
        }

        internal static Dictionary<string, string> TakeNext()
        {
            Dictionary<string, string> user = next;
            next = null;
            return user;
        }
    }
}
