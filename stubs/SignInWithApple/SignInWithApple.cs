// Stand-in for the Sign in with Apple Unity plugin (UnityEngine.SignInWithApple): nobody signs in; a login answers
// that it was canceled, and a credential check finds no credential.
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

        public void Login(Callback callback)
        {
            var args = new CallbackArgs { error = "The user canceled the sign-in." };
            SdkLoop.Runner.Post(() => callback(args));
        }

        public void GetCredentialState(string userID, Callback callback)
        {
            var args = new CallbackArgs { credentialState = UserCredentialState.NotFound };
            SdkLoop.Runner.Post(() => callback(args));
        }

        public class CallbackArgs
        {
            public UserCredentialState credentialState;
            public UserInfo userInfo;
            public string error;
        }
    }
}
