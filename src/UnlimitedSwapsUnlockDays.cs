/// <summary>
/// Holds two integers, variant2 and variant3, one value per variant.
/// </summary>
public struct UnlimitedSwapsUnlockDays
{
    public int variant2;
    public int variant3;
}
