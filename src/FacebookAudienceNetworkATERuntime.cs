/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// Advertiser-tracking flag to send for each tracking-authorization status.
/// </summary>
public struct FacebookAudienceNetworkATERuntime
{
    public bool undefined;
    public bool notDetermined;
    public bool restricted;
    public bool authorized;
    public bool denied;
}
