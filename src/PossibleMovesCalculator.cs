/*
 * Runs move generation for multiplayer games one at a time on one shared BackgroundWorker, taking
 * queued requests in arrival order. ComputeMovesForGame queues a request, and each finished run
 * calls TriggerMoveCalculationForGames to start the next one.
 */
using System.Collections.Generic;
using UnityEngine;
using System.ComponentModel;

public class PossibleMovesCalculator : MonoBehaviour
{
    public static PossibleMovesCalculator Instance;

    public List<BotGameManager.BWRequest> gamesToSchedule;
    BackgroundWorker bw;
    MultiPlayerGame prevBwMpGame = null;
    RunWorkerCompletedEventHandler prevBwCompEvent = null;

    void Awake()
    {
        // Keeps the first instance as Instance; any later one removes this component.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this);
        }
        bw = new BackgroundWorker();
        gamesToSchedule = new List<BotGameManager.BWRequest>();
    }

    public void ComputeMovesForGame(MultiPlayerGame mpGame, RunWorkerCompletedEventHandler r = null)
    {
        // A game that is already queued, or whose own moves exist, is not queued again, but the
        // queue is still nudged in case the worker is idle.
        if (CheckIfGameMoveScheduled(mpGame.GameId) || mpGame.AreSelfMovesGenerated())
        {
            Debug.LogWarning("Scheduling ignored since already done/inprogress - 1");
            TriggerMoveCalculationForGames();
            return;
        }

        if (r == null)
        {
            r = RunSchedulerForCalculatingPossibleMoves;    //added to avoid null check every-time
        }
        else
        {
            // The caller's handler runs first, then the scheduler, so the next game starts after
            // the caller's completion work.
            r += RunSchedulerForCalculatingPossibleMoves;
        }
        gamesToSchedule.Add(new BotGameManager.BWRequest(mpGame, 7, r));
        TriggerMoveCalculationForGames();
    }

    private void RunSchedulerForCalculatingPossibleMoves(object sender, RunWorkerCompletedEventArgs e)
    {
        TriggerMoveCalculationForGames();
    }

    public void TriggerMoveCalculationForGames()
    {
        // Starts a request only while the worker is idle; otherwise the running job's completion
        // handler starts it.
        if(gamesToSchedule.Count > 0 && !bw.IsBusy)
        {
            BotGameManager.BWRequest temp = gamesToSchedule[0];
            gamesToSchedule.RemoveAt(0);
            TriggerMoveCalculation(temp);
        }        
    }

    private void TriggerMoveCalculation(BotGameManager.BWRequest bwr)
    {
        MultiPlayerGame mpGame = bwr.mp;
        RunWorkerCompletedEventHandler r = bwr.r;
        // The request is already off the queue, so a match means another request for the same game
        // is still waiting; this one is dropped and the next is tried.
        if (CheckIfGameMoveScheduled(mpGame.GameId))
        {
            TriggerMoveCalculationForGames();
            Debug.LogWarning("Scheduling ignored since already done/inprogress - 2");
            return;
        }

        // Detaching the last game's handlers leaves one DoWork and one completion handler on the
        // shared worker; otherwise earlier games would run again.
        if(prevBwMpGame!=null)
        {
            bw.DoWork -= prevBwMpGame.GenerateMoves;
            if (prevBwCompEvent != null)
            {
                bw.RunWorkerCompleted -= prevBwCompEvent;
            }
        }
        
        bw.DoWork += mpGame.GenerateMoves;
        
        bw.RunWorkerCompleted += r;
        prevBwMpGame = mpGame;
        prevBwCompEvent = r;
        Debug.LogWarning("background worker started for game "+bwr.mp.GameId);
        bw.RunWorkerAsync();
    }
    

   private bool CheckIfGameMoveScheduled(string gameId)
    {
        foreach (BotGameManager.BWRequest bwr in gamesToSchedule)
        {
            if (bwr.mp.GameId == gameId)
            {
                return true;
            }
        }
        return false;
    }
}
