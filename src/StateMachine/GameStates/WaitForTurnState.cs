/*
 * Handles the phase in which the local player waits for the opponent's move. Either entry path
 * continues only when the completion check fails; the storage path also sets up the grid, the
 * board and possibly the start sequence. The shared entry step attaches a sequence-complete
 * handler, plays a wait or skip-wait sequence from the player's round 1 on, and checks progress
 * for games without a bot. Checking progress syncs the round number, then fires PassToPlayer for
 * the game on screen, or marks another game as the player's turn and saves it. Exit plays out the
 * opponent's last word on the board.
 */
namespace StateMachine.GameStates
{
    using UnityEngine;


    public class WaitForTurnState : GenericGameState
    {
        /// <summary>
        /// The given game replaces the state's game; when null, the state manager's current game is
        /// used, and with neither the method returns.
        /// </summary>
        public void CheckForProgress(MultiPlayerGame _game)
        {
            this.game = _game;

            //1- set main game reference safely
            if (game == null)
            {
                game = stateManager.CurrentlyPlayedGame;
            }

            if (game == null)
            {
                return;
            }

            //2- if its bot battle / freind battle, someone is waiting for you, before update opponent your updates
            if (!game.IsReflectedOnUI(MultiPlayerGame.PlayerType.OPPONENT))
            {
                //1- sync round number from opp , if our round no is not updated
                if (game.CurrentPlayer.LastPlayedMove.PlayerRoundNo == game.OpponentPlayer.LastPlayedMove.PlayerRoundNo)
                {
                    // RoundNo is copied only when both last moves share a round. Example: both at
                    // 4 sets RoundNo to 4; player 4 and opponent 3 leaves it unchanged.
                    game.RoundNo = game.CurrentPlayer.LastPlayedMove.PlayerRoundNo;
                }

                //2- check for MATCH COMPLETE EVENTS
                if (!InitialCheckForCompletion(game))
                {
                    // Only the game shown on screen moves the state machine; any other game is
                    // updated in its stored data.
                    if (CheckIfCurrentGame(game))
                    {
                        //3- trigger views for one being played on view
                        TriggerState(StateMachineManager.Events.PassToPlayer);
                    }
                    else
                    {
                        // A game not on screen is marked as the player's turn, its lists are
                        // refreshed and it is saved, without firing any event.
                        game.CurrentPlayer.GameStatus = StateMachineManager.GameStates.PlayerTurnState;
                        game.mpGameDataManager.UpdateAssociatedLists(game, 0);
                        game.SaveGame();
                    }
                }
            }
        }

        void CommonEntryFunc(bool fromStorage = true)
        {
            // Subscribed on every entry and removed after a wait sequence completes; any handler
            // left from an earlier entry is removed first so only one stays attached.
            GameEvents.OnSequenceComplete -= OnSequenceComplete;
            GameEvents.OnSequenceComplete += OnSequenceComplete;

            // Sequences play only from the player's round 1 on; earlier rounds go straight to the
            // progress check below.
            if (game.CurrentPlayer.LastPlayedMove.PlayerRoundNo >= 1)
            {
                if (mainGameBoard != null)
                {
                    // Games that are not instant bot games return right after starting a sequence,
                    // so their progress check runs later from OnSequenceComplete.
                    if (!(game.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT))
                    {



                        if (game.CurrentPlayer.LastPlayedMove.SkipTurn)
                        {
                            GameEvents.RaiseOnMovePlayed(game, true);

                            GameboardTopHUD.RaiseOnUpdateHeaderColors(true);
                            ActionSequenceManager.Instance.ExecuteSequence(WAIT_FOR_TURN_SKIP_SEQUENCE);
                            return;
                        }
                        else
                        {
                            ActionSequenceManager.Instance.ExecuteSequence(WAIT_FOR_TURN_SEQUENCE);
                            return;
                        }
                    }
                    else if (game.GetBotGameType == MultiPlayerGame.BotGameType.BOT_INSTANT)
                    {
                        // Instant bot games play the skip sequence only when the player skipped,
                        // and then fall through to the check below.
                        if (game.CurrentPlayer.LastPlayedMove.SkipTurn)
                        {
                            GameEvents.RaiseOnMovePlayed(game, true);

                            GameboardTopHUD.RaiseOnUpdateHeaderColors(true);
                            ActionSequenceManager.Instance.ExecuteSequence(WAIT_FOR_TURN_SKIP_SEQUENCE);
                        }
                    }
                }
            }

            // Progress is checked here only for games without a bot.
            if (!game.Bot)
            {
                CheckForProgress(game);
            }
        }

        void OnSequenceComplete(string seqName)
        {
			// Reacts only to the two wait sequences, and only once ActionSequenceManager reports
			// them completed; any other name leaves the handler attached.
			if (seqName == WAIT_FOR_TURN_SEQUENCE || seqName == WAIT_FOR_TURN_SKIP_SEQUENCE)
			{
				if (ActionSequenceManager.Instance.IsSequenceCompleted(seqName))
				{
					if (!game.Bot)
					{
						CheckForProgress(game);
					}

					// The rounds-per-move counter is reset and the handler detached, so it acts
					// once per entry.
					game.CurrentPlayer.LastPlayedMove.RoundsPerMove = 0;
					GameEvents.OnSequenceComplete -= OnSequenceComplete;
				}
			}
        }

        public override void OnEntry()
        {
            try
            {
                base.OnEntry();

                // Entry work runs only when the match is not complete and a game is set.
                if (!InitialCheckForCompletion() &&
                    game != null)
                {
                    CommonEntryFunc(fromStorage: false);
                }
            }
            catch (System.Exception e)
            {
                PSGameUtil.LoggerUtil("WaitForTurnState", "Game State when exception occured: " + game.GetMultiPlayerGameObject().Print());
                PSGameUtil.LogException("WaitForTurnState", "OnEntry", "Error OnEntry ", e);
            }
        }

        public override void OnExit()
        {
            try
            {
                base.OnExit();

                if (game != null && mainGameBoard != null)
                    {
                        // The opponent's last played set is shown on the board; lists are
                        // refreshed only while the game runs.
                        mainGameBoard.PlayOutLastWord(game.GetLastPlayedSet(MultiPlayerGame.PlayerType.OPPONENT), MultiPlayerGame.PlayerType.OPPONENT);
                        if (!game.GameOver)
                        {
                            game.mpGameDataManager.UpdateAssociatedLists(game, 0);
                        }
                    }
            }
            catch (System.Exception e)
            {
                PSGameUtil.LoggerUtil("WaitForTurnState", "Game State when exception occured: " + game.GetMultiPlayerGameObject().Print());
                PSGameUtil.LogException("WaitForTurnState", "OnExit", "Error OnExit ", e);
            }
        }

        public override void OnEntryFromStorage()
        {
            try
            {
                base.OnEntryFromStorage();

                if (!InitialCheckForCompletion())
                {
                    // The start sequence plays only when no board existed before this entry, the
                    // round is 0 and it is the player's turn. Example: round 0, player's turn, no
                    // board plays it; round 2 does not.
                    bool play_start_animation = false;
                    game.InitGridAndLetterBag(true);

                    //1.3 spawn game board views/
                    {
                        if (mainGameBoard == null)
                        {
                            play_start_animation = true;
                        }

                        // Spawns a board only when required; otherwise the existing one is rebound
                        // to this game and stateManager.
                        if (IsGameboardSpawingRequired(game))
                        {
                            mainGameBoard = UIController.instance.SpawnGameBoard(game, stateManager);
                        }
                        else
                        {
                            mainGameBoard.SetDataParams(game, stateManager);
                        }

                        stateManager.MainGameBoard = mainGameBoard;


                        /// to show start animation when entering the game for first time
                        if (play_start_animation)
                        {
                            if (game.RoundNo > 0 || !game.IsMyTurn())
                            {
                                play_start_animation = false;
                            }
                        }

                        if (play_start_animation)
                        {
                            // Game Start Sequence
                            ActionSequenceManager.Instance.ExecuteSequence(GAME_START_SEQUENCE);
                        }
                    }

                    // Runs after the board is assigned, since the shared step plays its sequences
                    // only when mainGameBoard is set.
                    CommonEntryFunc(fromStorage: true);
                }
            }
            catch (System.Exception e)
            {
                PSGameUtil.LoggerUtil("WaitForTurnState", "Game State when exception occured: " + game.GetMultiPlayerGameObject().Print());
                PSGameUtil.LogException("WaitForTurnState", "OnEntryFromStorage", "Exception is ", e);
            }
        }

        public bool IsCurrentState
        {
            get
            {
                // Returns false instead of throwing when the manager or its state extension is
                // missing.
                if (StateMachineManager.Instance == null ||
                    StateMachineManager.Instance.currentStateExtension == null)
                {
                    return false;
                }
                if (StateMachineManager.Instance.currentStateExtension.CurrentGameState == StateMachineManager.GameStates.WaitForTurnState)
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
