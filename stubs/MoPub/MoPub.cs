// Stand-in for the MoPub Unity SDK (MoPub, MoPubBase, MoPubManager events), used only by the game's older ad code: a
// plain ad service like the ironSource stand-in. A requested ad loads after a short simulated time; a show raises
// shown and then dismissed/closed, a rewarded show also raises its reward. Events come on the main thread from the
// engine's loop. No impressions or revenue are reported.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoPubBase
{
    public enum LogLevel
    {
        Info = 30,
        None = 70,
    }

    public enum AdPosition
    {
        TopCenter,
        BottomCenter,
    }

    public enum MaxAdSize
    {
        Width320Height50,
    }

    public class Consent
    {
        public enum Status
        {
            PotentialWhitelist,
            Consented,
        }
    }

    public class MediatedNetwork
    {
        public string AdapterConfigurationClassName { get; set; }

        public Dictionary<string, string> NetworkConfiguration { get; set; }
    }

    public class SupportedNetwork
    {
        public class AdMob : MediatedNetwork
        {
            public AdMob()
            {
                AdapterConfigurationClassName = "com.mopub.mobileads.GooglePlayServicesAdapterConfiguration";
            }
        }
    }

    public struct SdkConfiguration
    {
        public string AdUnitId;
        public bool AllowLegitimateInterest;
        public LogLevel LogLevel;
        public MediatedNetwork[] MediatedNetworks;
    }

    public class ImpressionData
    {
        public string JsonRepresentation { get; set; }

        public string AdGroupId { get; set; }

        public string AdGroupName { get; set; }

        public string AdUnitName { get; set; }

        public string NetworkName { get; set; }

        public string NetworkPlacementId { get; set; }

        public double? PublisherRevenue { get; set; }
    }
}

public static class MoPubManager
{
    public static event Action<string> OnSdkInitializedEvent;
    public static event Action<MoPubBase.Consent.Status, MoPubBase.Consent.Status, bool> OnConsentStatusChangedEvent;
    public static event Action<string, MoPubBase.ImpressionData> OnImpressionTrackedEvent;

    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnAdClickedEvent;
    public static event Action<string> OnAdExpandedEvent;
    public static event Action<string> OnAdCollapsedEvent;

    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnInterstitialExpiredEvent;
    public static event Action<string> OnInterstitialShownEvent;
    public static event Action<string> OnInterstitialClickedEvent;

    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent;
    public static event Action<string> OnRewardedVideoShownEvent;
    public static event Action<string> OnRewardedVideoClickedEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;
    public static event Action<string> OnRewardedVideoLeavingApplicationEvent;

    internal static void SdkInitialized(string adUnitId) => OnSdkInitializedEvent?.Invoke(adUnitId);

    internal static void BannerLoaded(string adUnitId, float height) => OnAdLoadedEvent?.Invoke(adUnitId, height);

    internal static void InterstitialLoaded(string adUnitId) => OnInterstitialLoadedEvent?.Invoke(adUnitId);

    internal static void InterstitialFailed(string adUnitId, string error) => OnInterstitialFailedEvent?.Invoke(adUnitId, error);

    internal static void InterstitialShown(string adUnitId) => OnInterstitialShownEvent?.Invoke(adUnitId);

    internal static void InterstitialDismissed(string adUnitId) => OnInterstitialDismissedEvent?.Invoke(adUnitId);

    internal static void RewardedLoaded(string adUnitId) => OnRewardedVideoLoadedEvent?.Invoke(adUnitId);

    internal static void RewardedFailedToPlay(string adUnitId, string error) => OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, error);

    internal static void RewardedShown(string adUnitId) => OnRewardedVideoShownEvent?.Invoke(adUnitId);

    internal static void RewardedReceived(string adUnitId, string label, float amount) => OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, label, amount);

    internal static void RewardedClosed(string adUnitId) => OnRewardedVideoClosedEvent?.Invoke(adUnitId);
}

public class MoPub : MoPubBase
{
    private static readonly HashSet<string> readyInterstitials = new HashSet<string>();
    private static readonly HashSet<string> readyRewarded = new HashSet<string>();

    static MoPub()
    {
        SdkLoop.Restarted += () =>
        {
            readyInterstitials.Clear();
            readyRewarded.Clear();
        };
    }

    public static void InitializeSdk(SdkConfiguration sdkConfiguration)
    {
        Debug.Log("[MoPub] InitializeSdk " + sdkConfiguration.AdUnitId);
        string adUnitId = sdkConfiguration.AdUnitId;
        // Only the initialized event is raised; consent-change and impression events are never
        // raised in this stub.
        SdkLoop.Runner.Post(() => MoPubManager.SdkInitialized(adUnitId));
    }

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds)
    {
    }

    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds)
    {
    }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
    }

    /// <summary>Loads a banner; it is shown as soon as it has loaded.</summary>
    public static void RequestBanner(string adUnitId, AdPosition position, MaxAdSize maxAdSize = MaxAdSize.Width320Height50, string keywords = "", string userDataKeywords = "")
    {
        // The position, size and keywords are ignored, the reported height is always 50, and
        // nothing is drawn; DestroyBanner does not stop a pending load from raising this event.
        SdkLoop.Runner.After(IronSource.LoadSeconds, () => MoPubManager.BannerLoaded(adUnitId, 50f));
    }

    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
    }

    public static void DestroyBanner(string adUnitId)
    {
    }

    public static void RequestInterstitialAd(string adUnitId, string keywords = "", string userDataKeywords = "")
    {
        SdkLoop.Runner.After(IronSource.LoadSeconds, () =>
        {
            readyInterstitials.Add(adUnitId);
            MoPubManager.InterstitialLoaded(adUnitId);
        });
    }

    public static bool IsInterstitialReady(string adUnitId)
    {
        return readyInterstitials.Contains(adUnitId);
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        var runner = SdkLoop.Runner;
        if (!readyInterstitials.Remove(adUnitId))
        {
            runner.Post(() => MoPubManager.InterstitialFailed(adUnitId, "No ad to show"));
            return;
        }

        runner.Post(() => MoPubManager.InterstitialShown(adUnitId));
        runner.After(IronSource.ShowSeconds, () => MoPubManager.InterstitialDismissed(adUnitId));
    }

    public static void RequestRewardedVideo(string adUnitId)
    {
        SdkLoop.Runner.After(IronSource.LoadSeconds, () =>
        {
            readyRewarded.Add(adUnitId);
            MoPubManager.RewardedLoaded(adUnitId);
        });
    }

    public static bool HasRewardedVideo(string adUnitId)
    {
        return readyRewarded.Contains(adUnitId);
    }

    public static void ShowRewardedVideo(string adUnitId)
    {
        var runner = SdkLoop.Runner;
        if (!readyRewarded.Remove(adUnitId))
        {
            runner.Post(() => MoPubManager.RewardedFailedToPlay(adUnitId, "No ad to show"));
            return;
        }

        runner.Post(() => MoPubManager.RewardedShown(adUnitId));
        runner.After(IronSource.ShowSeconds, () =>
        {
            // The reward label and amount are fixed at empty and zero here, while the real SDK
            // passes the reward configured for the ad unit.
            MoPubManager.RewardedReceived(adUnitId, string.Empty, 0f);
            MoPubManager.RewardedClosed(adUnitId);
        });
    }

    public static class PartnerApi
    {
        public static void GrantConsent()
        {
            Debug.Log("[MoPub] GrantConsent");
        }

        public static void RevokeConsent()
        {
            Debug.Log("[MoPub] RevokeConsent");
        }
    }
}
