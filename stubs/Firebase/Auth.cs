// Stand-in for the Firebase Unity SDK (Google): Authentication. Nobody is signed in, and a sign-in answers canceled.
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class Credential
    {
    }

    public static class OAuthProvider
    {
        public static Credential GetCredential(string providerId, string idToken, string rawNonce, string accessToken)
        {
            return new Credential();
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
            source.SetCanceled();
            return source.Task;
        }
    }
}
