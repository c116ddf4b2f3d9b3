/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct NotifPermissionSurfacing
{
    public int cooldownDauDays;
    public int surfacingCap;
}
