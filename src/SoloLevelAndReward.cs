/*
 * Configuration per install-age cohort. Each cohort array holds a solo level at index 0 and a
 * reward at index 1, and both getters pick the array by days since install.
 */
using UnityEngine;

public struct SoloLevelAndReward
{
    public int[] D0_D1;
    public int[] D2_D7;
    public int[] D8_D14;
    public int[] D15Plus;

    /// <summary>
    /// Cohorts run 0-1 days, 2-7, 8-14, then 15 and up. For example, day 9 returns D8_D14[0]. A
    /// negative day count also falls into D0_D1, and a null or empty array throws.
    /// </summary>
    public int GetSoloLevelForCohort()
    {
        var daysSinceInstall = Game.GameInstance.CalculateDaysSinceInstall();

        if (daysSinceInstall <= 1)
        {
            return D0_D1[0];
        }
        else if (daysSinceInstall <= 7)
        {
            return D2_D7[0];
        }
        else if (daysSinceInstall <= 14)
        {
            return D8_D14[0];
        }
        else
        {
            return D15Plus[0];
        }
    }

    /// <summary>
    /// Uses the same cohort bounds, reading index 1; day 15 returns D15Plus[1].
    /// </summary>
    public int GetSoloRewardForCohort()
    {
        var daysSinceInstall = Game.GameInstance.CalculateDaysSinceInstall();

        if (daysSinceInstall <= 1)
        {
            return D0_D1[1];
        }
        else if (daysSinceInstall <= 7)
        {
            return D2_D7[1];
        }
        else if (daysSinceInstall <= 14)
        {
            return D8_D14[1];
        }
        else
        {
            return D15Plus[1];
        }
    }
}
