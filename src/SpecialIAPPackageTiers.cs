/// <summary>
/// Tiers of the special (master) IAP pack. Runtime tiers are numbered from 1 in this order;
/// IAPPACK_Default means no tiered pack, so the default starter pack applies.
/// </summary>
public enum SpecialIAPPackageTiers
{
    None = 0,
    NonPayer = 1,
    PayerNoRecentPurchase = 2,
    PayerRecentPurchase = 3,
    IAPPACK_Default = 4
}
