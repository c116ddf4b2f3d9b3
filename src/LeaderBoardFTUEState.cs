/*
 * Runs the leaderboard first-time-experience state. On entry it fires InActivate when the current
 * leaderboard is not active, or Activate when the FTUE was already played; otherwise it stays so
 * the FTUE can show. On exit it marks the FTUE as played and, for an ended leaderboard, asks the
 * data manager to set the next one.
 */
using System;
using StateMachine;
using UnityEngine;

public class LeaderBoardFTUEState : LeaderBoardGenericState
{
	void OnDestroy()
	{
	}

	void CommonEntryFunc()
	{
		// Still null only when neither the inspector field nor the singleton fallback in the base
		// OnEntry supplied a manager.
		if (leaderboarddataManager == null)
			return;

		if (!leaderboarddataManager.CurrentLeaderBoard.IsLeaderBoardActive())
		{
			TriggerState(LeaderBoardStateMachineManager.Events.InActivate);
			return;
		}

		// The inactive check runs first, so an ended leaderboard fires InActivate even when the
		// FTUE was already played.
		if (leaderboarddataManager.IsFTUEPlayed)
		{
			TriggerState(LeaderBoardStateMachineManager.Events.Activate);
			return;
		}
	}

	public override void OnEntry()
	{
		try
		{
			base.OnEntry();
			CommonEntryFunc();
		}
		catch (System.Exception e)
		{
			PSGameUtil.LogException("LeaderboardFTUEState", "OnEntry", "Error in entering the game", e);
		}
	}

	public override void OnExit()
	{
		base.OnExit();
		try
		{
			if (!LeaderBoardDataManager.Instance.IsFTUEPlayed)
			{
				LeaderBoardDataManager.Instance.IsFTUEPlayed = true;
			}

			if (!leaderboarddataManager.CurrentLeaderBoard.IsLeaderBoardActive())
			{
				leaderboarddataManager.CheckAndSetNextLeaderBoard();
			}
		}
		catch (System.Exception e)
		{
			PSGameUtil.LogException("LeaderboardFTUEState", "OnExit", "Error in exiting the game", e);
		}
	}

	public override void TriggerState(LeaderBoardStateMachineManager.Events curEvent)
	{
		LeaderBoardStateMachineManager.Instance.GetStateMachine().Fire(curEvent);
	}

	public override bool CheckAndShowStatePopup()
	{
		return true;
	}
}
