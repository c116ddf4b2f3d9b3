/*
 * Downloads the mediation configuration JSON for a game and environment and passes it, stamped
 * with the fetch time, to subscribers of OnFileDownloaded. The response holds lists of segment
 * config lists for two mediation providers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class MediationConfig
{
    [JsonProperty(PropertyName = "mcr")]
    public MediationConfigResponse MediationConfigResponse;

    [JsonProperty(PropertyName = "lastFetchAt")]
    public long LastFetchAt = 0;
}

[Serializable]
public class MediationConfigResponse
{
    [JsonProperty(PropertyName = "ironSourceAds")]
    public List<List<SegmentConfig>> IronSourceAds = new List<List<SegmentConfig>>();

    [JsonProperty(PropertyName = "maxAds")]
    public List<List<SegmentConfig>> MaxAds = new List<List<SegmentConfig>>();
}

public class MediationConfigDownloader
{
    public Action<bool, MediationConfig> OnFileDownloaded;

    private static string GetAdConfigJsonURL(string gameId, string env)
    {
        // The path is the base URL followed by gameId, env and runtime.json, separated by slashes.
        return MediationConstants.AD_CONFIG_JSON_URL + gameId + "/" + env + "/runtime.json";
    }

    public void DownloadMediationConfig(string gameId, string env)
    {
        // These calls keep the deserialized generic types available to Newtonsoft.Json on
        // ahead-of-time compiled platforms.
        AotHelper.EnsureType<MediationConfigResponse>();
        AotHelper.EnsureList<List<SegmentConfig>>();
        AotHelper.EnsureType<SegmentConfig>();
        // The continuation is given no scheduler argument, so OnFileDownloaded may be raised off
        // the Unity main thread.
        AdUtils.DownloadJsonTask<MediationConfigResponse>(GetAdConfigJsonURL(gameId, env)).ContinueWith((Task<MediationConfigResponse> result) =>
        {
            if (!result.IsFaulted && !result.IsCanceled)
            {
                var newFile = new MediationConfig()
                {
                    MediationConfigResponse = result.Result,
                    LastFetchAt = AdUtils.GetCurrentTimestamp()
                };

                // A fault, a cancellation or a null body each report false with no config; only a
                // non-null body reports true.
                if (newFile.MediationConfigResponse != null)
                {
                    OnFileDownloaded?.Invoke(true, newFile);
                }
                else
                {
                    OnFileDownloaded?.Invoke(false, null);
                }
            }
            else
            {
                OnFileDownloaded?.Invoke(false, null);
            }
        });
    }
}
