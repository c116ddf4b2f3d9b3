using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Cached mediation config (MediationConfig in mediationData.dat, as MediationConfigDownloader
/// fetches it) and the per-user values the segment, price-ceiling and early-cohort code read.
/// </summary>
public class MediationHandlerData
{
    public MediationConfig MediationConfig;
}

public static class MediationHandler
{
    public static MediationHandlerData Data { get; } = new MediationHandlerData();

    /// <summary>
    /// Index of this platform in the config lists (a Client value).
    /// </summary>
    public static int Client { get; set; } = (int)global::Client.ANDROID;

    public static int IronSourceVariant { get; private set; } = MediationConstants.EXP_VAR_CONTROL;

    /// <summary>
    /// Limit-ad-tracking state of the device.
    /// </summary>
    public static bool IsLat { get; set; }

    /// <summary>
    /// Price ceiling buckets ("XtoY" ... "Xplus") of the user's segment config.
    /// </summary>
    public static List<string> ConfigPriceCeilings { get; private set; } = new List<string>();

    public static IronSourceSegmentConfig IronSourceSegmentConfigObj { get; private set; }

    /// <summary>
    /// Builds the user's segment config for the ironSource mediation, which also creates its Amazon
    /// and ad-type objects, then starts the features the dynamic config enables.
    /// </summary>
    public static void InitialiseIronSource(IronSourceAdMediation mediation, MediationDynamicConfig dynamicConfig)
    {
        LoadCachedMediationConfig();
        IronSourceVariant = dynamicConfig.IronSourceVariant();
        ConfigPriceCeilings = GetPriceCeilings(SegmentConfig.GetIronSourceAdConfig(Client, IronSourceVariant));

        IronSourceSegmentConfig segmentConfig = new IronSourceSegmentConfig(mediation, dynamicConfig);
        IronSourceSegmentConfigObj = segmentConfig;
        segmentConfig.Initialize(dynamicConfig);

        // The build check may have moved the user back to the control variant.
        IronSourceVariant = segmentConfig.IronSourceVariant;
        ConfigPriceCeilings = GetPriceCeilings(segmentConfig.UserSegmentConfig);
    }

    private static List<string> GetPriceCeilings(SegmentConfig userSegmentConfig)
    {
        if (userSegmentConfig == null)
        {
            return new List<string>();
        }
        if (Client == (int)global::Client.ANDROID && IsLat && userSegmentConfig.ConfigPcV2Lat.Count > 0)
        {
            return userSegmentConfig.ConfigPcV2Lat;
        }
        if (userSegmentConfig.ConfigPcV2.Count > 0)
        {
            return userSegmentConfig.ConfigPcV2;
        }
        return userSegmentConfig.ConfigPc;
    }

    private static void LoadCachedMediationConfig()
    {
        try
        {
            string json = AdUtils.LoadTextFromFile(MediationConstants.MEDIATION_HANDLER_DATA_FILE_NAME);
            if (!string.IsNullOrEmpty(json))
            {
                Data.MediationConfig = JsonConvert.DeserializeObject<MediationConfig>(json);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(new Exception("Error in reading the cached mediation config " + e.Message));
        }
    }
}
