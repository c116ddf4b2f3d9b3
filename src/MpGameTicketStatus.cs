/// <summary>
/// Leaderboard ticket of a board row, stored by value in the player's row-to-ticket map: every
/// row starts NotCollected (0).
/// </summary>
public enum MpGameTicketStatus
{
    NotCollected = 0,
    Collected = 1,
    Missed = 2,
    Played = 3
}
