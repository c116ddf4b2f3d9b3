/// <summary>
/// One card of the recommended friends section: the player's profile and sync id, and why they
/// are recommended.
/// </summary>
public class RecommendedFriendDataModel
{
    public ProfileData ProfileData;
    public string SyncId;
    public RecommendedFriendTag RecommendedFriendTag;
}
