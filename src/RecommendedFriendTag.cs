/// <summary>
/// Why a player is recommended as a friend; the card shows it as its tag.
/// </summary>
public enum RecommendedFriendTag
{
    PlayedRecently,
    PlayedFewDaysAgo,
    PlayedFewWeeksAgo,
    RecentlyAddedFriend,
    SimilarAverageScore,
    SimilarBestWordScore,
    SimilarWordScore
}
