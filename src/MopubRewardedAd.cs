/*
 * Wraps one rewarded video ad unit, matched by ID, around the MoPub SDK's global callbacks.
 * InitAdHandlers subscribes to the manager's events, and each handler ignores other units' IDs,
 * re-raises the event on this object's own delegates and updates the shared loaded, fetching and
 * in-view flags. Loading goes through RequestRewarded, which starts the delayed request coroutine;
 * closing, expiry and load failure each queue a new request, so the unit refills itself. ShowAd
 * calls the SDK only when the local flag and the SDK both report a ready ad.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MopubRewardedAd : AdUnit
{
    public Action<string> OnRewardedVideoLoadedEvent;
    public Action<string, string> OnRewardedVideoFailedEvent;
    public Action<string> OnRewardedVideoExpiredEvent;
    public Action<string> OnRewardedVideoShownEvent;
    public Action<string> OnRewardedVideoClickedEvent;
    public Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public Action<string> OnRewardedVideoClosedEvent;
    public Action<string> OnRewardedVideoLeavingApplicationEvent;
    public Action<string> OnRewardedVideoRequestedEvent;
    /// <summary>
    /// Queries the SDK rather than the local flags; ShowRewarded requires both to agree before
    /// showing.
    /// </summary>
    public override bool IsAdReadyToBeShown => MoPub.HasRewardedVideo(ID);

    /// <summary>
    /// Should run once per instance: each call adds the handlers again, so every event would then
    /// be relayed once per call.
    /// </summary>
    public override void InitAdHandlers()
    {
        MoPubManager.OnRewardedVideoClickedEvent += OnRewardedVideoClicked;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
        MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedVideoExpired;
        MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailed;
        MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoaded;
        MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShown;
        MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnRewardedVideoLeavingApplication;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlay;
    }

    private void OnRewardedVideoClicked(string adUnitId)
    {
        // The manager's events fire for every ad unit, so this ID check keeps each instance to its
        // own callbacks.
        if (adUnitId.Equals(ID))
        {
            OnRewardedVideoClickedEvent?.Invoke(adUnitId);
        }
    }

    private void OnRewardedVideoClosed(string adUnitId)
    {
        if (adUnitId.Equals(ID))
        {
            OnRewardedVideoClosedEvent?.Invoke(adUnitId);
            // All three flags are cleared before RequestRewarded, otherwise LoadAdAfterDelay's
            // guard would see a pending fetch or a loaded ad and skip the reload.
            IsAdInView = false;
            IsAdFetchInProgress = false;
            IsAdLoaded = false;
            RequestRewarded();
        }
    }

    private void OnRewardedVideoExpired(string adUnitId)
    {
        if (adUnitId.Equals(ID))
        {
            OnRewardedVideoExpiredEvent?.Invoke(adUnitId);
            // The SDK's expiry can come before IsAdExpired's, so the loaded flag is cleared for the
            // reload to pass the guard.
            IsAdLoaded = false;
            RequestRewarded();
        }
    }

    private void OnRewardedVideoFailed(string adUnitId, string errorMsg)
    {
        if (adUnitId.Equals(ID))
        {
            Debug.LogError("Rewarded Failed to load : " + errorMsg);
            OnRewardedVideoFailedEvent?.Invoke(adUnitId, errorMsg);
            // Clearing the in-progress flag is what lets the retry below pass the guard; each
            // failure starts one more delayed request.
            IsAdLoaded = false;
            IsAdFetchInProgress = false;
            RequestRewarded();
        }
    }

    public override IEnumerator LoadAdAfterDelay()
    {
        // Skips when a request is pending or an unexpired ad is loaded. The in-progress flag is
        // set before the wait, so calls arriving during the delay are dropped rather than stacking
        // requests.
        if (IsAdFetchInProgress || (IsAdLoaded && !IsAdExpired()))
        {
            yield break;
        }
        IsAdFetchInProgress = true;
        yield return new WaitForSeconds(ADRequestDelay);
        OnRewardedVideoRequestedEvent?.Invoke(ID);
        MoPub.RequestRewardedVideo(ID);
    }

    private void OnRewardedVideoLoaded(string adUnitId)
    {
        if (adUnitId.Equals(ID))
        {
            OnRewardedVideoLoadedEvent?.Invoke(adUnitId);
            IsAdLoaded = true;
            IsAdFetchInProgress = false;
            // Records when this ad arrived, set only on a successful load.
            ADLoadTime = AdUtils.GetCurrentTimestamp();
        }
    }

    private void OnRewardedVideoShown(string adUnitId)
    {
        if (adUnitId.Equals(ID))
        {
            OnRewardedVideoShownEvent?.Invoke(adUnitId);
            IsAdInView = true;
        }
    }

    private void OnRewardedVideoLeavingApplication(string adUnitId)
    {
        if (adUnitId.Equals(ID))
        {
            OnRewardedVideoLeavingApplicationEvent?.Invoke(adUnitId);
        }
    }

    private void OnRewardedVideoReceivedReward(string adUnitId, string arg2, float arg3)
    {
        if (adUnitId.Equals(ID))
        {
            OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, arg2, arg3);
        }
    }

    private void OnRewardedVideoFailedToPlay(string adUnitId, string errorMsg)
    {
        if (adUnitId.Equals(ID))
        {
            Debug.LogError("Rewarded Failed to Play : " + errorMsg);
            // Unlike the load failure path, no flags are reset and no reload is requested here.
            OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, errorMsg);

        }
    }

    public void RequestRewarded()
    {
        StartCoroutine(LoadAdAfterDelay());
    }
    
    void ShowRewarded()
    {
        // Does nothing if either check fails, and no event reports that the ad was not shown.
        if (IsAdLoaded && IsAdReadyToBeShown)
            MoPub.ShowRewardedVideo(ID);
    }

    public override void ShowAd()
    {
        ShowRewarded();
    }
}
