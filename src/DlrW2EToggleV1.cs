/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct DlrW2EToggleV1
{
    public bool toggleW2E;
}
