/*
 * Delivers ads through the IronSource SDK. SetupConfig must run first, so that InitialiseSDK can
 * read the app key from the downcast IronSourceConfig. InitialiseSDK adds banner, interstitial and
 * rewarded components to this GameObject, initialises the SDK for all three ad units, marks the
 * network initialised, wires each component's handlers and issues an interstitial request.
 * Component events are relayed one to one to the base class's client delegates. Rewarded playback
 * falls back to a ready interstitial, and Unity pause and resume are forwarded to the SDK.
 */
using System.Collections;

public class IronSourceAdNetwork : BaseAdNetwork
{
    //ANALYTICS 
    private const string TRACK_IRONSOURCE_ILRD = "ironsource_ilrd";
    /// <summary>
    /// Metadata keys written by UpdateConsent.
    /// </summary>
    private const string KEY_DO_NOT_SELL = "do_not_sell";
    private const string KEY_IS_CHILD_DIRECTED = "is_child_directed";
    /// <summary>
    /// InitialiseSDK reads appKey from this, so SetupConfig must first be given an
    /// IronSourceConfig; the as cast leaves it null for any other config type or for none.
    /// </summary>
    private IronSourceConfig _ironSourceConfig;
    /// <summary>
    /// These are created by InitialiseSDK and are null before it runs, so any method that uses them
    /// without checking _isSdkInitialised needs initialisation first.
    /// </summary>
    private IronSourceInterstitialAd _ironSourceInterstitialAd;
    private IronSourceRewardedAd _ironSourceRewardedAd;
    private IronSourceBannerAd _ironSourceBannerAd;

    public IronSourceBannerAd IronSourceBannerAd => this._ironSourceBannerAd;

    /// <summary>
    /// Unity passes true on pause and false on resume, and each value is forwarded to the SDK
    /// through OnAppPause or OnAppResume.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            OnAppPause();
        }
        else
        {
            OnAppResume();
        }
    }

    /// <summary>
    /// This subscription happens in Start, whether or not InitialiseSDK has been called, so
    /// impression data is relayed whenever the SDK raises it.
    /// </summary>
    private void Start()
    {
        IronSourceEvents.onImpressionSuccessEvent += GetImpressionLevelData;
    }

    /// <summary>
    /// Maps the SDK impression data onto the seven-string analytics delegate in this order: tag,
    /// auction id, an empty third argument, ad unit, network, instance id and encrypted CPM.
    /// </summary>
    private void GetImpressionLevelData(IronSourceImpressionData impressionData)
    {
        this.OnSuccessfulAdImpressionTracked?.Invoke(TRACK_IRONSOURCE_ILRD, impressionData.auctionId,
            "", impressionData.adUnit, impressionData.adNetwork, impressionData.instanceId, impressionData.encryptedCPM);
    }

    /// <summary>
    /// The order matters. Components are added first, so that InitAdHandlers and the event wiring
    /// have objects to use. The SDK is then initialised once per ad unit with the same key.
    /// StartCoroutine runs RequestsAds up to its first yield immediately, so the interstitial
    /// request goes out before InitAdNetworkCallbacksForClient wires the client relays.
    /// </summary>
    public override void InitialiseSDK()
    {
        CreateDifferentAdObjects();
        base.InitialiseSDK();
        IronSource.Agent.init(_ironSourceConfig.appKey, IronSourceAdUnits.REWARDED_VIDEO);
        IronSource.Agent.init(_ironSourceConfig.appKey, IronSourceAdUnits.INTERSTITIAL);
        IronSource.Agent.init(_ironSourceConfig.appKey, IronSourceAdUnits.BANNER);
        this._isSdkInitialised = true;
        this._ironSourceBannerAd.InitAdHandlers();
        this._ironSourceInterstitialAd.InitAdHandlers();
        this._ironSourceRewardedAd.InitAdHandlers();
        StartCoroutine(RequestsAds());
        InitAdNetworkCallbacksForClient();
    }

    /// <summary>
    /// Connects component events to the relay methods below, and each relay forwards to the
    /// matching base delegate.
    /// </summary>
    private void InitAdNetworkCallbacksForClient()
    {
        InitBannerEvents();
        InitInterstitialEvents();
        InitRewardedEvents();
    }

    /// <summary>
    /// The component's OnAdFailedEvent feeds OnBannerAdLoadFailed; each of the other handlers maps
    /// to the base delegate of the same meaning.
    /// </summary>
    private void InitBannerEvents()
    {
        _ironSourceBannerAd.OnAdClickedEvent += this.BannerAdClicked;
        _ironSourceBannerAd.OnAdFailedEvent += this.BannerAdFailed;
        _ironSourceBannerAd.OnAdLeftApplication += this.BannerAdLeftApplication;
        _ironSourceBannerAd.OnAdLoadedEvent += this.BannerAdLoaded;
        _ironSourceBannerAd.OnAdScreenDismissed += this.BannerAdScreenDismissed;
        _ironSourceBannerAd.OnAdScreenPresented += this.BannerAdScreenPresented;
        _ironSourceBannerAd.OnAdShownEvent += this.BannerAdShown;
    }

    private void BannerAdClicked(string obj)
    {
        this.OnBannerAdClicked?.Invoke(obj);
    }

    private void BannerAdFailed(string obj)
    {
        this.OnBannerAdLoadFailed?.Invoke(obj);
    }

    private void BannerAdLeftApplication()
    {
        this.OnBannerAdLeftApplication?.Invoke();
    }

    private void BannerAdLoaded(string obj)
    {
        this.OnBannerAdLoaded?.Invoke(obj);
    }

    private void BannerAdScreenDismissed()
    {
        this.OnBannerAdScreenDismissed?.Invoke();
    }

    private void BannerAdScreenPresented()
    {
        this.OnBannerAdScreenPresented?.Invoke();
    }

    private void BannerAdShown(string obj)
    {
        this.OnBannerAdShown?.Invoke(obj);
    }


    private void InitInterstitialEvents()
    {
        _ironSourceInterstitialAd.OnInterstitialRequested += this.InterstitialRequested;
        _ironSourceInterstitialAd.OnInterstitialLoaded += this.InterstitialLoaded;
        _ironSourceInterstitialAd.OnInterstitialShown += this.InterstitialShown;
        _ironSourceInterstitialAd.OnInterstitialAdLoadFailed += this.InterstitialAdLoadFailed;
        _ironSourceInterstitialAd.OnInterstitialDismissed += this.InterstitialDismissed;
        _ironSourceInterstitialAd.OnInterstitialClicked += this.InterstitialClicked;
        _ironSourceInterstitialAd.OnInterstitialAdOpened += this.InterstitialAdOpened;
        _ironSourceInterstitialAd.OnInterstitialAdShowFailed += this.InterstitialAdShowFailed;
    }

    private void InterstitialRequested(string obj)
    {
        this.OnInterstitialRequested?.Invoke(obj);
    }

    private void InterstitialLoaded(string obj)
    {
        this.OnInterstitialLoaded?.Invoke(obj);
    }

    private void InterstitialShown(string obj)
    {
        this.OnInterstitialShown?.Invoke(obj);
    }

    private void InterstitialAdLoadFailed(string obj)
    {
        this.OnInterstitialAdLoadFailed?.Invoke(obj);
    }

    private void InterstitialDismissed(string obj)
    {
        this.OnInterstitialDismissed?.Invoke(obj);
    }

    private void InterstitialClicked(string obj)
    {
        this.OnInterstitialClicked?.Invoke(obj);
    }

    /// <summary>
    /// The string argument is dropped here because the client delegate takes no parameters.
    /// </summary>
    private void InterstitialAdOpened(string obj)
    {
        this.OnInterstitialAdOpened?.Invoke();
    }

    private void InterstitialAdShowFailed(string obj)
    {
        this.OnInterstitialAdShowFailed?.Invoke("");
    }

    /// <summary>
    /// The component's OnRewardedVideoClosedEvent feeds OnRewardedVideoClosed, and
    /// OnRewardedVideoAdOpened is relayed through RewardedAdOpened.
    /// </summary>
    private void InitRewardedEvents()
    {
        _ironSourceRewardedAd.OnRewardedVideoClicked += this.RewardedVideoClicked;
        _ironSourceRewardedAd.OnRewardedVideoShown += this.RewardedVideoShown;
        _ironSourceRewardedAd.OnRewardedVideoAdEnded += this.RewardedVideoAdEnded;
        _ironSourceRewardedAd.OnRewardedVideoAdOpened += this.RewardedAdOpened;
        _ironSourceRewardedAd.OnRewardedVideoAdRewarded += this.RewardedVideoAdRewarded;
        _ironSourceRewardedAd.OnRewardedVideoAvailabilityChanged += this.RewardedVideoAvailablityChanged;
        _ironSourceRewardedAd.OnRewardedVideoClosedEvent += this.RewardedVideoClosed;
        _ironSourceRewardedAd.OnRewardedVideoAdStarted += this.RewardedVideoStarted;
    }

    private void RewardedVideoClicked(string obj)
    {
        this.OnRewardedVideoClicked?.Invoke(obj);
    }

    private void RewardedVideoShown(string obj)
    {
        this.OnRewardedVideoShown?.Invoke(obj);
    }

    private void RewardedVideoAdEnded()
    {
        this.OnRewardedVideoAdEnded?.Invoke();
    }

    private void RewardedAdOpened()
    {
        this.OnRewardedVideoAdOpened?.Invoke();
    }

    private void RewardedVideoAdRewarded(string obj)
    {
        this.OnRewardedVideoAdRewarded?.Invoke(obj);
    }

    private void RewardedVideoAvailablityChanged()
    {
        this.OnRewardedVideoAvailabilityChanged?.Invoke();
    }

    private void RewardedVideoClosed(string obj)
    {
        this.OnRewardedVideoClosed?.Invoke(obj);
    }

    private void RewardedVideoStarted()
    {
        this.OnRewardedVideoAdStarted?.Invoke();
    }

    /// <summary>
    /// Issues one interstitial request and ends after a single frame yield; the rewarded and banner
    /// units get no request here.
    /// </summary>
    IEnumerator RequestsAds()
    {
        _ironSourceInterstitialAd.RequestInterstitial();
        yield return null;
    }

    /// <summary>
    /// Each ad unit is added as a component on this GameObject, so the units share its lifetime.
    /// </summary>
    private void CreateDifferentAdObjects()
    {
        CreateBannerObj();
        CreateInterObj();
        CreateRewardedObj();
    }

    /// <summary>
    /// The banner gets BANNER_AD_REQUEST_DELAY_TIME and a top position; unlike the full-screen
    /// units, it takes no expiry argument.
    /// </summary>
    private void CreateBannerObj()
    {
        _ironSourceBannerAd = gameObject.AddComponent<IronSourceBannerAd>();
        _ironSourceBannerAd.InitBannerAdUnit("", AdType.Banner
            , BANNER_AD_REQUEST_DELAY_TIME, IronSourceBannerPosition.TOP);
    }

    /// <summary>
    /// The interstitial gets a delay of 10 and an expiry of 3600 from the base constants.
    /// </summary>
    private void CreateInterObj()
    {
        _ironSourceInterstitialAd = gameObject.AddComponent<IronSourceInterstitialAd>();
        _ironSourceInterstitialAd.InitAdUnit("", AdType.StaticInterstitial,
            INTERSTITAIL_AD_REQUEST_DELAY_TIME, INTERSTITIAL_AD_EXPIRE_INTERVAL);
    }

    /// <summary>
    /// The rewarded unit gets a delay of 10 and 0 as its expiry argument.
    /// </summary>
    private void CreateRewardedObj()
    {
        _ironSourceRewardedAd = gameObject.AddComponent<IronSourceRewardedAd>();
            _ironSourceRewardedAd.InitAdUnit("", AdType.Rewarded,
            REWARDED_AD_REQUEST_DELAY_TIME, 0);
    }


    private void OnAppPause()
    {
        IronSource.Agent.onApplicationPause(true);
    }

    private void OnAppResume()
    {
        IronSource.Agent.onApplicationPause(false);
    }


    /// <summary>
    /// Asks the SDK to check its own integration; InitialiseSDK does not call this.
    /// </summary>
    public void ValidateInitialisation()
    {
        IronSource.Agent.validateIntegration();
    }

    /// <summary>
    /// Returns true if either component is ready, because ShowRewardedVideoAd can fall back to an
    /// interstitial. For example, if the rewarded unit is not ready and the interstitial is, the
    /// result is true.
    /// </summary>
    public override bool CanShowRewardedVideoAd()
    {
        return _ironSourceRewardedAd.IsAdReadyToBeShown || _ironSourceInterstitialAd.IsAdReadyToBeShown;
    }

    /// <summary>
    /// The rewarded unit is preferred. If only the interstitial is ready, it is shown and both out
    /// values become true; if neither is ready, both are false. "Shown" means ShowAd was called,
    /// not that playback finished.
    /// </summary>
    public override void ShowRewardedVideoAd(out bool rewardedVideoShown, out bool rewardedBackFillUsed)
    {
        rewardedBackFillUsed = false;
        if (_ironSourceRewardedAd.IsAdReadyToBeShown)
        {
            _ironSourceRewardedAd.ShowAd();
            rewardedVideoShown = true;
        }
        else if (_ironSourceInterstitialAd.IsAdReadyToBeShown)
        {
            _ironSourceInterstitialAd.ShowAd();
            rewardedVideoShown = true;
            rewardedBackFillUsed = true;
        }
        else
        {
            rewardedVideoShown = false;
        }
    }

    /// <summary>
    /// Only env goes to the base; the config is downcast and kept here.
    /// </summary>
    public override void SetupConfig(string env, BaseAdNetworkConfig config = null)
    {
        base.SetupConfig(env);
        _ironSourceConfig = config as IronSourceConfig;
    }

    public override void UpdateConsent(bool consentGranted)
    {
        // bool.ToString gives "True" or "False". do_not_sell is the inverse of consentGranted, and
        // is_child_directed is always "False".
        IronSource.Agent.setConsent(consentGranted);
        IronSource.Agent.setMetaData(KEY_DO_NOT_SELL, consentGranted ? false.ToString() : true.ToString());
        IronSource.Agent.setMetaData(KEY_IS_CHILD_DIRECTED, false.ToString());
    }

    /// <summary>
    /// Before InitialiseSDK the banner component does not exist, so this returns without effect.
    /// </summary>
    public override void ShowBannerAd()
    {
        if (!_isSdkInitialised)
        {
            return;
        }

        _ironSourceBannerAd.ShowAd();
    }

    public override void HideBannerAd()
    {
        if (!_isSdkInitialised)
        {
            return;
        }

        _ironSourceBannerAd.HideAd();
    }

    /// <summary>
    /// Needs InitialiseSDK to have run, because there is no _isSdkInitialised guard here.
    /// </summary>
    public override void RequestInterstitalAd()
    {
        _ironSourceInterstitialAd.RequestInterstitial();
    }

    /// <summary>
    /// adTypeToShow is not read: the single interstitial component is shown when ready, and adShown
    /// reports whether ShowAd was called.
    /// </summary>
    public override void ShowInterstitialAd(out bool adShown, AdType adTypeToShow = AdType.StaticInterstitial)
    {
        if (_ironSourceInterstitialAd.IsAdReadyToBeShown)
        {
            _ironSourceInterstitialAd.ShowAd();
            adShown = true;
        }
        else
        {
            adShown = false;
        }
    }
}
