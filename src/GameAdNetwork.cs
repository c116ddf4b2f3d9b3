/*
 * Connects the game to an ad network component: once experiments have loaded, it creates the
 * network, pushes consent, initialises it and subscribes to its banner, interstitial and rewarded
 * callbacks, each of which sends an ad_tracking counter. Banner visibility is decided whenever a
 * screen opens, and again one frame after a banner loads or shows; canvases are shifted by a fixed
 * offset to make room for the banner. Rewarded results reach callers through static actions that
 * are cleared after they fire, and an interstitial shown as a rewarded backfill is reported as a
 * complete watch. Store-screen rewarded watches are counted in a rolling window that ends in a
 * cooldown, and its values are saved to and restored from game JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WellaLor;
using UnityEngine;

/// <summary>
/// Static members reach the component through instance, so Awake must have run before any rewarded
/// callback or gameboard interstitial check.
/// </summary>
public class GameAdNetwork : MonoBehaviour
{
    /// <summary>
    /// CanShowBannerAdOnGameboard allows a gameboard banner only when PSUtil.GetAspectRatio() is
    /// below this value.
    /// </summary>
    private const float NO_ADS_DEVICE_ASPECT_RATIO = 0.56f;
    /// <summary>
    /// Written into offsetMax.y of screen canvases, so a shifted canvas has its top edge lowered by
    /// 150 units; zero means unshifted.
    /// </summary>
    private const float BANNER_SCREEN_OFFSET = -150f;
    
    /// <summary>
    /// These are JSON field keys for SaveContent and RestoreContent; changing them leaves earlier
    /// saved values unread.
    /// </summary>
    private const string REWARDED_VIDEO_COOLDOWN_START_TIME = "rvcst";
    private const string REWARDED_VIDEOS_WATCHED_BEFORE_COOLDOWN_RESET_COUNT = "rvwbcrc";
    private const string REWARDED_VIDEO_ROLLING_WINDOW_START_TIME = "rvrwst";
 
    /// <summary>
    /// Set by the base network through ref in ShowRewardedVideoAd. It gates whether reward, close
    /// and interstitial callbacks reach the static listeners.
    /// </summary>
    private bool _rewardedVideoShown = false;
    /// <summary>
    /// Also set through ref; while true, OnInterstitialShown tracks the interstitial under w2e
    /// instead of interstitial.
    /// </summary>
    private bool _rewardedBackFillUsed = false;

    private  MediationType _mediationType;
    private  BaseAdNetwork _baseAdNetwork;
    [SerializeField] private AdNetworkConfigScripatableObject _scripatableObject;

    /// <summary>
    /// Counts rewarded watches finished while StoreScreen or W2EPopup is on top; it returns to 0
    /// once the rolling window has elapsed.
    /// </summary>
    private int _rewardedVideosShownBeforeCooldownResetCount;
    /// <summary>
    /// Timestamp of the first counted watch in the current window; CheckAndResetRewardedVideoCount
    /// measures the window from here.
    /// </summary>
    private long _rewardedVideoRollingWindowStartTime;
    /// <summary>
    /// Timestamp at which the count reached the payer or non-payer maximum; the store cooldown is
    /// measured from here.
    /// </summary>
    private long _rewardedVideoCooldownStartTime;

    /// <summary>
    /// Last interstitial type shown on the gameboard and how many times in a row it was shown;
    /// GetInterstitialAdTypeToShowOnGameboard alternates types from this.
    /// </summary>
    private KeyValuePair<AdType, int> _lastInterstitialShownAdTypeToCountKvp;
    /// <summary>
    /// Turn count and timestamp of the last gameboard interstitial, read by
    /// CanShowInterstitialAdOnGameboard.
    /// </summary>
    private KeyValuePair<int, long> _lastInterstitialShownCooldownTurnTimeKvp;
    
    
    /// <summary>
    /// Callers attach to these static actions before showing an ad. Each Raise method invokes and
    /// then nulls its action, so every attached listener runs at most once and must attach again
    /// for the next ad.
    /// </summary>
    public static Action OnSuccessfullRewardedVideoWatched;
    public static Action OnRewardedVideoClosedEvent;
    public static Action OnRewardedVideoFailedEvent;
    public static Action OnRewardedVideoShownEvent;
    

    /// <summary>
    /// Counts a watch only when the top base screen is StoreScreen or W2EPopup. With a maximum of
    /// 3: watch 1 sets the window start, watch 2 changes nothing, and watch 3 sets the cooldown
    /// start.
    /// </summary>
    private static void RaiseOnSuccessfullRewardedVideoWatched(){

        if(PSScreenManager.IsTopBaseScreenOfType(typeof(StoreScreen)) || PSScreenManager.IsTopBaseScreenOfType(typeof(W2EPopup))){
            instance._rewardedVideosShownBeforeCooldownResetCount++;
            int maxRewardedAdsToBePaid = Game.GameInstance.IsPayer ? Runtime.W2EStoreScreenVideosCountForPayer : Runtime.W2EStoreScreenVideosCountForNonPayer;
            if(instance._rewardedVideosShownBeforeCooldownResetCount == 1)
            {
                instance._rewardedVideoRollingWindowStartTime = PSUtil.GetCurrentTimestamp();
            }
            else if(instance._rewardedVideosShownBeforeCooldownResetCount >= maxRewardedAdsToBePaid)
            {
                instance._rewardedVideoCooldownStartTime = PSUtil.GetCurrentTimestamp();
            }
        }

        // The action is invoked before it is cleared, so listeners that attach during the invoke
        // are dropped.
        OnSuccessfullRewardedVideoWatched?.Invoke();
        OnSuccessfullRewardedVideoWatched = null;
    }

    /// <summary>
    /// Called only by the two interstitial handlers, after the shown and success raises, so
    /// listeners receive shown, success and closed in that order.
    /// </summary>
    private static void RaiseOnRewardedVideoClosedEvent()
    {
        // Ends an interstitial backfill sequence: it also drops any pending success listener, so a
        // later reward callback is not delivered. Both flags are reset so that later interstitial
        // events are not treated as a rewarded backfill.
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
    /// Assigned in Awake; a later Awake replaces it.
    /// </summary>
    public static GameAdNetwork instance { get; private set; }
    
    
    private void Awake()
    {
        // Set before any subscription so that handlers and static methods can dereference
        // instance.
        instance = this;
        // SDK creation waits for experiments, and until then _baseAdNetwork stays null; the null
        // checks in consent, banner and rewarded methods cover that period.
        GameEvents.OnExperimentsLoaded += InitSDK;
        PSScreenManager.OnScreenManagerScreenOpened += CheckAndShowBannerAd;
        GameEvents.OnUserConsentUpdated += UserConsentUpdated;
    }


    /// <summary>
    /// Adds the network component, configures it from the serialized asset, sets consent,
    /// initialises it, and only then attaches handlers.
    /// </summary>
    private void InitSDK()
    {
        bool usingMediation = false;
        _mediationType = MediationType.IRON_SOURCE;

        _baseAdNetwork = gameObject.AddComponent<IronSourceAdNetwork>();
        _baseAdNetwork.SetupConfig("staging", (BaseAdNetworkConfig)_scripatableObject.IronSourceConfig);
        
        // Must follow the AddComponent call, because UpdateConsent returns without effect while
        // _baseAdNetwork is null; placed before InitialiseSDK so consent is set when the SDK
        // starts.
        UpdateConsent();

        _baseAdNetwork.InitialiseSDK();
        InitAdHandlers();
        // Impression data from the network is passed straight to Track.TrackCounter through
        // FireILRDTracking.
        _baseAdNetwork.OnSuccessfulAdImpressionTracked += FireILRDTracking;
    }

    private void InitAdHandlers()
    {
        InitBannerHandlers();
        InitInterstitialHandlers();
        InitRewardedHandlers();
    }

    private void InitBannerHandlers(){

        _baseAdNetwork.OnBannerAdRequested += OnBannerAdRequested;
        _baseAdNetwork.OnBannerAdLoaded += OnBannerAdLoaded;
        _baseAdNetwork.OnBannerAdLoadFailed += OnBannerAdLoadFailed;
        _baseAdNetwork.OnBannerAdClicked += OnBannerAdClicked;
        _baseAdNetwork.OnBannerAdShown += OnBannerAdShown;
    }
    
    private void InitInterstitialHandlers()
    {
        _baseAdNetwork.OnInterstitialRequested += OnInterstitialRequested;
        _baseAdNetwork.OnInterstitialLoaded += OnInterstitialLoaded;
        _baseAdNetwork.OnInterstitialShown += OnInterstitialShown;
        _baseAdNetwork.OnInterstitialAdLoadFailed += OnInterstitialAdLoadFailed;
        _baseAdNetwork.OnInterstitialDismissed += OnInterstitialDismissed;
        _baseAdNetwork.OnInterstitialClicked += OnInterstitialClicked;
    }
    
    private void InitRewardedHandlers(){
        

        _baseAdNetwork.OnRewardedVideoRequested += OnRewardedVideoRequested;
        _baseAdNetwork.OnRewardedVideoLoaded += OnRewardedVideoLoaded;
        _baseAdNetwork.OnRewardedVideoShown += OnRewardedVideoShown;
        _baseAdNetwork.OnRewardedVideoLoadFailed += OnRewardedVideoLoadFailed;
        _baseAdNetwork.OnRewardedVideoClosed += OnRewardedVideoClosed;
        _baseAdNetwork.OnRewardedVideoClicked += OnRewardedVideoClicked;
        _baseAdNetwork.OnRewardedVideoAdRewarded += OnRewardedVideoAdRewarded;
    }

    /// <summary>
    /// Each rewarded handler sends one tracking counter with w2e as its first field and the event
    /// name as its second.
    /// </summary>
    private void OnRewardedVideoClicked(string obj)
    {
        SendAdTracking("w2e","click",obj);
    }

    private void OnRewardedVideoClosed(string obj)
    {
        SendAdTracking("w2e","closed",obj);
        // Close and reward events only reach listeners while a rewarded video started through
        // ShowRewardedVideoAd is in progress. The success listener and the shown flag are kept, so a
        // reward callback that arrives after the close is still delivered.
        if(_rewardedVideoShown){
            OnRewardedVideoClosedEvent?.Invoke();
            OnRewardedVideoClosedEvent = null;
        }
    }

    private void OnRewardedVideoLoadFailed(string obj)
    {
        SendAdTracking("w2e","failed",obj);
        // Clears only the failed listener; shown and success listeners stay attached for a later
        // attempt.
        RaiseOnRewardedVideoFailedEvent();
    }

    private void OnRewardedVideoShown(string obj)
    {
        SendAdTracking("w2e","shown",obj);
        RaiseOnRewardedVideoShownEvent();
    }

    private void OnRewardedVideoAdRewarded(string obj)
    {
        SendAdTracking("w2e","completed",obj);
        // A reward for a video not started through ShowRewardedVideoAd is tracked but never raised
        // to listeners.
        if(_rewardedVideoShown){
            RaiseOnSuccessfullRewardedVideoWatched();
        }
    }

    private void OnRewardedVideoLoaded(string obj)
    {
        SendAdTracking("w2e","pulled",obj);

        // The Game.GameInstance check matters because CanWatchW2EAdOnStoreScreen reads
        // Game.GameInstance.IsPayer when checking the cooldown.
        if(Experiments.IAPOptimisations != 0 && Game.GameInstance != null && CanWatchW2EAdOnStoreScreen()) IAPManager.RaiseOnShowStoreScreenJewelNotif(BottomPanelJewelNotifTag.DOT, true);

    }

    private void OnRewardedVideoRequested(string obj)
    {
        SendAdTracking("w2e","requested",obj);
    }

    
    private void OnInterstitialClicked(string obj)
    {
        SendAdTracking("interstitial","click",obj);
    }

    /// <summary>
    /// A dismissed interstitial during a backfill completes the rewarded sequence.
    /// RaiseOnRewardedVideoClosedEvent clears _rewardedVideoShown, so whichever of shown or
    /// dismissed arrives first runs the sequence and the other finds the flag false.
    /// </summary>
    private void OnInterstitialDismissed(string obj)
    {
        SendAdTracking("interstitial","closed",obj);

        if(_rewardedVideoShown){
            RaiseOnRewardedVideoShownEvent();
            RaiseOnSuccessfullRewardedVideoWatched();
            RaiseOnRewardedVideoClosedEvent();
        }
    }

    private void OnInterstitialAdLoadFailed(string obj)
    {
        SendAdTracking("interstitial","failed",obj);
    }
    
    private void OnInterstitialShown(string obj)
    {
        string adUnitType = "";
        // The backfill flag decides whether this show is counted as rewarded or as interstitial
        // traffic.
        if(_rewardedBackFillUsed)
        {
            adUnitType = "w2e";
        }
        else
        {
            adUnitType = "interstitial";
        }
        SendAdTracking(adUnitType ,"shown",obj);
        // Same sequence as in OnInterstitialDismissed: an interstitial backfilling a rewarded
        // video counts as a full watch as soon as it is shown.
        if(_rewardedVideoShown){
            RaiseOnRewardedVideoShownEvent();
            RaiseOnSuccessfullRewardedVideoWatched();
            RaiseOnRewardedVideoClosedEvent();
        }
    }

    private void OnInterstitialLoaded(string obj)
    {
        SendAdTracking("interstitial","pulled",obj);
        if(Experiments.IAPOptimisations != 0 && CanWatchW2EAdOnStoreScreen()) IAPManager.RaiseOnShowStoreScreenJewelNotif(BottomPanelJewelNotifTag.DOT, true);
    }
    
    private void OnInterstitialRequested(string obj)
    {
        SendAdTracking("interstitial","requested",obj);
    }

    private void OnBannerAdShown(string adUnit)
    {
        // The top screen is captured now, but the visibility check runs in the coroutine one frame
        // later.
        TweenedScreen currentScreen = PSScreenManager.GetTopMostTweenedScreen();
        StartCoroutine(HideBannerAd(currentScreen));
        SendAdTracking("banner","shown",adUnit);
    }

    private void OnBannerAdLoaded(string adUnit)
    {
        TweenedScreen currBaseScreen = PSScreenManager.GetTopMostTweenedScreen();
        StartCoroutine(HideBannerAd(currBaseScreen));
        SendAdTracking("banner","shown",adUnit);
    }

    /// <summary>
    /// After the end of the frame, hides the banner if the captured screen no longer allows it.
    /// When that screen is a GameboardScreen, it also applies the gameboard rule, which queries the
    /// top screen afresh.
    /// </summary>
    private IEnumerator HideBannerAd(TweenedScreen currBaseScreen)
    {
        yield return new WaitForEndOfFrame(); // To check updated Screen Values
        bool canShowBannerAd = CanShowBannerAd(currBaseScreen);
        if (!canShowBannerAd)
        {
            _baseAdNetwork.HideBannerAd();
        }
        else
        {
            if (currBaseScreen is GameboardScreen)
            {
                canShowBannerAd = CanShowBannerAdOnGameboard();
                if (!canShowBannerAd) _baseAdNetwork.HideBannerAd();
            }
        }
    }

    private void OnBannerAdLoadFailed(string obj)
    {
        SendAdTracking("banner","failed",obj);
    }


    public void ShowBannerAd()
    {
        _baseAdNetwork.ShowBannerAd();
    }

    public void HideBannerAd()
    {
        _baseAdNetwork.HideBannerAd();
    }

    public void RequestInterstitial()
    {
        _baseAdNetwork.RequestInterstitalAd();
    }

    private void OnBannerAdRequested(string adUnit)
    {
        SendAdTracking("banner","requested",adUnit);
    }
    
    private void OnBannerAdClicked(string adUnit)
    {
        SendAdTracking("banner","click",adUnit);
    }

    /// <summary>
    /// Builds the ad_tracking counter: the third field is the short ad unit code (empty when no
    /// unit is given), the fourth is gameboard or main depending on the top tweened screen, and the
    /// last is online or offline.
    /// </summary>
    private void SendAdTracking(string track_p, string track_c, string adUnit = "")
    {
        string track_o = !String.IsNullOrEmpty(adUnit) ? GetTrackOFromAdUnit(adUnit) : "";
        string track_g = "main";
        string track_s = UIController.instance.CheckForInternet(false) ? "online" : "offline";
        if(PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)))
        {
            track_g = "gameboard";
        }
        Track.TrackCounter("ad_tracking", track_p, track_c, track_o, track_g, "mopub", track_s);
    }

    /// <summary>
    /// Resolves a code only when the mediation type is MOPUB, by comparing against the staging ad
    /// units in order. Any other mediation type, or an id that matches nothing, gives an empty
    /// string.
    /// </summary>
    private string GetTrackOFromAdUnit(string adUnit)
    {
        string value = "";
        if(_mediationType == MediationType.MOPUB)
        {
            MopubConfig mopubConfig = _scripatableObject.MopubConfig;
            MopubAdUnitsConfig mopubAdUnitsConfig = mopubConfig._staging;
            if (mopubAdUnitsConfig._bannerAdUnit.Equals(adUnit))
            {
                value = "banner";
            }
            else if (mopubAdUnitsConfig._staticInterstitialAdUnit.Equals(adUnit))
            {
                value = "it";
            }
            else if (mopubAdUnitsConfig._videoInterstitialAdUnit.Equals(adUnit))
            {
                value = "vi";
            }
            else if (mopubAdUnitsConfig._rewardedV1AdUnit.Equals(adUnit))
            {
                value = "rv1";
            }
            else if (mopubAdUnitsConfig._rewardedV2AdUnit.Equals(adUnit))

            {
                value = "rv2";
            }
        }
        
        return value;

    }

    /// <summary>
    /// Forwards every argument unchanged, and missing ones default to empty strings.
    /// </summary>
    private void FireILRDTracking(string track_k = "", string track_p = "", string track_c = "", string track_o = "", string track_f = "", string track_g = "", string track_s = "")
    {
        Track.TrackCounter(track_k, track_p, track_c, track_o, track_f, track_g, track_s);
    }

    /// <summary>
    /// Consent is false when there is no user, or when the stored status is anything other than
    /// Consented. For example, an empty status with the current privacy policy accepted becomes
    /// Consented and passes true.
    /// </summary>
    private void UpdateConsent()
    {
        bool isConsentGiven = false;
        if (User.UserInstance!= null)
        {
            string consentState = User.UserInstance.ConsentStatus;
            if (String.IsNullOrEmpty(consentState))
            {
                // If no consent is stored, consent counts as given when the current privacy policy
                // is accepted, or when acceptance is not required.
                if(Library.PrivacyPolicy.IsCurrentPrivacyAccepted() || !Library.PrivacyPolicy.IsPrivacyAcceptanceRequired() ) consentState = User.UserConsentStatus.Consented.ToString();
            }
            
            if (String.Equals(consentState, User.UserConsentStatus.Consented.ToString()))
            {
                isConsentGiven = true;
            }
        }
        // Consent is still computed before the network exists; the result is only applied once
        // _baseAdNetwork is set.
        if (_baseAdNetwork == null) return;
        _baseAdNetwork.UpdateConsent(isConsentGiven);
    }
    
    /// <summary>
    /// The value from the event replaces the computed one; the reason argument is not used.
    /// </summary>
    private void UserConsentUpdated(bool consentGranted, string chosenReason = "")
    {
        if (_baseAdNetwork == null) return;
        _baseAdNetwork.UpdateConsent(consentGranted);
    }

    /// <summary>
    /// Runs on every screen open: it decides banner visibility, then shifts canvases and tells
    /// UIController whether the layout is resized.
    /// </summary>
    private void CheckAndShowBannerAd(BaseScreen basescreen, object[] args)
    {
        if (basescreen == null || _baseAdNetwork == null) return;

        bool isBannerAdActive = CanShowBannerAd(basescreen);

        if (isBannerAdActive && basescreen is GameboardScreen)
        {
            isBannerAdActive = CanShowBannerAdOnGameboard();
        }

        if (isBannerAdActive)
        {
            ShowBannerAd();
        }
        else
        {
            HideBannerAd();
        }



        // Traced cases: a non-gameboard screen with a banner gives resize true, other canvases
        // false and notify true. A gameboard with a banner gives false, true and true. No banner
        // gives false, false and false.
        bool resizeScreen = isBannerAdActive;
        bool adjustOtherCanvases = false;

        if (isBannerAdActive && basescreen is GameboardScreen)
        {
            resizeScreen = false;
            adjustOtherCanvases = true;
        }

        AdjustScreenCanvasSize(resizeScreen, adjustOtherCanvases);
        
        bool sendScreenResize = resizeScreen;
        
        if (basescreen is GameboardScreen)
        {
            sendScreenResize = adjustOtherCanvases;
        }

        UIController.instance.ToggleAdBanner(sendScreenResize);
    }


    /// <summary>
    /// Returns false for login, splash and gameboard FTUE screens, when the experiment is off, or
    /// when there is no user sync id or named game. Otherwise it returns true once the total turn
    /// count reaches BannerAdsUnlock. A null screen is not excluded by the type checks.
    /// </summary>
    public bool CanShowBannerAd(BaseScreen screen)
    {
        bool canShow = false;
        if (Experiments.BannerAds == 0 || screen is LoginScreen || screen is SplashScreen || screen is GameboardFTUEScreen || User.UserInstance == null || string.IsNullOrEmpty(User.UserInstance.SyncId) || Game.GameInstance == null || String.IsNullOrEmpty(Game.GameInstance.Name))
        {
            return canShow;
        }

        if (Game.GameInstance.TotalTurnCount >= Runtime.BannerAdsUnlock)
        {
            canShow = true;
        }

        return canShow;
    }

    /// <summary>
    /// Experiment variant 1 disables gameboard banners. On the gameboard an aspect ratio of 0.5
    /// shows the banner and 0.6 hides it; on other top screens the result is just CanShowBannerAd.
    /// </summary>
    public bool CanShowBannerAdOnGameboard()
    {
        bool canShow = false;
        TweenedScreen screen = PSScreenManager.GetTopMostTweenedScreen();
        canShow = (Experiments.BannerAds != 1) && CanShowBannerAd(screen);

        if (canShow && screen is GameboardScreen)
        {
            float aspectRatio = PSUtil.GetAspectRatio();
            if (aspectRatio < NO_ADS_DEVICE_ASPECT_RATIO)
            {
                canShow = true;
            }
            else
            {
                canShow = false;
            }
        }

        return canShow;
    }
    /// <summary>
    /// Only canvases not already in the wanted state are changed, so repeated calls with the same
    /// flags leave offsets as they are.
    /// </summary>
    private void AdjustScreenCanvasSize(bool adjustScreenSize, bool adjustOtherCanvases = false)
    {

        float offset = adjustScreenSize ? BANNER_SCREEN_OFFSET : 0;

        List<RectTransform> rectTransforms = ScreenManager.Instance.GetCurrentActiveScreenManagerCanvases();
        int canvasCount = rectTransforms.Count;

        for (int i = 0; i < canvasCount; i++)
        {
            RectTransform current = rectTransforms[i];
            
            // With adjustScreenSize false the offset is 0, so this resets a shifted canvas to full
            // size; with true, the next branch shifts a canvas that is still at 0.
            if (current.offsetMax.y < 0 && !adjustScreenSize)
            {
                current.offsetMax = new Vector2(0, offset);
                current.offsetMin = Constants.VECTOR3_ZERO;
            }
            else if (current.offsetMax.y == 0 & adjustScreenSize)
            {
                current.offsetMax = new Vector2(0, offset);
                current.offsetMin = Constants.VECTOR3_ZERO;
            }
        }

        // The caller passes adjustScreenSize false here, so the first loop has already reset every
        // shifted canvas. For canvases A and B with A at -150, A goes to 0 and then B is shifted
        // to -150.
        if (adjustOtherCanvases)
        {
            offset = BANNER_SCREEN_OFFSET;

            // Starts at index 1, so the first returned canvas keeps its full height and only the
            // others leave room for the banner.
            for (int i = 1; i < canvasCount; i++)
            {
                RectTransform current = rectTransforms[i];

                if (current.offsetMax.y == 0 & adjustOtherCanvases)
                {
                    current.offsetMax = new Vector2(0, offset);
                    current.offsetMin = Constants.VECTOR3_ZERO;
                }
                else
                {
                    current.offsetMax = Constants.VECTOR3_ZERO;
                    current.offsetMin = Constants.VECTOR3_ZERO;
                }
            }
        }
    }

    /// <summary>
    /// Blocks the ad while the experiment is off, there is no game, the unlock turn count has not
    /// been reached, or the gameboard is not on top. Variants 1 and 2 choose their turn and time
    /// thresholds, and any other variant leaves both at 0.
    /// </summary>
    public static bool CanShowInterstitialAdOnGameboard()
    {
        bool canShow = false;

        if (Experiments.InterstitialAds == 0 || Game.GameInstance == null || Game.GameInstance.TotalTurnCount < Runtime.InterstitialAdsUnlock || !PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)))
        {
            return canShow;
        }

        int currentTurnCount = 0;
        int timeForWhichToWait = 0;

        if (Experiments.InterstitialAds == 1)
        {
            currentTurnCount = Runtime.InterstitialCooldownTurnTimeKvpVar1.Key;
            timeForWhichToWait = Runtime.InterstitialCooldownTurnTimeKvpVar1.Value;
        }
        else if (Experiments.InterstitialAds == 2)
        {
            currentTurnCount = Runtime.InterstitialCooldownTurnTimeKvpVar2.Key;
            timeForWhichToWait = Runtime.InterstitialCooldownTurnTimeKvpVar2.Value;
        }

        // Passes when the reset cooldown check passes on its own, or when enough turns have passed
        // and the variant time check passes. With a threshold of 5, last shown at turn 20 and now
        // at turn 24, only the reset check can allow the ad.
        if (PSUtil.passesBasicSyncChecks(instance._lastInterstitialShownCooldownTurnTimeKvp.Value, Runtime.InterstitialResetCooldown * 60) || (((Game.GameInstance.TotalTurnCount - instance._lastInterstitialShownCooldownTurnTimeKvp.Key) >= currentTurnCount) && PSUtil.passesBasicSyncChecks(instance._lastInterstitialShownCooldownTurnTimeKvp.Value, timeForWhichToWait)))
        {
            canShow = true;
        }

        return canShow;
    }

    /// <summary>
    /// Clears the rewarded flags first, so this interstitial's callbacks are not treated as a
    /// rewarded backfill.
    /// </summary>
    public void ShowInterstitialAdOnGameboard()
    {
        if (_baseAdNetwork == null) return;
        ResetRewardedVideoParams();

        AdType adType = _mediationType == MediationType.MOPUB ? GetInterstitialAdTypeToShowOnGameboard() : AdType.INTERSTITIAL;
        bool isInterstitialAdShown = false;
        _baseAdNetwork.ShowInterstitialAd(out isInterstitialAdShown, adType);

        // Count and cooldown are recorded for every shown interstitial.
        if (isInterstitialAdShown)
        {
            // Counts consecutive shows of one type. VIDEO,2 followed by another video becomes
            // VIDEO,3; a static show then becomes INTERSTITIAL,1.
            int currentInterstitialCount = _lastInterstitialShownAdTypeToCountKvp.Key == adType ? _lastInterstitialShownAdTypeToCountKvp.Value : 0;
            currentInterstitialCount++;
            _lastInterstitialShownAdTypeToCountKvp = new KeyValuePair<AdType, int>(adType, currentInterstitialCount);

            long currentTimeStamp = PSUtil.GetCurrentTimestamp();
            // Reads Game.GameInstance without a null check; callers pass
            // CanShowInterstitialAdOnGameboard first, which requires a game.
            _lastInterstitialShownCooldownTurnTimeKvp = new KeyValuePair<int, long>(Game.GameInstance.TotalTurnCount, currentTimeStamp);
        }
    }

    /// <summary>
    /// Clears both rewarded flags; afterwards neither interstitial nor reward callbacks reach
    /// rewarded listeners.
    /// </summary>
    private void ResetRewardedVideoParams()
    {
        if(_rewardedVideoShown)
        {
            _rewardedVideoShown = false;
        }
        if(_rewardedBackFillUsed)
        {
            _rewardedBackFillUsed = false;
        }
    }

    /// <summary>
    /// Starts with video and repeats a type until its run reaches the configured frequency. With a
    /// video frequency of 2 and a static frequency of 1, the order is V, V, S, V, V, S.
    /// </summary>
    private AdType GetInterstitialAdTypeToShowOnGameboard()
    {
        AdType adType;

        switch (_lastInterstitialShownAdTypeToCountKvp.Key)
        {
            case AdType.UNDEFINED:
                adType = AdType.VIDEO_INTERSTITIAL;
                break;
            case AdType.VIDEO_INTERSTITIAL:
                int currentVideoInterstitialCount = _lastInterstitialShownAdTypeToCountKvp.Value;
                if (currentVideoInterstitialCount < Runtime.VideoInterstitialFrequency)
                {
                    adType = AdType.VIDEO_INTERSTITIAL;
                }
                else
                {
                    adType = AdType.INTERSTITIAL;
                }

                break;
            case AdType.INTERSTITIAL:
                int currentStaticInterstitialCount = _lastInterstitialShownAdTypeToCountKvp.Value;
                if (currentStaticInterstitialCount < Runtime.StaticInterstitialFrequency)
                {
                    adType = AdType.INTERSTITIAL;
                }
                else
                {
                    adType = AdType.VIDEO_INTERSTITIAL;
                }

                break;
            default:
                adType = AdType.INTERSTITIAL;
                PSGameUtil.LoggerError("AdNetwork","GetInterstitialAdTypeToShowOnGameboard","Wrong adtype passed. Please Check And Fix the error");
                break;
        }

        // Called only under MOPUB mediation, where the cast yields the network whose video
        // interstitial state is checked.
        MopubAdNetwork mopubAdNetwork = _baseAdNetwork as MopubAdNetwork;
        if(adType == AdType.VIDEO_INTERSTITIAL)
        {
            // A video interstitial that is not loaded and ready falls back to static; the run
            // count then follows the static type.
            if (!mopubAdNetwork.VideoMopubInterstitialAd.IsAdLoaded || !mopubAdNetwork.VideoMopubInterstitialAd.IsAdReadyToBeShown)
            {
                adType = AdType.INTERSTITIAL;
            }
        }
        return adType;
    }

    /// <summary>
    /// Both checks run before the result is combined, so the rolling-window reset in
    /// CanWatchLimitedRewardedAd happens even when no ad is available.
    /// </summary>
    public bool CanWatchW2EAdOnStoreScreen()
    {
        bool canShowRewardedVideoAd = CanShowRewardedVideoAd();
        // Together, both flags mean the result is true only if a rewarded ad is
        // available and the store limit is not in cooldown.
        bool cannotWatchLimitedRewardedAd = !CanWatchLimitedRewardedAd();
        return canShowRewardedVideoAd && !cannotWatchLimitedRewardedAd;
    }
    
    /// <summary>
    /// Has a side effect: it may reset the watch count before checking the cooldown.
    /// </summary>
    public bool CanWatchLimitedRewardedAd()
    {
        CheckAndResetRewardedVideoCount();
        bool isRewardedVideoInCooldown = IsRewardedVideoInCooldownForStoreScreen();
        bool canWatchRewardedVideo = !isRewardedVideoInCooldown;
        return canWatchRewardedVideo;
    }

    private bool IsRewardedVideoInCooldownForStoreScreen()
    {
        // Cooldown length is given in hours and multiplied by 3600 below; it needs a non-null
        // Game.GameInstance.
        int cooldownAmount = Game.GameInstance.IsPayer ? Runtime.W2EStoreScreenCooldownForPayerInHours : Runtime.W2EStoreScreenCooldownForNonPayerInHours;
        if(PSUtil.passesBasicSyncChecks(_rewardedVideoCooldownStartTime, 3600 * cooldownAmount)) return false;
        return true;
    }

    private void CheckAndResetRewardedVideoCount()
    {
        // Zero or negative counts, including restored ones, are normalised to 0 without checking
        // the window.
        if(_rewardedVideosShownBeforeCooldownResetCount <= 0)
        {
            _rewardedVideosShownBeforeCooldownResetCount = 0;
        }
        else
        {
            int resetTime = Game.GameInstance.IsPayer ? Runtime.W2EStoreScreenCountResetTimeForPayerInHours : Runtime.W2EStoreScreenCountResetTimeForNonPayerInHours;
            if (PSUtil.passesBasicSyncChecks(_rewardedVideoRollingWindowStartTime, 3600 * resetTime))
            {
                _rewardedVideosShownBeforeCooldownResetCount = 0;
            }
        }
    }

    /// <summary>
    /// Returns a negative value once the cooldown has passed. With start 1000 and a 2-hour
    /// cooldown, reset is 8200, so at 5000 the result is 3200.
    /// </summary>
    public long GetTimeLeftInRewardedVideoCooldown()
    {
        long resetCooldownTime = GetRewardedVideoCooldownResetTime();
        long timeLeft = resetCooldownTime - PSUtil.GetCurrentTimestamp();
        return timeLeft;
    }

    public long GetRewardedVideoCooldownResetTime()
    {
        int resetTime = Game.GameInstance.IsPayer ? Runtime.W2EStoreScreenCooldownForPayerInHours : Runtime.W2EStoreScreenCooldownForNonPayerInHours;
        long resetCooldownTime = _rewardedVideoCooldownStartTime + 3600 * resetTime;
        return resetCooldownTime;
    }

    public bool CanShowRewardedVideoAd()
    {

        bool canShow = false;
        // Returns false before the network exists or while the W2E experiment is off.
        if(Experiments.W2EAds == 0 || _baseAdNetwork == null) return canShow;


        if(_baseAdNetwork.CanShowRewardedVideoAd())
        {
            canShow = true;
        }

        return canShow;
    }

    
    public void ShowRewardedVideoAd()
    {
        // The network writes both flags, and they decide whether later reward and interstitial
        // callbacks are raised as a rewarded watch.
        _baseAdNetwork.ShowRewardedVideoAd(ref _rewardedVideoShown, ref _rewardedBackFillUsed);
    }

    /// <summary>
    /// Values are stored as strings and parsed back by RestoreContent.
    /// </summary>
    public void SaveContent(JSONObject gameData)
        {
            gameData.AddField(REWARDED_VIDEO_COOLDOWN_START_TIME, _rewardedVideoCooldownStartTime.ToString());
            gameData.AddField(REWARDED_VIDEOS_WATCHED_BEFORE_COOLDOWN_RESET_COUNT, _rewardedVideosShownBeforeCooldownResetCount.ToString());
            gameData.AddField(REWARDED_VIDEO_ROLLING_WINDOW_START_TIME, _rewardedVideoRollingWindowStartTime.ToString());
        }
    
        public void RestoreContent(JSONObject gameData)
        {
            // Only the cooldown key is checked; a value that fails to parse leaves its field at 0,
            // as TryParse does on failure.
            if(gameData.HasField(REWARDED_VIDEO_COOLDOWN_START_TIME))
            {
                long.TryParse(gameData.GetField(REWARDED_VIDEO_COOLDOWN_START_TIME).str, out _rewardedVideoCooldownStartTime);
                int.TryParse(gameData.GetField(REWARDED_VIDEOS_WATCHED_BEFORE_COOLDOWN_RESET_COUNT).str, out _rewardedVideosShownBeforeCooldownResetCount);
                long.TryParse(gameData.GetField(REWARDED_VIDEO_ROLLING_WINDOW_START_TIME).str, out _rewardedVideoRollingWindowStartTime);
            }
        }
    
    private void OnDestroy()
    {
        // Removes the screen and consent handlers attached in Awake.
        PSScreenManager.OnScreenManagerScreenOpened -= CheckAndShowBannerAd;
        GameEvents.OnUserConsentUpdated -= UserConsentUpdated;
    }
    
     /// <summary>
     /// Shows a static interstitial without clearing the rewarded flags or recording count and
     /// cooldown, so the gameboard cooldown does not see these shows.
     /// </summary>
     public void ShowInterstitialAd()
     {
         bool isAdShown;
         _baseAdNetwork.ShowInterstitialAd(out isAdShown, AdType.INTERSTITIAL);
     }
}
