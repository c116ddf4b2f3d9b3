/*
 * Maps a leaderboard position to a reward tier, and a tier to its coin reward and position range.
 * Each Rank's underlying value indexes PLAYER_POS_TO_RANK_TIERS_MAP, whose entries hold the
 * inclusive first and last position of that tier. Because of this, the enum and the list must stay
 * in the same order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeaderboardPlayerRankHelper
{
    public enum Rank
    {
        TIER_1 = 0,
        TIER_2 = 1,
        TIER_3 = 2,
        TIER_4 = 3,
        TIER_5 = 4,
        TIER_6 = 5,
        TIER_7 = 6,
        NO_REWARD = 7
    }

    // player pos is the index, while the value is the rank
    // this also demarkates which player position begins and ends the tier
    private static readonly List<KeyValuePair<int, int>> PLAYER_POS_TO_RANK_TIERS_MAP = new List<KeyValuePair<int, int>>()
    {
        new KeyValuePair<int, int>(1, 1),
        new KeyValuePair<int, int>(2, 2),
        new KeyValuePair<int, int>(3, 3),
        new KeyValuePair<int, int>(4, 5),
        new KeyValuePair<int, int>(6, 10),
        new KeyValuePair<int, int>(11, 15),
        new KeyValuePair<int, int>(16, 20), 
        new KeyValuePair<int, int>(21, Int32.MaxValue)
    };
    // important to note: playerrank enum order much match the rank tiers map, extend it if you have more tiers
    
    public static Rank ConvertPlayerPosToRank(int pos) {
        // Positions that match no range, such as 0 or negatives, fall through to NO_REWARD.
        Rank rankToEnd = Rank.NO_REWARD;
        for (int i = 0; i < PLAYER_POS_TO_RANK_TIERS_MAP.Count; i++) {
            // Ranges are inclusive and checked in order. Position 7 fails the first four entries
            // and fits 6..10 at index 4, giving TIER_5. Position 25 fits only the last entry and
            // gives NO_REWARD.
            if (pos >= PLAYER_POS_TO_RANK_TIERS_MAP[i].Key && pos <= PLAYER_POS_TO_RANK_TIERS_MAP[i].Value) {
                // An index with no matching enum member falls back to NO_REWARD.
                int indexToReturn = Enum.IsDefined(typeof(Rank), i) ? i : (int) Rank.NO_REWARD;
                return (Rank) indexToReturn;
            }
        }
        return rankToEnd;
    }

    public static int GetPlayerRewardFromLeaderboardPosition(int pos) {
        Rank rank = ConvertPlayerPosToRank(pos);
        return GetPlayerRewardFromLeaderboardRank(rank);
    }

    public static int GetPlayerRewardFromLeaderboardRank(Rank rank) {
        // Tiers 1 to 3 read the RuntimeWrapper top-tier config and tiers 4 to 7 the bottom-tier
        // one; NO_REWARD and any undefined value pay 0.
        switch (rank) {
            case Rank.TIER_1:
                return RuntimeWrapper.LeaderboardRewardsTopTier.tier1;
            case Rank.TIER_2:
                return RuntimeWrapper.LeaderboardRewardsTopTier.tier2;
            case Rank.TIER_3:
                return RuntimeWrapper.LeaderboardRewardsTopTier.tier3;
            case Rank.TIER_4:
                return RuntimeWrapper.LeaderboardRewardsBottomTier.tier4;
            case Rank.TIER_5:
                return RuntimeWrapper.LeaderboardRewardsBottomTier.tier5;
            case Rank.TIER_6:
                return RuntimeWrapper.LeaderboardRewardsBottomTier.tier6;
            case Rank.TIER_7:
                return RuntimeWrapper.LeaderboardRewardsBottomTier.tier7;
            case Rank.NO_REWARD:
            default:
                return 0;
        }
    }

    public static int GetStartingPositionForRank(Rank rank) {
        int startInd = -1;
        // Enum.GetValues returns members sorted by value, so for a defined rank the index equals
        // its value. TIER_4 gives index 3 and start 4, and NO_REWARD gives 21.
        int enumInd = Array.IndexOf(Enum.GetValues(typeof(Rank)), rank);
        if (PLAYER_POS_TO_RANK_TIERS_MAP.Count > enumInd) {
            startInd = PLAYER_POS_TO_RANK_TIERS_MAP[enumInd].Key;
        }
    
        return startInd;
    }
    
    public static int GetEndingPositionForRank(Rank rank) {
        int endInd = -1;
        int enumInd = Array.IndexOf(Enum.GetValues(typeof(Rank)), rank);
        if (PLAYER_POS_TO_RANK_TIERS_MAP.Count > enumInd) {
            // For TIER_4 this is 5; NO_REWARD ends at Int32.MaxValue.
            endInd = PLAYER_POS_TO_RANK_TIERS_MAP[enumInd].Value;
        }
    
        return endInd;
    }
}
