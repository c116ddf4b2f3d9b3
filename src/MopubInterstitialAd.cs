/*
 * Wraps one interstitial ad unit on the MoPub SDK as an AdUnit component; the mediation class uses
 * two of them, one static and one video. The SDK's global interstitial callbacks are filtered by
 * this unit's id, keep the loaded, fetching and in-view flags current, and re-raise on the public
 * Action fields. Every dismissal, failure or expiry triggers a fresh delayed request, so the unit
 * keeps refilling itself.
 */
using System;
using System.Collections;
using UnityEngine;

public class MopubInterstitialAd : AdUnit
{
    public Action<string> OnInterstitialLoadedEvent;
    public Action<string, string> OnInterstitialFailedEvent;
    public Action<string> OnInterstitialDismissedEvent;
    public Action<string> OnInterstitialExpiredEvent;
    public Action<string> OnInterstitialShownEvent;
    public Action<string> OnInterstitialClickedEvent;
    public Action<string> OnInterstitialRequestedEvent;

    public override bool IsAdReadyToBeShown
    {
        // The SDK is asked on every read rather than the answer being cached, so this can be false
        // even while IsAdLoaded is true.
        get { return MoPub.IsInterstitialReady(ID); }
    }

    public override void InitAdHandlers()
    {
        MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoaded;
        MoPubManager.OnInterstitialClickedEvent += OnInterstitialClicked;
        MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissed;
        MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailed;
        MoPubManager.OnInterstitialExpiredEvent += OnInterstitialExpired;
        MoPubManager.OnInterstitialShownEvent += OnInterstitialShown;
    }


    private void OnInterstitialLoaded(string adUnitId)
    {
        if (!adUnitId.Equals(ID)) return;

        OnInterstitialLoadedEvent?.Invoke(adUnitId);
        IsAdLoaded      = true;
        IsAdFetchInProgress = false;
        ADLoadTime      = AdUtils.GetCurrentTimestamp();
    }

    private void OnInterstitialClicked(string adUnitId)
    {
        if (adUnitId.Equals(ID))
        {
            OnInterstitialClickedEvent?.Invoke(adUnitId);
        }
    }

    private void OnInterstitialDismissed(string adUnitId)
    {
        if (!adUnitId.Equals(ID)) return;

        OnInterstitialDismissedEvent?.Invoke(adUnitId);

        IsAdInView      = false;
        IsAdFetchInProgress = false;
        // IsAdLoaded must be cleared before RequestInterstitial; otherwise the guard in
        // LoadAdAfterDelay would see a loaded, unexpired ad and skip the reload.
        IsAdLoaded      = false;
        RequestInterstitial();
    }

    private void OnInterstitialFailed(string adUnitId, string errorMsg)
    {
        if (!adUnitId.Equals(ID)) return;
        
        Debug.LogError($"Interstitial Failed to load : {errorMsg}");
        OnInterstitialFailedEvent?.Invoke(adUnitId, errorMsg);

        IsAdLoaded      = false;
        IsAdFetchInProgress = false;
        // Retries without limit, each attempt waiting ADRequestDelay first.
        RequestInterstitial();
    }

    public override IEnumerator LoadAdAfterDelay()
    {
        // && binds tighter than ||, so this skips when a fetch is running, or when an ad is loaded
        // and not yet expired; a loaded but expired ad is requested again.
        if (IsAdFetchInProgress || IsAdLoaded && !IsAdExpired())
        {
            yield break;
        }

        // Set before the wait, so calls made during the delay start no second request.
        IsAdFetchInProgress = true;
        yield return new WaitForSeconds(ADRequestDelay);
        OnInterstitialRequestedEvent?.Invoke(ID);

        MoPub.RequestInterstitialAd(ID, "", "");
    }

    private void OnInterstitialExpired(string adUnitId)
    {
        if (adUnitId.Equals(ID))
        {
            OnInterstitialExpiredEvent?.Invoke(adUnitId);
            IsAdLoaded = false;
            //Retry request here
            RequestInterstitial();
        }
    }

    private void OnInterstitialShown(string adUnitId)
    {
        if (adUnitId.Equals(ID))
        {
            OnInterstitialShownEvent?.Invoke(adUnitId);
            IsAdInView = true;
        }
    }


    private void ShowInterstitial()
    {
        if (IsAdLoaded && IsAdReadyToBeShown)
        {
            MoPub.ShowInterstitialAd(ID);
        }
        else
        {
            // When the ad is not loaded and ready, a load is started instead and nothing is shown.
            RequestInterstitial();
        }
    }

    public override void ShowAd()
    {
        ShowInterstitial();
    }

    public void RequestInterstitial()
    {
        StartCoroutine(LoadAdAfterDelay());
    }
}
