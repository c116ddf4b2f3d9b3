// Stand-in for the Firebase Unity SDK (Google): Authentication. Nobody is signed in, and a sign-in answers canceled.
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class Credential
    {
        internal Credential(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
    }

    public static class OAuthProvider
    {
        public static Credential GetCredential(string providerId, string idToken, string rawNonce, string accessToken)
        {
            return new Credential(providerId);
        }
    }

    public class FirebaseUser
    {
        public string UserId { get; internal set; }
    }

    public sealed class FirebaseAuth
    {
        private static FirebaseAuth defaultInstance;

        public static FirebaseAuth DefaultInstance
        {
            get { return defaultInstance ?? (defaultInstance = new FirebaseAuth()); }
        }

        public FirebaseUser CurrentUser
        {
            get { return null; }
        }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            var source = new TaskCompletionSource<FirebaseUser>();
            source.SetCanceled();
            return source.Task;
        }
    }
}
