/*
 * Converts leaderboard positions to reward tiers, tiers to coin rewards and sprite names, and
 * tiers back to position ranges. The position table is an ordered list of inclusive ranges.
 * ConvertPlayerPosToRank casts a matching list index straight to the tier enum. The start and end
 * lookups use a tier's place among the sorted enum values as a list index. Both directions depend
 * on the enum order matching the table order.
 */
using System;
using System.Collections.Generic;

public class LeaderboardPlayerRankHelperV2 
{
    /// <summary>
    /// There are eight inclusive ranges, joined end to end from position 1. The last range runs to
    /// int.MaxValue, so every position of 1 or more matches exactly one entry.
    /// </summary>
    private static readonly List<KeyValuePair<int, int>> PLAYER_POS_TO_RANK_TIERS_MAP =
        new List<KeyValuePair<int, int>>
        { 
            new KeyValuePair<int, int>(1,1),
            new KeyValuePair<int, int>(2,2),
            new KeyValuePair<int, int>(3,3),
            new KeyValuePair<int, int>(4,5),
            new KeyValuePair<int, int>(6,10),
            new KeyValuePair<int, int>(11,15),
            new KeyValuePair<int, int>(16,20),
            new KeyValuePair<int, int>(21,int.MaxValue)
        };

    /// <summary>
    /// Tiers 4 to 7 share the same sprite. Ranks not listed, such as No_Reward, get an empty name
    /// from GetRewardSpriteNameFromRank.
    /// </summary>
    private static Dictionary<LeaderboardRankV2, string> PLAYER_RANK_TO_REWARD_SPRITE_NAME_MAP =
        new Dictionary<LeaderboardRankV2, string>
        {
            {LeaderboardRankV2.Tier_1, "Reward_1"},
            {LeaderboardRankV2.Tier_2, "Reward_2"},
            {LeaderboardRankV2.Tier_3, "Reward_3"},
            {LeaderboardRankV2.Tier_4, "Reward_4"},
            {LeaderboardRankV2.Tier_5, "Reward_4"},
            {LeaderboardRankV2.Tier_6, "Reward_4"},
            {LeaderboardRankV2.Tier_7, "Reward_4"},
        };

    /// <summary>
    /// Converts the integer playerpos to an element of the rank enum.
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public static LeaderboardRankV2 ConvertPlayerPosToRank(int pos)
    {
        // Positions below 1 match no range and return No_Reward.
        LeaderboardRankV2 result = LeaderboardRankV2.No_Reward;
        for(int i = 0; i < PLAYER_POS_TO_RANK_TIERS_MAP.Count; i++)
        {
            if(pos >= PLAYER_POS_TO_RANK_TIERS_MAP[i].Key && pos <= PLAYER_POS_TO_RANK_TIERS_MAP[i].Value)
            {
                // The matching index becomes the tier. For example, position 12 falls in 11–15 at
                // index 5, giving (LeaderboardRankV2)5. An index that is not a defined enum value
                // falls back to 7.
                return (LeaderboardRankV2)(Enum.IsDefined(typeof(LeaderboardRankV2), i) ? i : 7);
            }
        }

        return result;
    }

    /// <summary>
    /// Gets the player reward from leaderboard position.
    /// </summary>
    /// <returns>The player reward from leaderboard position.</returns>
    /// <param name="pos">Position.</param>
    public static int GetPlayerRewardFromLeaderboardPosition(int pos)
    {
        LeaderboardRankV2 rank = ConvertPlayerPosToRank(pos);
        return GetPlayerRewardFromLeaderboardRank(rank);
    }

    /// <summary>
    /// Gets the player reward from leaderboard rank.
    /// </summary>
    /// <returns>The player reward for the rank.</returns>
    /// <param name="rank">Rank.</param>
    public static int GetPlayerRewardFromLeaderboardRank(LeaderboardRankV2 rank)
    {
        // Tiers 1 to 3 read the top-tier runtime config and tiers 4 to 7 the bottom-tier config.
        // Any other rank pays 0.
        switch(rank)
        {
            case LeaderboardRankV2.Tier_1:
                return RuntimeWrapper.LeaderboardRewardsTopTier.tier1;
            case LeaderboardRankV2.Tier_2:
                return RuntimeWrapper.LeaderboardRewardsTopTier.tier2;
            case LeaderboardRankV2.Tier_3:
                return RuntimeWrapper.LeaderboardRewardsTopTier.tier3;
            case LeaderboardRankV2.Tier_4:
                return RuntimeWrapper.LeaderboardRewardsBottomTier.tier4;
            case LeaderboardRankV2.Tier_5:
                return RuntimeWrapper.LeaderboardRewardsBottomTier.tier5;
            case LeaderboardRankV2.Tier_6:
                return RuntimeWrapper.LeaderboardRewardsBottomTier.tier6;
            case LeaderboardRankV2.Tier_7:
                return RuntimeWrapper.LeaderboardRewardsBottomTier.tier7;
            case LeaderboardRankV2.No_Reward:
                return 0;
            default:
                return 0;
        }
    }

    public static int GetStartingPositionForRank(LeaderboardRankV2 rank)
    {
        // The rank's place among the enum values, sorted by underlying value, indexes the table. A
        // place at or past the table's end returns -1.
        int arrayIndex = Array.IndexOf(Enum.GetValues(typeof(LeaderboardRankV2)), rank);
        int startingPos = -1;
        if(PLAYER_POS_TO_RANK_TIERS_MAP.Count > arrayIndex)
        {
            startingPos = PLAYER_POS_TO_RANK_TIERS_MAP[arrayIndex].Key;
        }
        return startingPos;
    }

    public static int GetEndingPositionForRank(LeaderboardRankV2 rank)
    {
        // Uses the same index lookup as GetStartingPositionForRank but returns the range's
        // inclusive end. For the last range that end is int.MaxValue.
        int arrayIndex = Array.IndexOf(Enum.GetValues(typeof(LeaderboardRankV2)), rank);
        int endingPos = -1;
        if(PLAYER_POS_TO_RANK_TIERS_MAP.Count > arrayIndex)
        {
            endingPos = PLAYER_POS_TO_RANK_TIERS_MAP[arrayIndex].Value;
        }
        return endingPos;
    }

    public static string GetRewardSpriteNameFromRank(LeaderboardRankV2 rank)
    {
        // Ranks without a mapped sprite return an empty name instead of throwing.
        if(PLAYER_RANK_TO_REWARD_SPRITE_NAME_MAP.ContainsKey(rank))
        {
            return PLAYER_RANK_TO_REWARD_SPRITE_NAME_MAP[rank];
        }
        return "";
    }
}
