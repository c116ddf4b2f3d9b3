/*
 * Holds IronSource mediation settings as plain serializable public fields on top of the base
 * mediation config, including app keys, segment, ad-quality, logging and Amazon slot values.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class IronSourceConfig : BaseAdMediationConfig
{
	public string appKey;
	public string segmentName;
	public string appKeyForAdQuality;
	public bool isAdQualityOn;
	public bool useSegmentNameAsCustomParam;
	public bool showLogs;
	public string amazonApiKey;
	public string amazonBannerMobileSlotId;
	public string amazonBannerTabletSlotId;
	public string amazonVideoInterstitialSlotId;
}
