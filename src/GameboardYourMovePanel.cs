/*
 * A move panel for an ongoing multiplayer game. A click records a next-game counter marked "New"
 * or "active", then raises the more-games panel event and then the game click event for _mpGame;
 * InitPanel sets nothing up.
 */
using WELREREN;
using UnityEngine;

public class GameboardYourMovePanel : MovePanel
{
    #region GAMEOBJECT_REFERENCES

    [Space]
    [Header("GAMEOBJECT REFERENCES")]

    [SerializeField]
    MpGameProgressBar _mpGameProgressBar;

    #endregion

    #region MOVE PANEL IMPLEMENTATION

    public override void OnPanelButtonClicked()
    {
        string intentType = IsNewGame() ? "New" : "active";
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "next_game", _mpGame.GetGameTypeForTracking(), (PanelNumber + 1).ToString(), intentType, "", "");

        if (GameboardMoreGamesPopup.IsMoreGamesPromptEnabled)
        {
            Track.TrackCounter("dialog", "", "", "more_games_prompt", "continue", _mpGame.GetGameTypeForTracking(), "", "", "");
        }

        // The more-games event is raised before the game click event.
        GameboardMoreGamesPopup.RaiseOnMoreGamesMovePanelClicked();
        GameEvents.RaiseOnMultiplayerGameClicked(_mpGame);
    }

    private bool IsNewGame()
    {
        // A game counts as new only in round 0, and only if its id contains "nogid" or the current
        // player has not yet viewed the game start screen.
        return (_mpGame.RoundNo == 0 && _mpGame.GameId.Contains("nogid"))
               || (_mpGame.RoundNo == 0 && !_mpGame.CurrentPlayer.IsGameStartScreenViewed);
    }

    public override void InitPanel()
    {
    }
    #endregion
}
