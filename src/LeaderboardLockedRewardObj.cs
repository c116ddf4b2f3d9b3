/*
 * Fills one locked-reward row of a leaderboard from a rank tier: it sets the rank label, loads the
 * reward sprite by a name the rank helper gives, and writes the reward amount. There are two
 * matching Init overloads, one for each rank enum, and each reads from its own helper and asset
 * group.
 */
using UnityEngine;
using WELREREN;
using Source.Scripts.WordFind.Data;
using TMPro;

public class LeaderboardLockedRewardObj : MonoBehaviour
{
	private const string RANK_1 = "1";
	private const string RANK_2 = "2";
	private const string RANK_3 = "3";

	[Space]
	[Header("GAMEOBJECT REFERENCES")]
	[SerializeField] private WELRERENText _rankText;
	[SerializeField] private WELRERENText _rewardText;
	[SerializeField] private WELRERENImage _rewardImage;

	public void Init(LeaderboardRankV2 rank)
	{
		// Only tiers 1 to 3 set the label; any other tier leaves the text unchanged, so a reused
		// row keeps its old label.
		switch (rank)
		{
			case LeaderboardRankV2.Tier_1:
				_rankText.text = RANK_1;
				break;
			case LeaderboardRankV2.Tier_2:
				_rankText.text = RANK_2;
				break;
			case LeaderboardRankV2.Tier_3:
				_rankText.text = RANK_3;
				break;
		}
		
		Sprite sprite = null;
		(_rewardImage).sprite = (Sprite)WordOnAssetLoader.LoadAsset(
			sprite, 
			PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, 
			LeaderboardPlayerRankHelperV2.GetRewardSpriteNameFromRank(rank), 
			"leaderboardv2",
			true);
		
		// The helper's reward value is shown through its ToString form.
		_rewardText.text = LeaderboardPlayerRankHelperV2.GetPlayerRewardFromLeaderboardRank(rank).ToString();
	}
	
	/// <summary>
	/// This mirrors the V2 overload step for step, so a change to one likely needs the same change
	/// here.
	/// </summary>
	public void Init(LeaderboardRankV3 rank)
	{
		switch (rank)
		{
			case LeaderboardRankV3.Tier_1:
				_rankText.text = RANK_1;
				break;
			case LeaderboardRankV3.Tier_2:
				_rankText.text = RANK_2;
				break;
			case LeaderboardRankV3.Tier_3:
				_rankText.text = RANK_3;
				break;
		}
		
		Sprite sprite = null;
		(_rewardImage).sprite = (Sprite)WordOnAssetLoader.LoadAsset(
			sprite, 
			PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, 
			LeaderboardPlayerRankHelperV3.GetRewardSpriteNameFromRank(rank), 
			"leaderboardv3",
			true);
		
		_rewardText.text = LeaderboardPlayerRankHelperV3.GetPlayerRewardFromLeaderboardRank(rank).ToString();
	}
}
