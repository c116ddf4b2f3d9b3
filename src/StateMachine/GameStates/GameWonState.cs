/*
 * Shows the end of a won game. It marks the game over, rebuilds the grid and letter bag, and
 * reuses or spawns the game board, storing it in the state manager. On the first view it runs one
 * of two end-game action sequences and requests a save; on later views it goes straight to the
 * exit UI. OnEntry runs this only when a board already exists, while OnEntryFromStorage clears the
 * board first so a fresh one is spawned.
 */
using Common.StateMachine;
using StateMachine.GameStates;
using System;
using UnityEngine;


namespace StateMachine.GameStates
{
    public class GameWonState : GenericGameState
    {
        private void CommonEntry(bool fromStorage = true)
        {
            // With sequences disabled nothing happens at all, and GameOver is not set either.
            if (ActionSequenceManager.Instance.DisableSequence)
            {
                return;
            }

            game.GameOver = true;

            game.InitGridAndLetterBag(true);

            // A new board is spawned unless the current one is active, on top and showing this
            // game; otherwise the existing board just gets the new data.
            if (IsGameboardSpawingRequired(game))
            {
                mainGameBoard = UIController.instance.SpawnGameBoard(game, stateManager);
            }
            else
            {
                mainGameBoard.SetDataParams(game, stateManager);
            }

            stateManager.MainGameBoard = mainGameBoard;

            // With PlayerResultScreenView at 0, the end-game sequence runs and a save is
            // requested; any other value shows the exit UI instead.
            if (game.CurrentPlayer.PlayerResultScreenView == 0)
            {

                // The decline sequence runs when either last move is missing, the opponent
                // skipped, either player resigned, or the win came by decline or timeout. Only a
                // normal finish with both moves played uses END_GAME_SEQUENCE.
                if (!(game.CurrentPlayer.LastPlayedMove != null
                    && game.OpponentPlayer.LastPlayedMove != null
                    && !game.OpponentPlayer.LastPlayedMove.SkipTurn
                    && !game.CurrentPlayer.LastPlayedMove.ResignGame
                    && !game.OpponentPlayer.LastPlayedMove.ResignGame
                    && game.CurrentPlayer.GameCompletionStatus != MultiPlayerGame.GameCompletionType.WON_BY_DECLINE)
                    || game.CurrentPlayer.GameCompletionStatus == MultiPlayerGame.GameCompletionType.WON_BY_TIMEOUT)
                {
                    ActionSequenceManager.Instance.ExecuteSequence(DECLINE_END_GAME_SEQUENCE);
                }
                else
                {
                    ActionSequenceManager.Instance.ExecuteSequence(END_GAME_SEQUENCE);
                }

                PSGameUtil.RequestSaveContent(Game.GameInstance);
            }
            else
            {
                UIManager.ShowExitUI(game.DetermineGameCompletionType(), game);
            }

            // Runs on both branches, so any scheduled bot-turn notification is cancelled whenever
            // the end screen is reached.
            game.CheckAndCancelScheduledBotTurnNotif();            
        }

        public override void OnEntry()
        {
            try
            {
                base.OnEntry();
                if (mainGameBoard != null && game != null)
                {
                    CommonEntry(false);
                }
            }
            catch (Exception ex)
            {
                PSGameUtil.LoggerUtil("GameWonState", "Game State when exception occured: " + game.GetMultiPlayerGameObject(false, false, false).Print(false));
                PSGameUtil.LogException("GameWonState", "OnEntry", "Exception is ", ex);
            }
        }

        public override void OnExit()
        {
            try
            {
                // The base exit runs only when this state holds a board, as on entry.
                if (mainGameBoard != null && game != null)
                {
                    base.OnExit();
                }                
            }
            catch (Exception ex)
            {
                PSGameUtil.LoggerUtil("GameWonState", "Game State when exception occured: " + game.GetMultiPlayerGameObject(false, false, false).Print(false));
                PSGameUtil.LogException("GameWonState", "OnExit", "Exception is ", ex);
            }
        }

        public override void OnEntryFromStorage()
        {
            try
            {
                base.OnEntryFromStorage();
                if (game != null)
                {
                    // Clearing the board makes IsGameboardSpawingRequired return true, so a board
                    // is always spawned after loading from storage.
                    mainGameBoard = null;
                    CommonEntry(true);
                }
            }
            catch (Exception ex)
            {
                PSGameUtil.LoggerUtil("GameWonState", "Game State when exception occured: " + game.GetMultiPlayerGameObject(false, false, false).Print(false));
                PSGameUtil.LogException("GameWonState", "OnEntryFromStorage", "OnEntryFromStorage ", ex);
            }
        }

        private bool IsCurrentState
        {
            get
            {
                if (StateMachineManager.Instance.currentStateExtension.CurrentGameState == StateMachineManager.GameStates.GameWonState)
                {
                    return true;
                }
                return false;
            }
        }


        public override void TriggerState(StateMachineManager.Events curEvent)
        {
            // Fires the event on the shared state machine; the base version does nothing.
            StateMachineManager.Instance.GetStateMachine().Fire(curEvent);
        }
    }
}
