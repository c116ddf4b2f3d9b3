/*
 * Holds shared constants: ad type keys passed in impression and tracking callbacks, default user
 * and config type codes, the base address for runtime config downloads, the control experiment
 * value, the handler's data file name and the config fetch interval.
 */
using UnityEngine;
using static System.Net.WebRequestMethods;

public static class MediationConstants
{
    public const string AD_TYPE_BANNER = "banner";
    public const string AD_TYPE_INTERSTITIAL = "interstitial";
    public const string AD_TYPE_REWARDED_VIDEOS = "rewarded_video";

    public const string USER_TYPE_BASE_DEFAULT = "bd";
    public const string USER_TYPE_DEFAULT = "d";

    public const string CONFIG_TYPE_DEFAULT_CONTROL = "control";

    public const string AD_CONFIG_JSON_URL = "https://config-host.example/core_web/runtime/";

    public const int EXP_VAR_CONTROL = 0;

    public const string MEDIATION_HANDLER_DATA_FILE_NAME = "mediationData.dat";

    public const int ADS_CONFIG_FETCH_INTERVAL = 600; // 10 minutes in seconds
}
