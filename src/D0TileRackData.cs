/// <summary>
/// Holds a saved index into the initial racks, written to and read from a JSON game-data object.
/// Setting the index requests a server sync and, once the index reaches the easy rack count, marks
/// the initial-racks FTUE as played. Restore accepts the field as a number or a string, then jumps
/// the index ahead if the turn count has already passed the easy racks.
/// </summary>
public static class D0TileRackData
{
    const string INITIAL_RACKS_INDEX_STR = "iridx";
    static int initialRacksIndex = 0;//serialised
    public static int InitialRacksIndex { get => initialRacksIndex; 
        set
        {
            initialRacksIndex = value;
            PSEngineEvents.RaiseSyncToServer(Game.GameInstance, true, "none");
            int easyLevelRackCount = RuntimeWrapper.EasyRackCount;
            if (initialRacksIndex >= easyLevelRackCount)
            {                
                FTUEManager.Instance.SetFTUEPlayed("FTUE_Initial_Racks");
            }
        }
        }
    public static void SaveContent(JSONObject gameData)
    {
        gameData.AddField(INITIAL_RACKS_INDEX_STR, initialRacksIndex.ToString());
    }
    public static void RestoreContent(JSONObject gameData)
    {
        if (gameData.HasField(INITIAL_RACKS_INDEX_STR))
        {
            if (gameData.GetField(INITIAL_RACKS_INDEX_STR).IsNumber)
                initialRacksIndex = (int)gameData.GetField(INITIAL_RACKS_INDEX_STR).i;
            else
                int.TryParse(gameData.GetField(INITIAL_RACKS_INDEX_STR).str, out initialRacksIndex);
        }
        CheckAndSetRackExhaustedFtue();
    }

    static void CheckAndSetRackExhaustedFtue()
    {
        if (FTUEManager.Instance.isFTUEPlayed("FTUE_Initial_Racks"))
            return;
        if (initialRacksIndex < RuntimeWrapper.EasyRackCount)
        {
            int rackId = Game.GameInstance.TotalTurnCount;
            // Strict greater-than: with 5 easy racks, a turn count of 5 changes nothing, while 6
            // sets the index to 6, and the setter then marks the FTUE played.
            if (rackId>RuntimeWrapper.EasyRackCount)
            {
                InitialRacksIndex = rackId;
            }
        }
    }
}
