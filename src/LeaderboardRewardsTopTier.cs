/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct LeaderboardRewardsTopTier
{
    public int tier1;
    public int tier2;
    public int tier3;
}
