/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct W2ESwapCap
{
    public int maxCapNonPayer;
    public int maxCapPayer;
}
