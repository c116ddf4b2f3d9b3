/// <summary>
/// Bundle shown in the store: the default starter pack or the tiered master pack.
/// </summary>
public enum IapBundlePackType
{
    None,
    StarterPack,
    MasterPack
}
