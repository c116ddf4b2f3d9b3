// Stand-in for the Sign in with Apple Unity plugin (UnityEngine.SignInWithApple): nobody signs in; a login answers
// that it was canceled, and a credential check finds no credential. Only a test's own call to
// SignInWithAppleTestHooks.LogInNextAs makes the next login succeed as that Apple user, with an id token of its own;
// that user's credential is then authorized.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SignInWithApple
{
    public enum UserCredentialState
    {
        Authorized,
        NotFound,
    }

    public struct UserInfo
    {
        public string userId;
        public string email;
        public string displayName;
        public string idToken;
    }

    public class SignInWithApple : MonoBehaviour
    {
        public delegate void Callback(CallbackArgs args);

        /// <summary>The users signed in on this device, by the id tokens issued to them.</summary>
        private static readonly Dictionary<string, string> signedIn = new Dictionary<string, string>();

        internal static bool Issued(string idToken)
        {
            return idToken != null && signedIn.ContainsKey(idToken);
        }

        public void Login(Callback callback)
        {
            UserInfo? next = SignInWithAppleTestHooks.TakeNext();
            var args = new CallbackArgs { error = "The user canceled the sign-in." };
            if (next != null)
            {
                UserInfo user = next.Value;
                user.idToken = Guid.NewGuid().ToString("N");
                signedIn[user.idToken] = user.userId;
                args = new CallbackArgs { userInfo = user };
            }
            SdkLoop.Runner.Post(() => callback(args));
        }

        public void GetCredentialState(string userID, Callback callback)
        {
            var args = new CallbackArgs { credentialState = signedIn.ContainsValue(userID) ? UserCredentialState.Authorized : UserCredentialState.NotFound };
            SdkLoop.Runner.Post(() => callback(args));
        }

        public class CallbackArgs
        {
            public UserCredentialState credentialState;
            public UserInfo userInfo;
            public string error;
        }
    }

    /// <summary>For tests only: the Sign in with Apple stand-in answers every login canceled unless a test sets its user here.</summary>
    public static class SignInWithAppleTestHooks
    {
        private static UserInfo? next;

        /// <summary>Lets the next login succeed as this Apple user (once).</summary>
        public static void LogInNextAs(string userId, string displayName, string email)
        {
            next = new UserInfo { userId = userId, displayName = displayName, email = email };
        }

        internal static UserInfo? TakeNext()
        {
            UserInfo? user = next;
            next = null;
            return user;
        }
    }
}
