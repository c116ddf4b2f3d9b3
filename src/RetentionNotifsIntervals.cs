/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// Intervals in seconds.
/// </summary>
public struct RetentionNotifsIntervals
{
    public int firstNotifInterval;
    public int secondNotifInterval;
    public int thirdNotifInterval;
}
