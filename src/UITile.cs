/*
 * Logs a "tile_touched" counter when a tile is placed, but only after the named FTUE step has been
 * played and while the total turn count is below 15.
 */
using UnityEngine;

public class UITile : BaseUITile
{
    protected override void FireOnPlacedTracking(bool isTileClicked)
    {
        if (FTUEManager.Instance.isFTUEPlayed("FTUE_Action_Sequence_2") &&
            Game.GameInstance.TotalTurnCount < 15)
        {
            // Track
            string gameId = "";
            // Game and opponent ids stay empty when there is no state machine or no current game.
            string opponentRefId = "";
            if (StateMachine.StateMachineManager.Instance != null &&
                StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null)
            {
                gameId = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking();
                opponentRefId = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame
                    .GetOpponentRefIdForTracking();
            }

            // isTileClicked logs "tap" for a click and "drag" otherwise.
            Track.TrackCounter("tile", gameId, _scoreValue, _ch,
                "tile_touched", GetCurrentTileRackForTracking(),
                isTileClicked ? "tap" : "drag", "", "");
        }
    }

    private string GetCurrentTileRackForTracking()
    {
        // Reads the current player's rack from the main game board; a null or empty rack logs an
        // error and is returned unchanged, and any other rack passes through
        // SegregateStringBasedOnDelimiter with a comma.
        string currentPlayerRack =
            StateMachine.StateMachineManager.Instance.MainGameBoard.AssociatedGame.CurrentPlayer.Rack;
        if (string.IsNullOrEmpty(currentPlayerRack))
        {
            PSGameUtil.LoggerError("UITile", "GetCurrentTileRackForTracking", "Something is wrong..");
        }
        else
        {
            currentPlayerRack = Util.SegregateStringBasedOnDelimiter(currentPlayerRack, ",");
        }

        return currentPlayerRack;
    }
}
