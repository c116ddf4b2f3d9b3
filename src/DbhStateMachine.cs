using UnityEngine;
using MonsterLove.StateMachine;
using TMPro;


/// <summary>
/// Daily bingo hunt state machine
/// </summary>
public class DbhStateMachine : MonoBehaviour
{
    private static DbhStateMachine _instance;

    private StateMachine<States> _machine;

    public static DbhStateMachine Instance
    {
        get
        {
            // AddMonoBehaviour is expected to trigger Awake, which sets _instance before the
            // return.
            if (_instance == null)
            {
                GameManager.Instance.AddMonoBehaviour<DbhStateMachine>();

            }
            return _instance;
        }
    }

    public StateMachine<States> Machine
    {
        get
        {
            if (_machine == null)
            {
                InitialiseStateMachine();
            }
            return _machine;
        }
    }

    // Use this for initialization
    void Awake()
    {
        _instance = this;
    }
    void InitialiseStateMachine()
    {
        // reenter lets a change to the current state run its exit and enter methods again.
        _machine = new StateMachine<States>(this) { reenter = true };
    }

    /// <summary>
    /// Changed the actual state to given new state
    /// </summary>
    /// <param name="newState"></param>
    public void ChangeState(States newState)
    {
        if(DbhDataManager.instance == null)
        {
            return;
        }

        // The state is stored and synced before the switch, so the game record already holds the
        // new state while the enter method runs.
        DbhDataManager.instance.DbhSpGame.SetCurrentState(newState);
        Machine.ChangeState(newState);
    }

    private void Ftue_Enter()
    {
        if(DbhDataManager.instance == null)
        {
            return;
        }

        // First call to checkAndShowFtue is made ONLY when the gameBoard is initialized.
        // This allows us to do our stuff in FTUE only when everything is loaded and no null references occur.
        // We have subscribed to this event for one instance only. For other wise we may end up incrementing FTUE counts again and again
        DbhGameboardScreen.onSuccessfullScreenInitialized += CheckAndShowFtue;

        // Regenerate game for first time scenario in case the player keep the app open from igp to post igp scene.
        if (!FTUEManager.Instance.isFTUEPlayed("dbhFtue"))
        {
            DbhDataManager.instance.ResetDbhSinglePlayerGame();
        }

        // Calling a popup for displaying instructions for the first time case
        if (!FTUEManager.Instance.isFTUEPlayed("dbhFtue_one_time_view"))
        {
            PSScreenManager.ShowPopup<DailyBingoHuntGameStartScreen>();
            FTUEManager.Instance.SetFTUEPlayed("dbhFtue_one_time_view");
        }
        // The dbh game board
        else
        {
            PSScreenManager.ShowScreen<DbhGameboardScreen>(DbhDataManager.instance.DbhSpGame);
        }
    }

    /// <summary>
    /// Checks and shows FTUE wherever needed
    /// </summary>
    /// <param name="args"></param>
    private void CheckAndShowFtue(params object[] args)
    {
        //unsubscribe from the event
        DbhGameboardScreen.onSuccessfullScreenInitialized -= CheckAndShowFtue;
        if (!FTUEManager.Instance.isFTUEPlayed("dbhFtue"))
        {
            DailyBingoHuntFtueManager.Instance.SetFtueInProgress(true);
            ActionSequenceManager.Instance.ExecuteSequence("DailyBingoHuntFTUESequence");
            // Subscribed after the sequence starts, so a sequence that completes synchronously
            // would not be seen here.
            GameEvents.OnSequenceComplete += OnFtueSequenceComplete;
        }
    }

    /// <summary>
    /// ftue has completed do some basic things
    /// </summary>
    /// <param name="sequenceName"></param>
    private void OnFtueSequenceComplete(string sequenceName)
    {
        // Other sequences are ignored, and the handler stays subscribed until this one finishes.
        if (sequenceName == "DailyBingoHuntFTUESequence")
        {
            DailyBingoHuntFtueManager.Instance.PerformFtueCompleteActions();
            FTUEManager.Instance.SetFTUEPlayed("dbhFtue");
            PSGameUtil.RequestSaveContent(Game.GameInstance, true);
            PSEngineEvents.RaiseSyncToServer(Game.GameInstance, true, "none");
            // The flag is set and saved first, so entering InProgress does not run the tutorial
            // again.
            ChangeState(States.InProgress);
            GameEvents.OnSequenceComplete -= OnFtueSequenceComplete;
        }
    }

    private void Ftue_Exit()
    {

    }
    private void InProgress_Enter()
    {
        if(DbhDataManager.instance == null)
        {
            return;
        }

        // The board is already shown, so nothing is opened again.
        var topScreen = PSScreenManager.GetTopMostTweenedScreen() as DbhGameboardScreen;
        if (topScreen != null)
        {
            return;
        }

        if(!DbhDataManager.instance.DbhSpGame.GameStartShown)
        {
            PSScreenManager.ShowPopup<DailyBingoHuntGameStartScreen>();
        }
        else
        {
            PSScreenManager.ShowScreen<DbhGameboardScreen>(DbhDataManager.instance.DbhSpGame);
        }
    }
    private void InProgress_Exit()
    {

    }

    private void Complete_Enter()
    {
        if(DbhDataManager.instance == null)
        {
            return;
        }
        var topScreen = PSScreenManager.GetTopMostTweenedScreen() as DbhGameboardScreen;
        // With no board on top, the board is opened first and the game-over popup is not shown on
        // this entry.
        if (topScreen == null)
        {
            PSScreenManager.ShowScreen<DbhGameboardScreen>(DbhDataManager.instance.DbhSpGame);
            return;
        }
        if(Experiments.DbhStreakFeedback == 0)
        {
            PSScreenManager.ShowPopup<DbhGameOverScreen>();
        }
        else
        {
            PSScreenManager.ShowPopup<DbhGameOverScreenV2>();
        }
        
    }

    private void Complete_Exit()
    {

    }

    private void Frame_Enter()
    {

    }

    private void Frame_Exit()
    {

    }
    private void Reward_Enter()
    {

    }

    private void Reward_Exit()
    {

    }

    private void End_Enter()
    {
        // The popup shows only when the mode menu is the top screen.
        var topScreen = PSScreenManager.GetTopMostTweenedScreen() as GameModesScreen;
        if (topScreen != null)
        {
            if (Experiments.DbhStreakFeedback == 0)
            {
                PSScreenManager.ShowPopup<DbhGameOverScreen>();
            }
            else
            {
                PSScreenManager.ShowPopup<DbhGameOverScreenV2>();
            }
        }
    }
    private void End_Exit()
    {

    }


    /// <summary>
    /// Stored as int in the saved game; keep the values stable.
    /// </summary>
    public enum States
    {
        NotSet = 0,
        Ftue = 1,
        InProgress = 2,
        Complete = 3,
        Frame = 4,
        Reward = 5,
        End = 6
    }


}
