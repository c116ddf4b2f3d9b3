using System.Collections.Generic;

/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct NewLeaderboardBoosterPricing
{
    public Dictionary<int, BoosterPricing> boosterPricingMap;
}
