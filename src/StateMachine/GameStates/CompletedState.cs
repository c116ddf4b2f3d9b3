/*
 * Shows a finished game when the state machine enters the completed state, either live or restored
 * from storage. Both entry paths lead into CommonEntry, which marks the current player as
 * completed, rebuilds the grid and letter bag, readies the board, shows the exit UI for the
 * completion type and cancels any scheduled bot-turn notification.
 */
using UnityEngine;

namespace StateMachine.GameStates
{
    public class CompletedState : GenericGameState
    {
        public void CommonEntry(bool fromStorage = true)
        {
            base.OnEntry();
            if (game != null && game.CurrentPlayer != null)
            {
                game.CurrentPlayer.GameStatus = StateMachineManager.GameStates.CompletedState;
                game.InitGridAndLetterBag(true);
                // A missing or inactive board is spawned anew; an active one is just rebound to
                // this game and state manager.
                if (mainGameBoard == null || !mainGameBoard.gameObject.activeSelf)
                {
                    mainGameBoard = UIManager.SpawnGameBoard(game, stateManager);
                }
                else
                {
                    mainGameBoard.SetDataParams(game, stateManager);
                }
  
                // Whichever branch supplied the board, the state manager gets it.
                stateManager.MainGameBoard = mainGameBoard;
                UIManager.ShowExitUI(game.DetermineGameCompletionType(), game);
                game.CheckAndCancelScheduledBotTurnNotif();
            }
        }
        public override void OnEntry()
        {
            try
            {
                base.OnEntry();
                // Live entry needs an existing board, while restoring from storage needs only a
                // game.
                if (mainGameBoard != null && game != null)
                {
                    CommonEntry(false);
                }

            }
            catch (System.Exception ex)
            {
                // Exceptions are logged with a dump of the game state and are not rethrown.
                PSGameUtil.LoggerUtil("CompletedState", "Game State when exception occured: " + game.GetMultiPlayerGameObject(false, false, false).Print(false));
                PSGameUtil.LogException("CompletedState", "OnEntry", "Exception is ", ex);
            }
        }
        public override void OnEntryFromStorage()
        {
           try
            {
                base.OnEntryFromStorage();
                if (game != null)
                {
                    CommonEntry();
                }
            }
            catch (System.Exception ex)
            {
                PSGameUtil.LoggerUtil("CompletedState", "Game State when exception occured: " + game.GetMultiPlayerGameObject(false, false, false).Print(false));
                PSGameUtil.LogException("CompletedState", "OnEntryFromStorage", "Exception is ", ex);
            }
        }
       
    }
}
