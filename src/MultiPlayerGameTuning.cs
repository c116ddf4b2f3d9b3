using System;
using System.Collections.Generic;

/// <summary>
/// One row of the "new_bot_response_tuning" runtime: the first field says whether the row is for a
/// win ("Win") or a loss, every later field holds numbers split by the inner separator.
/// </summary>
public class MultiPlayerGameTuning
{
    public bool isWinRow;
    public List<float[]> values = new List<float[]>();

    /// <summary>
    /// Throws FormatException when a value is not a number; the caller falls back on it.
    /// </summary>
    public static MultiPlayerGameTuning ParseMultiPlayerGameTuning(string[] parts, char separator)
    {
        MultiPlayerGameTuning tuning = new MultiPlayerGameTuning();
        tuning.isWinRow = string.Equals(parts[0], "Win", StringComparison.OrdinalIgnoreCase);
        for (int i = 1; i < parts.Length; i++)
        {
            string[] numbers = parts[i].Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            tuning.values.Add(Array.ConvertAll(numbers, s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)));
        }
        return tuning;
    }
}
