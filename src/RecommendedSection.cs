/*
 * Creates one card per recommended friend under the scroll content, passing each card its
 * zero-based position. It tallies the friends by source category, real players and online players,
 * then sends a single "view" counter with those tallies. Drags send a "swipe" counter.
 */
using ZallaVan;
using UnityEngine;

public class RecommendedSection : MonoBehaviour
{
    [SerializeField] private RectTransform _scrollContent;
    [SerializeField] private AssetBundleReference<GameObject> _recommendedCardPrefab;
    /// <summary>
    /// These are fields that are never reset, so repeated Setup calls on the same object add to the
    /// totals sent in later view events.
    /// </summary>
    private int AddedFriendsCount;
    private int RecentlyPlayedCount;
    private int BestMatchCaount;
    private int RealPlayersCount;
    private int OnlinePlayers;
    public void Setup()
    {
        var recommendedFriendDataModelList = FriendsUIController.instance.GetRecommendedFriendsList();
        int recommendedFriendCount = 0;
        foreach (var recommendedFriendDataModel in recommendedFriendDataModelList)
        {
            GameObject recommendedFriendCardGo = Instantiate(_recommendedCardPrefab.GetAsset(), _scrollContent);
            recommendedFriendCardGo.GetComponent<RecommendedFriendCard>().Init(recommendedFriendDataModel, recommendedFriendCount);
            // Same split as the card's tracking: played tags count as recently played,
            // RecentlyAddedFriend as added, and everything else as best match.
            if(recommendedFriendDataModel.RecommendedFriendTag == RecommendedFriendTag.PlayedRecently ||
                recommendedFriendDataModel.RecommendedFriendTag == RecommendedFriendTag.PlayedFewDaysAgo ||
                recommendedFriendDataModel.RecommendedFriendTag == RecommendedFriendTag.PlayedFewWeeksAgo)
            {
                RecentlyPlayedCount++;
            }else if(recommendedFriendDataModel.RecommendedFriendTag == RecommendedFriendTag.RecentlyAddedFriend)
            {
                AddedFriendsCount++;
            }else
            {
                BestMatchCaount++;
            }
            if(!recommendedFriendDataModel.ProfileData.IsBot)
            {
                RealPlayersCount++;
            }
            if (recommendedFriendDataModel.ProfileData.IsOnline())
            {
                OnlinePlayers++;
            }
            recommendedFriendCount++;
        }
        // The fourth value joins the online and real counts, for example "2_3". The online count
        // includes bots.
        Track.TrackCounter("friends", "recommended", "view", AddedFriendsCount.ToString(), RecentlyPlayedCount.ToString(), BestMatchCaount.ToString(), OnlinePlayers + "_" + RealPlayersCount, "", "");
    }

    public void OnDrag()
    {
        Track.TrackCounter("friends", "recommended", "swipe", "", "", "", "", "", "");
    }
}
