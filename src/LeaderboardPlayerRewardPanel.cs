/*
 * Fills in one leaderboard row's coin reward from the row's rank entry in the asset loader's
 * rank-to-UI map: the amount, coin-stack sprite, holder gradient, scales and vertical positions.
 * With useNewGameOverRewardScale set, it switches to the New scale and Y values. It also places
 * elements through RectTransform.anchoredPosition instead of localPosition.
 */
using System.Collections.Generic;
using UnityEngine;
using WELREREN;
using UnityEngine.UI;
using TMPro;

public class LeaderboardPlayerRewardPanel : MonoBehaviour
{
    private const string CAN_WIN = "can win";
    private const float FONT_SIZE_CAN_WIN = 30f;

    [SerializeField] private WELRERENGradient rewardHolderGradient;
    [SerializeField] private Image coinStackImage;
    [SerializeField] private TMP_Text rewardText;

    public void SetupReward(LeaderboardPlayerPanel.LeaderboardPlayerModel playerModel,
        bool useNewGameOverRewardScale = false)
    {
        Dictionary<LeaderboardPlayerRankHelper.Rank, LeaderboardRankToUIMapScriptableObject.LeaderboardRankToUIMap>
            rankMap = WordOnAssetLoader.instance.LeaderboardRankToUIMapScriptableObject.RankToUIMaps;

        LeaderboardPlayerRankHelper.Rank playerRank = playerModel.Rank;
        // A rank missing from the map only logs an error; the panel keeps whatever it showed
        // before.
        if (!rankMap.ContainsKey(playerRank)) {
            PSGameUtil.LoggerError("LeadearboardPlayerRewardPanel", nameof(SetupReward),
                "Rank is missing from rank color map dictionary!");
        } else {
            LeaderboardRankToUIMapScriptableObject.LeaderboardRankToUIMap rankColorMapVal = rankMap[playerRank];
            int playerReward = playerModel.Reward;
            // A zero or negative reward hides this panel's own GameObject instead of showing an
            // empty holder.
            if (playerReward <= 0) {
                gameObject.SetActive(false);
            } else {
                rewardText.text = playerReward.ToString();

                // in case of can win (anon_win) state instead of reward, show can win text
                bool playerIdMatchesOwn = playerModel.RefId == UserWrapper.Instance.SyncId;
                if ((playerIdMatchesOwn) && (LeaderBoardDataManager.Instance != null) && !LeaderBoardDataManager.Instance.IsLeaderBoardUnlocked())
                {
                    rewardText.text = CAN_WIN;
                    rewardText.fontSize = FONT_SIZE_CAN_WIN;
                }
                
                coinStackImage.sprite = rankColorMapVal.CoinStack;
                rewardHolderGradient.color1 = rankColorMapVal.RewardHolderGradientColor1;
                rewardHolderGradient.color2 = rankColorMapVal.RewardHolderGradientColor2;

                if (useNewGameOverRewardScale) {
                    // coin-stack has to grow but not get misplaced
                    Vector3 coinFactor = rankColorMapVal.CoinStackScaleFactorNew * coinStackImage.transform.localScale;
                    coinStackImage.transform.localScale = coinFactor;
                }

                if (useNewGameOverRewardScale) {
                    // Unlike the coin stack, the holder scale is set outright from the map in both
                    // modes.
                    rewardHolderGradient.transform.localScale = rankColorMapVal.RewardHolderScaleNew;
                } else {
                    rewardHolderGradient.transform.localScale = rankColorMapVal.RewardHolderScale;
                }
                
                // Only Y changes; the current X and Z are kept.
                Vector3 currVec3Pos = transform.localPosition;
                
                float yIncrease = rankColorMapVal.RewardPanelYPos;
                if (useNewGameOverRewardScale) {
                    RectTransform rt = transform.GetComponent<RectTransform>();
                    // anchoredPosition is a Vector2, so z reads as 0 here and is dropped again on
                    // assignment.
                    currVec3Pos = rt.anchoredPosition;
                    
                    yIncrease = rankColorMapVal.RewardPanelYPosNew;
                    rt.anchoredPosition = new Vector3(currVec3Pos.x, yIncrease, currVec3Pos.z);
                } else {
                    transform.localPosition = new Vector3(currVec3Pos.x, yIncrease, currVec3Pos.z);
                }
                
                // The holder's Y is set the same way, to RewardHolderYPos or RewardHolderYPosNew,
                // independent of the panel's own Y.
                currVec3Pos = rewardHolderGradient.transform.localPosition;
                float currFloatYPos = rankColorMapVal.RewardHolderYPos;
                if (useNewGameOverRewardScale) {
                    RectTransform rt = rewardHolderGradient.transform.GetComponent<RectTransform>();
                    currVec3Pos = rt.anchoredPosition;

                    currFloatYPos = rankColorMapVal.RewardHolderYPosNew;
                    rt.anchoredPosition = new Vector3(currVec3Pos.x, currFloatYPos, currVec3Pos.z);
                } else {
                    rewardHolderGradient.transform.localPosition = new Vector3(currVec3Pos.x, currFloatYPos, currVec3Pos.z);
                }
            }
        }
    }
}
