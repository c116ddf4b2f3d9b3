
// ReSharper disable once CheckNamespace
public class AmazonAdNetworkVideoInterstitial
{ 
    /// <summary>
    /// The mediation object supplies the ShowLogs switch and the tracking callback used by both bid
    /// outcomes.
    /// </summary>
    private readonly IronSourceAdMediation _ironSourceAdMediation;
    private readonly bool _isInitDone;
    private readonly string _amazonVideoInterstitialSlotId;
    

    public AmazonAdNetworkVideoInterstitial(string amazonVideoInterstitialSlotId, IronSourceAdMediation ironSourceAdMediation)
    {
        // This flag is set to true here and is readonly, so the first guard in
        // LoadAmazonVideoInterstitialBids depends only on whether the Amazon SDK is initialized.
        _isInitDone = true;
        _amazonVideoInterstitialSlotId = amazonVideoInterstitialSlotId;
        _ironSourceAdMediation = ironSourceAdMediation;
    }

    /// <summary>
    /// Sends one Amazon video interstitial bid request and reports it through FireTrackingInGame. A
    /// successful bid is registered with ironSource through setNetworkData. The method returns
    /// silently while the Amazon SDK is not initialized or when the slot ID is null or empty.
    /// </summary>
    public void LoadAmazonVideoInterstitialBids()
    {
        if (!_isInitDone || !AmazonAds.Amazon.IsInitialized()) return;
        if (string.IsNullOrEmpty(_amazonVideoInterstitialSlotId))
            return;
        // The size is fixed at 320 by 480 whatever the device, unlike the banner, which switches
        // size on tablets.
        var adSize = new AmazonAds.APSVideoAdRequest(320, 480, _amazonVideoInterstitialSlotId);
        _ironSourceAdMediation.FireTrackingInGame?.Invoke("amazon", "interstitial", "bid_requested", "", "", "");
        
        adSize.onFailedWithError += (adError) =>
        {
            if (_ironSourceAdMediation.ShowLogs)
            {
                UnityEngine.Debug.Log("IronSource log: amazon: interstitial: bids fail");
            }

            _ironSourceAdMediation.FireTrackingInGame?.Invoke("amazon", "interstitial", "bid_response", "fail", "", "");
        };
        
        adSize.onSuccess += delegate(AmazonAds.AdResponse adResponse)
        {
            if (_ironSourceAdMediation.ShowLogs)
            {
                UnityEngine.Debug.Log("IronSource log: amazon: interstitial: bids success");
            }
            // The response is converted with the interstitial helper for this slot and stored
            // under the APS network key.
            IronSource.Agent.setNetworkData(AmazonAds.APSMediationUtils.APS_IRON_SOURCE_NETWORK_KEY, AmazonAds.APSMediationUtils.GetInterstitialNetworkData(_amazonVideoInterstitialSlotId, adResponse));
            _ironSourceAdMediation.FireTrackingInGame?.Invoke("amazon", "interstitial", "bid_response", "success", "", "");
        };
        adSize.LoadAd();
    }
}
