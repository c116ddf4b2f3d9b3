/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct LeaderboardRewardsBottomTier
{
    public int tier4;
    public int tier5;
    public int tier6;
    public int tier7;
}
