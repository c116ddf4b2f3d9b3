using System;
using Newtonsoft.Json;
using StateMachine;
using UnityEngine;


/// <summary>
/// Active leaderboard state: when the leaderboard ends, the coin reward for the player's rank is
/// paid and the state moves on.
/// </summary>
public class LeaderBoardRewardState : LeaderBoardGenericState
{
	private bool rewardClaimed;

	void OnDestroy()
	{
	}

	void CheckForLeaderBoardFinish(params object[] args)
	{
		if (leaderboarddataManager != null && leaderboarddataManager.CurrentLeaderBoard != null)
		{
			var _LeaderBoard = leaderboarddataManager.CurrentLeaderBoard;
			if (!_LeaderBoard.IsLeaderBoardActive())
			{
                ClaimRewardAndMoveToNextState();
			}
		}
	}

	public override void OnEntry()
	{
		try
		{
			base.OnEntry();
			rewardClaimed = false;
			PSEngineEvents.onPeriodicUpdate += CheckForLeaderBoardFinish;
		}
		catch (System.Exception e)
		{
			PSGameUtil.LogException("LeaderboardRewardState", "OnEntry", "Error in entering the game", e);
		}
	}

	public override void OnExit()
	{
		try
		{
			base.OnExit();

			// The next leaderboard is cleared before it is looked up again, so the finished one is
			// not reused.
			leaderboarddataManager.NextLeaderBoard = null;
			leaderboarddataManager.CheckAndSetNextLeaderBoard();

			// Should be unsubscribed from the period check action
			PSEngineEvents.onPeriodicUpdate -= CheckForLeaderBoardFinish;
		}
		catch (System.Exception e)
		{
			PSGameUtil.LogException("LeaderboardRewardState", "OnExit", "Error in exiting the game", e);
		}

	}

	public override void TriggerState(LeaderBoardStateMachineManager.Events curEvent)
	{
		LeaderBoardStateMachineManager.Instance.GetStateMachine().Fire(curEvent);
	}

    public override bool CheckAndShowStatePopup()
    {
        // Opening the popup also claims the reward; the claim pays only once per entry, so the
        // periodic check cannot pay it again.
        ClaimRewardAndMoveToNextState();
        return true;
	}

    private void ClaimRewardAndMoveToNextState()
    {
        if (rewardClaimed)
            return;
        rewardClaimed = true;
        int reward = 0;
        int playerPosInLeaderboard;
        // A negative position means no rank, and no reward is paid.
        playerPosInLeaderboard = LeaderBoardDataManager.Instance.GetPlayerPosInCurrentLeaderboard(-1);

        //leaderboard position may be invalid if player hasn't played any game in this leaderboard period
        if (playerPosInLeaderboard >= 0)
        {
            //get the leaderboard reward value
            reward = LeaderboardPlayerRankHelper.GetPlayerRewardFromLeaderboardPosition(playerPosInLeaderboard);
        }
        //update reward to the economy
        if (reward > 0)
        {
            // Coins are added only for a positive reward; ClaimReward fires either way.
            Economy.Instance.AddCoins(reward, "earn", "leaderboard", leaderboarddataManager.CurrentLeaderBoard.GetLeaderBoardEventID().ToString());
            CoinsCounter.RaiseOnRefreshEconomy(false);
        }

        TriggerState(LeaderBoardStateMachineManager.Events.ClaimReward);
    }
}
