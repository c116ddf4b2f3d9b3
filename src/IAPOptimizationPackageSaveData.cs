/// <summary>
/// Saved state of one special IAP tier: the current (or last) time it was surfaced and how many
/// packs were bought in it.
/// </summary>
public class IAPOptimizationPackageSaveData
{
    public long lastSurfacingStartTime;
    public long lastSurfacingEndTime;
    public int purchasedCount;
}
