/*
 * Handles the quick-game panel in the more-games popup. It fires the tracking counters first, then
 * starts an instant bot game against a random bot when one is available.
 */
using System;
using UnityEngine;

public class MoreGamesQuickGamePanel : MonoBehaviour, IMoreGamesPopupPanel
{
	public int panelIndex;

	public void PanelTapped()
	{
		// Unlike the other panels, this counter sends an empty panel position.
		Track.TrackCounter("dialog", "", "", "next_game", "new_game", "", "", "", "");
		if(MoreGamesPopupNew.IsMoreGamesPromptEnabled)
		{
			Track.TrackCounter("dialog", "", "",
				"more_games_prompt", "continue", StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null ? StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GetGameTypeForTracking() : "", "", "", "");
		}
		
		MultiplayerGameDataManager mpgDataManagerInstance = MultiplayerGameDataManager.instance;
        
		ProfileData oppProfileData = mpgDataManagerInstance.GetRandomBotToPlay();
		// With no bot available, no game is made, but the counters above have already fired.
		if (oppProfileData != null) 
		{
			String source = "instant_game";
			String destination = "next_game";
			String typeOfFriend = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(oppProfileData.RefId);
			MultiPlayerGame.CreateNewGame(oppProfileData, MultiPlayerGame.GameType.BOT, MultiPlayerGame.BotGameType.BOT_INSTANT, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, true, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, source, destination, typeOfFriend);
		}
	}

	public void SetPanelIndex(int index)
	{
		panelIndex = index;
	}
}
