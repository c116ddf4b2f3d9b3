/// <summary>
/// The daily bingo hunt FTUE, whose steps are tracked by number.
/// </summary>
public static class DbhAdaptiveFTUE
{
    public enum DBHFtueSteps
    {
        ONE = 1,
        TWO = 2,
        THREE = 3,
        FOUR = 4
    }
}
