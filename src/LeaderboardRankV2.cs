/// <summary>
/// Reward tiers of the leaderboard (V2 rewards), in tier order: the rank helper maps a tier to its
/// player positions by this order.
/// </summary>
public enum LeaderboardRankV2
{
    Tier_1 = 0,
    Tier_2 = 1,
    Tier_3 = 2,
    Tier_4 = 3,
    Tier_5 = 4,
    Tier_6 = 5,
    Tier_7 = 6,
    No_Reward = 7
}
