/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct FriendsTracking
{
    public bool sendTracking;
}
