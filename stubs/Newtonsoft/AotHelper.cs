// Stand-in for Newtonsoft.Json.Utilities.AotHelper (Newtonsoft.Json-for-Unity AOT helpers). They exist to keep generic
// types alive for ahead-of-time compiled players; on .NET every generic type is made on demand, so there is nothing to do.
namespace Newtonsoft.Json.Utilities
{
    public static class AotHelper
    {
        public static void EnsureType<T>() where T : new()
        {
        }

        public static void EnsureList<T>()
        {
        }

        public static void EnsureDictionary<TKey, TValue>()
        {
        }
    }
}
