// Stand-in for the Adjust SDK for Unity (com.adjust.sdk, 4.x): the Adjust component, its config and events. It logs
// the start and each event; nothing is sent, so no Adjust device id is ever handed out.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
    }

    public enum AdjustLogLevel
    {
        Info = 3,
        Suppress = 7,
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

        public void setLogLevel(AdjustLogLevel logLevel)
        {
        }

        public void setSendInBackground(bool sendInBackground)
        {
        }

        public void setEventBufferingEnabled(bool eventBufferingEnabled)
        {
        }

        public void setLaunchDeferredDeeplink(bool launchDeferredDeeplink)
        {
        }

        public void setAppSecret(long secretId, long info1, long info2, long info3, long info4)
        {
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
