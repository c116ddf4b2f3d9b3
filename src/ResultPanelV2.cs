using UnityEngine;

public class ResultPanelV2 : MovePanelV2
{
    public override void OnPanelButtonClicked()
    {
        Track.TrackCounter("main", "footer", "game", "result","","","","","");
        SendActiveGameCardClickActionsTracking("results","click");

        base.OnPanelButtonClicked();
        // Raised after the base click, so the game opens before this card's panel is removed.
        GameEvents.RaiseOnGamePanelDestroyed(_mpGame.GameId);
    }
    
    public override void ChatButtonClicked()
    {
        base.ChatButtonClicked();
        // Tracked after the base handler, so the chat event counts after the game opens.
        SendActiveGameCardClickActionsTracking("results","chat");
    }
}
