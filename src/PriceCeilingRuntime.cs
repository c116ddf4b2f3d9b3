/*
 * Parses the price ceiling runtime string and keeps the settings of the variant matching
 * MediationHandler.IronSourceVariant, exposing them through read-only properties. RuntimeIdToUse
 * stays -1 when nothing matches.
 */
using System;
using System.Linq;
using UnityEngine;

public class PriceCeilingRuntime
{
    private PriceCeilingRuntimeData _priceCeilingRuntimeData = new PriceCeilingRuntimeData();
    private int _runtimeID = -1;

    public void Init(string runtimeData)
    {
        if (string.IsNullOrEmpty(runtimeData)) return;

        try
        {
            // Variants are separated by "##", and each has four colon-separated fields:
            // underscore-separated variant names, eligible day, minimum banner impressions and the
            // count of recent impressions for the CPM. For example, "1_2:3:10:5" with variant 2
            // sets runtime id 0, day 3, 10 impressions and 5 recent impressions.
            string[] _runtimeVariants = runtimeData.Split(new string[] { "##" }, StringSplitOptions.None);

            for (int i = 0; i < _runtimeVariants.Length; i++)
            {
                // An empty segment ends the loop, while a segment with fewer than four fields ends
                // parsing entirely; any match found earlier is kept.
                if (string.IsNullOrEmpty(_runtimeVariants[i])) break;

                var runtimesSplit = _runtimeVariants[i].Split(':');
                if (runtimesSplit.Length < 4) return;

                if(!string.IsNullOrEmpty(runtimesSplit[0]))
                {
                    string[] ironSourceProperties = runtimesSplit[0].Split('_');
                    if (ironSourceProperties.Contains(MediationHandler.IronSourceVariant.ToString()))
                    {
                        // A later matching segment overwrites the id and any non-empty fields of
                        // an earlier one.
                        _runtimeID = i;

                        // Parse Price Ceiling day diff for new user
                        if (!string.IsNullOrEmpty(runtimesSplit[1]))
                            _priceCeilingRuntimeData.EligibleDayNum = int.Parse(runtimesSplit[1]);

                        // Parse number of banner impressions after the eligible day needed to start price ceiling
                        if (!string.IsNullOrEmpty(runtimesSplit[2]))
                            _priceCeilingRuntimeData.MinBannerImpsFromEligibleDay = int.Parse(runtimesSplit[2]);

                        // Parse number of latest banner impressions used for the CPM calculation
                        if (!string.IsNullOrEmpty(runtimesSplit[3]))
                            _priceCeilingRuntimeData.LastNumBannerImpsForCpmCalculation = int.Parse(runtimesSplit[3]);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // The id and any fields set before the failing parse keep their values.
            Debug.LogException(new Exception("Error in parsing ironSource price ceiling runtimes " + e.Message));
        }
    }

    public int RuntimeIdToUse => _runtimeID;

    public int EligibleDayNum => _priceCeilingRuntimeData.EligibleDayNum;

    public int MinBannerImpsFromEligibleDay => _priceCeilingRuntimeData.MinBannerImpsFromEligibleDay;

    public int LastNumBannerImpsForCpmCalculation => _priceCeilingRuntimeData.LastNumBannerImpsForCpmCalculation;
}
