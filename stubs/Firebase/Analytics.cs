// Stand-in for the Firebase Unity SDK (Google): Analytics and Crashlytics, which log what they are given.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>
        /// A new id is made on each run. The real SDK keeps the app instance id across launches.
        /// </summary>
        private static readonly string instanceId = Guid.NewGuid().ToString("N");

        /// <summary>
        /// These calls only write to the Unity log, as does every call in this file. The real SDK
        /// sends them to Firebase.
        /// </summary>
        public static void LogEvent(string name)
        {
            Debug.Log("[FirebaseAnalytics] LogEvent " + name);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Debug.Log("[FirebaseAnalytics] LogEvent " + name + " " + parameterName + "=" + parameterValue);
        }

        public static void SetUserId(string userId)
        {
            Debug.Log("[FirebaseAnalytics] SetUserId " + userId);
        }

        /// <summary>This app instance's id (made once per process).</summary>
        public static Task<string> GetAnalyticsInstanceIdAsync()
        {
            return Task.FromResult(instanceId);
        }
    }
}

namespace Firebase.Crashlytics
{
    public static class Crashlytics
    {
        public static void Log(string message)
        {
            Debug.Log("[Crashlytics] " + message);
        }

        public static void LogException(Exception exception)
        {
            Debug.Log("[Crashlytics] exception: " + exception);
        }

        public static void SetCustomKey(string key, string value)
        {
            Debug.Log("[Crashlytics] SetCustomKey " + key + "=" + value);
        }

        public static void SetUserId(string identifier)
        {
            Debug.Log("[Crashlytics] SetUserId " + identifier);
        }
    }
}
