/*
 * Backs a move panel for a game offered to the player. Accepting logs tracking, marks the shared
 * game as accepted, and raises the more-games and game-clicked events. Declining flags a pseudo
 * decline, announces that the panel is gone, and destroys it.
 */
using UnityEngine;
using WELREREN;
public class GameboardAcceptDeclinePanel : MovePanel
{
    public override void OnPanelButtonClicked()
    {
        AcceptButtonClicked();
    }

    public override void InitPanel() 
    {
    }
    

    public void DeclineButtonClicked()
    {
        _mpGame.SetPsuedoDecline(true);
        GameEvents.RaiseOnGamePanelDestroyed(_mpGame.GameId);
        Destroy(gameObject);
    }

    public void AcceptButtonClicked()
    {   
        // The panel position is sent 1-based, so PanelNumber 0 is tracked as "1".
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "accept", "next_game", _mpGame.GetGameTypeForTracking(), (PanelNumber+1).ToString(), "New", "", "");

        if (GameboardMoreGamesPopup.IsMoreGamesPromptEnabled)
        {
            Track.TrackCounter("dialog", "", "", "more_games_prompt", "continue", _mpGame.GetGameTypeForTracking(), "", "", "");
        }

        _mpGame.SetCurrentGameAsAccepted(true);
        GameboardMoreGamesPopup.RaiseOnMoreGamesMovePanelClicked();
        GameEvents.RaiseOnMultiplayerGameClicked(_mpGame);
    }

}
