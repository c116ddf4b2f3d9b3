/// <summary>
/// What the daily bingo hunt streak reclaim button offers.
/// </summary>
public enum DbhStreakReclaimButtonType
{
    None,
    Free,
    Paid,
    W2e
}
