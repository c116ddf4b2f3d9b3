using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the mediation adapters (IronSourceAdMediation, MopubAdMediation): the BaseAdNetwork of
/// the IBaseAdMediation generation. It keeps the no-op defaults of BaseAdNetwork, adds the members
/// IBaseAdMediation has in addition, and raises OnSdkInitialised one frame after an adapter's
/// InitialiseSDK has finished, so the host's first ad requests see a ready SDK.
/// </summary>
public class BaseAdMediation : BaseAdNetwork, IBaseAdMediation
{
    public const string BANNER_AD_POSITION_TOP = "top";
    public const string BANNER_AD_POSITION_BOTTOM = "bottom";

    /// <summary>
    /// Host-supplied values for segmenting; the defaults keep the user in the control variant with
    /// every optional feature off.
    /// </summary>
    public MediationDynamicConfig MediationDynamicConfig { get; set; } = new MediationDynamicConfig();

    public Action OnSdkInitialised { get; set; }

    public Action<string, string, string, string, string, string, string> OnSendAdTracking { get; set; }

    #region CALLBACKS_WITH_DETAILS

    // The mediation generation reports a second detail (retry count, time since request, error)
    // with these events, so they replace BaseAdNetwork's one-argument versions.
    public new Action<string, string> OnInterstitialRequested { get; set; }
    public new Action<string, string> OnInterstitialLoaded { get; set; }
    public new Action<string, string> OnInterstitialShown { get; set; }
    public new Action<string, string> OnInterstitialAdLoadFailed { get; set; }
    public new Action<string, string> OnInterstitialAdShowFailed { get; set; }
    public new Action<string, string> OnRewardedVideoShown { get; set; }
    public new Action<string, string> OnRewardedVideoLoadFailed { get; set; }
    public new Action<string, string> OnRewardedVideoAdOpened { get; set; }
    public new Action<bool> OnRewardedVideoAvailabilityChanged { get; set; }
    public new Action<string, string> OnRewardedVideoAdShowFailed { get; set; }

    #endregion

    public virtual void SetupConfig(string env, BaseAdMediationConfig config = null)
    {
        base.SetupConfig(env, config);
    }

    /// <summary>
    /// Adapters call this after creating their ad objects and before starting the SDK. For the
    /// ironSource adapter it builds the user's segment config, which also creates the Amazon and
    /// ad-type objects its event setup reads.
    /// </summary>
    public override void InitialiseSDK()
    {
        base.InitialiseSDK();
        if (this is IronSourceAdMediation ironSourceAdMediation)
        {
            MediationHandler.InitialiseIronSource(ironSourceAdMediation, MediationDynamicConfig);
        }
        StartCoroutine(RaiseOnSdkInitialisedWhenReady());
    }

    private IEnumerator RaiseOnSdkInitialisedWhenReady()
    {
        yield return null;
        if (_isSdkInitialised)
        {
            OnSdkInitialised?.Invoke();
        }
    }

    /// <summary>
    /// The two-argument form used by hosts: rewarded caching off, and whether an interstitial stood
    /// in for the video is folded into backfillUsed.
    /// </summary>
    public override void ShowRewardedVideoAd(out bool rewardedVideoShown, out bool backfillUsed)
    {
        bool interstitialShownAsRewarded;
        ShowRewardedVideoAd(out rewardedVideoShown, out backfillUsed, out interstitialShownAsRewarded, false);
        backfillUsed = backfillUsed || interstitialShownAsRewarded;
    }

    public virtual void ShowRewardedVideoAd(out bool rewardedVideoShown, out bool rewardedBackFillUsed,
        out bool interstitialShownAsRewarded, bool rvCachingEnabled)
    {
        rewardedVideoShown = false;
        rewardedBackFillUsed = false;
        interstitialShownAsRewarded = false;
    }

    public virtual bool CanShowInterstitialAd()
    {
        return false;
    }

    public virtual void RequestAds(bool sendBannerRequest = false, bool sendInterstitialRequest = false,
        bool sendRewardedRequest = false)
    {
    }
}
