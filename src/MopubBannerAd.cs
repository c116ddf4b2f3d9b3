/*
 * Wraps one banner ad unit on the MoPub SDK as an AdUnit component. Loads go through
 * LoadAdAfterDelay, which waits the unit's request delay before asking the SDK. The SDK's global
 * banner callbacks, subscribed in InitAdHandlers and filtered by this unit's id, update the
 * loaded, fetching and in-view flags and re-raise on the public Action fields. A failed load logs
 * and requests again, and showing before a load finishes starts a load rather than showing.
 */
using System;
using System.Collections;
using UnityEngine;

public class MopubBannerAd : AdUnit
{
    public Action<string, float> OnAdLoadedEvent;
    public Action<string, string> OnAdFailedEvent;
    public Action<string> OnAdClickedEvent;
    public Action<string> OnAdExpandedEvent;
    public Action<string> OnAdCollapsedEvent;
    public Action<string> OnAdRequestedEvent;
    public Action<string> OnAdShownEvent;

    private float _bannerHeight;
    private MoPubBase.AdPosition _adPosition;

    public float BannerHeight
    {
        get { return _bannerHeight; }
        set { _bannerHeight = value; }
    }

    public MoPubBase.AdPosition ADPosition
    {
        get { return _adPosition; }
        set { _adPosition = value; }
    }

    public void InitBannerAdUnit(string id, AdType adType, float adRequestDelay, MoPubBase.AdPosition adPosition)
    {
        // Banners pass 0 as the expiry argument. The position must be set before the first
        // RequestBanner, because LoadAdAfterDelay reads it when sending the request.
        InitAdUnit(id, adType, adRequestDelay, 0);
        ADPosition = adPosition;
    }

    private void OnBannerAdLoaded(string adUnitId, float bannerHeight)
    {
        // MoPubManager callbacks fire for every banner unit, so each handler ignores ids other
        // than this unit's.
        if (!adUnitId.Equals(ID)) return;

        OnAdLoadedEvent?.Invoke(adUnitId, bannerHeight);
        IsAdFetchInProgress = false;
        BannerHeight        = bannerHeight;
        IsAdLoaded          = true;
    }

    public void RequestBanner()
    {
        StartCoroutine(LoadAdAfterDelay());
    }

    private void ShowBanner()
    {
        if (IsAdLoaded)
        {
            OnAdShownEvent?.Invoke(ID);
            MoPub.ShowBanner(ID,true);
            IsAdInView = true;
        }
        else
        {
            // Nothing is shown when this load later finishes; the caller has to call ShowAd again.
            StartCoroutine(LoadAdAfterDelay());
        }
    }

    private void HideBanner()
    {
        if (IsAdLoaded)
        {
            MoPub.ShowBanner(ID,false);
            IsAdInView = false;
        }
    }

    /// <summary>
    /// Clearing all three flags lets the next LoadAdAfterDelay get past its guard.
    /// </summary>
    private void DestroyBanner()
    {
        MoPub.DestroyBanner(ID);
        IsAdInView      = false;
        IsAdFetchInProgress = false;
        IsAdLoaded      = false;
    }

    public override void InitAdHandlers()
    {
        MoPubManager.OnAdLoadedEvent += OnBannerAdLoaded;
        MoPubManager.OnAdClickedEvent += OnBannerAdClicked;
        MoPubManager.OnAdFailedEvent += OnBannerAdFailed;
        MoPubManager.OnAdCollapsedEvent += OnBannerAdCollapsed;
        MoPubManager.OnAdExpandedEvent += OnBannerAdExpanded;
    }

    public override void ShowAd()
    {
        ShowBanner();
    }

    private void OnBannerAdExpanded(string adUnitId)
    {
        if (adUnitId.Equals(ID))
        {
            OnAdExpandedEvent?.Invoke(adUnitId);
        }
    }

    private void OnBannerAdCollapsed(string adUnitId)
    {
        if (adUnitId.Equals(ID))
        {
            OnAdCollapsedEvent?.Invoke(adUnitId);
        }
    }

    private void OnBannerAdFailed(string adUnitId, string errorMsg)
    {
        if (!adUnitId.Equals(ID)) return;
        
        Debug.LogError($"Banner Failed to load : {errorMsg}");
        OnAdFailedEvent?.Invoke(adUnitId, errorMsg);
        IsAdFetchInProgress = false;
        IsAdLoaded          = false;
        // Retries without limit, each attempt waiting ADRequestDelay first.
        RequestBanner();
    }

    public override IEnumerator LoadAdAfterDelay()
    {
        if (IsAdLoaded || IsAdFetchInProgress)
        {
            yield break;
        }

        // Set before the wait, so calls made during the delay hit the guard and start no second
        // request.
        IsAdFetchInProgress = true;
        yield return new WaitForSeconds(ADRequestDelay);
        OnAdRequestedEvent?.Invoke(ID);

        // Requests a fixed 320x50 maximum size at ADPosition; the two empty strings are passed as
        // they are.
        MoPub.RequestBanner(ID, ADPosition, MoPubBase.MaxAdSize.Width320Height50, "", "");
    }

    public override void HideAd()
    {
        HideBanner();
    }

    private void OnBannerAdClicked(string adUnitId)
    {
        if (adUnitId.Equals(ID))
        {
            OnAdClickedEvent?.Invoke(adUnitId);
        }
    }
}
