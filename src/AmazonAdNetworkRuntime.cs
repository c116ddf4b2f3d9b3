/*
 * Parses an underscore-separated string of integers into the list of ironSource variants eligible
 * for the Amazon ad network.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

internal class AmazonAdNetworkRuntimeData
{
    [JsonProperty("eligibleVariants")] public List<int> EligibleVariants;

    public AmazonAdNetworkRuntimeData()
    {
        // With only -1 in the list, just a variant value of -1 counts as eligible.
        EligibleVariants = new List<int> { -1 };
    }
}

internal class AmazonAdNetworkRuntime
{
    private readonly AmazonAdNetworkRuntimeData _amazonAdNetworkRuntimeData = new AmazonAdNetworkRuntimeData();
    public void Init(string runtimeData)
    {
        // Null or empty input keeps the current list.
        if (string.IsNullOrEmpty(runtimeData))
        {
            return;
        }

        try
        {
            // Example: "2_5_9" gives [2, 5, 9]. A bad token such as "2_x" makes int.Parse throw
            // before the assignment, so the previous list stays and the error is only logged.
            _amazonAdNetworkRuntimeData.EligibleVariants = runtimeData.Split('_').Select(int.Parse).ToList();
        }
        catch (Exception e)
        {
            Debug.LogException(new Exception("Error in parsing ironSource amazon ads runtimes " + e.Message));
        }
    }

    public List<int> EligibleVariants => _amazonAdNetworkRuntimeData.EligibleVariants;
}
