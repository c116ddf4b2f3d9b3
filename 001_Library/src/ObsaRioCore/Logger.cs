using UnityEngine;

namespace ObsaRioCore
{
    /// <summary>
    /// Tagged log lines written through the engine's log.
    /// </summary>
    public static class Logger
    {
        public static void Log(string tag, string message)
        {
            Debug.Log("[" + tag + "] " + message);
        }

        public static void LogWarning(string tag, string message)
        {
            Debug.LogWarning("[" + tag + "] " + message);
        }

        public static void LogError(string tag, string message)
        {
            Debug.LogError("[" + tag + "] " + message);
        }
    }
}
