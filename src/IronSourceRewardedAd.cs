/*
 * Passes ironSource rewarded-video SDK events on to public Action callbacks and stamps
 * RequestTime, LoadTime and ViewTime on the shared AdUnit fields to report latencies as strings.
 * Unlike the interstitial unit, it makes no load call of its own and never retries; the SDK's
 * available and unavailable events drive its timing. InitAdHandlers must run before any events can
 * arrive, and ShowRewarded depends on the SDK's availability check at the moment it is called.
 */
using System;

public class IronSourceRewardedAd : AdUnit
{
    public Action<string> OnRewardedVideoClicked;
    public Action<string, string> OnRewardedVideoAdOpened;
    public Action<bool> OnRewardedVideoAvailabilityChanged;
    public Action OnRewardedVideoAdEnded;
    public Action<string> OnRewardedVideoAdRewarded;
    public Action<string, string> OnRewardedVideoAdShowFailed;
    public Action<string> OnRewardedVideoAdLoadFailed;
    public Action<string> OnRewardedVideoClosedEvent;
    public Action OnRewardedVideoAdStarted;
    public Action<string> OnRewardedVideoLoaded;
    public Action<string, string> OnRewardedVideoLoadFailed;
    /// <summary>
    /// Gets true with an empty string when a show goes ahead, or false with the time since
    /// RequestTime when nothing is available.
    /// </summary>
    public Action<bool, string> OnRewardedAdAvailabilityBeforeShow;
    public Action<string> OnRewardedAdViewRequest;
    
    /// <summary>
    /// Availability is taken straight from the SDK; this unit never sets IsAdLoaded.
    /// </summary>
    public override bool IsAdReadyToBeShown => IronSource.Agent.isRewardedVideoAvailable();

    /// <summary>
    /// Subscribes to static SDK events and nothing here removes them, so a second call would make
    /// every callback fire twice.
    /// </summary>
    public override void InitAdHandlers()
    {
        //Add AdInfo Rewarded Video Events
        IronSourceRewardedVideoEvents.onAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceRewardedVideoEvents.onAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceRewardedVideoEvents.onAdAvailableEvent += RewardedVideoAdAvailable;
        IronSourceRewardedVideoEvents.onAdUnavailableEvent += RewardedVideoAdUnavailable;
        IronSourceRewardedVideoEvents.onAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
        IronSourceRewardedVideoEvents.onAdLoadFailedEvent += RewardedVideoAdLoadFailedEvent;
        IronSourceRewardedVideoEvents.onAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceRewardedVideoEvents.onAdClickedEvent += RewardedVideoAdClickedEvent;
    }

    private void RewardedVideoAdShowFailedEvent(IronSourceError error, IronSourceAdInfo adInfo)
    {
        // Time since the ad last became available.
        var diff = AdUtils.GetCurrentTimestamp() - LoadTime;
        OnRewardedVideoAdShowFailed?.Invoke(error.ToString(), diff.ToString());
    }
    
    /// <summary>
    /// Only passes the error on: no flag changes, no RetryAttempt count and no new request.
    /// </summary>
    private void RewardedVideoAdLoadFailedEvent(IronSourceError error)
    {
        OnRewardedVideoAdLoadFailed?.Invoke(error.ToString());
    }

    private void RewardedVideoAdRewardedEvent(IronSourcePlacement placement, IronSourceAdInfo adInfo)
    {
        OnRewardedVideoAdRewarded?.Invoke(placement.ToString());
    }

    /// <summary>
    /// The availability event doubles as the load event; latency is measured from the last
    /// SetAdRequestTime.
    /// </summary>
    private void RewardedVideoAdAvailable(IronSourceAdInfo adInfo)
    {
        LoadTime = AdUtils.GetCurrentTimestamp();
        // A null revenue becomes 0. Worked example: RequestTime 1000 and LoadTime 1400 give "400"
        // below.
        CPM = adInfo.revenue.GetValueOrDefault();
        
        var loadTime = LoadTime - RequestTime;
        OnRewardedVideoLoaded?.Invoke(loadTime.ToString());
        OnRewardedVideoAvailabilityChanged?.Invoke(true);
    }

    /// <summary>
    /// Passes an empty error string to OnRewardedVideoLoadFailed, because this event carries no
    /// error object.
    /// </summary>
    private void RewardedVideoAdUnavailable()
    {
        // Becoming unavailable restarts the request clock, so the next available event measures
        // from here; diff is therefore about zero.
        SetAdRequestTime();
        var diff = AdUtils.GetCurrentTimestamp() - RequestTime;
        OnRewardedVideoLoadFailed?.Invoke("", diff.ToString());
        OnRewardedVideoAvailabilityChanged?.Invoke(false);
    }

    /// <summary>
    /// Clears IsAdInView but requests nothing, unlike the interstitial close handler.
    /// </summary>
    private void RewardedVideoAdClosedEvent(IronSourceAdInfo adInfo)
    {
        OnRewardedVideoClosedEvent?.Invoke("");
        IsAdInView = false;
    }

    private void RewardedVideoAdClickedEvent(IronSourcePlacement placement, IronSourceAdInfo adInfo)
    {
        OnRewardedVideoClicked?.Invoke(placement.ToString());
    }

    /// <summary>
    /// Gap between availability and opening. Worked example: LoadTime 2000 and ViewTime 2600 give
    /// "600".
    /// </summary>
    private void RewardedVideoAdOpenedEvent(IronSourceAdInfo adInfo)
    {
        ViewTime = AdUtils.GetCurrentTimestamp();
        var loadTime = ViewTime - LoadTime;
        OnRewardedVideoAdOpened?.Invoke(ID, loadTime.ToString());
    }

    public override void ShowAd()
    {
        ShowRewarded();
    }

    /// <summary>
    /// The availability check runs each time this is called. It is not cached, so an ad that
    /// expired since loading simply reports false.
    /// </summary>
    private void ShowRewarded()
    {
        var diff = AdUtils.GetCurrentTimestamp() - RequestTime;
        OnRewardedAdViewRequest?.Invoke(diff.ToString());
        
        if (IsAdReadyToBeShown)
        {
            OnRewardedAdAvailabilityBeforeShow?.Invoke(true, "");
            IronSource.Agent.showRewardedVideo();
            // IsAdInView is set when the show is asked for, not when the SDK reports the ad
            // opened; the close event clears it.
            IsAdInView = true;
        }
        else
        {
            OnRewardedAdAvailabilityBeforeShow?.Invoke(false, diff.ToString());
        }
    }
    
    
    /// <summary>
    /// Public so callers can mark when a request starts; the next available event measures its load
    /// latency from this stamp.
    /// </summary>
    public void SetAdRequestTime()
    {
        RequestTime = AdUtils.GetCurrentTimestamp();
    }
}
