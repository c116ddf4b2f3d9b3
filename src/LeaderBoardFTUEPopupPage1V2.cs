/*
 * Fills the first tutorial page's reward labels when the object starts. The first four labels show
 * the coin rewards for tiers 1 to 4. The last label shows the final leaderboard position that
 * still pays a reward.
 */
using WELREREN;
using UnityEngine;

public class LeaderBoardFTUEPopupPage1V2 : MonoBehaviour
{
    [Space]
    [Header("Page 1 references")]
    [SerializeField] private WELRERENText rank1CoinText;
    [SerializeField] private WELRERENText rank2CoinText;
    [SerializeField] private WELRERENText rank3CoinText;
    [SerializeField] private WELRERENText rank4OnwardsCoinText;
    [SerializeField] private WELRERENText lastRankForReward;

    void Start()
    {
        rank1CoinText.text = LeaderboardPlayerRankHelperV2.GetPlayerRewardFromLeaderboardRank(LeaderboardRankV2.Tier_1).ToString();
        rank2CoinText.text = LeaderboardPlayerRankHelperV2.GetPlayerRewardFromLeaderboardRank(LeaderboardRankV2.Tier_2).ToString();
        rank3CoinText.text = LeaderboardPlayerRankHelperV2.GetPlayerRewardFromLeaderboardRank(LeaderboardRankV2.Tier_3).ToString();
        rank4OnwardsCoinText.text = LeaderboardPlayerRankHelperV2.GetPlayerRewardFromLeaderboardRank(LeaderboardRankV2.Tier_4).ToString();
        // The search starts at the lowest tier and moves up while a tier's reward is zero, then
        // shows the end of the first tier that pays. If tiers 7, 6 and 5 all pay zero, it stops at
        // the end of Tier_4 without checking that tier's reward.
        int startingIndex = LeaderboardPlayerRankHelperV2.GetEndingPositionForRank(LeaderboardRankV2.Tier_7);
        if(LeaderboardPlayerRankHelperV2.GetPlayerRewardFromLeaderboardRank(LeaderboardRankV2.Tier_7) == 0)
        {
           startingIndex = LeaderboardPlayerRankHelperV2.GetEndingPositionForRank(LeaderboardRankV2.Tier_6);
           if(LeaderboardPlayerRankHelperV2.GetPlayerRewardFromLeaderboardRank(LeaderboardRankV2.Tier_6) == 0)
           {
               startingIndex = LeaderboardPlayerRankHelperV2.GetEndingPositionForRank(LeaderboardRankV2.Tier_5);
               if(LeaderboardPlayerRankHelperV2.GetPlayerRewardFromLeaderboardRank(LeaderboardRankV2.Tier_5) == 0)
               {
                   startingIndex = LeaderboardPlayerRankHelperV2.GetEndingPositionForRank(LeaderboardRankV2.Tier_4);
               }
           }
        }
        
        // This is the inclusive end of a range in the helper's position table, so it is a position
        // and not a tier number.
        lastRankForReward.text = startingIndex.ToString();

    }
}
