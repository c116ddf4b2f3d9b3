/*
 * Maps 1-based leaderboard positions to reward tiers using an ordered list of inclusive ranges.
 * The index of the matching range is cast straight to LeaderboardRankV3. Each tier's reward comes
 * from the top-tier or bottom-tier runtime config, and a sprite name is chosen per tier. The same
 * range list gives the first and last position of a tier.
 */
using System;
using System.Collections.Generic;

public class LeaderboardPlayerRankHelperV3 {
  /// <summary>
  /// Inclusive position ranges. The list order must match the enum's numeric values, because
  /// ConvertPlayerPosToRank casts the list index. Position 7 falls in 6..10, which is index 4.
  /// </summary>
  private static readonly List<KeyValuePair<int, int>> PLAYER_POS_TO_RANK_TIERS_MAP = new List<KeyValuePair<int, int>> {
    new KeyValuePair<int, int>(1, 1),
    new KeyValuePair<int, int>(2, 2),
    new KeyValuePair<int, int>(3, 3),
    new KeyValuePair<int, int>(4, 5),
    new KeyValuePair<int, int>(6, 10),
    new KeyValuePair<int, int>(11, 15),
    new KeyValuePair<int, int>(16, 20),
    new KeyValuePair<int, int>(21, int.MaxValue),
  };

  private static Dictionary<LeaderboardRankV3, string> PLAYER_RANK_TO_REWARD_SPRITE_NAME_MAP = new Dictionary<LeaderboardRankV3, string> {
    {LeaderboardRankV3.Tier_1, "NewLbTopReward"},
    {LeaderboardRankV3.Tier_2, "NewLbTopReward"},
    {LeaderboardRankV3.Tier_3, "NewLbTopReward"},
    {LeaderboardRankV3.Tier_4, "NewLbNormalReward"},
    {LeaderboardRankV3.Tier_5, "NewLbNormalReward"},
    {LeaderboardRankV3.Tier_6, "NewLbNormalReward"},
    {LeaderboardRankV3.Tier_7, "NewLbNormalReward"},
  };

  public static LeaderboardRankV3 ConvertPlayerPosToRank(int pos) {
    LeaderboardRankV3 rank = LeaderboardRankV3.No_Reward;
    for (int i = 0; i < PLAYER_POS_TO_RANK_TIERS_MAP.Count; i++) {
      // Positions below 1 match no range and give No_Reward. Positions of 21 and above give index
      // 7, which becomes whatever enum value 7 is, or No_Reward if 7 is undefined.
      if (pos >= PLAYER_POS_TO_RANK_TIERS_MAP[i].Key && pos <= PLAYER_POS_TO_RANK_TIERS_MAP[i].Value) {
        return Enum.IsDefined(typeof(LeaderboardRankV3), i) ? (LeaderboardRankV3)i : LeaderboardRankV3.No_Reward;
      }
    }
    return rank;
  }

  public static int GetPlayerRewardFromLeaderboardPosition(int pos) {
    LeaderboardRankV3 rank = ConvertPlayerPosToRank(pos);
    return GetPlayerRewardFromLeaderboardRank(rank);
  }

  /// <summary>
  /// Tiers 1 to 3 read the top-tier config and tiers 4 to 7 the bottom-tier config; any other rank
  /// earns 0.
  /// </summary>
  public static int GetPlayerRewardFromLeaderboardRank(LeaderboardRankV3 rank) {
    switch (rank) {
      case LeaderboardRankV3.Tier_1:
        return RuntimeWrapper.LeaderboardRewardsTopTier.tier1;
      case LeaderboardRankV3.Tier_2:
        return RuntimeWrapper.LeaderboardRewardsTopTier.tier2;
      case LeaderboardRankV3.Tier_3:
        return RuntimeWrapper.LeaderboardRewardsTopTier.tier3;
      case LeaderboardRankV3.Tier_4:
        return RuntimeWrapper.LeaderboardRewardsBottomTier.tier4;
      case LeaderboardRankV3.Tier_5:
        return RuntimeWrapper.LeaderboardRewardsBottomTier.tier5;
      case LeaderboardRankV3.Tier_6:
        return RuntimeWrapper.LeaderboardRewardsBottomTier.tier6;
      case LeaderboardRankV3.Tier_7:
        return RuntimeWrapper.LeaderboardRewardsBottomTier.tier7;
      case LeaderboardRankV3.No_Reward:
        return 0;
      default:
        return 0;
    }
  }

  public static int GetStartingPositionForRank(LeaderboardRankV3 rank) {
    int startingPosition = -1;
    // Looks up the rank's position among the enum values, sorted by underlying value, rather than
    // casting it. It returns -1 when that position lies past the end of the range list.
    int rankIndex = Array.IndexOf(Enum.GetValues(typeof(LeaderboardRankV3)), rank);
    if (PLAYER_POS_TO_RANK_TIERS_MAP.Count > rankIndex) {
      startingPosition = PLAYER_POS_TO_RANK_TIERS_MAP[rankIndex].Key;
    }
    return startingPosition;
  }

  public static int GetEndingPositionForRank(LeaderboardRankV3 rank) {
    int endingPosition = -1;
    int rankIndex = Array.IndexOf(Enum.GetValues(typeof(LeaderboardRankV3)), rank);
    if (PLAYER_POS_TO_RANK_TIERS_MAP.Count > rankIndex) {
      endingPosition = PLAYER_POS_TO_RANK_TIERS_MAP[rankIndex].Value;
    }
    return endingPosition;
  }

  /// <summary>
  /// An empty string for ranks without an entry, such as No_Reward.
  /// </summary>
  public static string GetRewardSpriteNameFromRank(LeaderboardRankV3 rank) {
    if (PLAYER_RANK_TO_REWARD_SPRITE_NAME_MAP.ContainsKey(rank)) {
      return PLAYER_RANK_TO_REWARD_SPRITE_NAME_MAP[rank];
    }
    return "";
  }
}
