/// <summary>
/// Tab shown on the leaderboard screen.
/// </summary>
public enum LeadearboardTabState
{
    General,
    Friends
}
