/// <summary>
/// Remote-config values filled by RuntimeWrapper/Runtime from the runtime string.
/// </summary>
public struct SoloSeriesRuntime
{
    public int difficultyChangeLoss;
    public int unlockMoves;
    public int unlockDays;
    public int completionRewardCoins;
    public int rematchCoinCount;
    public int mainScreenViewCount;
    public int paidMatchCoinsCount;
}
