namespace ObsaRioCore
{
    /// <summary>
    /// Named by aliases in the daily showdown panels; they take nothing from it.
    /// </summary>
    public static class Logger
    {
    }
}
