/*
 * Drives the local player's turn in a word game. Either entry path runs only when the completion
 * check fails. It then sets the leaderboard id, grid and letter bag, spawns or rebinds the game
 * board, resets turn moves, computes player moves (and bot moves for bot games), and picks a
 * start, continue or skip sequence. Exit reads the score of the last played row, refreshes lists
 * while the game runs, switches the board UI to the opponent, passes score and word to the game
 * manager and, in most cases, plays the turn sequence.
 */
using System.Collections.Generic;

namespace StateMachine.GameStates
{
    using UnityEngine;
    using StateMachine.Extensions;

    public class PlayerTurnState : GenericGameState
    {
        /// <summary>
        /// Shared by both entry paths; the board is set up and stored on stateManager before move
        /// computation and any sequence run.
        /// </summary>
        private void CommonEntryFunc(bool fromStorage = true)
        {
            //1.1 get current round
            game.CheckAndSetLbId();
            game.InitGridAndLetterBag(true);

            //1.2 spawn game board views/
            {
                // A new board is spawned only when required; otherwise the existing board is
                // rebound to this game and stateManager.
                if (IsGameboardSpawingRequired(game))
                {
                    mainGameBoard = UIController.instance.SpawnGameBoard(game, stateManager);
                }
                else
                {
                    mainGameBoard.SetDataParams(game, stateManager);
                }

                stateManager.MainGameBoard = mainGameBoard;
            }

            // Turn moves are reset before the move computation.
            game.ResetSelfMovesForTurn();
            MoveManager.Instance.ComputeMovesForGame(game, MoveManager.MoveType.PLAYER);
            if (game.Bot)
            {
                MoveManager.Instance.ComputeMovesForGame(game, MoveManager.MoveType.BOT);
            }
           
            //1.4 Decide - Is this the game start sequence
            if (game.RoundNo == 0 || !game.CurrentPlayer.IsGameStartScreenViewed)
            {
                // Game Start Sequence
                ActionSequenceManager.Instance.ExecuteSequence(GAME_START_SEQUENCE);
            }
            else
            {
                //1.5 Decide - Is this the game continue sequence
                if (game.RoundNo >= 1) // Means its a game continue after the opponent has played a turn
                {
                    // The opponent's last word feeds the condition below: an empty word while the
                    // game is still running leads to the skip sequence.
                    KeyValuePair<int, string> _oppLastWord = game.CalculateLastWordPlayed(); 

                    // Because && binds tighter than ||, this holds when both last moves share a
                    // round number and the opponent skipped, or when the opponent's last word is
                    // empty and the game is not over. Example: both at round 3 with SkipTurn set
                    // takes the skip sequence whatever the word.
                    if (game.CurrentPlayer.LastPlayedMove.PlayerRoundNo == game.OpponentPlayer.LastPlayedMove.PlayerRoundNo && game.OpponentPlayer.LastPlayedMove.SkipTurn || (string.IsNullOrEmpty(_oppLastWord.Value) && !game.GameOver))
                    {
                        // The move-played event and header colour update run before the skip
                        // sequence starts.
                        GameEvents.RaiseOnMovePlayed(game, false);

                        //1.6 Decide - counter flipping logic
                        GameboardTopHUD.RaiseOnUpdateHeaderColors(false);
                        ActionSequenceManager.Instance.ExecuteSequence(CONTINUE_GAME_SKIP_SEQUENCE);
                    }
                    else
                    {
                        ActionSequenceManager.Instance.ExecuteSequence(CONTINUE_GAME_SEQUENCE);
                    }
                }
                else
                {
                    // Reached only for a negative RoundNo, since round 0 already took the start
                    // sequence; nothing is played then.
                    return;
                }
            }
        }

        public override void OnEntry()
        {
            try
            {
                base.OnEntry();

                // Entry work is skipped when UIManager is unset or the completion check reports
                // the match as finished.
                if (UIManager != null)
                {
                    if (!InitialCheckForCompletion())
                    {
                        CommonEntryFunc(fromStorage: false);
                    }
                }
            }
            catch (System.Exception e)
            {
                // The printed game object is logged first, so the failing game state sits next to
                // the exception.
                PSGameUtil.LoggerUtil("PlayerTurnState", "Game State when exception occured: " + game.GetMultiPlayerGameObject().Print());
                PSGameUtil.LogException("PlayerTurnState", "OnEntry", "Error in entering the game " , e);
            }
        }

        public override void OnExit()
        {
            try
            {
                base.OnExit();


                if (mainGameBoard != null)
                {
                    if (game != null && game.mpGameDataManager != null)
                    {
                        // The player's last set gives the row whose score is looked up; with no
                        // set, or no score for that row, exit does nothing more.
                        var _lastMove = game.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);

                        if (_lastMove != null)
                        {
                            if (game.CurrentPlayer.playerScores.ContainsKey(_lastMove.LastRowPlayed))
                            {
                                // Scores are stored as text; TryParse leaves _score at 0 when the
                                // text is not a number.
                                int.TryParse(game.CurrentPlayer.playerScores[_lastMove.LastRowPlayed], out int _score);
                                var _word = _lastMove.LastWordPlayed;

                                if (!game.GameOver)
                                {
                                    // Associated lists are refreshed only while the game is still
                                    // running.
                                    game.mpGameDataManager.UpdateAssociatedLists(game, 0);
                                }

                                mainGameBoard.ChangeUI(MultiPlayerGame.PlayerType.OPPONENT);
                                // Turn parameters and the recently played list are updated only
                                // when a game manager is set.
                                if (gameManger != null)
                                {
                                    gameManger.UpdateTurnParameters(_score, _word);
                                    FriendsDataManager.FriendsDataManagerInstance.AddSyncIdInLastRecentlyPlayedList(game);
                                }

                                // The turn sequence is skipped only in a bot game where both
                                // players' last moves are at round 5. Example: player 5 and
                                // opponent 5 skip it; player 5 and opponent 4 play it.
                                if (!(game.Bot && game.CurrentPlayer.LastPlayedMove.PlayerRoundNo == 5 && game.OpponentPlayer.LastPlayedMove.PlayerRoundNo == game.CurrentPlayer.LastPlayedMove.PlayerRoundNo))
                                {
                                    ActionSequenceManager.Instance.ExecuteSequence(PLAY_TURN_SEQUENCE);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                PSGameUtil.LoggerUtil("PlayerTurnState", "Game State when exception occured: " + game.GetMultiPlayerGameObject().Print());
                PSGameUtil.LogException("PlayerTurnState", "OnExit", "Error in exiting the game ", e);
            }
        }

        public override void OnEntryFromStorage()
        {
            // Here base runs outside the try block, and the entry work also requires game to be
            // set.
            base.OnEntryFromStorage();

            try
            {
                if (UIManager != null && game != null)
                {
                    if (!InitialCheckForCompletion())
                    {
                        CommonEntryFunc(fromStorage: true);
                    }
                }
            }
            catch (System.Exception e)
            {
                PSGameUtil.LoggerUtil("PlayerTurnState", "Game State when exception occured: " + game.GetMultiPlayerGameObject().Print());
                PSGameUtil.LogException("PlayerTurnState", "OnEntryFromStorage", "Error in entering the game from storage ", e);
            }
        }

        bool IsCurrentState
        {
            get
            {
                // True only when the shared state machine's current game state is PlayerTurnState.
                if (StateMachineManager.Instance.currentStateExtension.CurrentGameState == StateMachineManager.GameStates.PlayerTurnState)
                {
                    return true;
                }
                return false;
            }
        }

        public override void TriggerState(StateMachineManager.Events curEvent)
        {
            // Fires on the game state machine, not the leaderboard one.
            StateMachineManager.Instance.GetStateMachine().Fire(curEvent);
        }
    }
}
