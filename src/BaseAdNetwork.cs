/*
 * A MonoBehaviour base class for ad networks. It holds the environment string, an SDK-initialised
 * flag and the timing constants that subclasses pass to their ad units. Its virtual show, hide and
 * request methods default to doing nothing or reporting that no ad was shown. The public Action
 * properties are delegates that client code assigns and a subclass invokes as SDK events arrive.
 */
using UnityEngine;

public class BaseAdNetwork : MonoBehaviour, IBaseAdNetwork
{
    protected const string PROD = "production";
    protected const string STAGING = "staging";

    /// <summary>
    /// Subclasses pass these as the request-delay argument when creating each ad unit; the
    /// receiving component decides their unit.
    /// </summary>
    protected const int REWARDED_AD_REQUEST_DELAY_TIME = 10;
    protected const int BANNER_AD_REQUEST_DELAY_TIME = 5;
    protected const int INTERSTITAIL_AD_REQUEST_DELAY_TIME = 10;

    /// <summary>
    /// Expiry arguments for full-screen units; IronSourceAdNetwork passes
    /// INTERSTITIAL_AD_EXPIRE_INTERVAL to its interstitial unit.
    /// </summary>
    protected const int REWARDED_AD_EXPIRE_INTERVAL = 3600;
    protected const int INTERSTITIAL_AD_EXPIRE_INTERVAL = 3600;

    /// <summary>
    /// Base code never sets this, so it stays false unless a subclass sets it after its SDK
    /// initialisation.
    /// </summary>
    protected bool _isSdkInitialised;



    /// <summary>
    /// The private setter means only SetupConfig here can change it, while subclasses can read it.
    /// </summary>
    protected string _env { get; private set; }

    public bool IsSdkInitialised
    {
        get => _isSdkInitialised;
    }

    /// <summary>
    /// The base ignores config and only stores env, so overrides that need config must keep it
    /// themselves.
    /// </summary>
    public virtual void SetupConfig(string env, BaseAdNetworkConfig config = null)
    {
        this._env = env;
    }

    /// <summary>
    /// Every out parameter must be assigned before return, so the default reports false and shows
    /// nothing.
    /// </summary>
    public virtual void ShowInterstitialAd(out bool adShown, AdType adTypeToShow = AdType.StaticInterstitial)
    {
        adShown = false;
    }

    public virtual void ShowRewardedVideoAd(out bool rewardedVideoShown, out bool backfillUsed)
    {
        rewardedVideoShown = false;
        backfillUsed = false;
    }

    public virtual void ShowBannerAd()
    {
    }

    /// <summary>
    /// Overrides call this so that GetConfig runs as part of their own initialisation.
    /// </summary>
    public virtual void InitialiseSDK()
    {
        GetConfig();
    }

    public virtual void HideBannerAd()
    {
    }

    public virtual void DestroyBannerAd()
    {
    }

    public virtual void UpdateConsent(bool consentGranted)
    {
    }

    public virtual void RequestInterstitalAd()
    {
    }


    /// <summary>
    /// A network that does not override this never reports a rewarded ad as available.
    /// </summary>
    public virtual bool CanShowRewardedVideoAd()
    {
        return false;
    }

    //to send analytics based on if ad Impression is tracked on client side or via SDK
    public System.Action<string, string, string, string, string, string, string>
        OnSuccessfulAdImpressionTracked { get; set; }

    #region BANNER_CALLBACKS

    /// <summary>
    /// These are settable properties, not events, so assigning one replaces any earlier handler;
    /// subclasses invoke them with ?. so an unassigned one is skipped.
    /// </summary>
    public System.Action<string> OnBannerAdRequested { get; set; }
    public System.Action<string> OnBannerAdLoaded { get; set; }
    public System.Action<string> OnBannerAdLoadFailed { get; set; }
    public System.Action<string> OnBannerAdClicked { get; set; }
    public System.Action<string> OnBannerAdCollapsed { get; set; }
    public System.Action<string> OnBannerAdExpanded { get; set; }
    public System.Action OnBannerAdScreenPresented { get; set; }
    public System.Action OnBannerAdScreenDismissed { get; set; }
    public System.Action OnBannerAdLeftApplication { get; set; }
    public System.Action<string> OnBannerAdShown { get; set; }

    #endregion

    #region INTER_CALLBACKS

    public System.Action<string> OnInterstitialRequested { get; set; }
    public System.Action<string> OnInterstitialLoaded { get; set; }
    public System.Action<string> OnInterstitialShown { get; set; }
    public System.Action<string> OnInterstitialAdLoadFailed { get; set; }
    public System.Action<string> OnInterstitialDismissed { get; set; }
    public System.Action<string> OnInterstitialClicked { get; set; }
    public System.Action<string> OnInterstitialAdShowFailed { get; set; }
    public System.Action OnInterstitialAdOpened { get; set; }

    #endregion

    #region REWARDED_CALLBACKS

    public System.Action<string> OnRewardedVideoRequested { get; set; }
    public System.Action<string> OnRewardedVideoLoaded { get; set; }
    public System.Action<string> OnRewardedVideoShown { get; set; }
    public System.Action<string> OnRewardedVideoLoadFailed { get; set; }
    public System.Action<string> OnRewardedVideoClosed { get; set; }
    public System.Action<string> OnRewardedVideoClicked { get; set; }
    public System.Action OnRewardedVideoAdOpened { get; set; }
    public System.Action OnRewardedVideoAvailabilityChanged { get; set; }
    public System.Action OnRewardedVideoAdStarted { get; set; }
    public System.Action OnRewardedVideoAdEnded { get; set; }
    public System.Action<string> OnRewardedVideoAdRewarded { get; set; }
    public System.Action<string> OnRewardedVideoAdShowFailed { get; set; }

    #endregion

    private void GetConfig()
    {
        
    }
}
