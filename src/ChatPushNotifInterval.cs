/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// Interval in minutes.
/// </summary>
public struct ChatPushNotifInterval
{
    public int notifInterval;
}
