namespace WellaLor
{
    /// <summary>
    /// Named by an alias in the daily login popups; they take nothing from it.
    /// </summary>
    public static class Helper
    {
    }
}
