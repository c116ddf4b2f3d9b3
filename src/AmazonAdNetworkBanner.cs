
// ReSharper disable once CheckNamespace
public class AmazonAdNetworkBanner
{ 
    /// <summary>
    /// The mediation object supplies the ShowLogs switch and the tracking callback used by both bid
    /// outcomes.
    /// </summary>
    private readonly IronSourceAdMediation _ironSourceAdMediation;
    private readonly bool _isInitDone;
    private readonly string _amazonBannerSlotId;
    /// <summary>
    /// Default bid size for phones. The constructor swaps in 728 by 90 when isTablet is true, and
    /// these values go directly into the bid request.
    /// </summary>
    private readonly int _width = 320;
    private readonly int _height = 50;

    public AmazonAdNetworkBanner(string amazonBannerSlotId, IronSourceAdMediation ironSourceAdMediation, bool isTablet)
    {
        // This flag is set to true here and is readonly, so the first guard in
        // LoadAmazonBannerBids depends only on whether the Amazon SDK is initialized.
        _isInitDone = true;
        _amazonBannerSlotId = amazonBannerSlotId;
        _ironSourceAdMediation = ironSourceAdMediation;
        
        if (isTablet)
        {
            _width = 728;
            _height = 90;
        }
    }

    /// <summary>
    /// Sends one Amazon banner bid request of the configured size and reports it through
    /// FireTrackingInGame. A successful bid is handed to ironSource through setNetworkData. The
    /// method returns silently while the Amazon SDK is not initialized or when the slot ID is null
    /// or empty.
    /// </summary>
    public void LoadAmazonBannerBids()
    {
        if (!_isInitDone || !AmazonAds.Amazon.IsInitialized()) return;
        if (string.IsNullOrEmpty(_amazonBannerSlotId))
            return;
        var adSize = new AmazonAds.APSBannerAdRequest(_width, _height, _amazonBannerSlotId);
        _ironSourceAdMediation.FireTrackingInGame?.Invoke("amazon", "banner", "bid_requested", "", "", "");
        
        // Both handlers are attached before LoadAd is called. The error value is not used; only a
        // "fail" tracking event is sent.
        adSize.onFailedWithError += (adError) =>
        {
            if (_ironSourceAdMediation.ShowLogs)
            {
                UnityEngine.Debug.Log("IronSource log: amazon: banner: bids fail");
            }

            _ironSourceAdMediation.FireTrackingInGame?.Invoke("amazon", "banner", "bid_response", "fail", "", "");
        };
        
        adSize.onSuccess += delegate(AmazonAds.AdResponse adResponse)
        {
            if (_ironSourceAdMediation.ShowLogs)
            {
                UnityEngine.Debug.Log("IronSource log: amazon: banner: bids success");
            }
            // The Amazon response is converted into banner network data for the same slot and
            // registered under the APS network key.
            IronSource.Agent.setNetworkData(AmazonAds.APSMediationUtils.APS_IRON_SOURCE_NETWORK_KEY, AmazonAds.APSMediationUtils.GetBannerNetworkData(_amazonBannerSlotId, adResponse));
            _ironSourceAdMediation.FireTrackingInGame?.Invoke("amazon", "banner", "bid_response", "success", "", "");
        };
        adSize.LoadAd();
    }
}
