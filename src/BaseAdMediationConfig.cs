using System;

/// <summary>
/// Settings shared by every mediation config (IronSourceConfig, MopubConfig). It is the
/// BaseAdNetworkConfig of the mediation generation, so the older network code can take it too.
/// </summary>
[Serializable]
public class BaseAdMediationConfig : BaseAdNetworkConfig
{
    /// <summary>
    /// BaseAdMediation.BANNER_AD_POSITION_TOP for a top banner; anything else means bottom.
    /// </summary>
    public string _bannerAdPosition = BaseAdMediation.BANNER_AD_POSITION_BOTTOM;
}
