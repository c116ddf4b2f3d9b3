/// <summary>
/// No-ads offers; NoAdsManager picks one from payer status and days since the feature unlocked.
/// </summary>
public enum NoAdsPackageType
{
    None,
    Basic,
    Discounted,
    BasicPlusCoins,
    DiscountedPlusCoins
}
