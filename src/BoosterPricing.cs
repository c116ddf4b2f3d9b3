/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct BoosterPricing
{
    public int price;
    public int boostedGames;
}
