/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// Cooldowns in hours.
/// </summary>
public struct ProfilePopupPrompts
{
    public int homeScreenPromptCooldown;
    public int leaderboardScreenPromptCooldown;
}
