using System;

/// <summary>
/// Contract between the game client and an ad network adapter; the Action properties are set by the
/// client and invoked by the adapter.
/// </summary>
public interface IBaseAdNetwork
{
    //***************************** Core Adnetwork Events ***************************************
    void SetupConfig(string env, BaseAdNetworkConfig config = null);

    /// <summary>
    /// Callers learn from adShown whether an ad actually appeared, since nothing is shown when the
    /// chosen type is not ready.
    /// </summary>
    void ShowInterstitialAd(out bool adShown, AdType adTypeToShow = AdType.StaticInterstitial);

    /// <summary>
    /// rewardedBackFillUsed tells the caller an interstitial was shown in place of a rewarded
    /// video.
    /// </summary>
    void ShowRewardedVideoAd(out bool rewardedVideoShown, out bool rewardedBackFillUsed);

    void ShowBannerAd();

    void InitialiseSDK();

    void HideBannerAd();

    void DestroyBannerAd();

    void UpdateConsent(bool consentGranted);

    //Invoke methods (No need to implement, used for sending callbacks to client library)
    void RequestInterstitalAd(); //Not a mandatory events, but this callback needs to be made in case of Mopub

    /// <summary>
    /// Arguments in order: tracking source, ad group id, ad group name, ad unit name, network name,
    /// network placement id, eCPM or encrypted CPM.
    /// </summary>
    Action<string, string, string, string, string, string, string> OnSuccessfulAdImpressionTracked { get; set; }

    //********************************* Banner Events *******************************************
    //Invoke methods (No need to implement, used for sending callbacks to client library)
    Action<string> OnBannerAdRequested { get; set; }

    Action<string> OnBannerAdLoaded { get; set; }

    Action<string> OnBannerAdLoadFailed { get; set; }

    Action<string> OnBannerAdClicked { get; set; }

    Action<string> OnBannerAdCollapsed { get; set; } //Not a mandatory event
    Action<string> OnBannerAdExpanded { get; set; } //Not a mandatory event
    Action OnBannerAdScreenPresented { get; set; } //Not a mandatory event
    Action OnBannerAdScreenDismissed { get; set; } //Not a mandatory event
    Action OnBannerAdLeftApplication { get; set; } //Not a mandatory event

    Action<string> OnBannerAdShown { get; set; } //Not a mandatory event

    //********************************* Interstitial Events *******************************************
    //Invoke methods (No need to implement, used for sending callbacks to client library)
    Action<string> OnInterstitialRequested { get; set; }//Not a mandatory events, but this callback needs to be made in case of Mopub

    Action<string> OnInterstitialLoaded { get; set; }

    Action<string> OnInterstitialShown { get; set; }

    Action<string> OnInterstitialAdLoadFailed { get; set; }

    Action<string> OnInterstitialDismissed { get; set; }

    Action<string> OnInterstitialClicked { get; set; }
    Action<string> OnInterstitialAdShowFailed { get; set; } //Not a mandatory event
    Action OnInterstitialAdOpened { get; set; } //Not a mandatory event

    //********************************* Video Events *******************************************

    //Invoke methods (No need to implement, used for sending callbacks to client library)
    Action<string> OnRewardedVideoRequested { get; set; }//Not a mandatory events, but this callback needs to be made in case of Mopub
    Action<string> OnRewardedVideoLoaded { get; set; }
    Action<string> OnRewardedVideoShown { get; set; }

    Action<string> OnRewardedVideoLoadFailed { get; set; }
    Action<string> OnRewardedVideoClosed { get; set; }
    Action<string> OnRewardedVideoClicked { get; set; }
    Action OnRewardedVideoAdOpened { get; set; } //Not a mandatory event
    Action OnRewardedVideoAvailabilityChanged { get; set; } //Not a mandatory event
    Action OnRewardedVideoAdStarted { get; set; } //Not a mandatory event
    Action OnRewardedVideoAdEnded { get; set; } //Not a mandatory event
    Action<string> OnRewardedVideoAdRewarded { get; set; }

    Action<string> OnRewardedVideoAdShowFailed { get; set; } //Not a mandatory event
    /// <summary>
    /// Should agree with ShowRewardedVideoAd: true means that call would show something, possibly a
    /// backfill interstitial.
    /// </summary>
    bool CanShowRewardedVideoAd();
}
