/// <summary>
/// Bonus on a board slot. Grids are stored one digit per slot, so the values stay single digits:
/// 0 is the plain slot, and the word multipliers sit at or above DW (MultiPlayerGame.GetWordMultiplier).
/// </summary>
public enum ScoreMultiplier
{
    NONE = 0,
    DL = 1,
    TL = 2,
    DW = 3,
    TW = 4
}
