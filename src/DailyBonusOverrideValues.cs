/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct DailyBonusOverrideValues
{
    public int[] dailyBonusRewards;
    public int[] monthlyMileStoneRewards;
    public int multiplier;
    public int bonusAward;
}
