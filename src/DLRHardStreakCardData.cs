/// <summary>
/// Plain mutable record of one day card's coins, day number and display flags.
/// </summary>
public class DLRHardStreakCardData
{
    public int CoinsValue;
    public bool Claimed;
    public bool Active;
    public bool IsNextDayCard;
    public int DayNo;
    public bool NextDayRaysActive;
}
