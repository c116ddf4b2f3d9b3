/// <summary>
/// One card of the friends list: the friend's profile and sync id, and how they are a friend.
/// </summary>
public class FriendDataModel
{
    public ProfileData ProfileData;
    public string SyncId;
    public FriendType FriendType;
}
