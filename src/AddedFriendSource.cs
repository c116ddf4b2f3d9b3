/// <summary>
/// Where the player added a friend from.
/// </summary>
public enum AddedFriendSource
{
    None,
    GameOverScreen,
    OpponentStatsPopup
}
