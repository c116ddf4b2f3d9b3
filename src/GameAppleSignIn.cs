/*
 * Runs Sign in with Apple and then signs the same Apple identity into Firebase before writing it
 * to the local user profile. DoAppleLogin starts a chain of callbacks. OnLogin stores the Apple
 * user info and id, the credential-state check confirms that id is authorized, and DoFirebaseLogin
 * exchanges the Apple id token for a Firebase credential. On success it invokes the completion
 * delegate, which Awake wires to SendIdServerRequest. _userInfo and _userId carry data between
 * these steps, so OnLogin must set them before later steps read them, and any failure raises the
 * static OnAppleLoginError.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Firebase.Auth;
using UnityEngine;
using UnityEngine.SignInWithApple;

public class GameAppleSignIn : MonoBehaviour {
    private const string PROVIDER_ID = "apple.com";
    
    [SerializeField] private SignInWithApple _signInWithApple;
    private string _userId;
    private UserInfo _userInfo;
    private FirebaseUser _firebaseUser;

    /// <summary>
    /// Its only subscriber is added in Awake, so without Awake a successful Firebase login is not
    /// followed by any profile update.
    /// </summary>
    private Action<UserInfo> OnFirebaseAppleLoginCompleted;

    /// <summary>
    /// Static so listeners need no reference to this component; raised on Apple errors, a
    /// non-authorized credential, Firebase failure or an empty user id.
    /// </summary>
    public static Action OnAppleLoginError;
    private void RaiseOnFirebaseLoginComplete(UserInfo appleUserInfo) {
        OnFirebaseAppleLoginCompleted?.Invoke(appleUserInfo);
    }

    private static void RaiseOnAppleLoginError() {
        OnAppleLoginError?.Invoke();
    }

    private void Awake() {
        OnFirebaseAppleLoginCompleted += SendIdServerRequest;
    }

    private void SendIdServerRequest(UserInfo userInfo) {
        
        if (string.IsNullOrEmpty(_userId)) {
            RaiseOnAppleLoginError();
        }
        else {
            //saving data to user profile
            UserWrapper.Instance.Appleid = _userId;
            UserWrapper.Instance.Name = userInfo.displayName;
            UserWrapper.Instance.Email = userInfo.email;
            UserWrapper.Instance.LoginType = UserWrapper.LoginTypeEnum.LOGIN_TYPE_APPLE;
            // Sync flags are cleared before the restore job starts so every manager syncs again
            // under the newly set Apple identity.
            PSJobManager.ResetSyncComplete();
            PSJobManager.RunJobRestoreProgress(true);
            UserWrapper.Instance.RegisterFirstLaunchKey();  // because at first launch event is false inside user wrapper nothing is invoked Hence manually registering first launch.
            PSGameUtil.RequestSaveContent(UserWrapper.Instance, true);
        }

    }

    public void DoAppleLogin() {
        _signInWithApple.Login(OnLogin);
    }
    
    private async void DoFirebaseLogin() {
        
        //log in with firebase
        FirebaseAuth auth = FirebaseAuth.DefaultInstance;
        // 32 random bytes become a 44-character Base64 string.
        string nonce = CalculateNonce(32);
        Credential credential = OAuthProvider.GetCredential(PROVIDER_ID, _userInfo.idToken, nonce, null);
        var signInTask = auth.SignInWithCredentialAsync(credential);
        // The continuation only logs cancel and fault and returns normally in both cases, so
        // firebaseTask itself completes either way and the real outcome must be read from
        // signInTask after the await.
        var firebaseTask = signInTask.ContinueWith(task => {
            if (task.IsCanceled) {

                PSGameUtil.LoggerError("GameAppleSignIn", "DoFirebaseLogin", "SignInWithCredentialAsync was canceled.");
                return;
            }

            if (task.IsFaulted) {
                PSGameUtil.LoggerError("GameAppleSignIn", "DoFirebaseLogin", "SignInWithCredentialAsync encountered an error: " + task.Exception);
                return;
            }

            FirebaseUser firebaseUser = task.Result;
        });

        await firebaseTask;


        if (signInTask.IsCompleted && !signInTask.IsCanceled && !signInTask.IsFaulted) {
            RaiseOnFirebaseLoginComplete(_userInfo);
        } else {
            PSGameUtil.LoggerError("GameAppleSignIn", "DoFirebaseLogin", "Apple signin task with firebase failed");
            RaiseOnAppleLoginError();
        }


     }

    private void GetCredentialStatus() {
        _signInWithApple.GetCredentialState(_userId, OnCredentialState);
    }

    private void OnCredentialState(SignInWithApple.CallbackArgs args) {
        
        // Errors are only logged here; whether Firebase login goes ahead depends solely on
        // credentialState.
        if (args.error != null) {
            PSGameUtil.LoggerError("GameAppleSignIn", "OnCredentialState", "Errors occurred: " + args.error);
        }
        if (args.credentialState == UserCredentialState.Authorized) {
            DoFirebaseLogin();
            
        } else {
            RaiseOnAppleLoginError();
        }
    }

    private void OnLogin(SignInWithApple.CallbackArgs args) {
        
        if (args.error != null) {
            PSGameUtil.LoggerError("GameAppleSignIn", "OnLogin", "Errors occurred: " + args.error);
            RaiseOnAppleLoginError();
        } else {
            UserInfo userInfo = args.userInfo;
            
            _userInfo = args.userInfo;
            _userId = userInfo.userId;
            
            GetCredentialStatus();
            
        }
    }
    
    private static string CalculateNonce(int length) {
        var bytes = new byte[length];
        using (var rng = RandomNumberGenerator.Create()) {
            rng.GetBytes(bytes);
        }

        return Convert.ToBase64String(bytes);
    }
}
