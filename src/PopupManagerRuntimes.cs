/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct PopupManagerRuntimes
{
    public int globalCooldown;
    public int maxPopupCount;
    public int globalMoveCooldown;
}
