/*
 * Raises the move-played event for the game now being played, with a flag from param1 that
 * defaults to false; nothing is raised without a state machine or current game.
 */
using StateMachine;
using UnityEngine;

public class MovePlayedAction : GameAction
{
    public override void GameActionLogic()
    {
        bool showAllPopsAfterComplete = false;
        if (!string.IsNullOrEmpty(param1))
        {
            bool.TryParse(param1, out showAllPopsAfterComplete);
        }
        
        if (StateMachineManager.Instance != null &&
            StateMachineManager.Instance.CurrentlyPlayedGame != null)
        {
            // Listeners receive the game at index 0 and the flag at index 1.
            object[] sendData = new object[2];
            sendData[0] = StateMachineManager.Instance.CurrentlyPlayedGame;
            sendData[1] = showAllPopsAfterComplete;
            GameEvents.RaiseOnMovePlayed(sendData);
        }
    }
}
