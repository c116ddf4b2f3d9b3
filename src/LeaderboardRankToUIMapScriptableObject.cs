/*
 * Holds the display settings for each leaderboard rank in a serialized list and exposes them as a
 * dictionary built on first use, so each lookup by rank is a single hash access.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Colours, sprites and layout for each leaderboard rank. The asset stores a list; RankToUIMaps
/// indexes it by rank (the last entry for a rank wins).
/// </summary>
public class LeaderboardRankToUIMapScriptableObject : ScriptableObject
{
    [SerializeField] private List<LeaderboardRankToUIMap> rankToUIMapList;

    /// <summary>
    /// Built once and cached; later edits to rankToUIMapList are not picked up.
    /// </summary>
    private Dictionary<LeaderboardPlayerRankHelper.Rank, LeaderboardRankToUIMap> _rankToUIMaps;

    public Dictionary<LeaderboardPlayerRankHelper.Rank, LeaderboardRankToUIMap> RankToUIMaps
    {
        get
        {
            if (_rankToUIMaps == null)
            {
                _rankToUIMaps = new Dictionary<LeaderboardPlayerRankHelper.Rank, LeaderboardRankToUIMap>();
                // A missing list gives an empty dictionary. A rank with no list entry is absent,
                // so the indexer throws KeyNotFoundException for it.
                if (rankToUIMapList != null)
                {
                    foreach (LeaderboardRankToUIMap map in rankToUIMapList)
                    {
                        _rankToUIMaps[map.Rank] = map;
                    }
                }
            }
            return _rankToUIMaps;
        }
    }

    [System.Serializable]
    public class LeaderboardRankToUIMap
    {
        public LeaderboardPlayerRankHelper.Rank Rank;
        public Color RankBGColor;
        public bool ShowCrown;
        public Color CrownGradientColor1;
        public Color CrownGradientColor2;
        public Sprite CoinStack;
        public Color RewardHolderGradientColor1;
        public Color RewardHolderGradientColor2;
        public float CoinStackScaleFactorNew;
        public Vector3 RewardHolderScale;
        public Vector3 RewardHolderScaleNew;
        public float RewardPanelYPos;
        public float RewardPanelYPosNew;
        public float RewardHolderYPos;
        public float RewardHolderYPosNew;
    }
}
