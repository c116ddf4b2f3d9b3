/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct LeaderboardTuning
{
    public int[] avgGameBuckets;
    public string avgGameBucketsString;
}
