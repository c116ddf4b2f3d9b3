/*
 * Decides when banner, interstitial and rewarded ads may show, drives one ad mediation component,
 * and keeps the rewarded-video caps and cooldowns in GamesAdsDataManager local data. Awake hooks
 * screen-open, consent and day-change events, then waits for either the entity read (existing
 * user) or the login flow (new user); both lead to InitialiseAdMediationSdk, which builds and
 * configures the mediation component, subscribes its callbacks and starts the SDK. Mediation
 * callbacks feed private handlers, which raise the static Actions that callers subscribe to; most
 * rewarded Actions are cleared after one invoke. A rewarded show sets two flags through out
 * parameters, and those flags decide whether later rewarded or interstitial callbacks grant a
 * reward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using common_infra.SDKWrappers.AdServices;
using common_infra.SDkWrappers.AdServices;
using common_infra.Unity;
using WellaLor;


/// <summary>
/// Singleton MonoBehaviour: the static instance is set in Awake, and the static Raise helpers reach
/// instance fields through it, so they need Awake to have run first.
/// </summary>
public class GamesAdsManager : MonoBehaviour
{
    /// <summary>
    /// Aspect-ratio threshold read by CanAdjustScreenSizeForGameboard; only ratios strictly below
    /// it let a gameboard screen reserve banner space.
    /// </summary>
    private const float NO_ADS_DEVICE_ASPECT_RATIO = 0.56f;
    /// <summary>
    /// Written as offsetMax.y on screen canvases to pull their top edge down by 150 units while
    /// banner space is reserved; 0 is written to release that space.
    /// </summary>
    private const float BANNER_SCREEN_OFFSET = -150;
    
    /// <summary>
    /// Assigned in Awake and never cleared in the shown code.
    /// </summary>
    public static GamesAdsManager instance { get; private set; }
    
    [Space]
    [Header("GAMEOBJECT REFERENCES")]

    [SerializeField] private AdNetworkConfigScripatableObject _scripatableObjectAndroid;
    /// <summary>
    /// Awake keeps one of these two assets in _scripatableObject, chosen by platform.
    /// </summary>
    [SerializeField] private AdNetworkConfigScripatableObject _scripatableObjectIOS;

    #region RewardedVideo
    
    /// <summary>
    /// Set once in InitialiseAdMediationSdk.
    /// </summary>
    private MediationType                                   _mediationType;
    /// <summary>
    /// Null until InitialiseAdMediationSdk runs. Some public methods guard against null, but
    /// ShowBannerAd, HideBannerAd, RequestInterstitial, ShowRewardedVideoAd and
    /// CanShowInterstitialAd call it directly, so those need initialisation to have happened.
    /// </summary>
    private BaseAdMediation                                 _baseAdMediation;
    /// <summary>
    /// Written through the out parameter of ShowRewardedVideoAd. While true, a rewarded callback or
    /// an interstitial shown or dismissed callback may grant the reward.
    /// </summary>
    private bool                                            _rewardedVideoShown               = false;
    /// <summary>
    /// Also written by ShowRewardedVideoAd; when true, the rewarded request was served by an
    /// interstitial.
    /// </summary>
    private bool                                            _rewardedBackFillUsed             = false;
    /// <summary>
    /// Holds the last interstitial type shown and how many shows of that type have run in a row.
    /// For example, two STATIC shows in a row leave (STATIC, 2).
    /// </summary>
    private KeyValuePair<AdType, int>                       _lastInterstitialShownAdTypeToCountKvp;


    /// <summary>
    /// Rewarded-video subscribers: the Raise helpers invoke this and the next three Actions once
    /// and then set them to null, so a caller must subscribe again before each show.
    /// </summary>
    public static Action OnSuccessfullRewardedVideoWatched;
    public static Action OnRewardedVideoClosedEvent;
    public static Action OnRewardedVideoFailedEvent;
    public static Action OnRewardedVideoShownEvent;
    /// <summary>
    /// Unlike the rewarded Actions above, this and OnInterstitialClosed are never cleared by the
    /// code here, so their subscribers stay until they remove themselves.
    /// </summary>
    public static Action<bool> ActionToPerformOnAdAvailabilityChanged;
    public static Action OnInterstitialClosed;

    /// <summary>
    /// Updates the watch counters for the active W2EOpts branch, saves GamesAdsDataManager, and
    /// only then invokes the reward subscribers and clears them, so the counters are saved before
    /// the subscribers run.
    /// </summary>
    private static void RaiseOnSuccessfullRewardedVideoWatched()
    {
        if (Experiments.W2EOpts == 0)
        {
            instance.UpdateParametersOnSuccessfulRewardedVideoWatchedForW2eControl();
        }
        else
        {
            instance.UpdateParametersOnSuccessfulRewardedVideoWatchedForW2eVariant();
        }
        
        PSGameUtil.RequestSaveContent(GamesAdsDataManager.Instance, true);
        
        if (OnSuccessfullRewardedVideoWatched != null)
        {
            OnSuccessfullRewardedVideoWatched.Invoke();
            OnSuccessfullRewardedVideoWatched = null;
        }
    }

    /// <summary>
    /// Control branch counts only watches made while StoreScreenV2 is the top base screen. The
    /// first counted watch starts the rolling window; the watch that reaches the payer or non-payer
    /// cap starts the cooldown. With a cap of 3: the first watch stamps the window start, the
    /// second changes no timestamp, the third stamps the cooldown start.
    /// </summary>
    private void UpdateParametersOnSuccessfulRewardedVideoWatchedForW2eControl()
    {
        if (PSScreenManager.IsTopBaseScreenOfType(typeof(StoreScreenV2)))
        {
            GamesAdsDataManager.Instance.LocalData.RewardedVideosShownBeforeCooldownResetCountControl++;

            int rewardedVideoMaxTriesCount = Game.GameInstance.IsPayer
                ? RuntimeWrapper.W2EStoreScreenVideosCountForPayer
                : RuntimeWrapper.W2EStoreScreenVideosCountForNonPayer;

            //Setting Rolling window start time
            if (GamesAdsDataManager.Instance.LocalData
                    .RewardedVideosShownBeforeCooldownResetCountControl == 1)
            {
                GamesAdsDataManager.Instance.LocalData.RewardedVideoRollingWindowStartTimeControl =
                    PSUtil.GetCurrentTimestamp();
            }
            else if (GamesAdsDataManager.Instance.LocalData
                .RewardedVideosShownBeforeCooldownResetCountControl >= rewardedVideoMaxTriesCount)
            {
                //Available tries hit the limit, Setting Cooldown start time
                GamesAdsDataManager.Instance.LocalData.RewardedVideoCooldownStartTimeControl =
                    PSUtil.GetCurrentTimestamp();
            }
        }
    }

    /// <summary>
    /// Variant branch counts watches made on StoreScreenV2 or MiniStorePoupV2. Only the first watch
    /// in a window stamps RewardedVideoShownTsVariant; CheckAndResetRewardedVideoCount and
    /// GetRewardedVideoCooldownResetTime measure the reset time from that stamp.
    /// </summary>
    private void UpdateParametersOnSuccessfulRewardedVideoWatchedForW2eVariant()
    {
        var topMostBaseScreen = PSScreenManager.GetTopMostBaseScreen();
        if (topMostBaseScreen is StoreScreenV2 || topMostBaseScreen is MiniStorePoupV2)
        {
            int rewardedVideoMaxWatchCount = Game.GameInstance.IsPayer
                ? RuntimeWrapper.W2EOptsRuntime[Experiments.W2EOpts].payerW2eCap
                : RuntimeWrapper.W2EOptsRuntime[Experiments.W2EOpts].nonPayerW2eCap;

            GamesAdsDataManager.Instance.LocalData.RewardedVideoWatchedCountVariant++;

            if (GamesAdsDataManager.Instance.LocalData.RewardedVideoWatchedCountVariant == 1)
            {
                GamesAdsDataManager.Instance.LocalData.RewardedVideoShownTsVariant = PSUtil.GetCurrentTimestamp();
            }
        }
    }

    /// <summary>
    /// Ends an interstitial backfill sequence: it also drops any pending reward subscribers and clears
    /// both shown flags, so any later reward callback is ignored.
    /// </summary>
    private static void RaiseOnRewardedVideoClosedEvent()
    {
        if (OnRewardedVideoClosedEvent != null)
        {
            OnRewardedVideoClosedEvent.Invoke();
            OnRewardedVideoClosedEvent = null;
        }

        OnSuccessfullRewardedVideoWatched = null;
        instance._rewardedVideoShown = false;
        instance._rewardedBackFillUsed = false;
    }

    /// <summary>
    /// Raised from the rewarded load-failure callback; subscribers run once and are then dropped.
    /// </summary>
    private static void RaiseOnRewardedVideoFailedEvent()
    {
        if (OnRewardedVideoFailedEvent != null)
        {
            OnRewardedVideoFailedEvent.Invoke();
            OnRewardedVideoFailedEvent = null;
        }
    }

    /// <summary>
    /// Can be reached from the rewarded opened callback, the rewarded shown callback and the
    /// interstitial backfill sequence. Because the Action is cleared after its first invoke, each
    /// subscription runs at most once even when several of these fire.
    /// </summary>
    private static void RaiseOnRewardedVideoShownEvent()
    {
        if (OnRewardedVideoShownEvent != null)
        {
            OnRewardedVideoShownEvent.Invoke();
            OnRewardedVideoShownEvent = null;
        }
    }

    /// <summary>
    /// Passes the mediation's availability value straight through and keeps its subscribers.
    /// </summary>
    private static void RaiseActionToPerformOnAdAvailabilityChanged(bool adAvailabilityChanged)
    {
        if (ActionToPerformOnAdAvailabilityChanged != null)
        {
            ActionToPerformOnAdAvailabilityChanged.Invoke(adAvailabilityChanged);
        }
    }

    /// <summary>
    /// Runs on every interstitial dismissal, whether or not the interstitial stood in for a
    /// rewarded video.
    /// </summary>
    private static void RaiseOnInterstitialClosed()
    {
        if (OnInterstitialClosed != null)
        {
            OnInterstitialClosed.Invoke();
        }
    }

	#endregion //RewardedVisideo

    /// <summary>
    /// The singleton must be set before any event subscription below can call back into a Raise
    /// helper.
    /// </summary>
    private void Awake()
    {
        instance = this;
        
        // Both handlers run on each screen open: banner show/hide first, then the canvas resizing.
        PSScreenManager.OnScreenManagerScreenOpened += CheckAndShowBannerAd;
        PSScreenManager.OnScreenManagerScreenOpened += CheckAndAdjustScreenSize;
        
        PSPrivacyHelper.OnUserConsentUpdated += UserConsentUpdated;
        
        // OnDayChanged resets the in-memory daily interstitial count.
        PSEngineEvents.RegisterForDayChange(OnDayChanged);
        
        // The iOS config is used on iOS devices; every other platform uses the Android config.
        _scripatableObject = Application.platform == RuntimePlatform.IPhonePlayer ? _scripatableObjectIOS : _scripatableObjectAndroid;
			
        // An existing user initialises the ads SDK after local entities are read; a new user does
        // so after login completes. Both paths call InitialiseAdMediationSdk, which runs its body
        // only once.
        if (UserWrapper.Instance.IsExistingUser())
        {
            PSEngineEvents.onAllEntititesRead += OnAllEntitiesRead;
        }
        else
        {
            PSEngineEvents.onLoginFlowComplete += OnLoginFlowComplete;
        }
    }

    /// <summary>
    /// Any day-change count of 1 or more resets the daily interstitial counter; 0 leaves it
    /// unchanged.
    /// </summary>
    private void OnDayChanged(int daychangecount)
    {
        if (daychangecount >= 1)
        {
            _interstitialShownToday = 0;
        }
    }
    
    private void OnLoginFlowComplete(params object[] args)
    {
        InitialiseAdMediationSdk();
    }

    private void OnAllEntitiesRead(params object[] args)
    {
        InitialiseAdMediationSdk();
    }

    /// <summary>
    /// Set inside InitialiseAdMediationSdk before the SDK starts, so a second login or entity-read
    /// event does nothing. CanShowBannerAdOnGameboard also reads it.
    /// </summary>
    private bool _sdkInitDone = false;
    
    /// <summary>
    /// The order matters: the component is created and configured, the init callback is hooked
    /// before InitialiseSDK so it is in place whenever that callback fires, and consent and the
    /// segment name are pushed before the SDK starts. The ad lifecycle and tracking callbacks are
    /// hooked after InitialiseSDK.
    /// </summary>
    private void InitialiseAdMediationSdk()
    {
        if (_sdkInitDone)
        {
            return;
        }	
        
        _mediationType = MediationType.IronSource;

        _baseAdMediation = gameObject.AddComponent<IronSourceAdMediation>();
        // Uses the IronSource section of the platform asset chosen in Awake.
        _baseAdMediation.SetupConfig("staging",_scripatableObject.IronSourceConfig);

        _track_g = "ironsource";

        _baseAdMediation.OnSdkInitialised += OnSdkInitialised;
        
        _sdkInitDone = true;
        
        // Runs only after _baseAdMediation is assigned, because UpdateConsent returns early while
        // it is null.
        UpdateConsent();

        if (_baseAdMediation is IronSourceAdMediation ironSource)
        {
            // TryGetIronSourceSegmentName returns an empty string when no segment is configured or
            // the lookup throws.
            ironSource.OverrideSegmentName(TryGetIronSourceSegmentName());
        }
        
        _baseAdMediation.InitialiseSDK();

        SubscribeToAdLifecycleCallbacks();

        // Impression tracking goes out unchanged; the other tracking event goes through
        // SendAdTracking, which rewrites some of its fields.
        _baseAdMediation.OnSuccessfulAdImpressionTracked += FireILRDTracking;
        _baseAdMediation.OnSendAdTracking += SendAdTracking;
    }
    
    /// <summary>
    /// Sets track_o on every call to the type name of the top tweened screen, or "main" with a
    /// logged error when there is none, so the caller's track_o value is ignored. track_f is filled
    /// with "online" or "offline" only when the caller left it empty.
    /// </summary>
    private void SendAdTracking(string track_k, string track_p, string track_c,string track_o, string track_f, string track_g, string track_s)
    {
        if (PSScreenManager.GetTopMostTweenedScreen() != null)
        {
            track_o = PSScreenManager.GetTopMostTweenedScreen().GetType().Name;
        }
        else
        {
            track_o = "main";
            PSGameUtil.LoggerError("GamesAdsManager", "SendAdTracking", $"top most tweened screen is null so setting track value to main.");
        }

        if (string.IsNullOrEmpty(track_f))
        {
            track_f = UIController.instance.CheckForInternet(false) ? "online" : "offline";
        }

        Track.TrackCounter(track_k, track_p, track_c, track_o, track_f, track_g, track_s);
    }
    
    /// <summary>
    /// Each experiment flag that is not 0 enables fetching of its ad format. The banner is then
    /// evaluated against the current top base screen, so it matches the screen already open instead
    /// of waiting for the next screen-open event.
    /// </summary>
    private void OnSdkInitialised()
    {
        bool canFetchBannerAds = false;
        bool canFetchInterstitialAds = false;
        bool canFetchW2EAds = false;

        if (Experiments.BannerAds != 0)
        {
            canFetchBannerAds = true;
        }

        if (Experiments.InterstitialAds != 0)
        {
            canFetchInterstitialAds = true;
        }

        if (Experiments.W2EAds != 0)
        {
            canFetchW2EAds = true;
        }

        _baseAdMediation.RequestAds(canFetchBannerAds, canFetchInterstitialAds, canFetchW2EAds);

        CheckAndShowBannerAd(PSScreenManager.GetTopMostBaseScreen(), null);
    }

    #region Ad LifeCycle

    /// <summary>
    /// Banner, interstitial and rewarded handlers are all subscribed to the same mediation
    /// instance; nothing in the shown code unsubscribes them.
    /// </summary>
    private void SubscribeToAdLifecycleCallbacks()
    {
        SubscribeToBannerAdCallbacks();

        SubscribeToInterstitialAdCallbacks();

        SubscribeToRewardedAdCallbacks();
    }

    private void SubscribeToBannerAdCallbacks()
    {
        _baseAdMediation.OnBannerAdRequested    += OnBannerAdRequested;
        _baseAdMediation.OnBannerAdLoaded       += OnBannerAdLoaded;
        _baseAdMediation.OnBannerAdLoadFailed   += OnBannerAdLoadFailed;
        _baseAdMediation.OnBannerAdClicked      += OnBannerAdClicked;
        _baseAdMediation.OnBannerAdCollapsed    += OnBannerAdCollapsed;
        _baseAdMediation.OnBannerAdExpanded     += OnBannerAdExpanded;
        _baseAdMediation.OnBannerAdScreenPresented += OnBannerAdScreenPresented;
        _baseAdMediation.OnBannerAdScreenDismissed += OnBannerAdScreenDismissed;
        _baseAdMediation.OnBannerAdLeftApplication += OnBannerAdLeftApplication;
        _baseAdMediation.OnBannerAdShown        += OnBannerAdShown;
    }

    /// <summary>
    /// Captures the top tweened screen now and checks it again at the end of the frame, so a banner
    /// shown where it is not allowed gets hidden.
    /// </summary>
    private void OnBannerAdShown(string adUnit)
    {
        var currTopTweenedScreen = PSScreenManager.GetTopMostTweenedScreen();
        StartCoroutine(HideBannerAd(currTopTweenedScreen));
    }
    
    private void OnBannerAdLeftApplication()
    {
    }

    private void OnBannerAdScreenDismissed()
    {
    }

    private void OnBannerAdScreenPresented()
    {
    }

    private void OnBannerAdExpanded(string obj)
    {
    }

    private void OnBannerAdCollapsed(string obj)
    {
    }

    /// <summary>
    /// Same deferred check as OnBannerAdShown, for a banner that finishes loading.
    /// </summary>
    private void OnBannerAdLoaded(string adUnit)
    {
        var currTopTweenedScreen = PSScreenManager.GetTopMostTweenedScreen();
        StartCoroutine(HideBannerAd(currTopTweenedScreen));
    }

    /// <summary>
    /// Only ever hides the banner and never shows it. It checks the screen captured when the
    /// callback fired, not the screen on top at the end of the frame. Gameboard screens must also
    /// pass CanShowBannerAdOnGameboard.
    /// </summary>
    IEnumerator HideBannerAd(TweenedScreen currBaseScreen)
    {
        //Waits one frame for Banner to be actually shown on screen
        yield return new WaitForEndOfFrame();

        bool canShowBannerAd = CanShowBannerAd(currBaseScreen);
        if (!canShowBannerAd)
        {
            _baseAdMediation.HideBannerAd();
        }
        else if (currBaseScreen is BaseGameboardScreen || currBaseScreen is DbhGameboardScreen)
        {
            canShowBannerAd = CanShowBannerAdOnGameboard();

            if (!canShowBannerAd)
            {
                _baseAdMediation.HideBannerAd();
            }
        }
    }

    private void OnBannerAdLoadFailed(string obj)
    {
    }

    /// <summary>
    /// Per the mediation contract noted in CheckAndShowBannerAd, an unloaded banner is requested
    /// and shown once loaded.
    /// </summary>
    public void ShowBannerAd()
    {
        _baseAdMediation.ShowBannerAd();
    }
    
    public void HideBannerAd()
    {
        _baseAdMediation.HideBannerAd();
    }

    /// <summary>
    /// The handlers that matter here are shown, loaded and dismissed; the others are empty.
    /// </summary>
    private void SubscribeToInterstitialAdCallbacks()
    {
        _baseAdMediation.OnInterstitialRequested    += OnInterstitialRequested;
        _baseAdMediation.OnInterstitialLoaded       += OnInterstitialLoaded;
        _baseAdMediation.OnInterstitialShown        += OnInterstitialShown;
        _baseAdMediation.OnInterstitialAdLoadFailed += OnInterstitialAdLoadFailed;
        _baseAdMediation.OnInterstitialDismissed    += OnInterstitialDismissed;
        _baseAdMediation.OnInterstitialClicked      += OnInterstitialClicked;
        _baseAdMediation.OnInterstitialAdShowFailed += OnInterstitialAdShowFailed;
        _baseAdMediation.OnInterstitialAdOpened     += OnInterstitialAdOpened;
    }

    /// <summary>
    /// Only the availability, opened, closed, load-failed, shown, rewarded and loaded handlers do
    /// work; the others are empty.
    /// </summary>
    private void SubscribeToRewardedAdCallbacks()
    {
        _baseAdMediation.OnRewardedVideoRequested           += OnRewardedVideoRequested;
        _baseAdMediation.OnRewardedVideoLoaded              += OnRewardedVideoLoaded;
        _baseAdMediation.OnRewardedVideoShown               += OnRewardedVideoShown;
        _baseAdMediation.OnRewardedVideoLoadFailed          += OnRewardedVideoLoadFailed;
        _baseAdMediation.OnRewardedVideoClosed              += OnRewardedVideoClosed;
        _baseAdMediation.OnRewardedVideoClicked             += OnRewardedVideoClicked;
        _baseAdMediation.OnRewardedVideoAdOpened            += OnRewardedVideoAdOpened;
        _baseAdMediation.OnRewardedVideoAvailabilityChanged += OnRewardedVideoAvailabilityChanged;
        _baseAdMediation.OnRewardedVideoAdStarted           += OnRewardedVideoAdStarted;
        _baseAdMediation.OnRewardedVideoAdEnded             += OnRewardedVideoAdEnded;
        _baseAdMediation.OnRewardedVideoAdRewarded          += OnRewardedVideoAdRewarded;
        _baseAdMediation.OnRewardedVideoAdShowFailed        += OnRewardedVideoAdShowFailed;
    }

    private void OnRewardedVideoAdEnded()
    {
    }

    private void OnRewardedVideoAdStarted()
    {
    }

    /// <summary>
    /// Forwards the availability value unchanged to ActionToPerformOnAdAvailabilityChanged.
    /// </summary>
    private void OnRewardedVideoAvailabilityChanged(bool adAvailabilityChanged)
    {
        var track_t = adAvailabilityChanged ? "load" : "load_fail";
        
        RaiseActionToPerformOnAdAvailabilityChanged(adAvailabilityChanged);
    }

    /// <summary>
    /// The opened callback counts as a show, the same as OnRewardedVideoShown.
    /// </summary>
    private void OnRewardedVideoAdOpened(string adUnitId, string timeDiff)
    {       
        RaiseOnRewardedVideoShownEvent();
    }

    private void OnRewardedVideoClicked(string obj)
    {
    }

    /// <summary>
    /// Fires the closed subscribers only for a show that ShowRewardedVideoAd flagged. Unlike
    /// RaiseOnRewardedVideoClosedEvent, it leaves the reward subscribers and both flags in place.
    /// </summary>
    private void OnRewardedVideoClosed(string obj)
    {
        if(_rewardedVideoShown && OnRewardedVideoClosedEvent != null)
        {
            OnRewardedVideoClosedEvent.Invoke();
            OnRewardedVideoClosedEvent = null;
        }
    }

    /// <summary>
    /// Any load failure raises the one-shot failed event, whatever the ad unit or error.
    /// </summary>
    private void OnRewardedVideoLoadFailed(string obj,string obj2)
    {
        RaiseOnRewardedVideoFailedEvent();
    }

    private void OnRewardedVideoShown(string obj, string timeDiff)
    {
        RaiseOnRewardedVideoShownEvent();
    }
    
    /// <summary>
    /// A reward counts only while _rewardedVideoShown is set. ShowInterstitialAdOnGameboard and the
    /// interstitial backfill sequence both clear this flag.
    /// </summary>
    private void OnRewardedVideoAdRewarded(string obj)
    {
		if(_rewardedVideoShown)
            RaiseOnSuccessfullRewardedVideoWatched();
    }

    private void OnRewardedVideoAdShowFailed(string errorMsg, string timeDiff)
    {
    }

    /// <summary>
    /// Off the gameboard, shows a dot on the store jewel when a rewarded ad is ready and the watch
    /// limit allows it. CanWatchW2EAdOnStoreScreen may reset expired counters and save them.
    /// </summary>
    private void OnRewardedVideoLoaded(string obj)
    {
        WellaLor.TweenedScreen currTopTweenedScreen = PSScreenManager.GetTopMostTweenedScreen();
        
        if (! (currTopTweenedScreen is GameboardScreen) && CanWatchW2EAdOnStoreScreen())
        {
            IAPManager.CheckAndShowStoreScreenJewelNotif(true, JewelNotifType.Dot);
        }
    }

    private void OnRewardedVideoRequested(string obj)
    {
        
    }
    
    #endregion

    #region Interstitial Ad

    private void OnInterstitialAdOpened()
    {
    }

    private void OnInterstitialAdShowFailed(string obj, string timeDiff)
    {
    }

    private void OnInterstitialClicked(string obj)
    {
    }

    /// <summary>
    /// When the interstitial stood in for a rewarded video, this raises shown, reward, then closed.
    /// The reward must come before closed, because closing clears the reward subscribers and the
    /// shown flag. OnInterstitialShown runs the same sequence, so whichever callback comes first
    /// grants the reward and the other finds the flag cleared.
    /// </summary>
    private void OnInterstitialDismissed(string obj)
    {
        if (_rewardedVideoShown)
        {
            RaiseOnRewardedVideoShownEvent();
            RaiseOnSuccessfullRewardedVideoWatched();
            RaiseOnRewardedVideoClosedEvent();
        }

        RaiseOnInterstitialClosed();
    }

    private void OnInterstitialAdLoadFailed(string adUnitId, string timeDiff)
    {

    }

    private void OnInterstitialShown(string obj, string timeDiff)
    {
        var track_t = "";

        if (_rewardedBackFillUsed)
        {
            track_t = "w2e";
        }
        else
        {
            track_t = "interstitial";
        }

        // Same backfill sequence as OnInterstitialDismissed; the flag it clears keeps the reward
        // from being granted a second time.
        if (_rewardedVideoShown)
        {
            RaiseOnRewardedVideoShownEvent();
            RaiseOnSuccessfullRewardedVideoWatched();
            RaiseOnRewardedVideoClosedEvent();
        }
    }

    /// <summary>
    /// Same store-jewel check as for a loaded rewarded video, but it passes JewelNotifType.None
    /// instead of a dot.
    /// </summary>
    private void OnInterstitialLoaded(string obj, string timediff)
    {
        WellaLor.TweenedScreen currTopTweenedScreen = PSScreenManager.GetTopMostTweenedScreen();
        
        if (! (currTopTweenedScreen is GameboardScreen) && CanWatchW2EAdOnStoreScreen())
        {
            IAPManager.CheckAndShowStoreScreenJewelNotif(true, JewelNotifType.None);
        }
    }

    private void OnInterstitialRequested(string adUnitId, string retryAttempt)
    {
        
    }
    
    /// <summary>
    /// Requires InitialiseAdMediationSdk to have run.
    /// </summary>
    public void RequestInterstitial()
    {
        _baseAdMediation.RequestInterstitalAd();
    }

    #endregion

    #region BannerAd

    private void OnBannerAdRequested(string adUnit)
    {
    }

    private void OnBannerAdClicked(string adUnit)
    {
    }

    #endregion

    /// <summary>
    /// Passes all seven fields to Track.TrackCounter unchanged; any field the caller leaves out is
    /// sent as an empty string.
    /// </summary>
    private void FireILRDTracking(string track_k = "",
        string track_p = "",
        string track_c = "",
        string track_o = "",
        string track_f = "",
        string track_g = "",
        string track_s = "")
    {
        Track.TrackCounter(track_k, track_p, track_c, track_o, track_f, track_g, track_s);
    }
    
    private void UpdateConsent()
    {
        bool consentValue = false;
        if (UserWrapper.Instance != null)
        {
            PSPrivacyHelper.ConsentType consent = PSPrivacyHelper.Instance.ConsentStatus;
            // An undefined consent counts as accepted when the current privacy policy is accepted,
            // or when acceptance is not required. Anything else sends false, including the case where
            // UserWrapper.Instance is null.
            if (consent == PSPrivacyHelper.ConsentType.None
                && (PSPrivacyHelper.Instance.IsCurrentPrivacyAccepted() || !PSPrivacyHelper.Instance.IsPrivacyAcceptanceRequired()))
            {
                consent = PSPrivacyHelper.ConsentType.Accepted;
            }

            if (consent == PSPrivacyHelper.ConsentType.Accepted)
            {
                consentValue = true;
            }
        }

        // The consent value is computed first but is sent only once a mediation instance exists;
        // InitialiseAdMediationSdk calls this after assigning it.
        if (_baseAdMediation == null)
        {
            return;
        }
        
        _baseAdMediation.UpdateConsent(consentValue);
    }
    
    /// <summary>
    /// Before initialisation the change is dropped; UpdateConsent during init reads the current
    /// status instead. chosenReason is not used.
    /// </summary>
    private void UserConsentUpdated(bool consentGranted, string chosenReason = "")
    {
	    if (_baseAdMediation == null)
	    {
		    return;
	    }
        
        _baseAdMediation.UpdateConsent(consentGranted);
    }

    /// <summary>
    /// Does nothing for a null screen or before initialisation. The general banner check runs
    /// first; gameboard screens must also pass the stricter gameboard check. For example, a
    /// gameboard screen with BannerAds equal to 1 passes the first check but fails the second, so
    /// the banner is hidden.
    /// </summary>
    private void CheckAndShowBannerAd(BaseScreen basescreen, object[] args)
    {
        if (basescreen == null || _baseAdMediation == null)
        {
            return;
        }

        bool canShowBannerAd = CanShowBannerAd(basescreen);

        if (canShowBannerAd
            && (basescreen is BaseGameboardScreen || basescreen is DbhGameboardScreen))
        {
            canShowBannerAd = CanShowBannerAdOnGameboard();
        }


        if (canShowBannerAd)
        {
            ShowBannerAd(); //Calls Show -> if not loaded then request -> show when load is complete
        }
        else
        {
            HideBannerAd();
        }
    }

    /// <summary>
    /// Returns true only when the banner experiment is on, the screen is not a login, splash or
    /// FTUE gameboard screen, the user has a sync id, a game instance exists, and its name is not
    /// empty.
    /// </summary>
    private bool CanAdjustScreenForBanner(BaseScreen screen)
    {
        if (!(
                Experiments.BannerAds != 0 &&
                !(screen is LoginScreen) &&
                !(screen is SplashScreen) &&
                !(screen is GameboardFTUEScreen) &&
                !(screen is GameboardFtueScreenV2) &&
                UserWrapper.Instance != null &&
                !string.IsNullOrEmpty(UserWrapper.Instance.SyncId) &&
                Game.GameInstance != null) || string.IsNullOrEmpty(Game.GameInstance.Name))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True only for gameboard screens (BaseGameboardScreen or DbhGameboardScreen) while the banner
    /// experiment is on and the aspect ratio is below NO_ADS_DEVICE_ASPECT_RATIO. Every other
    /// screen gets false.
    /// </summary>
    public bool CanAdjustScreenSizeForGameboard(BaseScreen baseScreen)
    {
        if (Experiments.BannerAds != 0 && (baseScreen is BaseGameboardScreen || baseScreen is DbhGameboardScreen))
        {
            var aspectRatio = PSUtil.GetAspectRatio();
            //Do not adjust screen size for popular iPhone models where aspect ratio< means height> width
            if (aspectRatio < GamesAdsManager.NO_ADS_DEVICE_ASPECT_RATIO)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// A non-gameboard screen that may hold a banner pulls every canvas down. An eligible gameboard
    /// instead leaves canvas 0 at full height and pulls the other canvases down. Traces: eligible
    /// gameboard gives (false, true) and a banner toggle of true; eligible other screen gives
    /// (true, false) and true; an ineligible screen gives (false, false) and false.
    /// </summary>
    private void CheckAndAdjustScreenSize(BaseScreen basescreen, object[] args)
    {
        bool adjustScreen = CanAdjustScreenForBanner(basescreen);

        bool adjustOtherCanvasesVertically = false;

        bool gameboardScreen = (basescreen is BaseGameboardScreen || basescreen is DbhGameboardScreen);

        if (adjustScreen && gameboardScreen)
        {
            adjustScreen = CanAdjustScreenSizeForGameboard(basescreen);
        }

        if (adjustScreen && gameboardScreen)
        {
            adjustScreen = false;
            adjustOtherCanvasesVertically = true;
        }

        AdjustScreenCanvasSize(adjustScreen, adjustOtherCanvasesVertically);

        // The toggle follows whichever kind of adjustment was actually applied: on gameboards it
        // follows the other-canvas shift, because adjustScreen was forced to false there.
        bool adjustScreenForAds = adjustScreen;

        if (gameboardScreen)
        {
            adjustScreenForAds = adjustOtherCanvasesVertically;
        }

        UIController.instance.ToggleAdBanner(adjustScreenForAds);
    }

    /// <summary>
    /// Eligible screens also need the total turn count to reach BannerAdsUnlock. With an unlock of
    /// 10, turn 9 gives false and turn 10 gives true.
    /// </summary>
    public bool CanShowBannerAd(BaseScreen screen)
    {
        bool canShowbanner = false;
        
        if (!CanAdjustScreenForBanner(screen))
        {
            return canShowbanner;
        }


        if (Game.GameInstance.TotalTurnCount >= RuntimeWrapper.BannerAdsUnlock)
        {
            canShowbanner = true;
        }

        return canShowbanner;
    }
    
    /// <summary>
    /// False before initialisation. Experiment value 1 is excluded here, and 0 already fails inside
    /// CanShowBannerAd, so only other variants allow gameboard banners. It checks the top tweened
    /// screen, not the screen passed to its callers.
    /// </summary>
    public bool CanShowBannerAdOnGameboard()
    {
        if (!_sdkInitDone)
        {
            return false;
        }
        
        bool canAdjustGameboardCanvasSize = false;

        TweenedScreen topMostTweenedScreen = PSScreenManager.GetTopMostTweenedScreen();
        canAdjustGameboardCanvasSize = Experiments.BannerAds != 1 && CanShowBannerAd(topMostTweenedScreen);

        if (canAdjustGameboardCanvasSize == false)
            return false;

        return CanAdjustScreenSizeForGameboard(topMostTweenedScreen);
    }

    /// <summary>
    /// The first loop moves only canvases in the opposite state: pulled-down canvases go back to 0
    /// when not adjusting, and canvases at 0 move to the offset when adjusting. Calling it again
    /// with the same flag leaves those canvases as they are.
    /// </summary>
    private void AdjustScreenCanvasSize(bool adjustScreenSize, bool adjustOtherCanvases = false)
    {
        var offset = adjustScreenSize ? BANNER_SCREEN_OFFSET : 0f;

        var canvases = ScreenManager.Instance.GetCurrentActiveScreenManagerCanvases();

        var count = canvases.Count;

        for (int i = 0; i < count; i++)
        {
            var screenManagerCanvas = canvases[i];

            if (screenManagerCanvas.offsetMax.y < 0f && !adjustScreenSize)
            {
                screenManagerCanvas.offsetMax = new Vector2(0, offset);
                screenManagerCanvas.offsetMin = Constants.VECTOR3_ZERO;
            }
            else if (screenManagerCanvas.offsetMax.y == 0f & adjustScreenSize)
            {
                screenManagerCanvas.offsetMax = new Vector2(0, offset);
                screenManagerCanvas.offsetMin = Constants.VECTOR3_ZERO;
            }
        }

        // Canvas 0 is skipped. On the gameboard path adjustScreenSize is false, so the first loop
        // has just reset every pulled-down canvas to 0. Canvases from index 1 onward therefore
        // normally arrive here at 0 and get the offset.
        if (adjustOtherCanvases)
        {
            offset = BANNER_SCREEN_OFFSET;

            for (int i = 1; i < count; i++)
            {
                var canvas = canvases[i];

                if (canvas.offsetMax.y == 0f & adjustOtherCanvases)
                {
                    canvas.offsetMax = new Vector2(0, offset);
                    canvas.offsetMin = Constants.VECTOR3_ZERO;
                }
                else
                {
                    canvas.offsetMax = Constants.VECTOR3_ZERO;
                    canvas.offsetMin = Constants.VECTOR3_ZERO;
                }
            }
        }
    }

    /// <summary>
    /// The DBH variant needs the experiment on, no no-ads package, enough turns, and a DBH
    /// game-over screen on top. Unlike the gameboard check, it applies no turn or time cooldown.
    /// </summary>
    public bool CanShowInterstitialAdOnDbhGameboard()
    {
        if (NoAdsManager.Instance.IsNoAdsPackageActive())
            return false;

        bool canShowInterstitialOnGameboard = false;

        if (Experiments.InterstitialAds == 0
            || Game.GameInstance == null
            || Game.GameInstance.TotalTurnCount < RuntimeWrapper.InterstitialAdsUnlock
            || (!(PSScreenManager.GetTopMostBaseScreen() is DbhGameOverScreen) && !(PSScreenManager.GetTopMostBaseScreen() is DbhGameOverScreenV2)))
        {
            return canShowInterstitialOnGameboard;
        }

        canShowInterstitialOnGameboard = true;

        return canShowInterstitialOnGameboard;
    }

    /// <summary>
    /// Blocked while auto popups may show, when the gameboard no-ads check fails, or when the
    /// no-ads package is active. It then needs the experiment on, enough turns, and a gameboard
    /// screen on top before the cooldown is checked.
    /// </summary>
    public static bool CanShowInterstitialAdOnGameboard()
    {
        if (BaseGameboardScreen.CanShowAutoPopups() || !BaseGameboardScreen.CanShowInterstitialOnGameboardNoAds() || NoAdsManager.Instance.IsNoAdsPackageActive())
            return false;

        bool canShowInterstitialOnGameboard = false;

        if (Experiments.InterstitialAds == 0 ||
            Game.GameInstance == null ||
            Game.GameInstance.TotalTurnCount < RuntimeWrapper.InterstitialAdsUnlock ||
            (!(PSScreenManager.GetTopMostBaseScreen() is BaseGameboardScreen)))
        {
            return canShowInterstitialOnGameboard;
        }

        // Experiment values 1 and 2 each read their own (turns, minutes) pair; any other non-zero
        // value leaves both cooldowns at 0.
        int cooldownTurns = 0;
        int cooldownTimeInMins = 0;
        if (Experiments.InterstitialAds == 1)
        {
            cooldownTurns = RuntimeWrapper.InterstitialCooldownTurnTimeKvpVar1.Key;
            cooldownTimeInMins = RuntimeWrapper.InterstitialCooldownTurnTimeKvpVar1.Value;
        }
        else if (Experiments.InterstitialAds == 2)
        {
            cooldownTurns = RuntimeWrapper.InterstitialCooldownTurnTimeKvpVar2.Key;;
            cooldownTimeInMins = RuntimeWrapper.InterstitialCooldownTurnTimeKvpVar2.Value;
        }

        // Key is the total turn count and Value is the timestamp, both recorded at the last
        // successful show in ShowInterstitialAdOnGameboard.
        var lastInterstitialShownCooldownTurnTimeKvp = GamesAdsDataManager.Instance.LocalData.LastInterstitialShownCooldownTurnTimeKvp;

        // Passes once InterstitialResetCooldown minutes have elapsed, whatever the turn count.
        // Otherwise it needs at least cooldownTurns turns and cooldownTimeInMins as well. For
        // example, a cooldown pair of (3, 5) needs 3 turns and 5 minutes since the
        // last ad. cooldownTimeInMins is passed with the same "* 60" that the reset term uses.
        if (PSUtil.PassesBasicSyncChecks(lastInterstitialShownCooldownTurnTimeKvp.Value, RuntimeWrapper.InterstitialResetCooldown * 60) ||
            ((Game.GameInstance.TotalTurnCount - lastInterstitialShownCooldownTurnTimeKvp.Key) >= cooldownTurns && 
            PSUtil.PassesBasicSyncChecks(lastInterstitialShownCooldownTurnTimeKvp.Value, cooldownTimeInMins * 60)))
        {
            canShowInterstitialOnGameboard = true;
        }

        return canShowInterstitialOnGameboard;
    }
    
    /// <summary>
    /// Clears the rewarded flags first, so the interstitial callbacks this show triggers cannot
    /// grant a rewarded-video reward. The shown type is always STATIC. State changes only when the
    /// mediation reports success.
    /// </summary>
    public void ShowInterstitialAdOnGameboard()
    {
        if (_baseAdMediation == null)
        {
            return;
        }
	  
        ResetRewardedVideoParams();

        AdType adTypeToShow = AdType.STATIC;
        bool showSuccessful = false;
        
        _baseAdMediation.ShowInterstitialAd(out showSuccessful, adTypeToShow);

        if (showSuccessful)
        {
            if (PSScreenManager.GetTopMostTweenedScreen() is GameboardScreen)
            {
                NoAdsManager.Instance.AdShownOnGameBoard = true;
                NoAdsManager.Instance.AdShownOnGameBoardCompleted = false;
            }

            // Extends the run when the type repeats and starts a new run otherwise. For example, a
            // last pair of (STATIC, 2) becomes (STATIC, 3), while (VIDEO, 4) becomes (STATIC, 1).
            var adTypeToCount = _lastInterstitialShownAdTypeToCountKvp.Key == adTypeToShow
                ? _lastInterstitialShownAdTypeToCountKvp.Value
                : 0;
            adTypeToCount++;
            _lastInterstitialShownAdTypeToCountKvp = new KeyValuePair<AdType, int>(adTypeToShow, adTypeToCount);
            // Kept only in memory and reset by OnDayChanged.
            _interstitialShownToday++;

            long currentTimestamp = PSUtil.GetCurrentTimestamp();
            
            // This pair feeds the cooldown check in CanShowInterstitialAdOnGameboard; both the
            // game and the ads data are then saved.
            GamesAdsDataManager.Instance.LocalData.LastInterstitialShownCooldownTurnTimeKvp =
                new KeyValuePair<int, long>(Game.GameInstance.TotalTurnCount, currentTimestamp);

            PSGameUtil.RequestSaveContent(Game.GameInstance, false);
            PSGameUtil.RequestSaveContent(GamesAdsDataManager.Instance, true);
        }
    }

    /// <summary>
    /// Clears both flags set by ShowRewardedVideoAd; a flag that is already false stays false.
    /// </summary>
    private void ResetRewardedVideoParams()
    {
        if(_rewardedVideoShown)
        {
            _rewardedVideoShown = false;
        }

        if (_rewardedBackFillUsed)
        {
            _rewardedBackFillUsed = false;
        }
    }

    /// <summary>
    /// Alternates runs of video and static interstitials. With no history it picks VIDEO, and each
    /// type repeats until its run reaches its frequency. With VideoInterstitialFrequency 2: (VIDEO,
    /// 1) gives VIDEO, (VIDEO, 2) gives STATIC. Any unexpected key falls back to STATIC and logs an
    /// error.
    /// </summary>
    private AdType GetInterstitialAdTypeToShowOnGameboard()
    {
        AdType retVal;
        
        switch (_lastInterstitialShownAdTypeToCountKvp.Key)
        {
            case AdType.NONE:
                retVal = AdType.VIDEO;
                break;
            
            case AdType.VIDEO:
                int count = _lastInterstitialShownAdTypeToCountKvp.Value;
                if (count < RuntimeWrapper.VideoInterstitialFrequency)
                {
                    retVal = AdType.VIDEO;
                }
                else
                {
                    retVal = AdType.STATIC;
                }
                break;
            
            case AdType.STATIC:
                count = _lastInterstitialShownAdTypeToCountKvp.Value;
                if (count < RuntimeWrapper.StaticInterstitialFrequency)
                {
                    retVal = AdType.STATIC;
                }
                else
                {
                    retVal = AdType.VIDEO;
                }
                break;
            
            default:
                retVal = AdType.STATIC;
                PSGameUtil.LoggerError("GamesAdsManager", "GetInterstitialAdTypeToShowOnGameboard", $"Wrong adtype passed. Please Check And Fix the error");
                break;
        }

        return retVal;
    }

    /// <summary>
    /// Needs an ad ready in the mediation and no watch-limit cooldown. The limit check can reset
    /// and save the counters as a side effect.
    /// </summary>
    public bool CanWatchW2EAdOnStoreScreen()
    {
        bool canShowRewardedVideoAd = CanShowRewardedVideoAd();
        bool cannotWatchLimitedRewardedAd = !CanWatchLimitedRewardedAd();

        bool canShowAd = (canShowRewardedVideoAd && !cannotWatchLimitedRewardedAd);
        
        return canShowAd;
    }

    /// <summary>
    /// Expired counters are reset before the cooldown check, so a finished window no longer counts
    /// against the user.
    /// </summary>
    public bool CanWatchLimitedRewardedAd()
    {
        CheckAndResetRewardedVideoCount();
        
        bool  isRewardedVideoInCooldown = IsRewardedVideoInCooldownForStoreScreen();
        
        return !isRewardedVideoInCooldown;
    }
    
    /// <summary>
    /// Control counts as cooldown until the payer or non-payer cooldown hours have passed since the
    /// cooldown start; the watch count is not read here. Variant counts as cooldown once the watch
    /// count reaches the cap. With a cap of 5, a count of 4 allows watching and 5 does not.
    /// </summary>
    private bool IsRewardedVideoInCooldownForStoreScreen()
    {
        bool cannotExceedWatchCount = true;

        // Control state
        if (Experiments.W2EOpts == 0)
        {
            int cooldownPeriodInHours = Game.GameInstance.IsPayer
                ? RuntimeWrapper.W2EStoreScreenCooldownForPayerInHours
                : RuntimeWrapper.W2EStoreScreenCooldownForNonPayerInHours;
            
            if (PSUtil.PassesBasicSyncChecks(
                GamesAdsDataManager.Instance.LocalData.RewardedVideoCooldownStartTimeControl,
                cooldownPeriodInHours * Constants.SECONDS_IN_AN_HOUR))
            {
                cannotExceedWatchCount = false;
            }
        }
        else // Variant  Opt-1  ; OPT-2
        {
            var w2eOpts = RuntimeWrapper.W2EOptsRuntime[Experiments.W2EOpts];
            var rewardedVideoMaxTriesCount = Game.GameInstance.IsPayer ? w2eOpts.payerW2eCap : w2eOpts.nonPayerW2eCap;

            if (GamesAdsDataManager.Instance.LocalData.RewardedVideoWatchedCountVariant < rewardedVideoMaxTriesCount)
            {
                cannotExceedWatchCount = false;
            }
        }

        return cannotExceedWatchCount;
    }

    /// <summary>
    /// A count of 0 or less is clamped to 0 and returns without saving. Otherwise the count goes
    /// back to 0 once its window has passed: hours for control, resetTime minutes for variants (30
    /// gives 1800 seconds). That path saves even when nothing changed.
    /// </summary>
    public void CheckAndResetRewardedVideoCount()
    {
        var expStrState = Experiments.W2EOpts;

        if (expStrState == 0)
        {
            if (GamesAdsDataManager.Instance.LocalData.RewardedVideosShownBeforeCooldownResetCountControl <= 0)
            {
                // Negative or Zero Checking
                GamesAdsDataManager.Instance.LocalData.RewardedVideosShownBeforeCooldownResetCountControl = 0;
                return;
            }

            var rewardedVideoResetTimeInHrs = Game.GameInstance.IsPayer
                ? RuntimeWrapper.W2EStoreScreenCountResetTimeForPayerInHours
                : RuntimeWrapper.W2EStoreScreenCountResetTimeForNonPayerInHours;

            if (PSUtil.PassesBasicSyncChecks(
                GamesAdsDataManager.Instance.LocalData.RewardedVideoRollingWindowStartTimeControl,
                rewardedVideoResetTimeInHrs * Constants.SECONDS_IN_AN_HOUR))
            {
                GamesAdsDataManager.Instance.LocalData.RewardedVideosShownBeforeCooldownResetCountControl = 0;
            }
        }
        else //Opt-1  ; Opt-2
        {
            if (GamesAdsDataManager.Instance.LocalData.RewardedVideoWatchedCountVariant <= 0)
            {
                // Negative or Zero Checking
                GamesAdsDataManager.Instance.LocalData.RewardedVideoWatchedCountVariant = 0;
                return;
            }

            var rewardedVideoCooldownInMinutes = RuntimeWrapper.W2EOptsRuntime[expStrState].resetTime;

            if (PSUtil.PassesBasicSyncChecks(GamesAdsDataManager.Instance.LocalData.RewardedVideoShownTsVariant,
                rewardedVideoCooldownInMinutes * 60))
            {
                GamesAdsDataManager.Instance.LocalData.RewardedVideoWatchedCountVariant = 0;
            }
        }

        PSGameUtil.RequestSaveContent(GamesAdsDataManager.Instance, true);
    }

    /// <summary>
    /// Negative once the cooldown end has passed.
    /// </summary>
    public long GetTimeLeftInRewardedVideoCooldown()
    {
        long cooldownEndTimestamp = GetRewardedVideoCooldownResetTime();
        
        long timeLeftInCooldownInSeconds = cooldownEndTimestamp - PSUtil.GetCurrentTimestamp();
        
        return timeLeftInCooldownInSeconds;
    }
    
    /// <summary>
    /// Control: cooldown start plus the cooldown hours times SECONDS_IN_AN_HOUR. Variant:
    /// first-watch stamp plus resetTime minutes, so resetTime 30 with a stamp T gives T + 1800.
    /// </summary>
    public long GetRewardedVideoCooldownResetTime()
    {
        long cooldownEnd;
        if (Experiments.W2EOpts == 0)
        {
            int cooldownPeriodInHours = Game.GameInstance.IsPayer
                ? RuntimeWrapper.W2EStoreScreenCooldownForPayerInHours
                : RuntimeWrapper.W2EStoreScreenCooldownForNonPayerInHours;
            cooldownEnd = GamesAdsDataManager.Instance.LocalData.RewardedVideoCooldownStartTimeControl + (Constants.SECONDS_IN_AN_HOUR * cooldownPeriodInHours);
        }
        else
        {
            cooldownEnd = GamesAdsDataManager.Instance.LocalData.RewardedVideoShownTsVariant
                             + (60 * RuntimeWrapper.W2EOptsRuntime[Experiments.W2EOpts].resetTime);
        }

        return cooldownEnd;
    }

    /// <summary>
    /// False while the W2E experiment is off or before initialisation; otherwise it asks the
    /// mediation.
    /// </summary>
    public bool CanShowRewardedVideoAd()
    {
        bool canShowResult = false;

        if (Experiments.W2EAds == 0 || _baseAdMediation == null)
            return canShowResult;

        if (_baseAdMediation.CanShowRewardedVideoAd())
        {
            canShowResult = true;
        }

        return canShowResult;
    }

    /// <summary>
    /// The out parameters write both flags directly, so a new show replaces the flags of any
    /// earlier one. Callers need to subscribe to the one-shot Actions before calling, because the
    /// reward can arrive through either rewarded or interstitial callbacks.
    /// </summary>
    public void ShowRewardedVideoAd()
    {
        _baseAdMediation.ShowRewardedVideoAd(out _rewardedVideoShown, out _rewardedBackFillUsed);
    }

    #region Properties
    
    /// <summary>
    /// Incremented by each successful gameboard interstitial and reset by day change; it is not
    /// saved.
    /// </summary>
    public int InterstitialShownToday => _interstitialShownToday;
    private int _interstitialShownToday = 0;
    private AdNetworkConfigScripatableObject _scripatableObject;

    #endregion

    private string _track_g = "";


    /// <summary>
    /// Looks up the list for the current experiment variant and uses only its first entry, so an
    /// empty first entry gives "" even when later entries exist. Any exception during the lookup is
    /// logged and also gives "".
    /// </summary>
    private string TryGetIronSourceSegmentName()
    {
        try
        {
            var segNames = RuntimeWrapper.IronSourceSegmentNames.expVarToSegmentNamesMap[Experiments.AdMediationIronsourceSegment];
            
            if (segNames != null && segNames.Count > 0 && !string.IsNullOrEmpty(segNames[0]))
            {
                return segNames[0];
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("GamesAdsManager", "TryGetIronSourceSegmentName", $"Exception when getting the iron source segment name" + e.Data + " " + e.Message, e);
        }
        
        return "";
    }

    /// <summary>
    /// Requires InitialiseAdMediationSdk to have run.
    /// </summary>
    public bool CanShowInterstitialAd()
    {
        return _baseAdMediation.CanShowInterstitialAd();
    }

    /// <summary>
    /// Builds availability_remaining_cooldownMinutes_pulsating. For example, an ad available, cap 3
    /// with 1 watched, 45 minutes left and no pulsing gives "1_2_45_0". Minutes come from integer
    /// division, so 119 seconds gives 1.
    /// </summary>
    public string GetW2EStatusTrackingString(bool pulsating = false)
    {
        // 0-> nothing new to watch, 1-> new ad to watch
        int availability = CanShowRewardedVideoAd() ? 1 : 0;
        int showCount;
        var isPayer = Game.GameInstance.IsPayer;
        if (Experiments.W2EOpts == 0)
        {
            int maxVideoCount = isPayer ? 
                RuntimeWrapper.W2EStoreScreenVideosCountForPayer : RuntimeWrapper.W2EStoreScreenVideosCountForNonPayer;

            showCount =  maxVideoCount - GamesAdsDataManager.Instance.LocalData.RewardedVideosShownBeforeCooldownResetCountControl;
        }
        else
        {
            int w2eCap = isPayer ? 
                RuntimeWrapper.W2EOptsRuntime[Experiments.W2EOpts].payerW2eCap : 
                RuntimeWrapper.W2EOptsRuntime[Experiments.W2EOpts].nonPayerW2eCap;

            showCount = w2eCap - GamesAdsDataManager.Instance.LocalData.RewardedVideoWatchedCountVariant;
        }

        int cooldownInMins;

        if (Experiments.W2EOpts == 0)
        {
            // In control, -1 means no timer: nothing watched in the window, or the cooldown end
            // already passed.
            cooldownInMins = (int)GetTimeLeftInRewardedVideoCooldown()/60;
            
            //if nothing is watched then cooldown timer doesn't exists
            if (GamesAdsDataManager.Instance.LocalData.RewardedVideosShownBeforeCooldownResetCountControl == 0 ||
                cooldownInMins < 0)
                cooldownInMins = -1;
        }
        else
        {
            // In the variant, -1 appears only when nothing has been watched; a passed reset time
            // still shows a negative minute count.
            if (GamesAdsDataManager.Instance.LocalData.RewardedVideoWatchedCountVariant == 0)
            {
                cooldownInMins = -1;
            }
            else
            {
                cooldownInMins = (int)GetTimeLeftInRewardedVideoCooldown() / 60;
            }
        }

        int pulsateInt = pulsating ? 1 : 0;
        
        StringBuilder sb = new StringBuilder();
        sb.Append(availability);
        sb.Append("_");
        sb.Append(showCount);
        sb.Append("_");
        sb.Append(cooldownInMins);
        sb.Append("_");
        sb.Append(pulsateInt);

        return sb.ToString();
    }

    /// <summary>
    /// Removes every subscription made in Awake. Both the entity-read and login handlers are
    /// removed whichever one was added; removing a handler that was never added has no effect.
    /// </summary>
    private void OnDestroy()
    {
        PSScreenManager.OnScreenManagerScreenOpened -= CheckAndShowBannerAd;
        
        PSPrivacyHelper.OnUserConsentUpdated -= UserConsentUpdated;

        PSScreenManager.OnScreenManagerScreenOpened -= CheckAndAdjustScreenSize;
        
        PSEngineEvents.UnregisterFromDayChange(OnDayChanged);
        PSEngineEvents.onAllEntititesRead -= OnAllEntitiesRead;
        PSEngineEvents.onLoginFlowComplete -= OnLoginFlowComplete;
    }
}
