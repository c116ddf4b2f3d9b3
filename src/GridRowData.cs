using System.Collections.Generic;

/// <summary>
/// State of one row of a game board: its place, how many slots it shows and their score
/// multipliers (slot index to ScoreMultiplier value), and the word played on it with its score and
/// round (roundNo -1 and empty word while unplayed).
/// </summary>
public struct GridRowData
{
    public int rowIndex;
    public bool isOpponentRow;
    public int noOfBoardSlotsToBeShown;
    public Dictionary<int, int> scoreMultiplierPosData;
    public string word;
    public string score;
    public int roundNo;
}
