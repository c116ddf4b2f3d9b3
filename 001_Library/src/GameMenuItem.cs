using UnityEngine;

/// <summary>
/// QA dashboard sub-menu for the player's saved game data: a DebugGamePanel row for each field of the
/// game's data (short key and value) and one that moves the game clock on by minutes.
/// </summary>
public class GameMenuItem : QADashBoardMenuItem
{
    public void Start()
    {
        SetUpCustomData();
    }

    protected override void SetUpCustomData()
    {
        Game game = Game.GameInstance;
        JSONObject gameData = game.GetGameData();
        foreach (string key in gameData.keys)
        {
            AddRow(game, key, gameData.GetField(key).str);
        }
        AddRow(game, "ModifyTimeOffSetByMinutes", (PSUtil.TimeOffSet / 60).ToString());
    }

    private void AddRow(Game game, string fieldName, string fieldValue)
    {
        var go = GameObject.Instantiate(panelGameObject, ContentPanelContainer);
        go.SetActive(true);
        go.GetComponent<DebugGamePanel>().Init(game, fieldName, fieldValue);
    }
}
