/// <summary>
/// Swap prices. RuntimeWrapper fills the old/new economy prices from "swap_pricing"; Runtime keeps one
/// value per experiment variant built from "swaps#coins".
/// </summary>
public struct SwapPricing
{
    public int numberOfSwaps;
    public int numberOfCoins;
    public int swapPriceOldEconomy;
    public int swapPriceNewEconomy;

    public SwapPricing(int numberOfSwaps, int numberOfCoins)
    {
        this.numberOfSwaps = numberOfSwaps;
        this.numberOfCoins = numberOfCoins;
        swapPriceOldEconomy = 0;
        swapPriceNewEconomy = 0;
    }
}
