using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Early-cohort segmenting: new users of an eligible variant get the "ec" flag of their segment
/// config for their first days. The runtime is "variants:lastDay##...", where variants is an
/// underscore-separated list and lastDay the last calendar day (from install) that counts as early.
/// </summary>
public class IronSourceEarlyCohort
{
    private bool _initDone;

    public void InitEarlyCohortFeature(string runtimeData, int ironSourceVariant, int userCalendarDay, SegmentConfig userSegmentConfig)
    {
        if (_initDone || string.IsNullOrEmpty(runtimeData))
        {
            return;
        }
        _initDone = true;

        try
        {
            string[] runtimeVariants = runtimeData.Split(new[] { "##" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string runtimeVariant in runtimeVariants)
            {
                string[] parts = runtimeVariant.Split(':');
                if (parts.Length < 2)
                {
                    continue;
                }
                if (!parts[0].Split('_').Contains(ironSourceVariant.ToString()))
                {
                    continue;
                }
                int lastDay = int.Parse(parts[1]);
                bool enabled = userCalendarDay <= lastDay && userSegmentConfig != null && userSegmentConfig.ConfigEc.Count > 0;
                IronSourceSegmentConfig.EarlyCohortFeatureEnabled = enabled;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(new Exception("Error in parsing ironSource early cohort runtime " + e.Message));
        }
    }
}
