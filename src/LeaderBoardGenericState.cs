/*
 * Base for the leaderboard states: holds the data manager and state machine manager references and
 * fills each from its singleton when unset. It gives no-op defaults for exit and event firing, and
 * a popup check that returns false.
 */
using StateMachine;
using UnityEngine;

public class LeaderBoardGenericState : MonoBehaviour
{
    public LeaderBoardDataManager leaderboarddataManager;
    public LeaderBoardStateMachineManager leaderBoardStateMachineManager;

    protected virtual void Awake()
    {
        if (leaderBoardStateMachineManager == null)
        {
            leaderBoardStateMachineManager = LeaderBoardStateMachineManager.Instance;
        }
    }

    public virtual void OnEntry()
    {
        if (leaderboarddataManager == null)
        {
            leaderboarddataManager = LeaderBoardDataManager.Instance;
        }
    }

    public virtual void OnExit()
    {
    }

    public virtual void TriggerState(LeaderBoardStateMachineManager.Events curEvent)
    {
    }

    public virtual bool CheckAndShowStatePopup()
    {
        return false;
    }
}
