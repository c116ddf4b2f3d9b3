/*
 * Drives the active phase of the leaderboard state machine. On entry it records when the active
 * period ends, registers a timer callback for that moment, subscribes to the periodic engine
 * update, stores the player's position and runs one check at once. Each check fires InActivate,
 * fires End once the rewards period starts, or refreshes bot scores and requests two server syncs.
 * Exit removes the timer and subscription, sets up the next leaderboard if the current one is
 * inactive, and sends rank and completion tracking. A separate check reports whether the intro
 * popup is due.
 */
using System;
using Com.LuisPedroFonseca.ProCamera2D;
using Facebook.Unity;
using TileTypes;
using UnityEngine;
using System.Collections.Generic;
using GameServiceNameSpace;
using StateMachine.GameStates;
using StateMachine.GameStates.CommonEngine.GameStates;

namespace StateMachine.GameStates
{
    public class LeaderBoardActiveState : LeaderBoardGenericState
    {
        /// <summary>
        /// Kept so that OnExit and OnDestroy can unregister the timer callback with the same
        /// timestamp it was registered with.
        /// </summary>
        private long _currentLbActivePeriodEndTs;

        /// <summary>
        /// Drops the periodic subscription and the timer registration so a destroyed state gets no
        /// further callbacks.
        /// </summary>
        private void OnDestroy ()
        {
            PSEngineEvents.onPeriodicUpdate -= OnPeriodicCheck;
            if (TimeManager.Instance != null)
            {
                TimeManager.Instance.UnregisterForTimeComplete(_currentLbActivePeriodEndTs, OnLeaderBoardFinish);
            }
        }
    

        /// <summary>
        /// Timer callback for the end of the active period. It reuses the periodic check, which
        /// fires the transition once the leaderboard reports itself inactive or in its rewards
        /// period.
        /// </summary>
        void OnLeaderBoardFinish ()
        {
            OnPeriodicCheck();
        }

        /// <summary>
        /// The event arguments are ignored. Inactivity is tested before the rewards period, and
        /// only a leaderboard that is active and outside rewards gets bot score updates and the two
        /// sync requests.
        /// </summary>
        void OnPeriodicCheck(params object[] args)
        {
            if (leaderboarddataManager != null && leaderBoardStateMachineManager != null && leaderboarddataManager.CurrentLeaderBoard!= null)
            {
                var newCurrentLeaderBoards = leaderboarddataManager.CurrentLeaderBoard;
                if (!newCurrentLeaderBoards.IsLeaderBoardActive())
                {
                    TriggerState(LeaderBoardStateMachineManager.Events.InActivate);
                }
                else if (newCurrentLeaderBoards.IsLeaderboardInRewardsPeriod())
                {
                    TriggerState(LeaderBoardStateMachineManager.Events.End);
                }
                else
                {
                    leaderboarddataManager.CheckAndUpdateLeaderboardBotScores();
                    PSEngineEvents.RaiseSyncToServer(leaderboarddataManager, true, Constants.ActionController.fetchAllFriendsData.ToString());
                    PSEngineEvents.RaiseSyncToServer(leaderboarddataManager, true, Constants.ActionController.fetchAndUpdate.ToString());
                }
            }
        }
        
        public override void OnEntry()
        {
            try
            {
                base.OnEntry();
                
                // Read before registering because the same value is later needed to unregister.
                _currentLbActivePeriodEndTs = leaderboarddataManager.CurrentLeaderBoard.GetLeaderboardActivePeriodEndTime();
                
                if (TimeManager.Instance != null)
                {
                    TimeManager.Instance.RegisterForTimeComplete(_currentLbActivePeriodEndTs, OnLeaderBoardFinish);
                }

                PSEngineEvents.onPeriodicUpdate += OnPeriodicCheck;
                
                leaderboarddataManager.LastPlayerPositionInLeaderboard =
                    leaderboarddataManager.GetPlayerPosInCurrentLeaderboard();
                // An immediate check lets a leaderboard that has already ended transition right
                // away instead of waiting for the timer or the next periodic update.
                OnPeriodicCheck();
            }
            catch (Exception ex)
            {
                PSGameUtil.LogException("LeaderboardActiveState", "OnEntry", "Error in entering the game", ex);
            }
        }

        public override void OnExit()
        {
            try
            {
                base.OnExit();

                // The next leaderboard is cleared and looked up again only when the current one is
                // no longer active.
                if (!leaderboarddataManager.CurrentLeaderBoard.IsLeaderBoardActive())
                {
                    leaderboarddataManager.NextLeaderBoard = null;
                    leaderboarddataManager.CheckAndSetNextLeaderBoard();
                }
                PSEngineEvents.onPeriodicUpdate -= OnPeriodicCheck;
                
                if (TimeManager.Instance != null)
                {
                    TimeManager.Instance.UnregisterForTimeComplete(_currentLbActivePeriodEndTs, OnLeaderBoardFinish);
                }
                SendRankTracking();
                SendLeaderboardCompleteTracking();
            }
            catch (Exception ex)
            {
                PSGameUtil.LogException("LeaderboardActiveState", "OnExit", "Error in exiting the game", ex);
            }
        }

        /// <summary>
        /// Ranks come from an exact match on the player's sync id and current score, and IndexOf
        /// plus one gives a 1-based rank. For example, index 4 gives rank 5, and a missing entry
        /// gives -1 + 1 = 0.
        /// </summary>
        void SendLeaderboardCompleteTracking()
        {
            // calculate rank
            var sortedList = leaderboarddataManager.GetSortedLeaderboardList();
            var sortedFriendsList = leaderboarddataManager.GetSortedLeaderboardFriendsList(39);
            var myScore = new KeyValuePair<string, int>(UserWrapper.Instance.SyncId,
                leaderboarddataManager.LeaderboardScore);
            var myWorldRank = sortedList.IndexOf(myScore) + 1;
            var myFriendRank = sortedFriendsList.IndexOf(myScore) + 1;
            Track.TrackCounter("leaderboard","", "completed", leaderboarddataManager.LeaderboardScore.ToString(),
                myWorldRank.ToString(), myFriendRank.ToString(), PSUtil.GetCurrentTimestamp() + "-" + PSUtil.GetCurrentTimestamp(), "", "");
        }
        /// <summary>
        /// Uses the same rank computation as the completion event, but sends it under the rank
        /// counter together with the current event id.
        /// </summary>
        void SendRankTracking()
        {
            // calculate rank
            var sortedList = leaderboarddataManager.GetSortedLeaderboardList();
            var sortedFriendsList = leaderboarddataManager.GetSortedLeaderboardFriendsList(39);
            var myScore = new KeyValuePair<string, int>(UserWrapper.Instance.SyncId,
                leaderboarddataManager.LeaderboardScore);

            var myWorldRank = sortedList.IndexOf(myScore) + 1;
            var myFriendRank = sortedFriendsList.IndexOf(myScore) + 1;
            Track.TrackCounter("leaderboard","", "rank", leaderboarddataManager.LeaderboardCurrentEventId.ToString(),
                leaderboarddataManager.LeaderboardScore.ToString(), myWorldRank.ToString(), myFriendRank.ToString(), "", "");
        }


        public override void TriggerState(LeaderBoardStateMachineManager.Events curEvent)
        {
            LeaderBoardStateMachineManager.Instance.GetStateMachine().Fire(curEvent);
        }

        /// <summary>
        /// Compares calendar dates only, so the popup is due once per day. Last shown at 23:00
        /// yesterday and checked at 01:00 today gives true, while two times on the same day give
        /// false. It also assigns the manager instance itself, so it does not rely on OnEntry
        /// having run.
        /// </summary>
        public override bool CheckAndShowStatePopup()
        {
            var active = false;
            leaderboarddataManager = LeaderBoardDataManager.Instance;
            var lastShownDate = PSUtil.ConvertTimestampToDateTime(leaderboarddataManager.LastLeaderboardIntroPopupShownTime).Date;
            var currentDate = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp()).Date;

            if (lastShownDate < currentDate)
            {
               active = true;
            }
            return active;
        }
    }
}
