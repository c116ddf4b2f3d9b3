/*
 * Owns the game's ad units and connects them to the SDK. Awake adds one banner, two interstitial
 * and two rewarded components to this GameObject, and Start loads the SDK plugins and initialises
 * it. Once the SDK reports ready, each unit gets its handlers and is requested on a staggered
 * coroutine. SDK callbacks feed SendAdTracking counters and the static one-shot Action events that
 * callers set before ShowRewardedVideoAd; when no rewarded unit is ready, an interstitial is shown
 * instead and its callbacks complete the rewarded flow. Screen openings drive banner visibility
 * and canvas offsets, while turn counts, timestamps and Runtime settings gate gameboard
 * interstitials and the store-screen rewarded cooldown, whose counters persist through SaveContent
 * and RestoreContent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using WellaLor;
using ObsaRioUtils;
using UnityEngine;

public class AdNetwork : MonoBehaviour
{
	private static readonly string _bannerAdUnitStaging = "BANNER_AD_UNIT_ID_STAGING";
	private static readonly string _staticInterstitialAdUnitStaging =
		"STATIC_INTERSTITIAL_AD_UNIT_ID_STAGING";

	private static readonly string _videoInterstitialAdUnitStaging =
		"VIDEO_INTERSTITIAL_AD_UNIT_ID_STAGING";

	private static readonly string _rewardedAdUnitV1Staging = "REWARDED_AD_UNIT_ID_V1_STAGING";

	private static readonly string _rewardedAdUnitV2Staging = "REWARDED_AD_UNIT_ID_V2_STAGING";

	private static readonly string _bannerAdUnitProd = "BANNER_AD_UNIT_ID_PROD";
	private static readonly string _staticInterstitialAdUnitProd =
		"STATIC_INTERSTITIAL_AD_UNIT_ID_PROD";

	private static readonly string _videoInterstitialAdUnitProd =
		"VIDEO_INTERSTITIAL_AD_UNIT_ID_PROD";

	private static readonly string _rewardedAdUnitV1Prod = "REWARDED_AD_UNIT_ID_V1_PROD";

	private static readonly string _rewardedAdUnitV2Prod = "REWARDED_AD_UNIT_ID_V2_PROD";

	/// <summary>
	/// The active ids are taken from the staging fields, and the prod fields are not read anywhere
	/// in this class. These five initialisers therefore decide the ids used by the arrays, the
	/// tracking map and every unit.
	/// </summary>
	private static readonly string _bannerAdUnit = _bannerAdUnitStaging;
	private static readonly string _staticInterstitialAdUnit = _staticInterstitialAdUnitStaging;
	private static readonly string _videoInterstitialAdUnit = _videoInterstitialAdUnitStaging;
	private static readonly string _rewardedAdUnitV1 = _rewardedAdUnitV1Staging;
	private static readonly string _rewardedAdUnitV2 = _rewardedAdUnitV2Staging;

	

	/// <summary>
	/// Passed to the SDK plugin loaders in Start; element 0 also serves as the AdUnitId in the SDK
	/// configuration.
	/// </summary>
	private static readonly string[] _bannerAdUnits = { _bannerAdUnit };
	
	private static readonly string[] _interstitalUnits = { 
		_staticInterstitialAdUnit, _videoInterstitialAdUnit
	};
	
	private static readonly string[] _rewardedUnits = { 
		_rewardedAdUnitV1, _rewardedAdUnitV2
	};
	
	/// <summary>
	/// Top inset written into offsetMax.y of screen canvases while a banner is on, leaving room for
	/// the top-centre banner.
	/// </summary>
	private const float BANNER_SCREEN_OFFSET = -150f;
	/// <summary>
	/// Gameboard banners pass only when PSUtil.GetAspectRatio() is below this value: for example
	/// 0.5 passes, while 0.5625 does not.
	/// </summary>
	private const float NO_ADS_DEVICE_ASPECT_RATIO = 0.56f;
	private const float INTERSTITAIL_AD_REQUEST_DELAY_TIME = 10f;
	private const float REWARDED_AD_REQUEST_DELAY_TIME = 10f;
	private const float BANNER_AD_REQUEST_DELAY_TIME = 5f;
	/// <summary>
	/// Both expire intervals and all request delays are handed to the unit components through
	/// InitAdUnit or InitBannerAdUnit.
	/// </summary>
	private const int REWARDED_AD_EXPIRE_INTERVAL = 3600;
	private const int INTERSTITIAL_AD_EXPIRE_INTERVAL = 3600;
	/// <summary>
	/// JSON keys read in FireILRDTracking; an encrypted CPM nested under the demand partner object
	/// replaces the plain revenue value.
	/// </summary>
	private const string ILRD_DEMAND_PARTNER_DATA = "demand_partner_data";
	private const string ILRD_ENCRYPTED_CPM = "encrypted_cpm";

	private const string CLASS_FYBER = "com.mopub.mobileads.FyberAdapterConfiguration";
	private const string CLASS_INMOBI = "com.mopub.mobileads.InMobiAdapterConfiguration";
	private const string FYBER_APP_ID = "FYBER_APP_ID";
	private const string INMOBI_ACCOUNT_ID = "INMOBI_ACCOUNT_ID";



	/// <summary>
	/// Save keys for the three rewarded cooldown fields; renaming them means values saved under the
	/// old keys are no longer found by RestoreContent.
	/// </summary>
	private const string REWARDED_VIDEO_COOLDOWN_START_TIME = "rvcst";
	private const string REWARDED_VIDEOS_WATCHED_BEFORE_COOLDOWN_RESET_COUNT = "rvwbcrc";
	private const string REWARDED_VIDEO_ROLLING_WINDOW_START_TIME = "rvrwst";
	
	//Mopub AdNetwork Dicts
	private const string KEY_INMOBI_ACCOUNT_ID = "accountid";
	private const string KEY_FYBER_APP_ID = "appID";
	private const string KEY_NON_PERSONALISED_ADS = "npa"; //1 or 0

	/// <summary>
	/// Maps an ad unit id to the short label sent as track_o; ids not in the map give an empty
	/// label. Because the keys are the active ids, two units sharing an id would make this
	/// initialiser throw on a duplicate key.
	/// </summary>
	private readonly Dictionary<string, string> AD_UNIT_TRACK_MAP = new Dictionary<string, string>() {
		{_bannerAdUnit, "banner"},
		{_videoInterstitialAdUnit, "vi"},
		{_staticInterstitialAdUnit, "it"},
		{_rewardedAdUnitV1, "rv1"},
		{_rewardedAdUnitV2, "rv2"}
	};

	/// <summary>
	/// Set in Awake. The static Raise helpers and CanShowInterstitialAdOnGameboard dereference it,
	/// so they need an AdNetwork to have woken first; a later instance overwrites it.
	/// </summary>
	private static AdNetwork _instance;
	private BannerAd _bannerAd;
	private InterstitialAd _staticInterstitialAd;
	private InterstitialAd _videoInterstitialAd;
	private RewardedAd _rewardedAdV1;
	private RewardedAd _rewardedAdV2;
	
	private bool _isSdkInitialised;
	/// <summary>
	/// Type of the last gameboard interstitial and how many of that type were shown in a row;
	/// updated only when ShowInterstitialAdOnGameboard actually shows an ad.
	/// </summary>
	private KeyValuePair<AdType, int> _lastInterstitialShownAdTypeToCountKvp;
	/// <summary>
	/// Key is TotalTurnCount and Value the timestamp at the last gameboard interstitial. It is not
	/// saved, so each session starts from the default pair.
	/// </summary>
	private KeyValuePair<int,long> _lastInterstitialShownCooldownTurnTimeKvp;
	/// <summary>
	/// Timestamp when the store-screen watch limit was reached; the cooldown runs a
	/// Runtime-configured number of hours from here.
	/// </summary>
	private long _rewardedVideoCooldownStartTime;
	/// <summary>
	/// Timestamp of the first counted store-screen watch in the current window; the count is zeroed
	/// once the Runtime reset window has passed since this.
	/// </summary>
	private long _rewardedVideoRollingWindowStartTime;
	/// <summary>
	/// True from ShowRewardedVideoAd until the rewarded flow closes. Interstitial and rewarded
	/// callbacks raise the public rewarded events only while it is set, so ordinary gameboard
	/// interstitials never trigger them.
	/// </summary>
	private bool _rewardedVideoShown = false;
	private int _rewardedVideosShownBeforeCooldownResetCount;
	/// <summary>
	/// Marks that an interstitial is serving the rewarded request; OnInterstitialShown then tracks
	/// the impression as w2e instead of interstitial.
	/// </summary>
	private bool _rewardedBackFillUsed = false;

	public static AdNetwork instance => _instance;

	//Rewarded Video
	public static Action OnSuccessfullRewardedVideoWatched;
	/// <summary>
	/// All four rewarded events are one-shot. Each Raise helper invokes its event and then clears
	/// it, so callers must assign them again before every ShowRewardedVideoAd.
	/// </summary>
	public static Action OnRewardedVideoClosedEvent = null;
	public static Action OnRewardedVideoFailedEvent = null;
	public static Action OnRewardedVideoShownEvent = null;

	public long RewardedVideoCooldownStartTime => _rewardedVideoCooldownStartTime;

	/// <summary>
	/// Counts a watch toward the store-screen limit only while the store screen or W2EPopup is on
	/// top. With a required count of 3, the first watch stamps the window start, the second changes
	/// nothing, and the third and every later one stamp the cooldown start. With a required count
	/// of 1, the first watch only stamps the window, and the cooldown is stamped from the second
	/// watch on.
	/// </summary>
	private static void RaiseOnSuccessfullRewardedVideoWatched()
	{
		if(PSScreenManager.IsTopBaseScreenOfType(typeof(StoreScreen)) 
		   || PSScreenManager.IsTopBaseScreenOfType(typeof(W2EPopup)))
		{
			instance._rewardedVideosShownBeforeCooldownResetCount++;
			var requiredVideoWatchCountForCooldown = Game.GameInstance.IsPayer ? Runtime.W2EStoreScreenVideosCountForPayer : Runtime.W2EStoreScreenVideosCountForNonPayer;
			if(instance._rewardedVideosShownBeforeCooldownResetCount == 1)
			{
				instance._rewardedVideoRollingWindowStartTime = PSUtil.GetCurrentTimestamp();
			}
			else if(instance._rewardedVideosShownBeforeCooldownResetCount >= requiredVideoWatchCountForCooldown)
			{
				instance._rewardedVideoCooldownStartTime = PSUtil.GetCurrentTimestamp();
			}
		}
		OnSuccessfullRewardedVideoWatched?.Invoke();
		// Clearing after the invoke stops a second grant when more than one callback path reaches
		// here in the same flow.
		OnSuccessfullRewardedVideoWatched = null;
	}
	
	/// <summary>
	/// Ends a rewarded flow. It drops the close handler and any unclaimed success handler, so a
	/// close without a reward grants nothing, and it resets both flags so later interstitial
	/// callbacks stop raising rewarded events.
	/// </summary>
	private static void RaiseOnRewardedVideoClosedEvent()
	{
		OnRewardedVideoClosedEvent?.Invoke();
		OnRewardedVideoClosedEvent = null;
		OnSuccessfullRewardedVideoWatched = null;
		instance._rewardedVideoShown = false;
		instance._rewardedBackFillUsed = false;
	}
	
	private static void RaiseOnRewardedVideoFailedEvent()
	{
		OnRewardedVideoFailedEvent?.Invoke();
		OnRewardedVideoFailedEvent = null;
	}
	
	private static void RaiseOnRewardedVideoShownEvent()
	{
		OnRewardedVideoShownEvent?.Invoke();
		OnRewardedVideoShownEvent = null;
	}

	/// <summary>
	/// Creating the components before subscribing means _bannerAd already exists when the first
	/// screen-open event reaches CheckAndShowBannerAd, which uses it without a null check.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		CreateDiffAdObjects();
		PSScreenManager.OnScreenManagerScreenOpened += CheckAndShowBannerAd;
		common_infra.Unity.PSPrivacyHelper.OnUserConsentUpdated += UpdateMopubConsent;
	}

	private void CreateDiffAdObjects()
	{
		CreateBannerObj();
		CreateInterObj();
		CreateRewardedObj();
	}

	private void CreateBannerObj()
	{
		// The banner is placed top-centre, which is the edge cleared by the negative top offset in
		// AdjustScreenCanvasSize.
		_bannerAd = gameObject.AddComponent<BannerAd>();
		_bannerAd.InitBannerAdUnit(_bannerAdUnit, AdType.Banner, BANNER_AD_REQUEST_DELAY_TIME, MoPubBase.AdPosition.TopCenter);
	}
	
	private void CreateInterObj()
	{
		_staticInterstitialAd = gameObject.AddComponent<InterstitialAd>();
		_staticInterstitialAd.InitAdUnit(_staticInterstitialAdUnit, AdType.StaticInterstitial, INTERSTITAIL_AD_REQUEST_DELAY_TIME, INTERSTITIAL_AD_EXPIRE_INTERVAL);
		_videoInterstitialAd = gameObject.AddComponent<InterstitialAd>();
		_videoInterstitialAd.InitAdUnit(_videoInterstitialAdUnit, AdType.VideoInterstitial, INTERSTITAIL_AD_REQUEST_DELAY_TIME, INTERSTITIAL_AD_EXPIRE_INTERVAL);
	}
	
	private void CreateRewardedObj()
	{
		_rewardedAdV1 = gameObject.AddComponent<RewardedAd>();
		_rewardedAdV1.InitAdUnit(_rewardedAdUnitV1, AdType.Rewarded, REWARDED_AD_REQUEST_DELAY_TIME, REWARDED_AD_EXPIRE_INTERVAL);
		_rewardedAdV2 = gameObject.AddComponent<RewardedAd>();
		_rewardedAdV2.InitAdUnit(_rewardedAdUnitV2, AdType.Rewarded, REWARDED_AD_REQUEST_DELAY_TIME, REWARDED_AD_EXPIRE_INTERVAL);
	}

	//Initialisation
	private void Start()
	{
		// Plugins for every unit id are loaded before InitializeSdk, and the ready handler is
		// attached before the call.
		LoadBannerPlugin();
		LoadInterstitialPlugin();
	    LoadRewardedPlugin();
		MoPubManager.OnSdkInitializedEvent += OnSdkInitializedEvent;

		// SDK initialisation takes a single ad unit id; the banner id is used for it.
		string adUnitId = _bannerAdUnits[0];
		// Three mediated networks are configured here, with the KEY_NON_PERSONALISED_ADS value
		// sent as 0. Consent is applied separately after initialisation through
		// CheckAndSetMopubConsent.
		var config = new MoPubBase.SdkConfiguration() {
			AdUnitId = adUnitId,
			MediatedNetworks = new MoPubBase.MediatedNetwork[] {
				new MoPubBase.MediatedNetwork() {
					AdapterConfigurationClassName = CLASS_INMOBI,
					NetworkConfiguration = new Dictionary<string, string>()
					{
						{ KEY_INMOBI_ACCOUNT_ID, INMOBI_ACCOUNT_ID },
					},
				},
				new MoPubBase.MediatedNetwork() {
					AdapterConfigurationClassName = CLASS_FYBER,
					NetworkConfiguration = new Dictionary<string, string>()
					{
						{ KEY_FYBER_APP_ID, FYBER_APP_ID },
					},
				},
				new MoPubBase.SupportedNetwork.AdMob()
				{
					NetworkConfiguration = new Dictionary<string, string> {
						{ KEY_NON_PERSONALISED_ADS, "0" }
					}
				}
			},
			LogLevel = MoPubBase.LogLevel.Info,
			AllowLegitimateInterest = true
		};
		MoPub.InitializeSdk(config);
	}

	private void LoadBannerPlugin() {
		MoPub.LoadBannerPluginsForAdUnits(_bannerAdUnits);
	}

	private void LoadInterstitialPlugin() {
		MoPub.LoadInterstitialPluginsForAdUnits(_interstitalUnits);
	}

	private void LoadRewardedPlugin() {
		MoPub.LoadRewardedVideoPluginsForAdUnits(_rewardedUnits);
	}

	/// <summary>
	/// Runs when the SDK is ready. Unit handlers are initialised before any request, and
	/// _isSdkInitialised then unlocks banner requests in CheckAndShowBannerAd, the gameboard
	/// interstitial gate and consent updates.
	/// </summary>
	private void OnSdkInitializedEvent(string adUnitId) {
		_isSdkInitialised = true;
		_bannerAd.InitAdHandlers();
		_staticInterstitialAd.InitAdHandlers();
		_videoInterstitialAd.InitAdHandlers();
		_rewardedAdV1.InitAdHandlers();
		_rewardedAdV2.InitAdHandlers();
		StartCoroutine(RequestsAds());
		MoPubManager.OnImpressionTrackedEvent += FireILRDTracking;
		InitAdNetworkCallbacksForClient();
		CheckAndSetMopubConsent();
		MoPubManager.OnConsentStatusChangedEvent += OnConsentStatusChanged;
	}

	/// <summary>
	/// Spaces the requests out: the banner goes first, then V1, V2, the static interstitial and the
	/// video interstitial, each REWARDED_AD_REQUEST_DELAY_TIME apart. With 10 seconds, the video
	/// interstitial is requested 40 seconds after the banner.
	/// </summary>
	private IEnumerator RequestsAds() {
		_bannerAd.RequestBanner();
		yield return new WaitForSeconds(REWARDED_AD_REQUEST_DELAY_TIME);
		_rewardedAdV1.RequestRewarded();
		yield return new WaitForSeconds(REWARDED_AD_REQUEST_DELAY_TIME);
		_rewardedAdV2.RequestRewarded();
		yield return new WaitForSeconds(REWARDED_AD_REQUEST_DELAY_TIME);
		_staticInterstitialAd.RequestInterstitial();
		yield return new WaitForSeconds(REWARDED_AD_REQUEST_DELAY_TIME);
		_videoInterstitialAd.RequestInterstitial();
	}

	/// <summary>
	/// Both interstitials share one handler set and both rewarded units share another; the handlers
	/// tell the units apart only by the adUnit id passed in.
	/// </summary>
	private void InitAdNetworkCallbacksForClient() {
		//Banner Ads
		_bannerAd.OnAdRequestedEvent += OnBannerAdRequested;
		_bannerAd.OnAdLoadedEvent += OnBannerAdLoaded;
		_bannerAd.OnAdShownEvent += OnBannerAdShown;
		_bannerAd.OnAdFailedEvent += OnBannerAdFailed;
		_bannerAd.OnAdClickedEvent += OnBannerAdClicked;
		
		//Static_Interstitial Ads
		_staticInterstitialAd.OnInterstitialRequestedEvent += OnInterstitialRequested;
		_staticInterstitialAd.OnInterstitialLoadedEvent += OnInterstitialLoaded;
		_staticInterstitialAd.OnInterstitialShownEvent += OnInterstitialShown;
		_staticInterstitialAd.OnInterstitialFailedEvent += OnInterstitialFailed;
		_staticInterstitialAd.OnInterstitialDismissedEvent += OnInterstitialClosed;
		_staticInterstitialAd.OnInterstitialClickedEvent += OnInterstitialClicked;
		
		//Video_Interstitial Ads
		_videoInterstitialAd.OnInterstitialRequestedEvent += OnInterstitialRequested;
		_videoInterstitialAd.OnInterstitialLoadedEvent += OnInterstitialLoaded;
		_videoInterstitialAd.OnInterstitialShownEvent += OnInterstitialShown;
		_videoInterstitialAd.OnInterstitialFailedEvent += OnInterstitialFailed;
		_videoInterstitialAd.OnInterstitialDismissedEvent += OnInterstitialClosed;
		_videoInterstitialAd.OnInterstitialClickedEvent += OnInterstitialClicked;

		//Rewarded Ads V1
		_rewardedAdV1.OnRewardedVideoRequestedEvent += OnRewardedVideoRequested;
		_rewardedAdV1.OnRewardedVideoLoadedEvent += OnRewardedViedoLoaded;
		_rewardedAdV1.OnRewardedVideoShownEvent += OnRewardedVideoShown;
		_rewardedAdV1.OnRewardedVideoFailedEvent += OnRewardedVideoFailed;
		_rewardedAdV1.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
		_rewardedAdV1.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
		_rewardedAdV1.OnRewardedVideoClickedEvent += OnRewardedVideoClicked;
		
		//Rewarded Ads V2
		_rewardedAdV2.OnRewardedVideoRequestedEvent += OnRewardedVideoRequested;
		_rewardedAdV2.OnRewardedVideoLoadedEvent += OnRewardedViedoLoaded;
		_rewardedAdV2.OnRewardedVideoShownEvent += OnRewardedVideoShown;
		_rewardedAdV2.OnRewardedVideoFailedEvent += OnRewardedVideoFailed;
		_rewardedAdV2.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
		_rewardedAdV2.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
		_rewardedAdV2.OnRewardedVideoClickedEvent += OnRewardedVideoClicked;
	}

	//Callbacks
		
	//Banner Ads
	private void OnBannerAdRequested(string adUnit)
	{
		SendAdTracking("banner", "requested", adUnit);
	}

	/// <summary>
	/// A load is tracked as shown. Visibility is then rechecked at the end of the frame against the
	/// screen that was on top when the load arrived.
	/// </summary>
	private void OnBannerAdLoaded(string adUnit, float bannerHeight)
	{
		WellaLor.TweenedScreen currBaseScreen = PSScreenManager.GetTopMostTweenedScreen();
		StartCoroutine(HideBannerAd(currBaseScreen));
		SendAdTracking("banner", "shown", adUnit);
	}

	/// <summary>
	/// Only ever hides the banner, never shows it. It hides when the captured screen fails
	/// CanShowBannerAd, or when that screen is the gameboard and CanShowBannerAdOnGameboard fails.
	/// </summary>
	private IEnumerator HideBannerAd(WellaLor.TweenedScreen currBaseScreen)
	{
		yield return new WaitForEndOfFrame();
		bool canShowBannerAd = CanShowBannerAd(currBaseScreen);
		if (!canShowBannerAd)
		{
			_bannerAd.HideAd();
		}
		else if (currBaseScreen is GameboardScreen)
		{
			canShowBannerAd = CanShowBannerAdOnGameboard();
			if (!canShowBannerAd)
			{
				_bannerAd.HideAd();
			}
		}
	}

	private void OnBannerAdShown(string adUnit)
	{
		WellaLor.TweenedScreen currBaseScreen = PSScreenManager.GetTopMostTweenedScreen();
		StartCoroutine(HideBannerAd(currBaseScreen));
		SendAdTracking("banner", "shown", adUnit);
	}

	private void OnBannerAdFailed(string adUnit, string error)
	{
		SendAdTracking("banner", "failed", adUnit);
	}
	
	private void OnBannerAdClicked(string adUnit)
	{
		SendAdTracking("banner", "click", adUnit);
	}

	//Interstitial Ads
	private void OnInterstitialRequested(string adUnit)
	{
		SendAdTracking("interstitial", "requested", adUnit);
	}

	/// <summary>
	/// A newly pulled interstitial can serve as W2E backfill, so the store jewel dot is raised when
	/// the IAPOptimisations experiment is on and CanWatchW2EAdOnStoreScreen agrees.
	/// </summary>
	private void OnInterstitialLoaded(string adUnit)
	{
		SendAdTracking("interstitial", "pulled", adUnit);

		if(Experiments.IAPOptimisations != 0 && CanWatchW2EAdOnStoreScreen())
		{
			IAPManager.RaiseOnShowStoreScreenJewelNotif(BottomPanelJewelNotifTag.DOT, true);
		}
	}

	/// <summary>
	/// When the interstitial is serving a rewarded request, the whole rewarded sequence runs here
	/// on show: shown, then success, then close. Because the close clears the flags, the matching
	/// OnInterstitialClosed finds _rewardedVideoShown false and raises nothing again.
	/// </summary>
	private void OnInterstitialShown(string adUnit)
	{
		string track_p = "";
		if(_rewardedBackFillUsed)
		{
			track_p = "w2e";
		}
		else
		{
			track_p = "interstitial";
		}
		SendAdTracking(track_p, "shown", adUnit);
		
		if(_rewardedVideoShown)
		{
			RaiseOnRewardedVideoShownEvent();
			RaiseOnSuccessfullRewardedVideoWatched();
			RaiseOnRewardedVideoClosedEvent();
		}
	}

	private void OnInterstitialFailed(string adUnit, string error)
	{
		SendAdTracking("interstitial", "failed", adUnit);
	}

	/// <summary>
	/// Raises the rewarded sequence only if the shown callback did not already finish the
	/// backfilled flow.
	/// </summary>
	private void OnInterstitialClosed(string adUnit)
	{
		SendAdTracking("interstitial", "closed", adUnit);
		if(_rewardedVideoShown)
		{
			RaiseOnRewardedVideoShownEvent();
			RaiseOnSuccessfullRewardedVideoWatched();
			RaiseOnRewardedVideoClosedEvent();
		}
	}

	private void OnInterstitialClicked(string adUnit)
	{
		SendAdTracking("interstitial", "click", adUnit);
	}

	//Rewarded Video Ads
	private void OnRewardedVideoRequested(string adUnit)
	{
		SendAdTracking("w2e", "requested", adUnit);
	}

	/// <summary>
	/// Same jewel-dot rule as OnInterstitialLoaded, applied when a rewarded unit loads.
	/// </summary>
	private void OnRewardedViedoLoaded(string adUnit)
	{
		SendAdTracking("w2e", "pulled", adUnit);

		if(Experiments.IAPOptimisations != 0 && CanWatchW2EAdOnStoreScreen())
		{
			IAPManager.RaiseOnShowStoreScreenJewelNotif(BottomPanelJewelNotifTag.DOT, true);
		}
	}

	private void OnRewardedVideoShown(string adUnit)
	{
		SendAdTracking("w2e", "shown", adUnit);
		RaiseOnRewardedVideoShownEvent();
	}

	private void OnRewardedVideoFailed(string adUnit, string error)
	{
		SendAdTracking("w2e", "failed", adUnit);
		RaiseOnRewardedVideoFailedEvent();
	}

	/// <summary>
	/// A close resets the flow and drops any unclaimed success handler, so a reward counts only if
	/// OnRewardedVideoReceivedReward arrives before the close.
	/// </summary>
	private void OnRewardedVideoClosed(string adUnit)
	{
		SendAdTracking("w2e", "closed", adUnit);
		if(_rewardedVideoShown)
		{
			RaiseOnRewardedVideoClosedEvent();
		}
	}

	/// <summary>
	/// Reward callback for the two rewarded units; arg1 and arg2 are not used.
	/// </summary>
	private void OnRewardedVideoReceivedReward(string adUnit, string arg1, float arg2)
	{
		SendAdTracking("w2e", "completed", adUnit);
		if(_rewardedVideoShown)
		{
			RaiseOnSuccessfullRewardedVideoWatched();
		}
	}
	
	private void OnRewardedVideoClicked(string adUnit)
	{
		SendAdTracking("w2e", "click", adUnit);
	}

	/// <summary>
	/// Every ad event becomes one ad_tracking counter. track_o is the unit label, track_e is
	/// gameboard or main depending on the top tweened screen, and track_f comes from the internet
	/// check at event time. For example, a static interstitial click on the gameboard while online
	/// sends interstitial, click, it, gameboard, mopub, online.
	/// </summary>
	private void SendAdTracking(string track_p, string track_c, string adUnit = "")
	{
		string track_o = !String.IsNullOrEmpty(adUnit) ? GetTrackOFromAdUnit(adUnit) : "";
		string track_e = "main";
		string track_f = (UIController.instance.CheckForInternet(false) ? "online" : "offline");
		if(PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen))) {
			track_e = "gameboard";
		}
		Track.TrackCounter("ad_tracking", track_p, track_c, track_o, track_e, "mopub", track_f);
	}

	/// <summary>
	/// Base banner gate for every screen. It returns false when the BannerAds experiment is 0, on
	/// the login, splash or gameboard FTUE screens, or before the user sync id and game name are
	/// set. Otherwise it returns true once TotalTurnCount reaches Runtime.BannerAdsUnlock; for
	/// example, 20 turns with an unlock of 20 passes.
	/// </summary>
	public bool CanShowBannerAd(WellaLor.BaseScreen screen)
	{
		bool canShowAd = false;
		if(Experiments.BannerAds == 0 ||
		   screen is LoginScreen ||
		   screen is SplashScreen ||
		   screen is GameboardFTUEScreen ||
		   User.UserInstance == null ||
		   string.IsNullOrEmpty(User.UserInstance.SyncId) ||
		   Game.GameInstance == null || string.IsNullOrEmpty(Game.GameInstance.Name))
		{
			return canShowAd;
		}
		
		if (Game.GameInstance.TotalTurnCount >= Runtime.BannerAdsUnlock)
		{
			canShowAd = true;
		}
		return canShowAd;
	}

	/// <summary>
	/// Reads the current top tweened screen rather than taking a parameter. It needs BannerAds
	/// other than 1 and the base gate, and when that screen is the gameboard the aspect ratio must
	/// also be under NO_ADS_DEVICE_ASPECT_RATIO; any other top screen skips the ratio check.
	/// </summary>
	public bool CanShowBannerAdOnGameboard()
    {
	    bool canShowAd = false;
	    WellaLor.TweenedScreen topTweenedScreen =
		    PSScreenManager.GetTopMostTweenedScreen();
	    canShowAd = Experiments.BannerAds != 1 &&
	                CanShowBannerAd(topTweenedScreen);
	    if (canShowAd && topTweenedScreen is GameboardScreen)
	    {
		    float deviceAspectRatio = PSUtil.GetAspectRatio();
		    if (deviceAspectRatio < NO_ADS_DEVICE_ASPECT_RATIO)
		    {
			    canShowAd = true;
		    }
		    else
		    {
			    canShowAd = false;
		    }
	    }

	    return canShowAd;
    }

	/// <summary>
	/// Runs for each screen opened through PSScreenManager. When a banner is allowed, it is
	/// requested if nothing has loaded and the SDK is ready; otherwise ShowAd is called if the
	/// banner is not in view, which includes the case before SDK initialisation.
	/// </summary>
	private void CheckAndShowBannerAd(BaseScreen basescreen, object[] args)
	{
		if (basescreen == null)
		{
			return;
		}

		bool canShowAd = CanShowBannerAd(basescreen);
		if (canShowAd && basescreen is GameboardScreen)
		{
			canShowAd = CanShowBannerAdOnGameboard();
		}

		if (canShowAd)
		{
			if(!_bannerAd.IsAdLoaded && _isSdkInitialised)
			{
				_bannerAd.RequestBanner();
			}
			else if(!_bannerAd.IsAdInView)
			{
				_bannerAd.ShowAd();
			}
		}
		else
		{
			_bannerAd.HideAd();
		}

		// Cases: on the gameboard with a banner, (false, true) is passed to AdjustScreenCanvasSize
		// and true to ToggleAdBanner. On the gameboard without a banner, both flags are false and
		// false is passed. On another screen with a banner, (true, false) is passed and true goes
		// to ToggleAdBanner.
		bool isAdjustableScreen = canShowAd;
		bool bottomMenuAdjust = false;
		bool tryCanShowAd = basescreen is GameboardScreen;
		if (canShowAd && tryCanShowAd)
		{
			isAdjustableScreen = false;
			bottomMenuAdjust = true;
		}

		AdjustScreenCanvasSize(isAdjustableScreen, bottomMenuAdjust);
		bool toAdjust = isAdjustableScreen;
		if (tryCanShowAd)
		{
			toAdjust = bottomMenuAdjust;
		}

		UIController.instance.ToggleAdBanner(toAdjust);
	}

	/// <summary>
	/// First pass: with adjustScreenSize, a canvas whose top offset is still 0 moves down by
	/// BANNER_SCREEN_OFFSET; without it, any canvas below 0 returns to 0. Canvases already in the
	/// target state are left alone, so repeated calls do not stack the offset.
	/// </summary>
	private void AdjustScreenCanvasSize(bool adjustScreenSize, bool adjustOtherCanvases = false)
    {
	    float offset = adjustScreenSize ? BANNER_SCREEN_OFFSET : 0f;
	    List<RectTransform> screenManagerCanvases =
		    ScreenManager.Instance.GetCurrentActiveScreenManagerCanvases();
	    int count = screenManagerCanvases.Count;
	    for (int i = 0; i < count; i++)
	    {
		    RectTransform screenCanvasRect = screenManagerCanvases[i];
		    if (screenCanvasRect.offsetMax.y < 0f && !adjustScreenSize)
		    {
			    //screen adjustment was done and needs to be reset
			    screenCanvasRect.offsetMax = new Vector2(0f, offset);
			    screenCanvasRect.offsetMin =
				    Constants.VECTOR3_ZERO;
		    }
		    else if (screenCanvasRect.offsetMax.y == 0f & adjustScreenSize)
		    {
			    //adjustment not done and needs to be done
			    screenCanvasRect.offsetMax = new Vector2(0f, offset);
			    screenCanvasRect.offsetMin =
				    Constants.VECTOR3_ZERO;
		    }
	    }

	    // Second pass skips index 0. It gives every other canvas still at 0 the banner offset and
	    // resets any canvas not at 0 to zero offsets.
	    if (adjustOtherCanvases)
	    {
		    offset = BANNER_SCREEN_OFFSET;
		    for (int i = 1; i < count; i++)
		    {
			    RectTransform screenCanvasRect = screenManagerCanvases[i];
			    if (screenCanvasRect.offsetMax.y == 0f & adjustOtherCanvases)
			    {
				    //adjustment not done and needs to be done
				    screenCanvasRect.offsetMax = new Vector2(0f, offset);
				    screenCanvasRect.offsetMin =
					    Constants.VECTOR3_ZERO;
			    }
			    else
			    {
				    //reset all canvases to original offset
				    screenCanvasRect.offsetMax =
					    Constants.VECTOR3_ZERO;
				    screenCanvasRect.offsetMin =
					    Constants.VECTOR3_ZERO;
			    }
		    }
	    }
    }

	/// <summary>
	/// Gameboard interstitial gate. After the SDK, experiment, turn-unlock and top-screen checks,
	/// an ad is allowed if passesBasicSyncChecks accepts the last timestamp against
	/// InterstitialResetCooldown minutes. It is also allowed if enough turns have passed and the
	/// variant's cooldown check also passes. For example, with a turn requirement of 5 and the last
	/// ad at turn 10, turn 15 meets the turn part and turn 14 does not. An experiment value other
	/// than 1 or 2 leaves both requirements at 0.
	/// </summary>
	public static bool CanShowInterstitialAdOnGameboard()
	{
		bool showAd = false;
		if (!instance._isSdkInitialised || Experiments.InterstitialAds == 0 || Game.GameInstance == null || 
		    Game.GameInstance.TotalTurnCount < Runtime.InterstitialAdsUnlock ||
		    !PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen))) {
			return showAd;
		}
		
		int requiredtCoolDownTimes = 0;
		int requiredCoolDownTime = 0;

		if (Experiments.InterstitialAds == 1) {
			requiredtCoolDownTimes = Runtime.InterstitialCooldownTurnTimeKvpVar1.Key;
			requiredCoolDownTime = Runtime.InterstitialCooldownTurnTimeKvpVar1.Value;
		} 
		else if (Experiments.InterstitialAds == 2) {
			requiredtCoolDownTimes = Runtime.InterstitialCooldownTurnTimeKvpVar2.Key;
			requiredCoolDownTime = Runtime.InterstitialCooldownTurnTimeKvpVar2.Value;
		}

		if ((PSUtil.passesBasicSyncChecks(instance._lastInterstitialShownCooldownTurnTimeKvp.Value, Runtime.InterstitialResetCooldown * Constants.SECONDS_IN_A_MINUTE)) || 
		    (Game.GameInstance.TotalTurnCount - instance._lastInterstitialShownCooldownTurnTimeKvp.Key >= requiredtCoolDownTimes && 
		      PSUtil.passesBasicSyncChecks(instance._lastInterstitialShownCooldownTurnTimeKvp.Value,
			     requiredCoolDownTime))) {
			showAd = true;
		}
		
		return showAd;
	}

	/// <summary>
	/// Shows the chosen type only if that unit is loaded and ready; otherwise nothing is shown and
	/// the counters stay unchanged. On a show, the same-type streak grows, a type switch restarts
	/// it at 1, and the turn and timestamp are stored for the cooldown. Both rewarded flags are
	/// cleared whether or not an ad was shown.
	/// </summary>
	public void ShowInterstitialAdOnGameboard()
	{
		AdType adTypeToShow = GetInterstitialAdTypeToShowOnGameboard();
		bool hasShownAd = false;
		if (adTypeToShow == AdType.VideoInterstitial && _videoInterstitialAd.IsAdLoaded && 
		    _videoInterstitialAd.IsAdReadyToBeShown) {
			_videoInterstitialAd.ShowAd();
			hasShownAd = true;
		}
		else if(adTypeToShow == AdType.StaticInterstitial && _staticInterstitialAd.IsAdLoaded && 
		        _staticInterstitialAd.IsAdReadyToBeShown){
			_staticInterstitialAd.ShowAd();
			hasShownAd = true;
		}
		
		if (hasShownAd) {
			int count = _lastInterstitialShownAdTypeToCountKvp.Key == adTypeToShow ? _lastInterstitialShownAdTypeToCountKvp.Value : 0;
			count++;
			_lastInterstitialShownAdTypeToCountKvp =
				new KeyValuePair<AdType, int>(adTypeToShow, count);
			long currTimeStamp = PSUtil.GetCurrentTimestamp();
			_lastInterstitialShownCooldownTurnTimeKvp = 
				new KeyValuePair<int, long>(Game.GameInstance.TotalTurnCount, currTimeStamp);
		}

		if(_rewardedVideoShown)
		{
			_rewardedVideoShown = false;
		}
		
		if(_rewardedBackFillUsed)
			_rewardedBackFillUsed = false;
	}
	
	/// <summary>
	/// Alternates types in streaks. With VideoInterstitialFrequency 2 and
	/// StaticInterstitialFrequency 1, the order is video, video, static, video, video, static. A
	/// video choice falls back to static when the video unit is not loaded and ready; a static
	/// choice is returned as is.
	/// </summary>
	private AdType GetInterstitialAdTypeToShowOnGameboard()
	{
		AdType adTypeToShow;
		switch (_lastInterstitialShownAdTypeToCountKvp.Key)
		{
			case AdType.None:
				adTypeToShow = AdType.VideoInterstitial;
				break;
			case AdType.VideoInterstitial:
				int count = _lastInterstitialShownAdTypeToCountKvp.Value;
				if (count < Runtime.VideoInterstitialFrequency)
				{
					adTypeToShow = AdType.VideoInterstitial;
				}
				else
				{
					adTypeToShow = AdType.StaticInterstitial;
				}
				break;
			case AdType.StaticInterstitial:
				count = _lastInterstitialShownAdTypeToCountKvp.Value;
				if (count < Runtime.StaticInterstitialFrequency)
				{
					adTypeToShow = AdType.StaticInterstitial;
				}
				else
				{
					adTypeToShow = AdType.VideoInterstitial;
				}
				break;
			default:
				adTypeToShow = AdType.StaticInterstitial;
				PSGameUtil.LoggerError("AdNetwork", "GetInterstitialAdTypeToShowOnGameboard",
					"Wrong adtype passed. Please Check And Fix the error");
				break;
		}

		if (adTypeToShow == AdType.VideoInterstitial)
		{
			if (!_videoInterstitialAd.IsAdLoaded || !_videoInterstitialAd.IsAdReadyToBeShown)
			{
				adTypeToShow = AdType.StaticInterstitial;
			}
		}

		return adTypeToShow;
	}

	/// <summary>
	/// Applies any due count reset before the cooldown check, so calling it can zero
	/// _rewardedVideosShownBeforeCooldownResetCount.
	/// </summary>
	public bool CanWatchLimitedRewardedAd()
	{
		CheckAndResetRewardedVideoCount();
		return !IsRewardedVideoInCooldownForStoreScreen();
	}

	/// <summary>
	/// W2E is offered on the store when some unit can play, including interstitial backfill, and
	/// the store-screen cooldown is not active.
	/// </summary>
	public bool CanWatchW2EAdOnStoreScreen()
	{
		bool isVideoLoaded = CanShowRewardedVideoAd();
		bool isRewardedVideoInCoolDown = !CanWatchLimitedRewardedAd();
		return isVideoLoaded && !isRewardedVideoInCoolDown;
	}
	
	/// <summary>
	/// The cooldown length is chosen by payer status in hours and converted to seconds before the
	/// passesBasicSyncChecks call on the cooldown start time.
	/// </summary>
	private bool IsRewardedVideoInCooldownForStoreScreen()
	{
		var cooldownInHours = Game.GameInstance.IsPayer ? Runtime.W2EStoreScreenCooldownForPayerInHours : Runtime.W2EStoreScreenCooldownForNonPayerInHours;
		if(PSUtil.passesBasicSyncChecks(_rewardedVideoCooldownStartTime, Constants.SECONDS_IN_AN_HOUR * cooldownInHours))
		{
			return false;
		}
		//CoolDown
		return true;
	}

	/// <summary>
	/// Negative counts are clamped to 0. Otherwise the count is zeroed once the payer or non-payer
	/// reset window has passed since the window start; that start is stamped again only when the
	/// next counted watch brings the count back to 1.
	/// </summary>
	private void CheckAndResetRewardedVideoCount()
	{
		if(_rewardedVideosShownBeforeCooldownResetCount <= 0)
		{
			_rewardedVideosShownBeforeCooldownResetCount = 0;
			return;
		}
		
		var maxResetTime = Game.GameInstance.IsPayer ? Runtime.W2EStoreScreenCountResetTimeForPayerInHours : Runtime.W2EStoreScreenCountResetTimeForNonPayerInHours;
		if(PSUtil.passesBasicSyncChecks(_rewardedVideoRollingWindowStartTime, Constants.SECONDS_IN_AN_HOUR * maxResetTime))
		{
			_rewardedVideosShownBeforeCooldownResetCount = 0;
		}
	}

	/// <summary>
	/// Becomes negative once the cooldown has ended. For example, a start of 1000 with 2 hours
	/// configured gives a reset time of 8200, so at 9000 this returns -800.
	/// </summary>
	public long GetTimeLeftInRewardedVideoCooldown()
	{
		long resetTime = GetRewardedVideoCooldownResetTime();
		return resetTime - PSUtil.GetCurrentTimestamp();
	}

	public long GetRewardedVideoCooldownResetTime()
	{
		var cooldownInHours = Game.GameInstance.IsPayer ? Runtime.W2EStoreScreenCooldownForPayerInHours : Runtime.W2EStoreScreenCooldownForNonPayerInHours;
		return _rewardedVideoCooldownStartTime + Constants.SECONDS_IN_AN_HOUR * cooldownInHours;
	}

	/// <summary>
	/// Uses the same priority as ShowRewardedVideoAd: V1, then V2, then the video and static
	/// interstitials as backfill. It returns false at once when the W2EAds experiment is 0.
	/// </summary>
	public bool CanShowRewardedVideoAd()
	{
		bool canShowAd = false;
		AdUnit adUnitReadyForVideoPlayback = null;
		if(Experiments.W2EAds == 0)
		{
			return canShowAd;
		}
		
		if (_rewardedAdV1.IsAdLoaded && _rewardedAdV1.IsAdReadyToBeShown)
		{
			adUnitReadyForVideoPlayback = _rewardedAdV1;
		} 
		else if (_rewardedAdV2.IsAdLoaded && _rewardedAdV2.IsAdReadyToBeShown)
		{
			adUnitReadyForVideoPlayback = _rewardedAdV2;
		} 
		else if (_videoInterstitialAd.IsAdLoaded && _videoInterstitialAd.IsAdReadyToBeShown)
		{
			adUnitReadyForVideoPlayback = _videoInterstitialAd;
		} 
		else if (_staticInterstitialAd.IsAdLoaded && _staticInterstitialAd.IsAdReadyToBeShown)
		{
			adUnitReadyForVideoPlayback = _staticInterstitialAd;
		}

		if (adUnitReadyForVideoPlayback != null && adUnitReadyForVideoPlayback.IsAdLoaded && 
		    adUnitReadyForVideoPlayback.IsAdReadyToBeShown)
		{
			canShowAd = true;
		}

		return canShowAd;
	}

	/// <summary>
	/// Choosing an interstitial sets _rewardedBackFillUsed, so its shown callback raises the
	/// rewarded events and tracks as w2e. If no unit is ready, nothing is shown and no event fires,
	/// not even the failure event.
	/// </summary>
	public void ShowRewardedVideoAd()
	{
		AdUnit adUnitReadyForVideoPlayback = null;
		if (_rewardedAdV1.IsAdLoaded && _rewardedAdV1.IsAdReadyToBeShown)
		{
			adUnitReadyForVideoPlayback = _rewardedAdV1;
		} 
		else if (_rewardedAdV2.IsAdLoaded && _rewardedAdV2.IsAdReadyToBeShown)
		{
			adUnitReadyForVideoPlayback = _rewardedAdV2;
		} 
		else if (_videoInterstitialAd.IsAdLoaded && _videoInterstitialAd.IsAdReadyToBeShown)
		{
			adUnitReadyForVideoPlayback = _videoInterstitialAd;
		} 
		else if (_staticInterstitialAd.IsAdLoaded && _staticInterstitialAd.IsAdReadyToBeShown)
		{
			adUnitReadyForVideoPlayback = _staticInterstitialAd;
		}

		if (adUnitReadyForVideoPlayback != null)
		{
			_rewardedVideoShown = true;
			if(adUnitReadyForVideoPlayback.ADType == AdType.StaticInterstitial || adUnitReadyForVideoPlayback.ADType == AdType.VideoInterstitial)
				_rewardedBackFillUsed = true;
			adUnitReadyForVideoPlayback.ShowAd();
		}
	}

	/// <summary>
	/// Each tracked impression becomes a mopub_ilrd counter. track_g starts as the publisher
	/// revenue and is replaced by the encrypted CPM from the impression JSON when present; any
	/// exception while reading the JSON leaves the revenue value in place.
	/// </summary>
	private void FireILRDTracking(string adUnit, MoPubBase.ImpressionData impressionData)
	{
		string track_p = !String.IsNullOrEmpty(impressionData.AdGroupId) ? impressionData.AdGroupId : "";
		string track_c = !String.IsNullOrEmpty(impressionData.AdGroupName) ? impressionData.AdGroupName : "";
		string track_o = !String.IsNullOrEmpty(impressionData.AdUnitName) ? impressionData.AdUnitName : "";
		string track_e = !String.IsNullOrEmpty(impressionData.NetworkName) ? impressionData.NetworkName : "";
		string track_f = !String.IsNullOrEmpty(impressionData.NetworkPlacementId) ? impressionData.NetworkPlacementId : "";
		//If encrypted cpm is fetched, use that instead otherwise use normal cpm for ILRD tracking
		string track_g = impressionData.PublisherRevenue.HasValue? impressionData.PublisherRevenue.ToString() : "";
		try
		{
			string ilrdJsonString = impressionData.JsonRepresentation;
			if (!String.IsNullOrEmpty(ilrdJsonString))
			{
				JSONObject ilrdJson = new JSONObject(impressionData.JsonRepresentation);
				if (ilrdJson.HasField(ILRD_DEMAND_PARTNER_DATA))
				{
					JSONObject impressionDataJson = ilrdJson.GetField(ILRD_DEMAND_PARTNER_DATA);
					if (impressionDataJson.HasField(ILRD_ENCRYPTED_CPM))
					{
						string encryptedCPM = impressionDataJson.GetField(ILRD_ENCRYPTED_CPM).str;
						if (!String.IsNullOrEmpty(encryptedCPM))
						{
							track_g = encryptedCPM;
						}
					}
				}
			}
		}
		catch (Exception)
		{
			
		}
		Track.TrackCounter("mopub_ilrd", track_p, track_c, track_o, track_e, track_f, track_g);
	}

	/// <summary>
	/// All three values are stored as strings, which RestoreContent parses back.
	/// </summary>
	public void SaveContent(JSONObject gameData)
	{
		gameData.AddField(REWARDED_VIDEO_COOLDOWN_START_TIME, _rewardedVideoCooldownStartTime.ToString());
		gameData.AddField(REWARDED_VIDEOS_WATCHED_BEFORE_COOLDOWN_RESET_COUNT, _rewardedVideosShownBeforeCooldownResetCount.ToString());
		gameData.AddField(REWARDED_VIDEO_ROLLING_WINDOW_START_TIME, _rewardedVideoRollingWindowStartTime.ToString());
	}
	
	/// <summary>
	/// The presence of the cooldown key is taken to mean all three keys are present. A value that
	/// fails to parse leaves its field at 0, because TryParse writes the default on failure.
	/// </summary>
	public void RestoreContent(JSONObject gameData)
	{
		if(gameData.HasField(REWARDED_VIDEO_COOLDOWN_START_TIME))
		{
			long.TryParse(gameData.GetField(REWARDED_VIDEO_COOLDOWN_START_TIME).str, out _rewardedVideoCooldownStartTime); 
			int.TryParse(gameData.GetField(REWARDED_VIDEOS_WATCHED_BEFORE_COOLDOWN_RESET_COUNT).str, out _rewardedVideosShownBeforeCooldownResetCount);
			long.TryParse(gameData.GetField(REWARDED_VIDEO_ROLLING_WINDOW_START_TIME).str, out _rewardedVideoRollingWindowStartTime); 
		}
	}
	
	/// <summary>
	/// Ignored until the SDK is initialised; the state at startup is applied instead by
	/// CheckAndSetMopubConsent from OnSdkInitializedEvent.
	/// </summary>
	private void UpdateMopubConsent(bool consentGranted, string chosenReason = "")
	{
		if (!_isSdkInitialised) {
			return;
		}
		if(consentGranted) {
			MoPub.PartnerApi.GrantConsent();
		}
		else {
			MoPub.PartnerApi.RevokeConsent();
		}
	}

	/// <summary>
	/// Android JNI call that passes the consent flag to a Java class; the using block disposes the
	/// class reference afterwards.
	/// </summary>
	private void SendConsentToNativePlatform(bool consentGranted)
	{
		using (AndroidJavaClass in_obsarioGameSpecific = new AndroidJavaClass("in.obsario.GameSpecific"))
		{
			in_obsarioGameSpecific.CallStatic("UpdateAdNetworkConsentStatus", consentGranted);
		}
	}

	/// <summary>
	/// Consented and PotentialWhitelist both count as granted; every other status is sent as not
	/// granted.
	/// </summary>
	private void OnConsentStatusChanged(MoPubBase.Consent.Status oldStatus, MoPubBase.Consent.Status newStatus, bool canCollectPII) {
		bool consentGranted = newStatus == MoPubBase.Consent.Status.Consented ||
		                      newStatus == MoPubBase.Consent.Status.PotentialWhitelist;
		SendConsentToNativePlatform(consentGranted);
		SendMopubConsentTracking(consentGranted);
	}

	/// <summary>
	/// Users created less than a day ago count as new. For example, 30000 s since creation floors
	/// 0.35 days to 0 and gives new_user, while 90000 s gives 1 and old_user.
	/// </summary>
	private void SendMopubConsentTracking(bool consentGranted)
	{
		long currTimeStamp = PSUtil.GetCurrentTimestamp();
		long createdTimestamp = Game.GameInstance.Created;
		string track_o = "old_user";
		int nosOfDaysOld = Mathf.FloorToInt((currTimeStamp - createdTimestamp) / (24f * Constants.SECONDS_IN_AN_HOUR));
		if (nosOfDaysOld == 0)
		{
			track_o = "new_user";
		}
		Track.TrackCounter("mopub_consent", track_o, consentGranted.ToString(), "", "", "", "");
	}
	
	/// <summary>
	/// An empty stored status counts as consented when the privacy policy is accepted or acceptance
	/// is required. A null user, or any other status, leads to a consent revoke.
	/// </summary>
	private void CheckAndSetMopubConsent()
	{
		bool consentGranted = false;
		if (User.UserInstance != null)
		{
			string userConsentStatus = User.UserInstance.ConsentStatus;
			if (string.IsNullOrEmpty(userConsentStatus) &&
			    (Library.PrivacyPolicy.IsCurrentPrivacyAccepted() ||
			     Library.PrivacyPolicy.IsPrivacyAcceptanceRequired()))
			{
				userConsentStatus = User.UserConsentStatus.Consented.ToString();
			}

			if (User.UserConsentStatus.Consented.ToString().Equals(userConsentStatus))
			{
				consentGranted = true;
			}
		}

		UpdateMopubConsent(consentGranted);
	}

	private string GetTrackOFromAdUnit(string adUnit)
	{
		return AD_UNIT_TRACK_MAP.ContainsKey(adUnit) ? AD_UNIT_TRACK_MAP[adUnit] : "";
	}

	/// <summary>
	/// Detaches the handlers Awake added to the static screen-manager and privacy events.
	/// </summary>
	private void OnDestroy()
	{
		PSScreenManager.OnScreenManagerScreenOpened -= CheckAndShowBannerAd;
		common_infra.Unity.PSPrivacyHelper.OnUserConsentUpdated -= UpdateMopubConsent;
	}
}
