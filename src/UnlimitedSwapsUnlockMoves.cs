/// <summary>
/// Holds separate integer values for variant2 and variant3, one per variant.
/// </summary>
public struct UnlimitedSwapsUnlockMoves
{
    public int variant2;
    public int variant3;
}
