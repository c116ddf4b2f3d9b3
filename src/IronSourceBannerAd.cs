/*
 * Wraps the ironSource banner as an AdUnit. ShowAd either starts a banner load or redisplays a
 * banner that is already loaded. The SDK's banner callbacks update the shared IsAdLoaded,
 * IsAdInView and RetryAttempt state and pass each event on through the public Action fields.
 * InitAdHandlers must run before loading so that those callbacks are subscribed.
 */
using System;


public class IronSourceBannerAd : AdUnit
{
    public Action<string, string> OnAdLoadedEvent;
    public Action<string> OnAdFailedEvent;
    public Action<string> OnAdClickedEvent;
    public Action OnAdScreenPresented;
    public Action OnAdScreenDismissed;
    public Action OnAdLeftApplication;
    public Action<string> OnAdShownEvent;
    public Action<string> OnBannerAdRequested;
    public Action OnAdHided;
    /// <summary>
    /// When the Amazon network is enabled, this is invoked just before every banner load so that a
    /// bid can be requested alongside it.
    /// </summary>
    public Action LoadAmazonBannerBids;
    
    private IronSourceBannerPosition _adPosition;
    /// <summary>
    /// Records a HideAd call made while no banner is in view. It is cleared by ShowAd and checked
    /// when a load completes.
    /// </summary>
    private bool _hideRequested;

    public IronSourceBannerPosition ADPosition
    {
        get => _adPosition;
        set => _adPosition = value;
    }

    public void InitBannerAdUnit(string id, AdType adType,float adRequestDelay, IronSourceBannerPosition adPosition)
    {
        InitAdUnit(id, adType, adRequestDelay, 0);
        
        ADPosition = adPosition;
    }

    /// <summary>
    /// The SDK events are static and each call adds another subscription, so calling this twice
    /// would run every handler twice per event.
    /// </summary>
    public override void InitAdHandlers()
    {
        //Add AdInfo Banner Events
        IronSourceBannerEvents.onAdLoadedEvent += BannerAdLoadedEvent;
        IronSourceBannerEvents.onAdLoadFailedEvent += BannerAdLoadFailedEvent;
        IronSourceBannerEvents.onAdClickedEvent += BannerAdClickedEvent;
        IronSourceBannerEvents.onAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
        IronSourceBannerEvents.onAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
        IronSourceBannerEvents.onAdLeftApplicationEvent += BannerAdLeftApplicationEvent;
    }

    private void BannerAdLeftApplicationEvent(IronSourceAdInfo adInfo)
    {
        OnAdLeftApplication?.Invoke();
    }

    private void BannerAdScreenDismissedEvent(IronSourceAdInfo adInfo)
    {
        OnAdScreenDismissed?.Invoke();
    }

    private void BannerAdScreenPresentedEvent(IronSourceAdInfo adInfo)
    {
        OnAdScreenPresented?.Invoke();
    }

    private void BannerAdClickedEvent(IronSourceAdInfo adInfo)
    {
        // Ad info is not forwarded; listeners always receive an empty string.
        OnAdClickedEvent?.Invoke("");
    }

    private void BannerAdLoadFailedEvent(IronSourceError error)
    {

        OnAdFailedEvent?.Invoke(error.ToString());
        
        IsAdLoaded = false;
        // The failure only counts the attempt; nothing here retries. The count is reported with
        // the next ShowAd request and reset to 0 on a successful load.
        RetryAttempt++;
    }

    private void BannerAdLoadedEvent(IronSourceAdInfo adInfo)
    {

        IsAdLoaded = true;
        // ironSource shows a banner as soon as it loads, so a loaded banner is marked as in view
        // at once unless a hide was asked for while it was loading.
        if (_hideRequested)
        {
            IronSource.Agent.hideBanner();
            IsAdInView = false;
        }
        else
        {
            IsAdInView = true;
        }

        RetryAttempt = 0;
        LoadTime = AdUtils.GetCurrentTimestamp();
        // Load duration is the difference of two AdUtils timestamps, taken from the RequestTime
        // set in ShowAd. For example, a request at 1000 and a load at 1800 report "800".
        var loadTime = LoadTime - RequestTime;
        
        OnAdLoadedEvent?.Invoke(ID, loadTime.ToString());
    }

    public override void HideAd()
    {
        //Hide the banner:
        if (IsAdInView)
        {
            IronSource.Agent.hideBanner();
            IsAdInView = false;
            OnAdHided?.Invoke();
        }
        else
        {
            // No SDK call is made here. The flag makes BannerAdLoadedEvent hide the banner once it
            // finishes loading.
            _hideRequested = true;
        }
    }

    /// <summary>
    /// Resets all three state flags so that the next ShowAd starts a fresh load.
    /// </summary>
    public void DestroyBanner()
    {
        //Destroy the banner:
        IronSource.Agent.destroyBanner();
        IsAdInView = false;
        IsAdFetchInProgress = false;
        IsAdLoaded = false;
    }

    private void LoadAd()
    {
        if (IronSourceSegmentConfig.AmazonAdNetworkEnabled)
        {
            LoadAmazonBannerBids?.Invoke();
        }
        // The Amazon bid request is asynchronous, so its result may arrive after this load has
        // already started.
        IronSource.Agent.loadBanner(IronSourceBannerSize.SMART,ADPosition);
    }

    public override void ShowAd()
    {
        // A show cancels any pending hide request before either branch runs.
        _hideRequested = false;
        // Nothing loaded and nothing shown starts a load. Loaded but hidden redisplays the banner.
        // Already in view does nothing.
        if (!IsAdLoaded && !IsAdInView)
        {
            LoadAd();
            OnBannerAdRequested?.Invoke(RetryAttempt.ToString());
            // RequestTime is set after LoadAd returns, and BannerAdLoadedEvent measures load time
            // from it.
            RequestTime = AdUtils.GetCurrentTimestamp();
        }
        else if (!IsAdInView)
        {
            IronSource.Agent.displayBanner();
            IsAdInView = true;

            OnAdShownEvent?.Invoke("");
        }
    }
}
