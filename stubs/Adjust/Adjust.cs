// Stand-in for the Adjust SDK for Unity (com.adjust.sdk, 4.x): the Adjust component, its config and events. It logs
// what it is given; nothing is sent, so no Adjust device id is ever handed out.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production,
    }

    public enum AdjustLogLevel
    {
        Verbose = 1,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
        Suppress,
    }

    public class AdjustConfig
    {
        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
        {
            AppToken = appToken;
            Environment = environment;
        }

        public string AppToken { get; }

        public AdjustEnvironment Environment { get; }

        public AdjustLogLevel LogLevel { get; private set; } = AdjustLogLevel.Info;

        public bool SendInBackground { get; private set; }

        public bool EventBuffering { get; private set; }

        public bool LaunchDeferredDeeplink { get; private set; }

        public bool HasAppSecret { get; private set; }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
            LogLevel = logLevel;
        }

        public void setSendInBackground(bool sendInBackground)
        {
            SendInBackground = sendInBackground;
        }

        public void setEventBufferingEnabled(bool eventBufferingEnabled)
        {
            EventBuffering = eventBufferingEnabled;
        }

        public void setLaunchDeferredDeeplink(bool launchDeferredDeeplink)
        {
            LaunchDeferredDeeplink = launchDeferredDeeplink;
        }

        public void setAppSecret(long secretId, long info1, long info2, long info3, long info4)
        {
            HasAppSecret = true;
        }
    }

    public class AdjustEvent
    {
        public AdjustEvent(string eventToken)
        {
            EventToken = eventToken;
        }

        public string EventToken { get; }

        public List<KeyValuePair<string, string>> PartnerParameters { get; } = new List<KeyValuePair<string, string>>();

        public void addPartnerParameter(string key, string value)
        {
            PartnerParameters.Add(new KeyValuePair<string, string>(key, value));
        }
    }

    /// <summary>The Adjust scene component (settings in serialized fields) and the SDK's static calls.</summary>
    public class Adjust : MonoBehaviour
    {
        public bool startManually = true;
        public string appToken;
        public AdjustEnvironment environment = AdjustEnvironment.Sandbox;
        public AdjustLogLevel logLevel = AdjustLogLevel.Info;
        public bool eventBuffering;
        public bool sendInBackground;
        public bool launchDeferredDeeplink = true;

        public static void start(AdjustConfig adjustConfig)
        {
            Debug.Log("[Adjust] start appToken=" + adjustConfig?.AppToken + " environment=" + adjustConfig?.Environment);
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            string parameters = string.Join(",", adjustEvent.PartnerParameters.ConvertAll(p => p.Key + "=" + p.Value));
            Debug.Log("[Adjust] trackEvent " + adjustEvent.EventToken + " " + parameters);
        }

        /// <summary>The device id Adjust's servers assign; none here, as nothing reaches them.</summary>
        public static string getAdid()
        {
            return null;
        }
    }
}
