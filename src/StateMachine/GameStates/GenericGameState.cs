/*
 * Base for the game states. It holds the game, board and managers each state works on, reloads
 * them from StateMachineManager on entry and exit, and offers shared checks.
 * InitialCheckForCompletion decides whether a game has ended: for a game on screen it fires Won or
 * Loss on the state machine, and otherwise it marks, saves and counts the game in the background.
 * CheckForTimeOuts sets the outcome for a game that ran out of time, and TriggerState is left for
 * subclasses to override.
 */
using System;
using UnityEngine;

namespace StateMachine.GameStates
{
    public class GenericGameState : MonoBehaviour
    {
        /// <summary>
        /// Sequence names passed to ActionSequenceManager.ExecuteSequence by the states.
        /// </summary>
        public const string GAME_START_SEQUENCE = "GameStartSequence";
        public const string CONTINUE_GAME_SEQUENCE = "ContinueGameSequence";
        public const string CONTINUE_GAME_SKIP_SEQUENCE = "ContinueGameSkipSequence";
        public const string PLAY_TURN_SEQUENCE = "PlayTurnSequence";
        public const string WAIT_FOR_TURN_SEQUENCE = "WaitForTurnSequence";
        public const string WAIT_FOR_TURN_SKIP_SEQUENCE = "WaitForTurnSkipSequence";
        public const string END_GAME_SEQUENCE = "EndGameSequence";
        public const string END_GAME_RESIGN_SEQUENCE = "EndGameResignSequence";
        public const string DECLINE_END_GAME_SEQUENCE = "DeclineEndGameSequence";

        /// <summary>
        /// Public, so they can be assigned in the inspector; entry and exit overwrite game and
        /// mainGameBoard, and Awake fills only the managers left null.
        /// </summary>
        public BaseGameboardScreen mainGameBoard;
        public MultiPlayerGame game;
        public Game gameManger;
        public bool IsSoloGame;
        public UIController UIManager;
        public StateMachineManager stateManager;
        public MultiplayerGameDataManager mpGameDataManager;

        /// <summary>
        /// Overwrites the shared game field. The returned type maps to the opposite outcome for the
        /// current player: OPPONENT sets a timeout win and PLAYER a timeout loss.
        /// </summary>
        public void CheckForTimeOuts(MultiPlayerGame _game)
        {
            game = _game;
            if (game != null)
            {
                var resultPlayer = game.CheckForGameCompletionByTimeOut();

                switch (resultPlayer)
                {
                    case MultiPlayerGame.PlayerType.OPPONENT:
                        //Player Won
                        game.CurrentPlayer.GameCompletionStatus = MultiPlayerGame.GameCompletionType.WON_BY_TIMEOUT;
                        game.CurrentPlayer.GameStatus = StateMachineManager.GameStates.GameWonState;
                        break;
                    case MultiPlayerGame.PlayerType.PLAYER:
                        //Player Loss
                        game.CurrentPlayer.GameCompletionStatus = MultiPlayerGame.GameCompletionType.LOSS_BY_TIMEOUT;
                        game.CurrentPlayer.GameStatus = StateMachineManager.GameStates.GameLostState;
                        break;
                    case MultiPlayerGame.PlayerType.NONE:
                        Debug.LogWarning("No Timeouts hence no change yet");
                        break;
                }

                // Only a decided result is saved; NONE leaves the game as it was.
                if (resultPlayer != MultiPlayerGame.PlayerType.NONE)
                {
                    stateManager.CurrentlySelectedGame = game;
                    game.mpGameDataManager.UpdateAssociatedLists(game);
                    game.SaveAndSyncGame();
                }
            }
        }

        /// <summary>
        /// True only when this game is the one being played and a board screen is topmost. Callers
        /// use it to choose between firing a state event and updating the game in the background.
        /// </summary>
        public bool CheckIfCurrentGame(MultiPlayerGame game)
        {
            if (stateManager.CurrentlyPlayedGame != null
                && stateManager.CurrentlyPlayedGame.GameId == game.GameId
                && PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Game Completion Check and transition. Common Code for all Child states.
        /// </summary>
        /// <returns></returns>
        public bool InitialCheckForCompletion(MultiPlayerGame _game = null)
        {
            // Reports not complete while sequences are disabled or server time is unknown, so no
            // ending is decided without server time.
            if (ActionSequenceManager.Instance.DisableSequence || !TimeManager.Instance.IsServerTimeFetched)
            {
                return false;
            }

            // A null argument means the currently played game; either way, the shared game field
            // is overwritten.
            game = _game == null ? stateManager.CurrentlyPlayedGame : _game;
            //Redundant Case, which should be checked at source
            if (game == null || game.CurrentPlayer == null || game.CurrentPlayer.GameStatus == StateMachineManager.GameStates.CompletedState)
            {
                return true;    
            }

            // For non-bot games, while changed values are not all fetched, or while this game
            // waits in GamesToRefresh, it returns false. A fetch is started only once the changed
            // values are fetched, with setting 3 when the new game version applies and 2
            // otherwise.
            if (!game.Bot)
            {
                if (!MultiplayerGameDataManager.allChangedValuesFetched || (MultiplayerGameDataManager.instance.GamesToRefresh != null
                    && MultiplayerGameDataManager.instance.GamesToRefresh.Contains(game.GameId)))
                {
                    if (MultiplayerGameDataManager.allChangedValuesFetched)
                    {
                        var configSetting = game.CanApplyNewMpGameVersion() ? 3 : 2;
                        MultiplayerGameDataManager.FetchGame(game, configSetting);
                    }

                    return false;
                }
            }

            var resultofGame = game.CheckForGameCompletion();
            // RoundNo follows the players' round only when both last moves share it. Example: both
            // at 4 sets RoundNo to 4, while 5 and 4 leave it unchanged.
            if (game.CurrentPlayer.LastPlayedMove != null && game.OpponentPlayer.LastPlayedMove != null
                && game.CurrentPlayer.LastPlayedMove.PlayerRoundNo == game.OpponentPlayer.LastPlayedMove.PlayerRoundNo)
            {
                game.RoundNo = game.CurrentPlayer.LastPlayedMove.PlayerRoundNo;
            }

            // A true result tells callers such as BotTurnState to stop the turn, since the game
            // has either moved to Won or Loss or been closed in the background.
            if (resultofGame == MultiPlayerGame.PlayerType.PLAYER)
            {
                //The Player wins and Trigger won state for Player
                if (CheckIfCurrentGame(game))
                {
                    TriggerState(StateMachineManager.Events.Won);
                    return true;
                }
                else
                {
                    // Background completion sets the status and the over flag, raises the event,
                    // refreshes the lists, selects the game and saves it; completedGames counts up
                    // only until completedGamesTrackingFired is set.
                    game.CurrentPlayer.GameStatus = StateMachineManager.GameStates.CompletedState;
                    game.GameOver = true;
                    // Opponent is PLAYER and Current Player = OPPONENT. Its known as current player won
                    GameEvents.RaiseOnMultiPlayerGameCompleted(game, true);
                    game.mpGameDataManager.UpdateAssociatedLists(game);
                    stateManager.CurrentlySelectedGame = game;
                    game.SaveAndSyncGame();

                    if (!MultiplayerGameDataManager.completedGamesTrackingFired)
                        MultiplayerGameDataManager.completedGames++;

                    return true;
                }
            }
            else if (resultofGame == MultiPlayerGame.PlayerType.OPPONENT)
            {
                //The Opponent Won and Trigger losing state for Player
                if (CheckIfCurrentGame(game))
                {
                    TriggerState(StateMachineManager.Events.Loss);
                    return true;
                }
                else
                {
                    game.CurrentPlayer.GameStatus = StateMachineManager.GameStates.CompletedState;
                    game.GameOver = true;
                    GameEvents.RaiseOnMultiPlayerGameCompleted(game, false);
                    game.mpGameDataManager.UpdateAssociatedLists(game);
                    stateManager.CurrentlySelectedGame = game;
                    game.SaveAndSyncGame();
                    if (!MultiplayerGameDataManager.completedGamesTrackingFired)
                        MultiplayerGameDataManager.completedGames++;

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills only the references left unassigned in the inspector.
        /// </summary>
        protected virtual void Awake()
        {
            if (UIManager == null)
            {
                UIManager = UIController.instance;
            }

            if (stateManager == null)
            {
                stateManager = StateMachineManager.Instance;
            }

            if (mpGameDataManager == null)
            {
                mpGameDataManager = MultiplayerGameDataManager.instance;
            }
        }

        /// <summary>
        /// Needs CurrentlyPlayedGame to be set, since its game type is read to set IsSoloGame.
        /// </summary>
        public virtual void OnEntryFromStorage()
        {
            if (stateManager != null)
            {
                gameManger = Game.GameInstance;
                game = stateManager.CurrentlyPlayedGame;
                mainGameBoard = stateManager.MainGameBoard;
                IsSoloGame = ((game.GetGameType == MultiPlayerGame.GameType.SOLO_BOT) ? true : false);
            }
        }

        public virtual void OnEntry()
        {
            if (stateManager != null)
            {
                gameManger = Game.GameInstance;
                game = stateManager.CurrentlyPlayedGame;
                mainGameBoard = stateManager.MainGameBoard;
                IsSoloGame = ((game.GetGameType == MultiPlayerGame.GameType.SOLO_BOT) ? true : false);
            }
        }

        /// <summary>
        /// Reloads the references but leaves IsSoloGame unchanged.
        /// </summary>
        public virtual void OnExit()
        {
            if (stateManager != null)
            {
                gameManger = Game.GameInstance;
                game = stateManager.CurrentlyPlayedGame;
                mainGameBoard = stateManager.MainGameBoard;
            }
        }

        /// <summary>
        /// Does nothing here; states that react to events override it.
        /// </summary>
        public virtual void TriggerState(StateMachineManager.Events curEvent)
        {
            return;
        }


        /// <summary>
        /// Makes changes to gamedata, but doesnt save it.
        /// </summary>
        /// <param name="mpGame"></param>
        public void MarkGameAsCompleted(MultiPlayerGame mpGame)
        {
            // A null game is ignored. The caller must save, as CheckForTimeOuts and
            // InitialCheckForCompletion do after similar changes.
            if (mpGame != null)
            {
                mpGame.GameOver = true;
                mpGame.CurrentPlayer.GameStatus = StateMachineManager.GameStates.CompletedState;
                mpGame.mpGameDataManager.UpdateAssociatedLists(mpGame);
            }
        }

        /// <summary>
        /// False only when the board exists, is active, a board screen is topmost, and it shows
        /// this game or no game was given. Example: a board showing another game gives true.
        /// </summary>
        protected bool IsGameboardSpawingRequired(MultiPlayerGame mpGame)
        {
            if (mainGameBoard != null && mainGameBoard.gameObject.activeSelf
                && PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen
                && (mpGame == null || mainGameBoard.AssociatedGame.GameId == mpGame.GameId))
            {
                return false;
            }

            return true;
        }
    }
}
