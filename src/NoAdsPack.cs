/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// Popup show caps for payers and non-payers.
/// </summary>
public struct NoAdsPack
{
    public int[] Payer;
    public int[] NonPayer;
}
