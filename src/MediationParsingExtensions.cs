using System.Globalization;

/// <summary>
/// Culture-independent parsing for numbers in mediation configs and impression data.
/// </summary>
public static class MediationParsingExtensions
{
    /// <summary>
    /// Parses with '.' as the decimal separator; text that is not a number gives 0.
    /// </summary>
    public static double ParseToDouble(this string value)
    {
        double result;
        if (string.IsNullOrEmpty(value) ||
            !double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
        {
            return 0;
        }
        return result;
    }
}
