/*
 * Waits while no leaderboard runs and moves to the FTUE state once the next one opens. Entry
 * registers a timer callback at the next leaderboard's start timestamp, subscribes the same check
 * to periodic updates and played moves, and runs it once. The check allocates the user and fires
 * PlayFTUE once the user is allocated and the next leaderboard is in its active period. Exit drops
 * the subscriptions, makes the next leaderboard current and builds its bot list.
 */
using System;
using StateMachine;
using UnityEngine;

public class LeaderBoardNotActiveState : LeaderBoardGenericState
{
	/// <summary>
	/// Kept so the same timestamp can be passed when unregistering the timer callback in OnDestroy,
	/// OnExit and the check.
	/// </summary>
	long _nextLbStartTs = 0;

	private void OnDestroy()
	{
		PSEngineEvents.onPeriodicUpdate -= OnPeriodicCheck;
		GameEvents.onMovePlayed -= OnPeriodicCheck;

		if (TimeManager.Instance != null)
		{
			TimeManager.Instance.UnregisterForTimeComplete(_nextLbStartTs, OnLeaderBoardFinish);
		}
	}

	void OnLeaderBoardFinish()
	{
		OnPeriodicCheck();
	}

	/// <summary>
	/// The params signature lets one method serve both events and also be called with no arguments.
	/// </summary>
	void OnPeriodicCheck(params object[] args)
	{
		if (leaderboarddataManager != null && leaderboarddataManager.NextLeaderBoard != null)
		{
			// Allocation is attempted on every check, so the user can become allocated on a later
			// tick or move.
			leaderboarddataManager.CheckAndAllocateUser();
			if (leaderboarddataManager.IsUserAllocated() && leaderboarddataManager.NextLeaderBoard.IsLeaderBoardInActivePeriod())
			{
				if (TimeManager.Instance != null)
				{
					TimeManager.Instance.UnregisterForTimeComplete(_nextLbStartTs, OnLeaderBoardFinish);
				}

				PSEngineEvents.onPeriodicUpdate -= OnPeriodicCheck;
				TriggerState(LeaderBoardStateMachineManager.Events.PlayFTUE);
			}
		}
	}

    public override void OnEntry()
    {
        try
		{
			base.OnEntry();

			if (leaderboarddataManager != null)
			{
				_nextLbStartTs = leaderboarddataManager.FetchStartTimeStampOfNextLeaderBoard();
				if (TimeManager.Instance != null)
				{
					TimeManager.Instance.RegisterForTimeComplete(_nextLbStartTs, OnLeaderBoardFinish);
				}
			}

			PSEngineEvents.onPeriodicUpdate += OnPeriodicCheck;
			GameEvents.onMovePlayed += OnPeriodicCheck;
			// Runs the check at once, so a leaderboard that is already open moves on without
			// waiting for a tick or a move.
			OnPeriodicCheck();
		}
		catch (System.Exception e)
		{
			PSGameUtil.LogException("LeaderboardNotActiveState", "OnEntry", "Error in entering the game", e);
		}
    }

    public override void OnExit()
    {
		try
		{
			base.OnExit();

			// The next leaderboard is read first and handed to SetCurrentLeaderBoard; the bot list
			// is built only after that call.
			LeaderBoard tempLeaderboard = leaderboarddataManager.NextLeaderBoard;

			PSEngineEvents.onPeriodicUpdate -= OnPeriodicCheck;

			if (TimeManager.Instance != null)
			{
				TimeManager.Instance.UnregisterForTimeComplete(_nextLbStartTs, OnLeaderBoardFinish);
			}

			GameEvents.onMovePlayed -= OnPeriodicCheck;

			//get the value from the dataManager and put it to the database
			leaderboarddataManager.SetCurrentLeaderBoard(tempLeaderboard);
			//make the bot list 
			leaderboarddataManager.CreateBotListForLeaderBoard();
		}
		catch (System.Exception e)
		{
			PSGameUtil.LogException("LeaderboardNotActiveState", "OnExit", "Error in exiting the game", e);
		}
    }

    public override void TriggerState(LeaderBoardStateMachineManager.Events curEvent)
    { 
        LeaderBoardStateMachineManager.Instance.GetStateMachine().Fire(curEvent);
    }
}
