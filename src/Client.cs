/// <summary>
/// Platform index into the downloaded mediation config (MediationConfigResponse lists).
/// </summary>
public enum Client
{
    ANDROID = 0,
    IOS = 1
}
