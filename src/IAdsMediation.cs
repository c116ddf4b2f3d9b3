/*
 * Defines the contract for an ad mediation backend. Callers subscribe through settable Action
 * properties to SDK initialisation, impression tracking and the banner, interstitial and rewarded
 * video lifecycles. They drive the backend through setup, initialisation, request, show, hide and
 * consent methods, and show calls report their outcome through out parameters rather than return
 * values. The mediation backend enum and the ad type enum are declared here too, and the ad type
 * enum's upper-case aliases map onto the same values.
 */
using System;

public interface IBaseAdMediation
{
    Action OnSdkInitialised { get; set; }

    Action<string, string, string, string, string, string, string> OnSuccessfulAdImpressionTracked { get; set; }

    Action<string, string, string, string, string, string, string> OnSendAdTracking { get; set; }

    Action<string> OnBannerAdRequested { get; set; }
    Action<string> OnBannerAdLoaded { get; set; }
    Action<string> OnBannerAdLoadFailed { get; set; }
    Action<string> OnBannerAdClicked { get; set; }
    Action<string> OnBannerAdCollapsed { get; set; }
    Action<string> OnBannerAdExpanded { get; set; }
    Action OnBannerAdScreenPresented { get; set; }
    Action OnBannerAdScreenDismissed { get; set; }
    Action OnBannerAdLeftApplication { get; set; }
    Action<string> OnBannerAdShown { get; set; }
    Action<string, string> OnInterstitialRequested { get; set; }
    Action<string, string> OnInterstitialLoaded { get; set; }
    Action<string, string> OnInterstitialShown { get; set; }
    Action<string, string> OnInterstitialAdLoadFailed { get; set; }
    Action<string> OnInterstitialDismissed { get; set; }
    Action<string> OnInterstitialClicked { get; set; }
    Action<string, string> OnInterstitialAdShowFailed { get; set; }
    Action OnInterstitialAdOpened { get; set; }
    Action<string> OnRewardedVideoRequested { get; set; }
    Action<string> OnRewardedVideoLoaded { get; set; }
    Action<string, string> OnRewardedVideoShown { get; set; }
    Action<string, string> OnRewardedVideoLoadFailed { get; set; }
    Action<string> OnRewardedVideoClosed { get; set; }
    Action<string> OnRewardedVideoClicked { get; set; }
    Action<string, string> OnRewardedVideoAdOpened { get; set; }
    Action<bool> OnRewardedVideoAvailabilityChanged { get; set; }
    Action OnRewardedVideoAdStarted { get; set; }
    Action OnRewardedVideoAdEnded { get; set; }
    Action<string> OnRewardedVideoAdRewarded { get; set; }
    Action<string, string> OnRewardedVideoAdShowFailed { get; set; }

    /// <summary>
    /// config defaults to null, so callers may pass only the environment string.
    /// </summary>
    void SetupConfig(string env, BaseAdMediationConfig config = null);

    /// <summary>
    /// adShown is an out parameter, so every implementation must assign it before returning;
    /// adTypeToShow defaults to a static interstitial.
    /// </summary>
    void ShowInterstitialAd(out bool adShown, AdType adTypeToShow = AdType.StaticInterstitial);

    /// <summary>
    /// All three out flags must be assigned by the implementation, and rvCachingEnabled has no
    /// default, so callers must always supply it.
    /// </summary>
    void ShowRewardedVideoAd(out bool rewardedVideoShown, out bool rewardedBackFillUsed, out bool interstitialShownAsRewarded, bool rvCachingEnabled);

    void ShowBannerAd();

    void InitialiseSDK();

    void HideBannerAd();

    void DestroyBannerAd();

    void UpdateConsent(bool consentGranted);

    /// <summary>
    /// requests a interstitial AD
    /// </summary>
    void RequestInterstitalAd();

    bool CanShowRewardedVideoAd();

    bool CanShowInterstitialAd();

    /// <summary>
    /// All three flags default to false, so callers name each format they want requested.
    /// </summary>
    void RequestAds(bool sendBannerRequest = false, bool sendInterstitialRequest = false, bool sendRewardedRequest = false);
}

public enum MediationType
{
    IronSource
}

public enum AdType
{
    None,
    Banner,
    StaticInterstitial,
    VideoInterstitial,
    Rewarded,
    // Names used by the older ad manager (GamesAdsManager) for the same ad types.
    NONE = None,
    /// <summary>
    /// STATIC and StaticInterstitial share one underlying value, so they compare equal, cannot both
    /// appear as switch cases, and ToString may return either name.
    /// </summary>
    STATIC = StaticInterstitial,
    VIDEO = VideoInterstitial,
}
