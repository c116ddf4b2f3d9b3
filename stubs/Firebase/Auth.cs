// Stand-in for the Firebase Unity SDK (Google): Authentication. Nobody is signed in, and a sign-in answers canceled,
// except with an Apple credential whose id token the Sign in with Apple stand-in issued on this device.
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class Credential
    {
        internal string ProviderId;
        internal string IdToken;
    }

    public static class OAuthProvider
    {
        public static Credential GetCredential(string providerId, string idToken, string rawNonce, string accessToken)
        {
            return new Credential { ProviderId = providerId, IdToken = idToken };
        }
    }

    public class FirebaseUser
    {
    }

    public sealed class FirebaseAuth
    {
        private static FirebaseAuth defaultInstance;

        public static FirebaseAuth DefaultInstance
        {
            get { return defaultInstance ?? (defaultInstance = new FirebaseAuth()); }
        }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            var source = new TaskCompletionSource<FirebaseUser>();
            if (credential.ProviderId == "apple.com" && UnityEngine.SignInWithApple.SignInWithApple.Issued(credential.IdToken))
            {
                source.SetResult(new FirebaseUser());
            }
            else
            {
                source.SetCanceled();
            }
            return source.Task;
        }
    }
}
