/*
 * Handles taps on leaderboard notifications. The leaderboard state machine's current state decides
 * which leaderboard popup is forced to show, and the popup move cooldown is forced as satisfied.
 * The handler then opens the first accepted your-move game, or shows the home screen when none
 * exists or the state is unknown.
 */
using Library.LocalNotifications;
using Newtonsoft.Json.Linq;
using StateMachine;
using System;
using UnityEngine;

public class LeaderboardNotifCommon : BaseLocalNotif
{
    public override void HandleNotifClick(JObject notifData)
    {
        try
        {
            // Uninitialized leaderboard data triggers the home screen here, but execution still
            // continues into the state checks below.
            if (LeaderBoardDataManager.Instance != null && LeaderBoardDataManager.Instance.HasInitialized == false)
            {
                UIController.instance.ShowHomeScreen();
            }

            // FTUE state forces the FTUE popup, reward state forces the result popup, and active
            // state forces the intro popup. Any other state shows the home screen and stops.
            var state = LeaderBoardStateMachineManager.Instance.currentStateExtension.CurrentLeaderBoardState;
            if (state == LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardFTUEState)
            {
                LeaderboardFtueDummyPopup.ForceShowPopup = true;
                GamePopupManager.ForceSatisfyMoveCooldown = true;
            }
            else if(state == LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardRewardState)
            {
                LeaderboardResultDummyPopup.ForceShowPopup = true;
                GamePopupManager.ForceSatisfyMoveCooldown = true;
            }
            else if(state == LeaderBoardStateMachineManager.LeaderBoardStates.LeaderBoardActiveState)
            {
                LeaderboardIntroDummyPopup.ForceShowPopup = true;
                GamePopupManager.ForceSatisfyMoveCooldown = true;
            }
            else
            {
                UIController.instance.ShowHomeScreen();
                return;
            }

            MultiPlayerGame mpGameToOpen = null;
            var yourMoveMpGames = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();
            // A null or empty your-move list, or one with no accepted game, leaves mpGameToOpen
            // null and falls back to the home screen.
            if (yourMoveMpGames != null && yourMoveMpGames.Count > 0)
            {
                foreach (var game in yourMoveMpGames)
                {
                    if (game.CurrentPlayer.AcceptedGame)
                    {
                        mpGameToOpen = game;
                        break;
                    }
                }
            }

            if (mpGameToOpen != null)
            {
                GameEvents.RaiseOnMultiplayerGameClicked(mpGameToOpen);
            }
            else
            {
                UIController.instance.ShowHomeScreen();
            }
        }
        catch (Exception err)
        {
            UIController.instance.ShowHomeScreen();
            PSGameUtil.LogException("LocalNotifs", "HandleNotifClick", "Exception in LeaderboardNotifCommon", err);
        }
    }

    /// <summary>
    /// No Android class is named, since this handler has nothing to schedule.
    /// </summary>
    public override string GetAndroidClassName()
    {
        return "";
    }

    // Only handles taps on the leaderboard reminders; it never schedules a notification itself.
    protected override bool CheckRequirementsForNotif() => false;
    /// <summary>
    /// The members from here on return fixed empty values.
    /// </summary>
    public override string GetTitleText() => "";
    public override string GetSubTitleText() => "";
    public override int GetNotifId() => 0;
    public override LocalNotifType GetLocalNotifType() => default(LocalNotifType);
    public override LocalNotifChannelID GetChannelId() => default(LocalNotifChannelID);
    public override JObject GetExtraData() => new JObject();
    public override DateTime GetScheduleTime() => DateTime.MinValue;
}
