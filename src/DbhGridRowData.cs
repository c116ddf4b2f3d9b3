using System.Collections.Generic;

/// <summary>
/// State of one row of the daily bingo hunt board: its place, how many slots it shows and their
/// score multipliers (slot index to ScoreMultiplier value), and the word found on it.
/// </summary>
public struct DbhGridRowData
{
    public int rowIndex;
    public int noOfSlotsToBeShown;
    public Dictionary<int, int> scoreMultiplierPosData;
    public string word;
}
