using System.Collections;
using UnityEngine;

/// <summary>
/// One ad placement (banner, interstitial or rewarded) of a mediation. Subclasses hook the SDK
/// events and keep the load/view flags and timestamps here up to date.
/// </summary>
public class AdUnit : MonoBehaviour
{
    public string ID { get; protected set; }
    public AdType ADType { get; protected set; }

    /// <summary>
    /// Seconds to wait before a load request.
    /// </summary>
    public float ADRequestDelay { get; protected set; }

    /// <summary>
    /// Seconds a loaded ad stays valid; 0 means it never expires.
    /// </summary>
    public int ADExpiryDuration { get; protected set; }

    public bool IsAdLoaded { get; set; }
    public bool IsAdInView { get; set; }
    public bool IsAdFetchInProgress { get; set; }
    public int RetryAttempt { get; set; }

    /// <summary>
    /// Unix timestamps in seconds (AdUtils.GetCurrentTimestamp).
    /// </summary>
    public long RequestTime { get; set; }
    public long LoadTime { get; set; }
    public long ViewTime { get; set; }
    public long ADLoadTime { get; set; }

    /// <summary>
    /// Revenue reported for the loaded ad; used to pick between a ready rewarded and interstitial.
    /// </summary>
    public double CPM { get; set; }

    public virtual bool IsAdReadyToBeShown => IsAdLoaded;

    public void InitAdUnit(string id, AdType adType, float adRequestDelay, int adExpiryDuration)
    {
        ID = id;
        ADType = adType;
        ADRequestDelay = adRequestDelay;
        ADExpiryDuration = adExpiryDuration;
        IsAdLoaded = false;
        IsAdInView = false;
        IsAdFetchInProgress = false;
        RetryAttempt = 0;
    }

    /// <summary>
    /// True once a loaded ad is older than its expiry duration.
    /// </summary>
    public bool IsAdExpired()
    {
        if (ADExpiryDuration <= 0 || !IsAdLoaded)
        {
            return false;
        }
        return AdUtils.GetCurrentTimestamp() - ADLoadTime >= ADExpiryDuration;
    }

    public virtual void InitAdHandlers()
    {
    }

    public virtual void ShowAd()
    {
    }

    public virtual void HideAd()
    {
    }

    public virtual IEnumerator LoadAdAfterDelay()
    {
        yield break;
    }
}
