/*
 * Connects the game's generic ad mediation layer to the MoPub SDK through one banner, two
 * interstitial (static and video) and two rewarded ad unit components, all added to this
 * GameObject. SetupConfig stores the staging and production ad unit sets. InitialiseSDK then
 * builds the unit components, loads SDK plugins for their ids and starts SDK initialisation. The
 * SDK's initialised callback hooks each unit's handlers and forwards their events to the base
 * class's client-facing events. RequestAds staggers the first loads, the show methods pick
 * whichever unit is loaded and ready, and impression callbacks are reshaped into a flat revenue
 * record.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class MopubAdMediation : BaseAdMediation
{
    /// <summary>
    /// Keys inside the network configuration dictionaries built in InitialiseSDK.
    /// </summary>
    private const string KEY_INMOBI_ACCOUNT_ID = "accountid";
    private const string KEY_FYBER_APP_ID = "appID";
    private const string KEY_NON_PERSONALISED_ADS = "npa";
    /// <summary>
    /// Used as seconds by RequestAdsCoroutine's WaitForSeconds to space out unit requests, and also
    /// given to each interstitial and rewarded unit as its own request delay.
    /// </summary>
    private const float INITIAL_AD_REQUEST_DELAY = 10;
    /// <summary>
    /// Given to the banner unit as its request delay in place of INITIAL_AD_REQUEST_DELAY.
    /// </summary>
    private const float BANNER_AD_REQUEST_DELAY = 5;
    /// <summary>
    /// Passed to the interstitial and rewarded units as their expiry setting; the banner passes 0
    /// instead.
    /// </summary>
    private const int AD_EXPIRY_DURATION = 3600;
    /// <summary>
    /// Adapter configuration class names handed to the SDK in the mediated network list.
    /// </summary>
    private const string CLASS_FYBER = "com.mopub.mobileads.FyberAdapterConfiguration";
    private const string CLASS_INMOBI = "com.mopub.mobileads.InMobiAdapterConfiguration";
    /// <summary>
    /// Event name passed as the first argument of OnSuccessfulAdImpressionTracked for every
    /// impression.
    /// </summary>
    private const string TRACK_MOPUB_ILRD = "mopub_ilrd";
    /// <summary>
    /// Nested JSON object and field looked up in the raw impression JSON; when both are present,
    /// the field's string replaces publisher_revenue.
    /// </summary>
    private const string KEY_DEMAND_PARTNER_DATA = "demand_partner_data";
    private const string KEY_ENCRYPTED_CPM = "encrypted_cpm";

    /// <summary>
    /// All five unit components are created together in CreateDifferentAdObjects and stay null
    /// until InitialiseSDK runs.
    /// </summary>
    private MopubBannerAd _mopubBannerAd;
    private MopubInterstitialAd _staticMopubInterstitialAd;

    private MopubInterstitialAd _videoMopubInterstitialAd;
    /// <summary>
    /// CanShowRewardedVideoAd and ShowRewardedVideoAd both try V1 first and V2 second.
    /// </summary>
    private MopubRewardedAd _mopubRewardedAdV1;
    private MopubRewardedAd _mopubRewardedAdV2;

    /// <summary>
    /// InitialiseSDK and CreateBannerObj read network ids and the banner position straight from
    /// this, so it must be non-null before they run.
    /// </summary>
    private MopubConfig _mopubConfig;

    public MopubInterstitialAd VideoMopubInterstitialAd
    {
        get { return _videoMopubInterstitialAd; }
    }

    /// <summary>
    /// Every ad unit id lookup picks _stagingConfig when _env equals STAGING and _prodConfig for
    /// any other value.
    /// </summary>
    private MopubAdUnitsConfig _stagingConfig;
    private MopubAdUnitsConfig _prodConfig;


    /// <summary>
    /// The base receives only the environment. The config is kept only if it is a MopubConfig; for
    /// any other type or null, _mopubConfig becomes null and the staging and prod sets are left
    /// unchanged.
    /// </summary>
    public override void SetupConfig(string env, BaseAdMediationConfig config = null)
    {
        base.SetupConfig(env, null);
        _mopubConfig = config as MopubConfig;
        if (_mopubConfig != null)
        {
            _stagingConfig = _mopubConfig._staging;
            _prodConfig = _mopubConfig._prod;
        }
    }

    public override void ShowBannerAd()
    {
        // The ready flag is set only in OnSdkInitializedEvent, so before the SDK reports
        // initialisation, show and hide calls are dropped rather than queued.
        if (!_isSdkInitialised)
        {
            return;
        }

        _mopubBannerAd.ShowAd();
    }

    public override void HideBannerAd()
    {
        if (!_isSdkInitialised)
        {
            return;
        }

        _mopubBannerAd.HideAd();
    }


    /// <summary>
    /// Requires a prior SetupConfig with a MopubConfig, since every step reads its ad unit ids.
    /// Unit components are created and plugins loaded before the SDK starts. The initialised
    /// handler is subscribed before InitializeSdk, so a callback raised during or after that call
    /// finds it attached.
    /// </summary>
    public override void InitialiseSDK()
    {
        CreateDifferentAdObjects();
        LoadDifferentAdTypePlugins();

        MoPubManager.OnSdkInitializedEvent += OnSdkInitializedEvent;
        // The banner ad unit id doubles as the ad unit id the SDK is initialised with.
        string bannerAdUnit = _env == STAGING ? _stagingConfig._bannerAdUnit : _prodConfig._bannerAdUnit;
        MoPubBase.SdkConfiguration sdkConfiguration = new MoPubBase.SdkConfiguration
        {
            AdUnitId = bannerAdUnit,
            MediatedNetworks = new MoPubBase.MediatedNetwork[]
            {
                new MoPubBase.MediatedNetwork
                {
                    AdapterConfigurationClassName = CLASS_INMOBI,
                    NetworkConfiguration = new Dictionary<string, string>
                    {
                        {KEY_INMOBI_ACCOUNT_ID    , _mopubConfig._inMobiAccountId}
                    }
                },
                new MoPubBase.MediatedNetwork
                {
                    AdapterConfigurationClassName = CLASS_FYBER,
                    NetworkConfiguration = new Dictionary<string, string>
                    {
                        {KEY_FYBER_APP_ID    , _mopubConfig._fyberAppId}
                    }
                },
                new MoPubBase.SupportedNetwork.AdMob
                {
                    NetworkConfiguration = new Dictionary<string, string>
                    {
                        {KEY_NON_PERSONALISED_ADS    , "0"}
                    }
                }
            },
            LogLevel = _env == STAGING ? MoPubBase.LogLevel.Info : MoPubBase.LogLevel.None,
            AllowLegitimateInterest        = true
        };

        MoPub.InitializeSdk(sdkConfiguration);
    }

    private void CreateDifferentAdObjects()
    {
        CreateBannerObj();
        CreateInterObj();
        CreateRewardedObj();
    }

    private void CreateBannerObj()
    {
        string bannerAdUnit = _env == STAGING ? _stagingConfig._bannerAdUnit : _prodConfig._bannerAdUnit;
        _mopubBannerAd = gameObject.AddComponent<MopubBannerAd>();

        // Any position value other than BANNER_AD_POSITION_TOP, including an unset one, places the
        // banner at bottom centre.
        MoPubBase.AdPosition adPosition = _mopubConfig._bannerAdPosition == BANNER_AD_POSITION_TOP
            ? MoPubBase.AdPosition.TopCenter
            : MoPubBase.AdPosition.BottomCenter;

        _mopubBannerAd.InitBannerAdUnit(bannerAdUnit, AdType.Banner, BANNER_AD_REQUEST_DELAY, adPosition);
    }

    private void CreateInterObj()
    {
        string staticAdUnit = _env == STAGING
            ? _stagingConfig._staticInterstitialAdUnit
            : _prodConfig._staticInterstitialAdUnit;
        string videoAdUnit = _env == STAGING
            ? _stagingConfig._videoInterstitialAdUnit
            : _prodConfig._videoInterstitialAdUnit;

        // Static and video interstitials are separate components of the same class, told apart
        // only by ad unit id and AdType.
        _staticMopubInterstitialAd = gameObject.AddComponent<MopubInterstitialAd>();
        _staticMopubInterstitialAd.InitAdUnit(staticAdUnit, AdType.StaticInterstitial, INITIAL_AD_REQUEST_DELAY, AD_EXPIRY_DURATION);
        _videoMopubInterstitialAd                    = gameObject.AddComponent<MopubInterstitialAd>();
        _videoMopubInterstitialAd.InitAdUnit(videoAdUnit, AdType.VideoInterstitial, INITIAL_AD_REQUEST_DELAY, AD_EXPIRY_DURATION);
    }

    private void CreateRewardedObj()
    {
        string rewardedAdUnitV1 =
            _env == STAGING ? _stagingConfig._rewardedV1AdUnit : _prodConfig._rewardedV1AdUnit;
        string rewardedAdUnitV2 =
            _env == STAGING ? _stagingConfig._rewardedV2AdUnit : _prodConfig._rewardedV2AdUnit;

        // Both rewarded units share AdType.Rewarded, so ShowRewardedVideoAd can tell interstitial
        // backfill apart from them by type but cannot tell V1 from V2.
        _mopubRewardedAdV1 = gameObject.AddComponent<MopubRewardedAd>();
        _mopubRewardedAdV1.InitAdUnit(rewardedAdUnitV1, AdType.Rewarded, INITIAL_AD_REQUEST_DELAY, AD_EXPIRY_DURATION);
        _mopubRewardedAdV2 = gameObject.AddComponent<MopubRewardedAd>();
        _mopubRewardedAdV2.InitAdUnit(rewardedAdUnitV2, AdType.Rewarded, INITIAL_AD_REQUEST_DELAY, AD_EXPIRY_DURATION);
    }

    /// <summary>
    /// Each load call below gives the SDK the same ids the unit components were built with, grouped
    /// per format.
    /// </summary>
    private void LoadDifferentAdTypePlugins()
    {
        LoadBannerPlugin();
        LoadInterstitialPlugin();
        LoadRewardedPlugin();
    }

    private void LoadBannerPlugin()
    {
        string[] bannerAdUnits = { _env == STAGING ? _stagingConfig._bannerAdUnit : _prodConfig._bannerAdUnit };
        MoPub.LoadBannerPluginsForAdUnits(bannerAdUnits);
    }

    private void LoadInterstitialPlugin()
    {
        string[] interstitialAdUnits;
        if (_env == STAGING)
        {
            interstitialAdUnits = new[]
            {_stagingConfig._staticInterstitialAdUnit, _stagingConfig._videoInterstitialAdUnit};
        }
        else
        {
            interstitialAdUnits = new[] {_prodConfig._staticInterstitialAdUnit, _prodConfig._videoInterstitialAdUnit};
        }

        MoPub.LoadInterstitialPluginsForAdUnits(interstitialAdUnits);
    }

    private void LoadRewardedPlugin()
    {
        string[] rewardedAdUnits;
        if (_env == STAGING)
        {
            rewardedAdUnits = new[] {_stagingConfig._rewardedV1AdUnit, _stagingConfig._rewardedV2AdUnit};
        }
        else
        {
            rewardedAdUnits = new[] {_prodConfig._rewardedV1AdUnit, _prodConfig._rewardedV2AdUnit};
        }

        MoPub.LoadRewardedVideoPluginsForAdUnits(rewardedAdUnits);
    }

    /// <summary>
    /// The adUnitId argument is not used. The ready flag is set and OnSdkInitialised is raised
    /// before the units attach their SDK handlers and before client callbacks are wired, so
    /// OnSdkInitialised listeners run before those hooks exist.
    /// </summary>
    private void OnSdkInitializedEvent(string adUnitId)
    {
        _isSdkInitialised = true;
        OnSdkInitialised?.Invoke();

        _mopubBannerAd.InitAdHandlers();
        _staticMopubInterstitialAd.InitAdHandlers();
        _videoMopubInterstitialAd.InitAdHandlers();
        _mopubRewardedAdV1.InitAdHandlers();
        _mopubRewardedAdV2.InitAdHandlers();

        // Triggered when an impression is tracked
        MoPubManager.OnImpressionTrackedEvent += GetImpressionLevelData;

        // Only after this do unit events reach the base class's client-facing events.
        InitAdNetworkCallbacksForClient();
    }

    /// <summary>
    /// The coroutine runs on this component, so deactivating or destroying the GameObject stops any
    /// requests still waiting in the stagger.
    /// </summary>
    public override void RequestAds(bool sendBannerRequest = false,
        bool sendInterstitialRequest = false,
        bool sendRewardedRequest = false)
    {
        StartCoroutine(RequestAdsCoroutine(sendBannerRequest, sendInterstitialRequest, sendRewardedRequest));
    }

    /// <summary>
    /// Requests go out in a fixed order (banner, rewarded, interstitial), INITIAL_AD_REQUEST_DELAY
    /// seconds apart. With all three flags true: banner at 0 s, rewarded V1 at 10 s, V2 at 20 s,
    /// static interstitial at 30 s and video interstitial at 40 s. Each unit's own LoadAdAfterDelay
    /// adds its request delay on top, so the static interstitial reaches the SDK at about 40 s.
    /// </summary>
    private IEnumerator RequestAdsCoroutine(bool sendBannerRequest = false,
        bool sendInterstitialRequest = false,
        bool sendRewardedRequest = false)
    {
        if (sendBannerRequest)
        {
            _mopubBannerAd.RequestBanner();
            yield return new WaitForSeconds(INITIAL_AD_REQUEST_DELAY);
        }
        
        if (sendRewardedRequest)
        {
            _mopubRewardedAdV1.RequestRewarded();
            yield return new WaitForSeconds(INITIAL_AD_REQUEST_DELAY);
            _mopubRewardedAdV2.RequestRewarded();
            yield return new WaitForSeconds(INITIAL_AD_REQUEST_DELAY);
        }   

        if (sendInterstitialRequest)
        {
            _staticMopubInterstitialAd.RequestInterstitial();
            yield return new WaitForSeconds(INITIAL_AD_REQUEST_DELAY);
            _videoMopubInterstitialAd.RequestInterstitial();
        }      
    }

    /// <summary>
    /// The same JSON is parsed twice: JsonUtility fills the flat ImpressionObject fields by name,
    /// and a JObject gives access to the nested demand_partner_data object, which the flat class
    /// has no field for.
    /// </summary>
    private void GetImpressionLevelData(string adUnit, MoPubBase.ImpressionData impressionData)
    {
        ImpressionObject impression = JsonUtility.FromJson<ImpressionObject>(impressionData.JsonRepresentation);

        JObject jobject = JObject.Parse(impressionData.JsonRepresentation);

        string trackName = TRACK_MOPUB_ILRD;
        string pubRevenue = impression.publisher_revenue;
        // Example: for JSON with publisher_revenue "A" and demand_partner_data holding
        // encrypted_cpm "B", the forwarded revenue is "B". Without demand_partner_data, or without
        // encrypted_cpm inside it, the revenue stays "A".
        if (jobject != null && jobject.ContainsKey(KEY_DEMAND_PARTNER_DATA))
        {
            JObject demand_partner_data = jobject.GetValue(KEY_DEMAND_PARTNER_DATA).ToObject<JObject>();
            if (demand_partner_data.ContainsKey(KEY_ENCRYPTED_CPM))
            {
                pubRevenue = demand_partner_data.GetValue(KEY_ENCRYPTED_CPM).ToObject<string>();
            }
        }

        // Only these six impression fields plus the event name are forwarded; currency, country,
        // precision and the other fields are dropped here.
        OnSuccessfulAdImpressionTracked?.Invoke(
            trackName,
            impression.adgroup_id,
            impression.adgroup_name,
            impression.adunit_name,
            impression.network_name,
            impression.network_placement_id,
            pubRevenue);
    }

    #region INTERSTITIAL ADS

    /// <summary>
    /// Only the static interstitial is requested. The video unit reloads through RequestAds or
    /// through its own dismiss, fail and expiry handlers.
    /// </summary>
    public override void RequestInterstitalAd()
    {
        _staticMopubInterstitialAd.RequestInterstitial();
    }

    /// <summary>
    /// Shows only the requested type, with no fallback between static and video. adShown is false
    /// when that unit is not both loaded and reported ready by the SDK, and for any other AdType.
    /// </summary>
    public override void ShowInterstitialAd(out bool adShown, AdType adTypeToShow = AdType.StaticInterstitial)
    {
        if (adTypeToShow == AdType.VideoInterstitial &&
            _videoMopubInterstitialAd.IsAdLoaded &&
            _videoMopubInterstitialAd.IsAdReadyToBeShown)
        {
            _videoMopubInterstitialAd.ShowAd();
            adShown = true;
        }
        else if (adTypeToShow == AdType.StaticInterstitial &&
                 _staticMopubInterstitialAd.IsAdLoaded &&
                 _staticMopubInterstitialAd.IsAdReadyToBeShown)
        {
            _staticMopubInterstitialAd.ShowAd();
            adShown = true;
        }
        else
        {
            adShown = false;
        }
    }

    #endregion

    #region REWARDED ADS

    /// <summary>
    /// Uses the same four-step order as ShowRewardedVideoAd (rewarded V1, rewarded V2, video
    /// interstitial, static interstitial). Given the same unit state, it returns true exactly when
    /// that method would show something, so the two orders must be kept in step.
    /// </summary>
    public override bool CanShowRewardedVideoAd()
    {
        bool canShow = false;

        AdUnit adUnit   = null;
        if (_mopubRewardedAdV1.IsAdLoaded && _mopubRewardedAdV1.IsAdReadyToBeShown)
        {
            adUnit = _mopubRewardedAdV1;
        }
        else if (_mopubRewardedAdV2.IsAdLoaded && _mopubRewardedAdV2.IsAdReadyToBeShown)
        {
            adUnit = _mopubRewardedAdV2;
        }
        else if (_videoMopubInterstitialAd.IsAdLoaded && _videoMopubInterstitialAd.IsAdReadyToBeShown)
        {
            adUnit = _videoMopubInterstitialAd;
        }
        else if (_staticMopubInterstitialAd.IsAdLoaded && _staticMopubInterstitialAd.IsAdReadyToBeShown)
        {
            adUnit = _staticMopubInterstitialAd;
        }

        if (adUnit != null && adUnit.IsAdLoaded && adUnit.IsAdReadyToBeShown)
        {
            canShow = true;
        }

        return canShow;
    }

    /// <summary>
    /// Example: if neither rewarded unit is loaded and ready but the video interstitial is, both
    /// outputs become true and the interstitial is shown in place of a rewarded video. If none of
    /// the four is ready, both stay false and nothing is shown.
    /// </summary>
    public override void ShowRewardedVideoAd(out bool rewardedVideoShown, out bool rewardedBackFillUsed)
    {
        rewardedVideoShown  = false;
        rewardedBackFillUsed = false;

        AdUnit adUnit = null;
        
        if (_mopubRewardedAdV1.IsAdLoaded && _mopubRewardedAdV1.IsAdReadyToBeShown)
        {
            adUnit = _mopubRewardedAdV1;
        }
        else if (_mopubRewardedAdV2.IsAdLoaded && _mopubRewardedAdV2.IsAdReadyToBeShown)
        {
            adUnit = _mopubRewardedAdV2;
        }
        else if (_videoMopubInterstitialAd.IsAdLoaded && _videoMopubInterstitialAd.IsAdReadyToBeShown)
        {
            adUnit = _videoMopubInterstitialAd;
        }
        else if (_staticMopubInterstitialAd.IsAdLoaded && _staticMopubInterstitialAd.IsAdReadyToBeShown)
        {
            adUnit = _staticMopubInterstitialAd;
        }

        if (adUnit != null)
        {
            rewardedVideoShown = true;
            if (adUnit.ADType == AdType.StaticInterstitial || adUnit.ADType == AdType.VideoInterstitial)
            {
                rewardedBackFillUsed = true;
            }

            adUnit.ShowAd();
        }
    }

    #endregion

    #region Ad Callback Events

    /// <summary>
    /// Wires unit events to the forwarding methods below, which convert unit signatures into the
    /// base class's event signatures.
    /// </summary>
    private void InitAdNetworkCallbacksForClient()
    {
        InitBannerEvents();
        InitInterstitialEvents();
        InitRewardedEvents();
    }

    private void InitBannerEvents()
    {
        _mopubBannerAd.OnAdRequestedEvent += BannerAdRequested;
        _mopubBannerAd.OnAdLoadedEvent += BannerAdLoaded;
        _mopubBannerAd.OnAdShownEvent += BannerAdShown;
        _mopubBannerAd.OnAdFailedEvent += BannerAdFailed;
        _mopubBannerAd.OnAdClickedEvent += BannerAdClicked;
    }

    private void BannerAdRequested(string adUnit)
    {
        OnBannerAdRequested?.Invoke(adUnit);
    }

    /// <summary>
    /// bannerHeight is dropped; clients get only the ad unit id.
    /// </summary>
    private void BannerAdLoaded(string adUnit, float bannerHeight)
    {
        OnBannerAdLoaded?.Invoke(adUnit);
    }

    private void BannerAdShown(string adUnit)
    {
        OnBannerAdShown?.Invoke(adUnit);
    }

    /// <summary>
    /// The error message is logged by MopubBannerAd but not passed on to clients.
    /// </summary>
    private void BannerAdFailed(string adUnit, string errorMsg)
    {
        OnBannerAdLoadFailed?.Invoke(adUnit);
    }

    private void BannerAdClicked(string adUnit)
    {
        OnBannerAdClicked?.Invoke(adUnit);
    }

    private void InitInterstitialEvents()
    {
        _staticMopubInterstitialAd.OnInterstitialRequestedEvent += InterstitalRequested;
        _staticMopubInterstitialAd.OnInterstitialLoadedEvent += InterstitialLoaded;
        _staticMopubInterstitialAd.OnInterstitialShownEvent += InterstitialShown;
        _staticMopubInterstitialAd.OnInterstitialFailedEvent += InterstitialFailed;
        _staticMopubInterstitialAd.OnInterstitialDismissedEvent += InterstitialDismissed;
        _staticMopubInterstitialAd.OnInterstitialClickedEvent += InterstitialClicked;

        // Both interstitial units feed the same handlers, so clients tell them apart only by the
        // ad unit id argument.
        _videoMopubInterstitialAd.OnInterstitialRequestedEvent += InterstitalRequested;
        _videoMopubInterstitialAd.OnInterstitialLoadedEvent += InterstitialLoaded;
        _videoMopubInterstitialAd.OnInterstitialShownEvent += InterstitialShown;
        _videoMopubInterstitialAd.OnInterstitialFailedEvent += InterstitialFailed;
        _videoMopubInterstitialAd.OnInterstitialDismissedEvent += InterstitialDismissed;
        _videoMopubInterstitialAd.OnInterstitialClickedEvent += InterstitialClicked;
    }

    private void InterstitalRequested(string adUnit)
    {
        // The empty string fills the base event's second parameter, which carries the error
        // message in InterstitialFailed.
        OnInterstitialRequested?.Invoke(adUnit, "");
    }

    private void InterstitialLoaded(string adUnit)
    {
        OnInterstitialLoaded?.Invoke(adUnit, "");
    }

    private void InterstitialShown(string adUnit)
    {
        OnInterstitialShown?.Invoke(adUnit, "");
    }

    private void InterstitialFailed(string adUnit, string errorMsg)
    {
        OnInterstitialAdLoadFailed?.Invoke(adUnit, errorMsg);
    }

    private void InterstitialDismissed(string adUnit)
    {
        OnInterstitialDismissed?.Invoke(adUnit);
    }

    private void InterstitialClicked(string adUnit)
    {
        OnInterstitialClicked?.Invoke(adUnit);
    }

    private void InitRewardedEvents()
    {
        _mopubRewardedAdV1.OnRewardedVideoRequestedEvent += RewardedVideoRequested;
        _mopubRewardedAdV1.OnRewardedVideoLoadedEvent += RewardedVideoLoaded;
        _mopubRewardedAdV1.OnRewardedVideoShownEvent += RewardedVideoShown;
        _mopubRewardedAdV1.OnRewardedVideoFailedEvent += RewardedVideoFailed;
        _mopubRewardedAdV1.OnRewardedVideoClosedEvent += RewardedVideoClosed;
        _mopubRewardedAdV1.OnRewardedVideoReceivedRewardEvent += RewardedVideoReceivedReward;
        _mopubRewardedAdV1.OnRewardedVideoClickedEvent += RewardedVideoClicked;

        // V2 uses the same handlers as V1, so only the ad unit id tells the two rewarded units
        // apart.
        _mopubRewardedAdV2.OnRewardedVideoRequestedEvent += RewardedVideoRequested;
        _mopubRewardedAdV2.OnRewardedVideoLoadedEvent += RewardedVideoLoaded;
        _mopubRewardedAdV2.OnRewardedVideoShownEvent += RewardedVideoShown;
        _mopubRewardedAdV2.OnRewardedVideoFailedEvent += RewardedVideoFailed;
        _mopubRewardedAdV2.OnRewardedVideoClosedEvent += RewardedVideoClosed;
        _mopubRewardedAdV2.OnRewardedVideoReceivedRewardEvent += RewardedVideoReceivedReward;
        _mopubRewardedAdV2.OnRewardedVideoClickedEvent += RewardedVideoClicked;
    }

    private void RewardedVideoRequested(string adUnit)
    {
        OnRewardedVideoRequested?.Invoke(adUnit);
    }

    private void RewardedVideoLoaded(string adUnit)
    {
        OnRewardedVideoLoaded?.Invoke(adUnit);
    }

    private void RewardedVideoShown(string adUnit)
    {
        OnRewardedVideoShown?.Invoke(adUnit, "");
    }

    private void RewardedVideoFailed(string adUnit, string errorMsg)
    {
        OnRewardedVideoLoadFailed?.Invoke(adUnit, errorMsg);
    }

    private void RewardedVideoClosed(string adUnit)
    {
        OnRewardedVideoClosed?.Invoke(adUnit);
    }

    /// <summary>
    /// The reward label and amount are dropped; clients receive only the ad unit id.
    /// </summary>
    private void RewardedVideoReceivedReward(string adUnit, string arg1, float arg2)
    {
        OnRewardedVideoAdRewarded?.Invoke(adUnit);
    }

    private void RewardedVideoClicked(string adUnit)
    {
        OnRewardedVideoClicked?.Invoke(adUnit);
    }

    /// <summary>
    /// Before initialisation the call returns without effect and the choice is not kept, so a
    /// caller must repeat it after OnSdkInitialised.
    /// </summary>
    public override void UpdateConsent(bool consentGranted)
    {
        if (!IsSdkInitialised) return;
        
        if (consentGranted)
        {
            MoPub.PartnerApi.GrantConsent();
        }
        else
        {
            MoPub.PartnerApi.RevokeConsent();
        }
    }

    #endregion
}
