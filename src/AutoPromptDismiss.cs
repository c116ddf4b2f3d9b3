/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct AutoPromptDismiss
{
    public float autoPromptDismissDuration;
}
