/// <summary>
/// How a player is a friend: added in the game, or a Facebook friend.
/// </summary>
public enum FriendType
{
    None,
    InGameFriend,
    FacebookFriend
}
