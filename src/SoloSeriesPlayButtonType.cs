/// <summary>
/// What the solo series play button offers.
/// </summary>
public enum SoloSeriesPlayButtonType
{
    None,
    Play,
    Free,
    Paid,
    WatchToEarn
}
