/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct YourMoveAutoStartGameOptimisation
{
    public int session;
    public int day;
    public int movesPlayed;
    public int realGamesCount;
}
