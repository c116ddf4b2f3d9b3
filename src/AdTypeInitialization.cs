/*
 * Reads a runtime string of "##"-separated variant entries and, for each entry whose variant keys
 * include the current mediation variant, sets the banner, interstitial and rewarded init flags
 * from that entry. Entries that don't match, or that carry fewer than three flags, are skipped.
 * Any exception is logged, not thrown, so flags set before the failure stay set.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Turns the initialisation of single ad types off for some segment variants. The runtime is
/// "variants:banner#interstitial#rewarded##...", with 1 (init) or 0 (skip) for each ad type.
/// </summary>
public class AdTypeInitialization
{
    public void InitAdTypeInitializationFeature(string runtimeData)
    {
        if (string.IsNullOrEmpty(runtimeData))
        {
            return;
        }

        try
        {
            string[] runtimeVariants = runtimeData.Split(new[] { "##" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string runtimeVariant in runtimeVariants)
            {
                string[] parts = runtimeVariant.Split(':');
                // The variant's text is compared with each "_"-separated key, so keys "a_b" match
                // a variant whose text is "a" or "b"; an entry without ":" is skipped.
                if (parts.Length < 2 || !parts[0].Split('_').Contains(MediationHandler.IronSourceVariant.ToString()))
                {
                    continue;
                }
                string[] flags = parts[1].Split('#');
                if (flags.Length < 3)
                {
                    continue;
                }
                // After trimming, any flag other than "1" disables its ad type; when several
                // entries match, the last one wins because each overwrites all three flags.
                IronSourceSegmentConfig.BannerTypeInitEnabled = flags[0].Trim() == "1";
                IronSourceSegmentConfig.InterstitialTypeInitEnabled = flags[1].Trim() == "1";
                IronSourceSegmentConfig.RewardedVideoTypeInitEnabled = flags[2].Trim() == "1";
            }
        }
        catch (Exception e)
        {
            Debug.LogException(new Exception("Error in parsing ironSource ad type initialization runtime " + e.Message));
        }
    }
}
