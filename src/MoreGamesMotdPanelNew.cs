/*
 * Shows a match-of-the-day card in the more-games popup. A tap tracks it against the game being
 * played, announces the tap, starts a new game with the card's opponent, and announces that the
 * card's panel is gone.
 */
using System;
using StateMachine;

public class MoreGamesMotdPanelNew : MotdCard, IMoreGamesPopupPanel
{
	public int panelIndex;

	public override void MotdCardClicked()
	{
		MultiPlayerGame motdGame = StateMachineManager.Instance.CurrentlyPlayedGame;
		// Tracking happens before the new game exists, so the id is the current game's id.
		string gameId = motdGame.GetGameIdForTracking();
		Track.TrackCounter("dialog", gameId, "", "next_game", "motd", (panelIndex + 1).ToString(), "", "", "");
		if(MoreGamesPopupNew.IsMoreGamesPromptEnabled)
		{
			Track.TrackCounter("dialog", "",
				"", "more_games_prompt", "continue", "motd", "", "", "");
		}
		
		MoreGamesPopupNew.RaiseOnMoreGamesMovePanelClicked();
		
		String source = "motd";
		String destination = "next_game";
		
		String typeOfFriend = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(_oppProfileData.RefId);
		// A bot opponent gets a BOT game and anyone else gets a REAL game. The bot sub-type is
		// NONE in both cases.
		MultiPlayerGame.CreateNewGame(_oppProfileData, _oppProfileData.IsBot ? MultiPlayerGame.GameType.BOT : MultiPlayerGame.GameType.REAL,
			MultiPlayerGame.BotGameType.NONE, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, source, destination, typeOfFriend);
		GameEvents.RaiseOnGamePanelDestroyed(_motd.SyncId);
	}

	public void SetPanelIndex(int index)
	{
		panelIndex = index;
	}
}
