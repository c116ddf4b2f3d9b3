// Stand-in for the ironSource (LevelPlay 7.x) Unity SDK and its Ad Quality plugin: a plain ad service. After init,
// rewarded video loads by itself; loadInterstitial/loadBanner load on request. A load becomes ready after a short
// simulated time; a show raises opened (and show succeeded) at once and closed when the ad has run, a rewarded show
// also raises the reward for its placement first. Events come on the main thread from the engine's loop. No
// revenue is reported (no ad network answers here).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IronSourceAdUnits
{
    public static string REWARDED_VIDEO
    {
        get { return "rewardedvideo"; }
    }

    public static string INTERSTITIAL
    {
        get { return "interstitial"; }
    }

    public static string BANNER
    {
        get { return "banner"; }
    }
}

public enum IronSourceBannerPosition
{
    TOP = 1,
    BOTTOM = 2,
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize SMART = new IronSourceBannerSize();

    private IronSourceBannerSize()
    {
    }
}

public class IronSourceSegment
{
    public string segmentName;
    public Dictionary<string, string> customs = new Dictionary<string, string>();
}

public class IronSourceError
{
    public IronSourceError(int errorCode, string errorDescription)
    {
        Code = errorCode;
        Description = errorDescription;
    }

    public int Code { get; }

    public string Description { get; }

    public override string ToString()
    {
        return Code + " : " + Description;
    }
}

public class IronSourceAdInfo
{
    /// <summary>Revenue of the ad; unknown here.</summary>
    public double? revenue { get; }
}

public class IronSourcePlacement
{
    internal IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        PlacementName = placementName;
        RewardName = rewardName;
        RewardAmount = rewardAmount;
    }

    public string PlacementName { get; }

    public string RewardName { get; }

    public int RewardAmount { get; }

    public override string ToString()
    {
        return PlacementName + " : " + RewardName + " : " + RewardAmount;
    }
}

public class IronSourceImpressionData
{
    public string auctionId;
    public string adUnit;
    public string adNetwork;
    public string instanceName;
    public string instanceId;
    public string segmentName;
    public string encryptedCPM;
    public double? revenue;
}

public static class IronSourceEvents
{
    /// <summary>
    /// Never raised in this stub, while the real SDK raises it for each ad impression.
    /// </summary>
    public static event Action<IronSourceImpressionData> onImpressionSuccessEvent;
}

public static class IronSourceRewardedVideoEvents
{
    public static event Action<IronSourceAdInfo> onAdOpenedEvent;
    public static event Action<IronSourceAdInfo> onAdClosedEvent;
    public static event Action<IronSourceAdInfo> onAdAvailableEvent;
    public static event Action onAdUnavailableEvent;
    public static event Action<IronSourceError, IronSourceAdInfo> onAdShowFailedEvent;
    public static event Action<IronSourceError> onAdLoadFailedEvent;
    public static event Action<IronSourcePlacement, IronSourceAdInfo> onAdRewardedEvent;
    public static event Action<IronSourcePlacement, IronSourceAdInfo> onAdClickedEvent;

    internal static void Opened(IronSourceAdInfo info) => onAdOpenedEvent?.Invoke(info);

    internal static void Closed(IronSourceAdInfo info) => onAdClosedEvent?.Invoke(info);

    internal static void Available(IronSourceAdInfo info) => onAdAvailableEvent?.Invoke(info);

    internal static void Unavailable() => onAdUnavailableEvent?.Invoke();

    internal static void ShowFailed(IronSourceError error, IronSourceAdInfo info) => onAdShowFailedEvent?.Invoke(error, info);

    internal static void Rewarded(IronSourcePlacement placement, IronSourceAdInfo info) => onAdRewardedEvent?.Invoke(placement, info);
}

public static class IronSourceInterstitialEvents
{
    public static event Action<IronSourceAdInfo> onAdReadyEvent;
    public static event Action<IronSourceError> onAdLoadFailedEvent;
    public static event Action<IronSourceAdInfo> onAdOpenedEvent;
    public static event Action<IronSourceAdInfo> onAdClosedEvent;
    public static event Action<IronSourceAdInfo> onAdShowSucceededEvent;
    public static event Action<IronSourceError, IronSourceAdInfo> onAdShowFailedEvent;
    public static event Action<IronSourceAdInfo> onAdClickedEvent;

    internal static void Ready(IronSourceAdInfo info) => onAdReadyEvent?.Invoke(info);

    internal static void Opened(IronSourceAdInfo info) => onAdOpenedEvent?.Invoke(info);

    internal static void Closed(IronSourceAdInfo info) => onAdClosedEvent?.Invoke(info);

    internal static void ShowSucceeded(IronSourceAdInfo info) => onAdShowSucceededEvent?.Invoke(info);

    internal static void ShowFailed(IronSourceError error, IronSourceAdInfo info) => onAdShowFailedEvent?.Invoke(error, info);
}

public static class IronSourceBannerEvents
{
    public static event Action<IronSourceAdInfo> onAdLoadedEvent;
    public static event Action<IronSourceError> onAdLoadFailedEvent;
    public static event Action<IronSourceAdInfo> onAdClickedEvent;
    public static event Action<IronSourceAdInfo> onAdScreenPresentedEvent;
    public static event Action<IronSourceAdInfo> onAdScreenDismissedEvent;
    public static event Action<IronSourceAdInfo> onAdLeftApplicationEvent;

    internal static void Loaded(IronSourceAdInfo info) => onAdLoadedEvent?.Invoke(info);
}

public class IronSource
{
    /// <summary>Simulated seconds an ad takes to load.</summary>
    internal const float LoadSeconds = 2f;

    /// <summary>Simulated seconds a full-screen ad stays on screen before it is closed.</summary>
    internal const float ShowSeconds = 1f;

    private static IronSource agent;

    private readonly HashSet<string> initializedUnits = new HashSet<string>();
    private bool rewardedAvailable;
    private bool rewardedLoading;
    private bool interstitialReady;
    private bool interstitialLoading;
    private bool bannerLoading;
    private int bannerRequest;

    private IronSource()
    {
        SdkLoop.Restarted += () =>
        {
            initializedUnits.Clear();
            rewardedAvailable = rewardedLoading = interstitialReady = interstitialLoading = bannerLoading = false;
        };
    }

    public static IronSource Agent
    {
        get { return agent ?? (agent = new IronSource()); }
    }

    public void init(string appKey, params string[] adUnits)
    {
        Debug.Log("[IronSource] init " + appKey + " " + string.Join(",", adUnits));

        // The runner is fetched before any state changes: one made again after Engine.Reset clears this agent's state.
        var runner = SdkLoop.Runner;
        foreach (string unit in adUnits)
        {
            if (initializedUnits.Add(unit) && unit == IronSourceAdUnits.REWARDED_VIDEO)
            {
                LoadRewardedVideo();
            }
        }
    }

    public void setSegment(IronSourceSegment segment)
    {
        Debug.Log("[IronSource] setSegment " + segment?.segmentName);
    }

    public void shouldTrackNetworkState(bool track)
    {
    }

    public void onApplicationPause(bool isPaused)
    {
    }

    public void validateIntegration()
    {
        Debug.Log("[IronSource] validateIntegration");
    }

    public void setAdaptersDebug(bool enabled)
    {
    }

    public void setConsent(bool consent)
    {
        Debug.Log("[IronSource] setConsent " + consent);
    }

    public void setMetaData(string key, string value)
    {
        Debug.Log("[IronSource] setMetaData " + key + "=" + value);
    }

    public void setNetworkData(string networkKey, string networkData)
    {
        Debug.Log("[IronSource] setNetworkData " + networkKey);
    }

    public bool isRewardedVideoAvailable()
    {
        return rewardedAvailable;
    }

    public void showRewardedVideo()
    {
        // The placement and its reward are fixed values in this stub, while the real SDK takes
        // them from the placement settings configured for the app.
        const string placementName = "DefaultRewardedVideo";
        var info = new IronSourceAdInfo();
        var runner = SdkLoop.Runner;
        if (!rewardedAvailable)
        {
            runner.Post(() => IronSourceRewardedVideoEvents.ShowFailed(new IronSourceError(509, "Show Fail - No ads to show"), info));
            return;
        }

        rewardedAvailable = false;
        runner.Post(() =>
        {
            IronSourceRewardedVideoEvents.Opened(info);
            IronSourceRewardedVideoEvents.Unavailable();
        });
        runner.After(ShowSeconds, () =>
        {
            IronSourceRewardedVideoEvents.Rewarded(new IronSourcePlacement(placementName, "Virtual Item", 1), info);
            IronSourceRewardedVideoEvents.Closed(info);
            LoadRewardedVideo();
        });
    }

    public void loadInterstitial()
    {
        var runner = SdkLoop.Runner;
        if (interstitialReady || interstitialLoading)
        {
            return;
        }

        interstitialLoading = true;
        runner.After(LoadSeconds, () =>
        {
            interstitialLoading = false;
            interstitialReady = true;
            IronSourceInterstitialEvents.Ready(new IronSourceAdInfo());
        });
    }

    public bool isInterstitialReady()
    {
        return interstitialReady;
    }

    public void showInterstitial()
    {
        var info = new IronSourceAdInfo();
        var runner = SdkLoop.Runner;
        if (!interstitialReady)
        {
            runner.Post(() => IronSourceInterstitialEvents.ShowFailed(new IronSourceError(509, "Show Fail - No ads to show"), info));
            return;
        }

        interstitialReady = false;
        runner.Post(() =>
        {
            IronSourceInterstitialEvents.Opened(info);
            IronSourceInterstitialEvents.ShowSucceeded(info);
        });
        runner.After(ShowSeconds, () => IronSourceInterstitialEvents.Closed(info));
    }

    /// <summary>Loads a banner; it is shown as soon as it has loaded.</summary>
    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        // The size and position arguments are ignored, and no banner is ever drawn; only the
        // loaded event is raised.
        var runner = SdkLoop.Runner;
        if (bannerLoading)
        {
            return;
        }

        bannerLoading = true;
        int request = ++bannerRequest;
        runner.After(LoadSeconds, () =>
        {
            if (request != bannerRequest)
            {
                return;
            }

            bannerLoading = false;
            IronSourceBannerEvents.Loaded(new IronSourceAdInfo());
        });
    }

    public void displayBanner()
    {
    }

    public void hideBanner()
    {
    }

    public void destroyBanner()
    {
        bannerRequest++;
        bannerLoading = false;
    }

    private void LoadRewardedVideo()
    {
        var runner = SdkLoop.Runner;
        if (rewardedAvailable || rewardedLoading)
        {
            return;
        }

        rewardedLoading = true;
        runner.After(LoadSeconds, () =>
        {
            rewardedLoading = false;
            rewardedAvailable = true;
            IronSourceRewardedVideoEvents.Available(new IronSourceAdInfo());
        });
    }
}

public class ISAdQualityConfig
{
    public string UserId { get; set; }
}

public static class IronSourceAdQuality
{
    public static void Initialize(string appKey)
    {
        Debug.Log("[IronSourceAdQuality] Initialize " + appKey);
    }

    public static void Initialize(string appKey, ISAdQualityConfig config)
    {
        Debug.Log("[IronSourceAdQuality] Initialize " + appKey + " userId=" + config?.UserId);
    }
}
