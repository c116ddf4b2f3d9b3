/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// Cooldown in minutes.
/// </summary>
public struct TurnNotifCooldown
{
    public int cooldown;
}
