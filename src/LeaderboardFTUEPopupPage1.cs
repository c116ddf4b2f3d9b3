/*
 * Fills the first tutorial page once in Start. It shows the coin rewards for tiers 1 to 4 from
 * LeaderboardPlayerRankHelper and sets a coin-stack sprite for each row. It also shows the last
 * rewarded rank as the end of the fourth row. Each sprite is loaded by name on its first read and
 * kept in its field.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script is handling leaderboard ftue page 1 related functionality.
/// </summary>
public class LeaderboardFTUEPopupPage1 : MonoBehaviour
{
    [Space]
    [Header("Page 1 references")]
    [SerializeField] private TMP_Text rank1CoinText = null;
    [SerializeField] private Image rank1CoinStack = null;

    [SerializeField] private TMP_Text rank2CoinText = null;
    [SerializeField] private Image rank2CoinStack = null;

    [SerializeField] private TMP_Text rank3CoinText = null;
    [SerializeField] private Image rank3CoinStack = null;

    [SerializeField] private TMP_Text rank4To20CoinText = null;
    [SerializeField] private Image rank4To20CoinStack = null;

    [SerializeField] private TMP_Text rank4to20EndRankText = null;

    /// <summary>
    /// Each of the four sprite getters follows this pattern: it loads when the field is null,
    /// stores the result, and returns the stored sprite on later reads. The still-null field is
    /// what gets passed to LoadAsset.
    /// </summary>
    private Sprite _rank1CoinStackSprite;
    private Sprite Rank1CoinStackSprite
    {
        get
        {
            if (_rank1CoinStackSprite == null)
            {
                _rank1CoinStackSprite = (Sprite)WordOnAssetLoader.LoadAsset(_rank1CoinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "coin_stack_6");
            }

            return _rank1CoinStackSprite;
        }
    }

    private Sprite _rank2CoinStackSprite;
    private Sprite Rank2CoinStackSprite
    {
        get
        {
            if (_rank2CoinStackSprite == null)
            {
                _rank2CoinStackSprite = (Sprite)WordOnAssetLoader.LoadAsset(_rank2CoinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "coin_stack_5");
            }

            return _rank2CoinStackSprite;
        }
    }

    private Sprite _rank3CoinStackSprite;
    private Sprite Rank3CoinStackSprite
    {
        get
        {
            if (_rank3CoinStackSprite == null)
            {
                _rank3CoinStackSprite = (Sprite)WordOnAssetLoader.LoadAsset(_rank3CoinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "coin_stack_4");
            }

            return _rank3CoinStackSprite;
        }
    }

    private Sprite _rank4To20CoinStackSprite;
    private Sprite Rank4To20CoinStackSprite
    {
        get
        {
            if (_rank4To20CoinStackSprite == null)
            {
                _rank4To20CoinStackSprite = (Sprite)WordOnAssetLoader.LoadAsset(_rank4To20CoinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "coin_stack_2");
            }

            return _rank4To20CoinStackSprite;
        }
    } 

    /// <summary>
    /// Unity calls Start once, so rewards and the end rank are not refreshed if the helper's values
    /// change later.
    /// </summary>
    private void Start()
    {
        rank1CoinText.text = LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardRank(LeaderboardPlayerRankHelper.Rank.TIER_1).ToString();
        rank2CoinText.text = LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardRank(LeaderboardPlayerRankHelper.Rank.TIER_2).ToString();
        rank3CoinText.text = LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardRank(LeaderboardPlayerRankHelper.Rank.TIER_3).ToString();
        // The TIER_4 amount labels the whole fourth row, whose end rank is computed below.
        rank4To20CoinText.text = LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardRank(LeaderboardPlayerRankHelper.Rank.TIER_4).ToString();

        rank1CoinStack.sprite = Rank1CoinStackSprite;
        rank2CoinStack.sprite = Rank2CoinStackSprite;
        rank3CoinStack.sprite = Rank3CoinStackSprite;
        rank4To20CoinStack.sprite = Rank4To20CoinStackSprite;

        // Walks down from TIER_7, falling back one tier while the tier's reward is 0, and stops at
        // TIER_4 without checking it. For example, TIER_7 reward 0 and TIER_6 non-zero gives
        // TIER_6's ending position; TIER_7, 6 and 5 all 0 gives TIER_4's.
        var endRank = LeaderboardPlayerRankHelper.GetEndingPositionForRank(LeaderboardPlayerRankHelper.Rank.TIER_7);
        if (LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardRank(LeaderboardPlayerRankHelper.Rank.TIER_7) == 0)
        {
            endRank = LeaderboardPlayerRankHelper.GetEndingPositionForRank(LeaderboardPlayerRankHelper.Rank.TIER_6);
            if (LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardRank(LeaderboardPlayerRankHelper.Rank.TIER_6) == 0)
            {
                endRank = LeaderboardPlayerRankHelper.GetEndingPositionForRank(LeaderboardPlayerRankHelper.Rank.TIER_5);
                if (LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardRank(LeaderboardPlayerRankHelper.Rank.TIER_5) == 0)
                {
                    endRank = LeaderboardPlayerRankHelper.GetEndingPositionForRank(LeaderboardPlayerRankHelper.Rank.TIER_4);
                }
            }
        }

        rank4to20EndRankText.text = endRank.ToString();
    }
}
