/*
 * Maps one ironSource segment entry from the downloaded mediation JSON and looks that entry up by
 * client and variant.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;


[Serializable]
[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
public class SegmentConfig
{
    /// <summary>
    /// IronSourceSegmentConfig treats values above 0 as the minimum app build for this variant, and
    /// 0 as no minimum.
    /// </summary>
    [JsonProperty("buildNum")] public int BuildNum;

    [JsonProperty("bd")] public List<string> BaseDefaultConfig = new List<string>();
    [JsonProperty("d")] public List<string> DefaultConfig = new List<string>();
    [JsonProperty("ec")] public List<string> ConfigEc = new List<string>();
    [JsonProperty("pc")] public List<string> ConfigPc = new List<string>();
    [JsonProperty("pcV2")] public List<string> ConfigPcV2 = new List<string>();
    [JsonProperty("pcV2_lat")] public List<string> ConfigPcV2Lat = new List<string>();

    /// <summary>
    /// Indexes IronSourceAds by client and then by variant. A null MediationConfig gives null. Any
    /// exception, such as a null response or a missing index, is logged and also gives null.
    /// </summary>
    public static SegmentConfig GetIronSourceAdConfig(int client,int variant)
    {
        try
        {
            var mediationConfig = MediationHandler.Data.MediationConfig;
            
            return mediationConfig?.MediationConfigResponse.IronSourceAds[client][variant];
        }
        catch (Exception e)
        {
            Debug.LogException(new Exception("Exception while parsing the downloaded ad json " + e.Message));
        }

        return null;
    }
}
