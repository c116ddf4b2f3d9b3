/// <summary>
/// Acts as an accept/decline card in the more-games list. Accepting logs the choice, plus a
/// prompt-continue event while the prompt is on, then marks the game accepted and raises events to
/// close the popup, open the game and file it under your-move. Declining logs and plays the decline
/// animation.
/// </summary>
public class MoreGamesAcceptDeclinePanelNew : AcceptDeclinePanelV2, IMoreGamesPopupPanel
{ 
    public int panelIndex;
    void OnEnable()
    {
        
    }
    
    public override void OnPanelButtonClicked()
    {
        // The panel position is reported one-based, so PanelNumber 0 is sent as "1".
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "accept", "next_game", _mpGame.GetGameTypeForTracking(), (PanelNumber + 1).ToString(), "New", "", "");
        if (MoreGamesPopupNew.IsMoreGamesPromptEnabled)
        {
            Track.TrackCounter("dialog", "", "", "more_games_prompt", "continue", _mpGame.GetGameTypeForTracking(), "", "",
                "");
        }
        _mpGame.SetCurrentGameAsAccepted(true);
        // MoreGamesPopupNew handles this with HardwareBackButtonPressed, which closes the popup
        // only while its prompt is off.
        MoreGamesPopupNew.RaiseOnMoreGamesMovePanelClicked();
        GameEvents.RaiseOnMultiplayerGameClicked(_mpGame);
        GameEvents.RaiseOnGamePanelDestroyed(_mpGame.GameId);
        GameEvents.RaiseOnMpGameUpdated(MultiplayerGameDataManager.MpListType.YOUR_MOVE, _mpGame);
    }

    public override void DeclineButtonClicked()
    {
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "decline", "next_game", _mpGame.GetGameTypeForTracking(), (PanelNumber + 1).ToString(), "New", "", "");
        ShowPanelDeclineAnimation();
    }

    public void SetPanelIndex(int index)
    {
        panelIndex = index;
    }
}
