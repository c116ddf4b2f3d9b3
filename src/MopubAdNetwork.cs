/*
 * Connects the MoPub SDK to the shared ad network contract. It picks staging or production ad unit
 * ids, adds one banner, two interstitial and two rewarded ad components to the same game object,
 * and starts the SDK with per-network mediation settings. SetupConfig has to run before
 * InitialiseSDK, because every ad unit lookup reads the configs stored there. Once the SDK reports
 * it is ready, the components get their handlers, ads are requested one after another with a
 * delay, impression data is forwarded, and component events are relayed to the client callbacks.
 * Show calls choose among the components by readiness, and interstitials stand in for rewarded
 * video.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class MopubAdNetwork : BaseAdNetwork
{
    private const string KEY_INMOBI_ACCOUNT_ID = "accountid";
    private const string KEY_FYBER_APP_ID = "appID";
    private const string KEY_NON_PERSONALISED_ADS = "npa";
    /// <summary>
    /// Seconds between successive initial ad requests in RequestsAds; it is also passed to each
    /// full-screen unit's InitAdUnit.
    /// </summary>
    private const float INITIAL_AD_REQUEST_DELAY = 10f;
    private const string CLASS_FYBER = "com.mopub.mobileads.FyberAdapterConfiguration";
    private const string CLASS_INMOBI = "com.mopub.mobileads.InMobiAdapterConfiguration";
    /// <summary>
    /// Tracking source label sent as the first argument of every impression callback.
    /// </summary>
    private const string TRACK_MOPUB_ILRD = "mopub_ilrd";
    /// <summary>
    /// Optional nested keys in the impression JSON; when both are present, the encrypted CPM
    /// replaces publisher_revenue as the reported eCPM.
    /// </summary>
    private const string KEY_DEMAND_PARTNER_DATA = "demand_partner_data";
    private const string KEY_ENCRYPTED_CPM = "encrypted_cpm";

    /// <summary>
    /// This and the four ad component fields below stay null until InitialiseSDK adds the
    /// components to this game object.
    /// </summary>
    private MopubBannerAd _mopubBannerAd;

    private MopubInterstitialAd _staticMopubInterstitialAd;

    private MopubInterstitialAd _videoMopubInterstitialAd;

    /// <summary>
    /// Two rewarded units; V1 is chosen over V2 whenever both are loaded and ready.
    /// </summary>
    private MopubRewardedAd _mopubRewardedAdV1;

    private MopubRewardedAd _mopubRewardedAdV2;

    private MopubConfig _mopubConfig;

    /// <summary>
    /// Ad unit ids for each environment, taken from _mopubConfig in SetupConfig. Each lookup
    /// compares _env with STAGING, so any other value selects the production ids.
    /// </summary>
    private MopubAdUnitsConfig _stagingConfig;

    private MopubAdUnitsConfig _prodConfig;

    public MopubBannerAd MopubBannerAd => _mopubBannerAd;

    public MopubInterstitialAd StaticMopubInterstitialAd => _staticMopubInterstitialAd;

    public MopubInterstitialAd VideoMopubInterstitialAd => _videoMopubInterstitialAd;

    /// <summary>
    /// Hands only the environment to the base class and keeps the config here. A config that is not
    /// a MopubConfig leaves _mopubConfig and both unit configs unset, and InitialiseSDK reads all
    /// three.
    /// </summary>
    public override void SetupConfig(string env, BaseAdNetworkConfig config = null)
    {
        base.SetupConfig(env, null);
        _mopubConfig = config as MopubConfig;
        if (_mopubConfig != null)
        {
            _stagingConfig = _mopubConfig._staging;
            _prodConfig = _mopubConfig._prod;
        }
    }

    /// <summary>
    /// Does nothing until OnSdkInitializedEvent sets _isSdkInitialised, so a call made before the
    /// SDK is ready is dropped, not queued.
    /// </summary>
    public override void ShowBannerAd()
    {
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
    /// Components and plugins are set up before the SDK starts. The ready handler is subscribed
    /// before InitializeSdk, so it is in place when the SDK reports readiness.
    /// </summary>
    public override void InitialiseSDK()
    {
        CreateDifferentAdObjects();

        LoadDifferentAdTypePlugins();

        MoPubManager.OnSdkInitializedEvent += OnSdkInitializedEvent;
        // The banner unit id doubles as the ad unit of the SDK configuration.
        var adunit = _env == STAGING ? _stagingConfig._bannerAdUnit : _prodConfig._bannerAdUnit;
        var sdkConfig = new MoPubBase.SdkConfiguration
        {
            AdUnitId = adunit,

            //Name of the mediation partner
            MediatedNetworks = new MoPubBase.MediatedNetwork[]
            {
                new MoPubBase.MediatedNetwork
                {
                    //InMobi: https://github.com/inmobi/IM-Monetization-Android/releases
                    AdapterConfigurationClassName = CLASS_INMOBI,
                    NetworkConfiguration = new Dictionary<string, string> //Per network Configuration
                    {
                        {KEY_INMOBI_ACCOUNT_ID, _mopubConfig._inMobiAccountId},
                    }
                },
                new MoPubBase.MediatedNetwork
                {
                    //Fyber: https://github.com/fyber/fyber-mopub-android
                    AdapterConfigurationClassName = CLASS_FYBER,
                    NetworkConfiguration = new Dictionary<string, string> //Per network Configuration
                    {
                        {KEY_FYBER_APP_ID, _mopubConfig._fyberAppId},
                    }
                },
                new MoPubBase.SupportedNetwork.AdMob //For COPPA: https://developers.google.com/mopub/mediation/networks/admob
                {
                    NetworkConfiguration = new Dictionary<string, string>
                    {
                        {KEY_NON_PERSONALISED_ADS, "0"} //0: Personalised Ads enabled, 1: Disable Personalised Ads
                    }
                }
            },

            // Enabling debugging with extensive logging
            LogLevel = _env == STAGING ? MoPubBase.LogLevel.Info : MoPubBase.LogLevel.None,

            //To disable user consent: when true, does not display "We use your data"
            AllowLegitimateInterest = true,
        };
        // Completion is reported through OnSdkInitializedEvent, where the rest of the setup
        // happens.
        MoPub.InitializeSdk(sdkConfig);
    }

    private void CreateDifferentAdObjects()
    {
        CreateBannerObj();
        CreateInterObj();
        CreateRewardedObj();
    }

    private void CreateBannerObj()
    {
        var bannerAdUnitId = _env == STAGING ? _stagingConfig._bannerAdUnit : _prodConfig._bannerAdUnit;
        _mopubBannerAd = gameObject.AddComponent<MopubBannerAd>();
        // The banner sits at the top centre of the screen.
        _mopubBannerAd.InitBannerAdUnit(bannerAdUnitId, AdType.Banner, 5f, MoPubBase.AdPosition.TopCenter);
    }

    private void CreateInterObj()
    {
        // Static and video interstitials use separate unit ids but the same component type, told
        // apart by the AdType passed to InitAdUnit.
        var staticInterAdUnitId = _env == STAGING ? _stagingConfig._staticInterstitialAdUnit : _prodConfig._staticInterstitialAdUnit;
        var videoInterAdUnitId = _env == STAGING ? _stagingConfig._videoInterstitialAdUnit : _prodConfig._videoInterstitialAdUnit;
        _staticMopubInterstitialAd = gameObject.AddComponent<MopubInterstitialAd>();
        _staticMopubInterstitialAd.InitAdUnit(staticInterAdUnitId, AdType.StaticInterstitial, INITIAL_AD_REQUEST_DELAY, 3600);
        _videoMopubInterstitialAd = gameObject.AddComponent<MopubInterstitialAd>();
        VideoMopubInterstitialAd.InitAdUnit(videoInterAdUnitId, AdType.VideoInterstitial, INITIAL_AD_REQUEST_DELAY, 3600);
    }

    private void CreateRewardedObj()
    {
        var rewardedVideoAdUnitId_1 = _env == STAGING ? _stagingConfig._rewardedV1AdUnit : _prodConfig._rewardedV1AdUnit;
        var rewardedVideoAdUnitId_2 = _env == STAGING ? _stagingConfig._rewardedV2AdUnit : _prodConfig._rewardedV2AdUnit;
        _mopubRewardedAdV1 = gameObject.AddComponent<MopubRewardedAd>();
        _mopubRewardedAdV1.InitAdUnit(rewardedVideoAdUnitId_1, AdType.Rewarded, INITIAL_AD_REQUEST_DELAY, 3600);
        _mopubRewardedAdV2 = gameObject.AddComponent<MopubRewardedAd>();
        _mopubRewardedAdV2.InitAdUnit(rewardedVideoAdUnitId_2, AdType.Rewarded, INITIAL_AD_REQUEST_DELAY, 3600);
    }

    private void LoadDifferentAdTypePlugins()
    {
        LoadBannerPlugin();
        LoadInterstitialPlugin();
        LoadRewardedPlugin();
    }

    private void LoadBannerPlugin()
    {
        // Single-element array, because only one banner unit exists.
        var bannerAdUnits = new[]
            {_env == STAGING ? _stagingConfig._bannerAdUnit : _prodConfig._bannerAdUnit};
        MoPub.LoadBannerPluginsForAdUnits(bannerAdUnits);
    }

    private void LoadInterstitialPlugin()
    {
        // Registers both interstitial units together, matching the two components created in
        // CreateInterObj.
        var interstitialAdUnits = _env == STAGING
            ? new[] {_stagingConfig._staticInterstitialAdUnit, _stagingConfig._videoInterstitialAdUnit}
            : new[] {_prodConfig._staticInterstitialAdUnit, _prodConfig._videoInterstitialAdUnit};
        MoPub.LoadInterstitialPluginsForAdUnits(interstitialAdUnits);
    }

    private void LoadRewardedPlugin()
    {
        // Registers both rewarded units, matching the V1 and V2 components.
        var rewardedAdUnits = _env == STAGING
            ? new[] {_stagingConfig._rewardedV1AdUnit, _stagingConfig._rewardedV2AdUnit}
            : new[] {_prodConfig._rewardedV1AdUnit, _prodConfig._rewardedV2AdUnit};
        MoPub.LoadRewardedVideoPluginsForAdUnits(rewardedAdUnits);
    }

    /// <summary>
    /// Runs when the SDK reports readiness; the adUnitId argument is not used. Setting
    /// _isSdkInitialised first unblocks the banner and consent methods, and handlers are attached
    /// before any request is made.
    /// </summary>
    private void OnSdkInitializedEvent(string adUnitId)
    {
        _isSdkInitialised = true;
        _mopubBannerAd.InitAdHandlers();
        _staticMopubInterstitialAd.InitAdHandlers();
        VideoMopubInterstitialAd.InitAdHandlers();
        _mopubRewardedAdV1.InitAdHandlers();
        _mopubRewardedAdV2.InitAdHandlers();

        // Requests are spaced out rather than sent at once; see RequestsAds.
        StartCoroutine(RequestsAds());

        MoPubManager.OnImpressionTrackedEvent += GetImpressionLevelData;

        // Client-facing callbacks are connected only here, after readiness, not in InitialiseSDK.
        InitAdNetworkCallbacksForClient();
    }

    /// <summary>
    /// Example with INITIAL_AD_REQUEST_DELAY at 10: the banner is requested at once, rewarded V1 at
    /// 10 s, rewarded V2 at 20 s, the static interstitial at 30 s and the video interstitial at 40
    /// s after the SDK became ready. WaitForSeconds uses Unity's scaled time, so a time scale of 0
    /// holds back the later requests.
    /// </summary>
    private IEnumerator RequestsAds()
    {
        _mopubBannerAd.RequestBanner();

        yield return new WaitForSeconds(INITIAL_AD_REQUEST_DELAY);
        _mopubRewardedAdV1.RequestRewarded();

        yield return new WaitForSeconds(INITIAL_AD_REQUEST_DELAY);
        _mopubRewardedAdV2.RequestRewarded();

        yield return new WaitForSeconds(INITIAL_AD_REQUEST_DELAY);
        _staticMopubInterstitialAd.RequestInterstitial();

        yield return new WaitForSeconds(INITIAL_AD_REQUEST_DELAY);
        VideoMopubInterstitialAd.RequestInterstitial();
    }

    /// <summary>
    /// Reads the impression JSON twice. JsonUtility fills the typed fields, and Newtonsoft's
    /// JObject reads the optional nested demand partner object.
    /// </summary>
    private void GetImpressionLevelData(string adUnit, MoPubBase.ImpressionData impressionData)
    {
        //https://developers.mopub.com/mediation/analytics/ilrd/#on-client-side-integrations
        var json = JsonUtility.FromJson<ImpressionObject>(impressionData.JsonRepresentation);
        var trackingSource = TRACK_MOPUB_ILRD;
        var adGroupID = json.adgroup_id;
        var adGroupName = json.adgroup_name;
        var adUnitName = json.adunit_name;
        var adNetworkName = json.network_name;
        var adNetworkPlacementID = json.network_placement_id;
        // publisher_revenue is the default eCPM value.
        var adEcpm = json.publisher_revenue;

        var parentJsonObj = JObject.Parse(impressionData.JsonRepresentation);
        // Example: if the JSON holds demand_partner_data.encrypted_cpm, that string is sent as the
        // eCPM; without the nested object or key, publisher_revenue is sent.
        if (parentJsonObj != null && parentJsonObj.ContainsKey(KEY_DEMAND_PARTNER_DATA))
        {
            var childJsonObj = parentJsonObj.GetValue(KEY_DEMAND_PARTNER_DATA).ToObject<JObject>();
            if (childJsonObj.ContainsKey(KEY_ENCRYPTED_CPM))
            {
                adEcpm = childJsonObj.GetValue(KEY_ENCRYPTED_CPM).ToObject<string>();
            }
        }

        // Argument order: source, ad group id, ad group name, ad unit name, network name, network
        // placement id, eCPM.
        OnSuccessfulAdImpressionTracked?.Invoke(trackingSource, adGroupID, adGroupName, adUnitName, adNetworkName,
            adNetworkPlacementID, adEcpm);
    }

    /// <summary>
    /// Requests only the static interstitial; the video interstitial is not requested here.
    /// </summary>
    public override void RequestInterstitalAd()
    {
        _staticMopubInterstitialAd.RequestInterstitial();
    }

    /// <summary>
    /// There is no fallback between types. Asking for VideoInterstitial when only the static unit
    /// is ready sets adShown to false, and any AdType other than the two interstitials also yields
    /// false.
    /// </summary>
    public override void ShowInterstitialAd(out bool adShown, AdType adTypeToShow = AdType.StaticInterstitial)
    {
        if (adTypeToShow == AdType.VideoInterstitial && VideoMopubInterstitialAd.IsAdLoaded &&
            VideoMopubInterstitialAd.IsAdReadyToBeShown)
        {
            VideoMopubInterstitialAd.ShowAd();
            adShown = true;
        }
        else if (adTypeToShow == AdType.StaticInterstitial && _staticMopubInterstitialAd.IsAdLoaded &&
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

    /// <summary>
    /// Checks units in the same priority as ShowRewardedVideoAd: rewarded V1, rewarded V2, video
    /// interstitial, then static interstitial. It returns true when any one is loaded and ready, so
    /// true may mean an interstitial will be shown as backfill.
    /// </summary>
    public override bool CanShowRewardedVideoAd()
    {
        var canShowAd = false;
        AdUnit adToShow = null;
        if (_mopubRewardedAdV1.IsAdLoaded && _mopubRewardedAdV1.IsAdReadyToBeShown)
        {
            adToShow = _mopubRewardedAdV1;
        }
        else if (_mopubRewardedAdV2.IsAdLoaded && _mopubRewardedAdV2.IsAdReadyToBeShown)
        {
            adToShow = _mopubRewardedAdV2;
        }
        else if (VideoMopubInterstitialAd.IsAdLoaded && VideoMopubInterstitialAd.IsAdReadyToBeShown)
        {
            adToShow = VideoMopubInterstitialAd;
        }
        else if (_staticMopubInterstitialAd.IsAdLoaded && _staticMopubInterstitialAd.IsAdReadyToBeShown)
        {
            adToShow = _staticMopubInterstitialAd;
        }

        if (adToShow != null && adToShow.IsAdLoaded && adToShow.IsAdReadyToBeShown)
        {
            canShowAd = true;
        }

        return canShowAd;
    }

    /// <summary>
    /// Both out values start false and stay false when nothing is ready. Example: V1 and V2 not
    /// ready and the video interstitial ready, so both flags become true and the video interstitial
    /// is shown.
    /// </summary>
    public override void ShowRewardedVideoAd(out bool rewardedVideoShown, out bool rewardedBackFillUsed)
    {
        rewardedVideoShown = false;
        rewardedBackFillUsed = false;
        AdUnit adToShow = null;
        if (_mopubRewardedAdV1.IsAdLoaded && _mopubRewardedAdV1.IsAdReadyToBeShown)
        {
            adToShow = _mopubRewardedAdV1;
        }
        else if (_mopubRewardedAdV2.IsAdLoaded && _mopubRewardedAdV2.IsAdReadyToBeShown)
        {
            adToShow = _mopubRewardedAdV2;
        }
        else if (VideoMopubInterstitialAd.IsAdLoaded && VideoMopubInterstitialAd.IsAdReadyToBeShown)
        {
            adToShow = VideoMopubInterstitialAd;
        }
        else if (_staticMopubInterstitialAd.IsAdLoaded && _staticMopubInterstitialAd.IsAdReadyToBeShown)
        {
            adToShow = _staticMopubInterstitialAd;
        }

        if (adToShow != null)
        {
            rewardedVideoShown = true;
            // Backfill is flagged by the AdType of the chosen unit, so an interstitial filling a
            // rewarded request is reported to the caller.
            if (adToShow.ADType == AdType.StaticInterstitial ||
                adToShow.ADType == AdType.VideoInterstitial)
            {
                rewardedBackFillUsed = true;
            }

            adToShow.ShowAd();
        }
    }

    /// <summary>
    /// Relays component events to the IBaseAdNetwork callbacks. Each relay passes on only the ad
    /// unit and drops extra arguments such as banner height or error text.
    /// </summary>
    private void InitAdNetworkCallbacksForClient()
    {
        InitBannerEvents();
        InitInterstitialEvents();
        InitRewardedEvents();
    }

#region BannerEvents

    private void InitBannerEvents()
    {
        _mopubBannerAd.OnAdRequestedEvent += BannerAdRequested;
        _mopubBannerAd.OnAdLoadedEvent += BannerAdLoaded;
        _mopubBannerAd.OnAdShownEvent += BannerAdShown;
        _mopubBannerAd.OnAdFailedEvent += BannerAdFailed;
        _mopubBannerAd.OnAdClickedEvent += BannerAdClicked;
    }

    /// <summary>
    /// Each banner relay below uses a null-conditional invoke, so a client callback left unset is
    /// skipped.
    /// </summary>
    private void BannerAdRequested(string adUnit)
    {
        OnBannerAdRequested?.Invoke(adUnit);
    }

    private void BannerAdLoaded(string adUnit, float bannerHeight)
    {
        OnBannerAdLoaded?.Invoke(adUnit);
    }

    private void BannerAdShown(string adUnit)
    {
        OnBannerAdShown?.Invoke(adUnit);
    }

    /// <summary>
    /// The error message is not forwarded; the client receives only the ad unit.
    /// </summary>
    private void BannerAdFailed(string adUnit, string errorMsg)
    {
        OnBannerAdLoadFailed?.Invoke(adUnit);
    }

    private void BannerAdClicked(string adUnit)
    {
        OnBannerAdClicked?.Invoke(adUnit);
    }

#endregion

#region InterstitialEvents

    /// <summary>
    /// Both interstitial components share one set of relays, so the client can tell them apart only
    /// by the adUnit string.
    /// </summary>
    private void InitInterstitialEvents()
    {
        _staticMopubInterstitialAd.OnInterstitialRequestedEvent += InterstitalRequested;
        _staticMopubInterstitialAd.OnInterstitialLoadedEvent += InterstitialLoaded;
        _staticMopubInterstitialAd.OnInterstitialShownEvent += InterstitialShown;
        _staticMopubInterstitialAd.OnInterstitialFailedEvent += InterstitialFailed;
        _staticMopubInterstitialAd.OnInterstitialDismissedEvent += InterstitialDismissed;
        _staticMopubInterstitialAd.OnInterstitialClickedEvent += InterstitialClicked;

        VideoMopubInterstitialAd.OnInterstitialRequestedEvent += InterstitalRequested;
        VideoMopubInterstitialAd.OnInterstitialLoadedEvent += InterstitialLoaded;
        VideoMopubInterstitialAd.OnInterstitialShownEvent += InterstitialShown;
        VideoMopubInterstitialAd.OnInterstitialFailedEvent += InterstitialFailed;
        VideoMopubInterstitialAd.OnInterstitialDismissedEvent += InterstitialDismissed;
        VideoMopubInterstitialAd.OnInterstitialClickedEvent += InterstitialClicked;
    }

    private void InterstitalRequested(string adUnit)
    {
        OnInterstitialRequested?.Invoke(adUnit);
    }

    private void InterstitialLoaded(string adUnit)
    {
        OnInterstitialLoaded?.Invoke(adUnit);
    }

    private void InterstitialShown(string adUnit)
    {
        OnInterstitialShown?.Invoke(adUnit);
    }

    /// <summary>
    /// Reported as a load failure whatever the cause, and the error text is dropped.
    /// </summary>
    private void InterstitialFailed(string adUnit, string errorMsg)
    {
        OnInterstitialAdLoadFailed?.Invoke(adUnit);
    }

    private void InterstitialDismissed(string adUnit)
    {
        OnInterstitialDismissed?.Invoke(adUnit);
    }

    private void InterstitialClicked(string adUnit)
    {
        OnInterstitialClicked?.Invoke(adUnit);
    }

#endregion

#region RewardedEvents

    /// <summary>
    /// As with interstitials, V1 and V2 share one set of relays and are told apart only by adUnit.
    /// </summary>
    private void InitRewardedEvents()
    {
        //Ad Unit 1
        _mopubRewardedAdV1.OnRewardedVideoRequestedEvent += RewardedVideoRequested;
        _mopubRewardedAdV1.OnRewardedVideoLoadedEvent += RewardedVideoLoaded;
        _mopubRewardedAdV1.OnRewardedVideoShownEvent += RewardedVideoShown;
        _mopubRewardedAdV1.OnRewardedVideoFailedEvent += RewardedVideoFailed;
        _mopubRewardedAdV1.OnRewardedVideoClosedEvent += RewardedVideoClosed;
        _mopubRewardedAdV1.OnRewardedVideoReceivedRewardEvent += RewardedVideoReceivedReward;
        _mopubRewardedAdV1.OnRewardedVideoClickedEvent += RewardedVideoClicked;

        //Ad Unit 2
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
        OnRewardedVideoShown?.Invoke(adUnit);
    }

    /// <summary>
    /// Any failure is reported through OnRewardedVideoLoadFailed, and the error text is dropped.
    /// </summary>
    private void RewardedVideoFailed(string adUnit, string errorMsg)
    {
        OnRewardedVideoLoadFailed?.Invoke(adUnit);
    }

    private void RewardedVideoClosed(string adUnit)
    {
        OnRewardedVideoClosed?.Invoke(adUnit);
    }

    /// <summary>
    /// The two reward arguments are dropped; only the ad unit reaches OnRewardedVideoAdRewarded.
    /// </summary>
    private void RewardedVideoReceivedReward(string adUnit, string arg1, float arg2)
    {
        OnRewardedVideoAdRewarded?.Invoke(adUnit);
    }

    private void RewardedVideoClicked(string adUnit)
    {
        OnRewardedVideoClicked?.Invoke(adUnit);
    }

#endregion

    /// <summary>
    /// The base class is updated first in every case. The MoPub partner consent call is made only
    /// once the SDK is ready, so a change made before then is not passed to MoPub by this method.
    /// </summary>
    public override void UpdateConsent(bool consentGranted)
    {
        base.UpdateConsent(consentGranted);

        if (!IsSdkInitialised)
        {
            return;
        }

        if (consentGranted)
        {
            MoPub.PartnerApi.GrantConsent();
        }
        else
        {
            MoPub.PartnerApi.RevokeConsent();
        }
    }
}
