/*
 * Queues move computations for multiplayer games and runs them on one BackgroundWorker per move
 * type, so at most one PLAYER and one BOT computation run at a time. ComputeMovesForGame adds a
 * BWRequest to that type's FIFO queue, and TriggerMoveCalculationForGames starts the head request
 * whenever the worker is idle. Each completion handler starts the next queued request. Finished
 * bot computations go into botGamesToPerform, where CheckAndPerformBotMoves later plays them. A
 * bot game with no possible moves gets a new rack and is queued again, up to a capped number of
 * attempts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Firebase.Database;
using UnityEngine;

public class MoveManager : MonoBehaviour
{
    public static MoveManager Instance { get; private set; }
    
    public enum MoveType
    {
        PLAYER,
        BOT
    }
    
    /// <summary>
    /// All dictionaries are built here, so no other method can be called before Awake has run.
    /// </summary>
    void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this);
        }
        
        _backgroundWorker = new Dictionary<MoveType, BackgroundWorker>
        {
            { MoveType.PLAYER, new BackgroundWorker() },
            { MoveType.BOT, new BackgroundWorker() }
        };
        
        gamesToSchedule = new Dictionary<MoveType, List<BWRequest>>
        {
            { MoveType.PLAYER, new List<BWRequest>() },
            { MoveType.BOT, new List<BWRequest>() }
        };
        botGamesToPerform = new List<MultiPlayerGame>();
    }

    /// <summary>
    /// Plays a bot move at once with the limited flag set to true; it neither reads nor changes
    /// botGamesToPerform.
    /// </summary>
    public void CheckAndPerformBotMovesDirectly(MultiPlayerGame game)
    {
        if (game != null)
        {
            game.CalculateMoveToPlay(true);
        }
    }
    
    /// <summary>
    /// The loop keeps the last matching index, so if the same game was added twice, one call
    /// removes only the later entry.
    /// </summary>
    public void ClearUpScheduledBotMoves(MultiPlayerGame curGame)
    {
        if (botGamesToPerform.Count > 0)
        {
            int indexToRemove = -1;
            for (int i = 0; i < botGamesToPerform.Count; ++i)
            {
                if (botGamesToPerform[i].GameId == curGame.GameId)
                {
                    indexToRemove = i;
                }
            }
            if (indexToRemove >= 0)
            {
                botGamesToPerform.RemoveAt(indexToRemove);
            }
        }
    }
    
    /// <summary>
    /// Only curGame is acted on, even if other games are waiting. Its entry is removed in the
    /// finally block, so a throwing CalculateMoveToPlay still leaves the list. The exception is
    /// logged and not rethrown.
    /// </summary>
    public void CheckAndPerformBotMoves(MultiPlayerGame curGame, bool limited = false)
    {
        if (botGamesToPerform.Count > 0)
        {
            int indexToRemove = -1;
            MultiPlayerGame gameToPerformMove = null;
            for (int i = 0; i < botGamesToPerform.Count; ++i)
            {
                if (botGamesToPerform[i].GameId == curGame.GameId)
                {
                    gameToPerformMove = curGame;
                    indexToRemove = i;
                }
            }

            try
            {
                if (gameToPerformMove != null)
                {
                    gameToPerformMove.CalculateMoveToPlay(limited);
                }
            }
            catch (Exception ex)
            {
                PSGameUtil.LogException(GetType().Name,MethodBase.GetCurrentMethod().Name, "Exception while CheckAndPerformBotMoves() ", ex);
            }
            finally
            {
                if (indexToRemove >= 0)
                {
                    botGamesToPerform.RemoveAt(indexToRemove);
                }
            }
        }
    }


    public void ComputeMovesDirectly(MultiPlayerGame game, MoveType moveType, int limit)
    {
        if (game != null)
        {
            game.GenerateMovesForType(moveType, limit);
        }
    }

    public void ComputeMovesForGame(MultiPlayerGame mpGame, MoveType moveType, int limit = 7, RunWorkerCompletedEventHandler r = null)
    {
        
        // Computation goes ahead only for bot games, or for any game in staging or dev
        // environments, and never for a finished game.
        if (!(mpGame.Bot || PSUtil.IsStagingOrDevEnvironment()) || 
            mpGame.GameOver)
        {
            return;
        }
        
        // If computation is already scheduled/performed, then return
        if (CheckIfGameMoveScheduled(mpGame.GameId, moveType) 
            || CheckIfGameMoveComputationInProgress(mpGame.GameId, moveType)
            || mpGame.AreMovesGenerated(moveType)
            )
        {
            Debug.LogWarning("Scheduling ignored since already done/inprogress - 1");
            // The queue is still kicked here, so a request that is already waiting does not stall
            // when the worker is idle.
            TriggerMoveCalculationForGames(moveType);
            return;
        }

        if (r == null)
        {
            if (moveType == MoveType.PLAYER)
            {
                r = new RunWorkerCompletedEventHandler(RunSchedulerForCalculatingPossibleMovesForSelf);
            }
            else
            {
                r = new RunWorkerCompletedEventHandler(RunSchedulerForCalculatingPossibleMovesForBot);
            }
        }
        else
        {
            // A caller's handler is combined with the scheduler handler. Delegates run in the
            // order they were combined, so the caller's handler runs first and the queue advances
            // after it.
            if (moveType == MoveType.PLAYER)
            {
                r += new RunWorkerCompletedEventHandler(RunSchedulerForCalculatingPossibleMovesForSelf);
            }
            else
            {
                r += new RunWorkerCompletedEventHandler(RunSchedulerForCalculatingPossibleMovesForBot);
            }
        }
        
        gamesToSchedule[moveType].Add(new BWRequest(mpGame, limit, r, moveType));
        TriggerMoveCalculationForGames(moveType);
    }

    /// <summary>
    /// Resetting BotPossibleMoveIndex to 0 gives the game's next computation its full set of retry
    /// attempts again.
    /// </summary>
    private void OnMoveCalculatedCallback(MultiPlayerGame mpGame, RunWorkerCompletedEventArgs e)
    {
        // If there was ever a completed worker, update performing move list and trigger move
        mpGame.IsBackgroundWorkerRunning[MoveType.BOT] = false;
        mpGame.BotPossibleMoveIndex = 0;
        // The handlers cast e.Result to MultiPlayerGame, so the DoWork method must leave the game
        // in e.Result.
        botGamesToPerform.Add((MultiPlayerGame) e.Result);
        Debug.LogWarning("Scheduling/Playing bot move");
        TriggerMoveCalculationForGames(MoveType.BOT);
    }
    
    private void RunSchedulerForCalculatingPossibleMovesForSelf(object sender, RunWorkerCompletedEventArgs e)
    {
        MultiPlayerGame completedGame = (MultiPlayerGame) e.Result;
        GameEvents.RaiseOnSelfMovesGenerated(completedGame);
        TriggerMoveCalculationForGames(MoveType.PLAYER);
    }

    /// <summary>
    /// Retry example: a game with no moves at index 0 increments the index, changes the rack and is
    /// queued again. This repeats until the index reaches MAX_POSSIBLE_ATTEMPTS; after that,
    /// default moves are set and the game is handed on as if moves had been found.
    /// </summary>
    private void RunSchedulerForCalculatingPossibleMovesForBot(object sender, RunWorkerCompletedEventArgs e)
    {
        MultiPlayerGame completedGame = (MultiPlayerGame) e.Result;
        if (completedGame.GetPossibleMovesCount() > 0)
        {
            OnMoveCalculatedCallback(completedGame, e);
            return;
        }
        else
        {
            if (completedGame.BotPossibleMoveIndex < MultiPlayerGame.MAX_POSSIBLE_ATTEMPTS)
            {
                completedGame.BotPossibleMoveIndex++;
                completedGame.ChangeBotRack();
                // ComputeMovesForGame is called again here, so its bot or environment and
                // game-over checks apply to the retry, and it also restarts the queue.
                ComputeMovesForGame(completedGame, MoveType.BOT, 7);
            }
            else   
            {
                completedGame.SetDefaultPossibleMovesForBot();
                OnMoveCalculatedCallback(completedGame, e);
                return;
            }
        }
    }
    
    /// <summary>
    /// BackgroundWorker clears IsBusy before it raises RunWorkerCompleted, so calling this from a
    /// completion handler can start the next request.
    /// </summary>
    public void TriggerMoveCalculationForGames(MoveType moveType)
    {
        if (gamesToSchedule[moveType].Count > 0 && !_backgroundWorker[moveType].IsBusy)
        {
            BWRequest bwr = gamesToSchedule[moveType][0];
            gamesToSchedule[moveType].RemoveAt(0);
            TriggerMoveCalculation(bwr, moveType);
        }
    }

    private void TriggerMoveCalculation(BWRequest bwr, MoveType moveType)
    {
        MultiPlayerGame mpGame = bwr.mp;
        RunWorkerCompletedEventHandler r = bwr.r;
        // The limit is set before the duplicate check, so a skipped request still updates the
        // game's limit.
        mpGame.SetLimitForMoveComputation(bwr.limit, moveType);

        // The request has already left the queue, so a match here means a second request for the
        // same game is still queued, or the bot game is waiting to be played. This request is
        // dropped and the next one is tried.
        if (CheckIfGameMoveScheduled(mpGame.GameId, moveType) 
            || CheckIfGameMoveComputationInProgress(mpGame.GameId, moveType))
        {
            TriggerMoveCalculationForGames(moveType);
            Debug.LogWarning("Scheduling ignored since already done/inprogress - 2");
            return;
        }

        // The worker is reused, so the previous game's DoWork and completion handlers must be
        // detached. Otherwise the old game would generate moves again and the old handlers would
        // fire too.
        if (_prevBwMpGame[moveType] != null)
        {
            _backgroundWorker[moveType].DoWork -= _prevBwMpGame[moveType].GenerateMoves;
            if (_prevBwCompEvent[moveType] != null)
            {
                _backgroundWorker[moveType].RunWorkerCompleted -= _prevBwCompEvent[moveType];
            }
        }

        _backgroundWorker[moveType].DoWork += mpGame.GenerateMoves;
        _backgroundWorker[moveType].RunWorkerCompleted += r;
        
        _prevBwMpGame[moveType] = mpGame;
        _prevBwCompEvent[moveType] = r;

        Debug.LogWarning("background worker started for game " + bwr.mp.GameId);
        // moveType is passed as the worker argument, so GenerateMoves can tell which kind of moves
        // to compute.
        _backgroundWorker[moveType].RunWorkerAsync(moveType);
    }

    private bool CheckIfGameMoveScheduled(string gameId, MoveType moveType)
    {
        foreach (var scheduledGames in gamesToSchedule[moveType])
        {
            if (scheduledGames.mp.GameId == gameId)
            {
                return true;
            }
            
        }

        return false;
    }

    /// <summary>
    /// PLAYER requests are never treated as in progress. For BOT, "in progress" means the moves are
    /// computed and the game is waiting in botGamesToPerform to be played.
    /// </summary>
    private bool CheckIfGameMoveComputationInProgress(string gameId, MoveType moveType)
    {
        if (moveType == MoveType.PLAYER)
        {
            return false;
        }
        foreach (var games in botGamesToPerform)
        {
            if (games.GameId == gameId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// One FIFO queue of pending requests per move type; index 0 is always started next.
    /// </summary>
    public Dictionary<MoveType, List<BWRequest>> gamesToSchedule;
    /// <summary>
    /// Bot games whose moves are ready and waiting for CheckAndPerformBotMoves.
    /// </summary>
    public List<MultiPlayerGame> botGamesToPerform;

    public class BWRequest
    {
        public MultiPlayerGame mp;
        public RunWorkerCompletedEventHandler r;
        public MoveType moveType;
        /// <summary>
        /// The default of 7 is always overwritten by the constructor.
        /// </summary>
        public int limit = 7;

        public BWRequest(MultiPlayerGame mp, int limit, RunWorkerCompletedEventHandler r, MoveType moveType)
        {
            this.mp = mp;
            this.r = r;
            this.limit = limit;
            this.moveType = moveType;
        }
    }

    private Dictionary<MoveType, BackgroundWorker> _backgroundWorker;
    /// <summary>
    /// Records which game's GenerateMoves is subscribed to each worker, so the next request can
    /// detach it.
    /// </summary>
    private Dictionary<MoveType, MultiPlayerGame> _prevBwMpGame = new Dictionary<MoveType, MultiPlayerGame>()
    {
        { MoveType.PLAYER, null },
        { MoveType.BOT, null }
    };
    
    /// <summary>
    /// Records the completion handler attached to each worker; it is detached together with the
    /// game above.
    /// </summary>
    private Dictionary<MoveType, RunWorkerCompletedEventHandler> _prevBwCompEvent = new Dictionary<MoveType, RunWorkerCompletedEventHandler>()
    {
        { MoveType.PLAYER, null },
        { MoveType.BOT, null }
    };

}
