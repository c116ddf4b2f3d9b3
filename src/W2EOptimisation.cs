/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct W2EOptimisation
{
    public int coinBalanceLimitForW2EOpt;
}
