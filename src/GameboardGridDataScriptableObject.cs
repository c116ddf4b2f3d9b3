/*
 * Asset data describing game boards row by row. Each row has a slot count and a list of bonus
 * tiles, and each bonus tile pairs a score multiplier with a position. Boards can be deep-copied,
 * so a copy can be edited without touching the asset.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameboardGridDataScriptableObject : ScriptableObject
{
    [SerializeField] public List<GameBoardData> gameBoardData;
}

[System.Serializable]
public class GameBoardData
{
    [SerializeField] public List<RowData> rowData;

    /// <summary>
    /// Every row and every bonus tile becomes a new object, so edits to the copy never reach the
    /// source. A null rowData or bonusTilesDataList in the source throws NullReferenceException.
    /// </summary>
    public GameBoardData(GameBoardData data) //deep copy constructor
    {
        rowData = new List<RowData>();
        foreach (var rowDatum in data.rowData)
        {
            var newRowDatum = new RowData();
            newRowDatum.bonusTilesDataList = new List<BonusTilesData>();
            newRowDatum.maxSlots = rowDatum.maxSlots;
                                            
            foreach (var bonusTilesDataSrc in rowDatum.bonusTilesDataList)
            {
                var bonusTilesDataTarget = new BonusTilesData();
                bonusTilesDataTarget.scoreMultiplier = bonusTilesDataSrc.scoreMultiplier;
                bonusTilesDataTarget.position = bonusTilesDataSrc.position;
                newRowDatum.bonusTilesDataList.Add(bonusTilesDataTarget);
            }

            rowData.Add(newRowDatum);
        }
    }

    /// <summary>
    /// Starts with an empty row list rather than null, so callers can add rows at once.
    /// </summary>
    public GameBoardData()
    {
        rowData = new List<RowData>();
    }
}

[System.Serializable]
public class RowData
{
    [SerializeField] public int maxSlots;
    [SerializeField] public List<BonusTilesData> bonusTilesDataList;
}

[System.Serializable]
public class BonusTilesData
{
    [SerializeField] public ScoreMultiplier scoreMultiplier;
    /// <summary>
    /// Stays -1 unless a value is set in the asset or in code.
    /// </summary>
    [SerializeField] public int position = -1;
}
