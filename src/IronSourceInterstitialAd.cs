/*
 * Drives the ironSource interstitial as an AdUnit and tries to keep one ad loaded.
 * RequestInterstitial starts a coroutine that waits ADRequestDelay seconds and then loads. The
 * coroutine skips the load while a fetch is running or while an unexpired ad is loaded. The SDK
 * callbacks subscribed in InitAdHandlers update IsAdLoaded, IsAdFetchInProgress, IsAdInView and
 * the timing fields, and report through the public Action fields. A new load is requested after a
 * load failure and after the ad closes.
 */
using System;
using System.Collections;
using UnityEngine;

public class IronSourceInterstitialAd : AdUnit
{
    public Action<string, string> OnInterstitialRequested;
    public Action<string, string> OnInterstitialLoaded;
    public Action<string, string> OnInterstitialShown;
    public Action<string,string> OnInterstitialAdLoadFailed;
    public Action<string> OnInterstitialDismissed;
    public Action<string> OnInterstitialClicked;
    public Action<string,string> OnInterstitialAdShowFailed;
    public Action<string> OnInterstitialAdOpened;
    public Action<bool, string> OnInterstitialAdAvailabilityBeforeShow;
    public Action<string> OnInterstitialViewRequest;
    public Action LoadAmazonVideoInterstitialBids;
    
    /// <summary>
    /// Readiness is asked of the SDK on every read rather than taken from IsAdLoaded.
    /// </summary>
    public override bool IsAdReadyToBeShown => IronSource.Agent.isInterstitialReady();
    
    public override void InitAdHandlers()
    {
        
        //Add AdInfo Interstitial Events
        IronSourceInterstitialEvents.onAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceInterstitialEvents.onAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceInterstitialEvents.onAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceInterstitialEvents.onAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceInterstitialEvents.onAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceInterstitialEvents.onAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceInterstitialEvents.onAdClosedEvent += InterstitialAdClosedEvent;
    }

    private void InterstitialAdClosedEvent(IronSourceAdInfo adInfo)
    {
        OnInterstitialDismissed?.Invoke("");
        
        IsAdInView = false;
        IsAdFetchInProgress = false;
        IsAdLoaded = false;
        
        // Clearing all flags first lets the guard in LoadAdAfterDelay pass, so the next ad begins
        // loading as soon as one closes.
        RequestInterstitial();
    }

    private void InterstitialAdOpenedEvent(IronSourceAdInfo adInfo)
    {
        IsAdInView = true;
        OnInterstitialAdOpened?.Invoke("");
    }

    private void InterstitialAdClickedEvent(IronSourceAdInfo adInfo)
    {
        OnInterstitialClicked?.Invoke("");
    }

    private void InterstitialAdShowFailedEvent(IronSourceError error, IronSourceAdInfo adInfo)
    {
        // The time since the ad loaded is reported with the show failure. IsAdLoaded is cleared,
        // but no new request is made here.
        var diff = AdUtils.GetCurrentTimestamp() - LoadTime;
        IsAdLoaded = false;
        OnInterstitialAdShowFailed?.Invoke(error.ToString(), diff.ToString());
    }

    private void InterstitialAdShowSucceededEvent(IronSourceAdInfo adInfo)
    {
        IsAdInView = true;
        
        ViewTime = AdUtils.GetCurrentTimestamp();
        var loadTime = ViewTime - LoadTime;
        
        OnInterstitialShown?.Invoke(ID, loadTime.ToString());
    }

    private void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        IsAdFetchInProgress = false;
        IsAdLoaded = false;

        var diff = AdUtils.GetCurrentTimestamp() - RequestTime;
        OnInterstitialAdLoadFailed?.Invoke(error.ToString(), diff.ToString());

        // Each failure requests again after the same ADRequestDelay, so failures repeat at that
        // fixed interval. RetryAttempt keeps growing until a load succeeds.
        RetryAttempt++;
        
        RequestInterstitial();
    }

    private void InterstitialAdReadyEvent(IronSourceAdInfo adInfo)
    {
        IsAdLoaded = true;
        IsAdFetchInProgress = false;

        // ADLoadTime and LoadTime are set from two separate timestamp calls, so they can differ
        // slightly.
        ADLoadTime = AdUtils.GetCurrentTimestamp();
        LoadTime = AdUtils.GetCurrentTimestamp();
        
        // A missing revenue value becomes 0.
        CPM = adInfo.revenue.GetValueOrDefault();
        
        // For example, a request at 500 and a ready event at 2500 report a load time of "2000".
        var loadTime = LoadTime - RequestTime;
        
        RetryAttempt = 0;
        
        OnInterstitialLoaded?.Invoke(ID, loadTime.ToString());
    }

    private void LoadAd()
    {
        if (IronSourceSegmentConfig.AmazonAdNetworkEnabled)
        {
            LoadAmazonVideoInterstitialBids?.Invoke();
        }
        IronSource.Agent.loadInterstitial();
    }

    public override IEnumerator LoadAdAfterDelay()
    {
        // An expired loaded ad does not block a new fetch. A fetch already in progress does block
        // one.
        if (IsAdFetchInProgress || (IsAdLoaded && !IsAdExpired()))
        {
            yield break;
        }
        
        // The flag is set before the wait, so calls made during the delay are dropped instead of
        // stacking up loads.
        IsAdFetchInProgress = true;

        yield return new WaitForSeconds(ADRequestDelay);
        
        OnInterstitialRequested?.Invoke(ID, RetryAttempt.ToString());
        LoadAd();
        // RequestTime is set after LoadAd, and the ready, load-failed and view-request timings are
        // measured from it.
        RequestTime = AdUtils.GetCurrentTimestamp();
    }

    public void RequestInterstitial()
    {
        StartCoroutine(LoadAdAfterDelay());
    }

    public override void ShowAd()
    {
        ShowInterstitial();
    }
    
    private void ShowInterstitial()
    {
        // The difference is measured from the last load request, not from when the ad became
        // ready.
        var diff = AdUtils.GetCurrentTimestamp() - RequestTime;
        OnInterstitialViewRequest?.Invoke(diff.ToString());

        // Both the unit's own flag and the SDK must report ready. If either does not, a new load
        // is requested instead of showing.
        if (IsAdLoaded && IsAdReadyToBeShown)
        {
            OnInterstitialAdAvailabilityBeforeShow?.Invoke(true, "");
            IronSource.Agent.showInterstitial();
        }
        else
        {
            OnInterstitialAdAvailabilityBeforeShow?.Invoke(false, diff.ToString());
            RequestInterstitial();
        }
    }
}
