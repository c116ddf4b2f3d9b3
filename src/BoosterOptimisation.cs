using System.Collections.Generic;

/// <summary>
/// Price and boosted game count for each booster, filled by Runtime from the runtime string.
/// </summary>
public struct BoosterOptimisation
{
    public Dictionary<Booster.BoosterType, BoosterDetails> boosterDetails;

    public struct BoosterDetails
    {
        public int price;
        public int games;
    }
}
