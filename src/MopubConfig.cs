/*
 * Serializable settings holding separate staging and production ad unit IDs for each ad format,
 * plus two further network account identifiers for the mediation setup.
 */
using Obsario.Ads;
using UnityEngine;

[System.Serializable]
public class MopubConfig : BaseAdMediationConfig
{
    public MopubAdUnitsConfig _staging;
    public MopubAdUnitsConfig _prod;
    public string _inMobiAccountId;
    public string _fyberAppId;
}

[System.Serializable]
public struct MopubAdUnitsConfig
{
    public string _bannerAdUnit;
    public string _rewardedV1AdUnit;
    public string _rewardedV2AdUnit;
    public string _staticInterstitialAdUnit;
    public string _videoInterstitialAdUnit;
}
