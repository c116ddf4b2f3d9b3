/*
 * Drives the IronSource SDK as a BaseAdMediation. It adds banner, interstitial and rewarded ad
 * components to this GameObject and initializes each unit that IronSourceSegmentConfig enables. It
 * forwards each unit's events to the base class callbacks and also reports them as tracking
 * events. SetupConfig must supply the IronSourceConfig, and AmazonAdNetworkObj must be assigned,
 * before InitialiseSDK, because init reads both. Impression data from the SDK is turned into
 * revenue tracking, and interstitials that were shown in place of a rewarded video are tagged as
 * such. Rewarded show requests fall back to interstitials, or choose between the two by CPM when
 * caching is enabled.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using Obsario.Ads.IronSource.Scripts;
using UnityEngine;
using Debug = UnityEngine.Debug;

#endregion

public class IronSourceAdMediation : BaseAdMediation
{
    #region AdQuality

    /// <summary>
    /// PlayerPrefs key for a stored user id; a non-empty stored value is passed to the Ad Quality
    /// SDK at init.
    /// </summary>
    private const string PREF_AD_QUALITY_USER_ID = "PREF_AD_QUALITY_USER_ID";

    #endregion

    #region clickable_ad_config

    /// <summary>
    /// Metadata keys written in UpdateConsent.
    /// </summary>
    private const string KEY_DO_NOT_SELL = "do_not_sell";

    private const string KEY_IS_CHILD_DIRECTED = "is_child_directed";

    #endregion

    #region variables

    /// <summary>
    /// Segment value from OverrideSegmentName; a non-empty value takes precedence over the config's
    /// segmentName in SetSegmentName.
    /// </summary>
    private string _segmentOverride = "";
    /// <summary>
    /// One-shot custom parameters: SetSegmentName sends one of these and then clears it. When both
    /// are set, only the early cohort flag is sent and the price bucket waits for the next call.
    /// </summary>
    private string _earlyCohortFlag = "";
    private string _priceCeilingBucket = "";
    private IronSourceConfig _ironSourceConfig;
    private IronSourceBannerAd _ironSourceBannerAd;
    private IronSourceInterstitialAd _ironSourceInterstitialAd;
    private IronSourceRewardedAd _ironSourceRewardedAd;
    private bool _isTablet = false;
    /// <summary>
    /// Must be assigned before InitialiseSDK, because InitBannerEvents and InitInterstitialEvents
    /// call GetInitDone on it.
    /// </summary>
    public AmazonAdNetwork.AmazonAdNetwork AmazonAdNetworkObj;
    public AdTypeInitialization AdTypeInitializationObj;
    /// <summary>
    /// Set by ShowRewardedVideoAd when an interstitial stands in for a rewarded video, and cleared
    /// by ShowInterstitialAd. GetImpressionLevelData reads it to append ".w2e" to interstitial
    /// impression sources.
    /// </summary>
    private bool isInterstitialShownAsRewarded = false;
    public Action<string, string> OnBannerImpressionRecieved;
    /// <summary>
    /// Start subscribes SendTrackingToGame, so any call through this delegate, such as the Amazon
    /// init event, becomes an ad tracking event; before Start it has no subscriber.
    /// </summary>
    public Action<string, string, string, string, string, string> FireTrackingInGame;


    #endregion

    #region properties

    public IronSourceInterstitialAd IronSourceInterstitialAd => _ironSourceInterstitialAd;

    /// <summary>
    /// False while no config is set, as well as when showLogs is off.
    /// </summary>
    public bool ShowLogs => _ironSourceConfig?.showLogs == true;

    public IronSourceConfig IronSourceConfig => _ironSourceConfig;

    #endregion

    #region unityfunctions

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

    private void Start()
    {
        IronSourceEvents.onImpressionSuccessEvent += GetImpressionLevelData;
        FireTrackingInGame += SendTrackingToGame;
    }

    /// <summary>
    /// Builds the fields of the impression-level revenue event for every impression the SDK
    /// reports. The banner view tracking runs first, then OnSuccessfulAdImpressionTracked.
    /// </summary>
    private void GetImpressionLevelData(IronSourceImpressionData impressionData)
    {
        if (_ironSourceConfig.showLogs)
            Debug.Log("IronSourceAdMediation: Getting Impression level data and invoking ILRD tracking for the same");

        var sendBannerTracking = false;
        // Stays "0.0" unless the impression carries plain revenue and no encrypted CPM.
        var adRevenue = "0.0";

        var adNetwork = "ironsource_ilrd";
        var adPlacement = impressionData.instanceId ?? "";
        var adUnitName = impressionData.instanceName ?? "";
        var placementName = impressionData.segmentName ?? "";
        // Joins network and unit, e.g. network "x" and unit "banner" give "x.banner".
        var adSource = impressionData.adNetwork + "." + impressionData.adUnit;
        var adId = impressionData.auctionId ?? "";
        var adRevenuePrecision = impressionData.encryptedCPM ?? "";

        // Plain revenue is used only without an encrypted CPM. It is formatted round-trip in the
        // invariant culture, so 0.0123 becomes "0.0123" regardless of device locale, and it fills
        // both the revenue and the precision fields. This case also enables the banner revenue
        // callback.
        if (string.IsNullOrEmpty(adRevenuePrecision) && impressionData.revenue.HasValue)
        {
            sendBannerTracking = true;
            adRevenue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:R}", impressionData.revenue);
            adRevenuePrecision = adRevenue;
        }

        // Case-insensitive through ToLower; e.g. unit "Interstitial" with the flag set gives a
        // source ending in ".interstitial.w2e" style text after the unit name.
        if (impressionData.adUnit.ToLower().Equals("interstitial"))
        {
            if (isInterstitialShownAsRewarded)
            {
                adSource += ".w2e";
            }
        }

        CheckAndSendBannerAdViewTracking(impressionData.adUnit, sendBannerTracking, adRevenue);
        OnSuccessfulAdImpressionTracked?.Invoke(adNetwork, adPlacement, adUnitName, placementName, adSource, adId,
            adRevenuePrecision);
    }

    /// <summary>
    /// Runs only for ad type exactly "banner" (case-sensitive) and only when banners are enabled.
    /// </summary>
    private void CheckAndSendBannerAdViewTracking(string adType, bool revenueReceived, string revenue)
    {
        if (!IronSourceSegmentConfig.BannerTypeInitEnabled) return;
        if (!string.IsNullOrEmpty(adType) && adType.Equals("banner"))
        {
            // Example: LoadTime 1000 and ViewTime 1450 send "450" as the third tracking parameter.
            _ironSourceBannerAd.ViewTime = AdUtils.GetCurrentTimestamp();
            var obsTime = _ironSourceBannerAd.ViewTime - _ironSourceBannerAd.LoadTime;
            SendTrackingToGame("banner", "view", "", "", $"{obsTime}", "");

            // Each banner impression starts a new Amazon banner bid load, but only if the Amazon
            // delegate was chained when the banner events were wired.
            if (IronSourceSegmentConfig.AmazonAdNetworkEnabled)
                _ironSourceBannerAd.LoadAmazonBannerBids?.Invoke();

            // Without plain revenue, only the view is tracked. Exceptions from revenue subscribers
            // are logged here, so the impression callback after this method still runs.
            if (!revenueReceived) return;

            try
            {
                OnBannerImpressionRecieved?.Invoke(adType, revenue);
            }
            catch (Exception e)
            {
                Debug.Log($"Error in sending revenue of impression {e}");
            }
        }
    }


    /// <summary>
    /// Maps six positional parameters to an ad type, an event name and four free parameters under
    /// the fixed experiment id "ad_tracking_is". Callers put error messages in the second free
    /// parameter, times in the third and ad unit ids in the fourth.
    /// </summary>
    private void SendTrackingToGame(string p, string c, string o, string f, string g, string s)
    {
        string experimentId = "ad_tracking_is";
        string ad_type = p;
        string event_name = c;
        string param1 = o;
        string param2 = f;
        string param3 = g;
        string param4 = s;
        OnSendAdTracking?.Invoke(experimentId, ad_type, event_name, param1, param2, param3, param4);
    }

    #endregion

    #region AdMethods

    /// <summary>
    /// The ad components are created first because every Initialize* method uses them. The segment
    /// and network tracking are set before any IronSource.Agent.init call. The units then start in
    /// the order rewarded, interstitial, banner, and _isSdkInitialised is set last, which gates the
    /// banner show, hide and destroy calls.
    /// </summary>
    public override void InitialiseSDK()
    {
        CreateDifferentAdObjects();
        SetSegmentName();
        TrackNetworkState();
        base.InitialiseSDK();
        InitializeRewardedVideo();
        InitializeInterstitial();
        InitializeBanner();
        InitializeAdQualitySDK(_ironSourceConfig.appKeyForAdQuality, _ironSourceConfig.isAdQualityOn);
        _isSdkInitialised = true;
        // With logs on, also validates the SDK integration and turns on adapter debug logs.
        if (_ironSourceConfig.showLogs)
        {
            ValidateInitialisation();
            ToggleDebugLogForAdapters(true);
        }
    }


    /// <summary>
    /// Each Initialize* method returns early when its unit is disabled, leaving that component
    /// created but with no handlers or events wired.
    /// </summary>
    private void InitializeBanner()
    {
        if (!IronSourceSegmentConfig.BannerTypeInitEnabled) return;
        IronSource.Agent.init(_ironSourceConfig.appKey, IronSourceAdUnits.BANNER);
        _ironSourceBannerAd.InitAdHandlers();
        InitBannerEvents();
    }

    private void InitializeInterstitial()
    {
        if (!IronSourceSegmentConfig.InterstitialTypeInitEnabled) return;
        IronSource.Agent.init(_ironSourceConfig.appKey, IronSourceAdUnits.INTERSTITIAL);
        _ironSourceInterstitialAd.InitAdHandlers();
        InitInterstitialEvents();
    }

    private void InitializeRewardedVideo()
    {
        if (!IronSourceSegmentConfig.RewardedVideoTypeInitEnabled) return;
        IronSource.Agent.init(_ironSourceConfig.appKey, IronSourceAdUnits.REWARDED_VIDEO);
        _ironSourceRewardedAd.InitAdHandlers();
        _ironSourceRewardedAd.SetAdRequestTime();
        InitRewardedEvents();
    }

    /// <summary>
    /// Picks the segment value: the override first, then the config's segmentName; with neither set
    /// it returns without calling setSegment. Example: override "B", ecFlag "1" and pcBucket "low"
    /// in custom-param mode send {experimentVariant: B, ecFlag: 1}, clear ecFlag and keep pcBucket
    /// for the next call.
    /// </summary>
    public void SetSegmentName()
    {
        var segmentPropertyName = "";
        if (!string.IsNullOrEmpty(_segmentOverride))
        {
            segmentPropertyName = _segmentOverride;
        }
        else if (!string.IsNullOrEmpty(_ironSourceConfig.segmentName))
        {
            segmentPropertyName = _ironSourceConfig.segmentName;
        }
        else return;

        var segment = new IronSourceSegment();
        if (_ironSourceConfig.useSegmentNameAsCustomParam)
        {
            var customMap = new Dictionary<string, string>
            {
                { "experimentVariant", segmentPropertyName }
            };
            if (!string.IsNullOrEmpty(_earlyCohortFlag))
            {
                customMap.Add("ecFlag", _earlyCohortFlag);
                _earlyCohortFlag = "";
            }
            else if (!string.IsNullOrEmpty(_priceCeilingBucket))
            {
                customMap.Add("pcBucket", _priceCeilingBucket);
                _priceCeilingBucket = "";
            }

            segment.customs = customMap;
        }
        else
        {
            // In this mode no custom map is sent, and any early cohort flag or price bucket stays
            // stored.
            segment.segmentName = segmentPropertyName;
        }

        if (_ironSourceConfig.showLogs)
        {
            // In custom-param mode segmentName is never assigned, so this line shows no segment
            // name there.
            Debug.Log($"IronSourceAdMediation: Segment name is : {segment.segmentName}");
            Debug.Log($"IronSourceAdMediation: Segment property name is : {segmentPropertyName}");
        }

        IronSource.Agent.setSegment(segment);
    }

    private void InitializeAdQualitySDK(string appKey, bool isAdQualityOn = false)
    {
        // Ad Quality starts only when the config enables it; the stored user id is used when
        // present.
        if (!isAdQualityOn) return;
        if (PlayerPrefs.HasKey(PREF_AD_QUALITY_USER_ID) &&
            !string.IsNullOrEmpty(PlayerPrefs.GetString(PREF_AD_QUALITY_USER_ID)))
        {
            var adQualityConfig = new ISAdQualityConfig
            {
                UserId = PlayerPrefs.GetString(PREF_AD_QUALITY_USER_ID)
            };
            IronSourceAdQuality.Initialize(appKey, adQualityConfig);
        }
        else
        {
            IronSourceAdQuality.Initialize(appKey);
        }
    }

    /// <summary>
    /// Takes effect on the next SetSegmentName call, which InitialiseSDK makes; callers can also
    /// call SetSegmentName again after changing it.
    /// </summary>
    public void OverrideSegmentName(string segmentName)
    {
        _segmentOverride = segmentName;
    }

    public void OverrideEarlyCohortFlag(string earlyCohortFlag)
    {
        _earlyCohortFlag = earlyCohortFlag;
    }

    public void OverridePriceCeilingBucket(string priceCeilingBucket)
    {
        _priceCeilingBucket = priceCeilingBucket;
    }

    private void TrackNetworkState()
    {
        IronSource.Agent.shouldTrackNetworkState(true);
    }


    /// <summary>
    /// Runs RequestAdsCoroutine on this MonoBehaviour.
    /// </summary>
    public override void RequestAds(bool sendBannerRequest = false, bool sendInterstitialRequest = false,
        bool sendRewardedRequest = false)
    {
        StartCoroutine(RequestAdsCoroutine(sendBannerRequest, sendInterstitialRequest, sendRewardedRequest));
    }

    private void InitBannerEvents()
    {
        _ironSourceBannerAd.OnAdClickedEvent += BannerAdClicked;
        _ironSourceBannerAd.OnAdFailedEvent += BannerAdFailed;
        _ironSourceBannerAd.OnAdLeftApplication += BannerAdLeftApplication;
        _ironSourceBannerAd.OnAdLoadedEvent += BannerAdLoaded;
        _ironSourceBannerAd.OnAdScreenDismissed += BannerAdScreenDismissed;
        _ironSourceBannerAd.OnAdScreenPresented += BannerAdScreenPresented;
        _ironSourceBannerAd.OnAdShownEvent += BannerAdShown;
        _ironSourceBannerAd.OnAdHided += BannerAdHided;
        _ironSourceBannerAd.OnBannerAdRequested += BannerAdRequested;

        // The Amazon delegate's value is captured now. If Amazon finishes init later, banners
        // never get its bid loads.
        if (AmazonAdNetworkObj.GetInitDone())
        {
            _ironSourceBannerAd.LoadAmazonBannerBids += AmazonAdNetworkObj.LoadAmazonBannerBids;
        }
    }


    private void BannerAdClicked(string obj)
    {
        OnBannerAdClicked?.Invoke(obj);
        SendTrackingToGame("banner", "click", "", "", "", "");
    }

    private void BannerAdFailed(string errorMsg)
    {
        OnBannerAdLoadFailed?.Invoke(errorMsg);
        SendTrackingToGame("banner", "load_fail", "", errorMsg, "", "");
    }

    private void BannerAdLeftApplication()
    {
        OnBannerAdLeftApplication?.Invoke();
    }

    /// <summary>
    /// The time since the request is sent as the third tracking parameter.
    /// </summary>
    private void BannerAdLoaded(string adUnitId, string timeFromRequest)
    {
        OnBannerAdLoaded?.Invoke(adUnitId);
        SendTrackingToGame("banner", "load", "", "", timeFromRequest, "");
    }

    private void BannerAdScreenDismissed()
    {
        OnBannerAdScreenDismissed?.Invoke();
        SendTrackingToGame("banner", "close", "", "", "", "");
    }


    private void BannerAdScreenPresented()
    {
        OnBannerAdScreenPresented?.Invoke();
    }

    private void BannerAdShown(string obj)
    {
        OnBannerAdShown?.Invoke(obj);
    }

    private void BannerAdHided()
    {
        SendTrackingToGame("banner", "hidden", "", "", "", "");
    }

    /// <summary>
    /// The retry attempt is sent as the third tracking parameter.
    /// </summary>
    private void BannerAdRequested(string retryAttempt)
    {
        SendTrackingToGame("banner", "request", "", "", retryAttempt, "");
    }

    private void InitInterstitialEvents()
    {
        _ironSourceInterstitialAd.OnInterstitialRequested += InterstitialRequested;
        _ironSourceInterstitialAd.OnInterstitialLoaded += InterstitialLoaded;
        _ironSourceInterstitialAd.OnInterstitialShown += InterstitialShown;
        _ironSourceInterstitialAd.OnInterstitialAdLoadFailed += InterstitialAdLoadFailed;
        _ironSourceInterstitialAd.OnInterstitialDismissed += InterstitialDismissed;
        _ironSourceInterstitialAd.OnInterstitialClicked += InterstitialClicked;
        _ironSourceInterstitialAd.OnInterstitialAdOpened += InterstitialAdOpened;
        _ironSourceInterstitialAd.OnInterstitialAdShowFailed += InterstitialAdShowFailed;
        _ironSourceInterstitialAd.OnInterstitialAdAvailabilityBeforeShow += InterstitialAdAvailabilityBeforeShow;
        _ironSourceInterstitialAd.OnInterstitialViewRequest += InterstitialViewRequest;

        // Same one-time capture as the banner wiring: only an Amazon init completed before this
        // point links interstitial bid loads.
        if (AmazonAdNetworkObj.GetInitDone())
        {
            _ironSourceInterstitialAd.LoadAmazonVideoInterstitialBids +=
                AmazonAdNetworkObj.LoadAmazonVideoInterstitialBids;
        }
    }

    /// <summary>
    /// The retry number is sent as the third tracking parameter and the ad unit id as the fourth.
    /// </summary>
    private void InterstitialRequested(string adUnitId, string retryNumber)
    {
        OnInterstitialRequested?.Invoke(adUnitId, retryNumber);
        SendTrackingToGame("interstitial", "request", "", "", retryNumber, adUnitId);
    }

    private void InterstitialLoaded(string adUnitId, string timeDiff)
    {
        OnInterstitialLoaded?.Invoke(adUnitId, timeDiff);
        SendTrackingToGame("interstitial", "load", "", "", timeDiff, adUnitId);
    }

    private void InterstitialShown(string adUnitId, string timeDiff)
    {
        OnInterstitialShown?.Invoke(adUnitId, timeDiff);
        SendTrackingToGame("interstitial", "view", "", "", timeDiff, adUnitId);
    }

    private void InterstitialAdLoadFailed(string errorMsg, string timeDiff)
    {
        OnInterstitialAdLoadFailed?.Invoke(errorMsg, timeDiff);
        SendTrackingToGame("interstitial", "load_fail", "", errorMsg, timeDiff, "");
    }

    private void InterstitialDismissed(string adUnitId)
    {
        OnInterstitialDismissed?.Invoke(adUnitId);
        SendTrackingToGame("interstitial", "close", "", "", "", adUnitId);
    }

    private void InterstitialClicked(string adUnitId)
    {
        OnInterstitialClicked?.Invoke(adUnitId);
        SendTrackingToGame("interstitial", "click", "", "", "", adUnitId);
    }

    /// <summary>
    /// The id is dropped because the base callback takes no arguments, and no tracking event is
    /// sent.
    /// </summary>
    private void InterstitialAdOpened(string obj)
    {
        OnInterstitialAdOpened?.Invoke();
    }

    private void InterstitialAdShowFailed(string errorMsg, string timeDiff)
    {
        OnInterstitialAdShowFailed?.Invoke(errorMsg, timeDiff);
        SendTrackingToGame("interstitial", "view_fail", "", errorMsg, timeDiff, "");
    }

    /// <summary>
    /// Reports whether an interstitial was ready when a show was attempted.
    /// </summary>
    private void InterstitialAdAvailabilityBeforeShow(bool isAdAvailable, string timeDiff)
    {
        var adEvent = isAdAvailable ? "available" : "not_available";
        SendTrackingToGame("interstitial", adEvent, "", "", timeDiff, "");
    }

    private void InterstitialViewRequest(string timeDiff)
    {
        SendTrackingToGame("interstitial", "view_request", "", "", timeDiff, "");
    }

    /// <summary>
    /// Rewarded events are tracked under ad type "w2e". RewardedVideoLoadFailed and
    /// RewardedVideoShowFailed each have a one-argument and a two-argument overload; each event's
    /// delegate type picks the overload, and only the two-argument forms send tracking.
    /// </summary>
    private void InitRewardedEvents()
    {
        _ironSourceRewardedAd.OnRewardedVideoClicked += RewardedVideoClicked;
        _ironSourceRewardedAd.OnRewardedVideoAdEnded += RewardedVideoAdEnded;
        _ironSourceRewardedAd.OnRewardedVideoAdOpened += RewardedAdOpened;
        _ironSourceRewardedAd.OnRewardedVideoAdRewarded += RewardedVideoAdRewarded;
        _ironSourceRewardedAd.OnRewardedVideoAvailabilityChanged += RewardedVideoAvailablityChanged;
        _ironSourceRewardedAd.OnRewardedVideoClosedEvent += RewardedVideoClosed;
        _ironSourceRewardedAd.OnRewardedVideoAdStarted += RewardedVideoStarted;
        _ironSourceRewardedAd.OnRewardedVideoLoaded += RewardedVideoLoaded;
        _ironSourceRewardedAd.OnRewardedVideoAdShowFailed += RewardedVideoShowFailed;
        _ironSourceRewardedAd.OnRewardedVideoLoadFailed += RewardedVideoLoadFailed;
        _ironSourceRewardedAd.OnRewardedAdAvailabilityBeforeShow += RewardedVideoAvaialbleBeforeShow;
        _ironSourceRewardedAd.OnRewardedAdViewRequest += RewardedAdViewRequest;
    }

    private void RewardedVideoClicked(string adUnitId)
    {
        OnRewardedVideoClicked?.Invoke(adUnitId);
        SendTrackingToGame("w2e", "click", "", "", "", adUnitId);
    }

    private void RewardedVideoAdEnded()
    {
        OnRewardedVideoAdEnded?.Invoke();
        SendTrackingToGame("w2e", "video_completed", "", "", "", "");
    }

    private void RewardedAdOpened(string adUnitId, string timeDiff)
    {
        OnRewardedVideoAdOpened?.Invoke(adUnitId, timeDiff);
        SendTrackingToGame("w2e", "view", "", "", timeDiff, adUnitId);
    }

    private void RewardedVideoAdRewarded(string obj)
    {
        OnRewardedVideoAdRewarded?.Invoke(obj);
        SendTrackingToGame("w2e", "grant_approved", "", "", "", "");
    }

    private void RewardedVideoAvailablityChanged(bool adAvailaibilityChanged)
    {
        OnRewardedVideoAvailabilityChanged?.Invoke(adAvailaibilityChanged);
    }

    private void RewardedVideoClosed(string adUnitId)
    {
        OnRewardedVideoClosed?.Invoke(adUnitId);
        SendTrackingToGame("w2e", "close", "", "", "", "");
    }

    /// <summary>
    /// Passes an empty error message and moves the SDK argument to the second parameter.
    /// </summary>
    private void RewardedVideoLoadFailed(string obj)
    {
        OnRewardedVideoLoadFailed?.Invoke("", obj);
    }

    private void RewardedVideoShowFailed(string obj)
    {
        OnRewardedVideoAdShowFailed?.Invoke("", obj);
    }

    private void RewardedVideoStarted()
    {
        OnRewardedVideoAdStarted?.Invoke();
    }

    private void RewardedVideoLoaded(string timeDiff)
    {
        OnRewardedVideoLoaded?.Invoke(timeDiff);
        SendTrackingToGame("w2e", "load", "", "", timeDiff, "");
    }


    private void RewardedVideoShowFailed(string errorMsg, string timeDiff)
    {
        OnRewardedVideoAdShowFailed?.Invoke(errorMsg, timeDiff);
        SendTrackingToGame("w2e", "view_fail", "", errorMsg, timeDiff, "");
    }

    private void RewardedVideoLoadFailed(string errorMsg, string timeDiff)
    {
        OnRewardedVideoLoadFailed?.Invoke(errorMsg, timeDiff);
        SendTrackingToGame("w2e", "load_fail", "", errorMsg, timeDiff, "");
    }

    private void RewardedVideoAvaialbleBeforeShow(bool isAdAvailable, string timeDiff)
    {
        var adEvent = isAdAvailable ? "available" : "not_available";
        SendTrackingToGame("w2e", adEvent, "", "", timeDiff, "");
    }

    private void RewardedAdViewRequest(string timeDiff)
    {
        SendTrackingToGame("w2e", "view_request", "", "", timeDiff, "");
    }

    #endregion

    #region ClassMethods

    /// <summary>
    /// Requests an interstitial only when the unit is enabled and asked for, then yields one frame.
    /// </summary>
    private IEnumerator RequestAdsCoroutine(bool sendBannerRequest = false, bool sendInterstitialRequest = false,
        bool sendRewardedRequest = false)
    {
        if (IronSourceSegmentConfig.InterstitialTypeInitEnabled & sendInterstitialRequest)
        {
            _ironSourceInterstitialAd.RequestInterstitial();
        }

        yield return null;
    }

    /// <summary>
    /// Adds the components to this GameObject; must run before any Initialize* or event wiring,
    /// which use them.
    /// </summary>
    private void CreateDifferentAdObjects()
    {
        CreateBannerObj();
        CreateInterObj();
        CreateRewardedObj();
    }

    private void CreateBannerObj()
    {
        _ironSourceBannerAd = gameObject.AddComponent<IronSourceBannerAd>();
        // Only a config value equal to BANNER_AD_POSITION_TOP gives a top banner; any other value
        // gives a bottom banner.
        var bannerPosition = _ironSourceConfig._bannerAdPosition == BANNER_AD_POSITION_TOP
            ? IronSourceBannerPosition.TOP
            : IronSourceBannerPosition.BOTTOM;
        _ironSourceBannerAd.InitBannerAdUnit("", AdType.Banner, 5f, bannerPosition);
    }

    private void CreateInterObj()
    {
        _ironSourceInterstitialAd = gameObject.AddComponent<IronSourceInterstitialAd>();
        _ironSourceInterstitialAd.InitAdUnit("", AdType.StaticInterstitial, 10f, 3600);
    }

    private void CreateRewardedObj()
    {
        _ironSourceRewardedAd = gameObject.AddComponent<IronSourceRewardedAd>();
        _ironSourceRewardedAd.InitAdUnit("", AdType.Rewarded, 10f, 0);
    }

    private void OnAppPause()
    {
        IronSource.Agent.onApplicationPause(true);
    }

    private void OnAppResume()
    {
        IronSource.Agent.onApplicationPause(false);
    }

    public void ValidateInitialisation()
    {
        IronSource.Agent.validateIntegration();
    }

    /// <summary>
    /// Reports true when an enabled rewarded unit is ready, or, failing that, when an enabled
    /// interstitial is ready as backfill. The null checks make it return false before the
    /// components exist.
    /// </summary>
    public override bool CanShowRewardedVideoAd()
    {
        var canShowRv = false;
        if (IronSourceSegmentConfig.RewardedVideoTypeInitEnabled && _ironSourceRewardedAd != null)
        {
            canShowRv = _ironSourceRewardedAd.IsAdReadyToBeShown;
        }

        //RV not available, backfill if interstitial is there
        if (IronSourceSegmentConfig.InterstitialTypeInitEnabled && _ironSourceInterstitialAd != null
                                                                && !canShowRv)
        {
            canShowRv = _ironSourceInterstitialAd.IsAdReadyToBeShown;
        }

        return canShowRv;
    }

    /// <summary>
    /// Chooses which ad to show in place of a rewarded video and reports how. If either unit is
    /// disabled, an enabled and ready interstitial wins (counted as backfill), then a rewarded ad.
    /// With both units enabled, caching on and both ready, the higher CPM wins. A tie, e.g. 12.5
    /// against 12.5, shows the interstitial and sets interstitialShownAsRewarded. Otherwise a
    /// rewarded ad comes first, with interstitial backfill.
    /// </summary>
    public override void ShowRewardedVideoAd(out bool rewardedVideoShown, out bool rewardedBackFillUsed,
        out bool interstitialShownAsRewarded, bool rvCachingEnabled)
    {
        rewardedBackFillUsed = false;
        interstitialShownAsRewarded = false;
        // Cleared before choosing, so a flag left from an earlier show cannot tag this show's
        // impression.
        isInterstitialShownAsRewarded = false;
        if (!IronSourceSegmentConfig.RewardedVideoTypeInitEnabled ||
            !IronSourceSegmentConfig.InterstitialTypeInitEnabled)
        {
            if (IronSourceSegmentConfig.InterstitialTypeInitEnabled
                && _ironSourceInterstitialAd.IsAdReadyToBeShown)
            {
                _ironSourceInterstitialAd.ShowAd();
                rewardedBackFillUsed = true;
                rewardedVideoShown = true;
            }
            else if (IronSourceSegmentConfig.RewardedVideoTypeInitEnabled
                     && _ironSourceRewardedAd.IsAdReadyToBeShown)
            {
                _ironSourceRewardedAd.ShowAd();
                rewardedVideoShown = true;
            }
            else
            {
                rewardedVideoShown = false;
            }

            // Records the backfill for GetImpressionLevelData, which tags the interstitial
            // impression source with ".w2e".
            isInterstitialShownAsRewarded = (rewardedBackFillUsed || interstitialShownAsRewarded);
            return;
        }

        if (rvCachingEnabled && _ironSourceRewardedAd.IsAdReadyToBeShown
                             && _ironSourceInterstitialAd.IsAdReadyToBeShown)
        {
            Debug.Log("IronSource Log: RV Caching: RV: " + _ironSourceRewardedAd.CPM + " IT: " +
                      _ironSourceInterstitialAd.CPM);
            if (_ironSourceRewardedAd.CPM > _ironSourceInterstitialAd.CPM)
            {
                _ironSourceRewardedAd.ShowAd();
            }
            else
            {
                _ironSourceInterstitialAd.ShowAd();
                interstitialShownAsRewarded = true;
            }

            rewardedVideoShown = true;
        }
        else if (_ironSourceRewardedAd.IsAdReadyToBeShown)
        {
            Debug.Log("IronSource Log: RV Caching: RV: " + _ironSourceRewardedAd.CPM);
            _ironSourceRewardedAd.ShowAd();
            rewardedVideoShown = true;
        }
        else if (_ironSourceInterstitialAd.IsAdReadyToBeShown)
        {
            Debug.Log("IronSource Log: RV Caching: IT: " + _ironSourceInterstitialAd.CPM);
            _ironSourceInterstitialAd.ShowAd();
            rewardedVideoShown = true;
            rewardedBackFillUsed = true;
        }
        else
        {
            rewardedVideoShown = false;
        }


        // Either way an interstitial was shown for a rewarded request, so both outcomes set the
        // impression tag.
        isInterstitialShownAsRewarded = (rewardedBackFillUsed || interstitialShownAsRewarded);

    }

    public override void SetupConfig(string env, BaseAdMediationConfig config = null)
    {
        // The base receives only the environment. A config that is not an IronSourceConfig leaves
        // _ironSourceConfig null.
        base.SetupConfig(env);
        _ironSourceConfig = config as IronSourceConfig;
    }

    public override void UpdateConsent(bool consentGranted)
    {
        IronSource.Agent.setConsent(consentGranted);
        // do_not_sell is "true" exactly when consent is denied. The child-directed and Unity Ads
        // COPPA keys are always "false".
        IronSource.Agent.setMetaData(KEY_DO_NOT_SELL, !consentGranted ? "true" : "false");
        IronSource.Agent.setMetaData(KEY_IS_CHILD_DIRECTED, "false");
        IronSource.Agent.setMetaData("UnityAds_coppa", "false");
    }

    /// <summary>
    /// Banner show, hide and destroy do nothing until InitialiseSDK has finished and while banners
    /// are disabled.
    /// </summary>
    public override void ShowBannerAd()
    {
        if (!IronSourceSegmentConfig.BannerTypeInitEnabled) return;
        if (!_isSdkInitialised)

        {
            return;
        }

        _ironSourceBannerAd.ShowAd();
    }

    public override void HideBannerAd()
    {
        if (!IronSourceSegmentConfig.BannerTypeInitEnabled) return;
        if (!_isSdkInitialised)

        {
            return;
        }

        _ironSourceBannerAd.HideAd();
    }

    public override void DestroyBannerAd()
    {
        if (!IronSourceSegmentConfig.BannerTypeInitEnabled) return;
        if (!_isSdkInitialised)

        {
            return;
        }

        _ironSourceBannerAd.DestroyBanner();
    }

    public override void RequestInterstitalAd()
    {
        if (!IronSourceSegmentConfig.InterstitialTypeInitEnabled)
        {
            return;
        }

        _ironSourceInterstitialAd.RequestInterstitial();
    }

    public override void ShowInterstitialAd(out bool adShown, AdType adTypeToShow = AdType.StaticInterstitial)
    {
        // Clears the rewarded tag so this plain interstitial's impression is not marked ".w2e".
        isInterstitialShownAsRewarded = false;
        if (!IronSourceSegmentConfig.InterstitialTypeInitEnabled)
        {
            adShown = false;
            return;
        }

        if (_ironSourceInterstitialAd.IsAdReadyToBeShown)
        {
            _ironSourceInterstitialAd.ShowAd();
            adShown = true;
        }
        else
        {
            // When no interstitial is ready, it reports not shown and starts a new request for a
            // later call.
            adShown = false;

            _ironSourceInterstitialAd.RequestInterstitial();
        }
    }

    private void ToggleDebugLogForAdapters(bool showAdapterDebugLogs = false)
    {
        IronSource.Agent.setAdaptersDebug(showAdapterDebugLogs);
    }

    public override bool CanShowInterstitialAd()
    {
        // Disabled interstitials always report false, whatever the component holds.
        if (!IronSourceSegmentConfig.InterstitialTypeInitEnabled) return false;
        return _ironSourceInterstitialAd.IsAdReadyToBeShown;
    }

    #endregion
}
