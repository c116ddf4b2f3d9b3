/*
 * Handles the game-over state for a loss. On entry, whether live or restored from storage, it
 * marks the game over and reinitialises the grid and letter bag. It then spawns a new board or
 * rebinds the existing one, and registers that board with the state manager. The first time the
 * result is reached it plays an end-game action sequence and requests a save; otherwise it shows
 * the exit UI. Any scheduled bot-turn notification is then cancelled. Exceptions on entry and exit
 * are logged with a dump of the game object rather than rethrown.
 */
using System;
using TileTypes;
using UnityEngine;
using StateMachine.EventEffectStates;
using Random = System.Random;
using StateMachine.GameStates.CommonEngine.GameStates;

namespace StateMachine.GameStates.CommonEngine.GameStates
{
    public class GameLostState : GenericGameState
    {
        void CommonEntry(bool fromStorage = true)
        {
            // While action sequences are disabled, entry stops here and leaves the game flags,
            // grid and board untouched.
            if (ActionSequenceManager.Instance.DisableSequence)
            {
                return;
            }
            game.GameOver = true;
            game.InitGridAndLetterBag(true);
            // When the helper reports a board is needed, a fresh one is spawned. Otherwise the
            // existing board is handed the current game and state manager, so mainGameBoard must
            // already be set on that branch.
            if (IsGameboardSpawingRequired(game))
            {
                mainGameBoard = UIController.instance.SpawnGameBoard(game, stateManager);
            }
            else
            {
                mainGameBoard.SetDataParams(game, stateManager);
            }
            
            stateManager.MainGameBoard = mainGameBoard;

            // A result-screen view of zero means the result has not been shown yet, so the end
            // sequence plays and content is saved. Any other value goes straight to the exit UI
            // with the computed completion type.
            if (game.CurrentPlayer.PlayerResultScreenView == 0)
            {
                // The plain end sequence needs every condition to hold: both players have a last
                // move, the opponent did not skip, neither resigned, and the loss was not by
                // timeout. For example, if the current player resigned, the resign sequence plays
                // instead.
                if (game.CurrentPlayer.LastPlayedMove != null && game.OpponentPlayer.LastPlayedMove != null
                    && game.OpponentPlayer.LastPlayedMove.SkipTurn == false
                    && game.CurrentPlayer.LastPlayedMove.ResignGame == false && game.OpponentPlayer.LastPlayedMove.ResignGame == false
                    && game.CurrentPlayer.GameCompletionStatus != MultiPlayerGame.GameCompletionType.LOSS_BY_TIMEOUT)
                {
                    // normal loss but after animation is done
                    ActionSequenceManager.Instance.ExecuteSequence(Constants.ActionSequenceNameConstants.END_GAME_SEQUENCE);
                }
                else
                {
                    ActionSequenceManager.Instance.ExecuteSequence(Constants.ActionSequenceNameConstants.END_GAME_RESIGN_SEQUENCE);
                }

                PSGameUtil.RequestSaveContent(Game.GameInstance, false);
            }
            else
            {
                UIManager.ShowExitUI(game.DetermineGameCompletionType(), game);
            }
            
            
            game.CheckAndCancelScheduledBotTurnNotif();
        }
        public override void OnEntry()
        {
            try
            {
                base.OnEntry();
               
                // Live entry needs an existing board, because CommonEntry may rebind it rather
                // than spawn one.
                if (mainGameBoard != null && game != null)
                {
                    CommonEntry(false);
                }
            }
            catch (Exception e)
            {
                PSGameUtil.LoggerUtil("GameLostState", "Game State when exception occured: " + game.GetMultiPlayerGameObject().Print());
                PSGameUtil.LogException("GameLostState", "OnEntry", "Exception is ", e);
            }
        }

        public override void OnExit()
        {
            try
            {
                // Base exit runs only when both the board and the game are set; otherwise exit
                // does nothing.
                if (mainGameBoard != null && game != null)
                {
                    base.OnExit();
                }
            }
            catch (Exception e)
            {
                PSGameUtil.LoggerUtil("GameLostState", "Game State when exception occured: " + game.GetMultiPlayerGameObject().Print());
                PSGameUtil.LogException("GameLostState", "OnExit", "Exception is ", e);
            }
        }

        public override void OnEntryFromStorage()
        {
            try
            {
                base.OnEntryFromStorage();
                if (game != null)
                {
                    // Restore starts with no board reference, unlike live entry, which requires
                    // one.
                    mainGameBoard = null;
                    CommonEntry();
                }
            }
            catch (Exception e)
            {
                PSGameUtil.LoggerUtil("GameLostState", "Game State when exception occured: " + game.GetMultiPlayerGameObject().Print());
                PSGameUtil.LogException("GameLostState", "GameLostState", "OnEntryFromStorage ", e);
            }
        }

        bool IsCurrentState
        {
            get
            {
                if (StateMachineManager.Instance.currentStateExtension.CurrentGameState ==
                    StateMachineManager.GameStates.GameWonState)
                {
                    return true;
                }

                return false;
            }
        }

        public override void TriggerState(StateMachineManager.Events curEvent)
        {
            StateMachineManager.Instance.GetStateMachine().Fire(curEvent);
        }
    }
}
