/*
 * Shows a your-move game panel in the more-games popup. A tap tracks the game as "New" or
 * "active", announces the tap, and opens that game through the game-clicked event.
 */
using System;
using StateMachine;

public class MoreGamesYourMovePanelNew : YourMovePanelV2, IMoreGamesPopupPanel
{
	public int panelIndex;

	private void OnEnable()
    {
	    
    }

    public override void OnPanelButtonClicked()
    {
	    String newOrActive = IsNewGame() ? "New": "active";
	    
	    Track.TrackCounter("dialog",_mpGame.GetGameIdForTracking(), "", "next_game", _mpGame.GetGameTypeForTracking(), (panelIndex + 1).ToString(), newOrActive, "", "");
	    if(MoreGamesPopupNew.IsMoreGamesPromptEnabled)
	    {
		    Track.TrackCounter("dialog", "",
			    "", "more_games_prompt", "continue", _mpGame.GetGameTypeForTracking(), "", "", "");
	    }
	    
	    MoreGamesPopupNew.RaiseOnMoreGamesMovePanelClicked();
	    GameEvents.RaiseOnMultiplayerGameClicked(_mpGame);
    }

    /// <summary>
    /// A game counts as new only in round 0, and only when its id contains "nogid" or the current
    /// player has not seen the start screen. Any game past round 0 counts as active.
    /// </summary>
    private bool IsNewGame()
    {
	    return (_mpGame.RoundNo == 0 && _mpGame.GameId.Contains("nogid")) || (_mpGame.RoundNo == 0 && !_mpGame.CurrentPlayer.IsGameStartScreenViewed);
    }

    public void SetPanelIndex(int index)
    {
	    panelIndex = index;
    }
}
