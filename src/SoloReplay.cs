/*
 * One replay value per install-age cohort, chosen by days since install.
 */
using UnityEngine;

public struct SoloReplay
{
    public int D0_D1;
    public int D2_D14;
    public int D15_D30;
    public int D31_D60;
    public int D60Plus;

    /// <summary>
    /// Bounds are 1, 14, 30 and 60 days inclusive, so day 60 returns D31_D60 and day 61 returns
    /// D60Plus.
    /// </summary>
    public int GetSoloReplayForCohort()
    {
        var daysSinceInstall = Game.GameInstance.CalculateDaysSinceInstall();

        if (daysSinceInstall <= 1)
        {
            return D0_D1;
        }
        else if (daysSinceInstall <= 14)
        {
            return D2_D14;
        }
        else if (daysSinceInstall <= 30)
        {
            return D15_D30;
        }
        else if (daysSinceInstall <= 60)
        {
            return D31_D60;
        }
        else
        {
            return D60Plus;
        }
    }
}
