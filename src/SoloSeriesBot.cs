/// <summary>
/// The solo series bot of the day. Values are the DayOfWeek numbers (0 for Sunday) and index the
/// SoloBotStats data; None (-1) is never a bot.
/// </summary>
public enum SoloSeriesBot
{
    None = -1,
    Sunday = 0,
    Monday = 1,
    Tuesday = 2,
    Wednesday = 3,
    Thursday = 4,
    Friday = 5,
    Saturday = 6
}
