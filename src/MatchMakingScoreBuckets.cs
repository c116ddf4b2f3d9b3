/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct MatchMakingScoreBuckets
{
    public int limit1;
    public int limit2;
    public int limit3;
}
