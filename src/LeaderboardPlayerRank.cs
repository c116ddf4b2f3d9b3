/*
 * Colours one leaderboard row's rank badge from the rank-to-UI map held by the asset loader's
 * ScriptableObject. SetupRank reads the row's Rank. When the map has an entry, it sets the badge
 * background, the position number and the crown. A missing entry only logs an error and leaves the
 * badge as it was.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using TMPro;

public class LeaderboardPlayerRank : MonoBehaviour
{
    [SerializeField] private WELRERENGradient crown;
    [SerializeField] private Image rankBG;
    [SerializeField] private TMP_Text rankText;

    public void SetupRank(LeaderboardPlayerPanel.LeaderboardPlayerModel playerModel)
    {
        Dictionary<LeaderboardPlayerRankHelper.Rank, LeaderboardRankToUIMapScriptableObject.LeaderboardRankToUIMap>
            rankMap = WordOnAssetLoader.instance.LeaderboardRankToUIMapScriptableObject.RankToUIMaps;

        LeaderboardPlayerRankHelper.Rank playerRank = playerModel.Rank;
        if (!rankMap.ContainsKey(playerRank)) {
            PSGameUtil.LoggerError(
                nameof(LeaderboardPlayerRank),
                nameof(SetupRank),
                "Rank is missing from rank color map dictionary!");
        } else {
            LeaderboardRankToUIMapScriptableObject.LeaderboardRankToUIMap rankColorMapVal = rankMap[playerRank];
            rankBG.color = rankColorMapVal.RankBGColor;
            rankText.text = playerModel.PlayerPosInLeaderboard.ToString();
            crown.gameObject.SetActive(rankColorMapVal.ShowCrown);
            if (rankColorMapVal.ShowCrown) {
                crown.color1 = rankColorMapVal.CrownGradientColor1;
                crown.color2 = rankColorMapVal.CrownGradientColor2;
                // The four gradient corners alternate the two crown colours, so color3 repeats
                // color1 and color4 repeats color2.
                crown.color3 = rankColorMapVal.CrownGradientColor1;
                crown.color4 = rankColorMapVal.CrownGradientColor2;
            }
        }
    }
}
