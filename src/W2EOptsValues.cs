/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct W2EOptsValues
{
    public int resetTime;
    public int nonPayerW2eCap;
    public int payerW2eCap;
}
