// Stand-in for Amazon Publisher Services (APS) Unity SDK (AmazonAds): header bidding for the ad mediation. Nothing is
// sent to a bidder, so every bid request answers with no fill after a short simulated time.
using System.Collections.Generic;
using UnityEngine;

namespace AmazonAds
{
    public enum DTBAdNetwork
    {
        IRON_SOURCE,
    }

    public class AdNetworkInfo
    {
        public AdNetworkInfo(DTBAdNetwork adNetwork)
        {
        }
    }

    public class AdResponse
    {
    }

    public class AdError
    {
    }

    public static class Amazon
    {
        private static bool initialized;

        static Amazon()
        {
            SdkLoop.Restarted += () => initialized = false;
        }

        public enum MRAIDPolicy
        {
            CUSTOM,
        }

        /// <summary>
        /// This only records the flag and logs the key. Unlike the APS SDK, nothing is started with
        /// the app key.
        /// </summary>
        public static void Initialize(string appKey)
        {
            initialized = true;
            Debug.Log("[AmazonAds] Initialize " + appKey);
        }

        public static bool IsInitialized()
        {
            return initialized;
        }

        /// <summary>
        /// This setter and the next three have empty bodies, so MRAID, network info, testing and
        /// logging settings have no effect here. The APS SDK applies them.
        /// </summary>
        public static void SetMRAIDSupportedVersions(string[] versions)
        {
        }

        public static void SetMRAIDPolicy(MRAIDPolicy policy)
        {
        }

        public static void SetAdNetworkInfo(AdNetworkInfo adNetworkInfo)
        {
        }

        public static void EnableTesting(bool flag)
        {
        }

        public static void EnableLogging(bool flag)
        {
        }
    }

    public delegate void OnSuccessDelegate(AdResponse response);

    public delegate void OnFailedWithErrorDelegate(AdError adError);

    /// <summary>A bid request for one ad slot; LoadAd answers no fill.</summary>
    public abstract class APSAdRequest
    {
        protected APSAdRequest(int width, int height, string slotId)
        {
        }

        public OnSuccessDelegate onSuccess;
        public OnFailedWithErrorDelegate onFailedWithError;

        public void LoadAd()
        {
            SdkLoop.Runner.After(IronSource.LoadSeconds, () => onFailedWithError?.Invoke(new AdError()));
        }
    }

    public class APSBannerAdRequest : APSAdRequest
    {
        public APSBannerAdRequest(int width, int height, string slotId) : base(width, height, slotId)
        {
        }
    }

    public class APSVideoAdRequest : APSAdRequest
    {
        public APSVideoAdRequest(int width, int height, string slotId) : base(width, height, slotId)
        {
        }
    }

    public static class APSMediationUtils
    {
        public const string APS_IRON_SOURCE_NETWORK_KEY = "APS";

        /// <summary>
        /// adResponse is ignored, so the JSON holds only the slot id. APS builds the network data
        /// from the bid in the response.
        /// </summary>
        public static string GetBannerNetworkData(string slotId, AdResponse adResponse)
        {
            return "{\"banner\":{\"uuid\":\"" + slotId + "\"}}";
        }

        public static string GetInterstitialNetworkData(string slotId, AdResponse adResponse)
        {
            return "{\"interstitial\":{\"uuid\":\"" + slotId + "\"}}";
        }
    }
}
